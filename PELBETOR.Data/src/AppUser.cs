/*
 * Entity for an application login with a password, its salt, a numeric UserType and a nullable
 * DeactivatedDate. It owns permission rows and shares a many-to-many link with departments,
 * because both sides hold a collection of the other.
 */
namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    public class AppUser
    {
        /// <summary>
        /// Both collections start empty, not null, so permissions and departments can be added at
        /// once.
        /// </summary>
        public AppUser()
        {
            this.AppUserPermission = new HashSet<AppUserPermission>();
            this.Department = new HashSet<Department>();
        }
    
        public System.Guid AppUser_PK { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string PasswordSalt { get; set; }
        public int UserType { get; set; }
        public string FullName { get; set; }
        public string AdditionalInfo { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
        public Nullable<System.DateTime> DeactivatedDate { get; set; }

        public virtual ICollection<AppUserPermission> AppUserPermission { get; set; }
        public virtual ICollection<Department> Department { get; set; }
    }
}
