/*
 * Input codes as string constants, numbered "1" through "4".
 */
namespace TerminalDevice
{
    public sealed class TerminalInputCode
    {
        public const string Input1 = "1";
        public const string Input2 = "2";
        public const string Input3 = "3";
        public const string Input4 = "4";
    }
}
