/*
 * Manages employee absences and absence types through a unit of work, and turns stored absences
 * into models that count working days and minutes lost. Every write of an absence first rejects
 * any date overlap with another absence of the same employee, then stamps dates and the current
 * user and saves. The query methods build a filter, and the shared GetAbsences helper preloads
 * holidays, employees, types, entities and workdays once. GetAbsenceModel walks each absence day
 * by day against that data. Absence types go through lookup items, and deleting a type that is
 * still in use only deactivates it.
 */
using PELBETOR.Core.Modules._Shared;
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.Core.Modules.Absences {
	public class AbsenceServices : IAbsenceServices {

		/// <summary>
		/// Passes a null id to the overlap check, so any existing absence of this employee that
		/// shares a day causes an exception before anything is inserted. CreatedDate is set after
		/// UpdateAbsence, so a new record carries both created and modified stamps.
		/// </summary>
		public AbsenceModel AddAbsence(AbsenceBindingModel model) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;

			ThrowIfAbsenceExists(unitOfWork, null, model);

			var absence = new Absence() {
				Absence_PK = Guid.NewGuid(),
				Employee = unitOfWork.GenericRepository<Employee>().FindById(model.EmployeeId)
			};

			UpdateAbsence(unitOfWork, absence, model);

			absence.CreatedDate = DateTime.Now;
			absence.CreatedUsername = AppData.User.UserName;

			unitOfWork.GenericRepository<Absence>().Insert(absence);
			unitOfWork.Save();

			SolvatorLogger.LogAction(LogActionCode.AbsenceAdd, GetAbsenceLogMessage(absence));

			return GetAbsenceModel(absence, unitOfWork);
		}


		/// <summary>
		/// Passes its own id to the overlap check so the record does not collide with itself; all
		/// other absences of the employee still count.
		/// </summary>
		public AbsenceModel UpdateAbsence(Guid absenceId, AbsenceBindingModel model) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;

			ThrowIfAbsenceExists(unitOfWork, absenceId, model);

			var absence = unitOfWork.GenericRepository<Absence>().FindById(absenceId);

			UpdateAbsence(unitOfWork, absence, model);

			unitOfWork.GenericRepository<Absence>().Update(absence);
			unitOfWork.Save();

			SolvatorLogger.LogAction(LogActionCode.AbsenceUpdate, GetAbsenceLogMessage(absence));

			return GetAbsenceModel(absence, unitOfWork);
		}


		/// <summary>
		/// A missing id is ignored rather than reported.
		/// </summary>
		public void DeleteAbsence(Guid absenceId) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absence = unitOfWork.GenericRepository<Absence>().FindById(absenceId);

			if (absence == null) {
				return;
			}

			// The log text reads the absence type and employee from the entity, so it is built
			// before the entity is handed to Delete and Save.
			SolvatorLogger.LogAction(LogActionCode.AbsenceDelete, GetAbsenceLogMessage(absence));

			unitOfWork.GenericRepository<Absence>().Delete(absence);
			unitOfWork.Save();
		}


		public AbsenceModel GetAbsence(Guid absenceId) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absence = unitOfWork.GenericRepository<Absence>().FindById(absenceId);

			if (absence == null) {
				return null;
			}

			return GetAbsenceModel(absence, unitOfWork);
		}



		/// <summary>
		/// Both dates are cut to midnight, then only absences that start on or before startDate and
		/// end on or after endDate match. An absence of 1st to 10th matches a period of 3rd to 5th
		/// but not 3rd to 12th. Absences whose type code is "standby" are left out.
		/// </summary>
		public IEnumerable<AbsenceModel> GetAbsencesInPeriod(Guid employeeId, DateTime startDate, DateTime endDate) {
			startDate = startDate.Date;
			endDate = endDate.Date;

			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absences = unitOfWork.GenericRepository<Absence>().Get(q => q.Employee_FK == employeeId && q.StartDate <= startDate  && q.AbsenceType.Code != "standby" && q.EndDate >= endDate, null, "");

			return GetAbsences(unitOfWork, absences);
		}

		public IEnumerable<AbsenceModel> GetAllEmployeeAbsences(Guid employeeId) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absences = unitOfWork.GenericRepository<Absence>().Get(q => q.Employee_FK == employeeId && q.AbsenceType.Code != "standby", null, "");

			return GetAbsences(unitOfWork, absences);
		}

		/// <summary>
		/// Null or whitespace-only text filters are trimmed to empty and skip their condition, and
		/// Guid.Empty skips the type or department filter. Names match on a substring, while the
		/// company id must match exactly. The date test keeps any absence that shares at least one
		/// day with the range.
		/// </summary>
		public IEnumerable<AbsenceModel> GetAbsencesByQuery(string employeeId, string firstName, string lastName, DateTime startDate, DateTime endDate, Guid absenceTypeId = default(Guid), Guid departmentId = default(Guid)) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;

			employeeId = employeeId?.Trim();
			firstName = firstName?.Trim();
			lastName = lastName?.Trim();

			startDate = startDate.Date;
			endDate = endDate.Date;

			var absences = unitOfWork.GenericRepository<Absence>().Get(q => (string.IsNullOrEmpty(employeeId) || q.Employee.EmployeeCompanyId == employeeId) &&
																			(string.IsNullOrEmpty(firstName) || q.Employee.FirstName.Contains(firstName)) &&
																				(string.IsNullOrEmpty(lastName) || q.Employee.LastName.Contains(lastName)) &&
																					(startDate <= q.EndDate) && (endDate >= q.StartDate) &&
																						(q.AbsenceType.Code != "standby") &&
																							(absenceTypeId == Guid.Empty || absenceTypeId == q.AbsenceType_FK) &&
																								(departmentId == Guid.Empty || departmentId == q.Employee.Department_FK), null, "");

			return GetAbsences(unitOfWork, absences);
		}

		/// <summary>
		/// Guid.Empty here means all employees; the range uses the same shared-day overlap test as
		/// the text query.
		/// </summary>
		public IEnumerable<AbsenceModel> GetAbsencesByQuery(Guid employeeId, DateTime startDate, DateTime endDate) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			startDate = startDate.Date;
			endDate = endDate.Date;
			var absences = unitOfWork.GenericRepository<Absence>().Get(q => (employeeId == Guid.Empty || q.Employee_FK == employeeId) &&
																				(q.AbsenceType.Code != "standby") &&
																					(startDate <= q.EndDate) && (endDate >= q.StartDate), null, "");

			return GetAbsences(unitOfWork, absences);
		}

		/// <summary>
		/// Holidays, employees, absence types and entities are loaded once and passed to
		/// GetAbsenceModel, so the per-absence loop issues no further lookups for them. Empty or
		/// null input gives an empty list, and the result is ordered by start date, newest first.
		/// </summary>
		private IEnumerable<AbsenceModel> GetAbsences(IUnitOfWork unitOfWork, IEnumerable<Absence> absences) {
			var list = new List<AbsenceModel>();

			var entities = SolvatorModel.LoadEntities(unitOfWork);
			var holidays = unitOfWork.GenericRepository<Holiday>().Get(null, null, "");
			var allEmployees = unitOfWork.GenericRepository<Employee>().Get(null, null, "");
			var allAbsenceTypes = unitOfWork.GenericRepository<AbsenceType>().Get(null, null, "");

			List<Workday> workdays;
			if (absences != null && absences.Count() > 0) {
				workdays = new List<Workday>();

				var minDate = absences.Min(q => q.StartDate);
				var maxDate = absences.Max(q => q.EndDate);

				minDate = minDate.Date;
				// Adding a day and comparing with < includes workdays that start at any time on
				// the latest end date. For absences spanning the 2nd to the 9th, workdays from the
				// 2nd 00:00 up to, but not including, the 10th 00:00 are loaded.
				maxDate = maxDate.Date.AddDays(1);

				// Workdays are loaded for all employees across the overall date span, the last
				// date included; GetAbsenceModel filters them by employee.
				workdays = unitOfWork.GenericRepository<Workday>().Get(q => q.StartDateTime >= minDate && q.StartDateTime < maxDate, null, "").ToList();

				foreach (var abs in absences) {
					// Absences whose employee is not found are skipped silently.
					var emp = allEmployees.Where(q => q.Employee_PK == abs.Employee_FK).FirstOrDefault();
					if (emp == null) {
						continue;
					}

					// Non-admin users only get absences of employees in one of their own
					// departments; other rows are dropped without error.
					if (AppData.User.UserType != UserType.Admin) {
						var dep = AppData.User.Departments.Where(q => q.Id == emp.Department_FK).FirstOrDefault();
						if (dep == null) {
							continue;
						}
					}

					list.Add(GetAbsenceModel(abs, unitOfWork, holidays, workdays, allAbsenceTypes, entities));
				}
			}

			return list.OrderByDescending(o => o.StartDate);
		}

		public LookupItem GetAbsenceType(Guid absenceTypeId) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absenceType = unitOfWork.GenericRepository<AbsenceType>().FindById(absenceTypeId);

			if (absenceType == null) {
				return null;
			}

			return GetAbsenceTypeModel(absenceType);
		}

		/// <summary>
		/// A new type starts active and with a fresh key; UpdateAbsenceType then sets its text
		/// fields and ModifiedDate.
		/// </summary>
		public LookupItem AddAbsenceType(string absenceTypeDesignation, string absenceTypeName, string absenceTypeCode) {

			var absenceType = new AbsenceType();
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;

			absenceType.AbsenceType_PK = Guid.NewGuid();
			absenceType.CreatedDate = DateTime.Now;
			absenceType.IsActive = true;
			UpdateAbsenceType(absenceType, absenceTypeDesignation, absenceTypeName, absenceTypeCode);

			unitOfWork.GenericRepository<AbsenceType>().Insert(absenceType);
			unitOfWork.Save();

			return GetAbsenceTypeModel(absenceType);
		}

		public LookupItem UpdateAbsenceType(Guid absenceTypeId, string absenceTypeDesignation, string absenceTypeName, string absenceTypeCode) {

			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absenceType = unitOfWork.GenericRepository<AbsenceType>().FindById(absenceTypeId);

			if (absenceType == null) {
				return null;
			}

			// System types are never changed here, but they are still returned as a lookup item,
			// so callers cannot tell a skipped update from a saved one.
			if (absenceType.IsSystemType == false) {

				UpdateAbsenceType(absenceType, absenceTypeDesignation, absenceTypeName, absenceTypeCode);

				unitOfWork.GenericRepository<AbsenceType>().Update(absenceType);
				unitOfWork.Save();
			}

			return GetAbsenceTypeModel(absenceType);
		}

		/// <summary>
		/// Only IsActive and ModifiedDate change; the type still appears in GetAllAbsenceTypes,
		/// while GetActiveAbsenceTypes hides it.
		/// </summary>
		public void UpdateAbsenceTypeStatus(Guid absenceTypeId, bool status) {

			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absenceType = unitOfWork.GenericRepository<AbsenceType>().FindById(absenceTypeId);

			if (absenceType == null) {
				return;
			}

			absenceType.IsActive = status;
			absenceType.ModifiedDate = DateTime.Now;

			unitOfWork.GenericRepository<AbsenceType>().Update(absenceType);
			unitOfWork.Save();
		}

		public IEnumerable<LookupItem> GetActiveAbsenceTypes(bool addAll = false) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;

			var list = unitOfWork.GenericRepository<AbsenceType>().Get(q => q.DeactivatedDate == null && q.Code != "standby" && q.IsActive == true, null, "").Select(x => GetAbsenceTypeModel(x)).ToList();

			// The extra item has Guid.Empty, the same value that disables the type filter in
			// GetAbsencesByQuery. Its empty Designation sorts it ahead of any type with a
			// non-empty designation.
			if (addAll) {
				list.Add(new LookupItem() {
					Id = Guid.Empty,
					Designation = "",
					Name = "- Sva odsustva -"
				});
			}

			return list.OrderBy(o => o.Designation);
		}

		public IEnumerable<LookupItem> GetAllAbsenceTypes() {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;

			var list = unitOfWork.GenericRepository<AbsenceType>().Get(q => q.DeactivatedDate == null && q.Code != "standby", null, "").Select(x => GetAbsenceTypeModel(x)).ToList();

			return list.OrderBy(o => o.Designation);
		}

		/// <summary>
		/// System types and unknown ids are left untouched. A type still used by any absence is
		/// only stamped with DeactivatedDate, which hides it from both lookup lists. An unused type
		/// is removed.
		/// </summary>
		public void DeleteAbsenceType(Guid absenceTypeId) {
			var unitOfWork = UnitOfWorkFactory.UnitOfWork;
			var absenceType = unitOfWork.GenericRepository<AbsenceType>().FindById(absenceTypeId);

			if (absenceType == null || absenceType.IsSystemType) {
				return;
			}

			if (absenceType.Absence.Count > 0) {
				absenceType.DeactivatedDate = DateTime.Now;

				unitOfWork.GenericRepository<AbsenceType>().Update(absenceType);
				unitOfWork.Save();
			} else {

				unitOfWork.GenericRepository<AbsenceType>().Delete(absenceType);
				unitOfWork.Save();
			}

		}

		/// <summary>
		/// The check uses the same shared-day overlap as the queries. A new 10th to 12th clashes
		/// with an existing 12th to 15th because 10 &lt;= 15 and 12 &gt;= 12. It does not look at
		/// the absence type, so standby absences also block. The message lists the first clash
		/// found with its dates and type name.
		/// </summary>
		private void ThrowIfAbsenceExists(IUnitOfWork unitOfWork, Guid? absenceId, AbsenceBindingModel model) {

			DateTime startDate = model.StartDate.Date;
			DateTime endDate = model.EndDate.Date;

			var exists = unitOfWork.GenericRepository<Absence>().Get(
				q => ((absenceId == null || absenceId != q.Absence_PK) && q.Employee_FK == model.EmployeeId && startDate <= q.EndDate && endDate >= q.StartDate), null, "").FirstOrDefault();

			if (exists != null) {
				var additionalInfo = $"\n\n{exists.StartDate:dd.MM.yyyy.} - {exists.EndDate:dd.MM.yyyy.}   {exists.AbsenceType.Name}";
				throw new Exception($"{ErrorMessages.AbsenceAlreadyExists}{additionalInfo}");
			}
		}

		/// <summary>
		/// Dates are stored without their time part, which keeps the day-based overlap test and the
		/// day loop in GetAbsenceModel consistent.
		/// </summary>
		private void UpdateAbsence(IUnitOfWork unitOfWork, Absence absence, AbsenceBindingModel model) {
			absence.AbsenceType = unitOfWork.GenericRepository<AbsenceType>().FindById(model.AbsenceTypeId);
			absence.Description = model.Description;
			absence.EndDate = model.EndDate.Date;
			absence.StartDate = model.StartDate.Date;

			absence.ModifiedDate = DateTime.Now;
			absence.ModifiedUsername = AppData.User.UserName;
		}

		private LookupItem GetAbsenceTypeModel(AbsenceType absenceType) {
			return new LookupItem() {
				Id = absenceType.AbsenceType_PK,
				Designation = absenceType.Designation,
				Code = absenceType.Code,
				IsChecked = absenceType.IsActive,
				IsSystemType = absenceType.IsSystemType,
				Name = absenceType.Name,
				CreatedDate = absenceType.CreatedDate,
				ModifiedDate = absenceType.ModifiedDate
			};
		}

		private void UpdateAbsenceType(AbsenceType absenceType, string absenceTypeDesignation, string absenceTypeName, string absenceTypeCode) {

			absenceType.Designation = absenceTypeDesignation;
			absenceType.Name = absenceTypeName;
			absenceType.Code = absenceTypeCode;
			absenceType.ModifiedDate = DateTime.Now;

		}

		/// <summary>
		/// Each optional argument left null is loaded here. A single GetAbsence call loads only
		/// that employee's workdays in the absence range, while GetAbsences passes shared preloaded
		/// lists. Without an absenceTypes list, the navigation property is used.
		/// </summary>
		private AbsenceModel GetAbsenceModel(Absence absence,
			IUnitOfWork unitOfWork,
			IEnumerable<Holiday> holidays = null,
			IEnumerable<Workday> workdays = null,
			IEnumerable<AbsenceType> absenceTypes = null,
			EntitiesModel entities = null) {

			var startDt = absence.StartDate.Date;
			var endDt = absence.EndDate.Date;

			if (unitOfWork == null) {
				unitOfWork = UnitOfWorkFactory.UnitOfWork;
			}

			if (holidays == null) {
				holidays = unitOfWork.GenericRepository<Holiday>().Get(null, null, "");
			}

			if (workdays == null) {
				var afterEndDt = endDt.AddDays(1);
				workdays = unitOfWork.GenericRepository<Workday>().Get(q => q.StartDateTime >= startDt && q.StartDateTime < afterEndDt && q.Employee_FK == absence.Employee_FK, null, "");
			}

			if (entities == null) {
				entities = SolvatorModel.LoadEntities(unitOfWork);
			}

			AbsenceType absType = null;
			if (absenceTypes == null) {
				absType = absence.AbsenceType;
			} else {
				absType = absenceTypes.Where(q => q.AbsenceType_PK == absence.AbsenceType_FK).FirstOrDefault();
			}

			var model = new AbsenceModel();
			model.Id = absence.Absence_PK;
			model.AbsenceType = new LookupItem() { Id = absType.AbsenceType_PK, Code = absType.Code, Designation = absType.Designation, Name = absType.Name };
			model.Description = absence.Description;
			model.Employee = SolvatorModel.GetEmployeeModel(absence.Employee, entities);
			model.StartDate = startDt;
			model.EndDate = endDt;

			var totalAbsenceDays = 0;
			var totalAbsenceMinutes = 0;

			//Izracunavanje ukupnih odsustava u danima i minutima
			for (var currDate = startDt; currDate <= endDt; currDate = currDate.AddDays(1)) {

				//Ako je odsustvo preklapalo sa vec postojecim dolaskom
				var workday = workdays.Where(q => q.StartDateTime.Date == currDate.Date && q.Employee_FK == absence.Employee_FK).FirstOrDefault();
				if (workday != null) {
					continue;
				}

				//Ako je odsustvo bilo za vrijeme praznika
				var holiday = holidays.Where(q => q.DATE.Day == currDate.Day && q.DATE.Month == currDate.Month).FirstOrDefault();
				if (holiday != null) {
					continue;
				}

				var shift = SolvatorModel.GetShift(absence.Employee, currDate, entities);

				if (shift != null) {
					totalAbsenceDays++;
					totalAbsenceMinutes += shift.WorkTimeTotalMinutes;
				}
			}

			model.TotalAbsenceDays = totalAbsenceDays;
			model.TotalAbsenceMinutes = totalAbsenceMinutes;

			return model;
		}

		/// <summary>
		/// Dates use day.month.year; the employee part is company id, first name and last name.
		/// </summary>
		private string GetAbsenceLogMessage(Absence absence) {

			return $"Vrsta odsustva: {absence.AbsenceType.Name}, Period: {absence.StartDate.ToString("dd.MM.yyyy")} - {absence.EndDate.ToString("dd.MM.yyyy")}, Zaposlenik: {absence.Employee.EmployeeCompanyId} {absence.Employee.FirstName} {absence.Employee.LastName}";

		}
	}
}
