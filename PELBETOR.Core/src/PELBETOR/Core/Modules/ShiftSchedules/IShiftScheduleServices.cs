/*
 * Shift schedule contract: add, update, list and delete schedules, and assign a schedule to a
 * department from a date. CanDeleteShiftSchedule is a separate yes-or-no check.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.ShiftSchedules
{
    public interface IShiftScheduleServices
    {
        ShiftScheduleModel AddShiftSchedule(ShiftScheduleModel model);
        ShiftScheduleModel UpdateShiftSchedule(ShiftScheduleModel model);
        void AssignShiftSchedule(Guid shiftScheduleId, Guid departmentId, DateTime date, bool deleteLaterSchedules);

        bool CanDeleteShiftSchedule(Guid shiftScheduleId);
        void DeleteShiftSchedule(Guid shiftScheduleId);

        IEnumerable<ShiftScheduleModel> GetAllShiftSchedules();
        IEnumerable<LookupItem> GetShifts();
    }
}
