/*
 * Entity for one kind of absence that many Absence rows can point to. IsSystemType marks types
 * created at seeding, and IsActive with the nullable DeactivatedDate records deactivation.
 */
namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    public class AbsenceType
    {
        /// <summary>
        /// Starts the collection empty rather than null, so absences can be added without a null
        /// check.
        /// </summary>
        public AbsenceType()
        {
            this.Absence = new HashSet<Absence>();
        }
    
        public System.Guid AbsenceType_PK { get; set; }
        public string Code { get; set; }
        public string Designation { get; set; }
        public string Name { get; set; }
        public bool IsSystemType { get; set; }
        public bool IsActive { get; set; }
        public Nullable<System.DateTime> DeactivatedDate { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }

        public virtual ICollection<Absence> Absence { get; set; }
    }
}
