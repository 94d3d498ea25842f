/*
 * Stores standby periods as Absence records whose type has the code "standby", and maps them to
 * StandbyTimeModel. Add and update first reject any other standby of the same employee that
 * overlaps the given times. They then copy fields through the private UpdateStandbyTime, save, and
 * write an action log line built by GetStandbyLogMessage. Both query overloads fetch matching
 * records and pass them to GetStandbyTimes, which drops records whose employee is not found, and,
 * for non-admin users, records outside the user's departments. Each public call takes its unit of
 * work from UnitOfWorkFactory and passes it down to the helpers.
 */
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.Core.Modules.StandbyTimes
{
    public class StandbyTimeServices : IStandbyTimeServices
    {
        public StandbyTimeModel AddStandbyTime(StandbyTimeModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Runs before anything is built, so an overlapping standby throws and nothing is
            // inserted or logged. Passing null as the id means no existing record is excluded from
            // the check.
            ThrowIfStandbyExists(unitOfWork, null, model);

            Absence standbyTime = new Absence();
            standbyTime.Absence_PK = Guid.NewGuid();
            // The type is looked up by its code, and every query here filters on this same code,
            // so a record stored under another type would not be found as standby.
            standbyTime.AbsenceType = unitOfWork.GenericRepository<AbsenceType>().Get(q => q.Code == "standby").FirstOrDefault();
            standbyTime.Employee = unitOfWork.GenericRepository<Employee>().FindById(model.Employee.Id);
            // Also sets the modified fields, so a new record gets ModifiedDate and
            // ModifiedUsername as well as the created ones.
            UpdateStandbyTime(unitOfWork, standbyTime, model);
            standbyTime.CreatedDate = DateTime.Now;
            standbyTime.CreatedUsername = AppData.User.UserName;

            unitOfWork.GenericRepository<Absence>().Insert(standbyTime);
            unitOfWork.Save();

            // Logged only after Save succeeds; the message reads standbyTime.Employee, which was
            // set above.
            SolvatorLogger.LogAction(LogActionCode.StandbyAdd, GetStandbyLogMessage(standbyTime));

            return GetStandbyTimeModel(standbyTime, unitOfWork);
        }

        public void DeleteStandbyTime(Guid standbyTimeId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Absence standbyTime =  unitOfWork.GenericRepository<Absence>().FindById(standbyTimeId);

            // An unknown id is ignored silently, and nothing is logged or deleted.
            if(standbyTime != null)
            {
                // Here the log is written before Delete and Save, while add and update log after
                // saving.
                SolvatorLogger.LogAction(LogActionCode.StandbyDelete, GetStandbyLogMessage(standbyTime));

                unitOfWork.GenericRepository<Absence>().Delete(standbyTime);
                unitOfWork.Save();
            }
        }

        public StandbyTimeModel UpdateStandbyTime(StandbyTimeModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Passing model.Id excludes the record being edited, so it does not clash with its own
            // old times.
            ThrowIfStandbyExists(unitOfWork, model.Id, model);

            Absence standbyTime = unitOfWork.GenericRepository<Absence>().FindById(model.Id);
            UpdateStandbyTime(unitOfWork, standbyTime, model);
            
            unitOfWork.GenericRepository<Absence>().Update(standbyTime);
            unitOfWork.Save();

            SolvatorLogger.LogAction(LogActionCode.StandbyUpdate, GetStandbyLogMessage(standbyTime));

            return GetStandbyTimeModel(standbyTime, unitOfWork);
        }

        /// <summary>
        /// Only description, times and modified fields are copied. The employee and absence type
        /// stay as stored, even though the overlap check uses model.Employee.Id.
        /// </summary>
        private void UpdateStandbyTime(IUnitOfWork unitOfWork, Absence standbyTime, StandbyTimeModel model)
        {
            standbyTime.Description = model.Description;
            standbyTime.EndDate = model.EndDateTime;
            standbyTime.StartDate = model.StartDateTime;
            standbyTime.ModifiedDate = DateTime.Now;
            standbyTime.ModifiedUsername = AppData.User.UserName;
        }

        /// <summary>
        /// Text filters are trimmed, and null or empty ones are skipped. The employee id matches as
        /// a prefix and the names match as substrings. A non-default departmentId keeps only
        /// records whose employee belongs to that department.
        /// </summary>
        public IEnumerable<StandbyTimeModel> GetStandbyTimesByQuery(string employeeId, string firstName, string lastName, DateTime startDate, DateTime endDate, Guid departmentId = default(Guid))
        {
            // Set req. params
            employeeId = employeeId?.Trim();
            firstName = firstName?.Trim();
            lastName = lastName?.Trim();
            // Whole days: a period is found when it overlaps the days from the start date to the
            // end date.
            startDate = startDate.Date;
            // Example: a start of the 3rd at 14:30 becomes the 3rd at 00:00, and an end of the 5th
            // at 09:00 becomes the 6th at 00:00. A standby from the 5th at 22:00 to the 6th at
            // 02:00 is then found, because it starts before the 6th at 00:00.
            endDate = endDate.Date.AddDays(1);

            // Get UnitOfWork instance
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Get Standby Times
            var standbyTimes = unitOfWork.GenericRepository<Absence>().Get(q =>
                (string.IsNullOrEmpty(employeeId) || q.Employee.EmployeeCompanyId.StartsWith(employeeId)) &&
                (string.IsNullOrEmpty(firstName) || q.Employee.FirstName.Contains(firstName)) &&
                (string.IsNullOrEmpty(lastName) || q.Employee.LastName.Contains(lastName)) &&
                (startDate <= q.EndDate) && (endDate > q.StartDate) &&
                (q.AbsenceType.Code == "standby") &&
                ((departmentId == default(Guid)) || (departmentId == q.Employee.Department_FK)));

            // If department exists - Get employees that belong to it
            if (departmentId != default(Guid))
            {
                // Get employees
                var employees = unitOfWork.GenericRepository<Employee>().Get(q => q.Department_FK == departmentId);

                // Get only those standby times that belong to this employees
                standbyTimes = standbyTimes.Where(sbt => employees.Where(q => q.Employee_PK == sbt.Employee_FK).FirstOrDefault() != null);    
            }

            // Return Standby Times
            return GetStandbyTimes(standbyTimes, unitOfWork);
        }

        /// <summary>
        /// Unlike the text-based overload, the dates are used as given, without rounding to whole
        /// days. The comparisons are strict, so a period that only touches startDate or endDate is
        /// not returned. A default employeeId matches all employees.
        /// </summary>
        public IEnumerable<StandbyTimeModel> GetStandbyTimesByQuery(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            // Get UnitOfWork instance
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Get Entity models
            var standbyTimes = unitOfWork.GenericRepository<Absence>().Get(q => (employeeId == default(Guid) || q.Employee_FK == employeeId) &&
                                (q.AbsenceType.Code == "standby") &&
                                (startDate < q.EndDate) && (endDate > q.StartDate));

            return GetStandbyTimes(standbyTimes, unitOfWork);
        }

        private IEnumerable<StandbyTimeModel> GetStandbyTimes(IEnumerable<Absence> standbytimes, IUnitOfWork unitOfWork)
        {
            var list = new List<StandbyTimeModel>();
            // Loaded once and shared by every model built in the loop, rather than loaded per
            // record.
            var entitiesModel = SolvatorModel.LoadEntities(unitOfWork);
            // All employees are fetched and matched in memory against each record's Employee_FK.
            var employees = unitOfWork.GenericRepository<Employee>().Get();

            foreach (var stb in standbytimes)
            {
                var emp = employees.Where(q => q.Employee_PK == stb.Employee_FK).FirstOrDefault();

                // Records whose employee is not found are dropped from the result.
                if (emp == null)
                    continue;

                // Admins see every record; other users see only records whose employee's
                // department is among their own Departments.
                if(AppData.User.UserType != UserType.Admin)
                {
                    var dept = AppData.User.Departments.Where(q => q.Id == emp.Department_FK).FirstOrDefault();

                    if (dept == null)
                        continue;
                }


                list.Add(GetStandbyTimeModel(stb, unitOfWork, emp, entitiesModel));
            }

            return list;
        }

        /// <summary>
        /// Employee and entities are optional, so list callers can pass values they already hold.
        /// Single-record callers fall back to absence.Employee and a fresh load.
        /// </summary>
        private StandbyTimeModel GetStandbyTimeModel(Absence absence, IUnitOfWork unitOfWork, Employee employee = null, EntitiesModel entities = null)
        {
            /* Get Entity Model if null */
            if(entities == null)
               entities = SolvatorModel.LoadEntities(unitOfWork);

            /* Get emp. if null */
            if (employee == null)
                employee = absence.Employee;

            // Set Standby Model
            StandbyTimeModel model = new StandbyTimeModel();
            model.Id = absence.Absence_PK;
            model.Description = absence.Description;
            model.Employee = SolvatorModel.GetEmployeeModel(employee, entities);
            model.StartDateTime = absence.StartDate;
            model.EndDateTime = absence.EndDate;
            // Example: 22:00 to 06:00 the next day gives 8 hours.
            model.TotalStandbyTime = model.EndDateTime - model.StartDateTime;

            return model;
        }

        private void ThrowIfStandbyExists(IUnitOfWork unitOfWork, Guid? standbyId, StandbyTimeModel model)
        {
            // The comparisons are inclusive, so touching periods count as a clash: an existing
            // 08:00–12:00 blocks a new 12:00–16:00 for the same employee. Only the first clash
            // found is reported.
            var standbyTimeExists = unitOfWork.GenericRepository<Absence>().Get(q => (standbyId == null || standbyId != q.Absence_PK) &&
                                                            q.Employee_FK == model.Employee.Id && q.AbsenceType.Code == "standby" &&
                                                            ((model.StartDateTime <= q.EndDate) && (model.EndDateTime >= q.StartDate))).FirstOrDefault();

            if(standbyTimeExists != null)
            {
                // The clashing period is appended after two line breaks, as day.month.year
                // hour:minute.
                string details = "\n\n" + standbyTimeExists.StartDate.ToString("dd.MM.yyyy. HH:mm") + " - "
                               + standbyTimeExists.EndDate.ToString("dd.MM.yyyy. HH:mm");

                throw new Exception("Pripavnost već postoji u ovom periodu." + details);
            }
        }
        private string GetStandbyLogMessage(Absence absence)
        {
            // The date is taken from the start only, so a period that runs past midnight shows its
            // end time without its end date. absence.Employee must not be null here.
            return "Datum: " + absence.StartDate.ToString("dd.MM.yyyy") 
                + ", Od vremena: " + absence.StartDate.ToString("HH:mm") 
                + ", Do vremena: " + absence.EndDate.ToString("HH:mm")
                + ", Zaposlenik: " + absence.Employee.EmployeeCompanyId + " " + absence.Employee.FirstName + " " + absence.Employee.LastName;
        }
    }
}
