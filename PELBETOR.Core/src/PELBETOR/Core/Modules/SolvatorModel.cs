/*
 * Builds the in-memory view of employees and shifts, and answers which shift or work code applies
 * to an employee on a date. LoadEntities reads the lookup tables once into an EntitiesModel.
 * GetEmployeeModel and the entity overload of GetShift then search those lists. The model
 * overloads go through GetShiftScheduleDay, which shares GetCycleIndex with GetShift to turn a
 * date into a day of the cycle. The remaining methods are standalone helpers for shift conversion,
 * weekday names, period checks, timestamps and hashing.
 */
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PELBETOR.Core.Modules
{
    /// <summary>
    /// Shared conversions from entities to models, and the shift-schedule rule: an employee's
    /// schedule in force on a date is the latest one assigned on or before it, and the schedule's
    /// days (Index 1 to CycleDays) repeat from that assignment date on.
    /// </summary>
    public static class SolvatorModel
    {
        /// <summary>
        /// Reads every row of nine tables without a filter, so the later lookups search lists in
        /// memory instead of querying once per employee or date.
        /// </summary>
        public static EntitiesModel LoadEntities(IUnitOfWork unitOfWork)
        {
            return new EntitiesModel
            {
                Shifts = unitOfWork.GenericRepository<Shift>().Get(),
                Departments = unitOfWork.GenericRepository<Department>().Get(),
                ShiftSchedules = unitOfWork.GenericRepository<ShiftSchedule>().Get(),
                EmployeeShiftSchedules = unitOfWork.GenericRepository<EmployeeShiftSchedule>().Get(),
                ShiftScheduleDays = unitOfWork.GenericRepository<ShiftScheduleDay>().Get(),
                Terminals = unitOfWork.GenericRepository<Terminal>().Get(),
                WorkCodes = unitOfWork.GenericRepository<WorkCode>().Get(),
                WorkdayAbsenceTypes = unitOfWork.GenericRepository<WorkdayAbsenceType>().Get(),
                TerminalWorkdayAbsenceTypes = unitOfWork.GenericRepository<TerminalWorkdayAbsenceType>().Get()
            };
        }

        public static EmployeeModel GetEmployeeModel(Employee employee, EntitiesModel entities)
        {
            var department = entities.Departments.FirstOrDefault(q => q.Department_PK == employee.Department_FK);
            // Sorted oldest first so that the LastOrDefault below finds the latest activation; the
            // schedule name is null when its schedule row is missing.
            var shiftSchedules = entities.EmployeeShiftSchedules
                .Where(q => q.Employee_FK == employee.Employee_PK)
                .OrderBy(o => o.DATETIME)
                .Select(x => new EmployeeShiftScheduleModel
                {
                    Id = x.EmployeeShiftSchedule_PK,
                    ShiftScheduleId = x.ShiftSchedule_FK,
                    ShiftScheduleName = entities.ShiftSchedules.FirstOrDefault(q => q.ShiftSchedule_PK == x.ShiftSchedule_FK)?.ScheduleName,
                    ActivationDate = x.DATETIME
                }).ToList();

            // ActiveShiftSchedule compares the full activation time with the clock, so a schedule
            // activated later today is not active yet; GetShift and GetShiftScheduleDay compare
            // only dates.
            return new EmployeeModel
            {
                Id = employee.Employee_PK,
                EmployeeId = employee.EmployeeCompanyId,
                PersonId = employee.AdditionalInfo,
                EmployeeTerminalId = employee.EmployeeTerminalId,
                FirstName = employee.FirstName,
                LastName = employee.LastName,
                CardNumber = employee.CardNumber,
                JobTitle = employee.JobTitle,
                Mobile = employee.Mobile,
                Phone = employee.Phone,
                Email = employee.Email,
                DeactivatedDate = employee.DeactivatedDate,
                Department = department == null ? null : new LookupItem { Id = department.Department_PK, Designation = department.Designation, Name = department.Name },
                ShiftSchedules = shiftSchedules,
                ActiveShiftSchedule = shiftSchedules.LastOrDefault(q => q.ActivationDate <= DateTime.Now),
                Terminals = employee.Terminal.Select(x => new LookupItem { Id = x.Terminal_PK, Name = x.Name, IsChecked = true }).ToList(),
                CreatedDate = employee.CreatedDate,
                ModifiedDate = employee.ModifiedDate
            };
        }

        /// <summary>
        /// The employee's shift on the date, or null on a day off or without a schedule.
        /// </summary>
        public static Shift GetShift(Employee employee, DateTime date, EntitiesModel entities)
        {
            // Only the date part counts, so an assignment made at 15:00 already applies from
            // midnight that day; the newest qualifying assignment wins.
            var assignment = entities.EmployeeShiftSchedules
                .Where(q => q.Employee_FK == employee.Employee_PK && q.DATETIME.Date <= date.Date)
                .OrderByDescending(o => o.DATETIME).FirstOrDefault();
            if (assignment == null)
                return null;

            var days = entities.ShiftScheduleDays.Where(q => q.ShiftSchedule_FK == assignment.ShiftSchedule_FK).ToList();
            if (days.Count == 0)
                return null;

            // The cycle length is the highest Index among the days, so days 1 to 14 give a 14-day
            // cycle. An Index missing from the list yields no day and therefore a null shift.
            var index = GetCycleIndex(assignment.DATETIME, date, days.Max(q => q.Index));
            var day = days.FirstOrDefault(q => q.Index == index);
            // A day without a shift is a day off and gives null, as does a shift id that is not
            // found among the loaded shifts.
            return day?.Shift_FK == null ? null : entities.Shifts.FirstOrDefault(q => q.Shift_PK == day.Shift_FK);
        }

        public static ShiftModel GetShift(EmployeeModel employee, IEnumerable<ShiftScheduleModel> shiftSchedules, IEnumerable<ShiftModel> shifts, DateTime date)
        {
            var shift = GetShiftLookup(employee, shiftSchedules, date);
            // The shift is looked up by id among the given models, so a shift missing from that
            // list also gives null.
            return shift == null ? null : shifts.FirstOrDefault(q => q.Id == shift.Id);
        }

        /// <summary>
        /// The shift of the employee's schedule day on the date; null on a day off or without a
        /// schedule.
        /// </summary>
        public static LookupItem GetShiftLookup(EmployeeModel employee, IEnumerable<ShiftScheduleModel> shiftSchedules, DateTime date)
        {
            var day = GetShiftScheduleDay(employee, shiftSchedules, date);
            // A shift lookup whose Id is Guid.Empty counts as no shift, the same as a null one.
            return day?.Shift == null || day.Shift.Id == Guid.Empty ? null : day.Shift;
        }

        public static LookupItem GetWorkCodeLookup(EmployeeModel employee, IEnumerable<ShiftScheduleModel> shiftSchedules, DateTime date)
        {
            // The work code comes from the same schedule day as the shift, and is null when there
            // is no such day.
            return GetShiftScheduleDay(employee, shiftSchedules, date)?.WorkCode;
        }

        private static ShiftScheduleDayModel GetShiftScheduleDay(EmployeeModel employee, IEnumerable<ShiftScheduleModel> shiftSchedules, DateTime date)
        {
            // An employee with no schedule list gives a null assignment here, and from it a null
            // day below.
            var assignment = employee.ShiftSchedules?
                .Where(q => q.ActivationDate.Date <= date.Date)
                .OrderByDescending(o => o.ActivationDate).FirstOrDefault();
            var schedule = assignment == null ? null : shiftSchedules.FirstOrDefault(q => q.Id == assignment.ShiftScheduleId);
            if (schedule?.ShiftScheduleDays == null || !schedule.ShiftScheduleDays.Any())
                return null;

            // Unlike the entity overload, this takes the cycle length from the schedule's
            // CycleDays, not from the highest day index.
            var index = GetCycleIndex(assignment.ActivationDate, date, schedule.CycleDays);
            return schedule.ShiftScheduleDays.FirstOrDefault(q => q.Index == index);
        }

        /// <summary>
        /// Day 1 of the cycle is the activation date; after the last day the cycle starts again.
        /// </summary>
        private static int GetCycleIndex(DateTime activationDate, DateTime date, int cycleDays)
        {
            // Whole days since activation, modulo the cycle, plus one: 9 days after activation in
            // a 7-day cycle gives 9 % 7 + 1 = 3. Both callers pass only dates on or after
            // activation; an earlier date would give a zero or negative index.
            return (int)((date.Date - activationDate.Date).TotalDays % cycleDays) + 1;
        }

        public static ShiftModel GetShiftModel(Shift shift)
        {
            // Each stored total of minutes becomes a time of day or a duration, so 450 minutes
            // gives 07:30.
            return new ShiftModel
            {
                Id = shift.Shift_PK,
                Designation = shift.Designation,
                Name = shift.Name,
                CheckInStartTime = TimeSpan.FromMinutes(shift.CheckInStartTotalMinutes),
                CheckInEndTime = TimeSpan.FromMinutes(shift.CheckInEndTotalMinutes),
                WorkStartMode = shift.WorkStartMode,
                WorkStartTime = TimeSpan.FromMinutes(shift.WorkStartTotalMinutes),
                WorkStartRoundingTime = TimeSpan.FromMinutes(shift.WorkStartRoundingTotalMinutes),
                CheckOutStartTime = TimeSpan.FromMinutes(shift.CheckOutStartTotalMinutes),
                CheckOutEndTime = TimeSpan.FromMinutes(shift.CheckOutEndTotalMinutes),
                WorkEndMode = shift.WorkEndMode,
                WorkEndTime = TimeSpan.FromMinutes(shift.WorkEndTotalMinutes),
                WorkEndRoundingTime = TimeSpan.FromMinutes(shift.WorkEndRoundingTotalMinutes),
                BreakOutStartTime = TimeSpan.FromMinutes(shift.BreakOutStartTotalMinutes),
                BreakOutEndTime = TimeSpan.FromMinutes(shift.BreakOutEndTotalMinutes),
                BreakOutDurationTime = TimeSpan.FromMinutes(shift.BreakOutDurationTotalMinutes),
                WorkTimeTotal = TimeSpan.FromMinutes(shift.WorkTimeTotalMinutes),
                OvertimeMode = shift.OvertimeMode,
                OvertimeRule = shift.OvertimeRule,
                WorkMinOvertime = TimeSpan.FromMinutes(shift.WorkMinOvertimeTotalMinutes),
                CreatedDate = shift.CreatedDate,
                ModifiedDate = shift.ModifiedDate
            };
        }

        public static string GetWeekdayName(DayOfWeek dayOfWeek)
        {
            // Any value not matched above, which among the seven days can only be Sunday, falls to
            // the default.
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday: return "Ponedjeljak";
                case DayOfWeek.Tuesday: return "Utorak";
                case DayOfWeek.Wednesday: return "Srijeda";
                case DayOfWeek.Thursday: return "Četvrtak";
                case DayOfWeek.Friday: return "Petak";
                case DayOfWeek.Saturday: return "Subota";
                default: return "Nedjelja";
            }
        }

        /// <summary>
        /// True when the two periods share time; periods that only touch do not overlap.
        /// </summary>
        public static bool CheckOverlap(DateTime firstStart, DateTime firstEnd, DateTime secondStart, DateTime secondEnd)
        {
            // 08:00–12:00 against 12:00–16:00 gives false, because 12:00 < 12:00 fails; against
            // 11:00–13:00 both comparisons hold and the result is true.
            return firstStart < secondEnd && secondStart < firstEnd;
        }

        /// <summary>
        /// True when the absence lies within the work period and does not end before it starts.
        /// </summary>
        public static bool ValidateAbsencePeriod(DateTime workStart, DateTime workEnd, DateTime absenceStart, DateTime absenceEnd)
        {
            // Bounds are inclusive: an absence running exactly from work start to work end is
            // valid, and so is a zero-length absence.
            return absenceStart >= workStart && absenceEnd <= workEnd && absenceStart <= absenceEnd;
        }

        /// <summary>
        /// The time now as yyyyMMddHHmmssff (16 characters).
        /// </summary>
        public static string GetCurrentTime()
        {
            // ff is hundredths of a second, so two calls within the same hundredth return the same
            // text.
            return DateTime.Now.ToString("yyyyMMddHHmmssff");
        }

        /// <summary>
        /// Today as yyyyMMdd.
        /// </summary>
        public static string GetCurrentDate()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>
        /// The MD5 hash of the text's UTF-8 bytes, as lower-case hex.
        /// </summary>
        public static string Hash(string text)
        {
            // Each byte becomes two hex digits, so the result is always 32 characters long; a null
            // text throws from GetBytes.
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
