/*
 * Builds the ribbon's list of modules and reports and opens them in the host view. Each entry
 * carries an Open function; opening an entry runs it, refreshes the returned module with
 * UpdateView and publishes it as CurrentModule. Module view models are created on first use and
 * kept in a dictionary by type, so reopening returns the same instance. All report entries share
 * one reports view model, which each entry switches to its own report type before it is shown.
 */
using PELBETOR.Core.Modules;
using PELBETOR.WPF.Controls;
using PELBETOR.WPF.Controls.AbsenceTypes;
using PELBETOR.WPF.Controls.Absences;
using PELBETOR.WPF.Controls.AppConfig;
using PELBETOR.WPF.Controls.AppLogs;
using PELBETOR.WPF.Controls.Departments;
using PELBETOR.WPF.Controls.Employees;
using PELBETOR.WPF.Controls.Holidays;
using PELBETOR.WPF.Controls.Home;
using PELBETOR.WPF.Controls.Reports;
using PELBETOR.WPF.Controls.ShiftSchedule;
using PELBETOR.WPF.Controls.Shifts;
using PELBETOR.WPF.Controls.StandbyTime;
using PELBETOR.WPF.Controls.TerminalLogs;
using PELBETOR.WPF.Controls.Terminals;
using PELBETOR.WPF.Controls.Users;
using PELBETOR.WPF.Controls.WorkCodes;
using PELBETOR.WPF.Controls.Workdays;
using PELBETOR.WPF.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.ViewModels
{
    /// <summary>
    /// One button of the ribbon: a module, or one report of the reports module.
    /// </summary>
    public class ModuleItem
    {
        /// <summary>
        /// The ribbon group the entry belongs to, such as Evidencija or Izvještaji.
        /// </summary>
        public string Group { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Returns the module to show, or null when it may not be opened.
        /// </summary>
        public Func<IModelControl> Open { get; set; }
    }

    /// <summary>
    /// View model of PELBETORView, the host of the modules: it lists them for the ribbon, creates
    /// each module's view model when it is first opened and keeps it, and reloads a module's data
    /// every time it is opened.
    /// </summary>
    public class PELBETORViewModel : ViewModelBase
    {
        /// <summary>
        /// One view model per type for the life of this host; GetModule fills it lazily.
        /// </summary>
        private readonly Dictionary<Type, IModelControl> modules = new Dictionary<Type, IModelControl>();

        public IEnumerable<ModuleItem> Modules { get; }
        public IModelControl CurrentModule { get; private set; }
        public DelegateCommand OpenModuleCommand { get; }

        public PELBETORViewModel()
        {
            // The command parameter must be a ModuleItem, normally one of the items in Modules.
            OpenModuleCommand = new DelegateCommand(parameter => OpenModule((ModuleItem)parameter));
            // Built with Module for plain modules and Report for report types; each Open runs only
            // when its entry is opened, not here.
            Modules = new List<ModuleItem>
            {
                Module<HomeViewModel>("Početna", "Početna strana"),
                Module<EmployeesViewModel>("Evidencija", "Zaposlenici"),
                Module<DepartmentsViewModel>("Evidencija", "Odjeli"),
                Module<ShiftsViewModel>("Evidencija", "Smjene"),
                Module<ShiftSchedulesViewModel>("Evidencija", "Raspored smjena"),
                Module<HolidaysViewModel>("Evidencija", "Neradni dani"),
                Module<AbsenceTypesViewModel>("Evidencija", "Vrste odsustva"),
                Module<AbsencesViewModel>("Evidencija", "Odsustva"),
                Module<StandbyTimeViewModel>("Evidencija", "Pripravnosti"),
                Module<WorkCodesViewModel>("Evidencija", "Vrste rada"),
                Module<WorkdaysViewModel>("Evidencija", "Radni dani"),
                Report(ReportType.Daily, "Dnevni izvještaj"),
                Report(ReportType.Periodic, "Periodični izvještaj"),
                Report(ReportType.Monthly, "Mjesečni izvještaj"),
                Report(ReportType.MonthlyFBiH, "Mjesečni izvještaj - FBiH"),
                Report(ReportType.MonthlyRS, "Mjesečni izvještaj - RS"),
                Report(ReportType.ShiftSchedules, "Mjesečni raspored smjena"),
                Report(ReportType.WorkOnHoliday, "Rad na neradne dane"),
                Report(ReportType.WorkOnSaturday, "Rad subotom"),
                Report(ReportType.WorkOnSunday, "Rad nedjeljom"),
                Report(ReportType.NightShift, "Noćni rad"),
                Report(ReportType.OutsideOfShift, "Prisustvo izvan rasporeda smjene"),
                Report(ReportType.Overtime, "Prekovremeni rad"),
                Report(ReportType.Undertime, "Skraćeno prisustvo"),
                Report(ReportType.Absences, "Odsustva"),
                Report(ReportType.NonRecordedAbsences, "Neevidentirana odsustva"),
                Report(ReportType.LateArrival, "Kašnjenja na posao"),
                Report(ReportType.EarlyOut, "Raniji izlasci sa posla"),
                Report(ReportType.IrregularBreakOut, "Prekoračenja pauze"),
                Report(ReportType.WorkdayAbsences, "Odsustva u toku radnog vremena"),
                Report(ReportType.Modified, "Ručni unosi"),
                Module<TerminalLogsViewModel>("Terminali", "Prijave/odjave"),
                Module<TerminalsViewModel>("Terminali", "Terminali"),
                Module<UsersViewModel>("Administracija", "Korisnici"),
                Module<AppLogsViewModel>("Administracija", "Aktivnosti korisnika"),
                // The settings are opened only with the system password.
                new ModuleItem
                {
                    Group = "Administracija",
                    Name = "Sistemska podešavanja",
                    Open = () => new InputPasswordDialog(AppParameterCode.SystemPassword).ShowDialog() == true ? GetModule<AppConfigViewModel>() : null
                }
            };
            // Opens the first entry, the home page, so CurrentModule is set as soon as the host
            // exists; Modules must be filled before this call.
            OpenModule(Modules.First());
        }

        private ModuleItem Module<T>(string group, string name) where T : IModelControl, new()
        {
            // The lambda delays creation, so a module's view model is built only when it is first
            // opened.
            return new ModuleItem { Group = group, Name = name, Open = () => GetModule<T>() };
        }

        /// <summary>
        /// All reports share the reports module; an entry switches it to its report type.
        /// </summary>
        private ModuleItem Report(string reportType, string name)
        {
            return new ModuleItem
            {
                Group = "Izvještaji",
                Name = name,
                Open = () =>
                {
                    var reports = GetModule<ReportsViewModel>();
                    // Switches the shared instance before OpenModule calls UpdateView, so the
                    // refresh loads the chosen report; opening Rad subotom after Noćni rad reuses
                    // the same object with a new type.
                    reports.ReloadModel(reportType);
                    return reports;
                }
            };
        }

        private T GetModule<T>() where T : IModelControl, new()
        {
            if (!modules.TryGetValue(typeof(T), out IModelControl module))
            {
                // The new() constraint lets a missing module be built with its parameterless
                // constructor; later calls return the stored one.
                module = new T();
                modules.Add(typeof(T), module);
            }
            return (T)module;
        }

        private void OpenModule(ModuleItem item)
        {
            // Open may return null, as the settings entry does when the password dialog is not
            // confirmed; the current module then stays as it was.
            IModelControl module = item.Open();
            if (module == null)
            {
                return;
            }
            // Runs on every opening, so even a cached module is refreshed each time it is shown.
            module.UpdateView();
            CurrentModule = module;
            // CurrentModule has a private setter that raises no notice of its own, so the change
            // is announced here.
            OnPropertyChanged("CurrentModule");
        }
    }
}
