/*
 * Holds a named schedule entity with its cycle days and the employee assignments that use it.
 */
namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A rotating schedule of days; employees are assigned to it from a date through
    /// EmployeeShiftSchedule.
    /// </summary>
    public class ShiftSchedule
    {
        public ShiftSchedule()
        {
            // Navigation collections start empty, so a new schedule can take days and assignments
            // right away.
            this.ShiftScheduleDay = new HashSet<ShiftScheduleDay>();
            this.EmployeeShiftSchedule = new HashSet<EmployeeShiftSchedule>();
        }
    
        /// <summary>
        /// Primary key; each ShiftScheduleDay points back to it through ShiftSchedule_FK.
        /// </summary>
        public System.Guid ShiftSchedule_PK { get; set; }
        public string ScheduleName { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
        public Nullable<System.DateTime> DeactivatedDate { get; set; }

        public virtual ICollection<ShiftScheduleDay> ShiftScheduleDay { get; set; }
        public virtual ICollection<EmployeeShiftSchedule> EmployeeShiftSchedule { get; set; }
    }
}
