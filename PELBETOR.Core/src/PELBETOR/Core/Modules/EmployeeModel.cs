/*
 * Carries one employee's data, including department, shift schedules and terminals, with two
 * read-only display properties computed from the stored fields.
 */
using PELBETOR.Data;
using System;
using System.Collections.Generic;
namespace PELBETOR.Core.Modules
{
    public class EmployeeModel
    {
        public Guid Id { get; set; }
        public string EmployeeId { get; set; }
        public string PersonId { get; set; }
        public string EmployeeTerminalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CardNumber { get; set; }
        public string JobTitle { get; set; }
        public string Mobile { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public DateTime? DeactivatedDate { get; set; }
        public string DeactivatedStatus
        {
            get
            {
                // A null DeactivatedDate reads as active. Otherwise the label is followed by three
                // spaces and the date, e.g. 05.03.2024. 14:07.
                return DeactivatedDate == null ? "Aktivan" : "Deaktiviran   " + DeactivatedDate.Value.ToString("dd.MM.yyyy. HH:mm");
            }
        }
        public string FullName
        {
            get
            {
                // Null parts concatenate as empty, so a missing LastName yields the first name
                // followed by a trailing space.
                return FirstName + " " + LastName;
            }
            // The setter discards its value, so assigning FullName, for example through binding,
            // changes nothing.
            set
            {
            }
        }
        public LookupItem Department { get; set; }
        /// <summary>
        /// ActiveShiftSchedule is kept apart from ShiftSchedules, and nothing in this class keeps
        /// the two consistent.
        /// </summary>
        public EmployeeShiftScheduleModel ActiveShiftSchedule { get; set; }

        public IEnumerable<EmployeeShiftScheduleModel> ShiftSchedules { get; set; }
        public IEnumerable<LookupItem> Terminals { get; set; }

        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
