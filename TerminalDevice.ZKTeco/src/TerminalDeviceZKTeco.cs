using System;
using System.Collections.Generic;
using System.Linq;

using zkemkeeper;
using TerminalDevice.Interface;
using TerminalDevice.Interface.Constants;
using TerminalDevice.Interface.Exceptions;

namespace TerminalDevice.ZKTeco
{
    /// <summary>
    /// Adapter over the ZKTeco zkemkeeper COM SDK, for both TFT and BW terminals. Failures are
    /// recorded in Exceptions rather than thrown, so callers must check that list after each call.
    /// </summary>
    public class TerminalDeviceZKTeco : ITerminalDevice
    {
        #region ITerminalDevice Members
        /// <summary>
        /// The SDK addresses a device by machine number even over TCP; a networked terminal is 1.
        /// </summary>
        private const int MachineNumber = 1;
        /// <summary>
        /// ZKTeco privilege of a plain user and of an administrator. Only the administrator
        /// privilege counts as IsAdmin, so an update never raises a user's rights.
        /// </summary>
        private const int CommonPrivilege = 0;
        private const int AdminPrivilege = 3;
        /// <summary>
        /// Backup number that makes SSR_DeleteEnrollData remove the user with all its enrolled
        /// data (fingerprints, password, card).
        /// </summary>
        private const int DeleteUserAndEnrollData = 12;
        /// <summary>
        /// Short keys F1 to F6, the keys the program lets a terminal configure.
        /// </summary>
        private const int KeyCount = 6;
        /// <summary>
        /// Short-key functions: a state key stamps its state code on the records made after it is
        /// pressed; an undefined key does nothing.
        /// </summary>
        private const int UndefinedKeyFunction = 0;
        private const int StateKeyFunction = 1;
        /// <summary>
        /// The card number the SDK uses for "no card".
        /// </summary>
        private const string NoCardNumber = "0";

        private CZKEM zkem;
        private bool isConnected;
        /// <summary>
        /// Set at Connect from IsTFTMachine: only TFT terminals have short keys with labels.
        /// </summary>
        private bool isTft;
        private TerminalDeviceInfo info;
        /// <summary>
        /// Stays null until Initialize runs, which is why RecordException uses a null-conditional
        /// add.
        /// </summary>
        private List<TerminalException> terminalExceptions;

        /// <summary>
        /// True for a TFT terminal, false for a BW one; this is what the core uses to store the
        /// terminal as zktecoTft or zktecoBw.
        /// </summary>
        public bool IsKeysConfigurable => isTft;

        public IList<TerminalException> Exceptions => terminalExceptions;

        /// <summary>
        /// Must run before Connect because it creates the exception list and the SDK object.
        /// Returns false only if the COM object cannot be created (the SDK is not registered), and
        /// then records an "sdkError" with code "0".
        /// </summary>
        public bool Initialize()
        {
            terminalExceptions = new List<TerminalException>();

            try
            {
                zkem = new CZKEM();
                return true;
            }
            catch (Exception)
            {
                terminalExceptions.Add(new TerminalException(TerminalOperationCode.Sdk, "0"));
            }

            return false;
        }

        /// <summary>
        /// Calling this again while connected does nothing and returns true. ZKTeco terminals have
        /// no login, so Username and Password are not used. On failure the error is recorded and
        /// the method returns false.
        /// </summary>
        public bool Connect(TerminalDeviceConnectionModel connection)
        {
            if (isConnected)
            {
                return true;
            }

            isConnected = zkem.Connect_Net(connection.Address, connection.Port);

            if (!isConnected)
            {
                RecordException(TerminalOperationCode.Connection, $"Address: {connection.Address}, Port: {connection.Port}");
                return false;
            }

            isTft = zkem.IsTFTMachine(MachineNumber);

            // Read again on every connect, so a reused instance never reports an earlier device.
            info = null;
            info = GetInfo();

            return true;
        }

        public void Disconnect()
        {
            if (!isConnected)
            {
                return;
            }

            zkem.Disconnect();
            isConnected = false;
        }

