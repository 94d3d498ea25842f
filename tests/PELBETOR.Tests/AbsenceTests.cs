/*
 * Tests absence types, absences and standby times through their service classes against the
 * database. Each test builds its own employees, then checks what the services return or throw. The
 * workday test must calculate workdays from logs before it adds the absence, because a day with
 * attendance then drops out of the absence.
 */
using System;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.StandbyTimes;
using PELBETOR.Core.Modules.Workdays;
using Xunit;

namespace PELBETOR.Tests
{
    public class AbsenceTests : DatabaseTest
    {
        [Fact]
        public void AbsenceTypesAddEditAndSoftDeleteWhenUsed()
        {
            var services = new AbsenceServices();
            var type = services.AddAbsenceType("11", "Slobodan dan", "free_day");
            services.UpdateAbsenceType(type.Id, "11", "Slobodni dan", "free_day");
            var system = services.GetActiveAbsenceTypes().First(q => q.IsSystemType);
            // A system type must ignore this update: the assert compares against the name read
            // before the update was tried.
            services.UpdateAbsenceType(system.Id, "99", "Promijenjeno", "x");
            Assert.Equal(system.Name, services.GetAbsenceType(system.Id).Name);

            var all = services.GetActiveAbsenceTypes(addAll: true).ToList();
            // With addAll the list starts with an extra entry whose Id is Guid.Empty, ahead of the
            // real types.
            Assert.Equal(Guid.Empty, all.First().Id);
            Assert.Contains(all, q => q.Name == "Slobodni dan");

            var employee = AddEmployee("1001", "Ana");
            // An absence now uses the type, so the delete below only hides it. GetAllAbsenceTypes
            // leaves it out, yet GetAbsenceType still finds it by id.
            services.AddAbsence(new AbsenceBindingModel { EmployeeId = employee.Employee_PK, AbsenceTypeId = type.Id, StartDate = new DateTime(2024, 3, 4), EndDate = new DateTime(2024, 3, 4) });
            services.DeleteAbsenceType(type.Id);
            Assert.DoesNotContain(services.GetAllAbsenceTypes(), q => q.Id == type.Id);
            Assert.NotNull(services.GetAbsenceType(type.Id));
        }

        [Fact]
        public void AbsencesOfAnEmployeeMustNotOverlap()
        {
            var services = new AbsenceServices();
            var vacation = services.GetActiveAbsenceTypes().Single(q => q.Code == AbsenceTypeCode.Vacation);
            var employee = AddEmployee("1001", "Ana");
            var absence = services.AddAbsence(new AbsenceBindingModel { EmployeeId = employee.Employee_PK, AbsenceTypeId = vacation.Id, StartDate = new DateTime(2024, 3, 4), EndDate = new DateTime(2024, 3, 8) });

            // This starts on 8 March, the last day of the existing absence, so sharing a single
            // end day already counts as an overlap.
            var ex = Assert.Throws<Exception>(() => services.AddAbsence(new AbsenceBindingModel { EmployeeId = employee.Employee_PK, AbsenceTypeId = vacation.Id, StartDate = new DateTime(2024, 3, 8), EndDate = new DateTime(2024, 3, 9) }));
            Assert.StartsWith(PELBETOR.Core.Modules._Shared.ErrorMessages.AbsenceAlreadyExists, ex.Message);
            // Moving the absence to a range inside its old one passes, so an absence is not
            // checked against itself when updated.
            services.UpdateAbsence(absence.Id, new AbsenceBindingModel { EmployeeId = employee.Employee_PK, AbsenceTypeId = vacation.Id, StartDate = new DateTime(2024, 3, 5), EndDate = new DateTime(2024, 3, 8) });

            var found = services.GetAbsencesByQuery("E1001", null, null, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)).Single();
            Assert.Equal(new DateTime(2024, 3, 5), found.StartDate);
            // A query by an unknown Guid must match nothing, even within a month that holds an
            // absence.
            Assert.Empty(services.GetAbsencesByQuery(null, null, null, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), Guid.NewGuid()));

            services.DeleteAbsence(absence.Id);
            Assert.Empty(services.GetAllEmployeeAbsences(employee.Employee_PK));
        }

        [Fact]
        public void AnAbsenceCountsItsShiftDaysWithoutAWorkday()
        {
            var employee = AddEmployeeWithShift("1001");
            var services = new AbsenceServices();
            var vacation = services.GetActiveAbsenceTypes().Single(q => q.Code == AbsenceTypeCode.Vacation);
            // Attendance on the last day of the absence, which is then not an absence day.
            AddLogs("1001", new DateTime(2024, 3, 8), (Time(8, 0), 0), (Time(16, 0), 0));
            // This must run before AddAbsence so the workday for 8 March exists when the absence
            // days are counted.
            new WorkdayServices().CalculateWorkdaysFromNewLogs();

            var absence = services.AddAbsence(new AbsenceBindingModel { EmployeeId = employee, AbsenceTypeId = vacation.Id, StartDate = new DateTime(2024, 3, 4), EndDate = new DateTime(2024, 3, 8) });

            // 4 to 8 March is five days; the attendance on the 8th leaves four. The test expects
            // 480 minutes for each counted day, 4 × 480 = 1920.
            Assert.Equal(4, absence.TotalAbsenceDays);
            Assert.Equal(4 * 480, services.GetAbsencesByQuery(Guid.Empty, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)).Single().TotalAbsenceMinutes);
        }

        [Fact]
        public void StandbyTimesAreKeptApartFromAbsences()
        {
            var services = new StandbyTimeServices();
            var employee = new EmployeeModel { Id = AddEmployee("1001", "Ana").Employee_PK };
            var start = new DateTime(2024, 3, 4, 16, 0, 0);
            var standby = services.AddStandbyTime(new StandbyTimeModel { Employee = employee, StartDateTime = start, EndDateTime = start.AddHours(4), Description = "Dežurstvo" });
            // 16:00 to 20:00 gives a total of exactly four hours.
            Assert.Equal(TimeSpan.FromHours(4), standby.TotalStandbyTime);
            // This starts at 20:00, exactly where the first standby ends, and must still throw, so
            // touching ends count as an overlap.
            Assert.Throws<Exception>(() => services.AddStandbyTime(new StandbyTimeModel { Employee = employee, StartDateTime = start.AddHours(4), EndDateTime = start.AddHours(5) }));

            Assert.Single(services.GetStandbyTimesByQuery(null, "Ana", null, start.Date, start.Date));
            // Adding a standby time creates no absence for the employee.
            Assert.Empty(new AbsenceServices().GetAllEmployeeAbsences(employee.Id));

            services.DeleteStandbyTime(standby.Id);
            // After the delete, a query spanning the standby's day returns nothing.
            Assert.Empty(services.GetStandbyTimesByQuery(employee.Id, start.Date, start.Date.AddDays(1)));
        }
    }
}
