/*
 * Defines string constants that name the report kinds, each a lowercase key starting with report_.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using PELBETOR.Core;
using PELBETOR.Core.Modules;
using Microsoft.Win32;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Threading;
using System.Linq.Expressions;

namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Sealed and made only of constants. Callers compile these values into their own code, so
    /// changing a value requires rebuilding every project that uses it.
    /// </summary>
    public sealed class ReportType
    {
        public const string Daily = "report_daily";
        public const string Periodic = "report_periodic";
        public const string Monthly = "report_monthly";
        /// <summary>
        /// These two monthly variants get their own keys, separate from Monthly, so code that
        /// matches on keys must list each of them.
        /// </summary>
        public const string MonthlyFBiH = "report_monthly_fbih";
        public const string MonthlyRS = "report_monthly_rs";
        public const string ShiftSchedules = "report_shift_schedules";
        public const string WorkOnHoliday = "report_work_on_holiday";
        public const string WorkOnSaturday = "report_work_on_saturday";
        public const string WorkOnSunday = "report_work_on_sunday";
        public const string NightShift = "report_night_shift";
        public const string OutsideOfShift = "report_outside_of_shift";
        public const string Overtime = "report_overtime";
        public const string Undertime = "report_undertime";
        public const string Absences = "report_absences";
        public const string NonRecordedAbsences = "report_non_recorded_absences";
        public const string LateArrival = "report_late_arrival";
        public const string EarlyOut = "report_early_out";
        public const string IrregularBreakOut = "report_irregular_break_out";
        public const string WorkdayAbsences = "report_workday_absences";
        /// <summary>
        /// Every key here is unique. A duplicate would make two report kinds indistinguishable
        /// wherever keys are compared.
        /// </summary>
        public const string Modified = "report_modified";
    }
}
