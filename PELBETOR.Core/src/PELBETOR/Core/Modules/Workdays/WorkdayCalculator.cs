using System;
using System.Collections.Generic;
using System.Linq;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Data;

namespace PELBETOR.Core.Modules.Workdays
{
    /// <summary>
    /// The application settings a workday calculation reads, loaded once per run so a
    /// recalculation of many days does not query them for every day.
    /// </summary>
    internal class WorkdayCalcSettings
    {
        public int NightShiftStartMinutes { get; set; }
        public int NightShiftEndMinutes { get; set; }
        public int WorkTimeRoundingMinutes { get; set; }
        public bool SubtractPauseOverrun { get; set; }
        public List<DateTime> Holidays { get; set; }

        public static WorkdayCalcSettings Load(IUnitOfWork unitOfWork)
        {
            return new WorkdayCalcSettings
            {
                NightShiftStartMinutes = (int)AppParameter.GetDecimalValue(AppParameterCode.NightShiftStartTotalMinutes),
                NightShiftEndMinutes = (int)AppParameter.GetDecimalValue(AppParameterCode.NightShiftEndTotalMinutes),
                // A step in minutes; a missing parameter reads as 0, which leaves the totals as
                // they are.
                WorkTimeRoundingMinutes = (int)AppParameter.GetDecimalValue(AppParameterCode.WorkTimeRounding),
                SubtractPauseOverrun = AppParameter.GetBitValue(AppParameterCode.SubtractPauseOverrun),
                Holidays = unitOfWork.GenericRepository<Holiday>().Get().Select(x => x.DATE).ToList()
            };
        }
    }

    /// <summary>
    /// The rules that turn a shift, a check-in, a check-out and the outs between them into a
    /// workday. They touch no data, so the shift dialog's example, the terminal logs and manual
    /// edits all get the same result for the same times.
    /// </summary>
    internal static class WorkdayCalculator
    {
        /// <summary>
        /// WorkStartMode / WorkEndMode value that takes the shift's fixed time (0 takes the
        /// check-in / check-out).
        /// </summary>
        public const int FixedTimeMode = 1;
        /// <summary>
        /// OvertimeMode value for automatic overtime (0 counts it only with manual approval).
        /// </summary>
        public const int AutomaticOvertimeMode = 1;
        /// <summary>
        /// OvertimeRule value for work outside the shift period (0 is work longer than the
        /// shift).
        /// </summary>
        public const int OutsideOfShiftRule = 1;
        /// <summary>
        /// WorkdayAbsenceType.Code of the business out; the break and private out codes are in
        /// AbsenceTypeCode.
        /// </summary>
        public const int BusinessOutCode = 3;

        /// <summary>
        /// How far before the check-in start and after the check-out end terminal logs still
        /// belong to the shift: the same two hours the shift dialog's example accepts around the
        /// shift.
        /// </summary>
        public static readonly TimeSpan LogMargin = TimeSpan.FromHours(2);

        /// <summary>
        /// Shift times are offsets within the workday; any time earlier than the check-in start
        /// falls on the next day, so a night shift's check-out lands after midnight.
        /// </summary>
        public static DateTime At(ShiftModel shift, DateTime date, TimeSpan offset)
        {
            DateTime time = date.Date.Add(offset);
            return time < date.Date.Add(shift.CheckInStartTime) ? time.AddDays(1) : time;
        }

        public static WorkdayShiftModel GetWorkdayShift(ShiftModel shift, DateTime date)
        {
            return new WorkdayShiftModel
            {
                Shift = new LookupItem { Id = shift.Id, Designation = shift.Designation, Name = shift.Name },
                WorkCheckInStart = At(shift, date, shift.CheckInStartTime),
                WorkCheckInEnd = At(shift, date, shift.CheckInEndTime),
                WorkCheckOutStart = At(shift, date, shift.CheckOutStartTime),
                WorkCheckOutEnd = At(shift, date, shift.CheckOutEndTime),
                BreakOutStart = At(shift, date, shift.BreakOutStartTime),
                BreakOutEnd = At(shift, date, shift.BreakOutEndTime),
                BreakOutTotalTime = shift.BreakOutDurationTime,
                WorkTotalTime = shift.WorkTimeTotal
            };
        }

