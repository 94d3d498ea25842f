namespace PELBETOR.Data
{
    using System;
    
    /// <summary>
    /// One check-in or check-out record downloaded from a terminal. EmployeeId is the employee's
    /// terminal id as the device reports it; IsProcessed marks records already turned into
    /// workdays.
    /// </summary>
    public class TerminalLog
    {
        public System.Guid TerminalLog_PK { get; set; }
        public System.Guid Terminal_FK { get; set; }
        public string EmployeeId { get; set; }
        public int KeyCode { get; set; }
        public int VerifyMode { get; set; }
        public System.DateTime LogDateTime { get; set; }
        public bool IsProcessed { get; set; }
        public string AdditionalInfo { get; set; }
        public System.DateTime CreatedDate { get; set; }
    
        public virtual Terminal Terminal { get; set; }
    }
}
