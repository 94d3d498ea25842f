/*
 * Covers the master data services for holidays, departments, shifts, shift schedules and work
 * codes. Designations are trimmed before they are compared, and duplicates are refused with an
 * Exception. Anything a schedule uses, and the seeded rows, cannot be deleted. The Schedule helper
 * builds a two-day cycle that the shift, schedule and work code tests share.
 */
using System;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Holidays;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.ShiftSchedules;
using PELBETOR.Core.Modules.WorkCodes;
using PELBETOR.Data;
using Xunit;

namespace PELBETOR.Tests
{
    public class MasterDataTests : DatabaseTest
    {
        [Fact]
        public void HolidaysKeepOnePerDate()
        {
            var services = new HolidayServices();
            var holiday = services.AddHoliday(new HolidayBindingModel { Name = "Nova godina", Date = new DateTime(2024, 1, 1, 10, 0, 0) });
            // The 10:00 time part is ignored, so a second holiday on 1 January 2024 is a
            // duplicate.
            Assert.Throws<Exception>(() => services.AddHoliday(new HolidayBindingModel { Name = "Druga", Date = new DateTime(2024, 1, 1) }));

            services.UpdateHoliday(holiday.Id, new HolidayBindingModel { Name = "Nova godina 1", Date = new DateTime(2024, 1, 1) });
            // The lookup for 1 January 2030 is expected to find the 2024 holiday, so a holiday
            // matches by month and day whatever the year.
            Assert.Equal("Nova godina 1", services.GetHoliday(new DateTime(2030, 1, 1)).Name);

            services.DeleteHoliday(holiday.Id);
            Assert.Empty(services.GetAllHolidays());
        }

        [Fact]
        public void DepartmentsRefuseDuplicatesAndMoveStaffOnDelete()
        {
            var services = new DepartmentServices();
            var seeded = services.GetAllDepartments().Single();
            // " 1 " is refused as a clash with the seeded department, so the designation is
            // expected to be trimmed before the comparison.
            Assert.Throws<Exception>(() => services.AddDepartment(" 1 ", "Isti"));
            var added = services.AddDepartment("2", "Odjel 2");
            var employee = AddEmployee("1001", "Ana");

            // The second argument receives the staff of the deleted department, so the employee
            // moves to the added one. The empty department is deleted the same way.
            services.DeleteDepartment(seeded.Id, added.Id);
            services.DeleteDepartment(services.AddDepartment("3", "Prazan").Id, added.Id);

            // The listing with true is expected to yield exactly an empty designation and 2, in
            // that order.
            Assert.Equal(new[] { "", "2" }, services.GetAllDepartments(true).Select(q => q.Designation));
            Assert.Equal(added.Id, UnitOfWork.GenericRepository<Employee>().FindById(employee.Employee_PK).Department_FK);
        }

        [Fact]
        public void ShiftsAreStoredInMinutesAndUsedShiftsAreKept()
        {
            var services = new ShiftServices();
            var shift = services.AddShift(DayShift());
            // Stored in minutes, the check-in start still comes back as 07:45.
            Assert.Equal(new TimeSpan(7, 45, 0), services.GetAllShifts().Single().CheckInStartTime);

            new ShiftScheduleServices().AddShiftSchedule(Schedule("Sedmica", shift.Id));
            Assert.False(services.CanDeleteShift(shift.Id));
        }

        [Fact]
        public void ShiftSchedulesRepeatTheirDaysFromTheAssignmentDate()
        {
            var shift = new ShiftServices().AddShift(DayShift());
            var services = new ShiftScheduleServices();
            var schedule = services.AddShiftSchedule(Schedule("Dva dana", shift.Id));
            Assert.Equal(2, services.GetAllShiftSchedules().Single().CycleDays);
            var employee = AddEmployee("1001", "Ana");

            // The two-day cycle starts on 4 March. 6 March is two days later, which is day 1 with
            // the shift. 7 March is three days later, which is day 2, the day off. 3 March
            // precedes the assignment and gives no shift.
            services.AssignShiftSchedule(schedule.Id, Guid.Empty, new DateTime(2024, 3, 4), true);

            var employees = new PELBETOR.Core.Modules.Employees.EmployeeServices("", "");
            Assert.Equal("1", employees.GetShiftModel(employee.Employee_PK, new DateTime(2024, 3, 6)).Designation);
            Assert.Null(employees.GetShiftModel(employee.Employee_PK, new DateTime(2024, 3, 7)));
            Assert.Null(employees.GetShiftModel(employee.Employee_PK, new DateTime(2024, 3, 3)));
            Assert.False(services.CanDeleteShiftSchedule(schedule.Id));
        }

        [Fact]
        public void WorkCodesInUseOrSeededCannotBeDeleted()
        {
            var services = new WorkCodeServices();
            var seeded = services.GetAllWorkCodes().Single();
            var code = services.AddWorkCode(" T ", "Teren");
            // " T " is trimmed on save and found again by "t", so the lookup ignores case.
            Assert.Equal(code.Id, services.GetWorkCodeByDesignation("t").Id);
            Assert.False(services.CanDeleteWorkCode(seeded.Id));
            Assert.True(services.CanDeleteWorkCode(code.Id));

            var shift = new ShiftServices().AddShift(DayShift());
            var schedule = Schedule("Teren", shift.Id);
            schedule.ShiftScheduleDays.First().WorkCode = code;
            new ShiftScheduleServices().AddShiftSchedule(schedule);
            Assert.False(services.CanDeleteWorkCode(code.Id));

            // The seeded code is not deleted, so the count stays at two.
            services.DeleteWorkCode(seeded.Id);
            Assert.Equal(2, services.GetAllWorkCodes().Count());
        }

        /// <summary>
        /// Day 1 works the shift with the seeded work code, day 2 is off.
        /// </summary>
        internal static ShiftScheduleModel Schedule(string name, Guid shiftId)
        {
            // Day 1 takes the first work code marked IsSystemType.
            var workCode = new WorkCodeServices().GetAllWorkCodes().First(q => q.IsSystemType);
            return new ShiftScheduleModel
            {
                Name = name,
                ShiftScheduleDays = new[]
                {
                    new ShiftScheduleDayModel { Index = 1, Shift = new LookupItem { Id = shiftId }, WorkCode = workCode },
                    new ShiftScheduleDayModel { Index = 2, Shift = new LookupItem { Id = Guid.Empty } }
                }
            };
        }
    }
}
