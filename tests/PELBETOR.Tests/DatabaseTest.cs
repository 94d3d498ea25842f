using System;
using System.Collections.Generic;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.ShiftSchedules;
using PELBETOR.Data;
using Xunit;

namespace PELBETOR.Tests
{
    /// <summary>
    /// Each test starts on a new database, created and seeded by the program's own initializer,
    /// with the administrator signed in as MainWindow does it.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected DatabaseTest()
        {
            using (var context = new PELBETORDbEntities())
            {
                context.Database.Delete();
                context.Database.Initialize(true);
            }
            AppData.User = new UserModel { UserName = "Administrator", UserType = UserType.Admin };
        }

        protected static IUnitOfWork UnitOfWork => UnitOfWorkFactory.UnitOfWork;

        /// <summary>
        /// Check-in 07:45-08:15, work 08:00-16:00 at fixed times, check-out 15:45-16:15, a break of
        /// up to 30 minutes between 11:00 and 13:00, 8 hours, overtime longer than the shift from
        /// 30 minutes on.
        /// </summary>
        protected static ShiftModel DayShift(int overtimeMode = 0) => new ShiftModel
        {
            Designation = "1", Name = "Prva",
            CheckInStartTime = Time(7, 45), CheckInEndTime = Time(8, 15), WorkStartMode = 1, WorkStartTime = Time(8, 0),
            CheckOutStartTime = Time(15, 45), CheckOutEndTime = Time(16, 15), WorkEndMode = 1, WorkEndTime = Time(16, 0),
            BreakOutStartTime = Time(11, 0), BreakOutEndTime = Time(13, 0), BreakOutDurationTime = Time(0, 30),
            WorkTimeTotal = Time(8, 0), OvertimeMode = overtimeMode, OvertimeRule = 0, WorkMinOvertime = Time(0, 30)
        };

        protected static TimeSpan Time(int hours, int minutes) => new TimeSpan(hours, minutes, 0);

        /// <summary>
        /// Employees go in through the repository: without a licence the program adds none.
        /// </summary>
        protected static Employee AddEmployee(string terminalId, string firstName, string cardNumber = null)
        {
            var uow = UnitOfWork;
            var employee = new Employee
            {
                Employee_PK = Guid.NewGuid(),
                Department_FK = uow.GenericRepository<Department>().Get().First().Department_PK,
                EmployeeCompanyId = "E" + terminalId,
                EmployeeTerminalId = terminalId,
                FirstName = firstName,
                LastName = "Test",
                CardNumber = cardNumber,
                CreatedDate = DateTime.Now.AddYears(-1),
                ModifiedDate = DateTime.Now
            };
            uow.GenericRepository<Employee>().Insert(employee);
            uow.Save();
            return employee;
        }

        /// <summary>
        /// An employee of the seeded department whose schedule gives the new shift, or else the
        /// first shift or the day shift, from 2024 on, every day or followed by a day off.
        /// </summary>
        protected static Guid AddEmployeeWithShift(string terminalId, ShiftModel newShift = null, bool dayOff = false)
        {
            var employee = AddEmployee(terminalId, "Ime" + terminalId);

            var shift = newShift != null ? new ShiftServices().AddShift(newShift)
                : new ShiftServices().GetAllShifts().FirstOrDefault() ?? new ShiftServices().AddShift(DayShift());
            var workCode = UnitOfWork.GenericRepository<WorkCode>().Get().Single();
            var days = new List<ShiftScheduleDayModel>
            {
                new ShiftScheduleDayModel { Index = 1, Shift = new LookupItem { Id = shift.Id }, WorkCode = new LookupItem { Id = workCode.WorkCode_PK } }
            };
            if (dayOff)
            {
                days.Add(new ShiftScheduleDayModel { Index = 2, Shift = new LookupItem(), WorkCode = new LookupItem() });
            }
            var schedule = new ShiftScheduleServices().AddShiftSchedule(new ShiftScheduleModel { Name = "Raspored " + terminalId, ShiftScheduleDays = days });
            var unitOfWork = UnitOfWork;
            unitOfWork.GenericRepository<EmployeeShiftSchedule>().Insert(new EmployeeShiftSchedule
            {
                EmployeeShiftSchedule_PK = Guid.NewGuid(), Employee_FK = employee.Employee_PK, ShiftSchedule_FK = schedule.Id,
                DATETIME = new DateTime(2024, 1, 1), CreatedDate = DateTime.Now
            });
            Assert.True(unitOfWork.Save());
            return employee.Employee_PK;
        }

        protected static void AddLogs(string terminalId, DateTime date, params (TimeSpan time, int keyCode)[] logs)
        {
            var unitOfWork = UnitOfWork;
            var terminal = unitOfWork.GenericRepository<Terminal>().Get().Single();
            foreach (var log in logs)
            {
                unitOfWork.GenericRepository<TerminalLog>().Insert(new TerminalLog
                {
                    TerminalLog_PK = Guid.NewGuid(), Terminal_FK = terminal.Terminal_PK, EmployeeId = terminalId,
                    KeyCode = log.keyCode, LogDateTime = date.Add(log.time), CreatedDate = DateTime.Now
                });
            }
            Assert.True(unitOfWork.Save());
        }
    }
}
