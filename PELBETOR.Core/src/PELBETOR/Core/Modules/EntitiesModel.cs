/*
 * Bundles collections of data-layer entities (shifts, departments, schedules, schedule days,
 * terminals, work codes and absence types) so they can be passed together; it holds no logic.
 */
using System.Collections.Generic;
using PELBETOR.Data;
namespace PELBETOR.Core.Modules
{
    public class EntitiesModel
    {
        public IEnumerable<Shift> Shifts { get; set; }
        public IEnumerable<Department> Departments { get; set; }
        public IEnumerable<ShiftSchedule> ShiftSchedules { get; set; }
        public IEnumerable<EmployeeShiftSchedule> EmployeeShiftSchedules { get; set; }
        public IEnumerable<ShiftScheduleDay> ShiftScheduleDays { get; set; }
        public IEnumerable<Terminal> Terminals { get; set; }
        public IEnumerable<WorkCode> WorkCodes { get; set; }
        public IEnumerable<WorkdayAbsenceType> WorkdayAbsenceTypes { get; set; }
        public IEnumerable<TerminalWorkdayAbsenceType> TerminalWorkdayAbsenceTypes { get; set; }
    }
}
