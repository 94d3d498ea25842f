using System;
using PELBETOR.Core.Modules.Employees;

namespace PELBETOR.Core.Modules.Absences
{
    /// <summary>
    /// Absence.
    /// </summary>
    public class AbsenceModel
    {
        /// <summary>
        /// Absence's table identifier (primary key).
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Absence start date.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Absence end date.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Absence description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Total absence days.
        /// </summary>
        public int TotalAbsenceDays { get; set; }

        /// <summary>
        /// Total absence minutes.
        /// </summary>
        public int TotalAbsenceMinutes { get; set; }

        /// <summary>
        /// Employee.
        /// </summary>
        public EmployeeModel Employee { get; set; }

        /// <summary>
        /// Absence type.
        /// </summary>
        public LookupItem AbsenceType { get; set; }
    }
}
