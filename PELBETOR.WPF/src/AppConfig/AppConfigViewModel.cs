/*
 * Backs the system settings screen. Settings are held as plain properties that UpdateView loads
 * from AppParameter records and from the workday service, then rebinds the view to this instance.
 * Save checks the night shift window first, writes every setting through one reused parameter
 * model, then reloads the screen from storage. Backup and restore pick a file through standard
 * file dialogs, hand it to Backuper, and report the integer result in an alert; a restore also
 * asks for confirmation and reloads the screen. Night shift times are stored as total minutes in a
 * decimal value and converted back into a TimeSpan on load.
 */
using PELBETOR.Core.Modules;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using PELBETOR.Core.Modules.Workdays;
using System.Linq;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.WPF.Controls.AbsenceTypes;

namespace PELBETOR.WPF.Controls.AppConfig
{
    public class AppConfigViewModel : ViewModelBase, IModelControl
    {
        private IWorkdayServices workdayServices;
        private AppConfigView appConfigView;
        /// <summary>
        /// Backing fields, so the setters below can run validation on every assignment.
        /// </summary>
        private TimeSpan nightShiftStartTime, nightShiftEndTime;
        private string validation;
        /// <summary>
        /// Shared by the backup save dialog and the restore open dialog, so both list only .bak
        /// files.
        /// </summary>
        private const string BackupFilter = "Rezervna kopija (*.bak)|*.bak";
        public string Title { get; set; }
        public bool IsBusy { get; set; }
        public string Status { get; set; }

        // header columns
        public bool ShowWorkOnHoliday { get; set; }
        public bool ShowWorkOnSaturday { get; set; }
        public bool ShowWorkOnSunday { get; set; }
        public bool ShowNightShift { get; set; }
        public bool ShowStandbyTime { get; set; }
        public bool ShowBreakOuts { get; set; }
        public bool ShowBusinessOuts { get; set; }
        public bool ShowPrivateOuts { get; set; }
        public bool ShowOvertime { get; set; }

        /// <summary>
        /// Each label is stored in the StringValue of the same parameter record whose BitValue
        /// holds the matching Show flag, so one record carries both column settings.
        /// </summary>
        public string WorkOnHolidayDesignation { get; set; }
        public string WorkOnSaturdayDesignation { get; set; }
        public string WorkOnSundayDesignation { get; set; }
        public string NightShiftDesignation { get; set; }
        public string StandbyTimeDesignation { get; set;}
        public string BreakOutsDesignation { get; set; }
        public string BusinessOutsDesignation { get; set; }
        public string PrivateOutsDesignation { get; set; }
        public string OvertimeDesignation { get; set; }

