/*
 * Department contract that works in LookupItem values. Add and update take a designation and a
 * name, and lookups run by id, designation or name.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Departments
{
    public interface IDepartmentServices
    {
        LookupItem AddDepartment(string designation, string name);
        LookupItem UpdateDepartment(Guid departmentId, string designation, string name);

        void DeleteDepartment(Guid departmentId);
        /// <summary>
        /// This overload takes a second department id alongside the one being deleted.
        /// </summary>
        void DeleteDepartment(Guid departmentId, Guid backupDepartmentId);

        LookupItem GetDepartment(Guid departmentId);
        LookupItem GetDepartmentByDesignation(string designation);
        LookupItem GetDepartmentByName(string name);
        IEnumerable<LookupItem> GetAllDepartments(bool firstDefault = false);
    }
}
