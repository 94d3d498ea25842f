namespace PELBETOR.Data
{
    using System;
    
    /// <summary>
    /// Day number Index of a schedule's cycle; a day off has neither shift nor work code.
    /// </summary>
    public class ShiftScheduleDay
    {
        public System.Guid ShiftScheduleDay_PK { get; set; }
        public System.Guid ShiftSchedule_FK { get; set; }
        public Nullable<System.Guid> Shift_FK { get; set; }
        public Nullable<System.Guid> WorkCode_FK { get; set; }
        public int Index { get; set; }
    
        public virtual ShiftSchedule ShiftSchedule { get; set; }
        public virtual Shift Shift { get; set; }
        public virtual WorkCode WorkCode { get; set; }
    }
}
