/*
 * Manages terminal records through the unit of work returned by UnitOfWorkFactory.UnitOfWork: it
 * reads, adds, updates, deactivates or deletes terminals, assigns them to employees, and imports
 * and lists their logs. The constructor runs TerminalLoads on its two strings with up to seven
 * tier codes in turn. The first code that succeeds sets seroq316 and maxTerm. seroq316 (1 by
 * default) caps how many active terminals GetAllTerminals returns and AddTerminal allows, and it
 * is the value GetTerminalsCount reports. The private UpdateTerminal copies model fields and
 * rebuilds function-key rows for both AddTerminal and the public UpdateTerminal.
 */
using PELBETOR.Data;
using PELBETOR.Core.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Management;
using System.Windows.Forms;

namespace PELBETOR.Core.Modules.Terminals
{
    using TerminalTypeCode = TerminalDevice.Interface.Constants.TerminalTypeCode;

    public class TerminalServices : ITerminalServices
    {
        /// <summary>
        /// Terminal limit, starting at 1. It is replaced only when TerminalLoads succeeds, and then
        /// takes that tier's rdx value.
        /// </summary>
        private int seroq316 = 1;
        /// <summary>
        /// Set by the constructor from the matching tier code; only GetTerminalsCount reads it.
        /// </summary>
        private int maxTerm = 0;

        /// <summary>
        /// Returns the position of c in arr, or 0 when c is absent. A character outside the
        /// alphabet therefore counts the same as its first symbol. For example, GetTerm(rkx, 'C')
        /// is 2 and GetTerm(rkx, '-') is 0.
        /// </summary>
        private int GetTerm(char[] arr, char c)
        {
            int idx = 0;
            foreach (char t in arr)
            {
                if (t == c) return idx;
                idx++;
            }
            return 0;
        }