        /// <summary>
        /// Cached after Connect. A failed query leaves its field null rather than recording an
        /// error, because the info is only shown and stored.
        /// </summary>
        public TerminalDeviceInfo GetInfo()
        {
            if (info != null)
            {
                return info;
            }

            string firmwareVersion = null;
            string platform = null;
            string mac = null;

            zkem.GetSerialNumber(MachineNumber, out var serialNumber);
            zkem.GetFirmwareVersion(MachineNumber, ref firmwareVersion);
            zkem.GetPlatform(MachineNumber, ref platform);
            zkem.GetDeviceMAC(MachineNumber, ref mac);

            return new TerminalDeviceInfo
            {
                Vendor = "ZKTeco",
                SerialNumber = serialNumber,
                Platform = platform,
                FirmwareVersion = firmwareVersion,
                Mac = mac ?? string.Empty
            };
        }

        /// <summary>
        /// On failure the error is recorded and default(DateTime) is returned, not thrown.
        /// </summary>
        public DateTime GetTime()
        {
            int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;

            if (zkem.GetDeviceTime(MachineNumber, ref year, ref month, ref day, ref hour, ref minute, ref second))
            {
                return new DateTime(year, month, day, hour, minute, second);
            }

            RecordException(TerminalOperationCode.TimeSync);
            return new DateTime();
        }

        /// <summary>
        /// Precision is whole seconds. Milliseconds are dropped.
        /// </summary>
        public void SetTime(DateTime dateTime)
        {
            var result = zkem.SetDeviceTime2(MachineNumber, dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, dateTime.Minute, dateTime.Second);

            if (!result)
            {
                RecordException(TerminalOperationCode.TimeSync);
            }
        }

        /// <summary>
        /// Reads every user with its card number. A failed read leaves an empty list, as the
        /// Dahua class does, because an empty terminal also reports the read as failed.
        /// </summary>
        public IEnumerable<TerminalDeviceUser> GetUsers()
        {
            var users = new List<TerminalDeviceUser>();

            if (!zkem.ReadAllUserID(MachineNumber))
            {
                return users;
            }

            while (zkem.SSR_GetAllUserInfo(MachineNumber, out var userId, out var name, out var password,
                out var privilege, out var enabled))
            {
                // The card belongs to the user just read; the SDK keeps it in a single slot.
                zkem.GetStrCardNumber(out var cardNumber);

                users.Add(new TerminalDeviceUser
                {
                    UserID = userId,
                    CardNumber = cardNumber == NoCardNumber ? string.Empty : cardNumber,
                    Name = name,
                    Password = password,
                    IsAdmin = privilege == AdminPrivilege,
                    IsEnabled = enabled
                });
            }

            return users;
        }

        /// <summary>
        /// SSR_SetUserInfo adds the user or overwrites the one with the same id, so no add or
        /// modify split is needed. No fingerprint is written here.
        /// </summary>
        public void UpdateUser(TerminalDeviceUser user)
        {
            // The card is always set, "0" when there is none: the SDK keeps the last card set and
            // would otherwise give it to this user.
            var cardNumber = user.CardNumber?.Trim();
            if (!zkem.SetStrCardNumber(string.IsNullOrEmpty(cardNumber) ? NoCardNumber : cardNumber))
            {
                RecordException(TerminalOperationCode.UpdateUserCard, $"UserId: {user.UserID}, Card: {user.CardNumber}");
                return;
            }

            var result = zkem.SSR_SetUserInfo(MachineNumber, user.UserID, user.Name, user.Password ?? string.Empty,
                user.IsAdmin ? AdminPrivilege : CommonPrivilege, user.IsEnabled);

            if (!result)
            {
                RecordException(TerminalOperationCode.UpdateUser, $"UserId: {user.UserID}, Card: {user.CardNumber}, Name: {user.Name}");
                return;
            }

            // Makes the terminal use the changed user without a restart.
            zkem.RefreshData(MachineNumber);
        }

