/*
 * Fills a newly created database with starting rows and a SQL login. Because the class derives
 * from CreateDatabaseIfNotExists, Entity Framework calls Seed only when it creates the database.
 * The context's sets then receive sixteen application parameters, one work code, eleven absence
 * types, three in-day absence types, one department and one terminal linked to those in-day types.
 * Raw SQL creates a server login and a database user with read and write roles, and errors from it
 * are ignored. All tracked rows are written by one SaveChanges at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace PELBETOR.Data
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to this assembly.
    /// </summary>
    class PELBETORDbInitializer :
        CreateDatabaseIfNotExists<PELBETORDbEntities>
    {
        /// <summary>
        /// Every entity is first built in memory and handed to Add; nothing is inserted until
        /// SaveChanges at the end. Because EF6 wraps SaveChanges in one transaction, a failure
        /// there stores none of these rows.
        /// </summary>
        protected override void Seed(PELBETORDbEntities context)
        {


            //Data is being added to database
            var paramCompanyName = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "company_name",
                DecimalValue = 0,
                StringValue = "Poslodavac"
            };

            // Each parameter keeps its value in one of three columns, chosen per code. Here it is
            // DecimalValue 5, while BitValue stays at its default of false and StringValue is set
            // to empty rather than null.
            var paramDownloadInterval = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "download_interval",
                DecimalValue = 5,
                StringValue = ""
            };

            // Flags like this one carry their value in BitValue = true, with DecimalValue 0 and an
            // empty StringValue filling the unused columns.
            var paramDeleteLogsAfterDownload = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "delete_logs_after_download",
                BitValue = true,
                DecimalValue = 0,
                StringValue = ""
            };

            var paramDeletePhotosAfterDownload = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "delete_photos_after_download",
                BitValue = true,
                DecimalValue = 0,
                StringValue = ""
            };

            // Night-shift bounds are minutes after midnight: 1320 / 60 = 22 gives 22:00, and 360 /
            // 60 = 6 gives 06:00. Because the start is larger than the end, the span between them
            // crosses midnight.
            var paramNightShiftStartTotalMinutes = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "night_shift_start_total_minutes",
                DecimalValue = 1320,
                StringValue = ""
            };

            var paramNightShiftEndTotalMinutes = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "night_shift_end_total_minutes",
                DecimalValue = 360,
                StringValue = ""
            };

            // Only StringValue is given, so BitValue stays false and DecimalValue stays 0.
            var paramSystemPassword = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "system_password",
                StringValue = "<SYSTEM_PASSWORD>",
            };

            // This and every column switch after it start as true; DecimalValue is never set on
            // them, so it is 0.
            var paramShowWorkOnSaturdayColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "work_on_saturday_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowWorkOnSundayColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "work_on_sunday_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowNightShiftColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "night_shift_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowStandbyTimeColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "standby_time_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowBreakOutsColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "break_outs_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowWorkOnHolidayColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "work_on_holiday_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowBusinessOutsColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "business_outs_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowPrivateOutsColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "private_outs_column",
                BitValue = true,
                StringValue = ""
            };

            var paramShowOvertimeColumn = new AppParam
            {
                AppParam_PK = System.Guid.NewGuid(),
                Code = "overtime_column",
                BitValue = true,
                StringValue = ""
            };



            // The sixteen Add calls run in a different order from the declarations above, but each
            // parameter object is added exactly once.
            context.AppParam.Add(paramCompanyName);
            context.AppParam.Add(paramDownloadInterval);
            context.AppParam.Add(paramDeleteLogsAfterDownload);
            context.AppParam.Add(paramDeletePhotosAfterDownload);
            context.AppParam.Add(paramNightShiftStartTotalMinutes);
            context.AppParam.Add(paramNightShiftEndTotalMinutes);
            context.AppParam.Add(paramSystemPassword);
            context.AppParam.Add(paramShowWorkOnHolidayColumn);
            context.AppParam.Add(paramShowWorkOnSaturdayColumn);
            context.AppParam.Add(paramShowWorkOnSundayColumn);
            context.AppParam.Add(paramShowNightShiftColumn);
            context.AppParam.Add(paramShowStandbyTimeColumn);
            context.AppParam.Add(paramShowBreakOutsColumn);
            context.AppParam.Add(paramShowBusinessOutsColumn);
            context.AppParam.Add(paramShowPrivateOutsColumn);
            context.AppParam.Add(paramShowOvertimeColumn);




            // Unlike the parameters, the work code and both kinds of absence type get fixed keys
            // parsed from literals. Every database seeded here therefore stores them under the
            // same keys, while rows built with NewGuid get new keys on each run.
            var workCode = new WorkCode
            {
                WorkCode_PK = System.Guid.Parse("64AA19AF-10FE-4D79-B87A-21EADD0265A2"),
                Designation = "0",
                Code = "",
                IsSystemType = true,
                Name = "Normalni rad",
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };
            // This is the only work code seeded: Designation "0", an empty Code, and marked as a
            // system type.
            context.WorkCode.Add(workCode);

            // Absence types carry two-digit designations from 01 to 10, and all are active system
            // types. DateTime.Now is read separately for each date, so CreatedDate and
            // ModifiedDate may differ by a few ticks.
            var absenceTypeVacation = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("3BB345E8-7C19-4D91-B34B-A4512EBD0CEE"),
                Code = "vacation",
                Designation = "01",
                Name = "Godišnji odmor",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };
            var absenceTypePersonalHoliday = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("4A60208F-2128-4070-A6AA-9A5CC450579C"),
                Code = "personal_holiday",
                Designation = "02",
                Name = "Lični praznik",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeSickLeave = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("E8158115-BF41-480E-AF19-2E6BB2F8FC51"),
                Code = "sick_leave",
                Designation = "03",
                Name = "Bolovanje",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeMaturityLeave = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("40152658-10D3-477A-AC33-833BC0968DE8"),
                Code = "maturity_leave",
                Designation = "04",
                Name = "Porodiljsko odsustvo",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypePaidLeave = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("5BAE10F8-7216-4D06-865D-88BCDDC98C39"),
                Code = "paid_leave",
                Designation = "05",
                Name = "Plaćeno odsustvo",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeUnpaidLeave = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("A280D3A2-FA10-4E84-866C-066B45072721"),
                Code = "unpaid_leave",
                Designation = "06",
                Name = "Neplaćeno odsustvo",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeAbsenceWithoutGuilt = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("92FB37F1-7C0F-4D89-BAEA-B81FFCF9D932"),
                Code = "absence_without_guilt",
                Designation = "07",
                Name = "Odsustvo bez krivice radnika / na zahtjev",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeAbsenceWithGuilt = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("B23A1AA7-8E40-421F-8A3A-08A6E8637D9F"),
                Code = "absence_with_guilt",
                Designation = "08",
                Name = "Odsustvo krivicom radnika",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeStrike = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("9F5E3700-B154-48A8-A68A-16669DC1640B"),
                Code = "strike",
                Designation = "09",
                Name = "Štrajk",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            var absenceTypeLockout = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("86758252-127B-489D-8D34-C26925D9B7F1"),
                Code = "lockout",
                Designation = "10",
                Name = "Isključenje s rada",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            // Standby is the one absence type with an empty Designation, outside the 01 to 10
            // series above.
            var absenceTypeStandby = new AbsenceType
            {
                AbsenceType_PK = System.Guid.Parse("A7AE65A6-978E-4D4B-81DE-3F895669155F"),
                Code = "standby",
                Designation = "",
                Name = "Pripravnost",
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            // The with-guilt and without-guilt pair is added in the reverse of its declaration
            // order; all eleven types are added once each.
            context.AbsenceType.Add(absenceTypeVacation);
            context.AbsenceType.Add(absenceTypePersonalHoliday);
            context.AbsenceType.Add(absenceTypeSickLeave);
            context.AbsenceType.Add(absenceTypeMaturityLeave);
            context.AbsenceType.Add(absenceTypePaidLeave);
            context.AbsenceType.Add(absenceTypeUnpaidLeave);
            context.AbsenceType.Add(absenceTypeAbsenceWithGuilt);
            context.AbsenceType.Add(absenceTypeAbsenceWithoutGuilt);
            context.AbsenceType.Add(absenceTypeStrike);
            context.AbsenceType.Add(absenceTypeLockout);
            context.AbsenceType.Add(absenceTypeStandby);


            // In-day absence types pair an integer Code with the same number as Designation text.
            // Codes 2, 3 and 4 here match the FuncKey values the terminal links give them below.
            var workdayAbsenceTypeBreak = new WorkdayAbsenceType
            {
                WorkdayAbsenceType_PK = System.Guid.Parse("512F7258-DC5E-40C7-8133-644A8E49ABC7"),
                Code = 2,
                Designation = "2",
                Name = "Pauza",
                IsPartOfWorkTime = true,
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };
            var workdayAbsenceTypeBusinessGo = new WorkdayAbsenceType
            {
                WorkdayAbsenceType_PK = System.Guid.Parse("01604359-633E-48F5-9FA6-F9140D76B4CA"),
                Code = 3,
                Designation = "3",
                Name = "Službeni izlaz",
                IsPartOfWorkTime = true,
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };
            // Of the three in-day types, only this one has IsPartOfWorkTime false; the break and
            // business types count as work time.
            var workdayAbsenceTypePrivateGo = new WorkdayAbsenceType
            {
                WorkdayAbsenceType_PK = System.Guid.Parse("36EB38AD-5E69-41B9-AE12-BFBE8E9D0FCF"),
                Code = 4,
                Designation = "4",
                Name = "Privatni izlaz",
                IsPartOfWorkTime = false,
                IsActive = true,
                IsSystemType = true,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            context.WorkdayAbsenceType.Add(workdayAbsenceTypeBreak);
            context.WorkdayAbsenceType.Add(workdayAbsenceTypeBusinessGo);
            context.WorkdayAbsenceType.Add(workdayAbsenceTypePrivateGo);

            // Department_FK is not set, so this department is stored with a null link to any other
            // department.
            var department = new Department
            {
                Department_PK = System.Guid.NewGuid(),
               
                Designation = "1",
                Name = "Odjel 1",
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            context.Department.Add(department);

            // TerminalTypeCode is stored as a plain string, and Username, Password and
            // SerialNumber start empty.
            var terminal = new Terminal
            {
                Terminal_PK = System.Guid.NewGuid(),
                IpAddress = "192.168.1.201",
                Port = 4370,
                Name = "Terminal 1",
                Username = "",
                Password = "",
                SerialNumber = "",
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now,
                TerminalTypeCode = "zktecoTft",
            };

            // Join rows link the terminal to each in-day type through navigation properties only.
            // No key fields are set here, so Entity Framework fills the foreign keys from the
            // referenced objects when saving.
            List<TerminalWorkdayAbsenceType> terminalWorkdayAbsenceTypes = new List<TerminalWorkdayAbsenceType>();
            terminalWorkdayAbsenceTypes.Add(new TerminalWorkdayAbsenceType
            {
                WorkdayAbsenceType = workdayAbsenceTypeBreak,
                Terminal = terminal,
                FuncKey = 2
            });
            terminalWorkdayAbsenceTypes.Add(new TerminalWorkdayAbsenceType
            {
                WorkdayAbsenceType = workdayAbsenceTypeBusinessGo,
                Terminal = terminal,
                FuncKey = 3
            });
            terminalWorkdayAbsenceTypes.Add(new TerminalWorkdayAbsenceType
            {
                WorkdayAbsenceType = workdayAbsenceTypePrivateGo,
                Terminal = terminal,
                FuncKey = 4
            });

            // Adding the terminal also adds the join rows reachable through this collection, so
            // they need no Add of their own. The in-day types they point to were already added
            // above.
            terminal.TerminalWorkdayAbsenceType = terminalWorkdayAbsenceTypes;
            context.Terminal.Add(terminal);





            // The server's authentication mode is left as its administrator set it; the SQL login
            // created below signs in only where SQL Server authentication is enabled.

            try
            {
                // This runs in master because logins are server-wide. If the login already exists,
                // for example from an earlier database created on the same server, CREATE LOGIN
                // fails and the empty catch lets seeding go on. With CHECK_EXPIRATION and
                // CHECK_POLICY off, the password never expires and is not checked against the
                // Windows password policy.
                string sql = "USE [master] CREATE LOGIN[pelbetoruser] WITH PASSWORD = N'<DB_USER_PASSWORD>', DEFAULT_DATABASE =[master], CHECK_EXPIRATION = OFF, CHECK_POLICY = OFF";
                context.Database.ExecuteSqlCommand(sql);
            }
            catch { }
            // All three statements share one try, so if CREATE USER fails, for instance because
            // the user already exists, the role grants after it are skipped too.
            try
            {
                // The database name is hard-coded, so this only targets the intended database when
                // the context's database is named PELBETORDb.
                string sql = "USE [PELBETORDb] CREATE USER [pelbetoruser] FOR LOGIN [pelbetoruser] WITH DEFAULT_SCHEMA=[pelbetoruser]";
                // Maps a database user to the server login created above, with pelbetoruser as its
                // default schema.
                context.Database.ExecuteSqlCommand(sql);
                // Membership in db_datareader lets the user read every table in the database.
                // db_datawriter below lets it insert, update and delete rows. Neither role allows
                // schema changes.
                sql = "USE [PELBETORDb] ALTER ROLE [db_datareader] ADD MEMBER [pelbetoruser]";
                context.Database.ExecuteSqlCommand(sql);

                sql = "USE [PELBETORDb] ALTER ROLE [db_datawriter] ADD MEMBER [pelbetoruser]";
                context.Database.ExecuteSqlCommand(sql);
            }
            catch { }
            // ExecuteSqlCommand ran each statement at once, so the login and user exist before any
            // seeded row is written. If this call then throws, they remain while the rows do not.
            context.SaveChanges();
            // Runs after the seed rows are saved, so anything the base class does sees them
            // already in the database.
            base.Seed(context);
        }
    }
}
