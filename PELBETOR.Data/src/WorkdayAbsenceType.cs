namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A kind of absence within a workday (break, business out, private out). IsPartOfWorkTime
    /// tells whether its time counts as work time.
    /// </summary>
    public class WorkdayAbsenceType
    {
        public WorkdayAbsenceType()
        {
            this.WorkdayAbsence = new HashSet<WorkdayAbsence>();
            this.TerminalWorkdayAbsenceType = new HashSet<TerminalWorkdayAbsenceType>();
        }
    
        public System.Guid WorkdayAbsenceType_PK { get; set; }
        public int Code { get; set; }
        public string Designation { get; set; }
        public string Name { get; set; }
        public bool IsPartOfWorkTime { get; set; }
        public bool IsActive { get; set; }
        public bool IsSystemType { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }

        public virtual ICollection<WorkdayAbsence> WorkdayAbsence { get; set; }
        public virtual ICollection<TerminalWorkdayAbsenceType> TerminalWorkdayAbsenceType { get; set; }
    }
}
