using System;
using TerminalDevice.Dahua;
using TerminalDevice.Interface;
using TerminalDevice.Interface.Constants;
using TerminalDevice.ZKTeco;

namespace TerminalDevice
{
    /// <summary>
    /// Creates the device class for a terminal's type code (TerminalTypeCode).
    /// </summary>
    public static class TerminalDeviceFactory
    {
        public static ITerminalDevice GetTerminal(string terminalTypeCode)
        {
            switch (terminalTypeCode)
            {
                case TerminalTypeCode.Dahua:
                case TerminalTypeCode.DahuaAutoReg:
                    return new TerminalDeviceDahua();
                case TerminalTypeCode.ZKTecoTFT:
                case TerminalTypeCode.ZKTecoBW:
                    // One class serves both: TFT or BW is what the device reports at Connect.
                    return new TerminalDeviceZKTeco();
                default:
                    throw new NotSupportedException("Terminal type not supported: " + terminalTypeCode);
            }
        }
    }
}
