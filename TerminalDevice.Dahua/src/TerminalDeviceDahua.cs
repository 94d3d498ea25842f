/*
 * Implements a terminal device on top of the NetSDKCS client. Initialize sets up the SDK and the
 * session lists, Connect logs in and caches the device info, and every later call passes the
 * stored login handle to the SDK. User operations share a cached user list and a list of IDs
 * deleted in this session, and together these decide whether UpdateUser adds or modifies a user.
 * Attendance logs are read through a find handle in fixed-size batches and mapped to log objects.
 * Where a failed SDK call is reported, it is added to Exceptions with the SDK's last error instead
 * of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using NetSDKCS;
using TerminalDevice.Interface;
using TerminalDevice.Interface.Constants;
using TerminalDevice.Interface.Exceptions;

namespace TerminalDevice.Dahua
{
    public class TerminalDeviceDahua : ITerminalDevice
    {
        #region ITerminalDevice Members
        /// <summary>
        /// Passed to QueryDevState in GetInfo as the state type for the network interface query.
        /// </summary>
        private const int NetInterfaceStateType = 69;

        /// <summary>
        /// Held in a field so the delegate given to native code stays reachable and is not
        /// garbage-collected while the SDK can still invoke it.
        /// </summary>
        private fDisConnectCallBack disConnectCallBack;
        /// <summary>
        /// IntPtr.Zero means not logged in; Connect and Disconnect test it, and every device call
        /// passes it to the SDK as the session handle.
        /// </summary>
        private IntPtr loginId = IntPtr.Zero;
        /// <summary>
        /// Filled by ref during Login; GetInfo later reads the serial number from it.
        /// </summary>
        private NET_DEVICEINFO_Ex device;
        /// <summary>
        /// Cached device info set by Connect after a successful login; GetInfo returns it as-is
        /// once it is set.
        /// </summary>
        private TerminalDeviceInfo info;
        /// <summary>
        /// Stays null until Initialize runs, which is why RecordException uses a null-conditional
        /// add.
        /// </summary>
        private List<TerminalException> terminalExceptions;
        /// <summary>
        /// IDs deleted in this session. The user cache is not pruned on delete, so UpdateUser
        /// checks this list to treat those IDs as absent.
        /// </summary>
        private List<string> deletedUsers;
        /// <summary>
        /// Cache filled by GetUsers, which replaces it on every call; UpdateUser adds the users it
        /// adds to the device.
        /// </summary>
        private IEnumerable<TerminalDeviceUser> users;

        public bool IsKeysConfigurable => true;

        public IList<TerminalException> Exceptions => terminalExceptions;

        /// <summary>
        /// Must run before the other members, because it creates the exception and deleted-user
        /// lists that RecordException, UpdateUser and DeleteUser use.
        /// </summary>
        public bool Initialize()
        {
            disConnectCallBack = new fDisConnectCallBack(DisConnectCallBack);
            terminalExceptions = new List<TerminalException>();
            deletedUsers = new List<string>();

            try
            {
                // Initialize SDK
                NETClient.Init(disConnectCallBack, IntPtr.Zero, null);
                    return true;
            }
            catch (Exception)
            {
                // An exception thrown by Init is recorded with a fixed code, because there is no
                // SDK error to read at that point.
                var exception = new TerminalException(TerminalOperationCode.Sdk, "0");
                terminalExceptions.Add(exception);
            }

            return false;
        }

        public bool Connect(TerminalDeviceConnectionModel connection)
        {
            // An existing session is reused whatever connection is passed, so Disconnect must be
            // called first to switch devices.
            if (IntPtr.Zero != loginId)
            {
                return true;
            }

            device = new NET_DEVICEINFO_Ex();
            // Assigns the field before checking it, so after a failed login loginId stays
            // IntPtr.Zero and the next Connect tries again.
            loginId = Login(connection);

            if (loginId == IntPtr.Zero)
            {
                RecordException(TerminalOperationCode.Connection, $"Address: {connection.Address}, Port: {connection.Port}");
            }

            // Read only after a successful login, so a failed one caches no empty info.
            if (loginId != IntPtr.Zero)
                info = GetInfo();

            return loginId != IntPtr.Zero;
        }

        public void Disconnect()
        {
            if (loginId == IntPtr.Zero)
            {
                return;
            }

            // Stops listening before Logout, while the handle is still valid; afterwards the
            // handle is cleared so Connect will log in again.
            NETClient.StopListen(loginId);

            NETClient.Logout(loginId);
            loginId = IntPtr.Zero;
        }

        private IntPtr Login(TerminalDeviceConnectionModel connection)
        {
            // Without a device UID this makes a plain TCP login. With a UID it makes a
            // server-connection login and passes the UID as an unmanaged ANSI string.
            // Convert.ToUInt16 throws OverflowException for a port outside 0–65535 instead of
            // returning a failed login.
            if (string.IsNullOrWhiteSpace(connection.DeviceUid))
            {
                return NETClient.Login(connection.Address, Convert.ToUInt16(connection.Port), connection.Username,
                    connection.Password, EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref device);
            }

            var deviceUuid = Marshal.StringToHGlobalAnsi(connection.DeviceUid);
            try
            {
                return NETClient.LoginWithHighLevelSecurity(connection.Address, Convert.ToUInt16(connection.Port),
                    connection.Username, connection.Password,
                    EM_LOGIN_SPAC_CAP_TYPE.SERVER_CONN, deviceUuid, ref device);
            }
            finally
            {
                // Freed in finally once the login call returns, so the unmanaged copy of the UID
                // is released whether the call succeeds or throws.
                Marshal.FreeHGlobal(deviceUuid);
            }
        }
       
        private void DisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
            return;
        }

        /// <summary>
        /// Returns the cached info when present. Otherwise it queries the software version and up
        /// to 64 network interfaces, and takes the MAC from the first interface whose status is
        /// "Connected".
        /// </summary>
        public TerminalDeviceInfo GetInfo()
        {
            if (info != null)
            {
                return info;
            }

            var version = new NET_DEV_VERSION_INFO();
            object objVer = version;
            // If the version query fails, version keeps its default value and Model and
            // FirmwareVersion come from that default.
            if (NETClient.QueryDevState(
                loginId,
                EM_DEVICE_STATE.SOFTWARE,
                ref objVer,
                typeof(NET_DEV_VERSION_INFO),
                10000)
            )
            {
                version = (NET_DEV_VERSION_INFO)objVer;
            }

            var nNetInterfaceState = new NET_DEV_NETINTERFACE_INFO[64];
            for (int i = 0; i < 64; i++)
            {
                // Each element needs dwSize set before it is boxed into the object array, because
                // the boxed copies are what the SDK receives.
                nNetInterfaceState[i].dwSize = Marshal.SizeOf(nNetInterfaceState[i].GetType());
            }

            object[] objNetInterfaceState = new object[64];
            for (int i = 0; i < 64; i++)
            {
                objNetInterfaceState[i] = nNetInterfaceState[i];
            }

            // After a successful query, the returned boxed structs are copied back into the typed
            // array; on failure the array keeps only the dwSize values.
            if (NETClient.QueryDevState(loginId, NetInterfaceStateType, ref objNetInterfaceState, typeof(NET_DEV_NETINTERFACE_INFO), 5000))
            {
                for (int i = 0; i < objNetInterfaceState.Length; i++)
                {
                    nNetInterfaceState[i] = (NET_DEV_NETINTERFACE_INFO)objNetInterfaceState[i];
                }
            }

            // When no interface reports "Connected", FirstOrDefault yields a default struct whose
            // szMAC is null, so Mac falls back to an empty string.
            var connectedInterface = nNetInterfaceState.FirstOrDefault(q => q.szConnStatus == "Connected");
            
            return new TerminalDeviceInfo
            {
                Vendor = "Dahua Technology",
                SerialNumber = device.sSerialNumber,
                Model = version.szDevType,
                FirmwareVersion = version.szSoftWareVersion,
                Mac = connectedInterface.szMAC ?? string.Empty
            };
        }

        public DateTime GetTime()
        {
            var dahuaTime = new NET_TIME();
            // Uses a 500 ms timeout. On failure the error is recorded and new DateTime()
            // (0001-01-01 00:00:00) is returned, so callers must not take that value as the device
            // clock.
            var result = NETClient.QueryDeviceTime(loginId, ref dahuaTime, 500);

            if (result)
            {
                return new DateTime(
                    Convert.ToInt32(dahuaTime.dwYear),
                    Convert.ToInt32(dahuaTime.dwMonth),
                    Convert.ToInt32(dahuaTime.dwDay),
                    Convert.ToInt32(dahuaTime.dwHour),
                    Convert.ToInt32(dahuaTime.dwMinute),
                    Convert.ToInt32(dahuaTime.dwSecond));
            }

            RecordException(TerminalOperationCode.TimeSync);
            return new DateTime();
        }

        public void SetTime(DateTime dateTime)
        {
            // Copies only the calendar fields, down to whole seconds; the DateTime's Kind is not
            // used, so the device gets the wall-clock values as given.
            var dahuaDateTime = new NET_TIME
            {
                dwYear = Convert.ToUInt16(dateTime.Year),
                dwMonth = Convert.ToUInt16(dateTime.Month),
                dwDay = Convert.ToUInt16(dateTime.Day),
                dwHour = Convert.ToUInt16(dateTime.Hour),
                dwMinute = Convert.ToUInt16(dateTime.Minute),
                dwSecond = Convert.ToUInt16(dateTime.Second)
            };
            var result = NETClient.SetupDeviceTime(loginId, dahuaDateTime);

            if (!result)
            {
                RecordException(TerminalOperationCode.TimeSync);
            }
        }

        /// <summary>
        /// Reads one page of at most 1000 users from offset 0 and makes one fingerprint query per
        /// user. It always replaces the cache, even when the query fails and the list stays empty.
        /// </summary>
        public IEnumerable<TerminalDeviceUser> GetUsers()
        {
            users = new List<TerminalDeviceUser>();

            var userInfo = new NET_IN_ATTENDANCE_FINDUSER
            {
                dwSize = (uint)(Marshal.SizeOf(typeof(NET_IN_ATTENDANCE_FINDUSER)))
            };
            userInfo.nOffset = 0;
            userInfo.nPagedQueryCount = 1000;

            var outUserInfo = new NET_OUT_ATTENDANCE_FINDUSER
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_ATTENDANCE_FINDUSER)),
                nMaxUserCount = 1000
            };

            try
            {
                // Unmanaged buffers sized for 1000 user structs and 1024 bytes of photo data. The
                // finally block frees both; FreeHGlobal ignores IntPtr.Zero if an allocation threw
                // before assignment.
                outUserInfo.stuUserInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_ATTENDANCE_USERINFO)) * outUserInfo.nMaxUserCount);
                outUserInfo.nMaxPhotoDataLength = 1024;
                outUserInfo.pbyPhotoData = Marshal.AllocHGlobal(outUserInfo.nMaxPhotoDataLength);

                var result = NETClient.Attendance_FindUser(loginId, userInfo, ref outUserInfo, 10000);

                if (result)
                {
                    // The count is capped by nMaxUserCount, so the pointer arithmetic below never
                    // reads past the allocated user buffer.
                    for (int i = 0; i < outUserInfo.nRetUserCount && i < outUserInfo.nMaxUserCount; i++)
                    {
                        var currUser = (NET_ATTENDANCE_USERINFO)Marshal.PtrToStructure(outUserInfo.stuUserInfo + i * Marshal.SizeOf(typeof(NET_ATTENDANCE_USERINFO)), typeof(NET_ATTENDANCE_USERINFO));

                        var fingerPrint = GetFingerPrint(currUser.szUserID);

                        // IsAdmin and IsEnabled are fixed values, and the card number is taken as
                        // the device stores it, so hex numbers written by AddUser come back in
                        // hex.
                        var userItem = new TerminalDeviceUser
                        {
                            IsAdmin = false,
                            UserID = currUser.szUserID,
                            CardNumber = currUser.szCardNo,
                            Password = currUser.szPassword,
                            Name = currUser.szUserName,
                            IsEnabled = true,
                            FingerPrint = fingerPrint
                        };

                        ((List<TerminalDeviceUser>)users).Add(userItem);
                    }
                }



            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                Marshal.FreeHGlobal(outUserInfo.stuUserInfo);
                Marshal.FreeHGlobal(outUserInfo.pbyPhotoData);
            }
            return users;
        }

        /// <summary>
        /// Loads the cache from the device on first use only. After that, the cache changes through
        /// GetUsers, which replaces it, or UpdateUser, which appends.
        /// </summary>
        private IEnumerable<TerminalDeviceUser> InMemoryUsers => users ?? (users = GetUsers());

        public void UpdateUser(TerminalDeviceUser user)
        {
            // A user counts as existing only if it is cached and not deleted this session.
            // Example: after DeleteUser("7"), user 7 is still cached but listed as deleted, so
            // UpdateUser adds it again instead of modifying it.
            var exists = InMemoryUsers.Any(q => q.UserID == user.UserID) &&
                         !deletedUsers.Any(q => q == user.UserID);

            if (exists)
            {
                // The boolean returned by ModifyUser is not used here; a failure appears only in
                // Exceptions.
                ModifyUser(user);
            }
            else if (AddUser(user))
            {
                // Listed as on the device from now on, so a second update modifies it.
                deletedUsers.Remove(user.UserID);
                ((List<TerminalDeviceUser>)users).Add(user);
            }
        }

        /// <summary>
        /// Returns the last fingerprint read, Base64-encoded, or null if the call fails or none are
        /// returned. Templates are read at offsets of i × dataLength in a 2048-byte buffer, copying
        /// at most 1024 bytes each.
        /// </summary>
        private string GetFingerPrint(string userID)
        {
            string fingerPrint = null;

            NET_IN_FINGERPRINT_GETBYUSER inParam = new NET_IN_FINGERPRINT_GETBYUSER();
            NET_OUT_FINGERPRINT_GETBYUSER outParam = new NET_OUT_FINGERPRINT_GETBYUSER();

            inParam.dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_FINGERPRINT_GETBYUSER));
            outParam.dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_FINGERPRINT_GETBYUSER));

            inParam.szUserID = userID;
            outParam.nSinglePacketLength = 1024;
            outParam.nMaxFingerDataLength = 2048;
            outParam.pbyFingerData = Marshal.AllocHGlobal(2048);

            var result = NETClient.Attendance_GetFingerByUserID(loginId, ref inParam, ref outParam, 3000);

            if (result)
            {
                var dataLength = outParam.nRetFingerDataLength;
                var copyLength = Math.Min(outParam.nSinglePacketLength, dataLength);

                for (int i = 0; i < outParam.nRetFingerPrintCount; i++)
                {
                    var offset = (long)i * dataLength;
                    // Stops before reading past the 2048-byte buffer. Example: dataLength 810 with
                    // two templates reads offsets 0 and 810, ending at 1620. With dataLength 1500,
                    // copyLength is 1024, and the second template would end at 2524, so only the
                    // first is returned.
                    if (dataLength < 0 || copyLength < 0 || offset + copyLength > outParam.nMaxFingerDataLength)
                    {
                        break;
                    }

                    // The array is sized to dataLength, but only copyLength bytes are copied in;
                    // when the template is longer than 1024 bytes, the tail stays zero.
                    byte[] byBuffer = new byte[dataLength];
                    Marshal.Copy(IntPtr.Add(outParam.pbyFingerData, (int)offset), byBuffer, 0,
                        copyLength);
                    // Overwritten on each pass, so with several templates only the last one
                    // survives.
                    fingerPrint =
                            Convert.ToBase64String(byBuffer);
                }
            }

            Marshal.FreeHGlobal(outParam.pbyFingerData);

            return fingerPrint;
        }

        private bool AddUser(TerminalDeviceUser user)
        {
            var netAddUserInfo = new NET_IN_ATTENDANCE_ADDUSER();
            var netAddUserInfoOut = new NET_OUT_ATTENDANCE_ADDUSER();

            netAddUserInfo.dwSize = (uint)(Marshal.SizeOf(typeof(NET_IN_ATTENDANCE_ADDUSER)));
            netAddUserInfoOut.dwSize = (uint)(Marshal.SizeOf(typeof(NET_OUT_ATTENDANCE_ADDUSER)));

            // The card number goes through GetHexCardNumber, so values shorter than 6 characters
            // are sent as empty and long numeric ones as hex. New users always get the Customer
            // authority.
            netAddUserInfo.stuUserInfo.szCardNo = GetHexCardNumber(user.CardNumber);
            netAddUserInfo.stuUserInfo.szUserName = user.Name;
            netAddUserInfo.stuUserInfo.szUserID = user.UserID;
            netAddUserInfo.stuUserInfo.szPassword = user.Password;
            netAddUserInfo.stuUserInfo.emAuthority = EM_ATTENDANCE_AUTHORITY.Customer;

            var result = NETClient.Attendance_AddUser(loginId, netAddUserInfo, ref netAddUserInfoOut, 3000);

            if (!result)
            {
                // The error code is read into the description and then read again by
                // RecordException; both reads come straight after the failed call.
                RecordException(TerminalOperationCode.UpdateUser, $"UserId: {user.UserID}, Name: {user.Name}, Error: {NETClient.GetLastError()}");
            }

            return result;
        }

        private bool ModifyUser(TerminalDeviceUser user)
        {
            var netModifyUserInfo = new NET_IN_ATTENDANCE_ModifyUSER();
            var netModifyUserInfoOut = new NET_OUT_ATTENDANCE_ModifyUSER
            {
                dwSize = (uint)(Marshal.SizeOf(typeof(NET_OUT_ATTENDANCE_ModifyUSER)))
            };

            netModifyUserInfo.dwSize = (uint)(Marshal.SizeOf(typeof(NET_IN_ATTENDANCE_ModifyUSER)));
            

            // Uses the same card conversion as AddUser, so a number stored by either method has
            // the same form on the device.
            netModifyUserInfo.stuUserInfo.szCardNo = GetHexCardNumber(user.CardNumber);
            netModifyUserInfo.stuUserInfo.szUserName = user.Name;
            netModifyUserInfo.stuUserInfo.szPassword = user.Password;
            netModifyUserInfo.stuUserInfo.szUserID = user.UserID;

            var result = NETClient.Attendance_ModifyUser(loginId, netModifyUserInfo, ref netModifyUserInfoOut, 3000);

            if (!result)
            {
                RecordException(TerminalOperationCode.UpdateUser, $"UserId: {user.UserID}, Card: {user.CardNumber}, Name: {user.Name}");
            }

            return result;
        }

        public void DeleteUser(string userId)
        {
            var netDeleteUserInfo = new NET_IN_ATTENDANCE_DELUSER();
            var netOutParam = new NET_OUT_ATTENDANCE_DELUSER();

            netDeleteUserInfo.dwSize = (uint)(Marshal.SizeOf(typeof(NET_IN_ATTENDANCE_DELUSER)));
            netOutParam.dwSize = (uint)(Marshal.SizeOf(typeof(NET_OUT_ATTENDANCE_DELUSER)));
            netDeleteUserInfo.szUserID = userId;

            var result = NETClient.Attendance_DelUser(loginId, netDeleteUserInfo, ref netOutParam, 3000);

            // On success the ID is marked deleted and its fingerprints are removed by user ID. The
            // result of the fingerprint removal is not checked or recorded.
            if (result)
            {
                deletedUsers.Add(userId);

                var inFingerPrintRemove = new NET_CTRL_IN_FINGERPRINT_REMOVE_BY_USERID
                {
                    dwSize = (uint)Marshal.SizeOf(typeof(NET_CTRL_IN_FINGERPRINT_REMOVE_BY_USERID)),
                    szUserID = netDeleteUserInfo.szUserID
                };
                var outFingerPrintRemove = new NET_CTRL_OUT_FINGERPRINT_REMOVE_BY_USERID
                {
                    dwSize = (uint)Marshal.SizeOf(typeof(NET_CTRL_OUT_FINGERPRINT_REMOVE_BY_USERID))
                };

                NETClient.Attendance_RemoveFingerByUserID(loginId, ref inFingerPrintRemove, ref outFingerPrintRemove, 3000);
            }

            if (!result)
            {
                RecordException(TerminalOperationCode.DeleteUser, $"UserId: {userId}");
            }
        }

        /// <summary>
        /// Re-reads the user list from the device, which also refreshes the cache, and then deletes
        /// each user. Only the first page of up to 1000 users is covered.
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
        /// Reads records in batches of 20 and stops at the first batch holding fewer than 20, then
        /// closes the find. Returns empty if the find could not be opened.
        /// </summary>
        public IEnumerable<TerminalDeviceLog> GetLogs()
        {
            // A zero handle means FindRecords failed and has already recorded the error.
            var findId = FindRecords();
            if (findId == IntPtr.Zero)
            {
                return Enumerable.Empty<TerminalDeviceLog>();
            }

            var result = new List<TerminalDeviceLog>();
            while (true)
            {
                // The list is passed by ref to FindNextRecord, and the stop test counts what comes
                // back. A batch of exactly 20 leads to another call, and the loop ends when that
                // call yields fewer.
                var records = FindNextRecords(findId, 20);
                foreach (var record in records)
                {
                    var data = (NET_RECORDSET_ACCESS_CTL_CARDREC)record;
                    result.Add(GetLog(data));
                }

                if (records.Count() < 20)
                {
                    break;
                }
            }

            // The find handle is closed only on this path; FindRecords returns no handle when it
            // fails, so there is nothing to close there.
            NETClient.FindRecordClose(findId);
            return result;
        }

        private IntPtr FindRecords()
        {
            var findId = IntPtr.Zero;

            // Only dwSize is set, so the find receives no filter values.
            var findParam = new NET_FIND_RECORD_ACCESSCTLCARDREC_CONDITION_EX
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_FIND_RECORD_ACCESSCTLCARDREC_CONDITION_EX))
            };
            object inParam = findParam;

            var result = NETClient.FindRecord(loginId, EM_NET_RECORD_TYPE.ACCESSCTLCARDREC_EX, inParam,
                typeof(NET_FIND_RECORD_ACCESSCTLCARDREC_CONDITION_EX), ref findId, 10000);

            if (!result)
            {
                RecordException(TerminalOperationCode.LogsLoad);
            }

            // On failure IntPtr.Zero is returned even if the SDK wrote to findId, so callers test
            // a single value.
            return result ? findId : IntPtr.Zero;
        }

        private IEnumerable<object> FindNextRecords(IntPtr findId, int maxRecords)
        {
            var retCount = 0;
            var outList = new List<object>();
            for (int i = 0; i < maxRecords; ++i)
            {
                // Each slot is pre-filled with dwSize so the SDK receives correctly sized entries;
                // retCount is not read afterwards.
                var card = new NET_RECORDSET_ACCESS_CTL_CARDREC()
                {
                    dwSize = (uint)Marshal.SizeOf(typeof(NET_RECORDSET_ACCESS_CTL_CARDREC))
                };
                outList.Add(card);
            }

            NETClient.FindNextRecord(findId, maxRecords, ref retCount, ref outList, 
                typeof(NET_RECORDSET_ACCESS_CTL_CARDREC), 10000);

            return outList;
        }

        private TerminalDeviceLog GetLog(NET_RECORDSET_ACCESS_CTL_CARDREC record)
        {
            return new TerminalDeviceLog
            {
                CardNumber = record.szCardNo,
                UserId = record.szUserID,
                InputCode = (record.emAttendanceState == 0 ? 0 : record.emAttendanceState + 1).ToString(),
                VerifyMode = record.emMethod.ToString(),
                LogDateTime = new DateTime(
                    Convert.ToInt32(record.stuTime.dwYear),
                    Convert.ToInt32(record.stuTime.dwMonth),
                    Convert.ToInt32(record.stuTime.dwDay),
                    Convert.ToInt32(record.stuTime.dwHour),
                    Convert.ToInt32(record.stuTime.dwMinute),
                    Convert.ToInt32(record.stuTime.dwSecond))
            };
        }

        public void ClearLogs()
        {
            var recordSetParam = new NET_CTRL_RECORDSET_PARAM()
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_CTRL_RECORDSET_PARAM)),
                emType = EM_NET_RECORD_TYPE.ACCESSCTLCARDREC_EX
            };

            var recordSetParmPtr = IntPtr.Zero;
            try
            {
                // The parameter struct is copied into unmanaged memory because ControlDevice takes
                // a pointer. The finally block frees it; FreeHGlobal ignores IntPtr.Zero if the
                // allocation threw.
                recordSetParmPtr = Marshal.AllocHGlobal(
                    Marshal.SizeOf(typeof(NET_CTRL_RECORDSET_PARAM)));
                Marshal.StructureToPtr(recordSetParam, recordSetParmPtr, true);

                var result = NETClient.ControlDevice(loginId,
                    EM_CtrlType.RECORDSET_CLEAR, recordSetParmPtr, 10000);

                if (!result)
                {
                    RecordException(TerminalOperationCode.LogsClear);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(recordSetParmPtr);
            }
        }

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

        public void SetConfigKeys(IEnumerable<TerminalDeviceKeyConfig> keyConfigs, string defaultKeyText)
        {
            // The array has 10 slots, but the loop fills only keys 1 to 9 into slots 0 to 8, so
            // slot 9 keeps its default value.
            var keyConfig = new NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG)),
                nKeyNum = 10,
                stuKeyBindingInfo = new NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG_INFO[10]
            };

            for (var i = 1; i < 10; i++)
            {
                // Only key 1 falls back to defaultKeyText; keys 2 to 9 with no matching KeyCode
                // get empty text.
                var currDefault = i == 1 ? defaultKeyText : String.Empty;
                var currKeyText = keyConfigs.FirstOrDefault(q => q.KeyCode == i.ToString())?.KeyText ?? currDefault;

                // Example: KeyCode "2" with KeyText "Lunch break" becomes "Lunch" here, and
                // GetKeyInfo then trims and upper-cases it to "LUNCH" for key 2.
                var shortKeyText = GetShortKeyText(currKeyText);

                keyConfig.stuKeyBindingInfo[i - 1] = GetKeyInfo(i, shortKeyText);
            }

            // Passes -1 as the channel argument together with the key binding struct.
            var result = NETClient.SetAttendanceConfig(loginId, -1, keyConfig,
                typeof(NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG), 3000);

            if (!result)
            {
                RecordException(TerminalOperationCode.InputCodeConfig);
            }
        }

        private NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG_INFO GetKeyInfo(int keyNumber, string keyText)
        {
            // Null text becomes empty. The text is trimmed and upper-cased, then its UTF-8 bytes
            // are written at the start of a zero-filled 128-byte field.
            var currKeyText = keyText?.Trim().ToUpperInvariant() ?? string.Empty;

            var keyInfo = new NET_CFG_ACCESSCTL_KEYBINDINGINFOCFG_INFO
            {
                nKey = (uint)keyNumber,
                szBindingInfo = new byte[128]
            };

            var bytes = Encoding.UTF8.GetBytes(currKeyText);
            bytes.CopyTo(keyInfo.szBindingInfo, 0);

            return keyInfo;
        }

        private string GetShortKeyText(string keyText)
        {
            // Null input gives index -1 and is returned as null, which GetKeyInfo turns into empty
            // text.
            var index = keyText?.IndexOf(' ') ?? -1;

            if (index >= 0)
            {
                return keyText.Substring(0, index);
            }

            return keyText;
        }

        /// <summary>
        /// Records the SDK's last error; it never throws.
        /// </summary>
        private void RecordException(string operationCode, string description = null)
        {
            // Must run before any other SDK call, since the recorded code is the SDK's last error
            // at this moment.
            var errorCode = NETClient.GetLastError();

            var exception = new TerminalException(operationCode, errorCode, description);
            terminalExceptions?.Add(exception);
        }

        /// <summary>
        /// Converts a card number to the specific format used in the Dahua devices:
        ///  numeric card numbers longer than 8 characters are converted to HEX (Uppercase),
        ///  padded with zeroes to at least 8 digits.
        /// Returns an empty string if the card number is shorter than 6 characters,
        /// otherwise returns the original card number.
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        private string GetHexCardNumber(string cardNumber)
        {
            cardNumber = cardNumber?.Trim();

            if (string.IsNullOrEmpty(cardNumber) || cardNumber.Length < 6)
            {
                return string.Empty;
            }

            if (cardNumber.Length > 8)
            {
                if (long.TryParse(cardNumber, out var number))
                {
                    // X8 sets only a minimum width. Example: "12345678901" becomes "2DFDC1C35",
                    // nine digits, and a 9-digit number such as "123456789" becomes "075BCD15".
                    // Text that does not parse as a long is returned unchanged.
                    cardNumber = number.ToString("X8");
                }
            }

            return cardNumber;
        }

        #endregion
    }
}
