namespace PELBETOR.Data
{
    using System;
    
    /// <summary>
    /// Binds a function key of a terminal to a workday absence type; the terminal and the function
    /// key together are the key, so one type may sit on several keys.
    /// </summary>
    public class TerminalWorkdayAbsenceType
    {
        public System.Guid Terminal_FK { get; set; }
        public System.Guid WorkdayAbsenceType_FK { get; set; }
        public int FuncKey { get; set; }
    
        public virtual Terminal Terminal { get; set; }
        public virtual WorkdayAbsenceType WorkdayAbsenceType { get; set; }
    }
}
