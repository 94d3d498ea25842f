/*
 * Holds one overtime-report row as strings whose property names are the DataMemberBinding values
 * used by GetOvertimeColumnDefinitions.
 */
namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Prikazuje strukturu izvještaja na ekranu
    /// </summary>
    public class OvertimeReportModel
    {
        public string DepartmentDesignation { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string FullName { get; set; }
        public string Overtime { get; set; }
    }
}
