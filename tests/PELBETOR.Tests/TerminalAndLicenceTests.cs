/*
 * Checks licence limits and terminal handling through EmployeeServices and TerminalServices, both
 * built from a serial and a key. With empty strings, or with a well-formed key of another
 * installation, no employee is added or listed and only one terminal is kept. Deleting a terminal
 * deactivates it, and two function keys may share an absence type. Imported logs need a matching
 * hash and are stored once. The log list names a log's employee only where its terminal id matches
 * one.
 */
using System;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.Data;
using TerminalTypeCode = TerminalDevice.Interface.Constants.TerminalTypeCode;
using Xunit;

namespace PELBETOR.Tests
{
    public class TerminalAndLicenceTests : DatabaseTest
    {
        [Fact]
        public void WithoutALicenceNoEmployeeIsAddedOrListed()
        {
            AddEmployee("1001", "Ana");
            var services = new EmployeeServices("", "");

            // Without a licence AddEmployee returns null and both lists are empty, even though the
            // repository holds an employee; the company id lookup gives 0.
            Assert.Null(services.AddEmployee(new EmployeeModel { FirstName = "Bo", LastName = "Bo", CardNumber = "", Department = new LookupItem() }));
            Assert.Empty(services.GetActiveEmployees());
            Assert.Empty(services.GetAllEmployees());
            Assert.Equal(0, services.GetEmployeeCompanyId(Guid.Empty));
        }

        [Fact]
        public void AWellFormedKeyOfAnotherInstallationIsRefused()
        {
            AddEmployee("1001", "Ana");
            // The key has the five-group shape of a licence but is not for serial ABC123, so it is
            // treated like no licence at all.
            const string key = "AAAAAA-BBBBBB-CCCCCC-DDDDDD-EEEEEE";
            var employees = new EmployeeServices("ABC123", key);
            var terminals = new TerminalServices("ABC123", key);

            Assert.Null(employees.AddEmployee(new EmployeeModel { FirstName = "Bo", LastName = "Bo", CardNumber = "", Department = new LookupItem() }));
            Assert.Empty(employees.GetActiveEmployees());
            Assert.Equal(1, terminals.GetTerminalsCount());
        }

        [Fact]
        public void WithoutALicenceOneTerminalIsKept()
        {
            var services = new TerminalServices("", "");
            var seeded = services.GetAllTerminals().Single();
            // The seeded terminal is a ZKTecoTFT and already fills the one place allowed, so a
            // second terminal is refused.
            Assert.Equal(TerminalTypeCode.ZKTecoTFT, seeded.TerminalTypeCode);
            Assert.Equal(1, services.GetTerminalsCount());
            Assert.Null(services.AddTerminal(Model("Terminal 2")));

            services.DeleteTerminal(seeded.Id);
            // Once the seeded terminal is deleted, its place takes a new one. The model lists a
            // key for every workday absence type, yet three function keys are stored.
            var added = services.AddTerminal(Model("Terminal 2"));
            Assert.Equal("admin", added.Username);
            Assert.Equal(3, added.FuncKeys.Count());
            Assert.Null(services.AddTerminal(Model("Terminal 3")));

            var employee = AddEmployee("1001", "Ana");
            Assert.True(services.AssignTerminal(added.Id, Guid.Empty, true));
            Assert.Equal("Terminal 2", UnitOfWork.GenericRepository<Employee>().FindById(employee.Employee_PK).Terminal.Single().Name);
            // Deleting hides the terminal from the list but only sets its DeactivatedDate in the
            // table.
            services.DeleteTerminal(added.Id);
            Assert.Empty(services.GetAllTerminals());
            Assert.NotNull(UnitOfWork.GenericRepository<Terminal>().FindById(added.Id).DeactivatedDate);
        }

        [Fact]
        public void OneAbsenceTypeOnTwoFunctionKeysIsKept()
        {
            var services = new TerminalServices("", "");
            var terminal = services.GetAllTerminals().Single();
            var breakOut = UnitOfWork.GenericRepository<WorkdayAbsenceType>().Get().Single(q => q.Code == AbsenceTypeCode.Out);
            terminal.Name = "Ulaz";
            // Keys 2 and 5 both point to the same absence type, and both mappings are expected to
            // be stored.
            terminal.FuncKeys = new[] { 2, 5 }.Select(key => new TerminalFuncKeyModel { FuncKey = key, AbsenceType = new LookupItem { Id = breakOut.WorkdayAbsenceType_PK } }).ToList();
            services.UpdateTerminal(terminal);

            var saved = services.GetTerminal(terminal.Id);
            Assert.Equal("Ulaz", saved.Name);
            Assert.Equal(new[] { 2, 5 }, saved.FuncKeys.Select(q => q.FuncKey).OrderBy(q => q));
            Assert.All(saved.FuncKeys, q => Assert.Equal(breakOut.WorkdayAbsenceType_PK, q.AbsenceType.Id));
        }

