namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A code for the kind of work done on a day; IsSystemType marks the seeded row.
    /// </summary>
    public class WorkCode
    {
        public WorkCode()
        {
            this.ShiftScheduleDay = new HashSet<ShiftScheduleDay>();
            this.Workday = new HashSet<Workday>();
        }
    
        public System.Guid WorkCode_PK { get; set; }
        public string Designation { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsSystemType { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }

        public virtual ICollection<ShiftScheduleDay> ShiftScheduleDay { get; set; }
        public virtual ICollection<Workday> Workday { get; set; }
    }
}
