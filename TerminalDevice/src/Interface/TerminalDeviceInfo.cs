/*
 * Device identity returned by GetInfo, with every field, including MAC and firmware, held as a
 * string.
 */
namespace TerminalDevice.Interface
{
    public class TerminalDeviceInfo
    {
        public string Vendor { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string Mac { get; set; }
    }
}
