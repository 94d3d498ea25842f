namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// One workday of an employee; StartDateTime is the start of work and its date is the
    /// workday's date.
    /// </summary>
    public class Workday
    {
        public Workday()
        {
            this.WorkdayAbsence = new HashSet<WorkdayAbsence>();
        }
    
        public System.Guid Workday_PK { get; set; }
        public System.Guid Employee_FK { get; set; }
        public Nullable<System.Guid> Shift_FK { get; set; }
        public System.DateTime StartDateTime { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual Shift Shift { get; set; }
        public virtual ICollection<WorkdayAbsence> WorkdayAbsence { get; set; }
    }
}
