using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.ShiftSchedules;
using PELBETOR.Data;

namespace PELBETOR.Core.Modules.Workdays
{
    /// <summary>
    /// Turns terminal logs into workdays and keeps the manual edits of them. A workday belongs to
    /// an employee and a date; its shift is the one the employee's schedule gives for that date.
    /// Employees are read through the repository, not EmployeeServices, whose lists stop at the
    /// licensed count.
    /// </summary>
    public class WorkdayServices : IWorkdayServices
    {
        private const string WorkdayAddDisabled = "Dodavanje radnih dana je onemogućeno.";
        private const string WorkdayUpdateDisabled = "Izmjena radnih dana je onemogućena.";
        private const string WorkdayAlreadyExists = "Radni dan već postoji na izabrani datum";

        /// <summary>
        /// The working data of one calculation run, loaded once so that many employees and days
        /// are calculated in memory.
        /// </summary>
        private class CalcData
        {
            public EntitiesModel Entities { get; set; }
            public List<ShiftModel> Shifts { get; set; }
            public List<ShiftScheduleModel> ShiftSchedules { get; set; }
            public WorkdayCalcSettings Settings { get; set; }
        }

        public int CalcTotalEmps { get; private set; }
        public int CalcCurrentEmp { get; private set; }

        public WorkdayModel AddWorkday(WorkdayModel model)
        {
            if (AppParameter.GetBitValue(AppParameterCode.DisableWorkdayAdd))
            {
                throw new Exception(WorkdayAddDisabled);
            }

            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            if (FindWorkday(unitOfWork, model.Employee.Id, model.WorkStartTime.Date) != null)
            {
                throw new Exception(WorkdayAlreadyExists);
            }

            var result = CalculateManualWorkday(unitOfWork, model);
            var workday = StoreWorkday(unitOfWork, null, result);
            workday.ModifiedDate = workday.CreatedDate;
            unitOfWork.Save();

            SolvatorLogger.LogAction(LogActionCode.WorkdayAdd, GetWorkdayLogMessage(workday));

            return SetStoredFields(result, workday);
        }

        public WorkdayModel UpdateWorkday(WorkdayModel model)
        {
            if (AppParameter.GetBitValue(AppParameterCode.DisableWorkdayUpdate))
            {
                throw new Exception(WorkdayUpdateDisabled);
            }

            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var workday = unitOfWork.GenericRepository<Workday>().FindById(model.Id);
            if (workday == null)
            {
                return null;
            }

            var result = CalculateManualWorkday(unitOfWork, model);
            StoreWorkday(unitOfWork, workday, result);
            workday.ModifiedDate = DateTime.Now;
            unitOfWork.Save();

            SolvatorLogger.LogAction(LogActionCode.WorkdayUpdate, GetWorkdayLogMessage(workday));

            return SetStoredFields(result, workday);
        }

        public void DeleteWorkday(Guid workdayId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var workday = unitOfWork.GenericRepository<Workday>().FindById(workdayId);
            if (workday == null)
            {
                return;
            }

            // Logged before the delete, while the employee can still be read for the message.
            SolvatorLogger.LogAction(LogActionCode.WorkdayDelete, GetWorkdayLogMessage(workday));

            RemoveWorkday(unitOfWork, workday);
            unitOfWork.Save();
        }

        public WorkdayModel GetWorkday(Guid employeeId, DateTime date)
        {
            DateTime start = date.Date;
            DateTime end = start.AddDays(1);
            return GetWorkdays(UnitOfWorkFactory.UnitOfWork,
                q => q.Employee_FK == employeeId && q.StartDateTime >= start && q.StartDateTime < end).FirstOrDefault();
        }

        /// <summary>
        /// Empty texts and Guid.Empty turn a filter off; names match on a part, the company id
        /// only as a whole, as in the absence lists.
        /// </summary>
        public IEnumerable<WorkdayModel> GetWorkdaysByQuery(string employeeId, string firstName, string lastName,
            DateTime startDate, DateTime endDate, Guid departmentId)
        {
            employeeId = employeeId?.Trim();
            firstName = firstName?.Trim();
            lastName = lastName?.Trim();
            DateTime start = startDate.Date;
            DateTime end = endDate.Date.AddDays(1);

            return GetWorkdays(UnitOfWorkFactory.UnitOfWork, q => q.StartDateTime >= start && q.StartDateTime < end &&
                (string.IsNullOrEmpty(employeeId) || q.Employee.EmployeeCompanyId == employeeId) &&
                (string.IsNullOrEmpty(firstName) || q.Employee.FirstName.Contains(firstName)) &&
                (string.IsNullOrEmpty(lastName) || q.Employee.LastName.Contains(lastName)) &&
                (departmentId == Guid.Empty || q.Employee.Department_FK == departmentId));
        }

