/*
 * Verify mode codes as static readonly strings, which unlike const values are not copied into
 * callers at compile time.
 */
namespace TerminalDevice
{
    public sealed class TerminalDeviceVerifyMode
    {
        public static readonly string Pin = "pin";
        public static readonly string Card = "card";
        public static readonly string Fingerprint = "fp";
        public static readonly string Face = "face";
        public static readonly string Reader = "reader";
    }
}
