/*
 * Builds the column layouts for the report grids and their Excel export. Each public static method
 * returns a new list of GridViewColumnDefinition objects: list order is column order, Header is
 * the caption, Width the on-screen width, ExcelWidth the spreadsheet width, and DataMemberBinding
 * the row property or indexed element the column reads. GetColumnDefinitions picks one builder
 * from a report type string and falls back to the daily layout. Lists are rebuilt on every call
 * from runtime state: the AppData.IncludePersonId flag adds a PersonId column after the employee
 * code, and the monthly and shift schedule layouts also read AppParameter bits and the absence
 * types and work codes returned by service objects. Columns reach row data only through binding
 * strings, so a row type's property names, and the order of its indexed collections, must match
 * what these methods produce.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.WorkCodes;
using PELBETOR.Core.Modules.Workdays;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Predstavlja obrazac stranice (izvještaja)
    /// </summary>
    public sealed class GridViewColumnDefinitionFactory
    {
        /// <summary>
        /// Format za datum
        /// </summary>
        public static readonly string dateFormatString = "dd.MM.yyyy.";

        /// <summary>
        /// Format za datum i vrijeme
        /// </summary>
        public static readonly string dateTimeFormatString = "dd.MM.yyyy. HH:mm";

        /// <summary>
        /// Vraća listu polja za dnevni izvještaj
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetDailyColumnDefinitions()
        {
            // The daily layout identifies each row by department code and employee code, then
            // optionally person ID, then name. These leading columns are built first so the
            // optional column can be slotted in between them and the rest.
            var definitions = new List<GridViewColumnDefinition>
            {
                // Broj odjela
                new GridViewColumnDefinition
                {
                    // The "@" Excel number format marks the column as text, so a code such as
                    // "007" keeps its leading zeros on export instead of becoming the number 7.
                    ExcelColumnFormat = "@",
                    Header = "Šifra odjela",
                    Width = 70,
                    ExcelWidth = 11,
                    DataMemberBinding = "DepartmentDesignation"
                },
                // Šifra zaposlenika
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra zaposlenika",
                    Width = 80,
                    ExcelWidth = 11,
                    DataMemberBinding = "EmployeeId"
                }
            };

            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // Appended directly after EmployeeId, so when the flag is on every later column
                // moves one position to the right. Anything that counts columns by position
                // differs by one between the two layouts.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }

            // The rest of the columns are appended as one block after the optional PersonId
            // column, so their order is the same whether or not the flag is set. None of the date
            // and time columns here sets DataFormatString, so they show the row's values as given.
            definitions.AddRange(new List<GridViewColumnDefinition>
            {
                // Ime i prezime
                new GridViewColumnDefinition
                {
                    // Name, codes and remarks are forced to text in Excel. The date, time, break
                    // and total columns that follow set no ExcelColumnFormat.
                    ExcelColumnFormat = "@",
                    Header = "Ime i prezime",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "FullName"
                },
                // Šifra smjene
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra smjene",
                    Width = 70,
                    ExcelWidth = 10,
                    DataMemberBinding = "ShiftDesignation"
                },
                // Datum
                new GridViewColumnDefinition
                {
                    Header = "Datum",
                    Width = 70,
                    ExcelWidth = 10,
                    DataMemberBinding = "Date"
                },
                // Vrijeme prijave
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme prijave",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "CheckInTime"
                },
                // Vrijeme početka rada
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme početka rada",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "WorkStartTime"
                },
                // Vrijeme završetka rada
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme završetka rada",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "WorkEndTime"
                },
                // Vrijeme odjave
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme odjave",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "CheckOutTime"
                },
                // Pauzni izlaz
                new GridViewColumnDefinition
                {
                    Header = "Pauza",
                    Width = 120,
                    ExcelWidth = 20,
                    DataMemberBinding = "BreakOuts"
                },
                // Službeni izlaz
                new GridViewColumnDefinition
                {
                    Header = "Službeni izlaz",
                    Width = 120,
                    ExcelWidth = 20,
                    DataMemberBinding = "BusinessOuts"
                },
                // Privatni izlaz
                new GridViewColumnDefinition
                {
                    Header = "Privatni izlaz",
                    Width = 120,
                    ExcelWidth = 20,
                    DataMemberBinding = "PrivateOuts"
                },
                // Redovnog rada
                new GridViewColumnDefinition
                {
                    Header = "Redovnog rada",
                    Width = 75,
                    ExcelWidth = 10,
                    DataMemberBinding = "WorkTotalTime",
                    ExcelIsSumColumn = true
                },
                // Prekovremenog rada
                new GridViewColumnDefinition
                {
                    Header = "Prekovremenog rada",
                    Width = 115,
                    ExcelWidth = 16,
                    DataMemberBinding = "Overtime",
                    ExcelIsSumColumn = true
                },
                // Napomena
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Napomena",
                    Width = 120,
                    ExcelWidth = 16,
                    DataMemberBinding = "Remarks"
                }
            });

            // Returns a new list on each call, so a caller may add, remove or reorder columns
            // without affecting later calls. The daily layout has 15 columns with
            // AppData.IncludePersonId off and 16 with it on.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za periodični izvještaj
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetPeriodicColumnDefinitions()
        {
            // The periodic layout has the same time columns as the daily one but no department,
            // employee, person or name columns, which matches PeriodicReportModel. It reads
            // neither AppData nor AppParameter, so it always has the same 12 columns.
            var definitions = new List<GridViewColumnDefinition>
            {
                // Šifra smjene
                new GridViewColumnDefinition
                {
                    // The shift code is kept as text in Excel, like the code columns of the other
                    // layouts.
                    ExcelColumnFormat = "@",
                    Header = "Šifra smjene",
                    Width = 70,
                    ExcelWidth = 10,
                    DataMemberBinding = "ShiftDesignation"
                },
                // Datum
                new GridViewColumnDefinition
                {
                    Header = "Datum",
                    Width = 70,
                    ExcelWidth = 10,
                    DataMemberBinding = "Date"
                },
                // Vrijeme prijave
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme prijave",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "CheckInTime"
                },
                // Vrijeme početka rada
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme početka rada",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "WorkStartTime"
                },
                // Vrijeme završetka rada
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme završetka rada",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "WorkEndTime"
                },
                // Vrijeme odjave
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme odjave",
                    Width = 70,
                    ExcelWidth = 9,
                    DataMemberBinding = "CheckOutTime"
                },
                // Pauzni izlaz
                new GridViewColumnDefinition
                {
                    Header = "Pauza",
                    Width = 120,
                    ExcelWidth = 20,
                    DataMemberBinding = "BreakOuts"
                },
                // Službeni izlaz
                new GridViewColumnDefinition
                {
                    Header = "Službeni izlaz",
                    Width = 120,
                    ExcelWidth = 20,
                    DataMemberBinding = "BusinessOuts"
                },
                // Privatni izlaz
                new GridViewColumnDefinition
                {
                    Header = "Privatni izlaz",
                    Width = 120,
                    ExcelWidth = 20,
                    DataMemberBinding = "PrivateOuts"
                },
                // Redovnog rada
                new GridViewColumnDefinition
                {
                    Header = "Redovnog rada",
                    Width = 75,
                    ExcelWidth = 10,
                    DataMemberBinding = "WorkTotalTime",
                    ExcelIsSumColumn = true
                },
                // Prekovremenog rada
                new GridViewColumnDefinition
                {
                    Header = "Prekovremenog rada",
                    Width = 115,
                    ExcelWidth = 16,
                    DataMemberBinding = "Overtime",
                    ExcelIsSumColumn = true
                },
                // Napomena
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Napomena",
                    Width = 120,
                    ExcelWidth = 16,
                    DataMemberBinding = "Remarks"
                }
            };

            // As in the daily layout, only WorkTotalTime and Overtime set ExcelIsSumColumn. The
            // time-of-day and break columns are not marked for summing, and none sets
            // ExcelIsNumberColumn.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za izvještaj o prekovremenom radu zaposlenika
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetOvertimeColumnDefinitions()
        {
            // The overtime layout repeats the identifying columns of the daily one with wider
            // widths (120 on screen, 15 in Excel) and has at most five columns in all.
            var definitions = new List<GridViewColumnDefinition>
            {
                // Broj odjela
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra odjela",
                    Width = 120,
                    ExcelWidth = 15,
                    DataMemberBinding = "DepartmentDesignation"
                },
                // Šifra zaposlenika
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra zaposlenika",
                    Width = 120,
                    ExcelWidth = 15,
                    DataMemberBinding = "EmployeeId"
                }
            };

            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // The same optional PersonId column as in the other employee reports, placed third
                // so that it sits between the employee code and the name.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }

            // Name and total overtime follow. Overtime is the only column marked for summing, and
            // both bind to OvertimeReportModel properties of the same names.
            definitions.AddRange(new List<GridViewColumnDefinition>
            {
                // Ime i prezime
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Ime i prezime",
                    Width = 200,
                    ExcelWidth = 25,
                    DataMemberBinding = "FullName"
                },
                // Prekovremenog rada
                new GridViewColumnDefinition
                {
                    Header = "Prekovremenog rada",
                    Width = 150,
                    ExcelWidth = 15,
                    DataMemberBinding = "Overtime",
                    ExcelIsSumColumn = true
                }
            });

            // Returns four columns with AppData.IncludePersonId off and five with it on.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za Mjesečni izvještaj - Republika Srpska
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetMonthlyRSColumnDefinitions()
        {
            // The RS monthly layout is a fixed list of 19 columns led by an ordinal number. It
            // reads no flags or parameters, and none of its columns sets ExcelIsSumColumn or
            // ExcelIsNumberColumn.
            var definitions = new List<GridViewColumnDefinition>()
            {
                // Redni broj
                new GridViewColumnDefinition
                {
                    // The ordinal number is exported as text, so Excel keeps it exactly as the row
                    // supplies it rather than reading it as a numeric value.
                    ExcelColumnFormat = "@",
                    Header = "Redni broj",
                    Width = 50,
                    ExcelWidth = 6,
                    DataMemberBinding = "OrdinalNumber"
                },
                // Datum u mjesecu
                new GridViewColumnDefinition
                {
                    Header = "Datum u mjesecu",
                    Width = 75,
                    ExcelWidth = 16,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "Date"
                },
                // Početak rada
                 new GridViewColumnDefinition
                {
                    Header = "Početak rada",
                    Width = 75,
                    ExcelWidth = 16,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "WorkStart"
                },
                 // Završetak rada
                new GridViewColumnDefinition
                {
                    Header = "Završetak rada",
                    Width = 75,
                    ExcelWidth = 16,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "WorkEnd"
                },
                 // Redovno radno vrijeme
                new GridViewColumnDefinition
                {
                    Header = "Redovno radno vrijeme",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "WorkTotalTime"
                },

                // Rad noću
                new GridViewColumnDefinition
                {
                    Header = "Rad noću",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "NightShift"
                },

                // Prekovremenog rada
                new GridViewColumnDefinition
                {
                    Header = "Prekovremeni rad",
                    Width = 100,
                    ExcelWidth = 8,
                    DataMemberBinding = "Overtime"
                },

                // Rad na dan praznika
                new GridViewColumnDefinition
                {
                    Header = "Rad na dan praznika",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "HolidayShift"
                },

                // Terenski rad
                new GridViewColumnDefinition
                {
                    Header = "Terenski rad",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "FieldWorkTime"
                },

                // Dežurstvo
                new GridViewColumnDefinition
                {
                    Header = "Dežurstvo",
                    Width = 90,
                    ExcelWidth = 10,
                    DataMemberBinding = "Duty"
                },

                // Pripravnost
                new GridViewColumnDefinition
                {
                    Header = "Pripravnost",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "StandBy"
                },

                // Godišnji odmor
                new GridViewColumnDefinition
                {
                    Header = "Odmor",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "Vacation"
                },

                // Neradni dani - državni praznik
                new GridViewColumnDefinition
                {
                    Header = "Neradni dani - praznik",
                    Width = 90,
                    ExcelWidth = 8,
                    DataMemberBinding = "Holiday"
                },

                // Privremena nesposobnost
                new GridViewColumnDefinition
                {
                    Header = "Privremena nesposobnost",
                    Width = 100,
                    ExcelWidth = 13,
                    DataMemberBinding = "SickLeave"
                },

                 // Porodiljsko odsustvo
                new GridViewColumnDefinition
                {
                    Header = "Porodiljsko odsustvo",
                    Width = 90,
                    ExcelWidth = 9,
                    DataMemberBinding = "MaternityLeave"
                },

                // Plaćeno odsustvo
                new GridViewColumnDefinition
                {
                    Header = "Plaćeno odsustvo",
                    Width = 90,
                    ExcelWidth = 9,
                    DataMemberBinding = "PaidLeave"
                },

                // Neplaćeno odsustvo
                new GridViewColumnDefinition
                {
                    Header = "Neplaćeno odsustvo",
                    Width = 90,
                    ExcelWidth = 10,
                    DataMemberBinding = "UnpaidLeave"
                },

                // Odsustvo sa rada bez krivice radnika
                new GridViewColumnDefinition
                {
                    Header = "Odsustvo sa rada bez krivice radnika",
                    Width = 90,
                    ExcelWidth = 14,
                    DataMemberBinding = "AbsenceWithoutGuilt"
                },

                // Odsustvo po drugom osnovu      
                new GridViewColumnDefinition
                {
                    Header = "Odsustvo po drugom osnovu",
                    Width = 90,
                    ExcelWidth = 14,
                    DataMemberBinding = "OtherAbsence"
                }
            };

            // Date, WorkStart and WorkEnd all use dateTimeFormatString: two-digit day, month and
            // four-digit year, each followed by a dot, then 24-hour hours and minutes. Their
            // ExcelWidth is 16 to fit that longer text, while the hour columns after them have no
            // format string.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za Mjesečni izvještaj - Federacija BiH
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetMonthlyFBiHColumnDefinitions()
        {

            // The FBiH monthly layout is a fixed list of 11 columns. Unlike the RS layout, its
            // Date column uses dateFormatString (date only, ExcelWidth 10), while the start and
            // end columns still use dateTimeFormatString.
            var definitions = new List<GridViewColumnDefinition>()
            {
                // Redni broj
                new GridViewColumnDefinition
                {
                    // Exported as text, as in the RS layout, so both monthly layouts treat the
                    // ordinal the same way in Excel.
                    ExcelColumnFormat = "@",
                    Header = "Redni broj",
                    Width = 50,
                    ExcelWidth = 6,
                    DataMemberBinding = "OrdinalNumber"
                },
                // Datum u mjesecu
                new GridViewColumnDefinition
                {
                    Header = "Datum u mjesecu",
                    Width = 75,
                    ExcelWidth = 10,
                    DataFormatString = dateFormatString,
                    DataMemberBinding = "Date"
                },
                // Početak rada
                 new GridViewColumnDefinition
                {
                    Header = "Početak rada",
                    Width = 75,
                    ExcelWidth = 16,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "WorkStart"
                },
                 // Završetak rada
                new GridViewColumnDefinition
                {
                    Header = "Završetak rada",
                    Width = 75,
                    ExcelWidth = 16,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "WorkEnd"
                },
                 // Prekid rada
                new GridViewColumnDefinition
                {
                    Header = "Prekid rada",
                    Width = 110,
                    ExcelWidth = 8,
                    DataMemberBinding = "Outage"
                },
                 // Ukupno dnevno radno vrijeme
                new GridViewColumnDefinition
                {
                    Header = "Ukupno dnevno radno vrijeme",
                    Width = 110,
                    ExcelWidth = 14,
                    DataMemberBinding = "ShiftWorkTotalTime"
                },

                // Vrijeme terenskog rada
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme terenskog rada",
                    Width = 110,
                    ExcelWidth = 9,
                    DataMemberBinding = "FieldWorkTime"
                },

                // Vrijeme pripravnosti
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme pripravnosti",
                    Width = 110,
                    ExcelWidth = 11,
                    DataMemberBinding = "StandBy"
                },

                // Vrijeme neprisustva na poslu
                new GridViewColumnDefinition
                {
                    Header = "Vrijeme neprisustva na poslu",
                    Width = 110,
                    ExcelWidth = 11,
                    DataMemberBinding = "AbsenceTime"
                },

                // Ostali podaci o radnom vremenu
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Ostali podaci o radnom vremenu",
                    Width = 110,
                    ExcelWidth = 15,
                    DataMemberBinding = "OtherData"
                },

                // Ukupno radnih sati
                new GridViewColumnDefinition
                {
                    Header = "Ukupno radnih sati",
                    Width = 110,
                    ExcelWidth = 8,
                    DataMemberBinding = "WorkTotalTime"
                }
            };

            // Besides the ordinal, OtherData is the only column exported as text, and no column is
            // marked for summing.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za mjesečni izvještaj
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetMonthlyColumnDefinitions()
        {
            // The services are created on each call, so the absence types and work codes are read
            // again every time the monthly layout is built. The dynamic columns follow whatever
            // the services return at that moment.
            var absenceService = new AbsenceServices();
            var workCodeService = new WorkCodeServices();

            // The fixed leading columns. Here the department code is narrower in Excel (8) than in
            // the daily layout (11).
            var definitions = new List<GridViewColumnDefinition>
            {
                // Broj odjela
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra odjela",
                    Width = 70,
                    ExcelWidth = 8,
                    DataMemberBinding = "DepartmentDesignation"
                },
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra zaposlenika",
                    Width = 80,
                    ExcelWidth = 11,
                    DataMemberBinding = "EmployeeId"
                }
            };

            // Used only by the workday absence loop further down; creating it here does not change
            // the column order.
            var workdayService = new WorkdayServices();

            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // The optional PersonId column, inserted after the employee code as in the other
                // layouts, so everything after it shifts one place when the flag is on.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }

            // Name and the non-working-days count are always present. From here on every numeric
            // column sets both ExcelIsSumColumn and ExcelIsNumberColumn, whereas the daily layout
            // sets only the sum flag.
            definitions.AddRange(new List<GridViewColumnDefinition>
            {
                // Ime i prezime
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Ime i prezime",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "FullName"
                },
                // Neradni dani
                new GridViewColumnDefinition
                {
                    Header = "Neradni dani",
                    Width = 70,
                    ExcelWidth = 8,
                    DataMemberBinding = "HolidayFreeTime",
                    ExcelIsSumColumn = true,
                    ExcelIsNumberColumn = true
                }
            });

            // Each optional column has its own AppParameter bit, checked in a fixed order. Enabled
            // columns therefore always appear as holiday work, Saturday, Sunday, night, then
            // standby, whichever subset is switched on.
            if (AppParameter.GetBitValue(AppParameterCode.WorkOnHolidayColumn))
            {
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        Header = "Rad na neradne dane",
                        Width = 70,
                        ExcelWidth = 8,
                        DataMemberBinding = "Holiday",
                        ExcelIsSumColumn = true,
                        ExcelIsNumberColumn = true
                    }
                );
            }

            // Saturday work is independent of the holiday bit; when both are on, this column
            // follows the holiday column.
            if (AppParameter.GetBitValue(AppParameterCode.WorkOnSaturdayColumn))
            {
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        Header = "Rad subotom",
                        Width = 70,
                        ExcelWidth = 8,
                        DataMemberBinding = "Saturday",
                        ExcelIsSumColumn = true,
                        ExcelIsNumberColumn = true
                    }
                );
            }
            // Sunday work has a slightly wider Excel column (9) than the other optional day
            // columns (8).
            if (AppParameter.GetBitValue(AppParameterCode.WorkOnSundayColumn))
            {
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        Header = "Rad nedjeljom",
                        Width = 70,
                        ExcelWidth = 9,
                        DataMemberBinding = "Sunday",
                        ExcelIsSumColumn = true,
                        ExcelIsNumberColumn = true
                    }
                );
            }
            // Vrijeme noćnog rada
            if (AppParameter.GetBitValue(AppParameterCode.NightShiftColumn))
            {
                // The header speaks of night work, but the column binds to the row property
                // "Night", so the row type must expose that exact name.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        Header = "Noćni rad",
                        Width = 70,
                        ExcelWidth = 8,
                        DataMemberBinding = "Night",
                        ExcelIsSumColumn = true,
                        ExcelIsNumberColumn = true
                    }
                );
            }

            // Vrijeme pripravnosti
            if (AppParameter.GetBitValue(AppParameterCode.StandbyTimeColumn))
            {
                // Standby is the last of the optional fixed columns and binds to StandbyTime; it
                // comes before all the dynamic per-type columns.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        Header = "Pripravnost",
                        Width = 80,
                        ExcelWidth = 8,
                        DataMemberBinding = "StandbyTime",
                        ExcelIsSumColumn = true,
                        ExcelIsNumberColumn = true
                    }
                );
            }

            // Polja za pauzni/bolovanje/godišnji odmor/itd
            int index = 0;
            // One column per workday absence type, in the order GetWorkdayAbsenceTypes returns
            // them. The header is the type's name, so renaming a type renames its column.
            foreach (var workdayAbsenceType in workdayService.GetWorkdayAbsenceTypes(false))
            {
                // The definition is created before the filter check, but it is only bound and
                // added if the type passes, so a skipped type leaves no column behind.
                var nameColumnDefinition = new GridViewColumnDefinition
                {
                    Header = workdayAbsenceType.Name,
                    Width = 90,
                    ExcelWidth = 8
                };

                // Types with codes "2", "3" and "4" each have their own AppParameter bit and are
                // dropped when that bit is off; any other code is always shown. Codes are compared
                // as exact strings, so a code such as "02" is not treated as "2".
                if (
                    // Odsustvo je pauzni izlaz i kolona nije postavljena da se prikazuje
                    (workdayAbsenceType.Code == "2" && !AppParameter.GetBitValue(AppParameterCode.BreakOutsColumn)) ||
                    // Odsustvo je službeni izlaz i kolona nije postavljena da se prikazuje
                    (workdayAbsenceType.Code == "3" && !AppParameter.GetBitValue(AppParameterCode.BusinessOutsColumn)) ||
                    // Odsustvo je privatni izlaz i kolona nije postavljena da se prikazuje
                    (workdayAbsenceType.Code == "4" && !AppParameter.GetBitValue(AppParameterCode.PrivateOutsColumn))
                )
                {
                    // The skip happens before index is incremented, so hidden types do not use up
                    // a position in the bindings.
                    continue;
                }

                // index grows only for shown types, so the bindings have no gaps. Example: types
                // coded 1, 2, 3, 4 in that order with the break-out bit off give
                // WorkdayAbsences[0] for code 1, [1] for code 3 and [2] for code 4. The row's
                // WorkdayAbsences must hold values for the shown types only, in the same order.
                nameColumnDefinition.DataMemberBinding = $"WorkdayAbsences[{index++}]";
                // The Excel flags are set only after the filter, on the same path as the binding,
                // so every added workday absence column is both summed and numeric.
                nameColumnDefinition.ExcelIsSumColumn = true;
                nameColumnDefinition.ExcelIsNumberColumn = true;
                definitions.Add(nameColumnDefinition);
            }

            // Polja za odsustva
            index = 0;
            // index restarts at 0 because these columns bind to a separate Absences collection.
            // Each active absence type gets one column, in the order the service returns them.
            foreach (var absenceType in absenceService.GetActiveAbsenceTypes(false))
            {
                // The post-increment inside the initializer yields 0, 1, 2 and so on in loop
                // order. With no filter in this loop, column k of this group reads Absences[k].
                var nameColumnDefinition = new GridViewColumnDefinition
                {
                    Header = absenceType.Name,
                    Width = 90,
                    ExcelWidth = 10,
                    DataMemberBinding = $"Absences[{index++}]"
                };

                // Like the workday absence columns, each absence column is summed and treated as a
                // number in Excel.
                nameColumnDefinition.ExcelIsSumColumn = true;
                nameColumnDefinition.ExcelIsNumberColumn = true;
                definitions.Add(nameColumnDefinition);
            }

            // Polja za šifre
            index = 0;
            // Work codes follow the same pattern: index restarts, and each code from
            // GetAllWorkCodes gets a WorkPerCodes[i] column in the order returned.
            foreach (var workCode in workCodeService.GetAllWorkCodes())
            {
                // Work code columns are narrower on screen (70) than absence columns (90) but have
                // the same Excel width (10).
                var nameColumnDefinition = new GridViewColumnDefinition
                {
                    Header = workCode.Name,
                    Width = 70,
                    ExcelWidth = 10,
                    DataMemberBinding = $"WorkPerCodes[{index++}]"
                };
                nameColumnDefinition.ExcelIsSumColumn = true;
                nameColumnDefinition.ExcelIsNumberColumn = true;
                definitions.Add(nameColumnDefinition);
            }

            // Prekovremeni rad
            if (AppParameter.GetBitValue(AppParameterCode.OvertimeColumn))
            {
                // When enabled, overtime is always the last column, after every dynamic column, so
                // its position depends on how many absence types and work codes exist at build
                // time.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        Header = "Prekovremenog rada",
                        Width = 115,
                        ExcelWidth = 8,
                        DataMemberBinding = "Overtime",
                        ExcelIsSumColumn = true,
                        ExcelIsNumberColumn = true
                    }
                );
            }

            // The column count varies: 4 or 5 fixed columns, up to 5 optional ones, then one per
            // shown workday absence type, active absence type and work code, and finally the
            // optional overtime column.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za izvještaj o odsustvima
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetAbsencesColumnDefinitions()
        {
            // The absences layout has one absence per row, with its type, start, end, day count
            // and description after the identifying columns.
            var definitions = new List<GridViewColumnDefinition>
            {
                // Broj odjela
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra odjela",
                    Width = 70,
                    ExcelWidth = 11,
                    DataMemberBinding = "DepartmentDesignation"
                },
                // Šifra zaposlenika
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra zaposlenika",
                    Width = 80,
                    ExcelWidth = 11,
                    DataMemberBinding = "EmployeeId"
                }
            };

            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // The optional PersonId column sits in third place here as well, so the type, date
                // and description columns move right when the flag is on.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }

            // The name binds to EmployeeFullName rather than FullName, so the row type for this
            // report must expose that property name.
            definitions.AddRange(new List<GridViewColumnDefinition>
            {
                // Ime i prezime
                new GridViewColumnDefinition
                {
                    // Name and absence type are exported as text; their Excel width of 22 matches
                    // the name column of the daily layout.
                    ExcelColumnFormat = "@",
                    Header = "Ime i prezime",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "EmployeeFullName"
                },
                // Vrsta odsustva
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Vrsta odsustva",
                    Width = 100,
                    ExcelWidth = 22,
                    DataMemberBinding = "AbsenceType"
                },
                // Početak odsustva
                new GridViewColumnDefinition
                {
                    Header = "Početak odsustva",
                    Width = 120,
                    ExcelWidth = 11,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "StartDt"
                },
                // Kraj odsustva
                new GridViewColumnDefinition
                {
                    Header = "Kraj odsustva",
                    Width = 120,
                    ExcelWidth = 11,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "EndDt"
                },
                // Ukupno dana odsustva
                new GridViewColumnDefinition
                {
                    Header = "Ukupno dana odsustva",
                    Width = 100,
                    ExcelWidth = 8,
                    DataMemberBinding = "TotalAbsenceDays"
                },
                // Opis odsustva
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Opis odsustva",
                    Width = 500,
                    ExcelWidth = 50,
                    DataMemberBinding = "Description"
                }
            });

            // Start and end use dateTimeFormatString with ExcelWidth 11, narrower than the 16 the
            // monthly layouts give the same format. TotalAbsenceDays is not marked for summing.
            // The layout returns 8 columns, or 9 with PersonId.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za izvještaj o neevidentiranim odsustvima
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetNonRecordedAbsencesColumnDefinitions()
        {
            // The non-recorded absences layout lists employee, shift, date and weekday name after
            // the usual identifying columns. It reads only AppData.IncludePersonId.
            var definitions = new List<GridViewColumnDefinition>
            {
                // Broj odjela
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra odjela",
                    Width = 70,
                    ExcelWidth = 11,
                    DataMemberBinding = "DepartmentDesignation"
                },
                // Šifra zaposlenika
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra zaposlenika",
                    Width = 80,
                    ExcelWidth = 11,
                    DataMemberBinding = "EmployeeId"
                }
            };

            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // Same PersonId insertion as in the other employee layouts, directly after
                // EmployeeId.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }

            definitions.AddRange(new List<GridViewColumnDefinition>
            {
                // Ime i prezime
                new GridViewColumnDefinition
                {
                    // Unlike the name columns of the daily and absences layouts, this one sets no
                    // text format for Excel. Like the absences layout, it binds to
                    // EmployeeFullName.
                    Header = "Ime i prezime",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "EmployeeFullName"
                },
                // Smjena
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Smjena",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "Shift"
                },
                // Datum
                new GridViewColumnDefinition
                {
                    Header = "Datum",
                    Width = 80,
                    ExcelWidth = 10,
                    DataMemberBinding = "Date"
                },
                // Dan
                new GridViewColumnDefinition
                {
                    Header = "Dan",
                    Width = 100,
                    ExcelWidth = 10,
                    DataMemberBinding = "WeekdayName"
                }
            });

            // Returns 7 columns, or 8 with PersonId. None of them is marked for summing.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za izvještaj o rasporedu smjena
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetShiftSchedulesColumnDefinitions()
        {
            // The shift schedule layout is a grid of employees against day numbers, filled one Add
            // call at a time so the order of the calls is the column order.
            var definitions = new List<GridViewColumnDefinition>();
            var workCodeService = new WorkCodeServices();
            // The work codes are read only to choose the day column width; their contents do not
            // appear in any column definition.
            var globalWorkCodes = workCodeService.GetAllWorkCodes();
            int dayColumnWidth = 30;
            int dayColumnExcelWidth = 5;
            // With zero or one work code a day cell is 30 wide on screen and 5 in Excel; with two
            // or more it is 60 and 10. Count() may enumerate the returned sequence.
            if (globalWorkCodes.Count() > 1)
            {
                dayColumnWidth = 60;
                dayColumnExcelWidth = 10;
            }

            // Redni broj
            definitions.Add(new GridViewColumnDefinition
            {
                ExcelColumnFormat = "@",
                Header = "Redni broj",
                Width = 50,
                ExcelWidth = 6,
                DataMemberBinding = "OrdinalNumber"
            });
            // Šifra zaposlenika
            definitions.Add(new GridViewColumnDefinition
            {
                ExcelColumnFormat = "@",
                Header = "Šifra zaposlenika",
                Width = 80,
                ExcelWidth = 10,
                DataMemberBinding = "EmployeeId"
            });
            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // The optional PersonId column, placed between the employee code and the name as
                // elsewhere.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }
            // Zaposlenik
            definitions.Add(new GridViewColumnDefinition
            {
                ExcelColumnFormat = "@",
                Header = "Zaposlenik",
                Width = 150,
                ExcelWidth = 22,
                DataMemberBinding = "FullName"
            });
            // Dani
            for (int i = 0; i < 31; i++)
            {
                // There are always 31 day columns whatever the month, headed "1" to "31" and bound
                // to ShiftSchedule[0] to ShiftSchedule[30]. Column i + 1 reads element i, and
                // every day cell is exported as text.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = $"{(i + 1)}",
                        Width = dayColumnWidth,
                        ExcelWidth = dayColumnExcelWidth,
                        DataMemberBinding = "ShiftSchedule[" + i + "]"
                    }
                );
            }

            // Returns 34 columns, or 35 with PersonId. None of them is marked for summing.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za izvještaj o odsustvima u radnom danu
        /// </summary>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetWorkdayAbsencesColumnDefinitions()
        {
            // The workday absences layout has one row per absence within a shift, with its type,
            // start, end and duration after the identifying columns.
            var definitions = new List<GridViewColumnDefinition>
            {
                // Broj odjela
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra odjela",
                    Width = 70,
                    ExcelWidth = 11,
                    DataMemberBinding = "DepartmentDesignation"
                },
                // Šifra zaposlenika
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Šifra zaposlenika",
                    Width = 80,
                    ExcelWidth = 11,
                    DataMemberBinding = "EmployeeId"
                }
            };

            // Kolona ID Osobe
            if (AppData.IncludePersonId)
            {
                // The PersonId column is added only when the flag is on, and it shifts everything
                // after it by one position.
                definitions.Add(
                    new GridViewColumnDefinition
                    {
                        ExcelColumnFormat = "@",
                        Header = "ID Osobe",
                        Width = 100,
                        ExcelWidth = 15,
                        DataMemberBinding = "PersonId"
                    }
                );
            }

            // As in the non-recorded layout, the name binds to EmployeeFullName and is not forced
            // to text, while the shift and absence type are.
            definitions.AddRange(new List<GridViewColumnDefinition>
            {
                // Ime i prezime
                new GridViewColumnDefinition
                {
                    // Unlike the daily layout, this name column sets no ExcelColumnFormat.
                    Header = "Ime i prezime",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "EmployeeFullName"
                },
                // Smjena
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Smjena",
                    Width = 150,
                    ExcelWidth = 22,
                    DataMemberBinding = "Shift"
                },
                // Vrsta odsustva
                new GridViewColumnDefinition
                {
                    ExcelColumnFormat = "@",
                    Header = "Vrsta odsustva",
                    Width = 100,
                    ExcelWidth = 17,
                    DataMemberBinding = "AbsenceType"
                },
                // Početak odsustva
                new GridViewColumnDefinition
                {
                    Header = "Početak odsustva",
                    Width = 120,
                    ExcelWidth = 17,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "StartDt"
                },
                // Kraj odsustva
                new GridViewColumnDefinition
                {
                    Header = "Kraj odsustva",
                    Width = 120,
                    ExcelWidth = 17,
                    DataFormatString = dateTimeFormatString,
                    DataMemberBinding = "EndDt"
                },
                // Trajanje
                new GridViewColumnDefinition
                {
                    Header = "Trajanje",
                    Width = 70,
                    ExcelWidth = 8,
                    DataMemberBinding = "Duration",
                    ExcelIsSumColumn = true
                }
            });

            // Duration is the only column marked for summing. The layout returns 8 columns, or 9
            // with PersonId.
            return definitions;
        }

        /// <summary>
        /// Vraća listu polja za svaki tip izvještaja
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        public static List<GridViewColumnDefinition> GetColumnDefinitions(string reportType)
        {
            // This empty list is always replaced, because every branch, including default, assigns
            // the result of one of the builders.
            List<GridViewColumnDefinition> definitions = new List<GridViewColumnDefinition>();

            // The switch compares the string with the ReportType constants by exact,
            // case-sensitive equality. A value that matches none of them, null included, goes to
            // the daily layout.
            switch (reportType)
            {
                // Each case calls exactly one builder, so the returned list carries whatever flags
                // and parameters that builder reads at the moment of the call.
                case ReportType.Periodic:
                    definitions = GetPeriodicColumnDefinitions();
                    break;
                case ReportType.MonthlyRS:
                    definitions = GetMonthlyRSColumnDefinitions();
                    break;
                case ReportType.MonthlyFBiH:
                    definitions = GetMonthlyFBiHColumnDefinitions();
                    break;
                // Only the monthly layout queries absence types and work codes through services,
                // so this branch does the most work per call.
                case ReportType.Monthly:
                    definitions = GetMonthlyColumnDefinitions();
                    break;
                case ReportType.Absences:
                    definitions = GetAbsencesColumnDefinitions();
                    break;
                case ReportType.NonRecordedAbsences:
                    definitions = GetNonRecordedAbsencesColumnDefinitions();
                    break;
                case ReportType.ShiftSchedules:
                    definitions = GetShiftSchedulesColumnDefinitions();
                    break;
                case ReportType.WorkdayAbsences:
                    definitions = GetWorkdayAbsencesColumnDefinitions();
                    break;
                case ReportType.Overtime:
                    definitions = GetOvertimeColumnDefinitions();
                    break;
                // The daily layout is reached only through default, so an unrecognised report type
                // gets daily columns rather than an error.
                default:
                    definitions = GetDailyColumnDefinitions();
                    break;
            }

            // Returns the builder's own new list, so callers can change it without affecting later
            // calls.
            return definitions;
        }
    }
}
