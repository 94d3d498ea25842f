/*
 * Entity for one employee in exactly one department; Department_FK is not nullable, so every
 * employee needs one. It stores string company and terminal IDs, a card number and password,
 * contact details and audit fields. Its collections hold the employee's absences, shift schedule
 * entries, workdays and terminals, and the constructor starts each as an empty set.
 */
namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    public class Employee
    {
        public Employee()
        {
            this.Absence = new HashSet<Absence>();
            this.EmployeeShiftSchedule = new HashSet<EmployeeShiftSchedule>();
            this.Workday = new HashSet<Workday>();
            this.Terminal = new HashSet<Terminal>();
        }
    
        public System.Guid Employee_PK { get; set; }
        public System.Guid Department_FK { get; set; }
        public string EmployeeCompanyId { get; set; }
        public string EmployeeTerminalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CardNumber { get; set; }
        public string Password { get; set; }
        public bool IsEnabled { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string JobTitle { get; set; }
        public string AdditionalInfo { get; set; }
        public string CreatedUsername { get; set; }
        public string ModifiedUsername { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
        /// <summary>
        /// DeactivatedDate is nullable and kept apart from IsEnabled, so the two values can be set
        /// independently of each other.
        /// </summary>
        public Nullable<System.DateTime> DeactivatedDate { get; set; }

        public virtual ICollection<Absence> Absence { get; set; }
        public virtual Department Department { get; set; }
        public virtual ICollection<EmployeeShiftSchedule> EmployeeShiftSchedule { get; set; }
        public virtual ICollection<Workday> Workday { get; set; }
        public virtual ICollection<Terminal> Terminal { get; set; }
    }
}