        /// <summary>
        /// Returns true only when param2 equals a string built from param1, the processor ID, part
        /// of the current date and the tier code param3. On success it stores the tier's value in
        /// seroq316.
        /// </summary>
        private bool TerminalLoads(string param1, string param2, string param3, bool param4)
        {
            if (string.IsNullOrWhiteSpace(param1) || string.IsNullOrWhiteSpace(param2)) return false;
            // Regex.Match is not anchored, so param1 only needs to contain six consecutive
            // uppercase letters or digits somewhere.
            Match rax = Regex.Match(param1, "([A-Z0-9]{6})");
            if (!rax.Success) return false;
            // A match needs at least 34 characters, so the later Substring(28, 2) and
            // Substring(33, 1) calls on param2 stay in range.
            rax = Regex.Match(param2, "([A-Z0-9]{6})-([A-Z0-9]{6})-([A-Z0-9]{6})-([A-Z0-9]{6})-([A-Z0-9]{6})");
            if (!rax.Success) return false;
            int rbx = 0;
            int rcx = 0;
            int rdx = 2;
            int rex = 1;
            string rgx = "<LICENSE_KEY>";
            // The 36-symbol alphabet. rlx is 36, so every index sum below wraps modulo 36.
            char[] rkx = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();
            int rlx = rkx.Count();
            // The processor ID is cached in AppData.CpuId. WMI is queried only while the cache is
            // empty, and the first Win32_Processor result is kept. Any exception during the query
            // makes the check fail.
            string rmx_cpu = AppData.CpuId;
            if (string.IsNullOrEmpty(AppData.CpuId))
            {
                try
                {
                    var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        rmx_cpu = queryObj["ProcessorId"].ToString();
                        AppData.CpuId = rmx_cpu;
                        break;
                    }
                }
                catch { return false; }
            }
            // Keeps only the last 8 characters of SolvatorModel.GetCurrentDate(), so the derived
            // string changes whenever that part changes.
            string rnx = SolvatorModel.GetCurrentDate();
            rnx = rnx.Substring(rnx.Length - 8, 8);
            string rqx = param3;
            // The source string is the CPU id, the date part, "00", the tier code and "0". Each of
            // its characters yields one output character.
            string rsx = rmx_cpu + rnx + "00" + rqx + "0";
            string rtx = rgx;
            string rux = param1;
            int rvx = rtx.Count();
            int rwx = rux.Count();
            string ryx = "";
            // Each source index is added to the index of the next character of rtx, and the result
            // is then added to the index of the next character of param1. Both cycle and wrap mod
            // 36. Example: zZ=30 and xX=10 give wW=4 ('E'); a param1 character at index 33 then
            // gives (33+4)%36=1, which is 'B'.
            foreach (char cx in rsx)
            {
                int zZ = GetTerm(rkx, cx);
                char yY = rtx[rbx];
                int xX = GetTerm(rkx, yY);
                int wW = (zZ + xX) % rlx;
                char c1 = rkx[wW];
                char c2 = rux[rcx];
                int tT = GetTerm(rkx, c2);
                wW = GetTerm(rkx, c1);
                int aA = (tT + wW) % rlx;
                char bB = rkx[aA];
                ryx += bB;
                rbx++;
                rbx %= rvx;
                rcx++;
                rcx %= rwx;
            }
            int cnt = 0;
            for (int i = 0; i < 25; i++)
            {
                if (i % rdx == 3) cnt++;
            }
            if (cnt > 5)
            {
                rdx = 2;
            }
            string rzx = "";
            rbx = 0;
            rbx = 0;
            // Second pass. Each character index is shifted by 5 mod 36, remapped by the range
            // formula below, then added to its own index again (fF equals eE because rbx stays
            // below the length). Example: eE=3 gives gG=8, so 4*8+0=32, and (32+3)%36=35 gives
            // '9'.
            for (; rbx < ryx.Count(); rbx++)
            {
                int eE = GetTerm(rkx, ryx[rbx]);
                int fF = GetTerm(rkx, ryx[rbx % ryx.Count()]);
                int gG = (eE + 5) % rlx;
                if (rdx + cnt > 172) return false;
                if (rdx - rex > 9)
                {
                    return true;
                }
                if (gG < 8) gG = 3 * gG + gG % 3 + 1;
                else if (gG < 14) gG = 4 * gG + gG % 2;
                else if (gG < 24) gG = gG / 2 + 1 + gG * 8;
                else if (gG < 32) gG = gG * gG + 7;
                else if (gG > 54)
                {
                    gG = rdx * cnt;
                }
                else gG += 1;
                gG = (gG + fF) % rlx;
                rzx += rkx[gG];
            }
            bool sD = false;
            rbx = 0;
            string gF = "";
            // Splits rzx into blocks of six characters separated by hyphens, the same shape as
            // param2.
            foreach (char iI in rzx)
            {
                gF += iI;
                rbx++;
                if (rbx == 6)
                {
                    gF += "-";
                    rbx = 0;
                }
            }
            // jJ keeps characters 0–27 and 30–32 of the derived string. It copies positions 28–29
            // and 33 from param2 itself, so the final comparison does not check those three
            // characters.
            string jJ = gF.Substring(0, 28) + param2.Substring(28, 2) + gF.Substring(30, 3) + param2.Substring(33, 1);
            cnt = 2;
            if (rdx > 7) return false;
            // Maps the tier code to rdx: P1D 2, A0Q 1, WF4 2, BY7 3, J8K 5, BL0 10, D4F 50. Any
            // other code fails.
            if (param3 == "P1D") rdx = cnt;
            else if (param3 == "A0Q") rdx = cnt / 2;
            else if (param3 == "WF4") rdx = cnt;
            else if (param3 == "BY7") rdx = cnt + 1;
            else if (param3 == "J8K") rdx = cnt * 2 + 1;
            else if (param3 == "BL0") rdx = cnt * 5;
            else if (param3 == "D4F") rdx = cnt * 20 + 10;
            else return false;
            if (param2 == "<MASTER_PASSWORD>") return false;
            if (rdx == 9 && jJ == "<MASTER_PASSWORD>") return sD;
            // Only an exact match of the whole 34-character string succeeds and stores rdx as the
            // terminal limit.
            if (param2 != jJ) return false;
            seroq316 = rdx;
            return true;
        }

