/*
 * Runs a full two-way sync between one stored terminal record and its physical time-attendance
 * device. It also offers two smaller jobs: one removes device admins, and one tests a terminal
 * step by step. A sync connects to the device, then pushes users, time and function keys, then
 * pulls punch logs into the database and photos to disk. It may clear the device, and it ends by
 * updating the terminal's sync fields. Failures go into the device's Exceptions collection rather
 * than being thrown, and that collection decides whether the device is cleared and whether the
 * terminal counts as synced. The unitOfWork and sblog fields carry state across one SyncTerminal
 * call, so SyncLogs and the terminal updates only work after SyncTerminal has set unitOfWork.
 */
using PELBETOR.Data;
using TerminalDevice;
using TerminalDevice.Interface;
using TerminalDevice.Interface.Exceptions;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;

namespace PELBETOR.Core.Modules.Terminals
{
    using TerminalOperationCode = TerminalDevice.Interface.Constants.TerminalOperationCode;
    using TerminalTypeCode = TerminalDevice.Interface.Constants.TerminalTypeCode;

    /// <summary>
    /// Contains methods for sync and management of time and attendance terminals.
    /// </summary>
    public class TerminalJobsService : ITerminalJobsService
    {
        /// <summary>
        /// Set at the start of every SyncTerminal call and read by SyncLogs, UpdateNonSyncInfo and
        /// UpdateSyncInfo, so those helpers share the same unit of work as the sync that called
        /// them.
        /// </summary>
        IUnitOfWork unitOfWork;
        private static readonly string LOGS_PATH = "Logs";
        /// <summary>
        /// Collects the terminal's name, address and error lines during a SyncTerminal call; it is
        /// emptied at the end of each call, whether or not a log file was written.
        /// </summary>
        private StringBuilder sblog = new StringBuilder();

        public TerminalJobsService()
        {
        }

        /// <summary>
        /// Sync terminal devices, both setting and getting all new records.
        /// </summary>
        /// <param name="terminalId"></param>
        /// <returns></returns>
        public List<string> SyncTerminal(Guid terminalId)
        {
            var errorList = new List<string>();
            // A unit of work is fetched once per sync, so inserted logs and terminal changes from
            // this call are committed through one instance.
            unitOfWork = UnitOfWorkFactory.UnitOfWork;
            bool deleteLogsAfterDownload = AppParameter.GetBitValue(AppParameterCode.DeleteLogsAfterDownload);

            /// Get terminal and create instance and connection
            Terminal terminal = unitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null)
            {
                // With no terminal record there is no device to talk to, so the call returns early
                // and writes no log file.
                errorList.Add(TerminalSyncErrorCode.TerminalNotFound);
                return errorList;
            }
            // The device driver is chosen by the stored type code; UpdateSyncInfo may later
            // rewrite that code for ZKTeco terminals.
            ITerminalDevice device = TerminalDeviceFactory.GetTerminal(terminal.TerminalTypeCode);
            // Each step below runs even if an earlier one failed, because they report into
            // device.Exceptions instead of throwing out of this method.
            if (Connect(device, terminal))
            {
                /// Sync device
                SyncUsers(device, terminal);
                SyncTime(device, terminal);
                SyncFunctionKeys(device, terminal);
                // Logs are read after users and time are pushed, and before any clearing below, so
                // records are saved in the database before the device is wiped.
                SyncLogs(device, terminal);
                SyncPhotos(device, terminal);

                /// Delete logs
                if (deleteLogsAfterDownload)
                {
                    // Clearing runs only after every earlier step has run, and both clear methods
                    // do nothing if any exception was recorded during this sync.
                    ClearLogsIfSyncSuccess(device);
                    ClearPhotos(device);
                }
                Disconnect(device);
                // Replaces the list with one "code description" entry per device exception. It is
                // built before UpdateTerminal runs, so the success entry that UpdateTerminal adds
                // is never returned.
                errorList = device.Exceptions.Select(q => q.ErrorCode + " " + q.Description).ToList();
            }
            else
            {
                // On a failed connection only this one entry is returned; the device's own
                // connection exceptions are not copied into the list.
                errorList.Add(TerminalSyncErrorCode.ConnectionError + ": " + terminal.Name);
            }
            // Runs on both branches; after a ping failure UpdateTerminal finds the connectionError
            // code and leaves the terminal untouched.
            UpdateTerminal(device, terminal);
            sblog.AppendLine(terminal.Name);
            sblog.AppendLine(terminal.IpAddress).AppendLine();
            foreach (string err in errorList)
            {
                sblog.AppendLine(err);
            }
            // The inserted logs are already saved by SyncLogs; this save commits the terminal update.
            unitOfWork.Save();
            // The folder path is relative, so it resolves against the process's current working
            // directory.
            if (!Directory.Exists(LOGS_PATH))
                Directory.CreateDirectory(LOGS_PATH);
            if (errorList.Any())
            {
                // A file is written only when there are errors, and its name carries the time to
                // the second, for example DeviceLog_20240101123000.txt.
                File.WriteAllText(LOGS_PATH + "\\DeviceLog_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt", sblog.ToString());
            }
            // The builder is an instance field, so clearing it stops text from this terminal from
            // appearing in the next sync's log.
            sblog.Clear();