        /// <summary>
        /// The span around the shift on the date in which terminal logs belong to it; the
        /// services stretch its end up to the next day's span.
        /// </summary>
        public static DateTimePeriod GetLogPeriod(ShiftModel shift, DateTime date)
        {
            return new DateTimePeriod
            {
                StartDateTime = At(shift, date, shift.CheckInStartTime).Subtract(LogMargin),
                EndDateTime = At(shift, date, shift.CheckOutEndTime).Add(LogMargin)
            };
        }

        /// <summary>
        /// The totals are whole minutes, as they are stored, so a workday computed in memory
        /// shows the same as one read back. A check-out not after the check-in means the day is
        /// not finished: only the late arrival is known, and work end equals work start.
        /// </summary>
        public static WorkdayModel Calculate(DateTime date, ShiftModel shift, DateTime checkIn, DateTime checkOut,
            IList<WorkdayAbsenceModel> absences, bool calculateOvertime, WorkdayCalcSettings settings)
        {
            var workdayShift = GetWorkdayShift(shift, date);
            DateTime shiftStart = At(shift, date, shift.WorkStartTime);
            DateTime shiftEnd = At(shift, date, shift.WorkEndTime);
            var nonWorkOuts = absences.Where(q => !q.IsPartOfWorkday).ToList();

            var model = new WorkdayModel
            {
                WorkdayShift = workdayShift,
                CheckInTime = checkIn,
                CheckOutTime = checkOut > checkIn ? checkOut : checkIn,
                // Automatic overtime needs no approval; manual overtime counts once approved.
                CalculateOvertime = calculateOvertime || shift.OvertimeMode == AutomaticOvertimeMode,
                LateArrivalTime = Minutes(checkIn - shiftStart),
                // In fixed mode an arrival in time starts work at the fixed time; a later one, and
                // every arrival in check-in mode, starts it at the check-in rounded up to the
                // step, so rounding never adds work time.
                WorkStartTime = shift.WorkStartMode == FixedTimeMode && checkIn <= shiftStart
                    ? shiftStart
                    : RoundUp(checkIn, shift.WorkStartRoundingTime)
            };
            SetOuts(model, absences);

            if (checkOut <= checkIn)
            {
                model.WorkEndTime = model.WorkStartTime;
                return model;
            }

            DateTime workEnd = shift.WorkEndMode == FixedTimeMode && checkOut >= shiftEnd
                ? shiftEnd
                : RoundDown(checkOut, shift.WorkEndRoundingTime);
            model.WorkEndTime = workEnd < model.WorkStartTime ? model.WorkStartTime : workEnd;
            model.EarlyOutTime = Minutes(shiftEnd - checkOut);
            model.LateArrivalSubtractionTime = model.LateArrivalTime > TimeSpan.Zero ? Minutes(model.WorkStartTime - shiftStart) : TimeSpan.Zero;
            model.EarlyOutSubtractionTime = model.EarlyOutTime > TimeSpan.Zero ? Minutes(shiftEnd - model.WorkEndTime) : TimeSpan.Zero;

            // Break time beyond the allowed duration is taken off only while breaks count as
            // work time; otherwise the whole break is already outside work time.
            var breaks = absences.Where(q => q.WorkdayAbsenceType?.Code == AbsenceTypeCode.Out.ToString()).ToList();
            TimeSpan breakOverrun = Minutes(model.BreakOutsTotalTime - shift.BreakOutDurationTime);
            model.IsBreakOutsIrregular = breakOverrun > TimeSpan.Zero
                || breaks.Any(q => q.StartDateTime < workdayShift.BreakOutStart || q.EndDateTime > workdayShift.BreakOutEnd);
            model.BreakOutSubtractionTime = settings.SubtractPauseOverrun && breaks.Any(q => q.IsPartOfWorkday) ? breakOverrun : TimeSpan.Zero;

            // The shift period runs from the check-in start to the check-out end.
            DateTime periodStart = workdayShift.WorkCheckInStart;
            DateTime periodEnd = workdayShift.WorkCheckOutEnd;
            TimeSpan outside = Worked(checkIn, Min(checkOut, periodStart), nonWorkOuts) + Worked(Max(checkIn, periodEnd), checkOut, nonWorkOuts);
            model.IsOutsideOfShift = outside > TimeSpan.Zero;

            // Regular work is the work period, less outs that are not work time and the break
            // overrun, never more than the shift's work time; under the outside-of-shift rule the
            // part outside the shift period is overtime instead, so it is left out here.
            bool outsideRule = shift.OvertimeRule == OutsideOfShiftRule;
            TimeSpan regular = Worked(outsideRule ? Max(model.WorkStartTime, periodStart) : model.WorkStartTime,
                outsideRule ? Min(model.WorkEndTime, periodEnd) : model.WorkEndTime, nonWorkOuts) - model.BreakOutSubtractionTime;
            regular = Min(regular, shift.WorkTimeTotal);

            // Overtime is measured from the work start to the check-out, so work after a fixed
            // end can still be overtime, time before a fixed start cannot; below the minimum it
            // is not overtime at all.
            TimeSpan extra = outsideRule
                ? outside
                : Worked(model.WorkStartTime, checkOut, nonWorkOuts) - model.BreakOutSubtractionTime - shift.WorkTimeTotal;
            TimeSpan overtime = model.CalculateOvertime && extra > TimeSpan.Zero && extra >= shift.WorkMinOvertime ? extra : TimeSpan.Zero;

            model.WorkTotalTime = RoundDown(Minutes(regular), settings.WorkTimeRoundingMinutes);
            model.Overtime = RoundDown(Minutes(overtime), settings.WorkTimeRoundingMinutes);
            model.Undertime = Minutes(shift.WorkTimeTotal - model.WorkTotalTime);
            model.TotalSubtractionTime = model.LateArrivalSubtractionTime + model.EarlyOutSubtractionTime
                + model.BreakOutSubtractionTime + Minutes(Sum(nonWorkOuts));

            SetSpecialTimes(model, nonWorkOuts, settings);

            return model;
        }