        /// <summary>
        /// Codes are tried in the order P1D, WF4, BY7, J8K, A0Q, BL0, D4F, and the first success
        /// wins. Because success also sets seroq316, BL0 gives seroq316=10 and maxTerm=5. If no
        /// code matches, both fields keep their defaults of 1 and 0.
        /// </summary>
        public TerminalServices(string paramA, string paramB, bool paramC = false)
        {
            if (TerminalLoads(paramA, paramB, "P1D", paramC))
            {
                maxTerm = 3;
            }
            else if (TerminalLoads(paramA, paramB, "WF4", paramC))
            {
                maxTerm = 1;
            }
            else if (TerminalLoads(paramA, paramB, "BY7", paramC))
            {
                maxTerm = 2;
            }
            else if (TerminalLoads(paramA, paramB, "J8K", paramC))
            {
                maxTerm = 2;
            }
            else if (TerminalLoads(paramA, paramB, "A0Q", paramC))
            {
                maxTerm = 10;
            }
            else if (TerminalLoads(paramA, paramB, "BL0", paramC))
            {
                maxTerm = 5;
            }
            else if (TerminalLoads(paramA, paramB, "D4F", paramC))
            {
                maxTerm = 50;
            }
        }
        /// <summary>
        /// Returns null when no terminal has that id.
        /// </summary>
        public TerminalModel GetTerminal(Guid terminalId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            return terminal != null ? this.GetTerminalModel(terminal) : null;
        }