        // app properties
        public int UdpPort { get; set; }
        public string CompanyName { get; set; }
        public string SystemPassword { get; set; }
        public bool DeleteLogsAfterDownload { get; set; }
        public bool DeletePhotosAfterDownload { get; set; }
        public bool DisableRecalculate{ get; set; }
        public bool DisableWorkdayAdd { get; set; }
        public bool DisableWorkdayUpdate { get; set; }
        public bool EnableEmployeeDeleting { get; set; }
        /// <summary>
        /// Expected to be one of DownloadIntervals; UpdateView replaces any stored value below 5
        /// with the first list entry.
        /// </summary>
        public int DownloadLogsInterval { get; set; }
        public List<int> DownloadIntervals { get; set; }
        public bool IsBreakOutWorkTimePart { get; set; }
        public bool IsPrivateOutWorkTimePart { get; set; }
        /// <summary>
        /// Every assignment, including the one in UpdateView, reruns validation and updates the
        /// Validation text.
        /// </summary>
        public TimeSpan NightShiftStartTime
        {
            get
            {
                return nightShiftStartTime;
            }
            set
            {
                nightShiftStartTime = value;
                ValidateNightShiftStart();
            }
        }
        /// <summary>
        /// Shares the single Validation text with the start time, so whichever validation runs last
        /// decides what is shown.
        /// </summary>
        public TimeSpan NightShiftEndTime
        {
            get
            {
                return nightShiftEndTime;
            }
            set
            {
                nightShiftEndTime = value;
                ValidateNightShiftEnd();
            }
        }
        /// <summary>
        /// The only property here that raises a change notification, so the message updates on
        /// screen without a rebind.
        /// </summary>
        public string Validation
        {
            get
            {
                return validation;
            }
            set
            {
                validation = value;
                OnPropertyChanged("Validation");
            }
        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand BackupCommand { get; set; }
        /// <summary>
        /// Asks first, since the backup replaces all data, then reloads the screen from it.
        /// </summary>
        public DelegateCommand RestoreCommand { get; set; }

        /// <summary>
        /// Creates the view and services but loads no data; UpdateView must run before the screen
        /// shows stored values.
        /// </summary>
        public AppConfigViewModel()
        {
            Title = "Sistemska podešavanja";
            DownloadIntervals = new List<int> { 5, 10, 15, 30, 60 };
            SaveCommand = new DelegateCommand(OnSaveExecuted);
            BackupCommand = new DelegateCommand(OnBackupExecuted);
            RestoreCommand = new DelegateCommand(OnRestoreExecuted);
            workdayServices = new WorkdayServices();
            appConfigView = new AppConfigView();
        }

        public UserControl UserInterface
        {
            get
            {
                return appConfigView;
            }
        }

        /// <summary>
        /// Bounds are inclusive, 1200 to 1439 minutes. Example: 21:30 gives 1290 and passes.
        /// TotalMinutes keeps seconds, so 23:59:30 gives 1439.5 and fails.
        /// </summary>
        private bool ValidateNightShiftStart()
        {
            // night shift start must be between [20:00 - 23:59]
            decimal totalMinutes = GetTotalMinutesValueFromTimeSpan(NightShiftStartTime);
            if (totalMinutes < 20 * 60 || totalMinutes > 23 * 60 + 59)
            {
                Validation = "Početak noćnog rada mora biti između 20:00 i 23:59";
                return false;
            }
            else
            {
                Validation = "";
                return true;
            }
        }

        /// <summary>
        /// Inclusive bounds of 240 to 480 minutes. Example: 06:15 gives 375 and passes, while
        /// 08:00:30 gives 480.5 and fails.
        /// </summary>
        private bool ValidateNightShiftEnd()
        {
            // night shift end must be between [04:00 - 08:00]
            decimal totalMinutes = GetTotalMinutesValueFromTimeSpan(NightShiftEndTime);
            if (totalMinutes < 4 * 60 || totalMinutes > 8 * 60)
            {
                Validation = "Završetak noćnog rada mora biti između 04:00 i 08:00";
                return false;
            }
            else
            {
                Validation = "";
                return true;
            }
        }

        private void OnSaveExecuted(object parameter)
        {
            // Rechecked here because the setters only report problems; an out-of-range time stops
            // the save before any setting is written.
            if (!ValidateNightShiftStart() || !ValidateNightShiftEnd())
                return;

            // One instance is reused for every call. Each block sets Code and the value fields
            // before its call. The first two blocks set only StringValue, so their bit and decimal
            // fields hold whatever the new model starts with.
            AppParameterModel param = new AppParameterModel();

            // save company name
            param.Code = AppParameterCode.CompanyName;
            param.StringValue = CompanyName;
            AppParameter.SetAppParameter(param);

            // save system password
            param.Code = AppParameterCode.SystemPassword;
            param.StringValue = SystemPassword;
            AppParameter.SetAppParameter(param);

            // save disable recalculate
            param.Code = AppParameterCode.DisableRecalculate;
            param.StringValue = "";
            param.BitValue = DisableRecalculate;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save disable workday add
            param.Code = AppParameterCode.DisableWorkdayAdd;
            param.StringValue = "";
            param.BitValue = DisableWorkdayAdd;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save disable workday update
            param.Code = AppParameterCode.DisableWorkdayUpdate;
            param.StringValue = "";
            param.BitValue = DisableWorkdayUpdate;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save enable employee deleting
            param.Code = AppParameterCode.EnableEmployeeDeleting;
            param.StringValue = "";
            param.BitValue = EnableEmployeeDeleting;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save download interval
            param.Code = AppParameterCode.DownloadInterval;
            param.StringValue = "";
            param.BitValue = false;
            param.DecimalValue = DownloadLogsInterval;
            AppParameter.SetAppParameter(param);

            // save set udp port
            param.Code = AppParameterCode.UdpPort;
            param.StringValue = "";
            param.BitValue = false;
            param.DecimalValue = UdpPort;
            AppParameter.SetAppParameter(param);

            // save delete logs after download
            param.Code = AppParameterCode.DeleteLogsAfterDownload;
            param.StringValue = "";
            param.BitValue = DeleteLogsAfterDownload;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save delete photos after download
            param.Code = AppParameterCode.DeletePhotosAfterDownload;
            param.StringValue = "";
            param.BitValue = DeletePhotosAfterDownload;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save night shift start time/end time
            param.Code = AppParameterCode.NightShiftStartTotalMinutes;
            param.StringValue = "";
            param.BitValue = false;
            // Stored as total minutes, e.g. 22:00 is saved as 1320.
            param.DecimalValue = GetTotalMinutesValueFromTimeSpan(NightShiftStartTime);
            AppParameter.SetAppParameter(param);
            param.Code = AppParameterCode.NightShiftEndTotalMinutes;
            param.StringValue = "";
            param.BitValue = false;
            param.DecimalValue = GetTotalMinutesValueFromTimeSpan(NightShiftEndTime);
            AppParameter.SetAppParameter(param);

            // save outs in work time part
            workdayServices.SetWorkdayAbsenceTypeForWorkTimePart(AbsenceTypeCode.Out, IsBreakOutWorkTimePart);
            workdayServices.SetWorkdayAbsenceTypeForWorkTimePart(AbsenceTypeCode.OutPrivate, IsPrivateOutWorkTimePart);

            // save work on Holiday column
            param.Code = AppParameterCode.WorkOnHolidayColumn;
            param.StringValue = WorkOnHolidayDesignation;
            param.BitValue = ShowWorkOnHoliday;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save work on Saturday column
            param.Code = AppParameterCode.WorkOnSaturdayColumn;
            param.StringValue = WorkOnSaturdayDesignation;
            param.BitValue = ShowWorkOnSaturday;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save work on Sunday column
            param.Code = AppParameterCode.WorkOnSundayColumn;
            param.StringValue = WorkOnSundayDesignation;
            param.BitValue = ShowWorkOnSunday;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save night shift column
            param.Code = AppParameterCode.NightShiftColumn;
            param.StringValue = NightShiftDesignation;
            param.BitValue = ShowNightShift;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save standby time column
            param.Code = AppParameterCode.StandbyTimeColumn;
            param.StringValue = StandbyTimeDesignation;
            param.BitValue = ShowStandbyTime;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save break outs column
            param.Code = AppParameterCode.BreakOutsColumn;
            param.StringValue = BreakOutsDesignation;
            param.BitValue = ShowBreakOuts;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save business outs column
            param.Code = AppParameterCode.BusinessOutsColumn;
            param.StringValue = BusinessOutsDesignation;
            param.BitValue = ShowBusinessOuts;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save private outs column
            param.Code = AppParameterCode.PrivateOutsColumn;
            param.StringValue = PrivateOutsDesignation;
            param.BitValue = ShowPrivateOuts;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // save overtime column
            param.Code = AppParameterCode.OvertimeColumn;
            param.StringValue = OvertimeDesignation;
            param.BitValue = ShowOvertime;
            param.DecimalValue = 0;
            AppParameter.SetAppParameter(param);

            // Rereads everything from storage and rebinds, so the screen shows what was persisted
            // rather than what was typed.
            UpdateView();
        }

        private void OnBackupExecuted(object parameter)
        {
            // Offers a default file name; the backup runs only if the user confirms the dialog.
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = BackupFilter, FileName = "PELBETORDb.bak" };
            // ShowDialog returns a nullable bool; null and false both count as cancel.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                ShowBackupRestoreResult(Backuper.Backup(dialog.FileName), PELBETOR.Core.Properties.Resources.BackupRestoreDataNotExported);
            }
        }

