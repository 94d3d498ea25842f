/*
 * One log entry from GetLogs, holding user, card, timestamp, input and verify details, all as
 * strings except the timestamp.
 */
using System;

namespace TerminalDevice.Interface
{
    public class TerminalDeviceLog
    {
        public string UserId { get; set; }
        public string CardNumber { get; set; }

        public DateTime LogDateTime { get; set; }

        public string InputType { get; set; }
        public string InputCode { get; set; }
        public string VerifyMode { get; set; }
    }
}