        /// <summary>
        /// Guid.Empty as employeeId returns the workdays of all employees.
        /// </summary>
        public IEnumerable<WorkdayModel> GetWorkdaysByQuery(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            DateTime start = startDate.Date;
            DateTime end = endDate.Date.AddDays(1);

            return GetWorkdays(UnitOfWorkFactory.UnitOfWork, q => q.StartDateTime >= start && q.StartDateTime < end &&
                (employeeId == Guid.Empty || q.Employee_FK == employeeId));
        }

        /// <summary>
        /// workdayAbsenceTypeId is the type to list, Guid.Empty for all types, as the report's type
        /// filter passes it.
        /// </summary>
        public IEnumerable<WorkdayAbsenceModel> GetWorkdayAbsencesByQuery(Guid departmentId, DateTime startDate, DateTime endDate, Guid workdayAbsenceTypeId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            DateTime start = startDate.Date;
            DateTime end = endDate.Date.AddDays(1);
            var entities = SolvatorModel.LoadEntities(unitOfWork);

            return unitOfWork.GenericRepository<WorkdayAbsence>().Get(q => q.Workday.StartDateTime >= start && q.Workday.StartDateTime < end &&
                    (departmentId == Guid.Empty || q.Workday.Employee.Department_FK == departmentId) &&
                    (workdayAbsenceTypeId == Guid.Empty || q.WorkdayAbsenceType_FK == workdayAbsenceTypeId), null, "Workday.Employee")
                .Where(q => IsVisible(q.Workday.Employee))
                .Select(x => GetAbsenceModel(x, entities))
                .OrderBy(o => o.StartDateTime)
                .ToList();
        }

        public IEnumerable<WorkdayShortModel> GetWorkdaysShortByQuery(Guid departmentId, DateTime startDate, DateTime endDate)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            DateTime start = startDate.Date;
            DateTime end = endDate.Date.AddDays(1);
            var entities = SolvatorModel.LoadEntities(unitOfWork);

            return unitOfWork.GenericRepository<Workday>().Get(q => q.StartDateTime >= start && q.StartDateTime < end &&
                    (departmentId == Guid.Empty || q.Employee.Department_FK == departmentId), null, "Employee")
                .Where(q => IsVisible(q.Employee))
                .Select(x => new WorkdayShortModel
                {
                    Id = x.Workday_PK,
                    EmployeeId = x.Employee_FK,
                    WorkDate = x.StartDateTime.Date,
                    ShiftDesignation = entities.Shifts.FirstOrDefault(q => q.Shift_PK == x.Shift_FK)?.Designation,
                    WorkCodeDesignation = entities.WorkCodes.FirstOrDefault(q => q.WorkCode_PK == x.WorkCode_FK)?.Designation
                })
                .ToList();
        }

        /// <summary>
        /// Shows the shift dialog's example times as a workday. A check-in more than two hours
        /// before the check-in start is taken as the next day, and every later time follows the
        /// one before it, as the dialog checks them; an out of zero length is no out.
        /// </summary>
        public WorkdayModel GetWorkdayForExample(DateTime date, ShiftModel shift, TimeSpan checkIn, TimeSpan breakIn, TimeSpan breakOut,
            TimeSpan checkOut, TimeSpan privateOutStart, TimeSpan privateOutEnd, bool calculateOvertime)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var types = unitOfWork.GenericRepository<WorkdayAbsenceType>().Get();

            DateTime checkInTime = date.Date.Add(checkIn);
            if (checkInTime < date.Date.Add(shift.CheckInStartTime).Subtract(WorkdayCalculator.LogMargin))
            {
                checkInTime = checkInTime.AddDays(1);
            }
            DateTime checkOutTime = After(checkInTime, checkOut);
            DateTime breakStart = After(checkInTime, breakIn);
            DateTime privateStart = After(checkInTime, privateOutStart);

            var absences = new List<WorkdayAbsenceModel>
            {
                NewAbsence(types.FirstOrDefault(q => q.Code == AbsenceTypeCode.Out), breakStart, After(breakStart, breakOut)),
                NewAbsence(types.FirstOrDefault(q => q.Code == AbsenceTypeCode.OutPrivate), privateStart, After(privateStart, privateOutEnd))
            };

