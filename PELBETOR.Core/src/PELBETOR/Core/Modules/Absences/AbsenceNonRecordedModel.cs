using System;
using PELBETOR.Core.Modules.Employees;

namespace PELBETOR.Core.Modules.Absences
{
    /// <summary>
    /// Non recorded absence.
    /// </summary>
    public class AbsenceNonRecordedModel
    {
        /// <summary>
        /// Employee.
        /// </summary>
        public EmployeeModel Employee { get; set; }

        /// <summary>
        /// Shift.
        /// </summary>
        public LookupItem Shift { get; set; }

        /// <summary>
        /// Absence date.
        /// </summary>
        public DateTime AbsenceDate { get; set; }
    }
}
