namespace PELBETOR.Data
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// A time clock reached over the network. SyncDate keeps its default value until the first
    /// successful sync; a deactivated terminal keeps its logs.
    /// </summary>
    public class Terminal
    {
        public Terminal()
        {
            this.Employee = new HashSet<Employee>();
            this.TerminalLog = new HashSet<TerminalLog>();
            this.TerminalWorkdayAbsenceType = new HashSet<TerminalWorkdayAbsenceType>();
        }
    
        public System.Guid Terminal_PK { get; set; }
        public string Name { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string SerialNumber { get; set; }
        public string TerminalTypeCode { get; set; }
        public bool IsAccessControl { get; set; }
        public bool IsSynced { get; set; }
        public System.DateTime SyncDate { get; set; }
        public System.DateTime LastLogDownloadDate { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
        public Nullable<System.DateTime> DeactivatedDate { get; set; }

        /// <summary>
        /// The employees assigned to this terminal, a many-to-many link.
        /// </summary>
        public virtual ICollection<Employee> Employee { get; set; }
        public virtual ICollection<TerminalLog> TerminalLog { get; set; }
        public virtual ICollection<TerminalWorkdayAbsenceType> TerminalWorkdayAbsenceType { get; set; }
    }
}
