/*
 * A shift placed on a concrete workday, with check-in, check-out and break windows as full
 * date-times plus break and total work durations. ShiftModel, by contrast, holds time-of-day
 * offsets.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public class WorkdayShiftModel
    {
        public LookupItem Shift { get; set; }
        public DateTime WorkCheckInStart { get; set; }
        public DateTime WorkCheckInEnd { get; set; }
        public DateTime WorkCheckOutStart { get; set; }
        public DateTime WorkCheckOutEnd { get; set; }
        public DateTime BreakOutStart { get; set; }
        public DateTime BreakOutEnd { get; set; }
        public TimeSpan BreakOutTotalTime { get; set; }
        public TimeSpan WorkTotalTime { get; set; }
    }
}
