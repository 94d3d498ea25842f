/*
 * Employee contract covering adding, updating and deleting employees. It also reads them one at a
 * time by id or card number, or as lists by department, activity or period. Info and shift
 * schedule are updated through separate methods, and both take the whole EmployeeModel.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Employees
{
    public interface IEmployeeServices
    {
        EmployeeModel AddEmployee(EmployeeModel model);
        void UpdateInfo(EmployeeModel model);
        void UpdateShiftSchedule(EmployeeModel model);
        void DeleteEmployee(Guid employeeId);
        /// <summary>
        /// Has the same signature as DeleteEmployee, so callers tell the two apart by name only.
        /// </summary>
        void HardDeleteEmployee(Guid employeeId);

        int GetEmployeesCount();
        ShiftModel GetShiftModel(Guid employeeId, DateTime date);
        EmployeeModel GetEmployee(Guid employeeId);
        EmployeeModel GetEmployeeByCardNumber(string cardNumber);

        IEnumerable<EmployeeModel> GetEmployeesByDepartmentId(Guid departmentId);
        IEnumerable<EmployeeModel> GetActiveEmployees();
        IEnumerable<EmployeeModel> GetAllEmployees();

        /// <summary>
        /// The company id is an int, unlike the Guid employee keys.
        /// </summary>
        int GetEmployeeCompanyId(Guid employeeId);
        string GetEmployeeTerminalId();

        /// <summary>
        /// Dohvat kartica u periodu odjela
        /// </summary>
        /// <param name="departmentId">Organizacijska jedinica</param>
        /// <param name="fromDate">Datum od</param>
        /// <param name="toDate">Datum do</param>
        IEnumerable<EmployeeModel> GetEmployeesInPeriod(Guid departmentId, DateTime fromDate, DateTime toDate);

        IEnumerable<LookupItem> GetShiftSchedules();
    }
}
