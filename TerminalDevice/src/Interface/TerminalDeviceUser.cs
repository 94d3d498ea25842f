namespace TerminalDevice.Interface
{
    /// <summary>
    /// One user as a device keeps it; UserID is the employee's terminal id.
    /// </summary>
    public class TerminalDeviceUser
    {
        public string UserID { get; set; }
        public string CardNumber { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsEnabled { get; set; }
        public string FingerPrint { get; set; }
    }
}
