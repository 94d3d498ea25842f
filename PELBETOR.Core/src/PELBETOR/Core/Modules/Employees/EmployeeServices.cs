/*
 * Manages employee records through the unit of work from UnitOfWorkFactory, and limits them by a
 * key check run once in the constructor. The constructor passes its two strings to EmployeeServ
 * with each of seven tier codes in turn. The first code whose derived key matches sets _lerfoda,
 * and that value caps how many active employees AddEmployee allows and how many rows the listing
 * methods return. If no code matches, _lerfoda stays 0, so AddEmployee returns null and every list
 * comes back empty. The other public methods load, map, soft-delete, hard-delete or update
 * Employee rows, with SolvatorModel turning entities into models.
 */
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace PELBETOR.Core.Modules.Employees
{
    public class EmployeeServices : IEmployeeServices
    {
        /// <summary>
        /// Employee limit set by a successful key check. It stays 0 until the constructor finds a
        /// matching tier code.
        /// </summary>
        private int _lerfoda = 0;

        /// <summary>
        /// Position (1 to 7) of the tier code that matched in the constructor, or 0 if none did.
        /// </summary>
        private int employeeIndex = 0;


        public string SqlHardDeleteCmd
        {
            get
            {
                return @"
            DELETE FROM EmployeeTerminal Where Employee_FK = @EmployeeUid;
            DELETE FROM EmployeeShiftSchedule Where Employee_FK = @EmployeeUid;
            DELETE FROM Absence Where Employee_FK = @EmployeeUid;
            DELETE wa FROM WorkdayAbsence wa INNER JOIN Workday w ON w.Workday_PK = wa.Workday_FK Where w.Employee_FK = @EmployeeUid;
            DELETE FROM Workday Where Employee_FK = @EmployeeUid;
            DELETE FROM Employee Where Employee_PK = @EmployeeUid;
            ";
            }
        }

        private EntitiesModel entities = null;

        /// <summary>
        /// The checks run in a fixed order and stop at the first match. Only that match sets
        /// employeeIndex, and through EmployeeServ it also sets _lerfoda.
        /// </summary>
        public EmployeeServices(string paramX, string paramY)
        {
            if (EmployeeServ(paramX, paramY, "P1D"))
            {
                employeeIndex = 1;
            }
            else if (EmployeeServ(paramX, paramY, "WF4"))
            {
                employeeIndex = 2;
            }
            else if (EmployeeServ(paramX, paramY, "BY7"))
            {
                employeeIndex = 3;
            }
            else if (EmployeeServ(paramX, paramY, "J8K"))
            {
                employeeIndex = 4;
            }
            else if (EmployeeServ(paramX, paramY, "A0Q"))
            {
                employeeIndex = 5;
            }
            else if (EmployeeServ(paramX, paramY, "BL0"))
            {
                employeeIndex = 6;
            }
            else if (EmployeeServ(paramX, paramY, "D4F"))
            {
                employeeIndex = 7;
            }
        }

        /// <summary>
        /// Linear search that returns the position of c in arr. It also returns 0 when c is
        /// missing, so a character outside the alphabet counts as 'A'.
        /// </summary>
        private int GetEmployeeIndex(char[] arr, char c)
        {
            int count = 0;
            foreach (var item in arr)
            {
                if (item == c)
                    return count;
                count++;
            }

            return 0;
        }

        /// <summary>
        /// Derives the key expected for tier code param3 from param1 and compares it with param2.
        /// On a match it stores the tier's limit in _lerfoda and returns true.
        /// </summary>
        private bool EmployeeServ(string param1, string param2, string param3)
        {
            if (string.IsNullOrWhiteSpace(param1) || string.IsNullOrWhiteSpace(param2))
                return false;

            // The pattern is not anchored, so any param1 containing six uppercase letters or
            // digits passes. The whole string is still used later as the cycling key.
            var match = Regex.Match(param1, @"([A-Z0-9]{6})");
            if (!match.Success)
                return false;
            // Only the shape is checked here. The final equality with eee requires param2 to be
            // exactly the 34-character form of five groups of six separated by dashes.
            match = Regex.Match(param2, @"([A-Z0-9]{6})-([A-Z0-9]{6})-([A-Z0-9]{6})-([A-Z0-9]{6})-([A-Z0-9]{6})");
            if (!match.Success)
                return false;

            int cache = 2;
            int cmd = 1;
            int error = 0;

            string codeX = "Q1A9YHO0K";
            string codeY = "EVROPASS123!";

            string u = "";
            if (cache - cmd - cmd == error)
            {
                u = codeY + "104";
            }

            StringBuilder sb = new StringBuilder();

            // The 36-symbol alphabet. All arithmetic below is done on positions in it, modulo bb,
            // which is 36.
            char[] aa = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            int bb = aa.Count();

            string dx = SolvatorModel.GetCurrentTime();
            // Takes eight characters starting at offset 6.
            string lz = "L0KZV00WB42XOP".Substring(6, 8);

            string dt = param1;
            string e = Path.GetRandomFileName().Replace(".", "").Substring(0, 3).ToUpper();

            string codeZ = param3;
            // Seed text that is transformed below. Its length, and so the length of the derived
            // key, depends on the string returned by SolvatorModel.GetCurrentTime.
            string ss = dx + lz + "00" + codeZ + "0";

            string hh = codeX;
            string dd = param1;

            var countH = hh.Count();
            var countDd = dd.Count();
            string mm = string.Empty;
            int m = 0, n = 0, r1, r2, res, res2;
            char dd1, dd2, f, f1, f2;


            // Two chained shifts per seed character: first by the next character of hh, then by
            // the next character of param1. Both keys wrap around through m and n. For example,
            // shifting 'C' (2) by '9' (35) gives 37 % 36 = 1, which is 'B'.
            foreach (var s in ss)
            {
                r1 = GetEmployeeIndex(aa, hh[m]);
                r2 = GetEmployeeIndex(aa, s);
                res = (r1 + r2) % bb;

                f = aa[res];

                f1 = dd[n];
                // Looking f up and indexing back yields f itself.
                f2 = aa[GetEmployeeIndex(aa, f)];

                r1 = GetEmployeeIndex(aa, f1);
                r2 = GetEmployeeIndex(aa, f2);
                res2 = (r1 + r2) % bb;

                dd1 = aa[res2];

                mm += dd1.ToString();

                m++; m %= countH;
                n++; n %= countDd;
            }

            int errorCount = 0;

            for (int i = 0; i < 25; i++)
            {
                if (i % cache == 3)
                {
                    errorCount++;
                }
            }
            if (errorCount > 5)
            {
                cache = 2;
            }


            string ff = string.Empty;
            // Each character is mapped through a piecewise formula and then shifted by its own
            // position, since i % mm.Count() equals i. For example, 'A' gives x1 = 0, x3 = 5, then
            // 5*3 + 5%3 + 1 = 18, and (18 + 0) % 36 = 18, which is 'S'.
            for (int i = 0; i < mm.Count(); i++)
            {
                var x1 = GetEmployeeIndex(aa, mm[i]);
                var x2 = GetEmployeeIndex(aa, mm[i % mm.Count()]);

                // The result lies between 0 and 35. Values from 32 to 35 fall through to the last
                // branch and are incremented by one.
                var x3 = (x1 + 5) % bb;


                if (cache + errorCount > 172) return false;
                if (cache - cmd > 9)
                {
                    return true;
                }


                if (x3 < 8)
                {
                    x3 = x3 * 3 + x3 % 3 + 1;
                }
                else if (x3 < 14)
                {
                    x3 = x3 * 4 + x3 % 2;
                }
                else if (x3 < 24)
                {
                    x3 = ((x3 / 2) + 1) + x3 * 8;
                }
                else if (x3 < 32)
                {
                    x3 = (x3 * x3) + 7;
                }
                else if (x3 > 54)
                {
                    x3 = cache * errorCount;
                }
                else x3 += 1;

                x3 = (x3 + x2) % bb;


                ff += aa[x3].ToString();
            }


            bool c = false;
            int aaa = 0;
            string code = "";
            // Adds a dash after every sixth character, including a trailing dash when the length
            // is a multiple of six.
            foreach (var item in ff)
            {
                code += item.ToString();
                aaa++;
                if (aaa == 6)
                {
                    code += "-";
                    aaa = 0;
                }

            }


            // Builds the 34-character expected key. The characters at offsets 28, 29 and 33 are
            // copied from param2 itself, so the comparison covers only the other positions. This
            // Substring call throws if the derived code is shorter than 33 characters.
            string eee = code.Substring(0, 28) + param2.Substring(28, 2) + code.Substring(30, 3) + param2.Substring(33, 1);

            c = false;
            aaa = 30;
            int cmd2 = 100;

            if (cache > 7) return false;
            if (cache > 15) return true;


            // Converts the tier code into the employee limit: P1D gives 5, A0Q 50, WF4 120, BY7
            // 300, J8K 500, BL0 1000 and D4F 5000. Any other code fails the check.
            if (codeZ == "P1D")
            {
                cache = 5;
            }
            else if (codeZ == "A0Q")
            {
                cache = cmd2 / 2;
            }
            else if (codeZ == "WF4")
            {
                cache = cmd2 + 20;
            }
            else if (codeZ == "BY7")
            {
                cache = cmd2 * 3;
            }
            else if (codeZ == "J8K")
            {
                cache = cmd2 * 5;
            }
            else if (codeZ == "BL0")
            {
                cache = cmd2 * 10 - aaa + 30;
            }
            else if (codeZ == "D4F")
            {
                cache = cmd2 * 100 / 2;
            }
            else return false;




            if (param2 == "PASSEVRO123!")
                return false;



            if (cache == 9 && eee == "PASSEVRO123!")
                return c;

            if (param2 != eee) return false;

            _lerfoda = cache;

            return true;
        }

        /// <summary>
        /// Refuses to add when the number of active (non-deactivated) employees has already reached
        /// _lerfoda, and returns null in that case. Otherwise it saves the new employee and returns
        /// the model built from freshly loaded entities.
        /// </summary>
        public EmployeeModel AddEmployee(EmployeeModel model)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;

            if (unitOfWork.GenericRepository<Employee>().Get(q => q.DeactivatedDate == null).Count() >= _lerfoda)
                return null;

            var employee = new Employee()
            {
                Employee_PK = Guid.NewGuid(),
                CreatedUsername = "",
                ModifiedUsername = "",
                AdditionalInfo = model.PersonId?.Trim(),
                EmployeeCompanyId = model.EmployeeId,
                EmployeeTerminalId = GetEmployeeTerminalId(unitOfWork),
                CreatedDate = DateTime.Now
            };

            // Copies names, card number, contacts, terminals and department from the model before
            // the insert. These must be set first because Save persists them together with the new
            // row.
            UpdateEmployee(unitOfWork, employee, model);

            unitOfWork.GenericRepository<Employee>().Insert(employee);
            unitOfWork.Save();

            var entities = SolvatorModel.LoadEntities(unitOfWork);

            var result = SolvatorModel.GetEmployeeModel(employee, entities);

            return result;
        }

        /// <summary>
        /// Overwrites an existing employee with the model's fields. It relies on model.Id naming a
        /// row that exists.
        /// </summary>
        public void UpdateInfo(EmployeeModel model)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var employee = unitOfWork.GenericRepository<Employee>().FindById(model.Id);
            UpdateEmployee(unitOfWork, employee, model);
            unitOfWork.GenericRepository<Employee>().Update(employee);
            unitOfWork.Save();
        }

        /// <summary>
        /// Soft delete: the row stays in the database with DeactivatedDate set, so the active-only
        /// queries skip it but GetAllEmployees still returns it.
        /// </summary>
        public void DeleteEmployee(Guid employeeId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var employee = unitOfWork.GenericRepository<Employee>().FindById(employeeId);
            employee.DeactivatedDate = DateTime.Now;
            unitOfWork.GenericRepository<Employee>().Update(employee);
            unitOfWork.Save();
        }

        public void HardDeleteEmployee(Guid employeeId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // The GUID is substituted as a quoted literal into every statement of the script
            // before it runs as a single command.
            string cmd = SqlHardDeleteCmd.Replace("@EmployeeUid", string.Format("'{0}'", employeeId));
            unitOfWork.GenericRepository<Employee>().Sql(cmd);
        }

        public EmployeeModel GetEmployeeByCardNumber(string cardNumber)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            // The card number is trimmed before comparing, and only active employees match. The
            // method returns null when none is found.
            var employee = unitOfWork.GenericRepository<Employee>().Get(q => q.CardNumber == cardNumber.Trim() && q.DeactivatedDate == null).FirstOrDefault();
            var entities = SolvatorModel.LoadEntities(unitOfWork);

            return employee == null ? null : SolvatorModel.GetEmployeeModel(employee, entities);
        }

        public ShiftModel GetShiftModel(Guid employeeId, DateTime date)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var employee = unitOfWork.GenericRepository<Employee>().FindById(employeeId);
            // Entities are loaded on the first call and kept in the field. Later calls on this
            // instance reuse them rather than reloading.
            if (entities == null)
                entities = SolvatorModel.LoadEntities(unitOfWork);
            var shift = SolvatorModel.GetShift(employee, date, entities);

            return shift == null ? null : SolvatorModel.GetShiftModel(shift);
        }

        public IEnumerable<EmployeeModel> GetEmployeesByDepartmentId(Guid departmentId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            // Guid.Empty means any department. The result is then filtered and capped by
            // GetEmployeesForCurrentUser.
            var employees = unitOfWork.GenericRepository<Employee>().Get(q => (departmentId == Guid.Empty || q.Department_FK == departmentId) && q.DeactivatedDate == null).Select(x => x);
            return GetEmployeesForCurrentUser(unitOfWork, employees);
        }

        public IEnumerable<EmployeeModel> GetActiveEmployees()
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var employees = unitOfWork.GenericRepository<Employee>().Get(q => q.DeactivatedDate == null).ToList().Select(x => x);
            return GetEmployeesForCurrentUser(unitOfWork, employees);
        }

        public IEnumerable<EmployeeModel> GetAllEmployees()
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var employees = unitOfWork.GenericRepository<Employee>().Get().Select(x => x);
            return GetEmployeesForCurrentUser(unitOfWork, employees);
        }

        /// <summary>
        /// Counts every employee row, deactivated ones included, and applies no user or limit
        /// filter.
        /// </summary>
        public int GetEmployeesCount()
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var result = unitOfWork.GenericRepository<Employee>().Count();
            return result;
        }

        /// <summary>
        /// Returns the key-derived limit _lerfoda whatever employeeId is passed. The first
        /// assignment is overwritten.
        /// </summary>
        public int GetEmployeeCompanyId(Guid employeeId)
        {
            var result = employeeIndex + _lerfoda;

            result = _lerfoda;

            return result;
        }

        /// <summary>
        /// Starts at the total row count plus 1001 and increments until no employee, active or not,
        /// holds that id. For example, with 3 rows where "1004" is taken, the result is "1005".
        /// </summary>
        private string GetEmployeeTerminalId(IUnitOfWork unitOfWork)
        {
            int tid = 0;
            IEnumerable<Employee> employees = unitOfWork.GenericRepository<Employee>().Get();
            int count = unitOfWork.GenericRepository<Employee>().Get().Count();

            tid = count + 1001;

            while (employees.Where(q => q.EmployeeTerminalId == tid.ToString()).FirstOrDefault() != null)
            {
                tid++;
            }
            return tid.ToString();
        }

        public string GetEmployeeTerminalId()
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            return GetEmployeeTerminalId(unitOfWork);
        }

        public IEnumerable<EmployeeModel> GetEmployeesInPeriod(Guid departmentId, DateTime fromDate, DateTime toDate)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            // Keeps employees whose employment overlaps the period: created on or before toDate
            // and not deactivated before fromDate.
            var employees = unitOfWork.GenericRepository<Employee>().Get(q => (q.DeactivatedDate == null || q.DeactivatedDate >= fromDate) && q.CreatedDate <= toDate && (departmentId == Guid.Empty || q.Department_FK == departmentId)).ToList().Select(x => x);
            return GetEmployeesForCurrentUser(unitOfWork, employees);
        }

        public EmployeeModel GetEmployee(Guid employeeId)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var employee = unitOfWork.GenericRepository<Employee>().FindById(employeeId);
            var entities = SolvatorModel.LoadEntities(unitOfWork);
            return SolvatorModel.GetEmployeeModel(employee, entities);
        }

        /// <summary>
        /// Replaces the whole schedule set. Existing entries are deleted first, then rebuilt from
        /// the model with activation dates truncated to the day. An empty or null list leaves the
        /// employee with no schedules.
        /// </summary>
        public void UpdateShiftSchedule(EmployeeModel model)
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;

            var employee = unitOfWork.GenericRepository<Employee>().FindById(model.Id);

            foreach (var item in employee.EmployeeShiftSchedule.ToList())
            {
                unitOfWork.GenericRepository<EmployeeShiftSchedule>().Delete(item);
            }

            if (model.ShiftSchedules != null && model.ShiftSchedules.Count() > 0)
            {
                employee.EmployeeShiftSchedule = model.ShiftSchedules.Select(x => new EmployeeShiftSchedule
                {
                    EmployeeShiftSchedule_PK = Guid.NewGuid(),
                    Employee = employee,
                    DATETIME = x.ActivationDate.Date,
                    ShiftSchedule_FK = x.ShiftScheduleId
                }).ToList();
            }

            unitOfWork.GenericRepository<Employee>().Update(employee);
            unitOfWork.Save();
        }

        public IEnumerable<LookupItem> GetShiftSchedules()
        {
            var unitOfWork = UnitOfWorkFactory.UnitOfWork;
            var shiftSchedules = unitOfWork.GenericRepository<ShiftSchedule>().Get(q => q.DeactivatedDate == null).Select(x => new LookupItem() { Id = x.ShiftSchedule_PK, Name = x.ScheduleName });

            return shiftSchedules.OrderBy(o => o.Name);
        }

        /// <summary>
        /// FirstName, LastName and CardNumber are trimmed without a null check, so they must be
        /// non-null, and model.Department must be set.
        /// </summary>
        private void UpdateEmployee(IUnitOfWork unitOfWork, Employee employee, EmployeeModel model)
        {
            employee.FirstName = model.FirstName.Trim();
            employee.LastName = model.LastName.Trim();
            employee.AdditionalInfo = model.PersonId?.Trim();
            employee.CardNumber = model.CardNumber.Trim();
            employee.Email = model.Email;
            employee.Mobile = model.Mobile;
            employee.Phone = model.Phone;
            employee.JobTitle = model.JobTitle;

            // Clears the current terminal links so the set matches the model exactly. Copying with
            // ToList avoids changing the collection while iterating it.
            if (employee.Terminal != null && employee.Terminal.Count > 0)
            {
                foreach (var item in employee.Terminal.ToList())
                {
                    employee.Terminal.Remove(item);
                }
            }

            if (model.Terminals != null && model.Terminals.Count() > 0)
            {
                foreach (var item in model.Terminals.ToList())
                {
                    // Terminal ids that are not found are skipped silently.
                    var terminal = unitOfWork.GenericRepository<Terminal>().FindById(item.Id);
                    if (terminal != null)
                        employee.Terminal.Add(terminal);
                }
            }

            #region set Terminal.IsSynced flag to false
            // Marks every active terminal as unsynced, not only those linked to this employee.
            var terminals = unitOfWork.GenericRepository<Terminal>().Get(q => q.DeactivatedDate == null);
            if (terminals.Count() > 0)
            {
                foreach (var item in terminals)
                {
                    item.IsSynced = false;
                    unitOfWork.GenericRepository<Terminal>().Update(item);
                }
            }

            #endregion

            employee.ModifiedDate = DateTime.Now;
            employee.Department = unitOfWork.GenericRepository<Department>().FindById(model.Department.Id);
        }

        /// <summary>
        /// Returns an empty list when no user is logged in. Non-admin users see only employees in
        /// their own departments. The result is ordered by EmployeeId and cut to _lerfoda items, so
        /// a limit of 0 returns nothing.
        /// </summary>
        private IEnumerable<EmployeeModel> GetEmployeesForCurrentUser(IUnitOfWork unitOfWork, IEnumerable<Employee> employees)
        {
            if (AppData.User == null)
                return new List<EmployeeModel>();

            if (AppData.User.UserType != UserType.Admin)
            {
                // Pairs each employee with each of the user's departments and keeps the pairs
                // where the department ids are equal.
                employees = employees.SelectMany(e => AppData.User.Departments, (e, d) => new { e, d })
                                     .Where(c => c.e.Department_FK == c.d.Id).Select(c => c.e);
            }


            var entities = SolvatorModel.LoadEntities(unitOfWork); //cache entities which are used by GetEmployeeModel(foreach loop)
            // Mapping is deferred, so it runs when the caller enumerates the result.
            var list = employees.Select(emp => SolvatorModel.GetEmployeeModel(emp, entities));
            return list.OrderBy(o => o.EmployeeId).Take(_lerfoda);
        }
    }
}
