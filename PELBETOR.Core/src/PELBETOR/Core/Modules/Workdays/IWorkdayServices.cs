/*
 * Workday contract: add, update, delete and read workdays by employee and date, and recalculate
 * them. Queries run by text filters, employee or department over a date range, and return full,
 * absence or short model shapes. Two getter-only counters sit beside the recalculation methods. A
 * per-code flag records whether an absence type counts as work time.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Workdays
{
    public interface IWorkdayServices
    {
        /// <summary>
        /// Both are int getters with no setter in the interface.
        /// </summary>
        int CalcTotalEmps { get; }
        int CalcCurrentEmp { get; }


        WorkdayModel AddWorkday(WorkdayModel model);
        WorkdayModel UpdateWorkday(WorkdayModel model);
        void DeleteWorkday(Guid workdayId);
        WorkdayModel GetWorkday(Guid employeeId, DateTime date);

        IEnumerable<WorkdayModel> GetWorkdaysByQuery(
            string employeeId,
            string firstName,
            string lastName,
            DateTime startDate,
            DateTime endDate,
            Guid departmentId);
        IEnumerable<WorkdayModel> GetWorkdaysByQuery(
            Guid employeeId,
            DateTime startDate,
            DateTime endDate);
        IEnumerable<WorkdayAbsenceModel> GetWorkdayAbsencesByQuery(
            Guid departmentId,
            DateTime startDate,
            DateTime endDate,
            Guid workdayAbsenceTypeId);
        IEnumerable<WorkdayShortModel> GetWorkdaysShortByQuery(
            Guid departmentId,
            DateTime startDate,
            DateTime endDate);

        /// <summary>
        /// Takes a shift and explicit clock times instead of an employee id, and returns a
        /// WorkdayModel. calculateOvertime is the last argument.
        /// </summary>
        WorkdayModel GetWorkdayForExample(
            DateTime date,
            ShiftModel shift,
            TimeSpan checkIn,
            TimeSpan breakIn,
            TimeSpan breakOut,
            TimeSpan checkOut,
            TimeSpan privateOutStart,
            TimeSpan privateOutEnd,
            bool calculateOvertime);

        /// <summary>
        /// The department-wide recalculation returns a bool, while the single-employee one below
        /// returns the recalculated WorkdayModel.
        /// </summary>
        bool RecalculateWorkdays(Guid departmentId, DateTime startDate, DateTime endDate, bool excludeModified);
        WorkdayModel RecalculateWorkday(Guid employeeId, DateTime date, Guid shiftId);
        IEnumerable<LookupItem> GetWorkdayAbsenceTypes(bool firstDefault = false);
        void CalculateWorkdaysFromNewLogs();


        bool GetWorkdayAbsenceTypeForWorkTimePart(int code);
        void SetWorkdayAbsenceTypeForWorkTimePart(int code, bool isPartOfWorkTime);
    }
}