        /// <summary>
        /// Splits the outs by type code (2 break, 3 business out, 4 private out); a workday read
        /// back from the database gets its totals the same way.
        /// </summary>
        public static void SetOuts(WorkdayModel model, IList<WorkdayAbsenceModel> absences)
        {
            model.WorkdayAbsences = absences;
            model.BreakOuts = absences.Where(q => q.WorkdayAbsenceType?.Code == AbsenceTypeCode.Out.ToString()).ToList();
            model.BusinessOuts = absences.Where(q => q.WorkdayAbsenceType?.Code == BusinessOutCode.ToString()).ToList();
            model.PrivateOuts = absences.Where(q => q.WorkdayAbsenceType?.Code == AbsenceTypeCode.OutPrivate.ToString()).ToList();
            model.BreakOutsTotalTime = Minutes(Sum(model.BreakOuts));
            model.BusinessOutsTotalTime = Minutes(Sum(model.BusinessOuts));
            model.PrivateOutsTotalTime = Minutes(Sum(model.PrivateOuts));
        }

        /// <summary>
        /// Night, Saturday, Sunday and holiday time are the parts of the counted span that fall in
        /// the night window or on those calendar days, so a night shift from Friday to Saturday
        /// splits at midnight. The counted span is the work period, or the presence when overtime
        /// was counted; none of them can exceed regular work plus overtime.
        /// </summary>
        private static void SetSpecialTimes(WorkdayModel model, IList<WorkdayAbsenceModel> nonWorkOuts, WorkdayCalcSettings settings)
        {
            bool withOvertime = model.Overtime > TimeSpan.Zero;
            DateTime start = withOvertime ? model.CheckInTime : model.WorkStartTime;
            DateTime end = withOvertime ? model.CheckOutTime : model.WorkEndTime;
            TimeSpan counted = model.WorkTotalTime + model.Overtime;

            TimeSpan night = TimeSpan.Zero;
            TimeSpan saturday = TimeSpan.Zero;
            TimeSpan sunday = TimeSpan.Zero;
            TimeSpan holiday = TimeSpan.Zero;
            // The night window may wrap midnight (22:00 to 06:00), so each one starts on the day
            // before the span's first day.
            for (DateTime day = start.Date.AddDays(-1); day <= end.Date; day = day.AddDays(1))
            {
                if (settings.NightShiftStartMinutes != settings.NightShiftEndMinutes)
                {
                    DateTime nightStart = day.AddMinutes(settings.NightShiftStartMinutes);
                    DateTime nightEnd = day.AddMinutes(settings.NightShiftEndMinutes);
                    if (nightEnd < nightStart)
                    {
                        nightEnd = nightEnd.AddDays(1);
                    }
                    night += Worked(Max(start, nightStart), Min(end, nightEnd), nonWorkOuts);
                }

                TimeSpan part = Worked(Max(start, day), Min(end, day.AddDays(1)), nonWorkOuts);
                if (day.DayOfWeek == DayOfWeek.Saturday)
                {
                    saturday += part;
                }
                if (day.DayOfWeek == DayOfWeek.Sunday)
                {
                    sunday += part;
                }
                // A holiday matches by day and month in any year, as in HolidayServices.
                if (settings.Holidays.Any(q => q.Day == day.Day && q.Month == day.Month))
                {
                    holiday += part;
                }
            }

            model.NightShiftTotalTime = Minutes(Min(night, counted));
            model.SaturdayShiftTotalTime = Minutes(Min(saturday, counted));
            model.SundayShiftTotalTime = Minutes(Min(sunday, counted));
            model.HolidayShiftTotalTime = Minutes(Min(holiday, counted));
        }

