/*
 * Drives EmployeeServices, built with empty licence strings, against employees inserted straight
 * through the repository. An edit is trimmed and stores its terminal links, and a delete only sets
 * the deactivation date. A new schedule assignment replaces the old one from its date on. A hard
 * delete removes one employee's workdays, absences, schedules and terminal links while a second
 * employee's rows stay.
 */
using System;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.Data;
using Xunit;

namespace PELBETOR.Tests
{
    public class EmployeeTests : DatabaseTest
    {
        private readonly EmployeeServices services = new EmployeeServices("", "");

        [Fact]
        public void AnEditIsStoredTrimmedWithItsTerminals()
        {
            var id = AddEmployee("1001", "Ana").Employee_PK;
            var terminal = UnitOfWork.GenericRepository<Terminal>().Get().Single();
            var model = services.GetEmployee(id);
            // Leading and trailing spaces are expected to be trimmed on save, so " 42 " comes back
            // as 42.
            model.FirstName = " Ana Marija ";
            model.CardNumber = " 42 ";
            model.Terminals = new[] { new LookupItem { Id = terminal.Terminal_PK } };

            services.UpdateInfo(model);

            var saved = services.GetEmployee(id);
            Assert.Equal("Ana Marija", saved.FirstName);
            Assert.Equal("42", saved.CardNumber);
            Assert.Equal(terminal.Name, saved.Terminals.Single().Name);
        }

        [Fact]
        public void ADeletedEmployeeIsOnlyDeactivated()
        {
            var id = AddEmployee("1001", "Ana").Employee_PK;

            services.DeleteEmployee(id);

            Assert.NotNull(services.GetEmployee(id).DeactivatedDate);
        }

        [Fact]
        public void ANewShiftScheduleReplacesTheOldOne()
        {
            var id = AddEmployeeWithShift("1");
            var model = services.GetEmployee(id);
            var schedule = model.ShiftSchedules.Single();
            // The 10:00 time part of the activation date is dropped: the saved date is midnight of
            // 1 March.
            model.ShiftSchedules = new[] { new EmployeeShiftScheduleModel { ShiftScheduleId = schedule.ShiftScheduleId, ActivationDate = new DateTime(2024, 3, 1, 10, 0, 0) } };

            services.UpdateShiftSchedule(model);

            Assert.Equal(new DateTime(2024, 3, 1), services.GetEmployee(id).ShiftSchedules.Single().ActivationDate);
            // Before the new activation date no schedule applies, so 1 February gives no shift,
            // while 5 March gets the single-day schedule's shift.
            Assert.Null(services.GetShiftModel(id, new DateTime(2024, 2, 1)));
            Assert.Equal("Prva", services.GetShiftModel(id, new DateTime(2024, 3, 5)).Name);
        }

        [Fact]
        public void HardDeleteRemovesTheEmployeeWithAllItsRows()
        {
            var ana = AddEmployeeWithShift("1");
            var ben = AddEmployeeWithShift("2");
            var terminal = UnitOfWork.GenericRepository<Terminal>().Get().Single().Terminal_PK;
            // Guid.Empty with true assigns the terminal to all employees, giving each a terminal
            // link for the hard delete to remove.
            Assert.True(new TerminalServices("", "").AssignTerminal(terminal, Guid.Empty, true));
            var date = new DateTime(2024, 3, 6);
            var absences = new AbsenceServices();
            var vacation = absences.GetActiveAbsenceTypes().Single(q => q.Code == AbsenceTypeCode.Vacation);
            foreach (var (terminalId, employee) in new[] { ("1", ana), ("2", ben) })
            {
                // In at 08:00, key 2 at 12:00, back at 12:30, out at 16:00: one workday with one
                // workday absence per employee, plus a vacation on the next day.
                AddLogs(terminalId, date, (Time(8, 0), 0), (Time(12, 0), 2), (Time(12, 30), 0), (Time(16, 0), 0));
                absences.AddAbsence(new AbsenceBindingModel { EmployeeId = employee, AbsenceTypeId = vacation.Id, StartDate = date.AddDays(1), EndDate = date.AddDays(1) });
            }
            new WorkdayServices().CalculateWorkdaysFromNewLogs();

            services.HardDeleteEmployee(ana);

            var uow = UnitOfWork;
            Assert.Null(uow.GenericRepository<Employee>().FindById(ana));
            // Only the second employee's rows are left: one workday, one workday absence, one
            // absence, one schedule and one terminal link.
            Assert.Equal(ben, uow.GenericRepository<Workday>().Get().Single().Employee_FK);
            Assert.Single(uow.GenericRepository<WorkdayAbsence>().Get());
            Assert.Equal(ben, uow.GenericRepository<Absence>().Get().Single().Employee_FK);
            Assert.Equal(ben, uow.GenericRepository<EmployeeShiftSchedule>().Get().Single().Employee_FK);
            Assert.Equal(ben, uow.GenericRepository<Terminal>().FindById(terminal).Employee.Single().Employee_PK);
        }
    }
}
