/*
 * Entity assigning one shift schedule to one employee at the DATETIME value, holding both foreign
 * keys and the matching navigation references for Entity Framework.
 */
namespace PELBETOR.Data
{
    using System;
    
    public class EmployeeShiftSchedule
    {
        public System.Guid EmployeeShiftSchedule_PK { get; set; }
        public System.DateTime DATETIME { get; set; }
        public System.Guid ShiftSchedule_FK { get; set; }
        public System.Guid Employee_FK { get; set; }
        public System.DateTime CreatedDate { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual ShiftSchedule ShiftSchedule { get; set; }
    }
}
