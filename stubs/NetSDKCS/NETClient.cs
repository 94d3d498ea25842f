// Stand-in for the Dahua NetSDK C# wrapper (assembly NetSDKCS). A real device and its native SDK
// cannot be had here, so this keeps one plain in-memory device per address and port (users,
// fingerprints, network interfaces, access-control records and open finds, clock, key labels)
// that a test or a run registers with AddDevice. Only the members that TerminalDevice.Dahua calls
// exist; each one reads or changes that device state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    public delegate void fDisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);

    public enum EM_LOGIN_SPAC_CAP_TYPE { TCP = 0, SERVER_CONN = 19 }
    public enum EM_DEVICE_STATE { SOFTWARE = 1 }
    public enum EM_ATTENDANCE_AUTHORITY { Customer = 1 }
    public enum EM_NET_RECORD_TYPE { ACCESSCTLCARDREC_EX = 16 }
    public enum EM_CtrlType { RECORDSET_CLEAR = 1 }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEVICEINFO_Ex
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)] public string sSerialNumber;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_VERSION_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szDevType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szSoftWareVersion;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DEV_NETINTERFACE_INFO
    {
        public int dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szConnStatus;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string szMAC;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_TIME
    {
        public uint dwYear;
        public uint dwMonth;
        public uint dwDay;
        public uint dwHour;
        public uint dwMinute;
        public uint dwSecond;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_ATTENDANCE_USERINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szUserID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szCardNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szPassword;
        public EM_ATTENDANCE_AUTHORITY emAuthority;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_IN_ATTENDANCE_FINDUSER
    {
        public uint dwSize;
        public int nOffset;
        public int nPagedQueryCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_OUT_ATTENDANCE_FINDUSER
    {
        public uint dwSize;
        public int nMaxUserCount;
        public IntPtr stuUserInfo;
        public int nRetUserCount;
        public int nMaxPhotoDataLength;
        public IntPtr pbyPhotoData;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_FINGERPRINT_GETBYUSER
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szUserID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_OUT_FINGERPRINT_GETBYUSER
    {
        public uint dwSize;
        public int nRetFingerPrintCount;
        public int nSinglePacketLength;
        public IntPtr pbyFingerData;
        public int nMaxFingerDataLength;
        public int nRetFingerDataLength;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_IN_ATTENDANCE_ADDUSER
    {
        public uint dwSize;
        public NET_ATTENDANCE_USERINFO stuUserInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_OUT_ATTENDANCE_ADDUSER
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_IN_ATTENDANCE_ModifyUSER
    {
        public uint dwSize;
        public NET_ATTENDANCE_USERINFO stuUserInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_OUT_ATTENDANCE_ModifyUSER
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_IN_ATTENDANCE_DELUSER
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szUserID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_OUT_ATTENDANCE_DELUSER
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_CTRL_IN_FINGERPRINT_REMOVE_BY_USERID
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szUserID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_CTRL_OUT_FINGERPRINT_REMOVE_BY_USERID
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_FIND_RECORD_ACCESSCTLCARDREC_CONDITION_EX
    {
        public uint dwSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_RECORDSET_ACCESS_CTL_CARDREC
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szCardNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szUserID;
        public NET_TIME stuTime;
        public int emAttendanceState;
        public int emMethod;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_CTRL_RECORDSET_PARAM
    {
        public uint dwSize;
        public EM_NET_RECORD_TYPE emType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG_INFO
    {
        public uint nKey;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public byte[] szBindingInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG
    {
        public uint dwSize;
        public int nKeyNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG_INFO[] stuKeyBindingInfo;
    }

    /// <summary>
    /// One device of the stand-in: what a terminal at Address and Port holds.
    /// </summary>
    public class DahuaDevice
    {
        public string Address { get; set; }
        public int Port { get; set; } = 37777;
        public string Username { get; set; }
        public string Password { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceType { get; set; }
        public string SoftwareVersion { get; set; }
        /// <summary>The network interfaces with their connection status and MAC.</summary>
        public List<NET_DEV_NETINTERFACE_INFO> NetInterfaces { get; } = new List<NET_DEV_NETINTERFACE_INFO>();
        public TimeSpan ClockOffset { get; set; }
        public List<NET_ATTENDANCE_USERINFO> Users { get; } = new List<NET_ATTENDANCE_USERINFO>();
        /// <summary>Fingerprint templates by user id, all of one length.</summary>
        public Dictionary<string, List<byte[]>> FingerPrints { get; } = new Dictionary<string, List<byte[]>>();
        public List<NET_RECORDSET_ACCESS_CTL_CARDREC> Records { get; } = new List<NET_RECORDSET_ACCESS_CTL_CARDREC>();
        /// <summary>Key labels by the key number they are bound to, key 1 first.</summary>
        public List<string> KeyLabels { get; } = new List<string>();
        /// <summary>Record finds opened on the device and not yet closed.</summary>
        public List<IntPtr> OpenFinds { get; } = new List<IntPtr>();

        public DateTime Now => DateTime.Now + ClockOffset;
    }

    public static class NETClient
    {
        /// <summary>QueryDevState's state type of the network interfaces.</summary>
        private const int NetInterfaceStateType = 69;
        private static readonly Dictionary<string, DahuaDevice> devices = new Dictionary<string, DahuaDevice>();
        private static readonly Dictionary<IntPtr, DahuaDevice> logins = new Dictionary<IntPtr, DahuaDevice>();
        private static readonly Dictionary<IntPtr, Queue<NET_RECORDSET_ACCESS_CTL_CARDREC>> finds = new Dictionary<IntPtr, Queue<NET_RECORDSET_ACCESS_CTL_CARDREC>>();
        private static int lastHandle;
        private static string lastError = "0";

        /// <summary>Places a device at its address (replacing any there) and returns it.</summary>
        public static DahuaDevice AddDevice(DahuaDevice device)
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

        /// <summary>
        /// The disconnect callback and the user value are ignored, so no callback ever fires in
        /// this stub; the real SDK calls the callback when a device connection drops.
        /// </summary>
        public static bool Init(fDisConnectCallBack cbDisConnect, IntPtr dwUser, object stuInitParam)
        {
            return true;
        }

        public static string GetLastError()
        {
            return lastError;
        }

        private static bool Fail(string error)
        {
            lastError = error;
            return false;
        }

        private static DahuaDevice Device(IntPtr loginId)
        {
            lock (devices)
                return logins.TryGetValue(loginId, out var device) ? device : null;
        }

        /// <summary>
        /// Login mode and its parameter (emSpecCap, pCapParam) are ignored here, so a SERVER_CONN
        /// login behaves like a direct TCP login to a device registered at that address. The real
        /// SDK uses emSpecCap to choose how it connects.
        /// </summary>
        public static IntPtr Login(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo)
        {
            DahuaDevice device;
            lock (devices)
                devices.TryGetValue(pchDVRIP ?? string.Empty, out device);
            if (device == null || device.Port != wDVRPort)
            {
                Fail("NET_NETWORK_ERROR");
                return IntPtr.Zero;
            }
            if ((device.Username ?? string.Empty) != (pchUserName ?? string.Empty) || (device.Password ?? string.Empty) != (pchPassword ?? string.Empty))
            {
                Fail("NET_LOGIN_ERROR_PASSWORD");
                return IntPtr.Zero;
            }
            var loginId = new IntPtr(System.Threading.Interlocked.Increment(ref lastHandle));
            lock (devices)
                logins[loginId] = device;
            deviceInfo.sSerialNumber = device.SerialNumber;
            return loginId;
        }

        public static IntPtr LoginWithHighLevelSecurity(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo)
        {
            return Login(pchDVRIP, wDVRPort, pchUserName, pchPassword, emSpecCap, pCapParam, ref deviceInfo);
        }

        public static bool Logout(IntPtr lLoginID)
        {
            lock (devices)
                return logins.Remove(lLoginID) || Fail("NET_INVALID_HANDLE");
        }

        public static bool StopListen(IntPtr lLoginID)
        {
            return Device(lLoginID) != null || Fail("NET_INVALID_HANDLE");
        }

        /// <summary>
        /// emType and typeName are ignored, so every call to this overload fills in version
        /// information. The real SDK answers with the state that emType names.
        /// </summary>
        public static bool QueryDevState(IntPtr lLoginID, EM_DEVICE_STATE emType, ref object obj, Type typeName, int waittime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            var version = (NET_DEV_VERSION_INFO)obj;
            version.szDevType = device.DeviceType;
            version.szSoftWareVersion = device.SoftwareVersion;
            obj = version;
            return true;
        }

        public static bool QueryDevState(IntPtr lLoginID, int nType, ref object[] obj, Type typeName, int waittime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            // Only the network-interface state type is answered; any other nType fails with
            // NET_UNSUPPORTED. The real SDK supports many more state types.
            if (nType != NetInterfaceStateType)
                return Fail("NET_UNSUPPORTED");
            for (var i = 0; i < Math.Min(obj.Length, device.NetInterfaces.Count); i++)
            {
                var netInterface = device.NetInterfaces[i];
                netInterface.dwSize = ((NET_DEV_NETINTERFACE_INFO)obj[i]).dwSize;
                obj[i] = netInterface;
            }
            return true;
        }

        public static bool QueryDeviceTime(IntPtr lLoginID, ref NET_TIME pDeviceTime, int waittime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            var now = device.Now;
            pDeviceTime = new NET_TIME
            {
                dwYear = (uint)now.Year,
                dwMonth = (uint)now.Month,
                dwDay = (uint)now.Day,
                dwHour = (uint)now.Hour,
                dwMinute = (uint)now.Minute,
                dwSecond = (uint)now.Second
            };
            return true;
        }

        public static bool SetupDeviceTime(IntPtr lLoginID, NET_TIME pDeviceTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            device.ClockOffset = ToDateTime(pDeviceTime) - DateTime.Now;
            return true;
        }

        private static DateTime ToDateTime(NET_TIME time)
        {
            return new DateTime((int)time.dwYear, (int)time.dwMonth, (int)time.dwDay, (int)time.dwHour, (int)time.dwMinute, (int)time.dwSecond);
        }

        public static bool Attendance_FindUser(IntPtr lLoginID, NET_IN_ATTENDANCE_FINDUSER pstuInFindUser, ref NET_OUT_ATTENDANCE_FINDUSER pstuOutFindUser, int nWaitTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            var page = device.Users.Skip(pstuInFindUser.nOffset)
                .Take(Math.Min(pstuInFindUser.nPagedQueryCount, pstuOutFindUser.nMaxUserCount)).ToList();
            var size = Marshal.SizeOf(typeof(NET_ATTENDANCE_USERINFO));
            for (var i = 0; i < page.Count; i++)
            {
                Marshal.StructureToPtr(page[i], pstuOutFindUser.stuUserInfo + i * size, false);
            }
            pstuOutFindUser.nRetUserCount = page.Count;
            return true;
        }

        public static bool Attendance_GetFingerByUserID(IntPtr lLoginID, ref NET_IN_FINGERPRINT_GETBYUSER pstuIn, ref NET_OUT_FINGERPRINT_GETBYUSER pstuOut, int nWaitTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            if (!device.FingerPrints.TryGetValue(pstuIn.szUserID ?? string.Empty, out var templates) || templates.Count == 0)
                return Fail("NET_ERROR_FINGERPRINT_NOTFOUND");
            // The templates back to back, as many as the buffer holds; the data length is that
            // of one template, as TerminalDeviceDahua reads it.
            var count = 0;
            var offset = 0;
            while (count < templates.Count && offset + templates[count].Length <= pstuOut.nMaxFingerDataLength)
            {
                Marshal.Copy(templates[count], 0, pstuOut.pbyFingerData + offset, templates[count].Length);
                offset += templates[count].Length;
                count++;
            }
            pstuOut.nRetFingerPrintCount = count;
            pstuOut.nRetFingerDataLength = templates[0].Length;
            return true;
        }

        public static bool Attendance_AddUser(IntPtr lLoginID, NET_IN_ATTENDANCE_ADDUSER pstuInAddUser, ref NET_OUT_ATTENDANCE_ADDUSER pstuOutAddUser, int nWaitTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            if (string.IsNullOrEmpty(pstuInAddUser.stuUserInfo.szUserID) || device.Users.Any(q => q.szUserID == pstuInAddUser.stuUserInfo.szUserID))
                return Fail("NET_ERROR_USER_EXIST");
            device.Users.Add(pstuInAddUser.stuUserInfo);
            return true;
        }

        public static bool Attendance_ModifyUser(IntPtr lLoginID, NET_IN_ATTENDANCE_ModifyUSER pstuInModifyUser, ref NET_OUT_ATTENDANCE_ModifyUSER pstuOutModifyUser, int nWaitTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            var index = device.Users.FindIndex(q => q.szUserID == pstuInModifyUser.stuUserInfo.szUserID);
            if (index < 0)
                return Fail("NET_ERROR_USER_NOTEXIST");
            var user = pstuInModifyUser.stuUserInfo;
            user.emAuthority = device.Users[index].emAuthority;
            device.Users[index] = user;
            return true;
        }

        public static bool Attendance_DelUser(IntPtr lLoginID, NET_IN_ATTENDANCE_DELUSER pstuInDelUser, ref NET_OUT_ATTENDANCE_DELUSER pstuOutDelUser, int nWaitTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            return device.Users.RemoveAll(q => q.szUserID == pstuInDelUser.szUserID) > 0 || Fail("NET_ERROR_USER_NOTEXIST");
        }

        public static bool Attendance_RemoveFingerByUserID(IntPtr lLoginID, ref NET_CTRL_IN_FINGERPRINT_REMOVE_BY_USERID pstuIn, ref NET_CTRL_OUT_FINGERPRINT_REMOVE_BY_USERID pstuOut, int nWaitTime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            return device.FingerPrints.Remove(pstuIn.szUserID ?? string.Empty) || Fail("NET_ERROR_FINGERPRINT_NOTFOUND");
        }

        /// <summary>
        /// pQueryCondition is ignored, so a find returns every record on the device. The real SDK
        /// limits the find to records that match the condition.
        /// </summary>
        public static bool FindRecord(IntPtr lLoginID, EM_NET_RECORD_TYPE emType, object pQueryCondition, Type stuType, ref IntPtr lFindeHandle, int waittime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            lFindeHandle = new IntPtr(System.Threading.Interlocked.Increment(ref lastHandle));
            lock (devices)
            {
                finds[lFindeHandle] = new Queue<NET_RECORDSET_ACCESS_CTL_CARDREC>(device.Records);
                device.OpenFinds.Add(lFindeHandle);
            }
            return true;
        }

        public static bool FindRecordClose(IntPtr lFindHandle)
        {
            lock (devices)
            {
                if (!finds.Remove(lFindHandle))
                    return Fail("NET_INVALID_HANDLE");
                foreach (var device in logins.Values)
                    device.OpenFinds.Remove(lFindHandle);
            }
            return true;
        }

        /// <summary>
        /// Hands out the next records of the find and leaves exactly that many in the list.
        /// </summary>
        public static int FindNextRecord(IntPtr lFindeHandle, int nMaxRecordNum, ref int nRetRecordNum, ref List<object> pRecordList, Type stuType, int waittime)
        {
            Queue<NET_RECORDSET_ACCESS_CTL_CARDREC> pending;
            lock (devices)
                finds.TryGetValue(lFindeHandle, out pending);
            if (pending == null)
            {
                Fail("NET_INVALID_HANDLE");
                return -1;
            }
            var records = new List<object>();
            while (records.Count < nMaxRecordNum && pending.Count > 0)
            {
                var record = pending.Dequeue();
                record.dwSize = (uint)Marshal.SizeOf(stuType);
                records.Add(record);
            }
            nRetRecordNum = records.Count;
            pRecordList = records;
            return records.Count;
        }

        public static bool ControlDevice(IntPtr lLoginID, EM_CtrlType emType, IntPtr param, int waittime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            var recordSet = (NET_CTRL_RECORDSET_PARAM)Marshal.PtrToStructure(param, typeof(NET_CTRL_RECORDSET_PARAM));
            if (emType != EM_CtrlType.RECORDSET_CLEAR || recordSet.emType != EM_NET_RECORD_TYPE.ACCESSCTLCARDREC_EX)
                return Fail("NET_UNSUPPORTED");
            device.Records.Clear();
            return true;
        }

        public static bool SetAttendanceConfig(IntPtr lLoginID, int nChannelID, object obj, Type typeName, int waittime)
        {
            var device = Device(lLoginID);
            if (device == null)
                return Fail("NET_INVALID_HANDLE");
            var config = (NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG)obj;
            device.KeyLabels.Clear();
            // Each entry binds its label to the key named by nKey; an entry with key 0 binds none.
            foreach (var key in config.stuKeyBindingInfo.Take(config.nKeyNum).Where(q => q.nKey > 0))
            {
                var bytes = key.szBindingInfo ?? new byte[0];
                var length = Array.IndexOf(bytes, (byte)0);
                while (device.KeyLabels.Count < key.nKey)
                    device.KeyLabels.Add(string.Empty);
                device.KeyLabels[(int)key.nKey - 1] = System.Text.Encoding.UTF8.GetString(bytes, 0, length < 0 ? bytes.Length : length);
            }
            return true;
        }
    }
}
