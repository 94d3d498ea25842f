/*
 * An application user with credentials, user type, permission strings and linked departments.
 * AppData.User holds the signed-in instance, and its UserName is what LogAction records.
 */
using System;
using System.Collections.Generic;
namespace PELBETOR.Core.Modules
{
    public class UserModel
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        
        public UserType UserType { get; set; } 
        public IEnumerable<string> Permissions { get; set; }
        public IEnumerable<LookupItem> Departments { get; set; }
    }
}
