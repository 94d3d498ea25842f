/*
 * Describes one shift as time-of-day offsets: windows for check-in, check-out and break, work
 * start and end times with their rounding, total work time and overtime settings. The integer mode
 * and rule fields are stored as given. Their meanings are not defined here.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public class ShiftModel
    {
        public Guid Id { get; set; }
        public string Designation { get; set; }
        public string Name { get; set; }
        public TimeSpan CheckInStartTime { get; set; }
        public TimeSpan CheckInEndTime { get; set; }
        public int WorkStartMode { get; set; }
        public TimeSpan WorkStartTime { get; set; }
        public TimeSpan WorkStartRoundingTime { get; set; }
        public TimeSpan CheckOutStartTime { get; set; }
        public TimeSpan CheckOutEndTime { get; set; }
        public int WorkEndMode { get; set; }
        public TimeSpan WorkEndTime { get; set; }
        public TimeSpan WorkEndRoundingTime { get; set; }
        public TimeSpan BreakOutStartTime { get; set; }
        public TimeSpan BreakOutEndTime { get; set; }
        public TimeSpan BreakOutDurationTime { get; set; }
        public TimeSpan WorkTimeTotal { get; set; }
        public int OvertimeMode { get; set; }
        public int OvertimeRule { get; set; }
        public TimeSpan WorkMinOvertime { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        public override string ToString()
        {
            // Unlike LookupItem.FullName, an empty Designation still yields a leading " - ".
            return Designation + " - " + Name;
        }
    }
}
