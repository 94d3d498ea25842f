/*
 * Input type codes, where Key is the only one defined.
 */
namespace TerminalDevice
{
    public sealed class TerminalInputType
    {
        public const string Key = "key";
    }
}
