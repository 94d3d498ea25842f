// Stand-in for the ZKTeco zkemkeeper COM SDK (the interop assembly zkemkeeper and its class CZKEM).
// A real terminal and the registered COM server cannot be had here, so this keeps one plain
// in-memory device per address (users with privilege and card number, attendance records, clock,
// TFT short keys with labels, a TFT flag, serial number) that a test or a run registers with
// CZKEM.AddDevice. Only the members that TerminalDevice.ZKTeco calls exist; each one reads or
// changes that device state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace zkemkeeper
{
    /// <summary>
    /// One user as the terminal keeps it. Privilege 0 is a plain user, 3 an administrator.
    /// </summary>
    public class ZKTecoUser
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public int Privilege { get; set; }
        public bool Enabled { get; set; }
        /// <summary>"0" when the user has no card.</summary>
        public string CardNumber { get; set; }
    }

    /// <summary>
    /// One attendance record. InOutMode is the state the terminal was in (on a TFT the state code
    /// of the short key pressed).
    /// </summary>
    public class ZKTecoRecord
    {
        public string UserId { get; set; }
        public DateTime Time { get; set; }
        public int VerifyMode { get; set; }
        public int InOutMode { get; set; }
        public int WorkCode { get; set; }
    }

    /// <summary>
    /// One short key of a TFT terminal: Function 1 is a state key stamping StateCode on records.
    /// </summary>
    public class ZKTecoShortKey
    {
        public int Function { get; set; }
        public int StateCode { get; set; }
        public string StateName { get; set; }
    }

    /// <summary>
    /// One device of the stand-in: what a terminal at Address and Port holds.
    /// </summary>
    public class ZKTecoDevice
    {
        public string Address { get; set; }
        public int Port { get; set; } = 4370;
        public bool IsTft { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string Platform { get; set; }
        public string Mac { get; set; }
        public TimeSpan ClockOffset { get; set; }
        public List<ZKTecoUser> Users { get; } = new List<ZKTecoUser>();
        public List<ZKTecoRecord> Records { get; } = new List<ZKTecoRecord>();
        /// <summary>Short keys by key number, F1 being 1; only a TFT terminal takes them.</summary>
        public Dictionary<int, ZKTecoShortKey> ShortKeys { get; } = new Dictionary<int, ZKTecoShortKey>();

        public DateTime Now => DateTime.Now + ClockOffset;
    }

    /// <summary>
    /// One SDK object talks to one device at a time. A failed call returns false and leaves its
    /// code for GetLastError; 0 there means "no data", which is how reading an empty list ends.
    /// </summary>
    public class CZKEM
    {
        private const int NoData = 0;
        private const int NotConnected = -1;
        private const int NotFound = -2;
        private const int Unsupported = -4;

        private static readonly Dictionary<string, ZKTecoDevice> devices = new Dictionary<string, ZKTecoDevice>();

        private ZKTecoDevice device;
        private Queue<ZKTecoUser> pendingUsers = new Queue<ZKTecoUser>();
        private Queue<ZKTecoRecord> pendingRecords = new Queue<ZKTecoRecord>();
        /// <summary>
        /// The SDK's single card slot: filled by SSR_GetAllUserInfo, read by GetStrCardNumber, set
        /// by SetStrCardNumber and used by the next SSR_SetUserInfo.
        /// </summary>
        private string cardNumber = "0";
        private int lastError;

        /// <summary>Places a device at its address (replacing any there) and returns it.</summary>
        public static ZKTecoDevice AddDevice(ZKTecoDevice device)
        {
            lock (devices)
                devices[device.Address] = device;
            return device;
        }

        public static void RemoveDevice(string address)
        {
            lock (devices)
                devices.Remove(address);
        }

        private bool Fail(int error)
        {
            lastError = error;
            return false;
        }

        private bool Connected(int dwMachineNumber)
        {
            return device != null || Fail(NotConnected);
        }

        public void GetLastError(ref int dwErrorCode)
        {
            dwErrorCode = lastError;
        }

        public bool Connect_Net(string IPAdd, int Port)
        {
            ZKTecoDevice found;
            lock (devices)
                devices.TryGetValue(IPAdd ?? string.Empty, out found);
            if (found == null || found.Port != Port)
                return Fail(NotConnected);
            device = found;
            return true;
        }

        public void Disconnect()
        {
            device = null;
        }

        public bool IsTFTMachine(int dwMachineNumber)
        {
            return Connected(dwMachineNumber) && device.IsTft;
        }

        public bool GetSerialNumber(int dwMachineNumber, out string dwSerialNumber)
        {
            dwSerialNumber = device?.SerialNumber;
            return Connected(dwMachineNumber);
        }

        public bool GetFirmwareVersion(int dwMachineNumber, ref string strVersion)
        {
            strVersion = device?.FirmwareVersion;
            return Connected(dwMachineNumber);
        }

        public bool GetPlatform(int dwMachineNumber, ref string Platform)
        {
            Platform = device?.Platform;
            return Connected(dwMachineNumber);
        }

        public bool GetDeviceMAC(int dwMachineNumber, ref string sMAC)
        {
            sMAC = device?.Mac;
            return Connected(dwMachineNumber);
        }

        public bool GetDeviceTime(int dwMachineNumber, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond)
        {
            if (!Connected(dwMachineNumber))
                return false;
            var now = device.Now;
            dwYear = now.Year;
            dwMonth = now.Month;
            dwDay = now.Day;
            dwHour = now.Hour;
            dwMinute = now.Minute;
            dwSecond = now.Second;
            return true;
        }

        public bool SetDeviceTime2(int dwMachineNumber, int dwYear, int dwMonth, int dwDay, int dwHour, int dwMinute, int dwSecond)
        {
            if (!Connected(dwMachineNumber))
                return false;
            device.ClockOffset = new DateTime(dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond) - DateTime.Now;
            return true;
        }

        /// <summary>Takes a snapshot of the users for SSR_GetAllUserInfo; an empty device fails with no data.</summary>
        public bool ReadAllUserID(int dwMachineNumber)
        {
            if (!Connected(dwMachineNumber))
                return false;
            pendingUsers = new Queue<ZKTecoUser>(device.Users);
            return pendingUsers.Count > 0 || Fail(NoData);
        }

        public bool SSR_GetAllUserInfo(int dwMachineNumber, out string dwEnrollNumber, out string Name, out string Password, out int Privilege, out bool Enabled)
        {
            var user = pendingUsers.Count > 0 ? pendingUsers.Dequeue() : null;
            dwEnrollNumber = user?.UserId;
            Name = user?.Name;
            Password = user?.Password;
            Privilege = user?.Privilege ?? 0;
            Enabled = user?.Enabled ?? false;
            if (user == null)
                return Fail(NoData);
            cardNumber = user.CardNumber ?? "0";
            return true;
        }

        public bool GetStrCardNumber(out string ACardNumber)
        {
            ACardNumber = cardNumber;
            return true;
        }

        public bool SetStrCardNumber(string ACardNumber)
        {
            cardNumber = ACardNumber;
            return true;
        }

        /// <summary>Adds the user, or overwrites the one with the same id; the card comes from the card slot.</summary>
        public bool SSR_SetUserInfo(int dwMachineNumber, string dwEnrollNumber, string Name, string Password, int Privilege, bool Enabled)
        {
            if (!Connected(dwMachineNumber))
                return false;
            if (string.IsNullOrEmpty(dwEnrollNumber))
                return Fail(NotFound);
            var user = device.Users.FirstOrDefault(q => q.UserId == dwEnrollNumber);
            if (user == null)
                device.Users.Add(user = new ZKTecoUser { UserId = dwEnrollNumber });
            user.Name = Name;
            user.Password = Password;
            user.Privilege = Privilege;
            user.Enabled = Enabled;
            user.CardNumber = cardNumber;
            return true;
        }

        public bool SSR_DeleteEnrollData(int dwMachineNumber, string dwEnrollNumber, int dwBackupNumber)
        {
            if (!Connected(dwMachineNumber))
                return false;
            return device.Users.RemoveAll(q => q.UserId == dwEnrollNumber) > 0 || Fail(NotFound);
        }

        /// <summary>The device state is always current here, so this only checks the connection.</summary>
        public bool RefreshData(int dwMachineNumber)
        {
            return Connected(dwMachineNumber);
        }

        /// <summary>Takes a snapshot of the records for SSR_GetGeneralLogData; an empty log fails with no data.</summary>
        public bool ReadGeneralLogData(int dwMachineNumber)
        {
            if (!Connected(dwMachineNumber))
                return false;
            pendingRecords = new Queue<ZKTecoRecord>(device.Records);
            return pendingRecords.Count > 0 || Fail(NoData);
        }

        public bool SSR_GetGeneralLogData(int dwMachineNumber, out string dwEnrollNumber, out int dwVerifyMode, out int dwInOutMode, out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond, ref int dwWorkCode)
        {
            var record = pendingRecords.Count > 0 ? pendingRecords.Dequeue() : null;
            var time = record?.Time ?? default(DateTime);
            dwEnrollNumber = record?.UserId;
            dwVerifyMode = record?.VerifyMode ?? 0;
            dwInOutMode = record?.InOutMode ?? 0;
            dwYear = time.Year;
            dwMonth = time.Month;
            dwDay = time.Day;
            dwHour = time.Hour;
            dwMinute = time.Minute;
            dwSecond = time.Second;
            if (record == null)
                return Fail(NoData);
            dwWorkCode = record.WorkCode;
            return true;
        }

        public bool ClearGLog(int dwMachineNumber)
        {
            if (!Connected(dwMachineNumber))
                return false;
            device.Records.Clear();
            return true;
        }

        /// <summary>Only a TFT terminal has short keys; a BW one fails as unsupported.</summary>
        public bool SetShortkey(int dwMachineNumber, int ShortKeyID, int ShortKeyFun, int StateCode, string StateName, int StateAutoChange, string StateAutoChangeTime)
        {
            if (!Connected(dwMachineNumber))
                return false;
            if (!device.IsTft)
                return Fail(Unsupported);
            device.ShortKeys[ShortKeyID] = new ZKTecoShortKey { Function = ShortKeyFun, StateCode = StateCode, StateName = StateName };
            return true;
        }
    }
}
