/*
 * Contract a terminal driver implements: setup and connection, clock, users, attendance logs, key
 * configuration and stored photos. Initialize, Connect and ClearPhotos report success as a bool.
 */
using System;
using System.Collections.Generic;
using TerminalDevice.Interface.Exceptions;

namespace TerminalDevice.Interface
{
    public interface ITerminalDevice
    {
        bool Initialize();

        bool Connect(TerminalDeviceConnectionModel connection);

        void Disconnect();

        TerminalDeviceInfo GetInfo();

        DateTime GetTime();

        void SetTime(DateTime dateTime);

        IEnumerable<TerminalDeviceUser> GetUsers();

        void UpdateUser(TerminalDeviceUser user);

        void DeleteUser(string userId);

        void DeleteAllUsers();

        IEnumerable<TerminalDeviceLog> GetLogs();

        void ClearLogs();

        bool IsKeysConfigurable { get; }

        void SetConfigKeys(IEnumerable<TerminalDeviceKeyConfig> keyConfigs, string defaultKeyText);

        string[] GetPhotoNames();

        TerminalDevicePhoto GetPhoto(string photoName);

        bool ClearPhotos();

        /// <summary>
        /// Collected errors, each a TerminalException carrying a TerminalOperationCode value and a
        /// device or SDK error code.
        /// </summary>
        IList<TerminalException> Exceptions { get; }
    }
}