            return WorkdayCalculator.Calculate(date.Date, shift, checkInTime, checkOutTime,
                absences.Where(q => q.WorkdayAbsenceType != null && q.EndDateTime > q.StartDateTime).ToList(),
                calculateOvertime, WorkdayCalcSettings.Load(unitOfWork));
        }

        /// <summary>
        /// Rebuilds the workdays of every employee of the department (Guid.Empty for all) from the
        /// terminal logs, day by day. False when the result could not be saved.
        /// </summary>
        public bool RecalculateWorkdays(Guid departmentId, DateTime startDate, DateTime endDate, bool excludeModified)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var data = LoadCalcData(unitOfWork);
            startDate = startDate.Date;
            endDate = endDate.Date;

            var logs = GetLogs(unitOfWork, startDate, endDate);
            var employees = unitOfWork.GenericRepository<Employee>().Get(q => departmentId == Guid.Empty || q.Department_FK == departmentId).ToList();

            CalcTotalEmps = employees.Count;
            CalcCurrentEmp = 0;
            foreach (var employee in employees)
            {
                CalcCurrentEmp++;
                var employeeModel = SolvatorModel.GetEmployeeModel(employee, data.Entities);
                var employeeLogs = logs.Where(q => IsEmployeeLog(employee, q)).ToList();
                for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
                {
                    RebuildWorkday(unitOfWork, employeeModel, date, employeeLogs, data, excludeModified);
                }
            }

            return unitOfWork.Save();
        }

        /// <summary>
        /// The workday the logs give for the date with the chosen shift, for the workday dialog to
        /// fill in; nothing is saved, and null means there are no logs.
        /// </summary>
        public WorkdayModel RecalculateWorkday(Guid employeeId, DateTime date, Guid shiftId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var data = LoadCalcData(unitOfWork);
            var employee = unitOfWork.GenericRepository<Employee>().FindById(employeeId);
            var shift = data.Shifts.FirstOrDefault(q => q.Id == shiftId);
            if (employee == null || shift == null)
            {
                return null;
            }

            var existing = FindWorkday(unitOfWork, employeeId, date.Date);
            var logs = GetLogs(unitOfWork, date.Date, date.Date).Where(q => IsEmployeeLog(employee, q));
            var model = BuildFromLogs(SolvatorModel.GetEmployeeModel(employee, data.Entities), date.Date, shift, logs,
                existing != null && existing.CalculateOvertime, data);
            if (model != null && existing != null)
            {
                model.Id = existing.Workday_PK;
            }
            return model;
        }

        /// <summary>
        /// The active types in code order (break, business out, private out), the order of the
        /// monthly report's columns; firstDefault adds an "all types" entry with Guid.Empty
        /// first, which GetWorkdayAbsencesByQuery reads as no type filter.
        /// </summary>
        public IEnumerable<LookupItem> GetWorkdayAbsenceTypes(bool firstDefault = false)
        {
            var list = UnitOfWorkFactory.UnitOfWork.GenericRepository<WorkdayAbsenceType>()
                .Get(q => q.IsActive, q => q.OrderBy(o => o.Code))
                .Select(x => GetAbsenceTypeLookup(x))
                .ToList();

            if (firstDefault)
            {
                list.Insert(0, new LookupItem { Id = Guid.Empty, Designation = "", Name = "- Sva odsustva -" });
            }

            return list;
        }

        /// <summary>
        /// Turns the logs not yet processed into workdays: each log goes to the earliest date
        /// whose shift period holds it, the workday of that date is rebuilt from all its logs, and
        /// the logs are marked processed. A manually edited workday is left as it is, and logs of
        /// an unknown employee stay unprocessed until the employee exists.
        /// </summary>
        public void CalculateWorkdaysFromNewLogs()
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var newLogs = unitOfWork.GenericRepository<TerminalLog>().Get(q => !q.IsProcessed).ToList();
            if (newLogs.Count == 0)
            {
                return;
            }

            var data = LoadCalcData(unitOfWork);
            var logs = GetLogs(unitOfWork, newLogs.Min(q => q.LogDateTime).Date, newLogs.Max(q => q.LogDateTime).Date);
            var employees = unitOfWork.GenericRepository<Employee>().Get();
            var logsByEmployee = newLogs
                .Select(log => new { Log = log, Employee = employees.FirstOrDefault(q => IsEmployeeLog(q, log)) })
                .Where(x => x.Employee != null)
                .GroupBy(x => x.Employee, x => x.Log)
                .ToList();

            CalcTotalEmps = logsByEmployee.Count;
            CalcCurrentEmp = 0;
            foreach (var employeeLogs in logsByEmployee)
            {
                CalcCurrentEmp++;
                var employee = SolvatorModel.GetEmployeeModel(employeeLogs.Key, data.Entities);
                var allLogs = logs.Where(q => IsEmployeeLog(employeeLogs.Key, q)).ToList();
                var dates = employeeLogs.Select(x => GetLogDate(employee, x.LogDateTime, data)).Where(q => q.HasValue).Distinct();
                foreach (DateTime date in dates)
                {
                    RebuildWorkday(unitOfWork, employee, date, allLogs, data, true);
                }
                foreach (var log in employeeLogs)
                {
                    log.IsProcessed = true;
                }
            }

            unitOfWork.Save();
        }

        /// <summary>
        /// The code is the WorkdayAbsenceType.Code the settings screen knows (2 break, 4 private
        /// out); a missing type reads as not part of work time.
        /// </summary>
        public bool GetWorkdayAbsenceTypeForWorkTimePart(int code)
        {
            var type = UnitOfWorkFactory.UnitOfWork.GenericRepository<WorkdayAbsenceType>().Get(q => q.Code == code).FirstOrDefault();
            return type != null && type.IsPartOfWorkTime;
        }

        /// <summary>
        /// Changes only later calculations; stored workdays keep their totals until recalculated.
        /// </summary>
        public void SetWorkdayAbsenceTypeForWorkTimePart(int code, bool isPartOfWorkTime)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var type = unitOfWork.GenericRepository<WorkdayAbsenceType>().Get(q => q.Code == code).FirstOrDefault();
            if (type == null)
            {
                return;
            }

            type.IsPartOfWorkTime = isPartOfWorkTime;
            type.ModifiedDate = DateTime.Now;
            unitOfWork.Save();
        }

        /// <summary>
        /// Deleted schedules are included: their old assignments still give the shifts of those
        /// dates.
        /// </summary>
        private CalcData LoadCalcData(IUnitOfWork unitOfWork)
        {
            var entities = SolvatorModel.LoadEntities(unitOfWork);
            var scheduleServices = new ShiftScheduleServices();
            return new CalcData
            {
                Entities = entities,
                Shifts = entities.Shifts.Select(x => SolvatorModel.GetShiftModel(x)).ToList(),
                ShiftSchedules = entities.ShiftSchedules.Select(x => scheduleServices.GetShiftScheduleModel(x)).ToList(),
                Settings = WorkdayCalcSettings.Load(unitOfWork)
            };
        }

        /// <summary>
        /// Logs from the day before the first date to the day after the last, which covers the
        /// shift periods of those dates and of the day before, including night shifts.
        /// </summary>
        private static List<TerminalLog> GetLogs(IUnitOfWork unitOfWork, DateTime startDate, DateTime endDate)
        {
            DateTime start = startDate.AddDays(-1);
            DateTime end = endDate.AddDays(2);
            return unitOfWork.GenericRepository<TerminalLog>().Get(q => q.LogDateTime >= start && q.LogDateTime < end).ToList();
        }

        /// <summary>
        /// The log's user id is the employee's terminal id, compared as a number when both are
        /// numbers (devices may drop leading zeros), as in the terminal log list; an employee
        /// deactivated before the log does not own it, so a reused id goes to the new employee.
        /// </summary>
        private static bool IsEmployeeLog(Employee employee, TerminalLog log)
        {
            string logId = log.EmployeeId?.Trim();
            string employeeId = employee.EmployeeTerminalId?.Trim();
            bool sameId = !string.IsNullOrEmpty(logId) && (logId == employeeId ||
                (int.TryParse(logId, out int logNumber) && int.TryParse(employeeId, out int employeeNumber) && logNumber == employeeNumber));
            return sameId && (employee.DeactivatedDate == null || employee.DeactivatedDate >= log.LogDateTime);
        }

        /// <summary>
        /// The shift period of the employee's scheduled shift on the date; null on a day off.
        /// </summary>
        private static DateTimePeriod GetPeriod(EmployeeModel employee, DateTime date, CalcData data)
        {
            var shift = SolvatorModel.GetShift(employee, data.ShiftSchedules, data.Shifts, date);
            return shift == null ? null : GetLogPeriod(employee, shift, date, data);
        }

        /// <summary>
        /// The shift's log period, reaching up to the next day's log period (of its scheduled
        /// shift, or of this shift on a day off), so a check-out long after the shift still ends
        /// the workday.
        /// </summary>
        private static DateTimePeriod GetLogPeriod(EmployeeModel employee, ShiftModel shift, DateTime date, CalcData data)
        {
            var period = WorkdayCalculator.GetLogPeriod(shift, date);
            var nextShift = SolvatorModel.GetShift(employee, data.ShiftSchedules, data.Shifts, date.AddDays(1)) ?? shift;
            DateTime nextStart = WorkdayCalculator.GetLogPeriod(nextShift, date.AddDays(1)).StartDateTime;
            if (nextStart > period.EndDateTime)
            {
                period.EndDateTime = nextStart.AddTicks(-1);
            }
            return period;
        }

        private static bool Contains(DateTimePeriod period, DateTime time)
        {
            return period != null && time >= period.StartDateTime && time <= period.EndDateTime;
        }

        /// <summary>
        /// Where two dates' periods overlap, the earlier date keeps the log, so a night shift's
        /// check-out after midnight stays with the night it ends.
        /// </summary>
        private static DateTime? GetLogDate(EmployeeModel employee, DateTime logTime, CalcData data)
        {
            for (DateTime date = logTime.Date.AddDays(-1); date <= logTime.Date.AddDays(1); date = date.AddDays(1))
            {
                if (Contains(GetPeriod(employee, date, data), logTime))
                {
                    return date;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the stored workday of the date from its logs. Without a shift or logs an
        /// automatic workday is removed, since nothing supports it any more, while a manual one
        /// is kept; with excludeModified a manual one is not touched at all.
        /// </summary>
        private void RebuildWorkday(IUnitOfWork unitOfWork, EmployeeModel employee, DateTime date, IEnumerable<TerminalLog> employeeLogs,
            CalcData data, bool excludeModified)
        {
            var shift = SolvatorModel.GetShift(employee, data.ShiftSchedules, data.Shifts, date);
            // The date's workday starts in its log period, or on a day off within the date, and
            // after the period of the day before, which a night shift's workday starts in.
            var period = shift == null ? new DateTimePeriod { StartDateTime = date, EndDateTime = date.AddDays(1) } : GetLogPeriod(employee, shift, date, data);
            var previous = GetPeriod(employee, date.AddDays(-1), data);
            if (previous != null && previous.EndDateTime > period.StartDateTime)
            {
                period.StartDateTime = previous.EndDateTime;
            }
            var existing = FindWorkday(unitOfWork, employee.Id, date, period);
            bool modified = existing != null && existing.ModifiedDate.HasValue;
            if (modified && excludeModified)
            {
                return;
            }

            var model = shift == null ? null : BuildFromLogs(employee, date, shift, employeeLogs, existing != null && existing.CalculateOvertime, data);
            if (model == null)
            {
                if (existing != null && !modified)
                {
                    RemoveWorkday(unitOfWork, existing);
                }
                return;
            }

            model.Remarks = existing?.Remarks;
            var workday = StoreWorkday(unitOfWork, existing, model);
            workday.ModifiedDate = null;
        }

        /// <summary>
        /// The first log of the date's period is the check-in and the last the check-out. A log
        /// between them whose key the terminal binds to an out type starts that out, and the next
        /// log ends it; plain check-in/check-out keys (0 and 1, never bound) in between are
        /// ignored. An approval of overtime already given is kept.
        /// </summary>
        private WorkdayModel BuildFromLogs(EmployeeModel employee, DateTime date, ShiftModel shift, IEnumerable<TerminalLog> employeeLogs,
            bool overtimeApproved, CalcData data)
        {
            var period = GetLogPeriod(employee, shift, date, data);
            var previous = GetPeriod(employee, date.AddDays(-1), data);
            var logs = employeeLogs
                .Where(q => Contains(period, q.LogDateTime) && !Contains(previous, q.LogDateTime))
                .OrderBy(o => o.LogDateTime)
                .ToList();
            if (logs.Count == 0)
            {
                return null;
            }

            var absences = new List<WorkdayAbsenceModel>();
            for (int i = 1; i < logs.Count - 1; i++)
            {
                var key = data.Entities.TerminalWorkdayAbsenceTypes.FirstOrDefault(q => q.Terminal_FK == logs[i].Terminal_FK && q.FuncKey == logs[i].KeyCode);
                var type = key == null ? null : data.Entities.WorkdayAbsenceTypes.FirstOrDefault(q => q.WorkdayAbsenceType_PK == key.WorkdayAbsenceType_FK);
                if (type != null)
                {
                    absences.Add(NewAbsence(type, logs[i].LogDateTime, logs[i + 1].LogDateTime));
                    i++;
                }
            }

            var model = WorkdayCalculator.Calculate(date, shift, logs[0].LogDateTime, logs[logs.Count - 1].LogDateTime, absences, overtimeApproved, data.Settings);
            model.Employee = employee;
            // The work code of the schedule day, or the seeded "normal work" code when the day
            // has none.
            model.WorkCode = SolvatorModel.GetWorkCodeLookup(employee, data.ShiftSchedules, date)
                ?? data.Entities.WorkCodes.Where(q => q.IsSystemType).Select(x => new LookupItem { Id = x.WorkCode_PK, Designation = x.Designation, Name = x.Name }).FirstOrDefault();
            return model;
        }

        /// <summary>
        /// The workday dialog's two times are the check-in and check-out ("Prijava", "Odjava");
        /// the workday follows from them with the same rules as from terminal logs.
        /// </summary>
        private WorkdayModel CalculateManualWorkday(IUnitOfWork unitOfWork, WorkdayModel model)
        {
            var data = LoadCalcData(unitOfWork);
            var employee = unitOfWork.GenericRepository<Employee>().FindById(model.Employee.Id);
            var shift = data.Shifts.First(q => q.Id == model.WorkdayShift.Shift.Id);
            var absences = (model.WorkdayAbsences ?? Enumerable.Empty<WorkdayAbsenceModel>())
                .Select(x => NewAbsence(data.Entities.WorkdayAbsenceTypes.First(q => q.WorkdayAbsenceType_PK == x.WorkdayAbsenceType.Id), x.StartDateTime, x.EndDateTime))
                .ToList();

            var result = WorkdayCalculator.Calculate(model.WorkStartTime.Date, shift, model.WorkStartTime, model.WorkEndTime, absences, model.CalculateOvertime, data.Settings);
            result.Employee = SolvatorModel.GetEmployeeModel(employee, data.Entities);
            result.WorkCode = model.WorkCode;
            result.Remarks = model.Remarks;
            return result;
        }

        /// <summary>
        /// The workday that starts within the period, or without one within the date.
        /// </summary>
        private static Workday FindWorkday(IUnitOfWork unitOfWork, Guid employeeId, DateTime date, DateTimePeriod period = null)
        {
            DateTime start = period?.StartDateTime ?? date;
            DateTime end = period?.EndDateTime ?? date.AddDays(1);
            return unitOfWork.GenericRepository<Workday>()
                .Get(q => q.Employee_FK == employeeId && q.StartDateTime >= start && q.StartDateTime < end)
                .FirstOrDefault();
        }

        /// <summary>
        /// Writes the calculated workday over the stored one (or a new one), replacing its outs;
        /// the caller sets ModifiedDate.
        /// </summary>
        private static Workday StoreWorkday(IUnitOfWork unitOfWork, Workday workday, WorkdayModel model)
        {
            if (workday == null)
            {
                workday = new Workday { Workday_PK = Guid.NewGuid(), CreatedDate = DateTime.Now };
                unitOfWork.GenericRepository<Workday>().Insert(workday);
            }
            foreach (var absence in workday.WorkdayAbsence.ToList())
            {
                unitOfWork.GenericRepository<WorkdayAbsence>().Delete(absence);
            }
            foreach (var absence in model.WorkdayAbsences)
            {
                workday.WorkdayAbsence.Add(new WorkdayAbsence
                {
                    WorkdayAbsence_PK = Guid.NewGuid(),
                    WorkdayAbsenceType_FK = absence.WorkdayAbsenceType.Id,
                    StartDateTime = absence.StartDateTime,
                    EndDateTime = absence.EndDateTime
                });
            }

            workday.Employee_FK = model.Employee.Id;
            workday.Shift_FK = model.WorkdayShift.Shift.Id;
            workday.WorkCode_FK = model.WorkCode.Id;
            workday.StartDateTime = model.WorkStartTime;
            workday.EndDateTime = model.WorkEndTime;
            workday.CheckInDateTime = model.CheckInTime;
            workday.CheckOutDateTime = model.CheckOutTime;
            workday.CalculateOvertime = model.CalculateOvertime;
            workday.WorkTotalMinutes = (int)model.WorkTotalTime.TotalMinutes;
            workday.OvertimeTotalMinutes = (int)model.Overtime.TotalMinutes;
            workday.UndertimeTotalMinutes = (int)model.Undertime.TotalMinutes;
            workday.NightShiftTotalMinutes = (int)model.NightShiftTotalTime.TotalMinutes;
            workday.SaturdayTotalMinutes = (int)model.SaturdayShiftTotalTime.TotalMinutes;
            workday.SundayTotalMinutes = (int)model.SundayShiftTotalTime.TotalMinutes;
            workday.HolidayTotalMinutes = (int)model.HolidayShiftTotalTime.TotalMinutes;
            workday.LateArrivalTotalMinutes = (int)model.LateArrivalTime.TotalMinutes;
            workday.LateArrivalSubtractionTotalMinutes = (int)model.LateArrivalSubtractionTime.TotalMinutes;
            workday.EarlyOutTotalMinutes = (int)model.EarlyOutTime.TotalMinutes;
            workday.EarlyOutSubtractionTotalMinutes = (int)model.EarlyOutSubtractionTime.TotalMinutes;
            workday.BreakOutSubtractionTotalMinutes = (int)model.BreakOutSubtractionTime.TotalMinutes;
            workday.SubtractionTotalMinutes = (int)model.TotalSubtractionTime.TotalMinutes;
            workday.IsOutsideOfShift = model.IsOutsideOfShift;
            workday.IsBreakOutsIrregular = model.IsBreakOutsIrregular;
            workday.Remarks = model.Remarks;
            return workday;
        }

        /// <summary>
        /// Nothing is deleted by cascade, so the outs go first.
        /// </summary>
        private static void RemoveWorkday(IUnitOfWork unitOfWork, Workday workday)
        {
            foreach (var absence in workday.WorkdayAbsence.ToList())
            {
                unitOfWork.GenericRepository<WorkdayAbsence>().Delete(absence);
            }
            unitOfWork.GenericRepository<Workday>().Delete(workday);
        }

        private static WorkdayModel SetStoredFields(WorkdayModel model, Workday workday)
        {
            model.Id = workday.Workday_PK;
            model.CreatedDate = workday.CreatedDate;
            model.ModifiedDate = workday.ModifiedDate;
            return model;
        }

        /// <summary>
        /// Non-admin users get only the workdays of their own departments, as in the absence
        /// lists.
        /// </summary>
        private static bool IsVisible(Employee employee)
        {
            return AppData.User == null || AppData.User.UserType == UserType.Admin ||
                (AppData.User.Departments != null && AppData.User.Departments.Any(q => q.Id == employee.Department_FK));
        }

        /// <summary>
        /// The employees, shifts, work codes and types are loaded once and each employee is
        /// converted once, rather than per workday.
        /// </summary>
        private IEnumerable<WorkdayModel> GetWorkdays(IUnitOfWork unitOfWork, Expression<Func<Workday, bool>> filter)
        {
            var entities = SolvatorModel.LoadEntities(unitOfWork);
            var employees = new Dictionary<Guid, EmployeeModel>();
            var list = new List<WorkdayModel>();

            foreach (var workday in unitOfWork.GenericRepository<Workday>().Get(filter, q => q.OrderBy(o => o.StartDateTime), "Employee,WorkdayAbsence"))
            {
                if (!IsVisible(workday.Employee))
                {
                    continue;
                }
                if (!employees.TryGetValue(workday.Employee_FK, out var employee))
                {
                    employee = SolvatorModel.GetEmployeeModel(workday.Employee, entities);
                    employees.Add(workday.Employee_FK, employee);
                }
                list.Add(GetWorkdayModel(workday, employee, entities));
            }

            return list;
        }

        private WorkdayModel GetWorkdayModel(Workday workday, EmployeeModel employee, EntitiesModel entities)
        {
            var shift = entities.Shifts.FirstOrDefault(q => q.Shift_PK == workday.Shift_FK);
            var workCode = entities.WorkCodes.FirstOrDefault(q => q.WorkCode_PK == workday.WorkCode_FK);

            var model = new WorkdayModel
            {
                Id = workday.Workday_PK,
                Employee = employee,
                // A workday without a shift still gets an empty shift, so lists can read its
                // designation.
                WorkdayShift = shift == null
                    ? new WorkdayShiftModel { Shift = new LookupItem() }
                    : WorkdayCalculator.GetWorkdayShift(SolvatorModel.GetShiftModel(shift), workday.StartDateTime.Date),
                WorkCode = workCode == null ? null : new LookupItem { Id = workCode.WorkCode_PK, Code = workCode.Code, Designation = workCode.Designation, Name = workCode.Name },
                WorkStartTime = workday.StartDateTime,
                WorkEndTime = workday.EndDateTime,
                CheckInTime = workday.CheckInDateTime,
                CheckOutTime = workday.CheckOutDateTime,
                CalculateOvertime = workday.CalculateOvertime,
                WorkTotalTime = TimeSpan.FromMinutes(workday.WorkTotalMinutes),
                Overtime = TimeSpan.FromMinutes(workday.OvertimeTotalMinutes),
                Undertime = TimeSpan.FromMinutes(workday.UndertimeTotalMinutes),
                NightShiftTotalTime = TimeSpan.FromMinutes(workday.NightShiftTotalMinutes),
                SaturdayShiftTotalTime = TimeSpan.FromMinutes(workday.SaturdayTotalMinutes),
                SundayShiftTotalTime = TimeSpan.FromMinutes(workday.SundayTotalMinutes),
                HolidayShiftTotalTime = TimeSpan.FromMinutes(workday.HolidayTotalMinutes),
                LateArrivalTime = TimeSpan.FromMinutes(workday.LateArrivalTotalMinutes),
                LateArrivalSubtractionTime = TimeSpan.FromMinutes(workday.LateArrivalSubtractionTotalMinutes),
                EarlyOutTime = TimeSpan.FromMinutes(workday.EarlyOutTotalMinutes),
                EarlyOutSubtractionTime = TimeSpan.FromMinutes(workday.EarlyOutSubtractionTotalMinutes),
                BreakOutSubtractionTime = TimeSpan.FromMinutes(workday.BreakOutSubtractionTotalMinutes),
                TotalSubtractionTime = TimeSpan.FromMinutes(workday.SubtractionTotalMinutes),
                IsOutsideOfShift = workday.IsOutsideOfShift,
                IsBreakOutsIrregular = workday.IsBreakOutsIrregular,
                Remarks = workday.Remarks,
                CreatedDate = workday.CreatedDate,
                ModifiedDate = workday.ModifiedDate
            };
            WorkdayCalculator.SetOuts(model, workday.WorkdayAbsence
                .OrderBy(o => o.StartDateTime)
                .Select(x => GetAbsenceModel(x, entities))
                .ToList());

            return model;
        }

        private static WorkdayAbsenceModel GetAbsenceModel(WorkdayAbsence absence, EntitiesModel entities)
        {
            var employee = absence.Workday.Employee;
            var shift = entities.Shifts.FirstOrDefault(q => q.Shift_PK == absence.Workday.Shift_FK);
            var model = NewAbsence(entities.WorkdayAbsenceTypes.First(q => q.WorkdayAbsenceType_PK == absence.WorkdayAbsenceType_FK),
                absence.StartDateTime, absence.EndDateTime);
            model.Id = absence.WorkdayAbsence_PK;
            model.WorkdayId = absence.Workday_FK;
            model.DepartmentDesignation = entities.Departments.FirstOrDefault(q => q.Department_PK == employee.Department_FK)?.Designation;
            model.EmployeeId = employee.EmployeeCompanyId;
            model.PersonId = employee.AdditionalInfo;
            model.EmployeeFullName = employee.FirstName + " " + employee.LastName;
            model.Shift = shift == null ? new LookupItem() : new LookupItem { Id = shift.Shift_PK, Designation = shift.Designation, Name = shift.Name };
            return model;
        }

        /// <summary>
        /// Whether the out counts as work time is taken from its type as it is now.
        /// </summary>
        private static WorkdayAbsenceModel NewAbsence(WorkdayAbsenceType type, DateTime start, DateTime end)
        {
            return new WorkdayAbsenceModel
            {
                Id = Guid.NewGuid(),
                StartDateTime = start,
                EndDateTime = end,
                WorkdayAbsenceType = type == null ? null : GetAbsenceTypeLookup(type),
                IsPartOfWorkday = type != null && type.IsPartOfWorkTime
            };
        }

        private static LookupItem GetAbsenceTypeLookup(WorkdayAbsenceType type)
        {
            return new LookupItem
            {
                Id = type.WorkdayAbsenceType_PK,
                Code = type.Code.ToString(),
                Designation = type.Designation,
                Name = type.Name,
                IsChecked = type.IsActive,
                IsSystemType = type.IsSystemType,
                IsWorkTimePart = type.IsPartOfWorkTime,
                CreatedDate = type.CreatedDate,
                ModifiedDate = type.ModifiedDate
            };
        }

        /// <summary>
        /// The time of day on the date of the previous time, or the day after when it would fall
        /// before it.
        /// </summary>
        private static DateTime After(DateTime previous, TimeSpan time)
        {
            DateTime result = previous.Date.Add(time);
            return result < previous ? result.AddDays(1) : result;
        }

        private static string GetWorkdayLogMessage(Workday workday)
        {
            var employee = workday.Employee;
            return $"Radni dan: {workday.StartDateTime:dd.MM.yyyy}, Zaposlenik: {employee?.EmployeeCompanyId} {employee?.FirstName} {employee?.LastName}";
        }
    }
}
