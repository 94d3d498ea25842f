/*
 * Holds a terminal's stored settings and sync status for display. The read-only text properties
 * turn the sync flag into one of two fixed labels and show each date as dd.MM.yyyy. HH:mm. When a
 * date still has its default value, the text is empty.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Terminals
{
    /// <summary>
    /// Terminal Model
    /// </summary>
    public class TerminalModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsAccessControl { get; set; }
        public bool IsChecked { get; set; }
        public bool IsSynced { get; set; }
        public string Synced { get { return IsSynced ? "DA" : "Nije sinhronizovan"; } }
        public string TerminalTypeCode { get; set; }
        public string SerialNumber { get; set; }
        public IEnumerable<TerminalFuncKeyModel> FuncKeys { get; set; }
        public DateTime SyncDate { get; set; }
        public string SyncDateFormatted { get { return (SyncDate == default(DateTime) ? "" : SyncDate.ToString("dd.MM.yyyy. HH:mm")); } }
        public DateTime LastDownloadDate { get; set; }
        public string LastDownloadDateFormatted { get { return (LastDownloadDate == default(DateTime) ? "" : LastDownloadDate.ToString("dd.MM.yyyy. HH:mm")); } }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

    }
}
