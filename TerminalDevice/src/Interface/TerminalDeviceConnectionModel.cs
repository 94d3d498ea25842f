namespace TerminalDevice.Interface
{
    /// <summary>
    /// Where and how to log in to a device; a DeviceUid makes the login go through a server
    /// connection instead of a direct one.
    /// </summary>
    public class TerminalDeviceConnectionModel
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DeviceUid { get; set; }
    }
}
