/*
 * Creates, edits, lists and removes shift definitions. Each public method takes a unit of work
 * from UnitOfWorkFactory. Add and update share the private UpdateShift copy, which stores each
 * time span from the model as whole minutes, and results are mapped by
 * SolvatorModel.GetShiftModel. Deletion is refused while any schedule day or workday refers to the
 * shift. Otherwise the shift is removed outright, and if that save throws it is stamped as
 * deactivated instead.
 */
using PELBETOR.Core.Modules._Shared;
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.Core.Modules.Shifts
{
    public class ShiftServices : IShiftServices
    {
        public ShiftModel AddShift(ShiftModel model)
        {
            Shift shift = new Shift();

            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // UpdateShift leaves the key and CreatedDate alone, so they are set only when adding,
            // and updates keep their original values.
            this.UpdateShift(shift, model);

            shift.Shift_PK = Guid.NewGuid();
            shift.CreatedDate = DateTime.Now;

            unitOfWork.GenericRepository<Shift>().Insert(shift);
            unitOfWork.Save();

            return SolvatorModel.GetShiftModel(shift);
        }

        public ShiftModel UpdateShift(ShiftModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Shift shift = unitOfWork.GenericRepository<Shift>().FindById(model.Id);

            this.UpdateShift(shift, model);
            
            unitOfWork.GenericRepository<Shift>().Update(shift);
            unitOfWork.Save();

            return SolvatorModel.GetShiftModel(shift);
        }

        public bool CanDeleteShift(Guid shiftId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Shift shift = unitOfWork.GenericRepository<Shift>().FindById(shiftId);
            // An id that finds nothing reaches the private check as null, which reports the shift
            // as deletable.
            return this.CanDeleteShift(shift);
        }

        public void DeleteShift(Guid shiftId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Shift shift = unitOfWork.GenericRepository<Shift>().FindById(shiftId);

            // A shift still referenced by schedule days or workdays is left untouched, and the
            // caller gets no signal.
            if (this.CanDeleteShift(shift))
            {
                try
                {
                    unitOfWork.GenericRepository<Shift>().Delete(shift);
                    unitOfWork.Save();
                }
                catch
                {
                    // Any failure of the hard delete falls back to a soft delete: the deactivation
                    // stamp hides the shift from GetAllShifts while the row stays stored.
                    shift.DeactivatedDate = DateTime.Now;

                    unitOfWork.GenericRepository<Shift>().Update(shift);
                    unitOfWork.Save();
                }
            }
        }

        public IEnumerable<ShiftModel> GetAllShifts()
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            IEnumerable<ShiftModel> shifts = unitOfWork.GenericRepository<Shift>()
                .Get(q => q.DeactivatedDate == null)
                .Select(x => SolvatorModel.GetShiftModel(x));

            return shifts.OrderBy(o => o.Name);
        }

        /// <summary>
        /// Each cast to Int32 drops fractional minutes, so a span of 8:30:45 has TotalMinutes
        /// 510.75 and is stored as 510; any seconds are lost.
        /// </summary>
        private void UpdateShift(Shift shift, ShiftModel model)
        {
            shift.Designation = model.Designation;
            shift.Name = model.Name.Trim();

            shift.CheckInStartTotalMinutes = (Int32)model.CheckInStartTime.TotalMinutes;
            shift.CheckInEndTotalMinutes = (Int32)model.CheckInEndTime.TotalMinutes;

            shift.WorkStartMode = model.WorkStartMode;
            shift.WorkStartTotalMinutes = (Int32)model.WorkStartTime.TotalMinutes;
            shift.WorkStartRoundingTotalMinutes = (Int32)model.WorkStartRoundingTime.TotalMinutes;

            shift.CheckOutStartTotalMinutes = (Int32)model.CheckOutStartTime.TotalMinutes;
            shift.CheckOutEndTotalMinutes = (Int32)model.CheckOutEndTime.TotalMinutes;

            shift.WorkEndMode = model.WorkEndMode;
            shift.WorkEndTotalMinutes = (Int32)model.WorkEndTime.TotalMinutes;
            shift.WorkEndRoundingTotalMinutes = (Int32)model.WorkEndRoundingTime.TotalMinutes;

            shift.BreakOutStartTotalMinutes = (Int32)model.BreakOutStartTime.TotalMinutes;
            shift.BreakOutEndTotalMinutes = (Int32)model.BreakOutEndTime.TotalMinutes;
            shift.BreakOutDurationTotalMinutes = (Int32)model.BreakOutDurationTime.TotalMinutes;

            shift.WorkTimeTotalMinutes = (Int32)model.WorkTimeTotal.TotalMinutes;

            shift.OvertimeMode = model.OvertimeMode;
            shift.OvertimeRule = model.OvertimeRule;
            shift.WorkMinOvertimeTotalMinutes = (Int32)model.WorkMinOvertime.TotalMinutes;
            
            shift.ModifiedDate = DateTime.Now;
        }

        private bool CanDeleteShift(Shift shift)
        {
            // Returns true for a null shift or one with no schedule days and no workdays, and
            // false when either collection has entries.
            if (shift != null && (shift.ShiftScheduleDay.Count() > 0 || shift.Workday.Count() > 0))
            {
                return false;
            }

            return true;
        }
    }
}
