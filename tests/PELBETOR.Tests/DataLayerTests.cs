/*
 * Checks the database that the program's own initializer creates. The tests cover the seeded rows
 * and reading and writing application parameters through AppParameter. They also check that a
 * restore with Backuper brings back what a backup saved, and that a file which is no backup is
 * refused without touching the data. DatabaseTest deletes and re-seeds the database before each
 * test, so the holiday counts here start at zero.
 */
using System;
using System.IO;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Holidays;
using PELBETOR.Data;
using Xunit;

namespace PELBETOR.Tests
{
    public class DataLayerTests : DatabaseTest
    {
        [Fact]
        public void NewDatabaseIsSeeded()
        {
            var uow = UnitOfWork;
            // Sixteen parameters and eleven absence types are seeded, but only one work code, one
            // department and one terminal.
            Assert.Equal(16, uow.GenericRepository<AppParam>().Count());
            Assert.Equal(11, uow.GenericRepository<AbsenceType>().Count());
            Assert.Equal("Normalni rad", Assert.Single(uow.GenericRepository<WorkCode>().Get()).Name);
            Assert.Equal("Odjel 1", Assert.Single(uow.GenericRepository<Department>().Get()).Name);
            var terminal = Assert.Single(uow.GenericRepository<Terminal>().Get());
            // The seeded terminal maps function keys 2, 3 and 4 to workday absence types; key 4 is
            // the one named Privatni izlaz.
            Assert.Equal(new[] { 2, 3, 4 }, terminal.TerminalWorkdayAbsenceType.Select(q => q.FuncKey).OrderBy(q => q));
            Assert.Equal("Privatni izlaz", terminal.TerminalWorkdayAbsenceType.Single(q => q.FuncKey == 4).WorkdayAbsenceType.Name);
        }

        [Fact]
        public void AppParametersRoundTrip()
        {
            // Seeded values: 1320 minutes is 22 hours, deletion after download is on, and
            // TimeDesignation has no row until it is set.
            Assert.Equal(1320, AppParameter.GetDecimalValue(AppParameterCode.NightShiftStartTotalMinutes));
            Assert.True(AppParameter.GetBitValue(AppParameterCode.DeleteLogsAfterDownload));
            Assert.Equal("Poslodavac", AppParameter.GetStringValue(AppParameterCode.CompanyName));
            Assert.Null(AppParameter.GetAppParameter(AppParameterCode.TimeDesignation));

            AppParameter.SetAppParameter(new AppParameterModel { Code = AppParameterCode.CompanyName, StringValue = "Firma d.o.o." });
            // Setting a code that has no row creates it with all three values, so TimeDesignation
            // reads back both as bit and as decimal.
            AppParameter.SetAppParameter(new AppParameterModel { Code = AppParameterCode.TimeDesignation, BitValue = true, DecimalValue = 2.5m, StringValue = "24h" });

            Assert.Equal("Firma d.o.o.", AppParameter.GetStringValue(AppParameterCode.CompanyName));
            Assert.True(AppParameter.GetBitValue(AppParameterCode.TimeDesignation));
            Assert.Equal(2.5m, AppParameter.GetDecimalValue(AppParameterCode.TimeDesignation));
            // An unknown code reads as 0 instead of throwing.
            Assert.Equal(0, AppParameter.GetDecimalValue("no_such_parameter"));
            AppParameter.SetAppParameter(new AppParameterModel { Code = AppParameterCode.SubtractPauseOverrun, BitValue = true });
            Assert.True(AppParameter.GetBitValue(AppParameterCode.SubtractPauseOverrun));
            Assert.True(AppParameter.GetAppParameter(AppParameterCode.SubtractPauseOverrun).BitValue);
        }

        [Fact]
        public void RestoreBringsBackTheBackedUpDataAndRefusesOtherFiles()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PELBETOR-backup")).FullName;
            var backup = Path.Combine(folder, "PELBETORDb.bak");
            var holidays = new HolidayServices();
            holidays.AddHoliday(new HolidayBindingModel { Name = "Nova godina", Date = new DateTime(2024, 1, 1) });
            // The backup holds one holiday. The second is added afterwards, so the restore must
            // drop it.
            Assert.Equal(1, Backuper.Backup(backup));
            holidays.AddHoliday(new HolidayBindingModel { Name = "Praznik rada", Date = new DateTime(2024, 5, 1) });

            Assert.Equal(1, Backuper.Restore(backup));
            Assert.Equal("Nova godina", holidays.GetAllHolidays().Single().Name);

            var other = Path.Combine(folder, "other.bak");
            File.WriteAllText(other, "no backup");
            holidays.AddHoliday(new HolidayBindingModel { Name = "Praznik rada", Date = new DateTime(2024, 5, 1) });
            // A file that is not a backup is refused with -2, and the holiday added after the
            // restore remains, giving two.
            Assert.Equal(-2, Backuper.Restore(other));
            Assert.Equal(2, holidays.GetAllHolidays().Count());
        }
    }
}
