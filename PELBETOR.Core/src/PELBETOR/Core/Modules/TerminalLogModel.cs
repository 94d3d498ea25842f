/*
 * One attendance record read from a terminal: the terminal, the verification method, the
 * employee's identifiers and names, the timestamp, and whether the record has been processed.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public class TerminalLogModel
    {
        public Guid TerminalId { get; set; }
        public string TerminalName { get; set; }
        public string VerificationType { get; set; }
        public string KeyName { get; set; }
        public string EmployeeId { get; set; }
        public string EmployeeCompanyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeFullName { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime LogDateTime { get; set; }
    }
}
