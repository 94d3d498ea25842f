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

        /// <summary>
        /// Deletes the administrator users of the terminal; true when that went through without
        /// an error.
        /// </summary>
        bool DeleteAdmins(Guid terminalId);

        /// <summary>
        /// Runs each device call once (connect, info, clock, users, the card number among the
        /// users, disconnect) and reports every step as a success or an error with its text.
        /// </summary>
        void TestTerminal(Guid terminalId, string cardNumber, Action<bool, string> addMessage);
    }
}