        /// <summary>
        /// Removes the user together with its fingerprints, card and password.
        /// </summary>
        public void DeleteUser(string userId)
        {
            if (!zkem.SSR_DeleteEnrollData(MachineNumber, userId, DeleteUserAndEnrollData))
            {
                RecordException(TerminalOperationCode.DeleteUser, $"UserId: {userId}");
                return;
            }

            zkem.RefreshData(MachineNumber);
        }

        /// <summary>
        /// The list is taken as a snapshot with ToList before deleting. A failure on one user is
        /// recorded and the loop goes on to the next.
        /// </summary>
        public void DeleteAllUsers()
        {
            var allUsers = GetUsers().ToList();

            for (var i = 0; i < allUsers.Count; i++)
            {
                DeleteUser(allUsers[i].UserID);
            }
        }

        /// <summary>
        /// InputCode is the record's in/out state: the state code of the short key pressed on a
        /// TFT terminal (SetConfigKeys gives key N state N), or the BW state the core translates.
        /// The records carry no card number.
        /// </summary>
        public IEnumerable<TerminalDeviceLog> GetLogs()
        {
            var result = new List<TerminalDeviceLog>();

            if (!zkem.ReadGeneralLogData(MachineNumber))
            {
                // An empty log is also reported as a failed read, with error code 0; that is not
                // an error, and recording it would stop the logs from ever being cleared.
                if (LastError() != 0)
                {
                    RecordException(TerminalOperationCode.LogsLoad);
                }

                return result;
            }

            var workCode = 0;
            while (zkem.SSR_GetGeneralLogData(MachineNumber, out var userId, out var verifyMode, out var inOutMode,
                out var year, out var month, out var day, out var hour, out var minute, out var second, ref workCode))
            {
                result.Add(new TerminalDeviceLog
                {
                    UserId = userId,
                    InputCode = inOutMode.ToString(),
                    VerifyMode = verifyMode.ToString(),
                    LogDateTime = new DateTime(year, month, day, hour, minute, second)
                });
            }

            return result;
        }

        public void ClearLogs()
        {
            if (!zkem.ClearGLog(MachineNumber))
            {
                RecordException(TerminalOperationCode.LogsClear);
                return;
            }

            zkem.RefreshData(MachineNumber);
        }

        /// <summary>
        /// Photos are not supported. These return empty results, and ClearPhotos reports success.
        /// </summary>
        public string[] GetPhotoNames()
        {
            return new List<string>().ToArray();
        }

        public TerminalDevicePhoto GetPhoto(string photoName)
        {
            return new TerminalDevicePhoto();
        }

        public bool ClearPhotos()
        {
            return true;
        }

        /// <summary>
        /// Sets short keys F1 to F6 from key codes "1" to "6". Key N becomes a state key with
        /// state code N, so its records come back from GetLogs with InputCode N. Only key "1"
        /// falls back to defaultKeyText; other keys without a label are made undefined. The first
        /// failure is recorded and the rest are skipped.
        /// </summary>
        public void SetConfigKeys(IEnumerable<TerminalDeviceKeyConfig> keyConfigs, string defaultKeyText)
        {
            for (var i = 1; i <= KeyCount; i++)
            {
                var currDefault = i == 1 ? defaultKeyText : string.Empty;
                var keyText = (keyConfigs.FirstOrDefault(q => q.KeyCode == i.ToString())?.KeyText ?? currDefault)?.Trim() ?? string.Empty;
                var keyFunction = keyText.Length == 0 ? UndefinedKeyFunction : StateKeyFunction;

                if (!zkem.SetShortkey(MachineNumber, i, keyFunction, i, keyText, 0, string.Empty))
                {
                    RecordException(TerminalOperationCode.InputCodeConfig, $"Key: {i}, Text: {keyText}");
                    return;
                }
            }

            zkem.RefreshData(MachineNumber);
        }

        private int LastError()
        {
            var errorCode = 0;
            zkem.GetLastError(ref errorCode);
            return errorCode;
        }

        /// <summary>
        /// Records the SDK's last error; it never throws.
        /// </summary>
        private void RecordException(string operationCode, string description = null)
        {
            var exception = new TerminalException(operationCode, LastError().ToString(), description);
            terminalExceptions?.Add(exception);
        }

        #endregion
    }
}
