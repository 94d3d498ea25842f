/*
 * Records errors and user actions. The Exception overload of LogError flattens the message and
 * inner exception into text, echoes it to the console and passes it to the string overload. That
 * overload adds a header and appends the text to a file per error type and minute under Logs.
 * LogAction inserts AppLog rows through the unit of work, tagged with the signed-in user from
 * AppData or the machine name. GetActionsByQuery reads those rows back, mapping codes to labels
 * through GetActionDictionary and adding user full names.
 */
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PELBETOR.Core.Modules
{
    /// <summary>
    /// These strings become part of the error log file name, so they must be valid in a path.
    /// </summary>
    public sealed class LogErrorType
    {
        public static readonly string Terminal = "Terminal";
        public static readonly string ExportData = "Export_Data";
        public static readonly string App = "App";
    }

    /// <summary>
    /// Codes stored in AppLog.ActionCode. AllActions is the empty string, which GetActionsByQuery
    /// treats as no filter on action code.
    /// </summary>
    public sealed class LogActionCode
    {
        public static readonly string AllActions = "";
        public static readonly string LogInSuccess = "login_success";
        public static readonly string LogInUserFailed = "login_user_failed";
        public static readonly string LogInPassFailed = "login_pass_failed";
        public static readonly string TerminalLogsPreview = "terminal_log_preview";
        public static readonly string WorkdayAdd = "workday_add";
        public static readonly string WorkdayUpdate = "workday_update";
        public static readonly string WorkdayDelete = "workday_delete";
        public static readonly string AbsenceAdd = "absence_add";
        public static readonly string AbsenceUpdate = "absence_update";
        public static readonly string AbsenceDelete = "absence_delete";
        public static readonly string StandbyAdd = "standby_add";
        public static readonly string StandbyUpdate = "standby_update";
        public static readonly string StandbyDelete = "standby_delete";
        public static readonly string ReportGenerate = "report_generate";
        public static readonly string ReportExport = "report_export";
    }

    /// <summary>
    /// A display row built by GetActionsByQuery: the action code is resolved to a label, and the
    /// user text may be extended with a full name.
    /// </summary>
    public class LogActionModel
    {
        public string User { get; set; }
        public string ActionName { get; set; }
        public string Message { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public static class SolvatorLogger
    {
        /// <summary>
        /// Only the message of ex itself is kept. The inner exception is written in full through
        /// ToString, including its stack trace. ex must not be null.
        /// </summary>
        public static void LogError(string logErrorType, Exception ex)
        {
            StringBuilder str = new StringBuilder();
            str.Append("Message: ");
            str.Append(ex.Message);
            if (ex.InnerException != null)
            {
                str.AppendLine().AppendLine();
                str.Append("Inner: ");
                str.Append(ex.InnerException.ToString());
            }
            Console.WriteLine(str.ToString());
            // The text already starts with "Message: ", so the string overload does not add that
            // prefix a second time.
            LogError(logErrorType, str.ToString());
        }

        /// <summary>
        /// Writes one text file per error type and minute; any I/O failure is swallowed, so logging
        /// never throws to the caller.
        /// </summary>
        public static void LogError(string logErrorType, string message)
        {
            var str = new StringBuilder();
            str.AppendLine("PELBETOR LOGGER").AppendLine();
            str.Append("Error Type: ");
            str.Append(logErrorType);
            str.AppendLine().AppendLine();
            str.Append("DateTime: ");
            str.Append(DateTime.Now.ToString("dd.MM.yyyy. HH:mm"));
            str.AppendLine().AppendLine();
            // The prefix is skipped when the text already contains it. message must not be null,
            // since Contains is called on it.
            if (!message.Contains("Message: "))
                str.Append("Message: ");
            str.Append(message);

            try
            {
                var folderName = "Logs";
                // The folder name is relative, so it resolves against the process's current
                // directory.
                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);
                // Removes one fixed path prefix and replaces one fixed word wherever they occur,
                // for example in the stack trace text of an inner exception.
                var logStr = str.ToString().Replace("C:\\Users\\builder\\YandexDisk\\Projects\\PELBETOR\\Source", "").Replace("builder", "E365");
                // The name has minute precision, e.g. Logs\Errors_App_2024_03_05_14_07.txt, so a
                // second error of the same type in the same minute is added after the first.
                var fileName = folderName + "\\Errors_" + logErrorType + "_" +
                               DateTime.Now.ToString("yyyy_MM_dd_HH_mm") + ".txt";
                // AppendAllText creates the file if it is missing. The two trailing newlines
                // separate entries that share one file.
                File.AppendAllText(fileName, logStr + Environment.NewLine + Environment.NewLine);
            }
            catch { }
        }

        /// <summary>
        /// Unlike LogError, nothing here is caught: an exception from the insert or from Save
        /// reaches the caller.
        /// </summary>
        public static void LogAction(string actionCode, string message)
        {
            var item = new AppLog();
            var uow = UnitOfWorkFactory.UnitOfWork;
            // The key is generated here. CreatedDate is local time, which is what
            // GetActionsByQuery compares against its bounds.
            item.AppLog_PK = Guid.NewGuid();
            item.CreatedDate = DateTime.Now;
            item.ActionCode = actionCode;
            item.MESSAGE = message;
            // Before login, the user is recorded as a machine label that contains a colon.
            // GetActionsByQuery relies on that colon to skip the full-name lookup.
            if (AppData.User != null)
                item.Username = AppData.User.UserName;
            else
                item.Username = "Računar: " + Environment.MachineName;

            uow.GenericRepository<AppLog>().Insert(item);
            uow.Save();
        }

        /// <summary>
        /// Each call overwrites the file named after calcDateTime to the minute, e.g.
        /// Calcs\Calc_2024_03_05_14_07.txt. The file keeps only the latest line, and two
        /// calculations starting in the same minute share one file.
        /// </summary>
        public static void LogCalcOperation(DateTime calcDateTime, string message)
        {
            var str = new StringBuilder();
            str.AppendLine();
            str.Append("Start: " + calcDateTime.ToString("dd.MM.yyyy. HH:mm"));
            str.AppendLine();
            str.Append("Curr:  " + DateTime.Now.ToString("dd.MM.yyyy. HH:mm") + ", " + message);

            try
            {
                var folderName = "Calcs";
                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);
                var logStr = str.ToString().Replace("C:\\Users\\builder\\YandexDisk\\Projects\\PELBETOR\\Source", "").Replace("builder", "E365");
                var fileName = folderName + "\\Calc_" + calcDateTime.ToString("yyyy_MM_dd_HH_mm") + ".txt";
                File.WriteAllText(fileName, logStr);
            }
            catch { }
        }

        /// <summary>
        /// Both date bounds are inclusive. A null or empty username or actionCode drops that
        /// filter. The username is trimmed and matched as a substring, so "ana" matches "ivana".
        /// </summary>
        public static IEnumerable<LogActionModel> GetActionsByQuery(DateTime startDt, DateTime endDt, string username, string actionCode)
        {
            var uow = UnitOfWorkFactory.UnitOfWork;
            var query = uow.GenericRepository<AppLog>().Get(q => q.CreatedDate >= startDt && q.CreatedDate <= endDt &&
                (string.IsNullOrEmpty(username) || q.Username.Contains(username.Trim())) &&
                (string.IsNullOrEmpty(actionCode) || q.ActionCode == actionCode));

            // At most 5000 rows are taken, the newest first.
            var queryList = query.OrderByDescending(x => x.CreatedDate).Take(5000);
            var list = new List<LogActionModel>();
            // The label dictionary and the user set are obtained once per call, before the loop,
            // rather than per row.
            var dictAction = GetActionDictionary();
            var users = uow.GenericRepository<AppUser>().Get();

            foreach (var x in queryList)
            {
                var item = new LogActionModel();
                item.CreatedDate = x.CreatedDate;
                item.Message = x.MESSAGE;
                var actionName = "";
                // For a code missing from the dictionary, TryGetValue sets actionName to null, so
                // ActionName ends up null.
                dictAction.TryGetValue(x.ActionCode, out actionName);
                item.ActionName = actionName;
                var user = x.Username;
                // Names that contain a colon are machine labels from LogAction and are shown
                // unchanged. Others get the matching AppUser's full name appended, e.g. "admin
                // (Administrator)".
                if(!user.Contains(":"))
                {
                    var u = users.Where((q) => q.Username == x.Username).FirstOrDefault();
                    if(u != null)
                    {
                        user += " (" + u.FullName + ")";
                    }
                }
                item.User = user;
                list.Add(item);
            }

            // The rows were read newest-first, and this keeps that order for the returned
            // sequence.
            return list.OrderByDescending((o) => o.CreatedDate);
        }

        /// <summary>
        /// Builds a new dictionary on each call, keyed by the LogActionCode values. It includes the
        /// empty AllActions key, so a list built from it offers a choice that GetActionsByQuery
        /// reads as no filter.
        /// </summary>
        public static Dictionary<string, string> GetActionDictionary()
        {
            return new Dictionary<string, string>
            {
                { LogActionCode.AllActions, "- Sve aktivnosti -" },
                { LogActionCode.LogInSuccess, "Prijava na sistem" },
                { LogActionCode.LogInUserFailed, "Prijava na sistem - pogrešno korisničko ime" },
                { LogActionCode.LogInPassFailed, "Prijava na sistem - pogrešna lozinka" },
                { LogActionCode.TerminalLogsPreview, "Pregled prijava/odjava" },
                { LogActionCode.WorkdayAdd, "Radni dan - dodavanje" },
                { LogActionCode.WorkdayUpdate, "Radni dan - izmjena" },
                { LogActionCode.WorkdayDelete, "Radni dan - brisanje" },
                { LogActionCode.AbsenceAdd, "Odsustvo - dodavanje" },
                { LogActionCode.AbsenceUpdate, "Odsustvo - izmjena" },
                { LogActionCode.AbsenceDelete, "Odsustvo - brisanje" },
                { LogActionCode.StandbyAdd, "Pripravnost - dodavanje" },
                { LogActionCode.StandbyUpdate, "Pripravnost - izmjena" },
                { LogActionCode.StandbyDelete, "Pripravnost - brisanje" },
                { LogActionCode.ReportGenerate, "Izvještaj - generisanje" },
                { LogActionCode.ReportExport, "Izvještaj - izvezivanje" }
            };
        }
    }
}