        [Fact]
        public void ImportedLogsNeedTheirHashAndAreStoredOnce()
        {
            var services = new TerminalServices("", "");
            var terminal = services.GetAllTerminals().Single();
            AddEmployee("1001", "Ana");
            var model = new TerminalLogImportModel
            {
                logs = new[]
                {
                    new TerminalLogImportDataModel { employee_id = "1001", verification_type = 1, key_name = 0, log_datetime = "04.03.2024. 07:55:00" },
                    new TerminalLogImportDataModel { employee_id = "1001", verification_type = 2, key_name = 4, log_datetime = "04.03.2024. 12:00:00" }
                }
            };
            // A wrong hash is refused with HashNotValid before anything is stored.
            model.hash = "0";
            Assert.Equal((int)TerminalLogImportResult.HashNotValid, services.ImportTerminalLogs(terminal.Id, model));
            // The accepted hash is SolvatorModel.Hash of all logs' ToString output between two
            // fixed strings. With it both logs are stored, and a second import of the same logs
            // stores none.
            model.hash = SolvatorModel.Hash("<HASH_SALT_PREFIX>" + string.Concat(model.logs.Select(q => q.ToString())) + "<HASH_SALT_SUFFIX>");
            Assert.Equal(2, services.ImportTerminalLogs(terminal.Id, model));
            Assert.Equal(0, services.ImportTerminalLogs(terminal.Id, model));
            Assert.Equal((int)TerminalLogImportResult.DataNotFound, services.ImportTerminalLogs(terminal.Id, new TerminalLogImportModel()));

            // The list comes newest first. First is the 12:00 log with key 4 and verification type
            // 2, named PIN, then the 07:55 log with key 0 and type 1.
            var logs = services.GetLogs(Guid.Empty, null, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5)).ToList();
            Assert.Equal(new[] { "Privatni izlaz", "Prijava/odjava" }, logs.Select(q => q.KeyName));
            Assert.Equal(new[] { "PIN", "Otisak prsta" }, logs.Select(q => q.VerificationType));
            Assert.All(logs, q => Assert.Equal("Ana Test", q.EmployeeFullName));
            Assert.Empty(services.GetLogs(Guid.Empty, "2002", new DateTime(2024, 3, 4), new DateTime(2024, 3, 5)));
        }

        [Fact]
        public void TheLogListNamesTheEmployeeOfEachLog()
        {
            var services = new TerminalServices("", "");
            AddEmployee("12", "Ana");
            var date = new DateTime(2024, 3, 4);
            // The device wrote Ana's id with leading zeros; nobody has the id 112.
            AddLogs("0012", date, (Time(7, 55), 0));
            AddLogs("112", date, (Time(8, 0), 0));

            Assert.Equal(new[] { "Ana Test", "" }, services.GetLogs(Guid.Empty, null, date, date.AddDays(1)).OrderBy(q => q.LogDateTime).Select(q => q.EmployeeFullName));
            // Filtering by 12 still returns the log of 112, whose name stays empty: a name is
            // given only where the id matches an employee, not by the filter.
            Assert.Equal("", services.GetLogs(Guid.Empty, "12", date, date.AddDays(1)).Single(q => q.EmployeeId == "112").EmployeeFullName);
        }

        private static TerminalModel Model(string name)
        {
            // Each workday absence type becomes a function key numbered by its Code.
            var keys = UnitOfWork.GenericRepository<WorkdayAbsenceType>().Get();
            return new TerminalModel
            {
                Name = name,
                IpAddress = "127.0.0.1",
                Port = 37777,
                Username = "admin",
                Password = "secret",
                TerminalTypeCode = TerminalTypeCode.Dahua,
                FuncKeys = keys.Select(q => new TerminalFuncKeyModel { FuncKey = q.Code, AbsenceType = new LookupItem { Id = q.WorkdayAbsenceType_PK } }).ToList()
            };
        }
    }
}