        /// <summary>
        /// Time from start to end less the outs that are not work time; nothing when the end is
        /// not after the start.
        /// </summary>
        private static TimeSpan Worked(DateTime start, DateTime end, IEnumerable<WorkdayAbsenceModel> nonWorkOuts)
        {
            if (end <= start)
            {
                return TimeSpan.Zero;
            }
            TimeSpan worked = end - start;
            foreach (var absence in nonWorkOuts)
            {
                DateTime overlapStart = Max(start, absence.StartDateTime);
                DateTime overlapEnd = Min(end, absence.EndDateTime);
                if (overlapEnd > overlapStart)
                {
                    worked -= overlapEnd - overlapStart;
                }
            }
            return worked;
        }

        private static TimeSpan Sum(IEnumerable<WorkdayAbsenceModel> absences)
        {
            return TimeSpan.FromTicks(absences.Sum(q => Math.Max(0, q.TotalTime.Ticks)));
        }

        /// <summary>
        /// Whole minutes, and never negative, so a difference that does not apply reads as zero.
        /// </summary>
        private static TimeSpan Minutes(TimeSpan time)
        {
            return time > TimeSpan.Zero ? TimeSpan.FromMinutes((int)time.TotalMinutes) : TimeSpan.Zero;
        }

        private static TimeSpan RoundDown(TimeSpan time, int stepMinutes)
        {
            return stepMinutes > 0 ? TimeSpan.FromMinutes((int)time.TotalMinutes / stepMinutes * stepMinutes) : time;
        }

        /// <summary>
        /// Steps count from midnight, so a 15-minute step gives quarter hours.
        /// </summary>
        private static DateTime RoundUp(DateTime time, TimeSpan step)
        {
            long rest = step.Ticks > 0 ? time.TimeOfDay.Ticks % step.Ticks : 0;
            return rest == 0 ? time : time.AddTicks(step.Ticks - rest);
        }

        private static DateTime RoundDown(DateTime time, TimeSpan step)
        {
            return step.Ticks > 0 ? time.AddTicks(-(time.TimeOfDay.Ticks % step.Ticks)) : time;
        }

        private static DateTime Min(DateTime a, DateTime b)
        {
            return a < b ? a : b;
        }

        private static DateTime Max(DateTime a, DateTime b)
        {
            return a > b ? a : b;
        }

        private static TimeSpan Min(TimeSpan a, TimeSpan b)
        {
            return a < b ? a : b;
        }
    }
}
