/*
 * Shift contract for add, update, list and delete. CanDeleteShift is a separate check that returns
 * a bool.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Shifts
{
    public interface IShiftServices
    {
        ShiftModel AddShift(ShiftModel model);
        ShiftModel UpdateShift(ShiftModel model);

        bool CanDeleteShift(Guid shiftId);
        void DeleteShift(Guid shiftId);

        IEnumerable<ShiftModel> GetAllShifts();
    }
}
