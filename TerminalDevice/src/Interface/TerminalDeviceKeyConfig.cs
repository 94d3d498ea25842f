/*
 * Pairs a key code with its text for SetConfigKeys.
 */
namespace TerminalDevice.Interface
{
    public class TerminalDeviceKeyConfig
    {
        public string KeyCode { get; set; }
        public string KeyText { get; set; }
    }
}
