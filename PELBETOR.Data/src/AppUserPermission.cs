/*
 * Entity granting one permission Code to one application user, held by both key and navigation
 * reference.
 */
namespace PELBETOR.Data
{
    using System;
    
    public class AppUserPermission
    {
        public System.Guid AppUserPermission_PK { get; set; }
        public System.Guid AppUser_FK { get; set; }
        public string Code { get; set; }
    
        public virtual AppUser AppUser { get; set; }
    }
}
