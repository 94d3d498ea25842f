/*
 * Links an employee to a shift schedule by id and name, with the date from which that schedule
 * applies.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public class EmployeeShiftScheduleModel
    {
        public Guid Id { get; set; }
        public Guid ShiftScheduleId { get; set; }
        public string ShiftScheduleName { get; set; }
        public DateTime ActivationDate { get; set; }
    }
}
