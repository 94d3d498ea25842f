/*
 * One photo from GetPhoto, holding name, size and raw bytes.
 */
namespace TerminalDevice.Interface
{
    public class TerminalDevicePhoto
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public byte[] Photo { get; set; }
    }
}
