using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Absences
{
    public interface IAbsenceServices
    {
        AbsenceModel AddAbsence(AbsenceBindingModel model);
        AbsenceModel UpdateAbsence(Guid absenceId, AbsenceBindingModel model);
        void DeleteAbsence(Guid absenceId);

        AbsenceModel GetAbsence(Guid absenceId);
        IEnumerable<AbsenceModel> GetAllEmployeeAbsences(Guid employeeId);
        /// <summary>
        /// Several overloads share this name; this one filters by text fields, a date range,
        /// absence type and department together. An empty absence type or department filters
        /// nothing.
        /// </summary>
        IEnumerable<AbsenceModel> GetAbsencesByQuery(
            string employeeId,
            string firstName,
            string lastName,
            DateTime startDate,
            DateTime endDate,
            Guid absenceTypeId = default(Guid),
            Guid departmentId = default(Guid));
        /// <summary>
        /// This overload narrows to one employee by id within a date range.
        /// </summary>
        IEnumerable<AbsenceModel> GetAbsencesByQuery(
            Guid employeeId,
            DateTime startDate,
            DateTime endDate);

        LookupItem GetAbsenceType(Guid absenceTypeId);
        /// <summary>
        /// The addAll flag asks for a default entry to come first in the list, as used for combo
        /// boxes.
        /// </summary>
        IEnumerable<LookupItem> GetActiveAbsenceTypes(bool addAll = false);
        IEnumerable<LookupItem> GetAllAbsenceTypes();
        LookupItem AddAbsenceType(string absenceTypeDesignation, string absenceTypeName, string absenceTypeCode);
        LookupItem UpdateAbsenceType(Guid absenceTypeId, string absenceTypeDesignation, string absenceTypeName, string absenceTypeCode);
        void UpdateAbsenceTypeStatus(Guid absenceTypeId, bool status);
        void DeleteAbsenceType(Guid absenceTypeId);
    }
}
