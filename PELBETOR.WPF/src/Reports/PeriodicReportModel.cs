/*
 * Holds one periodic-report row as preformatted strings. Each bound property name must stay equal
 * to its DataMemberBinding in GetPeriodicColumnDefinitions, because the columns find it only by
 * that string.
 */
namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Prikazuje strukturu izvještaja na ekranu
    /// </summary>
    public class PeriodicReportModel
    {
        /// <summary>
        /// All values are strings, so the date and times appear exactly as they were formatted when
        /// the row was filled.
        /// </summary>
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
