/*
 * Entity for a department that holds employees and shares a many-to-many link with application
 * users. The nullable Department_FK lets a department refer to one other department, or to none.
 * Department2 is that single reference, and Department1 is a collection of the same type.
 */
namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    public class Department
    {
        /// <summary>
        /// All three collections start empty, so related rows can be added without null checks.
        /// </summary>
        public Department()
        {
            this.Department1 = new HashSet<Department>();
            this.Employee = new HashSet<Employee>();
            this.AppUser = new HashSet<AppUser>();
        }
    
        public System.Guid Department_PK { get; set; }
        public Nullable<System.Guid> Department_FK { get; set; }
        public string Designation { get; set; }
        public string Name { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }

        public virtual ICollection<Department> Department1 { get; set; }
        public virtual Department Department2 { get; set; }
        public virtual ICollection<Employee> Employee { get; set; }
        public virtual ICollection<AppUser> AppUser { get; set; }
    }
}
