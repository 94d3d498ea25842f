/*
 * Holds one daily-report row as preformatted strings. Its property names must stay equal to the
 * DataMemberBinding strings in GetDailyColumnDefinitions, because a renamed property would leave
 * its column empty without any compile error.
 */
namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Prikazuje strukturu izvještaja na ekranu
    /// </summary>
    public class StandardDailyReportModel
    {
        public string DepartmentDesignation { get; set; }
        public string EmployeeId { get; set; }
        /// <summary>
        /// Displayed only when AppData.IncludePersonId adds the PersonId column to the daily
        /// layout.
        /// </summary>
        public string PersonId { get; set; }
        public string FullName { get; set; }
        public string ShiftDesignation { get; set; }
        public string Date { get; set; }
        public string CheckInTime { get; set; }
        public string WorkStartTime { get; set; }
        public string WorkEndTime { get; set; }
        public string CheckOutTime { get; set; }
        public string BreakOuts { get; set; }
        public string BusinessOuts { get; set; }
        public string PrivateOuts { get; set; }
        public string WorkTotalTime { get; set; }
        public string Overtime { get; set; }
        public string SubtractionTotalTime { get; set; }
        public string Remarks { get; set; }
    }
}
