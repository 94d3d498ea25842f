/*
 * Plain data classes, each describing one row of a report. Almost every value is held as a
 * preformatted string, so a row can be shown as text without further conversion. None of the
 * classes has behaviour or checks. Every property is a settable auto-property: reference-typed
 * ones stay null and the one int stays 0 until a caller assigns them. A WPF binding given as a
 * string path finds properties by name at runtime, so renaming one is not caught when compiling.
 */
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Workdays;
using System.Collections.Generic;

namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Monthly summary row for one employee: identifying fields first, then time and count totals
    /// kept as display strings, then three lists for values whose number of entries can vary.
    /// </summary>
    public class MonthlyReportModel
    {
        public string DepartmentDesignation { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string FullName { get; set; }
        public string Subtraction { get; set; }
        public string HolidayFreeTime { get; set; }
        public string Holiday { get; set; }
        public string Saturday { get; set; }
        public string Sunday { get; set; }
        public string Night { get; set; }
        public string LateArrivalTime { get; set; }
        public string LateArrivalCount { get; set; }
        public string EarlyOutTime { get; set; }
        public string EarlyOutCount { get; set; }
        public string Overtime { get; set; }
        public string OvertimeCount { get; set; }
        public string Undertime { get; set; }
        public string UndertimeCount { get; set; }
        public string BreakOutIrregularCount { get; set; }
        public string StandbyTime { get; set; }

        /// <summary>
        /// These lists start as null rather than empty, so code that reads them must either assign
        /// them first or check for null.
        /// </summary>
        public List<string> WorkdayAbsences { get; set; }
        public List<string> Absences { get; set; }
        public List<string> WorkPerCodes { get; set; }
    }

    /// <summary>
    /// Per-day row, with work times and each kind of absence in separate string fields; the ordinal
    /// number is also a string, so sorting it as text would put "10" before "2".
    /// </summary>
    public class DailyReportModel
    {
        public string OrdinalNumber { get; set; }
        public string Date { get; set; }
        public string WorkStart { get; set; }
        public string WorkEnd { get; set; }
        public string ShiftWorkTotalTime { get; set; }
        public string Outage { get; set; }
        public string StandBy { get; set; }
        public string NightShift { get; set; }
        public string FieldWorkTime { get; set; }
        public string Overtime { get; set; }
        public string HolidayShift { get; set; }
        public string Holiday { get; set; }
        public string Vacation { get; set; }
        public string PersonalHoliday { get; set; }
        public string SickLeave { get; set; }
        public string MaternityLeave { get; set; }
        public string PaidLeave { get; set; }
        public string UnpaidLeave { get; set; }
        public string LockoutSum { get; set; }
        public string AbsenceWithoutGuilt { get; set; }
        public string AbsenceWithGuilt { get; set; }
        public string Strike { get; set; }
        public string OtherAbsence { get; set; }
        public string AbsenceTime { get; set; }
        public string OtherData { get; set; }
        public string WorkTotalTime { get; set; }
    }

    /// <summary>
    /// Row for one absence tied to a workday and shift, with start, end and duration already
    /// formatted as text.
    /// </summary>
    public class WorkdayAbsenceReportModel
    {
        public string DepartmentDesignation { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string EmployeeFullName { get; set; }
        public string Shift { get; set; }
        public string AbsenceType { get; set; }
        public string StartDt { get; set; }
        public string EndDt { get; set; }
        public string Duration { get; set; }
    }

    /// <summary>
    /// Absence row; its day count is the only numeric property among these models, so it reads 0
    /// when never set.
    /// </summary>
    public class AbsenceReportModel
    {
        public string DepartmentDesignation { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string EmployeeFullName { get; set; }
        public string AbsenceType { get; set; }
        public string StartDt { get; set; }
        public string EndDt { get; set; }
        public int TotalAbsenceDays { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Row for one day where an employee had no recorded absence entry, with the weekday name and
    /// date held as text.
    /// </summary>
    public class NonrecordedAbsenceReportModel
    {
        public string DepartmentDesignation { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string EmployeeFullName { get; set; }
        public string WeekdayName { get; set; }
        public string Shift { get; set; }
        public string Date { get; set; }
    }

    /// <summary>
    /// One employee's schedule; the list holds one string per scheduled entry, and the number of
    /// entries is not fixed by this class.
    /// </summary>
    public class ShiftScheduleReportModel
    {
        public string OrdinalNumber { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string FullName { get; set; }
        public List<string> ShiftSchedule { get; set; }
    }
}