        private void OnRestoreExecuted(object parameter)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = BackupFilter };
            // The && short-circuits, so the replace-all confirmation appears only after a file is
            // chosen, and restore runs only if both dialogs are accepted.
            if (dialog.ShowDialog().GetValueOrDefault() && new SolvatorDialog("Vraćanje rezervne kopije...",
                "Svi trenutni podaci biće zamijenjeni podacima iz rezervne kopije.\n\nDa li ste sigurni da želite da vratite rezervnu kopiju?").ShowDialog().GetValueOrDefault())
            {
                ShowBackupRestoreResult(Backuper.Restore(dialog.FileName), PELBETOR.Core.Properties.Resources.BackupRestoreDataNotImported);
                // Reloads whether or not the restore succeeded, so the screen matches whatever
                // data is now stored.
                UpdateView();
            }
        }

        /// <summary>
        /// Backuper's result: 1 done, 0 path not valid, -1 not exported or imported, -2 not a backup
        /// of this database.
        /// </summary>
        private void ShowBackupRestoreResult(int result, string failed)
        {
            // Only a result of 1 gets the success header; every other value is shown as an error.
            // For content, 0 and -2 have their own messages, and any other value, such as -1,
            // shows the caller's failure text, which differs for backup and restore.
            RadWindow.Alert(new DialogParameters
            {
                Header = result == 1 ? PELBETOR.Core.Properties.Resources.BackupRestoreSuccessfulyTitle : "Greška",
                Content = result == 1 ? PELBETOR.Core.Properties.Resources.BackupRestoreSuccessfuly
                    : result == 0 ? PELBETOR.Core.Properties.Resources.BackupRestoreValidatePath
                    : result == -2 ? PELBETOR.Core.Properties.Resources.BackupRestoreIncompatible : failed,
                OkButtonContent = "U redu"
            });
        }

        public void UpdateView()
        {
            CompanyName = GetStringValueFromParam(AppParameter.GetAppParameter(AppParameterCode.CompanyName));
            SystemPassword = GetStringValueFromParam(AppParameter.GetAppParameter(AppParameterCode.SystemPassword));
            // The cast drops any fraction of the stored decimal.
            DownloadLogsInterval = (int)AppParameter.GetDecimalValue(AppParameterCode.DownloadInterval);
            // Example: a stored 0 becomes 5, the first list entry; values of 5 or more are kept
            // even if they are not in the list.
            if (DownloadLogsInterval < 5)
                DownloadLogsInterval = DownloadIntervals.FirstOrDefault();
            UdpPort = (int)AppParameter.GetDecimalValue(AppParameterCode.UdpPort);
            EnableEmployeeDeleting = AppParameter.GetBitValue(AppParameterCode.EnableEmployeeDeleting);
            DisableRecalculate = AppParameter.GetBitValue(AppParameterCode.DisableRecalculate);
            DisableWorkdayAdd = AppParameter.GetBitValue(AppParameterCode.DisableWorkdayAdd);
            DisableWorkdayUpdate = AppParameter.GetBitValue(AppParameterCode.DisableWorkdayUpdate);
            DeleteLogsAfterDownload = AppParameter.GetBitValue(AppParameterCode.DeleteLogsAfterDownload);
            DeletePhotosAfterDownload = AppParameter.GetBitValue(AppParameterCode.DeletePhotosAfterDownload);


            // Assigning through the properties triggers the range checks, so an out-of-range
            // stored time shows a message as soon as the screen loads.
            NightShiftStartTime = GetTimeSpanFromTotalMinutes(AppParameter.GetDecimalValue(AppParameterCode.NightShiftStartTotalMinutes));
            NightShiftEndTime = GetTimeSpanFromTotalMinutes(AppParameter.GetDecimalValue(AppParameterCode.NightShiftEndTotalMinutes));

            // Read from the workday service, mirroring how Save writes them.
            IsBreakOutWorkTimePart = workdayServices.GetWorkdayAbsenceTypeForWorkTimePart(AbsenceTypeCode.Out);
            IsPrivateOutWorkTimePart = workdayServices.GetWorkdayAbsenceTypeForWorkTimePart(AbsenceTypeCode.OutPrivate);

            // header columns
            ShowWorkOnHoliday = AppParameter.GetBitValue(AppParameterCode.WorkOnHolidayColumn);
            ShowWorkOnSaturday = AppParameter.GetBitValue(AppParameterCode.WorkOnSaturdayColumn);
            ShowWorkOnSunday = AppParameter.GetBitValue(AppParameterCode.WorkOnSundayColumn);
            ShowNightShift = AppParameter.GetBitValue(AppParameterCode.NightShiftColumn);
            ShowStandbyTime = AppParameter.GetBitValue(AppParameterCode.StandbyTimeColumn);
            ShowBreakOuts = AppParameter.GetBitValue(AppParameterCode.BreakOutsColumn);
            ShowBusinessOuts = AppParameter.GetBitValue(AppParameterCode.BusinessOutsColumn);
            ShowPrivateOuts = AppParameter.GetBitValue(AppParameterCode.PrivateOutsColumn);
            ShowOvertime = AppParameter.GetBitValue(AppParameterCode.OvertimeColumn);

            WorkOnHolidayDesignation = AppParameter.GetStringValue(AppParameterCode.WorkOnHolidayColumn);
            WorkOnSaturdayDesignation = AppParameter.GetStringValue(AppParameterCode.WorkOnSaturdayColumn);
            WorkOnSundayDesignation = AppParameter.GetStringValue(AppParameterCode.WorkOnSundayColumn);
            NightShiftDesignation = AppParameter.GetStringValue(AppParameterCode.NightShiftColumn);
            StandbyTimeDesignation = AppParameter.GetStringValue(AppParameterCode.StandbyTimeColumn);
            BreakOutsDesignation = AppParameter.GetStringValue(AppParameterCode.BreakOutsColumn);
            BusinessOutsDesignation = AppParameter.GetStringValue(AppParameterCode.BusinessOutsColumn);
            PrivateOutsDesignation = AppParameter.GetStringValue(AppParameterCode.PrivateOutsColumn);
            OvertimeDesignation = AppParameter.GetStringValue(AppParameterCode.OvertimeColumn);

            // DataContext is set last, once all properties are filled. The properties raise no
            // change events, so the view picks up new values only when the DataContext is set;
            // clearing it first makes a reload on the same instance rebind as well.
            appConfigView.DataContext = null;
            appConfigView.DataContext = this;
        }

        private string GetStringValueFromParam(AppParameterModel param)
        {
            // A missing parameter record yields an empty string instead of null.
            return param != null ? param.StringValue : "";
        }

        private bool GetBitValueFromParam(AppParameterModel param)
        {
            // A missing record reads as false.
            return param != null ? param.BitValue : false;
        }

        private decimal GetDecimalValueFromParam(AppParameterModel param)
        {
            // A missing record reads as 0.
            return param != null ? param.DecimalValue : 0;
        }

        private decimal GetTotalMinutesValueFromTimeSpan(TimeSpan? timeSpan)
        {
            // Callers pass non-nullable TimeSpans, which convert implicitly and always have a
            // value. The -1 branch lies below both night shift ranges, so it would fail
            // validation.
            if (!timeSpan.HasValue)
                return -1;

            return (decimal)timeSpan.Value.TotalMinutes;
        }

        private TimeSpan GetTimeSpanFromTotalMinutes(decimal totalMinutes)
        {
            // The int casts drop any fraction. Example: 1290 gives 21 hours and 30 minutes. Values
            // of 1440 or more carry hours past a day, e.g. 1500 gives one day and one hour, which
            // then fails the range check.
            return new TimeSpan((int)totalMinutes / 60, (int)totalMinutes % 60, 0);
        }
    }
}
