/*
 * Work code contract on LookupItem values. Add and update take a designation and a name, and
 * lookups run by id, name or designation. CanDeleteWorkCode is a check that sits beside
 * DeleteWorkCode.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.WorkCodes
{
    public interface IWorkCodeServices
    {
        LookupItem AddWorkCode(string designation, string name);
        LookupItem UpdateWorkCode(Guid workCodeId, string designation, string name);
        void DeleteWorkCode(Guid workCodeId);
        bool CanDeleteWorkCode(Guid workCodeId);
        LookupItem GetWorkCode(Guid workCodeId);
        IEnumerable<LookupItem> GetAllWorkCodes();
        LookupItem GetWorkCodeByName(string name);
        LookupItem GetWorkCodeByDesignation(string designation);
    }
}