            return errorList;
        }

        /// <summary>
        /// Returns false if the terminal is missing or cannot be connected. Otherwise it returns
        /// true only when no device exception was recorded, including any from reading the user
        /// list.
        /// </summary>
        public bool DeleteAdmins(Guid terminalId)
        {
            Terminal terminal = UnitOfWorkFactory.UnitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null)
                return false;
            ITerminalDevice device = TerminalDeviceFactory.GetTerminal(terminal.TerminalTypeCode);
            if (!Connect(device, terminal))
                return false;

            // If reading users fails, the empty list means nothing is deleted, and the recorded
            // exception makes the result false.
            DeleteDeviceUsers(device, GetTerminalDeviceUsers(device).Where(q => q.IsAdmin).Select(q => q.UserID).ToList());
            Disconnect(device);
            return !device.Exceptions.Any();
        }

        /// <summary>
        /// Reports each check through addMessage as a pass or fail flag plus a display text, and
        /// writes a data dump of the terminal to LOGS_PATH.
        /// </summary>
        public void TestTerminal(Guid terminalId, string cardNumber, Action<bool, string> addMessage)
        {
            Terminal terminal = UnitOfWorkFactory.UnitOfWork.GenericRepository<Terminal>().FindById(terminalId);
            if (terminal == null)
            {
                addMessage(false, TerminalSyncErrorCode.TerminalNotFound);
                return;
            }
            ITerminalDevice device = TerminalDeviceFactory.GetTerminal(terminal.TerminalTypeCode);
            if (!Connect(device, terminal))
            {
                // The error codes gathered during Connect are joined into the message, for example
                // "ping" entries after a failed ping.
                addMessage(false, "Povezivanje sa terminalom " + terminal.Name + " (" + terminal.IpAddress + ") nije uspjelo: " + string.Join(", ", device.Exceptions?.Select(q => q.ErrorCode) ?? new string[0]));
                return;
            }
            addMessage(true, "Povezivanje sa terminalom " + terminal.Name + " (" + terminal.IpAddress + ")");

            // A step succeeds when it records no new device exception.
            int errorCount = 0;
            // For example, if GetInfo returns data but adds one exception, errorCount is still 0
            // while Count is 1, so that step is reported as failed; errorCount then becomes 1 for
            // the next step.
            Action<bool, string> step = (success, message) =>
            {
                addMessage(success && device.Exceptions.Count == errorCount, message);
                errorCount = device.Exceptions.Count;
            };

            TerminalDeviceInfo deviceInfo = device.GetInfo();
            step(deviceInfo != null, $"Terminal: {deviceInfo?.Vendor} {deviceInfo?.Model}, S/N: {deviceInfo?.SerialNumber}, firmware: {deviceInfo?.FirmwareVersion}, MAC: {deviceInfo?.Mac}");
            DateTime deviceTime = device.GetTime();
            // A default DateTime is taken to mean the time could not be read.
            step(deviceTime != default(DateTime), "Vrijeme na terminalu: " + deviceTime.ToString("dd.MM.yyyy. HH:mm:ss"));
            List<TerminalDeviceUser> users = GetTerminalDeviceUsers(device).ToList();
            step(true, "Broj korisnika na terminalu: " + users.Count);
            if (!string.IsNullOrWhiteSpace(cardNumber))
            {
                // Matching uses the same card number rules as user sync, so a long decimal number
                // and its hex form count as the same card.
                TerminalDeviceUser user = users.FirstOrDefault(q => IsEqualTerminalCardNumbers(q.CardNumber, cardNumber));
                step(user != null, user != null ? $"Kartica {cardNumber} pripada korisniku {user.UserID} {user.Name}" : $"Kartica {cardNumber} nije pronađena na terminalu");
            }
            // The connected device is passed in, so LogTerminalData neither opens nor closes a
            // connection here; Disconnect follows below.
            LogTerminalData(LOGS_PATH, terminal, device);
            step(true, "Podaci terminala zapisani u folder " + LOGS_PATH);
            Disconnect(device);
            step(true, "Veza sa terminalom zatvorena");
        }

        /// <summary>
        /// When no device is given, the method creates, connects and disconnects its own device. A
        /// device passed in is used as-is and left connected. The file path returned by
        /// LogDeviceData is discarded.
        /// </summary>
        private void LogTerminalData(string logFolderPath, Terminal terminal, ITerminalDevice device = null)
        {
            var ownsDevice = device == null;
            if (ownsDevice)
                device = TerminalDeviceFactory.GetTerminal(terminal.TerminalTypeCode);

            // Connect is needed only for a device created here; a device passed in is assumed to
            // be connected already.
            if (ownsDevice && !Connect(device, terminal))
                return;

            LogDeviceData(logFolderPath, terminal, device);
            if (ownsDevice)
                device.Disconnect();
        }

        #region Connection

        /// <summary>
        /// Made connection with the terminal device and return the connection status.
        /// </summary>
        /// <param name="terminal"></param>
        /// <returns></returns>
        private bool Connect(ITerminalDevice device, Terminal terminal)
        {
            // Connecting happens in three stages: driver initialization, a network ping, then the
            // device login. Each stage must succeed before the next one runs.
            if (!device.Initialize())
                return false;

            // The ping failure is recorded with the connectionError code, and UpdateTerminal
            // checks for that code to skip updating the terminal record.
            if (!NetworkHelper.PingHost(terminal.IpAddress))
            {
                device.Exceptions.Add(new TerminalException("connectionError", "ping", "connectionError"));
                return false;
            }

            var deviceConnectionModel = new TerminalDeviceConnectionModel()
            {
                Address = terminal.IpAddress,
                Port = terminal.Port,
                Username = terminal.Username,
                Password = terminal.Password
            };
            // The result of the device's own Connect is returned as-is; any exceptions it records
            // are left to the device.
            return device.Connect(deviceConnectionModel);
        }

        /// <summary>
        /// Disconnect the terminal device.
        /// </summary>
        /// <param name="device"></param>
        private void Disconnect(ITerminalDevice device)
        {
            device.Disconnect();
        }
        #endregion

        #region Users

        /// <summary>
        /// Sync users for the terminal.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="terminal"></param>
        private void SyncUsers(ITerminalDevice device, Terminal terminal)
        {
            // Only employees without a deactivation date are kept on the device. The query is
            // deferred, so it is evaluated again each time the delete and update steps enumerate
            // it.
            var dbUsers = terminal.Employee.Where(q => q.DeactivatedDate == null);
            var deviceUsers = GetTerminalDeviceUsers(device);
            SyncDeleteUsers(device, terminal, dbUsers, deviceUsers);
            // Read again: the delete may have wiped users that are still to be pushed. After a
            // failed read nothing is pushed, so no device admin is pushed back as a plain user.
            int errorCount = device.Exceptions.Count;
            deviceUsers = GetTerminalDeviceUsers(device);
            if (device.Exceptions.Count == errorCount)
                SyncUpdateUsers(device, terminal, dbUsers, deviceUsers);
        }

        private void SyncDeleteUsers(ITerminalDevice device, Terminal terminal, IEnumerable<Employee> dbUsers, IEnumerable<TerminalDeviceUser> deviceUsers)
        {
            // A default SyncDate means the terminal has never synced successfully, so every user
            // is wiped, admins included, and the update step then pushes the full employee set.
            if (terminal.SyncDate == default(DateTime))
            {
                device.DeleteAllUsers();
                return;
            }
            // Device users are matched to employees by comparing EmployeeTerminalId and UserID as
            // strings. Admins are never selected, so they survive an incremental sync.
            var userIdsToDelete = deviceUsers.Where(q => !q.IsAdmin && !dbUsers.Any(p => p.EmployeeTerminalId.ToString() == q.UserID.ToString())).Select(q => q.UserID.ToString());
            if (userIdsToDelete.Any())
                DeleteDeviceUsers(device, userIdsToDelete);
        }

        private void SyncUpdateUsers(ITerminalDevice device, Terminal terminal, IEnumerable<Employee> dbUsers, IEnumerable<TerminalDeviceUser> deviceUsers)
        {
            // Builds the device version of each employee: the name is reduced to ASCII letters and
            // uppercased, and the password is empty. IsAdmin here is only a placeholder, because
            // UpdateDeviceUsers resets it.
            IEnumerable<TerminalDeviceUser> devicedbUsers = dbUsers.Select(user => new TerminalDeviceUser()
            {
                UserID = user.EmployeeTerminalId.ToString(),
                CardNumber = user.CardNumber,
                Name = ConvertToDeviceString(user.FirstName).ToUpperInvariant(),
                Password = string.Empty,
                IsAdmin = false,
                IsEnabled = true
            });
            if (devicedbUsers.Any())
                UpdateDeviceUsers(device, terminal, devicedbUsers, deviceUsers);
        }

        /// <summary>
        /// Pushes only users that are new or changed, and gives up after 10 failed updates. For
        /// example, if a user's card and name match the device copy, no call is made for that user.
        /// </summary>
        private void UpdateDeviceUsers(ITerminalDevice device, Terminal terminal, IEnumerable<TerminalDeviceUser> dbUsers, IEnumerable<TerminalDeviceUser> deviceUsers)
        {
            int errorCount = 0;
            for (int i = 0; i < dbUsers.Count(); i++)
            {
                TerminalDeviceUser dbUser = dbUsers.ElementAt(i);
                var existingDeviceUser = deviceUsers.FirstOrDefault(q => q.UserID == dbUser.UserID);
                // Keeps the admin flag the device already has for this UserID, so pushing a user
                // never demotes an existing admin.
                dbUser.IsAdmin = existingDeviceUser?.IsAdmin ?? false;
                // The name is compared as text, ignoring case.
                if (existingDeviceUser != null && IsEqualTerminalCardNumbers(dbUser.CardNumber, existingDeviceUser.CardNumber) && string.Equals(dbUser.Name, existingDeviceUser.Name, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                if (!UpdateUser(device, dbUser))
                    errorCount++;
                // The count only grows on failures, so the loop ends at the tenth failed update no
                // matter how many updates succeeded.
                if (errorCount >= 10)
                    return;
            }
        }

        /// <summary>
        /// Turns any exception from the device into false; nothing is added to device.Exceptions,
        /// so a failed user update does not stop the sync from counting as successful.
        /// </summary>
        private bool UpdateUser(ITerminalDevice device, TerminalDeviceUser dbUser)
        {
            try
            {
                device.UpdateUser(dbUser);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Failed deletes are counted but not recorded as device exceptions; after 10 failures the
        /// rest of the IDs are skipped.
        /// </summary>
        private void DeleteDeviceUsers(ITerminalDevice device, IEnumerable<string> userIds)
        {
            int errorCount = 0;
            for (int i = 0; i < userIds.Count(); i++)
            {
                var userId = userIds.ElementAt(i);
                try
                {
                    device.DeleteUser(userId);
                }
                catch
                {
                    errorCount++;
                }

                // For example, with 50 IDs where the first 10 fail, IDs 11 to 50 are never
                // attempted.
                if (errorCount >= 10)
                    return;
            }
        }

        /// <summary>
        /// A failed read is recorded in the device exceptions and yields an empty list, which
        /// selects no device user for deletion.
        /// </summary>
        private IEnumerable<TerminalDeviceUser> GetTerminalDeviceUsers(ITerminalDevice device)
        {
            try
            {
                return device.GetUsers();
            }
            catch (Exception ex)
            {
                device.Exceptions.Add(new TerminalException("usersLoadError", TerminalSyncErrorCode.UserSyncFailed, ex.Message));
                return new List<TerminalDeviceUser>();
            }
        }

        #endregion

        #region Time

        /// <summary>
        /// The device clock is set to this server's local time; any failure is left to the device
        /// to report.
        /// </summary>
        private void SyncTime(ITerminalDevice device, Terminal terminal)
        {
            device.SetTime(DateTime.Now);
        }
        #endregion

        #region Function keys

        /// <summary>
        /// Configurable devices receive key labels from the database. For the other devices the
        /// shown GetFunctionKeys does nothing.
        /// </summary>
        private void SyncFunctionKeys(ITerminalDevice device, Terminal terminal)
        {
            if (device.IsKeysConfigurable)
                SetFunctionKeys(device, terminal);
            else
                GetFunctionKeys(terminal);
        }

        private void SetFunctionKeys(ITerminalDevice device, Terminal terminal)
        {
            // Each stored key mapping becomes one device key: the key number as text, with a label
            // made from the absence type name, uppercased and reduced to ASCII.
            var keyConfigurations = terminal.TerminalWorkdayAbsenceType.Select(key => new TerminalDeviceKeyConfig()
            {
                KeyCode = key.FuncKey.ToString(),
                KeyText = ConvertToDeviceString(key.WorkdayAbsenceType.Name.ToUpper())
            });

            try
            {
                // A TerminalException from this call is caught here and not added to
                // device.Exceptions, so it neither blocks clearing nor marks the sync as failed.
                device.SetConfigKeys(keyConfigurations, "PRIJ/ODJ");
            }
            catch (TerminalException)
            {
            }
        }

        private void GetFunctionKeys(Terminal terminal)
        {
        }
        #endregion

        #region Logs

        /// <summary>
        /// Sync the terminal logs with the database
        /// </summary>
        /// <param name="device"></param>
        /// <param name="terminal"></param>
        private void SyncLogs(ITerminalDevice device, Terminal terminal)
        {
            try
            {
                var dtNow= DateTime.Now;
                IEnumerable<TerminalDeviceLog> deviceLogs = device.GetLogs();
                if (deviceLogs == null || !deviceLogs.Any())
                    return;
                // Finds the newest stored log for this terminal that is older than the start of
                // this download. Only device logs after that time are inserted, so repeated
                // downloads of records that were never cleared do not duplicate earlier rows.
                var lastLog = unitOfWork.GenericRepository<TerminalLog>().GetQuery(
                        q => q.Terminal_FK == terminal.Terminal_PK && q.LogDateTime< dtNow, null, "")
                    .OrderByDescending(o => o.LogDateTime).FirstOrDefault();
                // With no stored log, every device record is inserted. A record with exactly the
                // same time as the last stored one is skipped.
                foreach (TerminalDeviceLog deviceLog in deviceLogs.Where(q => lastLog == null || q.LogDateTime > lastLog.LogDateTime))
                {
                    TerminalLog dbLog = GetTerminalDbLog(terminal, deviceLog);
                    unitOfWork.GenericRepository<TerminalLog>().Insert(dbLog);
                }
                // Saved before the device can be cleared; a refused save is recorded like any other
                // failure here, so the records stay on the device.
                if (!unitOfWork.Save())
                    device.Exceptions.Add(new TerminalException(TerminalOperationCode.LogsLoad, TerminalSyncErrorCode.ReadingLogsFailed));
                // Set even when the save was refused; this change is committed by the later save
                // in SyncTerminal.
                terminal.LastLogDownloadDate = dtNow;
            }
            catch (TerminalException ex)
            {
                device.Exceptions.Add(ex);
            }
            catch (Exception ex)
            {
                device.Exceptions.Add(new TerminalException(TerminalOperationCode.LogsLoad, TerminalSyncErrorCode.ReadingLogsFailed, ex.Message));
            }
        }

        /// <summary>
        /// Logs are cleared only if no step in this sync recorded an exception, because clearing
        /// after a failed save would lose records that exist nowhere else.
        /// </summary>
        private void ClearLogsIfSyncSuccess(ITerminalDevice device)
        {
            if (device.Exceptions == null || !device.Exceptions.Any())
            {
                device.ClearLogs();
            }
        }
        private TerminalLog GetTerminalDbLog(Terminal terminal, TerminalDeviceLog log)
        {
            // A code that is not numeric becomes 0, because TryParse sets the output to 0 on
            // failure.
            int.TryParse(log.InputCode, out int keyCode);
            int.TryParse(log.VerifyMode, out int verifyMode);
            return new TerminalLog()
            {
                TerminalLog_PK = Guid.NewGuid(),
                Terminal = terminal,
                EmployeeId = log.UserId,
                KeyCode = GetTranslatedKeyCode(keyCode, terminal),
                IsProcessed = false,
                LogDateTime = log.LogDateTime,
                CreatedDate = DateTime.Now,
                VerifyMode = verifyMode
            };
        }

        /// <summary>
        /// Only ZKTecoBW codes are remapped; every other type keeps the raw code. For example, on a
        /// ZKTecoBW a logged 1 is stored as 2 and a logged 2 as 4.
        /// </summary>
        private int GetTranslatedKeyCode(int logKeyCode, Terminal terminal)
        {
            Dictionary<int, int> dictionaryKeyTranslator = new Dictionary<int, int>() {
                { 0, 0 },
                { 1, 2 },
                { 3, 3 },
                { 2, 4 },
            };

            if (terminal.TerminalTypeCode != TerminalTypeCode.ZKTecoBW)
                return logKeyCode;

            // A code that is not in the table becomes 0, because TryGetValue sets the output to
            // its default when the key is missing; for example, a 5 is stored as 0.
            dictionaryKeyTranslator.TryGetValue(logKeyCode, out int translated);
            return translated;
        }
        #endregion

        #region Photos
        /// <summary>
        /// Saves each named device photo as a .jpg under Photos, in a folder named after the
        /// terminal key inside the application base directory. Any exception stops the remaining
        /// photos and is recorded once.
        /// </summary>
        private void SyncPhotos(ITerminalDevice device, Terminal terminal)
        {
            string[] photoNames = device.GetPhotoNames();
            string destinationFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Photos", terminal.Terminal_PK.ToString());
            if (photoNames == null || photoNames.Length == 0)
                return;
            try
            {
                foreach (string photoName in photoNames)
                {
                    if (string.IsNullOrEmpty(photoName))
                        continue;
                    // GetFullPath resolves any relative parts of the name, so a name that climbs
                    // out of the folder produces a path outside it and is rejected below.
                    string photoFilePath = Path.GetFullPath(Path.Combine(destinationFolder, photoName + ".jpg"));
                    // This check runs before the photo is fetched, so a rejected name costs no
                    // device call.
                    if (!IsInsideFolder(destinationFolder, photoFilePath))
                        continue;
                    TerminalDevicePhoto devicePhoto = device.GetPhoto(photoName);
                    if (devicePhoto == null)
                        continue;
                    if (!Directory.Exists(destinationFolder))
                        Directory.CreateDirectory(destinationFolder);
                    // An existing file with the same name is overwritten.
                    File.WriteAllBytes(photoFilePath, devicePhoto.Photo);
                }
            }
            catch (Exception ex)
            {
                device.Exceptions.Add(new TerminalException(TerminalOperationCode.PhotosLoad, TerminalSyncErrorCode.ReadingPhotosFailed, ex.Message));
            }
        }

        private static bool IsInsideFolder(string folder, string fullPath)
        {
            // A trailing separator is appended so that a sibling folder whose name only starts
            // with the same text does not pass; for example, the path of folder "…\abc" does not
            // match "…\abcd\x.jpg".
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void ClearPhotos(ITerminalDevice device)
        {
            if (device.Exceptions == null || !device.Exceptions.Any())
                device.ClearPhotos();
        }
        #endregion

        #region Logging

        /// <summary>
        /// Builds the whole report in memory first, then writes it. The return value is the file
        /// path, or null if creating the folder or writing the file threw; errors from reading the
        /// device are not caught here.
        /// </summary>
        private string LogDeviceData(string logFolderPath, Terminal terminal, ITerminalDevice device)
        {
            StringBuilder sb = new StringBuilder();
            LogHeader(sb);
            LogInfo(terminal, device, sb);
            LogUsers(device, sb);

            try
            {
                // The terminal name goes into the file name as-is, followed by a timestamp such as
                // _20240101_120000.
                string logPath = Path.Combine(logFolderPath, "Terminal " + terminal.Name + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + ".txt");
                var fileInfo = new FileInfo(logPath);
                fileInfo.Directory.Create();
                File.WriteAllText(fileInfo.FullName, sb.ToString());

                // The returned path is the combined path, not the resolved full path that was
                // written.
                return logPath;
            }
            catch
            {

            }

            return null;
        }

        private void LogHeader(StringBuilder sb)
        {
            sb.AppendLine("PELBETOR Terminal Logger").AppendLine();
            sb.Append("Log Time:\t\t").AppendLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")).AppendLine(LogLine).AppendLine().AppendLine();
        }

        private void LogInfo(Terminal terminal, ITerminalDevice device, StringBuilder sb)
        {
            TerminalDeviceInfo deviceInfo = device.GetInfo();
            sb.AppendLine("Info").AppendLine(LogLine);
            sb.Append("ID:\t\t\t\t").Append(terminal.Terminal_PK).AppendLine();
            sb.Append("Name:\t\t\t").AppendLine(terminal.Name);
            sb.Append("Address:\t\t").AppendLine(terminal.IpAddress);
            sb.Append("IsSynced:\t\t").AppendLine(terminal.IsSynced ? "YES" : "NO");
            sb.Append("SyncTime:\t\t").AppendLine(terminal.SyncDate.ToString("dd.MM.yyyy HH:mm:ss"));
            sb.Append("Vendor:\t\t\t").AppendLine(deviceInfo?.Vendor);
            sb.Append("Model:\t\t").AppendLine(deviceInfo?.Model);
            sb.Append("Platform:\t\t").AppendLine(deviceInfo?.Platform);
            sb.Append("S/N:\t\t\t").AppendLine(deviceInfo?.SerialNumber);
            sb.Append("Firmware:\t\t").AppendLine(deviceInfo?.FirmwareVersion);
            sb.Append("Mac:\t\t\t").AppendLine(deviceInfo?.Mac);
            sb.Append("Time:\t\t\t").AppendLine(device.GetTime().ToString("dd.MM.yyyy HH:mm:ss"));
            sb.AppendLine().AppendLine();
        }

        /// <summary>
        /// The user count is read separately from the login-time data in LogInfo, and an empty or
        /// null list writes a placeholder line instead of rows.
        /// </summary>
        private void LogUsers(ITerminalDevice device, StringBuilder sb)
        {
            IEnumerable<TerminalDeviceUser> terminalUsers = device.GetUsers();
            // With a null list the count appends nothing, so the line ends right after the label.
            sb.Append("Users\t\t\t").Append(terminalUsers?.Count()).AppendLine().AppendLine(LogLine);
            if (terminalUsers == null || !terminalUsers.Any())
            {
                sb.AppendLine("Users not found.");
                sb.AppendLine().AppendLine();
                return;
            }

            foreach (var user in terminalUsers)
            {
                sb.Append("ID: ").Append(user.UserID).Append("\t\tCard: ").Append(user.CardNumber).Append("\t\tName: ").AppendLine(user.Name);
            }

            sb.AppendLine().AppendLine();
        }

        const string LogLine = "-------------------------------------------------------------";
        #endregion

        private void UpdateTerminal(ITerminalDevice device, Terminal terminal)
        {
            // The terminal is updated only after a full run with no device exceptions at all; any
            // recorded exception marks it as not synced, unless a ping failure was recorded, in
            // which case the record is left as it was.
            bool isSuccessfullyConnected = device.Exceptions == null || !device.Exceptions.Any();
            /// Skip sync if network error occured
            if (device.Exceptions.Any(q => q.ErrorCode == "connectionError"))
                return;
            if (isSuccessfullyConnected)
            {
                UpdateSyncInfo(device, terminal);
                device.Exceptions.Add(new TerminalException(TerminalOperationCode.SyncSuccess, "0"));
            }
            else
            {
                UpdateNonSyncInfo(terminal);
            }
        }

        private void UpdateNonSyncInfo(Terminal terminal)
        {
            terminal.IsSynced = false;
            unitOfWork.GenericRepository<Terminal>().Update(terminal);
        }

        /// <summary>
        /// Reads the device info again after the sync steps. The serial number becomes empty if the
        /// info cannot be read.
        /// </summary>
        private void UpdateSyncInfo(ITerminalDevice device, Terminal terminal)
        {
            TerminalDeviceInfo deviceInfo = device.GetInfo();
            string serialNumber = deviceInfo?.SerialNumber ?? string.Empty;
            string terminalType = terminal.TerminalTypeCode;
            // A ZKTeco terminal stored as BW or TFT is re-typed from what the device reports:
            // configurable keys mean TFT, otherwise BW.
            if (terminal.TerminalTypeCode == TerminalTypeCode.ZKTecoBW || terminal.TerminalTypeCode == TerminalTypeCode.ZKTecoTFT)
                terminalType = device.IsKeysConfigurable ? TerminalTypeCode.ZKTecoTFT : TerminalTypeCode.ZKTecoBW;
            terminal.IsSynced = true;
            terminal.SyncDate = DateTime.Now;
            terminal.SerialNumber = serialNumber;
            terminal.TerminalTypeCode = terminalType;
            unitOfWork.GenericRepository<Terminal>().Update(terminal);
        }

        /// <summary>
        /// Util function to verify if they are the same terminal card number.
        /// </summary>
        /// <param name="originalCardNumber"></param>
        /// <param name="compareCardNumber"></param>
        /// <returns></returns>
        public static bool IsEqualTerminalCardNumbers(string originalCardNumber, string compareCardNumber)
        {
            // Both sides go through the same conversion, and the comparison ignores case. A stored
            // "1234567890" therefore equals a device value "499602d2".
            string originalHexCardNumber = ToHexCardNumber(originalCardNumber);
            string compareHexCardNumber = ToHexCardNumber(compareCardNumber);
            return string.Equals(originalHexCardNumber, compareHexCardNumber, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Convert card number string to hexadecimal string.
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public static string ToHexCardNumber(string cardNumber)
        {
            // Values shorter than six characters, after trimming, become empty, and so any two
            // such values compare as equal.
            cardNumber = cardNumber?.Trim();
            if (string.IsNullOrEmpty(cardNumber) || cardNumber.Length < 6)
                return string.Empty;

            // Only purely numeric values longer than 8 digits are converted, e.g. "1234567890"
            // becomes "499602D2" and "0012345678" becomes "00BC614E" (at least 8 digits, as the
            // Dahua device stores them); shorter ones are compared as text.
            if (cardNumber.Length > 8 && long.TryParse(cardNumber, out long cardNumberValue))
                return cardNumberValue.ToString("X8");
            return cardNumber;
        }
        /// <summary>
        /// Util function that replace special character and make the string english alpbahet format.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string ConvertToDeviceString(string text)
        {
            // Swaps each listed accented letter for its plain ASCII letter, for example 'š' to 's'
            // and 'Ž' to 'Z', after trimming. A null input returns null.
            return text?.Trim().Replace('č', 'c').Replace('ć', 'c').Replace('š', 's').Replace('đ', 'd').Replace('ž', 'z').Replace('Č', 'C').Replace('Ć', 'C').Replace('Š', 'S').Replace('Đ', 'D').Replace('Ž', 'Z');
        }


    }
}
