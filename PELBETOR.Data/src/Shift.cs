/*
 * Holds one shift's settings as an entity: the check-in, work start, check-out, work end and break
 * windows, plus the work time and overtime settings, all as whole-minute integers, together with
 * the schedule days and workdays that use the shift.
 */
namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A shift; every time is stored in minutes from the start of the workday's date, and the
    /// modes and rules pick how start, end and overtime are worked out.
    /// </summary>
    public class Shift
    {
        public Shift()
        {
            // Both navigation collections start empty, so a new shift can be added to without null
            // checks.
            this.ShiftScheduleDay = new HashSet<ShiftScheduleDay>();
            this.Workday = new HashSet<Workday>();
        }
    
        public System.Guid Shift_PK { get; set; }
        public string Designation { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// As minutes from the start of the workday's date, 480 is 08:00 and 1500 is 01:00 on the
        /// next day.
        /// </summary>
        public int CheckInStartTotalMinutes { get; set; }
        public int CheckInEndTotalMinutes { get; set; }
        /// <summary>
        /// WorkStartMode, WorkEndMode and OvertimeMode are plain integers, and this class gives
        /// their values no meaning of its own.
        /// </summary>
        public int WorkStartMode { get; set; }
        public int WorkStartTotalMinutes { get; set; }
        public int WorkStartRoundingTotalMinutes { get; set; }
        public int CheckOutStartTotalMinutes { get; set; }
        public int CheckOutEndTotalMinutes { get; set; }
        public int WorkEndMode { get; set; }
        public int WorkEndTotalMinutes { get; set; }
        public int WorkEndRoundingTotalMinutes { get; set; }
        public int BreakOutStartTotalMinutes { get; set; }
        public int BreakOutEndTotalMinutes { get; set; }
        public int BreakOutDurationTotalMinutes { get; set; }
        public int WorkTimeTotalMinutes { get; set; }
        public int OvertimeMode { get; set; }
        public int OvertimeRule { get; set; }
        public int WorkMinOvertimeTotalMinutes { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
        public Nullable<System.DateTime> DeactivatedDate { get; set; }

        public virtual ICollection<ShiftScheduleDay> ShiftScheduleDay { get; set; }
        public virtual ICollection<Workday> Workday { get; set; }
    }
}
