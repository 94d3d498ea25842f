namespace PELBETOR.Data
{
    using System;
    
    /// <summary>
    /// Binds a function key of a terminal to a workday absence type; the terminal and the type
    /// together are the key.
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
