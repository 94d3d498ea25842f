/*
 * Runs TerminalJobsService and the device classes against devices registered by address with
 * NETClient.AddDevice and CZKEM.AddDevice, whose users, records, key labels and finds the tests
 * read back. A sync is expected to push the terminal's employees, set the device clock, write key
 * labels, download records once and translate their key codes. It then stores the serial number
 * and sync state, and failures come back as a list of error strings. The helpers point the seeded
 * terminal at a device address and assign all employees to it, so each test works on that single
 * terminal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetSDKCS;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.Data;
using TerminalDevice.Dahua;
using TerminalDevice.Interface;
using Xunit;
using zkemkeeper;
using TerminalTypeCode = TerminalDevice.Interface.Constants.TerminalTypeCode;

namespace PELBETOR.Tests
{
    public class TerminalJobsTests : DatabaseTest
    {
        /// <summary>
        /// Built with empty licence strings, which still leave the one seeded terminal usable.
        /// </summary>
        private readonly TerminalServices terminalServices = new TerminalServices("", "");

        /// <summary>
        /// Turns the seeded terminal into a Dahua terminal at the address, with all employees
        /// assigned.
        /// </summary>
        private TerminalModel DahuaTerminal(string address)
        {
            var terminal = terminalServices.GetAllTerminals().Single();
            terminal.TerminalTypeCode = TerminalTypeCode.Dahua;
            terminal.IpAddress = address;
            terminal.Port = 37777;
            terminal.Username = "admin";
            terminal.Password = "secret";
            terminalServices.UpdateTerminal(terminal);
            // Guid.Empty with true assigns every employee to the terminal, so the sync has users
            // to push.
            terminalServices.AssignTerminal(terminal.Id, Guid.Empty, true);
            return terminal;
        }

        private static NET_RECORDSET_ACCESS_CTL_CARDREC Record(string userId, DateTime time, int state)
        {
            // The record time is copied field by field into NET_TIME, and emMethod is fixed at 1
            // for every record.
            var netTime = new NET_TIME { dwYear = (uint)time.Year, dwMonth = (uint)time.Month, dwDay = (uint)time.Day, dwHour = (uint)time.Hour, dwMinute = (uint)time.Minute, dwSecond = (uint)time.Second };
            return new NET_RECORDSET_ACCESS_CTL_CARDREC { szUserID = userId, stuTime = netTime, emAttendanceState = state, emMethod = 1 };
        }

        [Fact]
        public void SyncPushesEmployeesAndDownloadsRecordsOnce()
        {
            AddEmployee("1001", "Ana", "1234567890");
            AddEmployee("1002", "Đorđe");
            // A ClockOffset of -2 hours puts the device clock behind; after the sync it must be
            // within 5 seconds of now.
            var device = NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.1", Username = "admin", Password = "secret", SerialNumber = "DH-7", ClockOffset = TimeSpan.FromHours(-2) });
            var day = DateTime.Today.AddDays(-1);
            // Attendance state 3 is expected to arrive as key code 4 and state 0 as 0; the 12:00
            // record sorts last.
            device.Records.AddRange(new[] { Record("1001", day.AddHours(8), 0), Record("1001", day.AddHours(12), 3), Record("1002", day.AddHours(9), 0) });
            // The device already holds user 1001 with card 499602D2, which is 1234567890 in hex,
            // so the stored card is expected to stay as it is.
            device.Users.Add(new NET_ATTENDANCE_USERINFO { szUserID = "1001", szUserName = "ANA", szCardNo = "499602D2" });
            // Logs stay on the device, so the second sync sees the same three records and must not
            // store them again.
            AppParameter.SetAppParameter(new AppParameterModel { Code = AppParameterCode.DeleteLogsAfterDownload, BitValue = false, StringValue = "" });
            var terminal = DahuaTerminal("127.0.0.1");
            var jobs = new TerminalJobsService();

            Assert.Empty(jobs.SyncTerminal(terminal.Id));
            Assert.Equal(new[] { "1001", "1002" }, device.Users.Select(q => q.szUserID).OrderBy(q => q));
            Assert.Empty(jobs.SyncTerminal(terminal.Id));

            // The second employee's name, which has non-ASCII letters, reaches the device
            // upper-cased and folded to plain letters.
            Assert.Contains(device.Users, q => q.szUserName == "DORDE");
            Assert.Equal("499602D2", device.Users.Single(q => q.szUserID == "1001").szCardNo);
            Assert.InRange(device.ClockOffset.TotalSeconds, -5, 5);
            Assert.Equal(new[] { "PRIJ/ODJ", "PAUZA", "SLUZBENI", "PRIVATNI" }, device.KeyLabels.Take(4));
            // Every find opened on the device to read records or users must be closed again.
            Assert.Empty(device.OpenFinds);
            var logs = UnitOfWork.GenericRepository<TerminalLog>().Get().OrderBy(q => q.LogDateTime).ToList();
            Assert.Equal(new[] { "1001", "1002", "1001" }, logs.Select(q => q.EmployeeId));
            Assert.Equal(4, logs.Last().KeyCode);
            var synced = terminalServices.GetTerminal(terminal.Id);
            Assert.True(synced.IsSynced);
            Assert.Equal("DH-7", synced.SerialNumber);
            Assert.NotEqual(default(DateTime), synced.LastDownloadDate);
        }

        [Fact]
        public void SyncClearsDownloadedRecordsWhenAskedTo()
        {
            var device = NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.1", Username = "admin", Password = "secret" });
            // No parameter is changed here, so the seeded DeleteLogsAfterDownload, which is on,
            // clears the device records after the download.
            device.Records.Add(Record("1001", DateTime.Today.AddHours(-3), 0));
            var terminal = DahuaTerminal("127.0.0.1");

            new TerminalJobsService().SyncTerminal(terminal.Id);

            Assert.Empty(device.Records);
            Assert.Single(UnitOfWork.GenericRepository<TerminalLog>().Get());
        }

        [Fact]
        public void SyncWithoutADeviceReportsTheConnectionError()
        {
            NETClient.RemoveDevice("127.0.0.3");
            var terminal = DahuaTerminal("127.0.0.3");

            var errors = new TerminalJobsService().SyncTerminal(terminal.Id);

            // A failed connection is reported as the error code, a colon and the terminal name,
            // and the terminal stays unsynced. An unknown terminal id gives TerminalNotFound
            // alone.
            Assert.Equal(TerminalSyncErrorCode.ConnectionError + ": Terminal 1", errors.Single());
            Assert.False(terminalServices.GetTerminal(terminal.Id).IsSynced);
            Assert.Equal(new[] { TerminalSyncErrorCode.TerminalNotFound }, new TerminalJobsService().SyncTerminal(Guid.NewGuid()));
        }

        [Fact]
        public void DahuaDeviceReadsItsInfoWhenItConnectsAfterAFailedConnect()
        {
            NETClient.RemoveDevice("127.0.0.1");
            var connection = new TerminalDeviceConnectionModel { Address = "127.0.0.1", Port = 37777, Username = "admin", Password = "secret" };
            var dahua = new TerminalDeviceDahua();
            dahua.Initialize();
            // The first connect fails with no device at the address. The later one must still read
            // the device info, here the serial DH-7.
            Assert.False(dahua.Connect(connection));

            NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.1", Username = "admin", Password = "secret", SerialNumber = "DH-7" });
            Assert.True(dahua.Connect(connection));
            Assert.Equal("DH-7", dahua.GetInfo().SerialNumber);
        }

        [Fact]
        public void DahuaDeviceModifiesAUserItAddedOrDeletedBefore()
        {
            var device = NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.1", Username = "admin", Password = "secret" });
            device.Users.Add(new NET_ATTENDANCE_USERINFO { szUserID = "1002", szUserName = "BOJAN" });
            var dahua = new TerminalDeviceDahua();
            dahua.Initialize();
            dahua.Connect(new TerminalDeviceConnectionModel { Address = "127.0.0.1", Port = 37777, Username = "admin", Password = "secret" });
            Assert.Single(dahua.GetUsers());
            // User 1002 is deleted before the updates and 1001 never existed. So the first
            // UpdateUser call for each id has to add the user and the second has to modify it.
            dahua.DeleteUser("1002");

            foreach (var name in new[] { "ANA", "IVA" })
            {
                dahua.UpdateUser(new TerminalDeviceUser { UserID = "1001", Name = name });
                dahua.UpdateUser(new TerminalDeviceUser { UserID = "1002", Name = name });
            }

            // No exception may be recorded, and both users end with the last name written.
            Assert.Empty(dahua.Exceptions);
            Assert.Equal(new[] { "IVA", "IVA" }, device.Users.Select(q => q.szUserName));
        }

        [Fact]
        public void TestJobReportsEachStep()
        {
            var device = NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.1", Username = "admin", Password = "secret", SerialNumber = "DH-7" });
            device.Users.Add(new NET_ATTENDANCE_USERINFO { szUserID = "1001", szUserName = "ANA", szCardNo = "00BC614E" });
            var terminal = DahuaTerminal("127.0.0.1");
            var messages = new List<Tuple<bool, string>>();

            // The card is given in decimal with leading zeros: 12345678 is BC614E in hex, which
            // matches the card 00BC614E of user 1001.
            new TerminalJobsService().TestTerminal(terminal.Id, "0012345678", (success, text) => messages.Add(Tuple.Create(success, text)));

            Assert.All(messages, q => Assert.True(q.Item1, q.Item2));
            // Seven steps are reported. The second message carries the serial and the fifth names
            // the card owner.
            Assert.Equal(7, messages.Count);
            Assert.Contains("S/N: DH-7", messages[1].Item2);
            Assert.Equal("Kartica 0012345678 pripada korisniku 1001 ANA", messages[4].Item2);

            messages.Clear();
            new TerminalJobsService().TestTerminal(terminal.Id, "7777777", (success, text) => messages.Add(Tuple.Create(success, text)));
            // 7777777 matches no user's card, so the card step reports failure.
            Assert.False(messages[4].Item1);
        }

        /// <summary>
        /// Turns the seeded ZKTeco terminal to the address, with all employees assigned.
        /// </summary>
        private TerminalModel ZKTecoTerminal(string typeCode)
        {
            var terminal = terminalServices.GetAllTerminals().Single();
            // Only the type and address change here; port and credentials stay as they are.
            terminal.TerminalTypeCode = typeCode;
            terminal.IpAddress = "127.0.0.1";
            terminalServices.UpdateTerminal(terminal);
            terminalServices.AssignTerminal(terminal.Id, Guid.Empty, true);
            return terminal;
        }

        [Fact]
        public void ZKTecoTftSyncPushesEmployeesRecordsAndKeyLabels()
        {
            AddEmployee("1001", "Ana", "1234567890");
            var device = CZKEM.AddDevice(new ZKTecoDevice { Address = "127.0.0.1", IsTft = true, SerialNumber = "ZK-1" });
            // On a TFT device InOutMode 4 is stored as key code 4 unchanged.
            device.Records.Add(new ZKTecoRecord { UserId = "1001", Time = DateTime.Today.AddHours(-3), VerifyMode = 1, InOutMode = 4 });
            var terminal = ZKTecoTerminal(TerminalTypeCode.ZKTecoTFT);

            Assert.Empty(new TerminalJobsService().SyncTerminal(terminal.Id));

            var user = device.Users.Single();
            Assert.Equal(new[] { "1001", "ANA", "1234567890" }, new[] { user.UserId, user.Name, user.CardNumber });
            // Only short keys with a nonzero function count, and their labels come in this order.
            Assert.Equal(new[] { "PRIJ/ODJ", "PAUZA", "SLUZBENI IZLAZ", "PRIVATNI IZLAZ" }, device.ShortKeys.Values.Where(q => q.Function != 0).Select(q => q.StateName));
            Assert.Equal(4, UnitOfWork.GenericRepository<TerminalLog>().Get().Single().KeyCode);
            Assert.Empty(device.Records);
            Assert.Equal("ZK-1", terminalServices.GetTerminal(terminal.Id).SerialNumber);
        }

        [Fact]
        public void ZKTecoBwSyncTranslatesKeyCodesAndTakesTheReportedType()
        {
            var device = CZKEM.AddDevice(new ZKTecoDevice { Address = "127.0.0.1", IsTft = false });
            // The terminal is saved as TFT, but the device reports that it is not, so the sync
            // stores ZKTecoBW as its type.
            var terminal = ZKTecoTerminal(TerminalTypeCode.ZKTecoTFT);
            Assert.Empty(new TerminalJobsService().SyncTerminal(terminal.Id));
            Assert.Equal(TerminalTypeCode.ZKTecoBW, terminalServices.GetTerminal(terminal.Id).TerminalTypeCode);

            device.Records.Add(new ZKTecoRecord { UserId = "1001", Time = DateTime.Today.AddHours(-3), InOutMode = 1 });
            device.Records.Add(new ZKTecoRecord { UserId = "1001", Time = DateTime.Today.AddHours(-2), InOutMode = 2 });
            Assert.Empty(new TerminalJobsService().SyncTerminal(terminal.Id));
            // On the BW device InOutMode 1 becomes key code 2 and 2 becomes 4.
            Assert.Equal(new[] { 2, 4 }, UnitOfWork.GenericRepository<TerminalLog>().Get().OrderBy(q => q.LogDateTime).Select(q => q.KeyCode));
        }

        [Fact]
        public void DeleteAdminsKeepsTheOtherUsers()
        {
            var device = CZKEM.AddDevice(new ZKTecoDevice { Address = "127.0.0.1", IsTft = true });
            // The user with Privilege 3 is expected to be removed and the one with 0 kept.
            device.Users.Add(new ZKTecoUser { UserId = "1", Name = "SEF", Privilege = 3, Enabled = true, CardNumber = "0" });
            device.Users.Add(new ZKTecoUser { UserId = "1001", Name = "ANA", Privilege = 0, Enabled = true, CardNumber = "0" });
            var terminal = ZKTecoTerminal(TerminalTypeCode.ZKTecoTFT);

            Assert.True(new TerminalJobsService().DeleteAdmins(terminal.Id));

            Assert.Equal("1001", device.Users.Single().UserId);
            CZKEM.RemoveDevice("127.0.0.1");
            // With the device removed, DeleteAdmins returns false instead of throwing.
            Assert.False(new TerminalJobsService().DeleteAdmins(terminal.Id));
        }
    }
}
