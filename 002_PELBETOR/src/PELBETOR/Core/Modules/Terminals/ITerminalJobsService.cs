using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Terminals
{
    public interface ITerminalJobsService
    {
        /// <summary>
        /// Returns a list of strings from syncing one terminal.
        /// </summary>
        List<string> SyncTerminal(Guid terminalId);
    }
}
