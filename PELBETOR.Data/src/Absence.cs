/*
 * Entity for one absence of one employee between StartDate and EndDate. Employee_FK and
 * AbsenceType_FK hold the keys, and the virtual Employee and AbsenceType references let Entity
 * Framework proxies load the linked rows on demand.
 */
namespace PELBETOR.Data
{
    using System;
    
    public class Absence
    {
        public System.Guid Absence_PK { get; set; }
        public System.Guid AbsenceType_FK { get; set; }
        public System.Guid Employee_FK { get; set; }
        public System.DateTime StartDate { get; set; }
        public System.DateTime EndDate { get; set; }
        public string Description { get; set; }
        public string AdditionalInfo { get; set; }
        public string CreatedUsername { get; set; }
        public string ModifiedUsername { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
    
        public virtual AbsenceType AbsenceType { get; set; }
        public virtual Employee Employee { get; set; }
    }
}
