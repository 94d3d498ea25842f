/*
 * Reads and writes named application settings that are stored as AppParam rows through the shared
 * unit of work, and passes database backup and restore calls through to that unit of work. Each
 * row holds a code together with a bit value, a decimal value and a string value, and
 * AppParameterCode holds the code strings that callers pass in. The typed getters trim the
 * argument and match it to the stored code ignoring case. They return "", 0 or false when no row
 * matches. GetAppParameter and SetAppParameter match the code exactly as it is passed.
 * SetAppParameter writes all three values from the model, inserts or updates the row, and then
 * saves.
 */
using PELBETOR.Data;
using System;
using System.Linq;

namespace PELBETOR.Core.Modules
{
    /// <summary>
    /// Code strings that callers pass to AppParameter. The exact-match methods need the same casing
    /// as the stored row.
    /// </summary>
    public sealed class AppParameterCode
    {
        public static readonly string CompanyName = "company_name";
        public static readonly string NightShiftStartTotalMinutes = "night_shift_start_total_minutes";
        public static readonly string NightShiftEndTotalMinutes = "night_shift_end_total_minutes";
        public static readonly string SystemPassword = "system_password";
        public static readonly string EnableEmployeeDeleting = "enable_employee_deleting";
        public static readonly string DisableRecalculate = "disable_recalculate";
        public static readonly string DisableWorkdayAdd = "disable_workday_add";
        public static readonly string DisableWorkdayUpdate = "disable_workday_update";
        public static readonly string DownloadInterval = "download_interval";
        public static readonly string UdpPort = "udp_port";
        public static readonly string DeleteLogsAfterDownload = "delete_logs_after_download";
        public static readonly string DeletePhotosAfterDownload = "delete_photos_after_download";
        public static readonly string WorkTimeRounding = "work_time_rounding";
        public static readonly string TimeDesignation = "time_designation";
        public static readonly string TimeSyncDateTime = "time_sync_date_time";
        public static readonly string WorkOnHolidayColumn = "work_on_holiday_column";
        public static readonly string WorkOnSaturdayColumn = "work_on_saturday_column";
        public static readonly string WorkOnSundayColumn = "work_on_sunday_column";
        public static readonly string NightShiftColumn = "night_shift_column";
        public static readonly string StandbyTimeColumn = "standby_time_column";

        public static readonly string BreakOutsColumn = "break_outs_column";
        public static readonly string BusinessOutsColumn = "business_outs_column";
        public static readonly string PrivateOutsColumn = "private_outs_column";
        public static readonly string OvertimeColumn = "overtime_column";
        public static readonly string IncludePersonId = "includePid";
        public static readonly string SubtractPauseOverrun = "subtractPauseOverrun";
    }
    /// <summary>
    /// Plain copy of one AppParam row, so that callers can read and write a setting without
    /// handling the data entity.
    /// </summary>
    public class AppParameterModel
    {
        public string Code { get; set; }
        public bool BitValue { get; set; }
        public decimal DecimalValue { get; set; }
        public string StringValue { get; set; }
    }
    public sealed class AppParameter
    {
        public static string GetStringValue(string paramCode)
        {
            // Both codes are compared lowercased, so the camel-case codes match too.
            var query = UnitOfWorkFactory.UnitOfWork.GenericRepository<AppParam>().Get(q => q.Code.ToLower() == paramCode.Trim().ToLower());
            // A missing result and a missing row both give "", so a stored empty string looks the
            // same as an absent parameter.
            if (query != null)
            {
                // If two stored codes differ only in case, both of them match, and the first row
                // returned wins.
                var entry = query.FirstOrDefault();
                if (entry != null)
                {
                    return entry.StringValue;
                }
                return "";
            }
            return "";
        }
        /// <summary>
        /// Uses the same lookup as GetStringValue, so an unset parameter reads as 0 and cannot be
        /// told apart from a stored 0.
        /// </summary>
        public static decimal GetDecimalValue(string paramCode)
        {
            var query = UnitOfWorkFactory.UnitOfWork.GenericRepository<AppParam>().Get(q => q.Code.ToLower() == paramCode.Trim().ToLower());
            if (query != null)
            {
                var entry = query.FirstOrDefault();
                if (entry != null)
                {
                    return entry.DecimalValue;
                }
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// An absent row reads as false, so a flag that was never saved behaves as switched off.
        /// </summary>
        public static bool GetBitValue(string paramCode)
        {
            var query = UnitOfWorkFactory.UnitOfWork.GenericRepository<AppParam>().Get(q => q.Code.ToLower() == paramCode.Trim().ToLower());
            if (query != null)
            {
                var entry = query.FirstOrDefault();
                if (entry != null)
                {
                    return entry.BitValue;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Unlike the typed getters, this compares the code as passed, without trimming or
        /// lowercasing. It returns null when no row matches, so callers must check the result.
        /// </summary>
        public static AppParameterModel GetAppParameter(string paramCode)
        {
            var query = UnitOfWorkFactory.UnitOfWork.GenericRepository<AppParam>().Get(q => q.Code == paramCode);
            var row = query.FirstOrDefault();
            if (row != null)
            {
                var item = new AppParameterModel();
                item.Code = row.Code;
                item.BitValue = row.BitValue;
                item.DecimalValue = row.DecimalValue;
                // A stored null string value, as a pure bit or decimal parameter has, stays null.
                item.StringValue = row.StringValue?.Trim();
                return item;
            }
            return null;
        }
        /// <summary>
        /// Overwrites all three values. A model that sets only one of them therefore writes the
        /// defaults for the others: false, 0 and null.
        /// </summary>
        public static void SetAppParameter(AppParameterModel param)
        {
            var uow = UnitOfWorkFactory.UnitOfWork;
            var query = uow.GenericRepository<AppParam>().Get(q => q.Code == param.Code);
            var row = query.FirstOrDefault();
            // The lookup is exact, so a code that differs from a stored one only in case gets a
            // row of its own.
            if (row == null)
            {
                row = new AppParam();
                row.Code = param.Code;
            }
            row.BitValue = param.BitValue;
            row.DecimalValue = param.DecimalValue;
            row.StringValue = param.StringValue;
            // An empty key marks a row that was not loaded from the store, so it gets a new key
            // and is inserted instead of updated.
            if (row.AppParam_PK == Guid.Empty)
            {
                row.AppParam_PK = Guid.NewGuid();
                uow.GenericRepository<AppParam>().Insert(row);
            }
            else
            {
                uow.GenericRepository<AppParam>().Update(row);
            }
            // Nothing is stored until this save runs, and it commits the insert or the update.
            uow.Save();
        }
    }

    /// <summary>
    /// Hands the given file path to the unit of work and returns its integer result unchanged. The
    /// meaning of that result is decided there.
    /// </summary>
    public sealed class Backuper
    {
        public static int Backup(string path)
        {
            PELBETOR.Data.IUnitOfWork uow = PELBETOR.Data.UnitOfWorkFactory.UnitOfWork;
            return uow.Backup(path);
        }
        public static int Restore(string path)
        {
            PELBETOR.Data.IUnitOfWork uow = PELBETOR.Data.UnitOfWorkFactory.UnitOfWork;
            return uow.Restore(path);
        }
    }
}
