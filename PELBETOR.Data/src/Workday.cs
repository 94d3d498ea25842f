namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// One workday of an employee; StartDateTime is the start of work and its date is the
    /// workday's date. The totals are kept in whole minutes as they were calculated, so lists and
    /// reports show them without recalculating; ModifiedDate is set only by a manual edit.
    /// </summary>
    public class Workday
    {
        public Workday()
        {
            this.WorkdayAbsence = new HashSet<WorkdayAbsence>();
        }
    
        public System.Guid Workday_PK { get; set; }
        public System.Guid Employee_FK { get; set; }
        public Nullable<System.Guid> Shift_FK { get; set; }
        public System.Guid WorkCode_FK { get; set; }
        public System.DateTime StartDateTime { get; set; }
        public System.DateTime EndDateTime { get; set; }
        public System.DateTime CheckInDateTime { get; set; }
        public System.DateTime CheckOutDateTime { get; set; }
        public bool CalculateOvertime { get; set; }
        public int WorkTotalMinutes { get; set; }
        public int OvertimeTotalMinutes { get; set; }
        public int UndertimeTotalMinutes { get; set; }
        public int NightShiftTotalMinutes { get; set; }
        public int SaturdayTotalMinutes { get; set; }
        public int SundayTotalMinutes { get; set; }
        public int HolidayTotalMinutes { get; set; }
        public int LateArrivalTotalMinutes { get; set; }
        public int LateArrivalSubtractionTotalMinutes { get; set; }
        public int EarlyOutTotalMinutes { get; set; }
        public int EarlyOutSubtractionTotalMinutes { get; set; }
        public int BreakOutSubtractionTotalMinutes { get; set; }
        public int SubtractionTotalMinutes { get; set; }
        public bool IsOutsideOfShift { get; set; }
        public bool IsBreakOutsIrregular { get; set; }
        public string Remarks { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual Shift Shift { get; set; }
        public virtual WorkCode WorkCode { get; set; }
        public virtual ICollection<WorkdayAbsence> WorkdayAbsence { get; set; }
    }
}
