/*
 * Terminal contract for add, update, department assignment, delete, count and lookup. Logs are
 * read filtered by terminal, an employee id given as text, and a start and end time.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Terminals
{
    public interface ITerminalServices
    {
        TerminalModel AddTerminal(TerminalModel model);
        TerminalModel UpdateTerminal(TerminalModel model);
        void SignNonSyncedTerminal(Guid terminalId);
        bool AssignTerminal(Guid terminalId, Guid departmentId, bool assignMode);
        void DeleteTerminal(Guid terminalId);

        int GetTerminalsCount();
        TerminalModel GetTerminal(Guid terminalId);
        IEnumerable<TerminalModel> GetAllTerminals();
        IEnumerable<TerminalLogModel> GetLogs(Guid terminalId, string employeeId, DateTime startDt, DateTime endDt);
    }

    /// <summary>
    /// All three import outcomes are negative numbers.
    /// </summary>
    public enum TerminalLogImportResult
    {
        HashNotValid = -1,
        DataNotFound = -2,
        Error = -3
    }
}
