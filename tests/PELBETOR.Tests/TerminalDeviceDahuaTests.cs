using System;
using System.Linq;
using NetSDKCS;
using TerminalDevice.Dahua;
using TerminalDevice.Interface;
using Xunit;

namespace PELBETOR.Tests
{
    public class TerminalDeviceDahuaTests
    {
        [Fact]
        public void ConnectAddUserAndSetTimeReachTheDevice()
        {
            var stored = NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.1", Username = "admin", Password = "secret", SerialNumber = "DH-1" });
            var device = new TerminalDeviceDahua();
            Assert.True(device.Initialize());
            Assert.True(device.Connect(new TerminalDeviceConnectionModel { Address = "127.0.0.1", Port = 37777, Username = "admin", Password = "secret" }));
            Assert.Equal("DH-1", device.GetInfo().SerialNumber);

            device.UpdateUser(new TerminalDeviceUser { UserID = "7", Name = "ANA", CardNumber = "1234567890" });
            var user = Assert.Single(device.GetUsers());
            Assert.Equal("ANA", user.Name);
            Assert.Equal("499602D2", user.CardNumber);

            var time = new DateTime(2024, 3, 5, 14, 7, 9);
            device.SetTime(time);
            Assert.InRange(device.GetTime(), time, time.AddSeconds(5));
            device.Disconnect();
            Assert.Empty(device.Exceptions);
            Assert.Single(stored.Users);
        }

        [Fact]
        public void WrongPasswordIsRecordedAsConnectionError()
        {
            NETClient.AddDevice(new DahuaDevice { Address = "127.0.0.2", Username = "admin", Password = "secret" });
            var device = new TerminalDeviceDahua();
            device.Initialize();
            Assert.False(device.Connect(new TerminalDeviceConnectionModel { Address = "127.0.0.2", Port = 37777, Username = "admin", Password = "wrong" }));
            Assert.Equal("connectionError", device.Exceptions.First().OperationCode);
        }
    }
}