        /// <summary>
        /// Only terminals without a DeactivatedDate are included. They are ordered by name and cut
        /// to at most seroq316 items.
        /// </summary>
        public IEnumerable<TerminalModel> GetAllTerminals()
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            IEnumerable<TerminalModel> terminals = unitOfWork.GenericRepository<Terminal>().Get(q => q.DeactivatedDate == null).Select(x => GetTerminalModel(x));
            return terminals.OrderBy(o => o.Name).Take(seroq316);
        }

        /// <summary>
        /// A default Guid for terminalId means every terminal, and a null or empty employeeId means
        /// every employee. Otherwise the employee id is matched as a substring. Both date bounds
        /// are inclusive. The terminal, absence type, mapping and employee tables are read whole
        /// and matched per log in memory.
        /// </summary>
        public IEnumerable<TerminalLogModel> GetLogs(Guid terminalId, string employeeId, DateTime startDt, DateTime endDt)
        {
            List<TerminalLogModel> terminalLogs = new List<TerminalLogModel>();
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            employeeId = employeeId?.Trim();
            IEnumerable<Terminal> terminals = unitOfWork.GenericRepository<Terminal>().Get();
            IEnumerable<WorkdayAbsenceType> absenceTypes = unitOfWork.GenericRepository<WorkdayAbsenceType>().Get();
            IEnumerable<TerminalWorkdayAbsenceType> terminalAbsenceTypes = unitOfWork.GenericRepository<TerminalWorkdayAbsenceType>().Get();
            IEnumerable<Employee> employees = unitOfWork.GenericRepository<Employee>().Get();
            IEnumerable<TerminalLog> logs = unitOfWork.GenericRepository<TerminalLog>().Get(q => (terminalId == default(Guid) || terminalId == q.Terminal_FK) && (string.IsNullOrEmpty(employeeId) || q.EmployeeId.Contains(employeeId)) && q.LogDateTime >= startDt && q.LogDateTime <= endDt);
            if (logs != null && logs.Count() > 0)
            {
                // Newest logs first, and at most 10000 are turned into models.
                IEnumerable<TerminalLog> logsSorted = logs.OrderByDescending(o => o.LogDateTime).Take(10000);
                foreach (var log in logsSorted)
                {
                    Terminal terminal = terminals.Where(q => q.Terminal_PK == log.Terminal_FK).FirstOrDefault();
                    int empIdInt = 0;
                    // The absence type is resolved through this terminal's function-key mapping
                    // for the log's KeyCode. When no mapping exists, KeyName falls back to
                    // Resources.CheckInCheckOut.
                    TerminalWorkdayAbsenceType tKey = terminalAbsenceTypes.Where(twat => log.KeyCode == twat.FuncKey && twat.Terminal_FK == log.Terminal_FK).FirstOrDefault();
                    WorkdayAbsenceType absenceType = null;
                    if (tKey != null)
                    {
                        absenceType = absenceTypes.Where(wat => wat.WorkdayAbsenceType_PK == tKey.WorkdayAbsenceType_FK).FirstOrDefault();
                    }
                    Employee employee = employees.Where(q => q.EmployeeTerminalId == log.EmployeeId).FirstOrDefault();
                    int empIdIntWanted = 0;
                    // Fallback numeric match, so a log id "0042" finds an employee whose terminal
                    // id is "42".
                    if (employee == null && Int32.TryParse(log.EmployeeId, out empIdIntWanted)) employee = employees.Where(q => Int32.TryParse(q.EmployeeTerminalId, out empIdInt) && empIdInt == empIdIntWanted).FirstOrDefault();
                    string keyName = "";
                    // VerifyMode values 1, 2, 3 and 15 or above map to their own resource strings.
                    // Every other value, such as 0 or 4 to 14, uses VerificationTerminal.
                    if (log.VerifyMode == 1)
                    {
                        keyName = Resources.VerificationFP;
                    }
                    else if (log.VerifyMode == 2)
                    {
                        keyName = Resources.VerificationPIN;
                    }
                    else if (log.VerifyMode == 3)
                    {
                        keyName = Resources.VerificationPass;
                    }
                    else if (log.VerifyMode >= 15)
                    {
                        keyName = Resources.VerificationExternalReader;
                    }
                    else keyName = Resources.VerificationTerminal;
                    TerminalLogModel terminalLog = new TerminalLogModel
                    {
                        EmployeeId = log.EmployeeId,
                        EmployeeCompanyId = employee != null ? employee.EmployeeCompanyId : "",
                        LogDateTime = log.LogDateTime,
                        TerminalId = terminal.Terminal_PK,
                        TerminalName = terminal.Name,
                        VerificationType = keyName,
                        KeyName = absenceType != null ? absenceType.Name : Resources.CheckInCheckOut,
                        FirstName = employee != null ? employee.FirstName : "",
                        LastName = employee != null ? employee.LastName : "",
                        EmployeeFullName = employee != null ? $"{employee.FirstName} {employee.LastName}" : "",
                        IsProcessed = log.IsProcessed
                    };
                    // Admins see every log. Other users see only logs whose employee was found and
                    // whose Department_FK is among their departments, so logs with no matching
                    // employee are hidden from them.
                    if (AppData.User.UserType == UserType.Admin || (employee != null && AppData.User.Departments.Where(q => q.Id == employee.Department_FK).FirstOrDefault() != null))
                    {
                        terminalLogs.Add(terminalLog);
                    }
                }
            }
            return terminalLogs;
        }

        /// <summary>
        /// FuncKeys is a Select over the terminal's mapping collection. Select is deferred, so the
        /// projection runs when FuncKeys is enumerated.
        /// </summary>
        private TerminalModel GetTerminalModel(Terminal terminal)
        {
            return new TerminalModel
            {
                Id = terminal.Terminal_PK,
                Name = terminal.Name,
                IpAddress = terminal.IpAddress,
                Port = terminal.Port,
                Username = terminal.Username,
                Password = terminal.Password,
                IsAccessControl = terminal.IsAccessControl,
                TerminalTypeCode = terminal.TerminalTypeCode,
                FuncKeys = terminal.TerminalWorkdayAbsenceType.Select(x => new TerminalFuncKeyModel { FuncKey = x.FuncKey, AbsenceType = new LookupItem { Id = x.WorkdayAbsenceType.WorkdayAbsenceType_PK, Designation = x.WorkdayAbsenceType.Code.ToString(), Name = x.WorkdayAbsenceType.Name } }),
                IsSynced = terminal.IsSynced,
                SyncDate = terminal.SyncDate,
                SerialNumber = terminal.SerialNumber,
                LastDownloadDate = terminal.LastLogDownloadDate,
                CreatedDate = terminal.CreatedDate,
                ModifiedDate = terminal.ModifiedDate
            };
        }

        /// <summary>
        /// The arithmetic leaves maxTerm unchanged and returns seroq316. With maxTerm 5 and
        /// seroq316 10, result is first 15, maxTerm is set back to 5, and 10 is returned.
        /// </summary>
        public int GetTerminalsCount()
        {
            int result = maxTerm + seroq316;
            maxTerm = result - seroq316;
            result = seroq316;
            return result;
        }

        /// <summary>
        /// Returns null once the active terminal count reaches seroq316. With the default of 1, a
        /// second active terminal is refused.
        /// </summary>
        public TerminalModel AddTerminal(TerminalModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            int terminalCount = unitOfWork.GenericRepository<Terminal>().Get(q => q.DeactivatedDate == null).Count();
            if (terminalCount >= seroq316) return null;
            Terminal terminal = new Terminal
            {
                Terminal_PK = Guid.NewGuid(),
                Username = "",
                SerialNumber = ""
            };
            // Fills fields and function keys from the model and clears IsSynced. Username is
            // overwritten here; SerialNumber stays "".
            this.UpdateTerminal(unitOfWork, terminal, model);
            terminal.CreatedDate = DateTime.Now;
            unitOfWork.GenericRepository<Terminal>().Insert(terminal);
            unitOfWork.Save();
            return GetTerminalModel(terminal);
        }

        public TerminalModel UpdateTerminal(TerminalModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(model.Id);
            if (terminal == null) return null;
            this.UpdateTerminal(unitOfWork, terminal, model);
            unitOfWork.GenericRepository<Terminal>().Update(terminal);
            unitOfWork.Save();
            return GetTerminalModel(terminal);
        }

        /// <summary>
        /// Deletes the terminal outright only when it has no logs and no employees. Its
        /// function-key rows are deleted first, over a ToList copy so the collection is not changed
        /// while it is being enumerated. Otherwise the terminal is only stamped with
        /// DeactivatedDate, which the active filters in GetAllTerminals and AddTerminal exclude.
        /// </summary>
        public void DeleteTerminal(Guid terminalId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null) return;
            if (terminal.TerminalLog.Count == 0 && terminal.Employee.Count == 0)
            {
                foreach (var twat in terminal.TerminalWorkdayAbsenceType.ToList())
                {
                    unitOfWork.GenericRepository<TerminalWorkdayAbsenceType>().Delete(twat);
                }
                unitOfWork.GenericRepository<Terminal>().Delete(terminal);
            }
            else
            {
                terminal.DeactivatedDate = DateTime.Now;
                unitOfWork.GenericRepository<Terminal>().Update(terminal);
            }
            unitOfWork.Save();

        }

        /// <summary>
        /// Does nothing when the id is unknown. Otherwise it clears IsSynced and saves.
        /// </summary>
        public void SignNonSyncedTerminal(Guid terminalId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null) return;
            terminal.IsSynced = false;
            unitOfWork.GenericRepository<Terminal>().Update(terminal);
            unitOfWork.Save();
        }

        /// <summary>
        /// When assignMode is true, the terminal is added to each active employee who lacks it;
        /// when false, it is removed from each who has it. Guid.Empty covers all departments. It
        /// returns true without saving when no employees match, and otherwise returns the result of
        /// Save.
        /// </summary>
        public bool AssignTerminal(Guid terminalId, Guid departmentId, bool assignMode)
        {
            bool result = false;
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null) return false;
            IEnumerable<Employee> employees = unitOfWork.GenericRepository<Employee>().Get(q => q.DeactivatedDate == null && (departmentId == Guid.Empty || q.Department_FK == departmentId));
            if (employees == null || employees.Count() == 0) return true;
            foreach (Employee employee in employees)
            {
                Terminal emplTerminal = employee.Terminal.Where(q => q.Terminal_PK == terminal.Terminal_PK).FirstOrDefault();
                if (emplTerminal == null && assignMode)
                {
                    employee.Terminal.Add(terminal);
                    result = true;
                }
                else if (emplTerminal != null && !assignMode)
                {
                    employee.Terminal.Remove(terminal);
                    result = true;
                }
            }
            // IsSynced is cleared only when at least one employee link actually changed.
            if (result)
            {
                terminal.IsSynced = false;
                unitOfWork.GenericRepository<Terminal>().Update(terminal);
            }
            return unitOfWork.Save();
        }

        /// <summary>
        /// Returns the number of inserted logs, or a TerminalLogImportResult value cast to int. The
        /// batch is accepted only if model.hash equals the hash of every log's ToString output
        /// concatenated and wrapped in the fixed prefix and suffix; one mismatch rejects all logs.
        /// </summary>
        public int ImportTerminalLogs(Guid terminalId, TerminalLogImportModel model)
        {
            int logsCount = 0;
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null) return (int)TerminalLogImportResult.Error;
            if (model == null || string.IsNullOrWhiteSpace(model.hash) || model.logs == null || model.logs.Count() == 0) return (int)TerminalLogImportResult.DataNotFound;
            var logRows = model.logs.Select(log => log.ToString()).ToList();
            string logString = string.Join("", logRows);
            string md5hash = SolvatorModel.Hash($"<HASH_SALT_PREFIX>{logString}<HASH_SALT_SUFFIX>");
            if (model.hash != md5hash) return (int)TerminalLogImportResult.HashNotValid;
            var firstLog = model.logs.FirstOrDefault();
            // The format has a dot after the year, as in "05.03.2024. 08:15:00". ParseExact throws
            // on any other shape, and the null provider means the current culture is used.
            DateTime minDt = DateTime.ParseExact(firstLog.log_datetime, "dd.MM.yyyy. HH:mm:ss", null);
            DateTime maxDt = DateTime.ParseExact(firstLog.log_datetime, "dd.MM.yyyy. HH:mm:ss", null);
            foreach (TerminalLogImportDataModel logItem in model.logs)
            {
                DateTime logDt = DateTime.ParseExact(logItem.log_datetime, "dd.MM.yyyy. HH:mm:ss", null);
                if (logDt < minDt) minDt = logDt;
                if (logDt > maxDt) maxDt = logDt;
            }
            // Stored logs from every terminal in the batch's min–max time window are loaded once.
            // Duplicates are then detected by employee id and exact time only, not by terminal.
            IEnumerable<TerminalLog> logsInDb = unitOfWork.GenericRepository<TerminalLog>().Get(q => q.LogDateTime >= minDt && q.LogDateTime <= maxDt);
            foreach (var importLog in model.logs)
            {
                TerminalLog terminalLog = new TerminalLog
                {
                    TerminalLog_PK = Guid.NewGuid(),
                    Terminal = terminal,
                    EmployeeId = importLog.employee_id.Trim(),
                    KeyCode = importLog.key_name,
                    VerifyMode = importLog.verification_type,
                    LogDateTime = DateTime.ParseExact(importLog.log_datetime, "dd.MM.yyyy. HH:mm:ss", null),
                    IsProcessed = false,
                    AdditionalInfo = null,
                    CreatedDate = DateTime.Now
                };
                TerminalLog logExists = logsInDb.Where(q => q.EmployeeId == terminalLog.EmployeeId && q.LogDateTime == terminalLog.LogDateTime).FirstOrDefault();
                if (logExists == null)
                {
                    unitOfWork.GenericRepository<TerminalLog>().Insert(terminalLog);
                    logsCount++;
                }
            }
            // Save runs only when something was inserted. A batch made only of duplicates returns
            // 0.
            if (logsCount > 0 && !unitOfWork.Save()) return (int)TerminalLogImportResult.Error;
            return logsCount;
        }
        /// <summary>
        /// Shared by AddTerminal and the public UpdateTerminal. Username and password are kept only
        /// for Dahua terminals and blanked for every other type. IsSynced is always cleared.
        /// </summary>
        private void UpdateTerminal(IUnitOfWork unitOfWork, Terminal terminal, TerminalModel model)
        {
            terminal.IpAddress = model.IpAddress;
            terminal.Port = model.Port;
            terminal.Name = model.Name;
            terminal.Username = model.TerminalTypeCode == TerminalTypeCode.Dahua ? model.Username : string.Empty;
            terminal.Password = model.TerminalTypeCode == TerminalTypeCode.Dahua ? model.Password : string.Empty;
            terminal.TerminalTypeCode = model.TerminalTypeCode;
            terminal.IsAccessControl = model.IsAccessControl;
            terminal.IsSynced = false;
            // Existing function-key rows are deleted over a ToList copy, then recreated from
            // model.FuncKeys, so the model's list fully replaces the stored mappings.
            foreach (var twat in terminal.TerminalWorkdayAbsenceType.ToList())
            {
                unitOfWork.GenericRepository<TerminalWorkdayAbsenceType>().Delete(twat);
            }
            if (model.FuncKeys.Count() > 0)
            {
                foreach (TerminalFuncKeyModel terminalFuncKey in model.FuncKeys)
                {
                    unitOfWork.GenericRepository<TerminalWorkdayAbsenceType>().Insert(new TerminalWorkdayAbsenceType
                    {
                        FuncKey = terminalFuncKey.FuncKey,
                        Terminal = terminal,
                        WorkdayAbsenceType = unitOfWork.GenericRepository<WorkdayAbsenceType>().FindById(terminalFuncKey.AbsenceType.Id)
                    });
                }
            }
            terminal.ModifiedDate = DateTime.Now;
        }
    }
}
