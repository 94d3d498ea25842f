/*
 * Tests WorkdayServices, which turns a shift and clock times into a workday with work, break,
 * private, overtime and special-day totals. Some tests pass times straight to
 * GetWorkdayForExample. Others store terminal logs through the DatabaseTest helpers, build
 * workdays with CalculateWorkdaysFromNewLogs or RecalculateWorkdays, and read them back with
 * GetWorkday or the query methods. The asserted start and end times show that the shift from
 * DayShift runs from 08:00 to 16:00 for eight hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Holidays;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.ShiftSchedules;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.Data;
using Xunit;

namespace PELBETOR.Tests
{
    public class WorkdayServicesTests : DatabaseTest
    {
        private readonly WorkdayServices services = new WorkdayServices();

        [Fact]
        public void ExampleDayShiftCountsLateArrivalOutsAndOvertime()
        {
            var date = new DateTime(2024, 3, 6);
            // After the shift come check-in, break out and return, check-out, and private out and
            // return, as the asserted totals below confirm. Only the overtime mode and the
            // overtime flag vary between calls.
            WorkdayModel Example(int overtimeMode, bool calculateOvertime) => services.GetWorkdayForExample(
                date, DayShift(overtimeMode), Time(8, 10), Time(12, 0), Time(12, 40), Time(17, 30), Time(14, 0), Time(14, 20), calculateOvertime);

            var workday = Example(0, false);
            // Late arrival is 08:10 measured against the 08:00 shift start, and work starts at the
            // actual check-in rather than at the shift start.
            Assert.Equal(Time(0, 10), workday.LateArrivalTime);
            Assert.Equal(date.Add(Time(8, 10)), workday.WorkStartTime);
            // Work ends at the shift end even though check-out is 17:30; the overtime checks below
            // deal with the later time.
            Assert.Equal(date.Add(Time(16, 0)), workday.WorkEndTime);
            Assert.Equal(Time(0, 40), workday.BreakOutsTotalTime);
            Assert.True(workday.IsBreakOutsIrregular);
            Assert.Equal(Time(0, 20), workday.PrivateOutsTotalTime);
            // 08:10 to 16:00 less the private out; the break counts as work time.
            Assert.Equal(Time(7, 30), workday.WorkTotalTime);
            // Total subtraction is the 10 late minutes plus the 20 private minutes.
            Assert.Equal(Time(0, 30), workday.TotalSubtractionTime);
            // Presence of 9 hours, less the private out, is an hour longer than the shift: counted
            // only once approved, or always with automatic overtime.
            Assert.Equal(TimeSpan.Zero, workday.Overtime);
            // Presence from 08:10 to 17:30 is 9:20, and taking off the 0:20 private out leaves
            // 9:00, one hour over the 8:00 shift. Passing true counts that hour, and so does
            // overtime mode 1.
            Assert.Equal(Time(1, 0), Example(0, true).Overtime);
            Assert.Equal(Time(1, 0), Example(1, false).Overtime);
        }

        [Fact]
        public void ExampleNightShiftCountsNightTimeAcrossMidnight()
        {
            var shift = new ShiftModel
            {
                CheckInStartTime = Time(21, 45), CheckInEndTime = Time(22, 15), WorkStartMode = 1, WorkStartTime = Time(22, 0),
                CheckOutStartTime = Time(5, 45), CheckOutEndTime = Time(6, 15), WorkEndMode = 1, WorkEndTime = Time(6, 0),
                BreakOutStartTime = Time(1, 0), BreakOutEndTime = Time(3, 0), BreakOutDurationTime = Time(0, 30),
                WorkTimeTotal = Time(8, 0), WorkMinOvertime = Time(0, 30)
            };
            var friday = new DateTime(2024, 3, 8);

            // Check-in at 21:50 is before the fixed 22:00 start and check-out at 06:10 is after
            // the fixed 06:00 end, so work comes to exactly eight hours. The private out starts
            // and ends at 02:00 and takes nothing.
            var workday = services.GetWorkdayForExample(friday, shift, Time(21, 50), Time(2, 0), Time(2, 30), Time(6, 10), Time(2, 0), Time(2, 0), false);

            // The end falls on the next calendar date because the shift crosses midnight.
            Assert.Equal(friday.AddDays(1).Add(Time(6, 0)), workday.WorkEndTime);
            Assert.Equal(Time(8, 0), workday.WorkTotalTime);
            // The seeded night is 22:00 to 06:00; the hours after midnight fall on Saturday.
            Assert.Equal(Time(8, 0), workday.NightShiftTotalTime);
            Assert.Equal(Time(6, 0), workday.SaturdayShiftTotalTime);
            // The 30-minute break from 02:00 lies inside the 01:00 to 03:00 window and matches the
            // allowed duration, so it is not irregular.
            Assert.False(workday.IsBreakOutsIrregular);
        }

        [Fact]
        public void NewLogsOfTwoEmployeesBecomeWorkdaysOnSaturdayAndHoliday()
        {
            // The string given to each helper links the employee to the logs added under the same
            // string.
            var ana = AddEmployeeWithShift("1");
            var ben = AddEmployeeWithShift("2");
            // A holiday stored for another year matches the same day in every year.
            new HolidayServices().AddHoliday(new HolidayBindingModel { Name = "Praznik rada", Date = new DateTime(2023, 5, 1) });
            var saturday = new DateTime(2024, 6, 1);
            var holiday = new DateTime(2024, 5, 1);
            // Key 2 is the break and key 4 the private out on the seeded terminal; the next log
            // ends the out.
            AddLogs("1", saturday, (Time(7, 55), 0), (Time(12, 0), 2), (Time(12, 30), 0), (Time(16, 5), 0));
            AddLogs("2", holiday, (Time(8, 0), 1), (Time(10, 0), 4), (Time(10, 20), 1), (Time(16, 0), 1));

            services.CalculateWorkdaysFromNewLogs();

            Assert.All(UnitOfWork.GenericRepository<TerminalLog>().Get(), q => Assert.True(q.IsProcessed));
            // Ana's 07:55 check-in is kept, but work starts at the 08:00 shift start. From 08:00
            // to 16:00 counts as eight hours with the 30-minute break inside, and all of it is
            // Saturday time.
            var anaDay = services.GetWorkday(ana, saturday);
            Assert.Equal(saturday.Add(Time(7, 55)), anaDay.CheckInTime);
            Assert.Equal(saturday.Add(Time(8, 0)), anaDay.WorkStartTime);
            Assert.Equal(Time(0, 30), anaDay.BreakOutsTotalTime);
            Assert.Equal(Time(8, 0), anaDay.WorkTotalTime);
            Assert.Equal(Time(8, 0), anaDay.SaturdayShiftTotalTime);
            Assert.Equal("Normalni rad", anaDay.WorkCode.Name);
            // Workdays built from logs have no ModifiedDate; the manual update in the last test is
            // what sets one.
            Assert.Null(anaDay.ModifiedDate);
            var benDay = services.GetWorkday(ben, holiday);
            Assert.Equal(Time(0, 20), benDay.PrivateOutsTotalTime);
            // Ben's 20-minute private out cuts work to 7:40 and shows up as 20 minutes of
            // undertime. All of the 7:40 counts as holiday time, and since 1 May 2024 is a
            // Wednesday there is no Saturday time.
            Assert.Equal(Time(7, 40), benDay.WorkTotalTime);
            Assert.Equal(Time(0, 20), benDay.Undertime);
            Assert.Equal(Time(7, 40), benDay.HolidayShiftTotalTime);
            Assert.Equal(TimeSpan.Zero, benDay.SaturdayShiftTotalTime);
        }

        [Fact]
        public void OvertimeLongerThanTheShiftStartsAtTheFixedWorkStart()
        {
            var date = new DateTime(2024, 3, 6);
            // Overtime is counted from the fixed 08:00 start, not from the 07:52 check-in. From
            // 08:00 to 17:10 is 9:10, less the 8:00 shift leaves 1:10, where 07:52 would have
            // given 1:18.
            var workday = services.GetWorkdayForExample(date, DayShift(1), Time(7, 52), Time(12, 0), Time(12, 0), Time(17, 10), Time(14, 0), Time(14, 0), false);

            Assert.Equal(date.Add(Time(8, 0)), workday.WorkStartTime);
            Assert.Equal(Time(1, 10), workday.Overtime);
        }

        [Fact]
        public void ACheckOutLongAfterTheShiftEndsItsWorkday()
        {
            var employee = AddEmployeeWithShift("1", DayShift(1));
            var date = new DateTime(2024, 3, 6);
            AddLogs("1", date, (Time(8, 0), 0));
            services.CalculateWorkdaysFromNewLogs();
            // Because of the two syncs, the 19:00 log arrives after a workday already exists from
            // the 08:00 check-in.
            AddLogs("1", date, (Time(19, 0), 0));
            services.CalculateWorkdaysFromNewLogs();

            var workday = services.GetWorkday(employee, date);
            // The late log becomes that day's check-out. Work stays at eight hours, the three
            // hours after 16:00 become overtime, and the day is flagged as outside its shift.
            Assert.Equal(date.Add(Time(19, 0)), workday.CheckOutTime);
            Assert.Equal(Time(8, 0), workday.WorkTotalTime);
            Assert.Equal(Time(3, 0), workday.Overtime);
            Assert.True(workday.IsOutsideOfShift);
        }

        [Fact]
        public void AShiftFromMidnightKeepsOneWorkdayOverTwoSyncsAndARecalculation()
        {
            var employee = AddEmployeeWithShift("1", new ShiftModel
            {
                Designation = "3", Name = "Treća",
                CheckInStartTime = Time(23, 30), CheckInEndTime = Time(0, 30), WorkStartMode = 1, WorkStartTime = Time(0, 0),
                CheckOutStartTime = Time(7, 30), CheckOutEndTime = Time(8, 30), WorkEndMode = 1, WorkEndTime = Time(8, 0),
                BreakOutStartTime = Time(3, 0), BreakOutEndTime = Time(4, 0), BreakOutDurationTime = Time(0, 30),
                WorkTimeTotal = Time(8, 0), WorkMinOvertime = Time(0, 30)
            }, dayOff: true);
            var date = new DateTime(2024, 3, 15);
            // The 23:50 check-in and the 08:05 check-out on the next morning arrive in separate
            // syncs and must still join into one workday.
            AddLogs("1", date, (Time(23, 50), 0));
            services.CalculateWorkdaysFromNewLogs();
            AddLogs("1", date.AddDays(1), (Time(8, 5), 0));
            services.CalculateWorkdaysFromNewLogs();
            // 16.03 is a day off, whose recalculation leaves the night's workday alone.
            Assert.True(services.RecalculateWorkdays(Guid.Empty, date, date.AddDays(1), false));

            // Single over both dates shows that neither the syncs nor the recalculation split or
            // doubled the workday; the eight hours are 00:00 to 08:00.
            var workday = services.GetWorkdaysByQuery(employee, date, date.AddDays(1)).Single();
            Assert.Equal(date.Add(Time(23, 50)), workday.CheckInTime);
            Assert.Equal(date.AddDays(1).Add(Time(8, 5)), workday.CheckOutTime);
            Assert.Equal(Time(8, 0), workday.WorkTotalTime);
        }

        [Fact]
        public void ADeletedScheduleStillGivesTheShiftsOfItsPastDates()
        {
            var employee = AddEmployeeWithShift("1");
            var unitOfWork = UnitOfWork;
            // At this point the employee has exactly one schedule assignment, the one made by the
            // helper.
            var old = unitOfWork.GenericRepository<EmployeeShiftSchedule>().Get().Single().ShiftSchedule_FK;
            var schedules = new ShiftScheduleServices();
            var current = schedules.AddShiftSchedule(new ShiftScheduleModel
            {
                Name = "Slobodno", ShiftScheduleDays = new List<ShiftScheduleDayModel> { new ShiftScheduleDayModel { Index = 1, Shift = new LookupItem(), WorkCode = new LookupItem() } }
            });
            // The new schedule applies from 1 March 2024, so earlier dates still fall under the
            // old one.
            unitOfWork.GenericRepository<EmployeeShiftSchedule>().Insert(new EmployeeShiftSchedule
            {
                EmployeeShiftSchedule_PK = Guid.NewGuid(), Employee_FK = employee, ShiftSchedule_FK = current.Id, DATETIME = new DateTime(2024, 3, 1), CreatedDate = DateTime.Now
            });
            Assert.True(unitOfWork.Save());
            // Deleting the old schedule only sets its DeactivatedDate and leaves the row in place.
            schedules.DeleteShiftSchedule(old);
            Assert.NotNull(UnitOfWork.GenericRepository<ShiftSchedule>().FindById(old).DeactivatedDate);
            var date = new DateTime(2024, 2, 6);
            AddLogs("1", date, (Time(8, 0), 0), (Time(16, 0), 0));

            // 6 February is before the new schedule starts, so recalculation must still find the
            // shift of the deactivated schedule to reach eight hours.
            Assert.True(services.RecalculateWorkdays(Guid.Empty, date, date, false));
            Assert.Equal(Time(8, 0), services.GetWorkday(employee, date).WorkTotalTime);
        }

        [Fact]
        public void AManualWorkdayIsAddedOncePerDateAndDeleted()
        {
            var employee = AddEmployeeWithShift("1");
            var date = new DateTime(2024, 3, 6);
            var workCode = UnitOfWork.GenericRepository<WorkCode>().Get().Single();
            // The manual span from 07:50 to 16:10 is 8:20, but only the eight shift hours count as
            // work.
            var model = new WorkdayModel
            {
                Employee = new EmployeeModel { Id = employee },
                WorkdayShift = new WorkdayShiftModel { Shift = new LookupItem { Id = new ShiftServices().GetAllShifts().Single().Id } },
                WorkCode = new LookupItem { Id = workCode.WorkCode_PK },
                WorkStartTime = date.Add(Time(7, 50)),
                WorkEndTime = date.Add(Time(16, 10))
            };

            var added = services.AddWorkday(model);
            Assert.Equal(Time(8, 0), services.GetWorkday(employee, date).WorkTotalTime);
            // Assert.Throws matches the exact type, so a second workday for the same employee and
            // date must raise a plain Exception.
            Assert.Throws<Exception>(() => services.AddWorkday(model));

            services.DeleteWorkday(added.Id);
            Assert.Null(services.GetWorkday(employee, date));
        }

        [Fact]
        public void ReportQueriesListTheCalculatedDaysAndOuts()
        {
            AddEmployeeWithShift("1");
            var date = new DateTime(2024, 3, 6);
            AddLogs("1", date, (Time(8, 0), 0), (Time(12, 0), 2), (Time(12, 30), 0), (Time(16, 0), 0));
            services.CalculateWorkdaysFromNewLogs();
            var types = services.GetWorkdayAbsenceTypes().ToList();

            // Passing Guid.Empty as the employee lists the days of every employee, while an
            // unknown id lists none.
            var day = services.GetWorkdaysShortByQuery(Guid.Empty, date, date).Single();
            Assert.Equal(date, day.WorkDate);
            Assert.Equal("1", day.ShiftDesignation);
            Assert.Empty(services.GetWorkdaysShortByQuery(Guid.NewGuid(), date, date));
            // The 12:00 break out is listed under the absence type with code 2, together with the
            // helper's employee name. Nothing appears under code 4 because no private out was
            // logged.
            var breakOut = services.GetWorkdayAbsencesByQuery(Guid.Empty, date, date, types.Single(q => q.Code == "2").Id).Single();
            Assert.Equal(date.Add(Time(12, 0)), breakOut.StartDateTime);
            Assert.Equal("Ime1 Test", breakOut.EmployeeFullName);
            Assert.Empty(services.GetWorkdayAbsencesByQuery(Guid.Empty, date, date, types.Single(q => q.Code == "4").Id));
        }

        [Fact]
        public void ManualUpdateSurvivesRecalculationThatExcludesModified()
        {
            var employee = AddEmployeeWithShift("1");
            var date = new DateTime(2024, 3, 6);
            AddLogs("1", date, (Time(8, 0), 0), (Time(16, 0), 0));
            Assert.True(services.RecalculateWorkdays(Guid.Empty, date, date, true));

            var workday = services.GetWorkday(employee, date);
            // Moving the end to 18:00 with overtime turned on gives two hours of overtime, and the
            // update sets ModifiedDate.
            workday.WorkEndTime = date.Add(Time(18, 0));
            workday.CalculateOvertime = true;
            services.UpdateWorkday(workday);

            // With true, workdays that were modified are left as they are, so the manual values
            // survive.
            Assert.True(services.RecalculateWorkdays(Guid.Empty, date, date, true));
            var kept = services.GetWorkday(employee, date);
            Assert.NotNull(kept.ModifiedDate);
            Assert.Equal(Time(2, 0), kept.Overtime);

            // With false, the day is rebuilt from the logs, which drops the manual end, its
            // overtime and the ModifiedDate.
            Assert.True(services.RecalculateWorkdays(Guid.Empty, date, date, false));
            var rebuilt = services.GetWorkday(employee, date);
            Assert.Null(rebuilt.ModifiedDate);
            Assert.Equal(date.Add(Time(16, 0)), rebuilt.CheckOutTime);
            Assert.Equal(TimeSpan.Zero, rebuilt.Overtime);
        }
    }
}
