namespace PELBETOR.Data
{
    using System;
    
    /// <summary>
    /// A break or an out within a workday, from StartDateTime to EndDateTime.
    /// </summary>
    public class WorkdayAbsence
    {
        public System.Guid WorkdayAbsence_PK { get; set; }
        public System.Guid Workday_FK { get; set; }
        public System.Guid WorkdayAbsenceType_FK { get; set; }
        public System.DateTime StartDateTime { get; set; }
        public System.DateTime EndDateTime { get; set; }
    
        public virtual Workday Workday { get; set; }
        public virtual WorkdayAbsenceType WorkdayAbsenceType { get; set; }
    }
}
