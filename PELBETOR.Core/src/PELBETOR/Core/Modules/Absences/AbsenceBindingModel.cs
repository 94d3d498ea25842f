using System;

namespace PELBETOR.Core.Modules.Absences
{
    /// <summary>
    /// Absence binding model.
    /// </summary>
    public class AbsenceBindingModel
    {
        /// <summary>
        /// Absence type's table identifier (primary key).
        /// </summary>
        public Guid? AbsenceTypeId { get; set; }

        /// <summary>
        /// Employee's table identifier (primary key).
        /// </summary>
        public Guid EmployeeId { get; set; }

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
    }
}
