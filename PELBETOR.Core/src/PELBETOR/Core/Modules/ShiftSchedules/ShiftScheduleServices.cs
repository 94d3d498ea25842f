/*
 * Manages rotating shift schedules, each an ordered list of days that point either to a shift and
 * work code or to no shift. Each public method takes a unit of work from UnitOfWorkFactory, uses
 * its generic repositories, and maps entities through GetShiftScheduleModel. The private
 * UpdateShiftSchedule overload rebuilds a schedule's days from the model, and both add and update
 * use it. A placeholder lookup item with an empty id stands for a non-working day, both in the
 * list from GetShifts and for any stored day without a shift. AssignShiftSchedule links a schedule
 * to employees from a given date. Deletion is refused while any active employee's current schedule
 * is the one being deleted.
 */
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules._Shared;
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.Core.Modules.ShiftSchedules
{
    public class ShiftScheduleServices : IShiftScheduleServices
    {
        /// <summary>
        /// One instance per service. Its empty id is the marker that UpdateShiftSchedule turns into
        /// a day with no shift, and GetShiftScheduleModel hands back this same object for every day
        /// that has no shift.
        /// </summary>
        private LookupItem nonWorkingDay;

        public ShiftScheduleServices()
        {
            nonWorkingDay = new LookupItem()
            {
                Id = Guid.Empty,
                Designation = "",
                Name = "NERADNI DAN"
            };
        }

        public ShiftScheduleModel AddShiftSchedule(ShiftScheduleModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            ShiftSchedule shiftSchedule = new ShiftSchedule();

            // The day rebuild runs first; it leaves the key and CreatedDate alone, so these are
            // set here once and are never changed by updates.
            this.UpdateShiftSchedule(unitOfWork, shiftSchedule, model);

            shiftSchedule.ShiftSchedule_PK = Guid.NewGuid();
            shiftSchedule.CreatedDate = DateTime.Now;

            unitOfWork.GenericRepository<ShiftSchedule>().Insert(shiftSchedule);
            unitOfWork.Save();

            return this.GetShiftScheduleModel(shiftSchedule);
        }

        public ShiftScheduleModel UpdateShiftSchedule(ShiftScheduleModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            ShiftSchedule shiftSchedule = unitOfWork.GenericRepository<ShiftSchedule>().FindById(model.Id);

            // An unknown id yields null rather than an exception, and nothing is saved.
            if (shiftSchedule == null)
            {
                return null;
            }

            this.UpdateShiftSchedule(unitOfWork, shiftSchedule, model);

            unitOfWork.GenericRepository<ShiftSchedule>().Update(shiftSchedule);
            unitOfWork.Save();

            return this.GetShiftScheduleModel(shiftSchedule);
        }

        /// <summary>
        /// Loads the shared entity lookups once and reuses them for every active employee. It
        /// returns false at the first employee whose ActiveShiftSchedule is this schedule. It
        /// returns true when there are no active employees or none of them use it.
        /// </summary>
        public bool CanDeleteShiftSchedule(Guid shiftScheduleId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            IEnumerable<Data.Employee> employees = unitOfWork.GenericRepository<Data.Employee>().Get(q => q.DeactivatedDate == null);
            EntitiesModel loadedEntities = SolvatorModel.LoadEntities(unitOfWork);

            if (employees != null && employees.Count()>0)
            {
                foreach (Data.Employee dataEmployee in employees)
                {
                    EmployeeModel employee = SolvatorModel.GetEmployeeModel(dataEmployee, loadedEntities);
                    if (employee.ActiveShiftSchedule != null && employee.ActiveShiftSchedule.ShiftScheduleId == shiftScheduleId)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void DeleteShiftSchedule(Guid shiftScheduleId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // When deletion is not allowed, the method returns without saving or reporting
            // anything.
            if (this.CanDeleteShiftSchedule(shiftScheduleId))
            {
                ShiftSchedule shiftSchedule = unitOfWork.GenericRepository<ShiftSchedule>().FindById(shiftScheduleId);

                if (shiftSchedule == null)
                {
                    return;
                }

                // A schedule that was never assigned is removed together with its days. One with
                // assignment history is only stamped as deactivated, so past assignments keep
                // their reference and GetAllShiftSchedules stops listing it.
                if (shiftSchedule.EmployeeShiftSchedule == null || shiftSchedule.EmployeeShiftSchedule.Count() == 0)
                {
                    // Iterates over a ToList snapshot so that deleting days does not alter the
                    // collection being enumerated.
                    foreach (ShiftScheduleDay day in shiftSchedule.ShiftScheduleDay.ToList())
                    {
                        ShiftScheduleDay shiftScheduleDay = unitOfWork.GenericRepository<ShiftScheduleDay>().FindById(day.ShiftScheduleDay_PK);
                        unitOfWork.GenericRepository<ShiftScheduleDay>().Delete(shiftScheduleDay);
                    }
                    unitOfWork.GenericRepository<ShiftSchedule>().Delete(shiftSchedule);
                }
                else
                {
                    shiftSchedule.DeactivatedDate = DateTime.Now;
                    unitOfWork.GenericRepository<ShiftSchedule>().Update(shiftSchedule);
                }

                unitOfWork.Save();
            }
        }

        public IEnumerable<ShiftScheduleModel> GetAllShiftSchedules()
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            IEnumerable<ShiftScheduleModel> shiftSchedules = unitOfWork.GenericRepository<ShiftSchedule>()
                .Get(q => q.DeactivatedDate == null)
                .Select(x => this.GetShiftScheduleModel(x));

            // Mapping happens before sorting, so schedules come back ordered by their trimmed
            // names.
            return shiftSchedules.OrderBy(o => o.Name);            
        }

        public IEnumerable<LookupItem> GetShifts()
        {
            List<LookupItem> shiftsList = new List<LookupItem>();

            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // The placeholder goes first and the active shifts follow, sorted by name, so a picker
            // always begins with the non-working option.
            shiftsList.Add(nonWorkingDay);
            foreach (Shift shift in unitOfWork.GenericRepository<Shift>().Get(q => q.DeactivatedDate == null).OrderBy(o => o.Name))
            {
                shiftsList.Add(new LookupItem { Id = shift.Shift_PK, Designation = shift.Designation, Name = shift.Name });
            }

            return shiftsList;
        }

        /// <summary>
        /// Targets every active employee when departmentId is empty, otherwise only that
        /// department. For each employee it clears existing assignments and then inserts one dated
        /// at the given day, and a single Save at the end commits all of it. For example, with
        /// deleteLaterSchedules on a 10 March date, entries for 10 March and 1 April are removed, 1
        /// February stays, and a 10 March entry is added.
        /// </summary>
        public void AssignShiftSchedule(Guid shiftScheduleId, Guid departmentId, DateTime date, bool deleteLaterSchedules)
        {
            date = date.Date;

            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // An unknown schedule ends the call before any employee is touched.
            ShiftSchedule shiftSchedule = unitOfWork.GenericRepository<ShiftSchedule>().FindById(shiftScheduleId);

            if (shiftSchedule == null)
            {
                return;
            }

            IEnumerable<Data.Employee> employees = unitOfWork.GenericRepository<Data.Employee>().Get(q => q.DeactivatedDate == null
                               && ((departmentId == Guid.Empty) || q.Department_FK == departmentId));

            if (employees == null || employees.Count() == 0)
            {
                return;
            }

            foreach (Data.Employee employee in employees)
            {
                if (deleteLaterSchedules)
                {
                    IEnumerable<Data.EmployeeShiftSchedule> laterEmployeeShiftSchedules = employee.EmployeeShiftSchedule
                        .Where(q => q.Employee_FK == employee.Employee_PK && q.DATETIME >= date);

                    // Taken as a list first, so deleting entries does not disturb the query being
                    // enumerated.
                    foreach (Data.EmployeeShiftSchedule laterEmployeeShiftSchedule in laterEmployeeShiftSchedules.ToList())
                    {
                        unitOfWork.GenericRepository<Data.EmployeeShiftSchedule>().Delete(laterEmployeeShiftSchedule);
                    }
                }
                else
                {
                    // Without deleteLaterSchedules, only an assignment on exactly the same
                    // midnight date is replaced; later ones stay in place.
                    Data.EmployeeShiftSchedule employeeShiftScheduleForSpecificDate = employee.EmployeeShiftSchedule
                        .Where(q => q.Employee_FK == employee.Employee_PK && q.DATETIME == date)?.FirstOrDefault();

                    if (employeeShiftScheduleForSpecificDate != null)
                    {
                        unitOfWork.GenericRepository<Data.EmployeeShiftSchedule>().Delete(employeeShiftScheduleForSpecificDate);
                    }
                }

                Data.EmployeeShiftSchedule employeeShiftSchedule = new Data.EmployeeShiftSchedule()
                {
                    EmployeeShiftSchedule_PK = Guid.NewGuid(),
                    Employee = employee,
                    ShiftSchedule = shiftSchedule,
                    DATETIME = date
                };

                unitOfWork.GenericRepository<Data.EmployeeShiftSchedule>().Insert(employeeShiftSchedule);
            }

            unitOfWork.Save();
        }

        /// <summary>
        /// Days are ordered by Index. Each day's shift and work code become new lookup items copied
        /// from the entities.
        /// </summary>
        internal ShiftScheduleModel GetShiftScheduleModel(ShiftSchedule shiftSchedule)
        {
            ShiftScheduleModel shiftScheduleModel = new ShiftScheduleModel();

            shiftScheduleModel.Id = shiftSchedule.ShiftSchedule_PK;
            shiftScheduleModel.Name = shiftSchedule.ScheduleName;
            shiftScheduleModel.ShiftScheduleDays = shiftSchedule.ShiftScheduleDay
                .Select(x =>
                {
                    ShiftScheduleDayModel shiftScheduleDayModel = new ShiftScheduleDayModel();
                    shiftScheduleDayModel.Id = x.ShiftScheduleDay_PK;
                    shiftScheduleDayModel.Index = x.Index;
                    // A day without a shift maps to the shared nonWorkingDay item, and a day
                    // without a work code maps to null.
                    shiftScheduleDayModel.Shift = x.Shift != null
                    ? new LookupItem()
                    {
                        Id = x.Shift.Shift_PK,
                        Designation = x.Shift.Designation,
                        Name = x.Shift.Name
                    }
                    : nonWorkingDay;
                    shiftScheduleDayModel.WorkCode = x.WorkCode != null
                    ? new LookupItem()
                    {
                        Id = x.WorkCode.WorkCode_PK,
                        Designation = x.WorkCode.Designation,
                        Name = x.WorkCode.Name
                    }
                    : null;                    

                    return shiftScheduleDayModel;
                })
                .OrderBy(o => o.Index);
            shiftScheduleModel.CreatedDate = shiftSchedule.CreatedDate;
            shiftScheduleModel.ModifiedDate = shiftSchedule.ModifiedDate;

            return shiftScheduleModel;
        }

        /// <summary>
        /// Existing days are deleted and replaced wholesale with new keys, so day ids change on
        /// every save. A model day whose shift id is empty becomes a day with no shift and no work
        /// code, whatever its WorkCode holds. Otherwise both the shift and the work code are looked
        /// up by their ids.
        /// </summary>
        private void UpdateShiftSchedule(IUnitOfWork unitOfWork, ShiftSchedule shiftSchedule, ShiftScheduleModel model)
        {
            // The name is stored trimmed, so "  Night " is kept as "Night"; a null name throws
            // before anything changes.
            shiftSchedule.ScheduleName = model.Name.Trim();
            if (shiftSchedule.ShiftScheduleDay.Count() > 0)
            {
                foreach (ShiftScheduleDay shiftScheduleDay in shiftSchedule.ShiftScheduleDay.ToList())
                {
                    unitOfWork.GenericRepository<ShiftScheduleDay>().Delete(shiftScheduleDay);
                }
            }

            shiftSchedule.ShiftScheduleDay = model.ShiftScheduleDays.Select(x => new ShiftScheduleDay
            {
                ShiftScheduleDay_PK = Guid.NewGuid(),
                Index = x.Index,
                Shift = x.Shift.Id == Guid.Empty ? null : unitOfWork.GenericRepository<Shift>().FindById(x.Shift.Id),
                WorkCode = x.Shift.Id == Guid.Empty ? null : unitOfWork.GenericRepository<WorkCode>().FindById(x.WorkCode.Id),
            }).ToList();

            shiftSchedule.ModifiedDate = DateTime.Now;
        }
    }
}
