/*
 * Backs the reports screen by holding the filter values and visibility flags the view binds to,
 * loading report rows into GridData, and exporting them. Rows are built from the workday, absence,
 * standby, holiday, shift and employee services. ReloadModel selects a report type, and
 * PrepareReportView shows only the filters that type uses. The generate command then runs
 * LoadReport off the UI thread, which hands the work to one loader per report type; each loader
 * ends by assigning GridData, whose setter switches between the grid and the no-data panel.
 * Loaders share allEmployees and the Employees list filtered from it. Exports turn rows into
 * string cells by reflection over column definitions and pass them to GridExport; finished
 * generations and exports are logged with the visible filters.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Holidays;
using PELBETOR.Core.Modules.ShiftSchedules;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.StandbyTimes;
using PELBETOR.Core.Modules.WorkCodes;
using PELBETOR.Core.Modules.Workdays;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Reports;

/// <summary>
/// UserInterface returns the ReportsView built in the constructor, and that view's DataContext is
/// this instance, so every binding in the view reads the properties below.
/// </summary>
public class ReportsViewModel : ViewModelBase, IModelControl
{
    private ReportsView reportsView;
    /// <summary>
    /// Each service is created once in the constructor and then used from both the UI thread and
    /// worker threads; every loader below reads its data through these fields.
    /// </summary>
    private IWorkdayServices workdayServices;
    private IWorkCodeServices workCodeServices;
    private IAbsenceServices absenceServices;
    private IHolidayServices holidayServices;
    private IEmployeeServices employeeServices;
    private IDepartmentServices departmentServices;
    private IStandbyTimeServices standbyTimeServices;
    private IShiftScheduleServices shiftScheduleServices;
    private IShiftServices shiftServices;

    /// <summary>
    /// Holds every employee returned by GetEmployeesInPeriod, from the earliest DateTime up to the
    /// moment of loading. The constructor and ReloadModel refresh it. Loaders do not query
    /// employees again; they filter this list by department and deactivation date.
    /// </summary>
    private IEnumerable<EmployeeModel> allEmployees;

    private string title;
    public string Title
    {
        get { return title; }
        set
        {
            title = value;
            OnPropertyChanged("Title");
        }
    }

    private string status;
    public string Status
    {
        get { return status; }
        set
        {
            status = value;
            OnPropertyChanged("Status");
        }
    }

    private bool isBusy;
    public bool IsBusy
    {
        get { return isBusy; }
        set
        {
            isBusy = value;
            OnPropertyChanged("IsBusy");
        }
    }

    private string rowCount;
    public string RowCount
    {
        get { return rowCount; }
        set
        {
            rowCount = value;
            OnPropertyChanged("RowCount");
        }
    }

    private string reportTypeCode;
    public string ReportTypeCode
    {
        get { return reportTypeCode; }
        set
        {
            reportTypeCode = value;
            OnPropertyChanged("ReportTypeCode");
        }
    }

    private UserControl reportView;
    public UserControl ReportView
    {
        get { return reportView; }
        set
        {
            reportView = value;
            OnPropertyChanged("ReportView");
        }
    }

    /// <summary>
    /// Setting this property is how every loader publishes its result. Null or an empty sequence
    /// shows the no-data panel and leaves RowCount unchanged; anything else writes the row count
    /// into RowCount. Count() enumerates the sequence, so a deferred LINQ query assigned here runs
    /// once per Count call and again when the grid reads it.
    /// </summary>
    private IEnumerable<object> gridData;
    public IEnumerable<object> GridData
    {
        get { return gridData; }
        set
        {
            gridData = value;
            if (gridData == null || gridData.Count() <= 0)
            {
                GridPanelVisibility = "Collapsed";
                NoDataPanelVisibility = "Visible";
            }
            else
            {
                RowCount = "GENERISANI IZVJEŠTAJ (Ukupno redova:  " + gridData.Count().ToString() + ")";
                GridPanelVisibility = "Visible";
                NoDataPanelVisibility = "Collapsed";
            }
            OnPropertyChanged("GridData");
        }
    }

    /// <summary>
    /// The working employee list read by the nonrecorded-absence, shift-schedule, overtime and
    /// standard loaders. LoadFilteredEmployees fills it, including on every Month change. The
    /// department export replaces it with its own list, and that list stays in place for later
    /// reports.
    /// </summary>
    private IEnumerable<EmployeeModel> employees;
    public IEnumerable<EmployeeModel> Employees
    {
        get { return employees; }
        set
        {
            employees = value;
            OnPropertyChanged("Employees");
        }
    }

    public DelegateCommand GenerateReportCommand { get; set; }
    public DelegateCommand ExportReportCommand { get; set; }
    public DelegateCommand ExportDepartmentReportsCommand { get; set; }


    /// <summary>
    /// The periodic and regional monthly loaders need this. When it is null they return without
    /// setting GridData, and GetFilters leaves the employee out.
    /// </summary>
    private EmployeeModel selectedEmployee;
    public EmployeeModel SelectedEmployee
    {
        get
        {
            return selectedEmployee;
        }
        set
        {
            selectedEmployee = value;
            OnPropertyChanged("SelectedEmployee");
        }
    }

    /// <summary>
    /// A department whose Id is Guid.Empty means no department filter, both in every loader and in
    /// GetFilters. The code reads .Id without a null check, so this property is expected to hold an
    /// item.
    /// </summary>
    private LookupItem selectedDepartment;
    public LookupItem SelectedDepartment
    {
        get
        {
            return selectedDepartment;
        }
        set
        {
            selectedDepartment = value;
            OnPropertyChanged("SelectedDepartment");
        }
    }

    /// <summary>
    /// Assigning a new list also selects its first item, so ReloadModel resets the department
    /// filter to the top of the list.
    /// </summary>
    public IEnumerable<LookupItem> departments;
    public IEnumerable<LookupItem> Departments
    {
        get
        {
            return departments;
        }
        set
        {
            departments = value;
            OnPropertyChanged("Departments");
            SelectedDepartment = departments.FirstOrDefault();
        }
    }

    private LookupItem selectedAbsenceType;
    public LookupItem SelectedAbsenceType
    {
        get
        {
            return selectedAbsenceType;
        }
        set
        {
            selectedAbsenceType = value;
            OnPropertyChanged("SelectedAbsenceType");
        }
    }

    /// <summary>
    /// PrepareReportView fills this per report type, from the workday service or the absence
    /// service; assigning it selects the first entry.
    /// </summary>
    private IEnumerable<LookupItem> absenceTypes;
    public IEnumerable<LookupItem> AbsenceTypes
    {
        get
        {
            return absenceTypes;
        }
        set
        {
            absenceTypes = value;
            OnPropertyChanged("AbsenceTypes");
            SelectedAbsenceType = absenceTypes.FirstOrDefault();
        }
    }

    private LookupItem selectedTimeUnit;
    public LookupItem SelectedTimeUnit
    {
        get
        {
            return selectedTimeUnit;
        }
        set
        {
            selectedTimeUnit = value;
            OnPropertyChanged("SelectedTimeUnit");
        }
    }

    /// <summary>
    /// Holds the two fixed items created in the constructor. Loaders compare
    /// SelectedTimeUnit.Designation with "hh": a match divides minutes by 60, and any other value
    /// leaves minutes as they are.
    /// </summary>
    private IEnumerable<LookupItem> timeUnits;
    public IEnumerable<LookupItem> TimeUnits
    {
        get
        {
            return timeUnits;
        }
        set
        {
            timeUnits = value;
            OnPropertyChanged("TimeUnits");
        }
    }

    private DateTime date;
    public DateTime Date
    {
        get
        {
            return date;
        }
        set
        {
            date = value;
            OnPropertyChanged("Date");
        }
    }

    private DateTime startDate;
    public DateTime StartDate
    {
        get
        {
            return startDate;
        }
        set
        {
            startDate = value;
            OnPropertyChanged("StartDate");
        }
    }

    private DateTime endDate;
    public DateTime EndDate
    {
        get
        {
            return endDate;
        }
        set
        {
            endDate = value;
            OnPropertyChanged("EndDate");
        }
    }

    /// <summary>
    /// Only the year and month are used; month-based loaders cover day 1 through the last day of
    /// that month.
    /// </summary>
    private DateTime month;
    public DateTime Month
    {
        get
        {
            return month;
        }
        set
        {
            month = value;
            OnPropertyChanged("Month");

            // Every change of month rebuilds Employees from allEmployees using the current
            // department; the filter itself does not look at the month. This call reads
            // SelectedDepartment, so allEmployees and SelectedDepartment must be set before the
            // first Month assignment.
            LoadFilteredEmployees();
        }
    }

    /// <summary>
    /// Each Filter*Visibility property holds the string "Visible" or "Collapsed" for binding.
    /// GetFilters compares them with "Visible" to decide which filters appear in exports and log
    /// entries, so these flags also define the reported filter set.
    /// </summary>
    private string filterDepartmentVisibility = "Collapsed";
    public string FilterDepartmentVisibility
    {
        get
        {
            return filterDepartmentVisibility;
        }
        set
        {
            filterDepartmentVisibility = value;
            OnPropertyChanged("FilterDepartmentVisibility");
        }
    }

    private string filterAbsenceTypeVisibility = "Collapsed";
    public string FilterAbsenceTypeVisibility
    {
        get
        {
            return filterAbsenceTypeVisibility;
        }
        set
        {
            filterAbsenceTypeVisibility = value;
            OnPropertyChanged("FilterAbsenceTypeVisibility");
        }
    }

    private string filterDateVisibility = "Collapsed";
    public string FilterDateVisibility
    {
        get
        {
            return filterDateVisibility;
        }
        set
        {
            filterDateVisibility = value;
            OnPropertyChanged("FilterDateVisibility");
        }
    }

    private string filterStartDateVisibility = "Collapsed";
    public string FilterStartDateVisibility
    {
        get
        {
            return filterStartDateVisibility;
        }
        set
        {
            filterStartDateVisibility = value;
            OnPropertyChanged("FilterStartDateVisibility");
        }
    }

    private string filterEndDateVisibility = "Collapsed";
    public string FilterEndDateVisibility
    {
        get
        {
            return filterEndDateVisibility;
        }
        set
        {
            filterEndDateVisibility = value;
            OnPropertyChanged("FilterEndDateVisibility");
        }
    }

    private string filterMonthVisibility = "Collapsed";
    public string FilterMonthVisibility
    {
        get
        {
            return filterMonthVisibility;
        }
        set
        {
            filterMonthVisibility = value;
            OnPropertyChanged("FilterMonthVisibility");
        }
    }

    private string filterTimeUnitsVisibility = "Collapsed";
    public string FilterTimeUnitsVisibility
    {
        get
        {
            return filterTimeUnitsVisibility;
        }
        set
        {
            filterTimeUnitsVisibility = value;
            OnPropertyChanged("FilterTimeUnitsVisibility");
        }
    }

    private string filterEmployeeVisibility = "Collapsed";
    public string FilterEmployeeVisibility
    {
        get
        {
            return filterEmployeeVisibility;
        }
        set
        {
            filterEmployeeVisibility = value;
            OnPropertyChanged("FilterEmployeeVisibility");
        }
    }

    /// <summary>
    /// Made visible only for the two regional monthly reports, which are the ones the department
    /// export command serves.
    /// </summary>
    private string filterGenerateDepartmentReportsVisibility = "Collapsed";
    public string FilterGenerateDepartmentReportsVisibility
    {
        get
        {
            return filterGenerateDepartmentReportsVisibility;
        }
        set
        {
            filterGenerateDepartmentReportsVisibility = value;
            OnPropertyChanged("FilterGenerateDepartmentReportsVisibility");
        }
    }

    private string gridPanelVisibility;
    public string GridPanelVisibility
    {
        get
        {
            return gridPanelVisibility;
        }
        set
        {
            gridPanelVisibility = value;
            OnPropertyChanged("GridPanelVisibility");
        }
    }

    private string noDataPanelVisibility;
    public string NoDataPanelVisibility
    {
        get
        {
            return noDataPanelVisibility;
        }
        set
        {
            noDataPanelVisibility = value;
            OnPropertyChanged("NoDataPanelVisibility");
        }
    }

    private bool gridVisibility = true;
    public bool GridVisibility
    {
        get
        {
            return gridVisibility;
        }
        set
        {
            gridVisibility = value;
            OnPropertyChanged("GridVisibility");
        }
    }

    #region Constructor
    /// <summary>
    /// Order matters here. allEmployees and Departments (whose setter selects the first department)
    /// must exist before Month is assigned, because the Month setter filters allEmployees by
    /// SelectedDepartment. The view is created last and bound to this instance.
    /// </summary>
    public ReportsViewModel()
    {
        // Initialise commands
        this.GenerateReportCommand = new DelegateCommand(this.OnGenerateReportExecuted);
        this.ExportReportCommand = new DelegateCommand(this.OnExportReportExecuted);
        this.ExportDepartmentReportsCommand = new DelegateCommand(this.OnExportDepartmentReportsExecuted);

        // Both setting strings are passed unchanged to the EmployeeServices constructor; nothing
        // else in this class reads them.
        string olapString = WPF.Properties.Settings.Default.OLAP_QL;
        string rangeXString = WPF.Properties.Settings.Default.RANX_LKP;

        departmentServices = new DepartmentServices();
        absenceServices = new AbsenceServices();
        workdayServices = new WorkdayServices();
        workCodeServices = new WorkCodeServices();
        employeeServices = new EmployeeServices(olapString, rangeXString);
        holidayServices = new HolidayServices();
        standbyTimeServices = new StandbyTimeServices();
        shiftScheduleServices = new ShiftScheduleServices();
        shiftServices = new ShiftServices();

        // The Guid ids are new for each instance. Selection logic uses Designation, and GetFilters
        // shows Name.
        List<LookupItem> timeList = new List<LookupItem>();
        timeList.Add(new LookupItem() { Id = Guid.NewGuid(), Designation = "hh", Name = "Sati" });
        timeList.Add(new LookupItem() { Id = Guid.NewGuid(), Designation = "mm", Name = "Minute" });

        TimeUnits = timeList;
        SelectedTimeUnit = timeList[0];

        Departments = departmentServices.GetAllDepartments(true);

        // ToList runs the query once here, so later filters work on an in-memory list instead of
        // calling the service again.
        allEmployees = employeeServices.GetEmployeesInPeriod(Guid.Empty, default(DateTime), DateTime.Now).ToList();

        SelectedDepartment = Departments.FirstOrDefault();

        Date = DateTime.Now;

        StartDate = DateTime.Now.AddDays(-7);

        EndDate = DateTime.Now;

        Month = DateTime.Now;

        reportsView = new ReportsView();
        reportsView.DataContext = this;
    }
    #endregion

    #region Reload Model
    /// <summary>
    /// Switches the screen to another report type. It refreshes departments, which resets the
    /// selected department, and reloads allEmployees. It then sets the title and filter visibility
    /// and clears GridData, so the no-data panel shows until a report is generated. Employees is
    /// not rebuilt here; that happens on a Month change or inside LoadReport for some report types.
    /// </summary>
    public void ReloadModel(string reportType)
    {
        ReportTypeCode = reportType;

        Departments = departmentServices.GetAllDepartments(true);

        allEmployees = employeeServices.GetEmployeesInPeriod(Guid.Empty, default(DateTime), DateTime.Now).ToList();

        PrepareReportView();

        GridData = null;
    }
    #endregion

    #region Prepare Report View
    /// <summary>
    /// Starts from a baseline where department, start date and end date are visible and every other
    /// filter is collapsed; each case then changes only what differs. A report type code with no
    /// case keeps the baseline and leaves Title as it was.
    /// </summary>
    private void PrepareReportView()
    {
        FilterDepartmentVisibility = "Visible";
        FilterStartDateVisibility = "Visible";
        FilterEndDateVisibility = "Visible";
        FilterDateVisibility = "Collapsed";
        FilterMonthVisibility = "Collapsed";
        FilterAbsenceTypeVisibility = "Collapsed";
        FilterEmployeeVisibility = "Collapsed";
        FilterTimeUnitsVisibility = "Collapsed";
        FilterGenerateDepartmentReportsVisibility = "Collapsed";

        switch (ReportTypeCode)
        {
            // Daily swaps the start/end range for the single Date filter. LoadStandardReport and
            // LoadOvertimeReport read Date when ReportTypeCode is Daily.
            case ReportType.Daily:
                Title = "Dnevni izvještaj";
                FilterDateVisibility = "Visible";
                FilterStartDateVisibility = "Collapsed";
                FilterEndDateVisibility = "Collapsed";
                FilterTimeUnitsVisibility = "Collapsed";
                break;
            case ReportType.WorkOnHoliday:
                Title = "Rad na neradne dane";
                break;
            case ReportType.WorkOnSaturday:
                Title = "Rad subotom";
                break;
            case ReportType.WorkOnSunday:
                Title = "Rad nedjeljom";
                break;
            case ReportType.NightShift:
                Title = "Noćni rad";
                break;
            case ReportType.OutsideOfShift:
                Title = "Prisustvo izvan rasporeda smjene";
                break;
            case ReportType.Undertime:
                Title = "Skraćeno prisustvo";
                break;
            case ReportType.LateArrival:
                Title = "Kašnjenja na posao";
                break;
            case ReportType.EarlyOut:
                Title = "Raniji izasci sa posla";
                break;
            case ReportType.IrregularBreakOut:
                Title = "Prekoračenja pauze";
                break;
            case ReportType.Modified:
                Title = "Ručni unosi";
                break;
            case ReportType.Overtime:
                Title = "Prekovremeni rad";
                break;
            // The shift schedule grid covers one whole month, so the month picker replaces the
            // date range.
            case ReportType.ShiftSchedules:
                Title = "Mjesečni raspored smjena";
                FilterStartDateVisibility = "Collapsed";
                FilterEndDateVisibility = "Collapsed";
                FilterMonthVisibility = "Visible";
                break;
            // Workday absence types come from the workday service, while the Absences case below
            // takes its types from the absence service. The AbsenceTypes setter selects the first
            // type of whichever list is assigned.
            case ReportType.WorkdayAbsences:
                Title = "Izvještaj o odsustvima u toku radnog vremena";
                AbsenceTypes = workdayServices.GetWorkdayAbsenceTypes(true);
                FilterAbsenceTypeVisibility = "Visible";
                break;
            case ReportType.NonRecordedAbsences:
                Title = "Izvještaj o neevidentiranim odsustvima";
                break;
            case ReportType.Absences:
                Title = "Izvještaj o odsustvima";
                FilterAbsenceTypeVisibility = "Visible";
                AbsenceTypes = absenceServices.GetActiveAbsenceTypes(true);
                break;
            case ReportType.Monthly:
                Title = "Mjesečni izvještaj";
                FilterStartDateVisibility = "Collapsed";
                FilterEndDateVisibility = "Collapsed";
                FilterMonthVisibility = "Visible";
                FilterTimeUnitsVisibility = "Visible";
                break;
            // Periodic is per employee: the department filter is hidden, the employee picker is
            // shown, and the date range is kept.
            case ReportType.Periodic:
                Title = "Periodični izvještaj";
                FilterDepartmentVisibility = "Collapsed";
                FilterEmployeeVisibility = "Visible";
                break;
            // Both regional monthly reports are per employee and per month, and only they show the
            // department export command. The loader and the export treat them alike except for the
            // file name prefix.
            case ReportType.MonthlyFBiH:
                Title = "Mjesečni izvještaj - Federacija Bosne i Hercegovine";
                FilterDepartmentVisibility = "Collapsed";
                FilterStartDateVisibility = "Collapsed";
                FilterEndDateVisibility = "Collapsed";
                FilterMonthVisibility = "Visible";
                FilterEmployeeVisibility = "Visible";
                FilterGenerateDepartmentReportsVisibility = "Visible";
                break;
            case ReportType.MonthlyRS:
                Title = "Mjesečni izvještaj - Republika Srpska";
                FilterDepartmentVisibility = "Collapsed";
                FilterStartDateVisibility = "Collapsed";
                FilterEndDateVisibility = "Collapsed";
                FilterMonthVisibility = "Visible";
                FilterEmployeeVisibility = "Visible";
                FilterGenerateDepartmentReportsVisibility = "Visible";
                break;
        }
    }
    #endregion

    #region Load Report
    /// <summary>
    /// Runs generation off the UI thread. IsBusy turns true here, and a background thread waits on
    /// the report, so the window stays responsive and the waiting thread does not keep the process
    /// alive on exit.
    /// </summary>
    private void OnGenerateReportExecuted(object parameter)
    {
        IsBusy = true;
        Thread reportThread = new Thread(new ThreadStart(GenerateReportThread));
        reportThread.IsBackground = true;
        reportThread.Start();
    }

    /// <summary>
    /// Only waits; the actual work runs in LoadReport on a thread-pool task. Most loaders swallow
    /// their own exceptions, so IsFaulted is set only by code outside their try blocks, such as
    /// LoadFilteredEmployees or the logging call.
    /// </summary>
    private void GenerateReportThread()
    {
        Task reportTask = Task.Run(() => LoadReport());
        // This waits up to 900 seconds, that is 15 minutes. On timeout, or when the report fails
        // with an error, the user sees an error; a timed-out task is not stopped and keeps running.
        if (Task.WhenAny(reportTask, Task.Delay(TimeSpan.FromSeconds(900))).Result != reportTask || reportTask.IsFaulted)
        {
            IsBusy = false;
            MessageBox.Show("Došlo je do greške prilikom generisanja izvještaja. Molimo pokušajte ponovo.", "Greška!", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        // Reached after success, failure and timeout alike.
        IsBusy = false;
    }

    /// <summary>
    /// Picks the loader from ReportTypeCode. Workday absences, overtime and the default branch
    /// rebuild Employees first, so the current department choice applies. Other branches use
    /// Employees as last set, or filter allEmployees themselves. The log entry is written once the
    /// branch returns, whether or not its loader caught an error. The default branch covers Daily
    /// and every workday-condition report.
    /// </summary>
    private void LoadReport()
    {
        Status = "Obrada izvještaja...";
        switch (ReportTypeCode)
        {
            case ReportType.Periodic:
                LoadPeriodicReport();
                break;

            case ReportType.Monthly:
                LoadMonthlySummaryReport();
                break;

            case ReportType.MonthlyFBiH:
            case ReportType.MonthlyRS:
                LoadMonthlyReport();
                break;

            case ReportType.ShiftSchedules:
                LoadShiftSchedulesReport();
                break;

            case ReportType.Absences:
                LoadAbsencesReport();
                break;

            case ReportType.NonRecordedAbsences:
                LoadNonrecordedAbsencesReport();
                break;

            case ReportType.WorkdayAbsences:
                LoadFilteredEmployees();
                LoadWorkdayAbsencesReport();
                break;

            case ReportType.Overtime:
                LoadFilteredEmployees();
                LoadOvertimeReport();
                break;

            default:
                LoadFilteredEmployees();
                LoadStandardReport();
                break;
        }

        // log action
        SolvatorLogger.LogAction(LogActionCode.ReportGenerate, "Izvještaj: " + this.Title + GetFiltersForLog());
    }

    /// <summary>
    /// Lists each day on which an employee had a scheduled shift but no record of any kind. A day
    /// counts when it has no holiday on that day and month, no absence covering it, no workday
    /// starting on it and no standby starting on it. All data is fetched once for all employees and
    /// then filtered per employee in memory. The result is ordered by Date.
    /// </summary>
    private IEnumerable<NonrecordedAbsenceReportModel> LoadNonrecordedAbsences(DateTime startDate, DateTime endDate)
    {
        List<NonrecordedAbsenceReportModel> reportList = new List<NonrecordedAbsenceReportModel>();

        IEnumerable<WorkdayModel> allWorkdays = workdayServices.GetWorkdaysByQuery(Guid.Empty, startDate, endDate);
        IEnumerable<AbsenceModel> allAbsences = absenceServices.GetAbsencesByQuery(Guid.Empty, startDate, endDate);
        IEnumerable<StandbyTimeModel> allStandbyTimes = standbyTimeServices.GetStandbyTimesByQuery(Guid.Empty, startDate.AddDays(-1), endDate.AddDays(1));
        IEnumerable<HolidayViewModel> allHolidays = holidayServices.GetAllHolidays();
        IEnumerable<ShiftScheduleModel> allShiftSchedules = shiftScheduleServices.GetAllShiftSchedules();
        IEnumerable<ShiftModel> allShifts = shiftServices.GetAllShifts();

        // Employees comes from the last LoadFilteredEmployees call or department export, because
        // LoadReport does not rebuild it for this report type.
        IEnumerable<EmployeeModel> employees = this.Employees.Where(q => SelectedDepartment.Id == default(Guid) || q.Department.Id == SelectedDepartment.Id);

        foreach (EmployeeModel emp in employees)
        {
            IEnumerable<WorkdayModel> workdays = allWorkdays.Where(q => q.Employee.Id == emp.Id);
            IEnumerable<AbsenceModel> absences = allAbsences.Where(q => q.Employee.Id == emp.Id);
            IEnumerable<StandbyTimeModel> standbyTimes = allStandbyTimes.Where(q => q.Employee.Id == emp.Id);

            // Dates advance one day at a time and include endDate. Both bounds arrive date-only
            // from LoadNonrecordedAbsencesReport, which the equality checks against
            // WorkStartTime.Date and StartDateTime.Date below depend on.
            for (var currDt = startDate; currDt <= endDate; currDt = currDt.AddDays(1))
            {
                ShiftModel shift = SolvatorModel.GetShift(emp, allShiftSchedules, allShifts, currDt.Date);
                if (shift == null)
                    continue;

                // Holidays match on day and month only, so a holiday stored under any year counts
                // on the same date in every year.
                HolidayViewModel holiday = allHolidays.Where(q => q.Date.Day == currDt.Day && q.Date.Month == currDt.Month).FirstOrDefault();
                AbsenceModel absence = absences.Where(q => q.StartDate <= currDt && currDt <= q.EndDate).FirstOrDefault();
                WorkdayModel workday = workdays.Where(q => q.WorkStartTime.Date == currDt).FirstOrDefault();
                IEnumerable<StandbyTimeModel> standbyTime = standbyTimes.Where(q => q.StartDateTime.Date == currDt);

                // Any standby that starts on the day counts as a record, so only days with none of
                // the four kinds of data are reported.
                if (holiday == null && absence == null && workday == null && standbyTime.Count() == 0)
                {
                    LookupItem shiftItem = new LookupItem()
                    {
                        Id = shift.Id,
                        Designation = shift.Designation,
                        Name = shift.Name
                    };
                    reportList.Add(new NonrecordedAbsenceReportModel()
                    {
                        DepartmentDesignation = emp.Department.Designation,
                        EmployeeId = emp.EmployeeId,
                        PersonId = emp.PersonId,
                        EmployeeFullName = emp.FirstName + " " + emp.LastName,
                        Shift = shiftItem.ToString(),
                        Date = DateTimeConvert.Date(currDt),
                        WeekdayName = SolvatorModel.GetWeekdayName(currDt.DayOfWeek)
                    });
                }
            }
        }

        return reportList.OrderBy(o => o.Date);
    }

    /// <summary>
    /// Builds one row per relevant day for a single employee, then a final totals row. Each day is
    /// classified in priority order: a workday wins; then an absence, when there is no holiday and
    /// a shift is scheduled; then a holiday; otherwise only standby is shown. Running sums are kept
    /// in minutes, and GetSum turns them into hours:minutes at the end. shiftSchedules and shifts
    /// are fetched only when the caller passes null.
    /// </summary>
    private IEnumerable<DailyReportModel> LoadDailyReports(EmployeeModel employee, DateTime startDate, DateTime endDate, IEnumerable<ShiftScheduleModel> shiftSchedules = null, IEnumerable<ShiftModel> shifts = null)
    {
        List<DailyReportModel> reportList = new List<DailyReportModel>();
        IEnumerable<WorkdayModel> workdays = workdayServices.GetWorkdaysByQuery(employee.Id, startDate, endDate);
        IEnumerable<AbsenceModel> absences = absenceServices.GetAbsencesByQuery(employee.Id, startDate, endDate);
        IEnumerable<StandbyTimeModel> standbyTimes = standbyTimeServices.GetStandbyTimesByQuery(employee.Id, startDate.AddDays(-1), endDate.AddDays(1)); // zbog presjeka
        IEnumerable<HolidayViewModel> holidays = holidayServices.GetAllHolidays();
        if (shiftSchedules == null)
            shiftSchedules = shiftScheduleServices.GetAllShiftSchedules();
        if (shifts == null)
            shifts = shiftServices.GetAllShifts();

        int ordinalNumber = 0;

        // Every sum is in minutes; double keeps fractions until GetSum truncates them. otherWotSum
        // collects night, overtime and holiday-shift minutes for the OtherData total. otherAbcSum
        // collects absence types outside the named ones, plus the guilt, strike and lockout types.
        double wtSum = 0;
        double swtSum = 0;
        double stSum = 0;
        double nsSum = 0;
        double fwSum = 0;
        double otSum = 0;
        double hsSum = 0;
        double hSum = 0;
        double abSum = 0;
        double vcSum = 0;
        double phSum = 0;
        double slSum = 0;
        double mtSum = 0;
        double plSum = 0;
        double ulSum = 0;
        double awgSum = 0;
        double awgWtSum = 0;
        double otherAbcSum = 0;
        double otherWotSum = 0;

        for (var currDt = startDate; currDt <= endDate; currDt = currDt.AddDays(1))
        {
            // The day's shift comes from the employee service, one call per day.
            // ShiftWorkTotalTime starts from it; a workday's own shift time overwrites it, and a
            // holiday clears it.
            ShiftModel shift = employeeServices.GetShiftModel(employee.Id, currDt);

            DailyReportModel dr = new DailyReportModel();
            dr.Date = currDt.ToString("dd.MM.yyyy.");
            dr.ShiftWorkTotalTime = shift != null ? DateTimeConvert.Time(shift.WorkTimeTotal, true) : "";

            var holiday = holidays.Where(q => q.Date.Day == currDt.Day && q.Date.Month == currDt.Month).FirstOrDefault();
            var absence = absences.Where(q => q.StartDate <= currDt && currDt <= q.EndDate).FirstOrDefault();
            var workday = workdays.Where(q => q.WorkStartTime.Date == currDt).FirstOrDefault();
            var standbyTime = standbyTimes.Where(q => q.StartDateTime.Date == currDt);
            string standByTotalTime = "";
            // Standby time is the span from the earliest start to the latest end of that day's
            // entries, gaps included. For example, entries 20:00-22:00 and 23:00-01:00 give 5
            // hours.
            if (standbyTime.Count() > 0)
            {
                TimeSpan stTotalTime = standbyTime.Max(q => q.EndDateTime) - standbyTime.Min(q => q.StartDateTime);
                standByTotalTime = DateTimeConvert.Time(stTotalTime, true);
                stSum += stTotalTime.TotalMinutes;
            }

            // A day with no data of any kind produces neither a row nor an ordinal number.
            if (holiday == null && absence == null && workday == null && standbyTime.Count() == 0)
                continue;

            else if (workday != null)   // Rad
            {
                // OtherData lists code 1 (night), code 2 (overtime) and code 5 (holiday shift)
                // with their times, in that order. separator stays empty until the first item is
                // added, so a day with night work and overtime reads "1 - <night>, 2 -
                // <overtime>".
                string separator = "";
                StringBuilder otherDataBuilder = new StringBuilder();

                dr.WorkStart = workday.WorkStartTime.ToString("HH:mm");
                dr.WorkEnd = workday.WorkEndTime.ToString("HH:mm");

                if (workday.BusinessOutsTotalTime.TotalMinutes > 0)
                {
                    dr.FieldWorkTime = DateTimeConvert.Time(workday.BusinessOutsTotalTime, true);
                    fwSum += workday.BusinessOutsTotalTime.TotalMinutes;
                }

                if (workday.NightShiftTotalTime.TotalMinutes > 0)
                {
                    dr.NightShift = DateTimeConvert.Time(workday.NightShiftTotalTime, true);
                    otherDataBuilder.Append(separator + "1 - " + DateTimeConvert.Time(workday.NightShiftTotalTime, true));
                    separator = ", ";
                    nsSum += workday.NightShiftTotalTime.TotalMinutes;
                    otherWotSum += workday.NightShiftTotalTime.TotalMinutes;
                }

                if (workday.Overtime.TotalMinutes > 0)
                {
                    dr.Overtime = DateTimeConvert.Time(workday.Overtime, true);
                    otherDataBuilder.Append(separator + "2 - " + DateTimeConvert.Time(workday.Overtime, true));
                    separator = ", ";
                    otSum += workday.Overtime.TotalMinutes;
                    otherWotSum += workday.Overtime.TotalMinutes;
                }

                if (workday.HolidayShiftTotalTime.TotalMinutes > 0)
                {
                    dr.HolidayShift = DateTimeConvert.Time(workday.HolidayShiftTotalTime, true);
                    otherDataBuilder.Append(separator + "5 - " + DateTimeConvert.Time(workday.HolidayShiftTotalTime, true));
                    separator = ", ";
                    hsSum += workday.HolidayShiftTotalTime.TotalMinutes;
                    otherWotSum += workday.HolidayShiftTotalTime.TotalMinutes;
                }

                dr.StandBy = standByTotalTime;
                dr.OtherData = otherDataBuilder.ToString();
                dr.WorkTotalTime = DateTimeConvert.Time(workday.WorkTotalTime, true);
                // On a workday, the shift time comes from the workday's own recorded shift and
                // replaces the value from GetShiftModel.
                dr.ShiftWorkTotalTime = DateTimeConvert.Time(workday.WorkdayShift.WorkTotalTime, true);

                wtSum += workday.WorkTotalTime.TotalMinutes;
                swtSum += workday.WorkdayShift.WorkTotalTime.TotalMinutes;
            }
            else if (holiday == null && absence != null && shift != null)   // Odsustvo
            {
                // Every absence day counts the scheduled shift's full work time, whatever hours
                // the absence itself records. abSum receives it for every type, and exactly one
                // type-specific column and sum receive it as well.
                double minutes = shift.WorkTimeTotal.TotalMinutes;
                string time = DateTimeConvert.Time(shift.WorkTimeTotal, true);
                // Codes "01" to "10" follow the order of the branches below; any other absence
                // type keeps "00" and goes to OtherAbsence.
                string absenceCode = "00";

                abSum += minutes;
                if (absence.AbsenceType.Code == AbsenceTypeCode.Vacation)
                {
                    absenceCode = "01";
                    dr.Vacation = time;
                    vcSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.PersonalHoliday)
                {
                    absenceCode = "02";
                    dr.PersonalHoliday = time;
                    phSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.SickLeave)
                {
                    absenceCode = "03";
                    dr.SickLeave = time;
                    slSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.MaternityLeave)
                {
                    absenceCode = "04";
                    dr.MaternityLeave = time;
                    mtSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.PaidLeave)
                {
                    absenceCode = "05";
                    dr.PaidLeave = time;
                    plSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.UnpaidAbsence)
                {
                    absenceCode = "06";
                    dr.UnpaidLeave = time;
                    ulSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.AbsenceWithoutGuilt)
                {
                    absenceCode = "07";
                    dr.AbsenceWithoutGuilt = time;
                    awgSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.AbsenceWithGuilt)
                {
                    // AbsenceWithGuilt, Strike and Lockout share the AbsenceWithGuilt and
                    // OtherAbsence columns and both of their sums; only the code differs.
                    absenceCode = "08";
                    dr.AbsenceWithGuilt = time;
                    dr.OtherAbsence = time;
                    awgWtSum += minutes;
                    otherAbcSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.Strike)
                {
                    absenceCode = "09";
                    dr.AbsenceWithGuilt = time;
                    dr.OtherAbsence = time;
                    awgWtSum += minutes;
                    otherAbcSum += minutes;
                }
                else if (absence.AbsenceType.Code == AbsenceTypeCode.Lockout)
                {
                    absenceCode = "10";
                    dr.AbsenceWithGuilt = time;
                    dr.OtherAbsence = time;
                    awgWtSum += minutes;
                    otherAbcSum += minutes;
                }
                else
                {
                    dr.OtherAbsence = time;
                    otherAbcSum += minutes;
                }

                dr.AbsenceTime = absenceCode + " - " + time;

            }
            else if (holiday != null)
            {
                // A holiday with no scheduled shift still gets its remark but no hours, and by the
                // rule below it is listed only if standby time exists.
                if (shift != null)
                {
                    dr.Holiday = DateTimeConvert.Time(shift.WorkTimeTotal, true);
                    hSum += shift.WorkTimeTotal.TotalMinutes;
                }
                dr.OtherData = "6 - Neradni dan";
                dr.ShiftWorkTotalTime = "";
                dr.StandBy = standByTotalTime;
            }
            else
            {
                dr.StandBy = standByTotalTime;
            }

            // A row is kept when the day had a scheduled shift or a workday, or when standby time
            // was found. An absence or a holiday on a day without a shift is dropped unless it has
            // standby.
            if (!(shift == null && workday == null) // prazan dan
                || !string.IsNullOrEmpty(standByTotalTime))
            {
                // Only rows that are actually added get a number, so skipped days leave no gaps;
                // the third listed day is "03.".
                ordinalNumber++;
                dr.OrdinalNumber = ordinalNumber.ToString("D2") + ".";
                reportList.Add(dr);
            }
        }

        // The totals row has no date and no ordinal number, and it is always the last element,
        // even when no day rows were added. AbsenceWithGuilt shows awgWtSum and
        // AbsenceWithoutGuilt shows awgSum, matching the columns each branch above filled.
        DailyReportModel sum = new DailyReportModel()
        {
            WorkTotalTime = GetSum(wtSum),
            ShiftWorkTotalTime = GetSum(swtSum),
            StandBy = GetSum(stSum),
            NightShift = GetSum(nsSum),
            FieldWorkTime = GetSum(fwSum),
            Overtime = GetSum(otSum),
            HolidayShift = GetSum(hsSum),
            Holiday = GetSum(hSum),
            AbsenceTime = GetSum(abSum),
            Vacation = GetSum(vcSum),
            PersonalHoliday = GetSum(phSum),
            SickLeave = GetSum(slSum),
            MaternityLeave = GetSum(mtSum),
            PaidLeave = GetSum(plSum),
            UnpaidLeave = GetSum(ulSum),
            AbsenceWithGuilt = GetSum(awgWtSum),
            AbsenceWithoutGuilt = GetSum(awgSum),
            OtherAbsence = GetSum(otherAbcSum),
            OtherData = GetSum(otherWotSum)
        };
        reportList.Add(sum);

        return reportList;
    }

    /// <summary>
    /// Truncates to whole minutes, then splits the total into hours and two-digit minutes: 125.7
    /// becomes 125, shown as "2:05", and 0 gives "0:00". Hours are not capped at 24, so 1500
    /// minutes give "25:00".
    /// </summary>
    private string GetSum(double minutes)
    {
        int intMinutes = (int)minutes;
        return (intMinutes / 60).ToString() + ":" + (intMinutes % 60).ToString("D2");
    }

    /// <summary>
    /// Per-employee month view for the regional reports. Without a selected employee it returns,
    /// and GridData keeps its previous value. Exceptions are swallowed, which also leaves GridData
    /// as it was.
    /// </summary>
    private void LoadMonthlyReport()
    {
        try
        {
            if (SelectedEmployee == null)
                return;

            // The month runs from day 1 to its last day: AddMonths(1) gives day 1 of the next
            // month, and AddDays(-1) steps back one day, so a 30-day month ends on day 30. The
            // same pair appears in every month-based method here.
            DateTime startDt = new DateTime(Month.Year, Month.Month, 1);
            DateTime endDt = startDt.AddMonths(1).AddDays(-1);

            GridData = LoadDailyReports(SelectedEmployee, startDt, endDt);
        }
        catch
        { }
    }

    private void LoadNonrecordedAbsencesReport()
    {
        try
        {
            // Strips the time of day from the range, which the per-day equality checks in
            // LoadNonrecordedAbsences rely on.
            DateTime startDt = StartDate.Date;
            DateTime endDt = EndDate.Date;

            GridData = LoadNonrecordedAbsences(startDt, endDt);
        }
        catch
        { }
    }

    /// <summary>
    /// Builds a header row followed by one summary row per employee for the month. Values are in
    /// minutes, or in whole hours when the time unit is "hh"; some columns truncate and others
    /// round up. Employees are taken straight from allEmployees, so the list includes people
    /// deactivated on or after the first day of the month.
    /// </summary>
    private void LoadMonthlySummaryReport()
    {
        try
        {
            DateTime startDt = new DateTime(Month.Year, Month.Month, 1);
            DateTime endDt = startDt.AddMonths(1).AddDays(-1);
            // divider is 60 for hours and 1 for minutes. In hours, 150 minutes show as "2" in
            // truncating columns and as "3" in the columns that use Math.Ceiling.
            int divider = SelectedTimeUnit.Designation == "hh" ? 60 : 1;

            List<MonthlyReportModel> reportList = new List<MonthlyReportModel>();

            // The first row is not data. It carries column captions from app parameters and
            // service designations, and serves as the header for the variable columns. The list
            // columns here and in each data row come from separate calls to the same services, so
            // they line up only if those calls return the same items in the same order.
            MonthlyReportModel header = new MonthlyReportModel() { HolidayFreeTime = "" };

            // Kolone za neradne dane
            header.Holiday = AppParameter.GetStringValue(AppParameterCode.WorkOnHolidayColumn);
            header.Saturday = AppParameter.GetStringValue(AppParameterCode.WorkOnSaturdayColumn);
            header.Sunday = AppParameter.GetStringValue(AppParameterCode.WorkOnSundayColumn);
            header.Night = AppParameter.GetStringValue(AppParameterCode.NightShiftColumn);

            header.StandbyTime = AppParameter.GetStringValue(AppParameterCode.StandbyTimeColumn);

            // Kolone za odradu
            header.WorkdayAbsences = new List<string>();
            header.WorkdayAbsences.Add(AppParameter.GetStringValue(AppParameterCode.BreakOutsColumn));
            header.WorkdayAbsences.Add(AppParameter.GetStringValue(AppParameterCode.BusinessOutsColumn));
            header.WorkdayAbsences.Add(AppParameter.GetStringValue(AppParameterCode.PrivateOutsColumn));

            // Kolone za odsustva van radnog vremena
            header.Absences = absenceServices.GetActiveAbsenceTypes(false).Select(q => q.Designation).ToList();

            // Kolone za sifre rada
            header.WorkPerCodes = workCodeServices.GetAllWorkCodes().Select(q => q.Designation).ToList();

            // Poslednja kolona
            header.Overtime = AppParameter.GetStringValue(AppParameterCode.OvertimeColumn);

            reportList.Add(header);

            // Get data from Employees, Workdays, Absences...
            IEnumerable<WorkdayModel> allWorkdays
                = workdayServices.GetWorkdaysByQuery(Guid.Empty, startDt, endDt);
            IEnumerable<AbsenceModel> allAbsences
                = absenceServices.GetAbsencesByQuery(Guid.Empty, startDt, endDt);
            IEnumerable<StandbyTimeModel> allStandbyTimes
                = standbyTimeServices.GetStandbyTimesByQuery(Guid.Empty, startDt, endDt.AddDays(1));
            IEnumerable<HolidayViewModel> allHolidays
                = holidayServices.GetAllHolidays().Where(q => q.Date >= startDt && q.Date <= endDt);
            IEnumerable<LookupItem> workdayAbsenceTypes = workdayServices.GetWorkdayAbsenceTypes(false);
            IEnumerable<LookupItem> absenceTypes = absenceServices.GetActiveAbsenceTypes(false);
            IEnumerable<LookupItem> workCodes = workCodeServices.GetAllWorkCodes();

            IEnumerable<EmployeeModel> employees = allEmployees.Where(q => (!q.DeactivatedDate.HasValue || q.DeactivatedDate >= startDt) && (SelectedDepartment.Id == default(Guid) || q.Department.Id == SelectedDepartment.Id));

            foreach (EmployeeModel emp in employees)
            {
                MonthlyReportModel mrm = new MonthlyReportModel();

                IEnumerable<WorkdayModel> workdays = allWorkdays.Where(q => q.Employee.Id == emp.Id);
                IEnumerable<AbsenceModel> absences = allAbsences.Where(q => q.Employee.Id == emp.Id);
                IEnumerable<StandbyTimeModel> standbyTimes = allStandbyTimes.Where(q => q.Employee.Id == emp.Id);

                mrm.DepartmentDesignation = emp.Department.Designation;
                mrm.EmployeeId = emp.EmployeeId;
                mrm.PersonId = emp.PersonId;
                mrm.FullName = emp.FullName;
                // Subtraction, late arrival and early out divide each workday's minutes first, sum
                // the fractions and then round up: two 10-minute late arrivals in hours give 0.33,
                // shown as 1. The other totals sum the minutes, divide, and truncate.
                mrm.Subtraction = ((int)Math.Ceiling(workdays.Sum(s => s.TotalSubtractionTime.TotalMinutes / divider))).ToString();
                mrm.Holiday = ((int)(workdays.Sum(s => s.HolidayShiftTotalTime.TotalMinutes) / divider)).ToString();
                mrm.Saturday = ((int)(workdays.Sum(s => s.SaturdayShiftTotalTime.TotalMinutes) / divider)).ToString();
                mrm.Sunday = ((int)(workdays.Sum(s => s.SundayShiftTotalTime.TotalMinutes) / divider)).ToString();
                mrm.Night = ((int)(workdays.Sum(s => s.NightShiftTotalTime.TotalMinutes) / divider)).ToString();
                mrm.LateArrivalTime = ((int)Math.Ceiling(workdays.Sum(s => s.LateArrivalTime.TotalMinutes / divider))).ToString();
                mrm.LateArrivalCount = workdays.Where(q => q.LateArrivalTime.TotalMinutes > 0).Count().ToString();
                mrm.EarlyOutTime = ((int)Math.Ceiling(workdays.Sum(s => s.EarlyOutTime.TotalMinutes / divider))).ToString();
                mrm.EarlyOutCount = workdays.Where(q => q.EarlyOutTime.TotalMinutes > 0).Count().ToString();
                mrm.StandbyTime = ((int)(standbyTimes.Sum(q => q.TotalStandbyTime.TotalMinutes) / divider)).ToString();
                mrm.Overtime = ((int)(workdays.Sum(s => s.Overtime.TotalMinutes) / divider)).ToString();
                mrm.OvertimeCount = workdays.Where(q => q.Overtime.TotalMinutes > 0).Count().ToString();
                mrm.Undertime = ((int)(workdays.Sum(s => s.Undertime.TotalMinutes) / divider)).ToString();
                mrm.UndertimeCount = workdays.Where(q => q.Undertime.TotalMinutes > 0).Count().ToString();
                mrm.BreakOutIrregularCount = workdays.Where(q => q.IsBreakOutsIrregular).Count().ToString();

                // Slobodni dani
                int totalHoliday = 0;
                foreach (HolidayViewModel holiday in allHolidays)
                {
                    ShiftModel shift = employeeServices.GetShiftModel(emp.Id, holiday.Date);
                    WorkdayModel workday = workdays.FirstOrDefault(q => q.WorkStartTime.Date == holiday.Date);
                    if (shift != null && workday == null)
                    {
                        totalHoliday += (int)shift.WorkTimeTotal.TotalMinutes;
                    }
                }
                mrm.HolidayFreeTime = (totalHoliday / divider).ToString();

                // Odrada
                mrm.WorkdayAbsences = new List<string>();
                foreach (LookupItem wat in workdayAbsenceTypes)
                {
                    double totalMinutes
                        = workdays.SelectMany(w => w.WorkdayAbsences, (w, a) => new { w = w, a = a })
                        .Where(a => a.a.WorkdayAbsenceType.Designation == wat.Designation)
                        .Sum(a => a.a.TotalTime.TotalMinutes);

                    int total;
                    // Outs flagged as part of work time truncate, and all others round up: 75
                    // minutes in hours give 1 and 2 respectively. The (int) cast applies before
                    // the division, so the first branch is integer division.
                    if (wat.IsWorkTimePart)
                        total = (int)totalMinutes / divider;
                    else
                        total = (int)Math.Ceiling(totalMinutes / divider);

                    mrm.WorkdayAbsences.Add(total.ToString());
                }

                // Odsustva van radnog vremena
                mrm.Absences = new List<string>();
                foreach (LookupItem lup in absenceTypes)
                {
                    // Sums integer minutes, then applies integer division, so 90 minutes in hours
                    // give 1. There is one entry per active absence type, and it is zero when the
                    // employee had none.
                    int total = absences.Where(a => a.AbsenceType.Designation == lup.Designation).Sum(a => a.TotalAbsenceMinutes)/divider;
                    mrm.Absences.Add(total.ToString());
                }

                // Ure i minute koje radnik odradio po siframa rada
                mrm.WorkPerCodes = new List<string>();
                foreach (LookupItem code in workCodes)
                {
                    // Each workday's minutes are truncated before summing and then divided. There
                    // is one entry per work code, in the order the service returned them.
                    int total = workdays.Where(w => w.WorkCode.Designation == code.Designation).Sum(w => (int)w.WorkTotalTime.TotalMinutes)/divider;
                    mrm.WorkPerCodes.Add(total.ToString());
                }

                reportList.Add(mrm);
            }

            GridData = reportList;
        }
        catch { }
    }

    /// <summary>
    /// Builds a month grid with one row per employee and one cell per day, padded to 31 cells. In
    /// priority order, each cell shows: the workday's shift (plus work code), "P" for a holiday,
    /// "O" for an absence on a scheduled day, or the scheduled shift (plus work code). A day with
    /// no workday, no holiday and no scheduled shift stays empty.
    /// </summary>
    private void LoadShiftSchedulesReport()
    {
        try
        {
            DateTime startDt = new DateTime(Month.Year, Month.Month, 1);
            DateTime endDt = startDt.AddMonths(1).AddDays(-1);

            List<ShiftScheduleReportModel> reportList = new List<ShiftScheduleReportModel>();

            // Get Data
            IEnumerable<HolidayViewModel> holidays = holidayServices.GetAllHolidays();
            // Absences and workdays are queried for the selected department over the month only;
            // absences with the type code "standby" are excluded per cell below.
            IEnumerable<AbsenceModel> absences = absenceServices.GetAbsencesByQuery(null, null, null, startDt, endDt, Guid.Empty, SelectedDepartment.Id);
            IEnumerable<ShiftScheduleModel> shiftSchedules = shiftScheduleServices.GetAllShiftSchedules();
            IEnumerable<LookupItem> workCodes = workCodeServices.GetAllWorkCodes();
            IEnumerable<WorkdayShortModel> workdays = workdayServices.GetWorkdaysShortByQuery(SelectedDepartment.Id, startDt, endDt);

            // Employees is used as last filtered: LoadReport does not rebuild it for this type,
            // although each Month change does.
            IEnumerable<EmployeeModel> employees = Employees.Where(q => SelectedDepartment.Id == default(Guid) || q.Department.Id == SelectedDepartment.Id);
            int orderNumber = 1;
            foreach (EmployeeModel emp in employees)
            {
                ShiftScheduleReportModel ssr = new ShiftScheduleReportModel();
                // The sequence number has three digits, so the first row reads "001.".
                ssr.OrdinalNumber = (orderNumber++).ToString("D3") + ".";
                ssr.EmployeeId = emp.EmployeeId;
                ssr.PersonId = emp.PersonId;
                ssr.FullName = emp.FullName;
                ssr.ShiftSchedule = new List<string>();

                for (var currDate = startDt; currDate <= endDt; currDate = currDate.AddDays(1))
                {
                    string shftSchd = "";

                    HolidayViewModel holiday = holidays.Where(q => q.Date.Day == currDate.Day && q.Date.Month == currDate.Month).FirstOrDefault();
                    AbsenceModel absence = absences.Where(q => q.AbsenceType.Code != "standby" && q.Employee.Id == emp.Id && currDate <= q.EndDate && currDate >= q.StartDate).FirstOrDefault();
                    WorkdayShortModel workday = workdays.Where(q => q.EmployeeId == emp.Id && q.WorkDate.Date == currDate).FirstOrDefault();

                    if (workday != null)
                    {
                        shftSchd = workday.ShiftDesignation;
                        // The work code is appended only when more than one work code exists; with
                        // a single work code the cell shows just the shift designation.
                        if (workCodes.Count() > 1)
                            shftSchd += " - " + workday.WorkCodeDesignation;
                    }
                    else if (holiday != null)
                    {
                        shftSchd = "P";
                    }
                    else
                    {
                        LookupItem shift = SolvatorModel.GetShiftLookup(emp, shiftSchedules, currDate.Date);
                        LookupItem workCode = SolvatorModel.GetWorkCodeLookup(emp, shiftSchedules, currDate.Date);

                        if (shift != null)
                        {
                            if (absence != null)
                            {
                                shftSchd = "O";
                            }
                            else
                            {
                                shftSchd = shift.Designation;
                                if (workCode != null && workCodes.Count() > 1)
                                    shftSchd += " - " + workCode.Designation;
                            }
                        }
                    }

                    ssr.ShiftSchedule.Add(shftSchd);
                }

                // Padding gives every row 31 cells so the day columns line up; a 28-day month gets
                // three empty cells.
                for (int i = ssr.ShiftSchedule.Count; i < 31; i++)
                {
                    ssr.ShiftSchedule.Add("");
                }

                reportList.Add(ssr);
            }

            GridData = reportList;
        }
        catch
        { }
    }

    private void LoadAbsencesReport()
    {
        try
        {
            // Passes StartDate and EndDate as they are, without .Date, along with the selected
            // absence type id and department id. The Select is deferred, so the mapping runs when
            // GridData's setter and the grid enumerate it.
            GridData = absenceServices.GetAbsencesByQuery(null, null, null, StartDate, EndDate, SelectedAbsenceType.Id, SelectedDepartment.Id)
            .Select(x => new AbsenceReportModel()
            {
                DepartmentDesignation = x.Employee.Department.Designation,
                EmployeeId = x.Employee.EmployeeId,
                PersonId = x.Employee.PersonId,
                EmployeeFullName = x.Employee.FullName,
                AbsenceType = x.AbsenceType.ToString(),
                StartDt = x.StartDate.ToString("dd.MM.yyyy."),
                EndDt = x.EndDate.ToString("dd.MM.yyyy."),
                TotalAbsenceDays = x.TotalAbsenceDays,
                Description = x.Description
            });
        }
        catch
        { }
    }

    private void LoadWorkdayAbsencesReport()
    {
        try
        {
            // Duration is each out's end minus its start. The type filter uses
            // SelectedAbsenceType, which PrepareReportView filled for this report from the workday
            // service.
            GridData = workdayServices.GetWorkdayAbsencesByQuery(SelectedDepartment.Id, StartDate, EndDate, SelectedAbsenceType.Id)
                .Select(x => new WorkdayAbsenceReportModel()
                {
                    DepartmentDesignation = x.DepartmentDesignation,
                    EmployeeId = x.EmployeeId,
                    PersonId = x.PersonId,
                    EmployeeFullName = x.EmployeeFullName,
                    AbsenceType = x.WorkdayAbsenceType.ToString(),
                    StartDt = DateTimeConvert.DateTime(x.StartDateTime),
                    EndDt = DateTimeConvert.DateTime(x.EndDateTime),
                    Duration = DateTimeConvert.Time(x.EndDateTime - x.StartDateTime, true),
                    Shift = x.Shift.ToString()
                });
        }
        catch
        { }
    }

    /// <summary>
    /// Sums overtime per employee over the range and adds a row only when the total is positive.
    /// Employees comes from the list LoadReport rebuilt just before calling this. In hours the
    /// total is divided by 60 and truncated, so 150 minutes give "2".
    /// </summary>
    private void LoadOvertimeReport()
    {
        try
        {
            DateTime startDt = ReportTypeCode == ReportType.Daily ? Date.Date : StartDate.Date;
            DateTime endDt = ReportTypeCode == ReportType.Daily ? Date.Date : EndDate.Date;
            IEnumerable<WorkdayModel> workdays = workdayServices.GetWorkdaysByQuery(null, null, null, startDt, endDt, SelectedDepartment.Id).Where(q => q.Overtime.TotalMinutes > 0);

            List<OvertimeReportModel> orms = new List<OvertimeReportModel>();

            IEnumerable<EmployeeModel> employees = Employees.Where(q => SelectedDepartment.Id == default(Guid) || q.Department.Id == SelectedDepartment.Id);

            foreach (EmployeeModel emp in employees)
            {
                double minutes = workdays.Where(x => x.Employee.Id == emp.Id).Sum(x => x.Overtime.TotalMinutes);

                if (minutes > 0)
                {
                    OvertimeReportModel orm = new OvertimeReportModel();
                    orm.DepartmentDesignation = emp.Department.Designation;
                    orm.EmployeeId = emp.EmployeeId;
                    orm.PersonId = emp.PersonId;
                    orm.FullName = emp.FullName;
                    if (SelectedTimeUnit.Designation == "hh")
                    {
                        minutes = minutes / 60;
                    }
                    orm.Overtime = ((int)minutes).ToString();

                    orms.Add(orm);
                }
            }

            GridData = orms;
        }
        catch
        {
        }

        // Clears the busy flag here as well; GenerateReportThread clears it again once the task
        // completes.
        IsBusy = false;
    }

    /// <summary>
    /// Lists every workday of the selected employee in the range. Without a selected employee it
    /// returns, and GridData stays unchanged. End and checkout times stay blank unless they are
    /// later than the start and check-in times, so a day whose end is not after its start shows
    /// empty cells.
    /// </summary>
    private void LoadPeriodicReport()
    {
        try
        {
            DateTime startDt = StartDate.Date;
            DateTime endDt = EndDate.Date;

            if (SelectedEmployee == null)
                return;

            IEnumerable<WorkdayModel> workdays = workdayServices.GetWorkdaysByQuery(SelectedEmployee.Id, startDt, endDt);

            GridData = workdays.Select(x => new PeriodicReportModel()
            {
                ShiftDesignation = x.WorkdayShift.Shift.Designation,
                Date = DateTimeConvert.Date(x.WorkStartTime),
                CheckInTime = DateTimeConvert.Time(x.CheckInTime.TimeOfDay, false),
                WorkStartTime = DateTimeConvert.Time(x.WorkStartTime.TimeOfDay, false),
                WorkEndTime = x.WorkEndTime > x.WorkStartTime ? DateTimeConvert.Time(x.WorkEndTime.TimeOfDay, false) : "",
                CheckOutTime = x.CheckOutTime > x.CheckInTime ? DateTimeConvert.Time(x.CheckOutTime.TimeOfDay, false) : "",
                BreakOuts = x.BreakOutsFormatted,
                BusinessOuts = x.BusinessOutsFormatted,
                PrivateOuts = x.PrivateOutsFormatted,
                WorkTotalTime = x.WorkTotalTimeFormatted,
                Overtime = x.OvertimeFormatted,
                SubtractionTotalTime = x.TotalSubtractionTimeFormatted,
                Remarks = x.Remarks
            });
        }
        catch
        { }
        IsBusy = false;
    }

    /// <summary>
    /// Shared loader for Daily and the workday-condition reports. It fetches the department's
    /// workdays for the range and keeps those belonging to employees in Employees who were not
    /// deactivated before the range start. It then keeps only rows that match the condition of the
    /// current report type; Daily keeps every workday.
    /// </summary>
    private void LoadStandardReport()
    {
        try
        {
            DateTime startDt = ReportTypeCode == ReportType.Daily ? Date.Date : StartDate.Date;
            DateTime endDt = ReportTypeCode == ReportType.Daily ? Date.Date : EndDate.Date;

            IEnumerable<WorkdayModel> workdays = workdayServices.GetWorkdaysByQuery(null, null, null, startDt, endDt, SelectedDepartment.Id);

            // The SelectMany pairs every workday with every employee and keeps matching ids, which
            // acts as a join on employee id. The result is deferred, so it runs each time GridData
            // is enumerated, with work proportional to workdays times employees.
            workdays = workdays.SelectMany(w => this.Employees, (w, e) => new { w = w, e = e })
                .Where(a => a.e.Id == a.w.Employee.Id)
                .Where(q => !q.e.DeactivatedDate.HasValue || q.e.DeactivatedDate >= startDt)
                .Select(a => a.w);

            // ReportTypeCode appears in every clause, so at most one clause can match; a report
            // type with no clause yields no rows.
            GridData = workdays.Where(x =>
                (ReportTypeCode == ReportType.Daily)
                || (ReportTypeCode == ReportType.WorkOnHoliday && x.HolidayShiftTotalTime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.WorkOnSaturday && x.SaturdayShiftTotalTime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.WorkOnSunday && x.SundayShiftTotalTime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.NightShift && x.NightShiftTotalTime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.OutsideOfShift && x.IsOutsideOfShift)
                || (ReportTypeCode == ReportType.Overtime && x.Overtime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.Undertime && x.Undertime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.LateArrival && x.LateArrivalTime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.EarlyOut && x.EarlyOutTime.TotalMinutes > 0)
                || (ReportTypeCode == ReportType.IrregularBreakOut && x.IsBreakOutsIrregular)
                || (ReportTypeCode == ReportType.Modified && x.ModifiedDate.HasValue)
                ).Select(x => new StandardDailyReportModel()
                {
                    DepartmentDesignation = x.Employee.Department.Designation,
                    EmployeeId = x.Employee.EmployeeId,
                    PersonId = x.Employee.PersonId,
                    FullName = x.Employee.FullName,
                    ShiftDesignation = x.WorkdayShift.Shift.Designation,
                    Date = DateTimeConvert.Date(x.WorkStartTime),
                    CheckInTime = DateTimeConvert.Time(x.CheckInTime.TimeOfDay, true),
                    WorkStartTime = DateTimeConvert.Time(x.WorkStartTime.TimeOfDay, true),
                    WorkEndTime = x.WorkEndTime > x.WorkStartTime ? DateTimeConvert.Time(x.WorkEndTime.TimeOfDay, true) : "",
                    CheckOutTime = x.CheckOutTime > x.CheckInTime ? DateTimeConvert.Time(x.CheckOutTime.TimeOfDay, true) : "",
                    BreakOuts = x.BreakOutsFormatted,
                    BusinessOuts = x.BusinessOutsFormatted,
                    PrivateOuts = x.PrivateOutsFormatted,
                    WorkTotalTime = x.WorkTotalTimeFormatted,
                    Overtime = x.OvertimeFormatted,
                    SubtractionTotalTime = x.TotalSubtractionTimeFormatted,
                    Remarks = x.Remarks
                });
        }
        catch
        { }
        IsBusy = false;
    }
    #endregion

    #region Export Report
    /// <summary>
    /// Starts the export on a foreground STA thread. STA is the apartment that WPF objects need,
    /// and a foreground thread keeps the process alive until the export completes. The text of
    /// parameter is the export format.
    /// </summary>
    private void OnExportReportExecuted(object parameter)
    {
        IsBusy = true;
        Thread exportThread = new Thread(new ThreadStart(() => ExportReportThread(parameter.ToString())));
        exportThread.SetApartmentState(ApartmentState.STA);
        exportThread.Start();
    }

    /// <summary>
    /// Converts the current GridData to string cells using the column definitions of the current
    /// report type. It then prepares and runs the export with the company name, title and visible
    /// filters. IsBusy is cleared before Export runs. GridData must not be null here, because
    /// ToList is called on it.
    /// </summary>
    private void ExportReportThread(string format)
    {
        Status = "Priprema izvještaja za izvezivanje...";

        List<GridViewColumnDefinition> columnDefinitions = GridViewColumnDefinitionFactory.GetColumnDefinitions(ReportTypeCode);
        var list = this.GridData.ToList();
        List<List<string>> dataList = GetDataFromList(columnDefinitions, list);
        // Headers become column names, and each grid column's Excel width, format, sum flag and
        // number flag are passed on.
        IEnumerable<GridColumnDefinition> gridColumnDefinitions = columnDefinitions.Select(x => new GridColumnDefinition()
        {
            ColumnName = x.Header,
            ColumnSize = x.ExcelWidth,
            ColumnFormat = x.ExcelColumnFormat,
            IsSumColumn = x.ExcelIsSumColumn,
            IsNumberColumn = x.ExcelIsNumberColumn
        });

        var filtersDict = GetFilters();
        string companyName = AppParameter.GetStringValue(AppParameterCode.CompanyName);

        GridExport.PrepareExport(format, companyName, Title, filtersDict, gridColumnDefinitions, dataList);

        IsBusy = false;
        GridExport.Export();

        // log action
        SolvatorLogger.LogAction(LogActionCode.ReportExport, "Izvještaj: " + this.Title + GetFiltersForLog() + ", Format: " + format.ToUpper());
    }

    /// <summary>
    /// Produces one list of strings per element, with one string per column definition in the same
    /// order. Values are read by reflection from the property named in DataMemberBinding. Any
    /// failed lookup yields an empty cell instead of an error.
    /// </summary>
    private List<List<string>> GetDataFromList(List<GridViewColumnDefinition> columnDefinitions, List<object> list)
    {
        // The row count is used only as the starting capacity of the rows taken from the list.
        int count = list.Count();
        List<List<string>> dataList = new List<List<string>>(count);

        foreach (var element in list)
        {
            List<string> data = new List<string>();

            foreach (GridViewColumnDefinition gvcd in columnDefinitions)
            {
                string stringValue = "";
                try
                {
                    // lista
                    if (gvcd.DataMemberBinding.EndsWith("]"))
                    {
                        // izvadi index
                        int startIndex = gvcd.DataMemberBinding.IndexOf('[');
                        int endIndex = gvcd.DataMemberBinding.Length - 1;
                        int index = Int32.Parse(gvcd.DataMemberBinding.Substring(startIndex + 1, endIndex - startIndex - 1));

                        // izvadi propertyName
                        string propertyName = gvcd.DataMemberBinding.Substring(0, startIndex);

                        // Get
                        var property = element.GetType().GetProperty(propertyName);
                        List<string> values = (List<string>)property.GetValue(element);

                        stringValue = values[index].ToString();
                    }
                    else
                    {
                        // A missing property or a null value gives an empty string through the
                        // null-conditional chain.
                        stringValue = element.GetType()?.GetProperty(gvcd.DataMemberBinding)?.GetValue(element)?.ToString() ?? string.Empty;
                    }
                }
                catch
                { }

                data.Add(stringValue);
            }

            dataList.Add(data);
        }

        return dataList;
    }

    #endregion

    #region Export Department Reports
    /// <summary>
    /// The dialog supplies the department, format and output path, and nothing happens if it is
    /// cancelled. The export itself runs on a background thread.
    /// </summary>
    private void OnExportDepartmentReportsExecuted(object parameter)
    {
        ExportDepartmentReportsDialog dialog = new ExportDepartmentReportsDialog(this.Departments);
        if (dialog.ShowDialog() == true)
        {
            var department = dialog.SelectedDepartment;
            var format = dialog.Format;
            var path = dialog.Path;

            IsBusy = true;
            Thread exportThread = new Thread(new ThreadStart(() => ExportDepartmentReportsThread(department, format, path)));
            exportThread.IsBackground = true;
            exportThread.Start();
        }
    }

    /// <summary>
    /// Writes one monthly daily-report file per employee of the chosen department, for the current
    /// Month and report type. Rows come from LoadDailyReports exactly as in the single-employee
    /// monthly view, but never pass through GridData. Status shows progress and an estimate of the
    /// minutes left. Any exception ends the loop and shows an error message.
    /// </summary>
    private void ExportDepartmentReportsThread(LookupItem department, string format, string path)
    {
        try
        {
            Status = "Priprema...";

            DateTime startDt = new DateTime(Month.Year, Month.Month, 1);
            DateTime endDt = startDt.AddMonths(1).AddDays(-1);

            // filter employees: the chosen department's, with those deactivated during the month
            Employees = allEmployees.Where(q => (!q.DeactivatedDate.HasValue || q.DeactivatedDate >= startDt) && (department.Id == default(Guid) || q.Department.Id == department.Id)).ToList();

            string companyName = AppParameter.GetStringValue(AppParameterCode.CompanyName);
            List<GridViewColumnDefinition> columnDefinitions = GridViewColumnDefinitionFactory.GetColumnDefinitions(ReportTypeCode);
            // Only header and width are set for these columns; the other Excel settings are not
            // carried over here.
            IEnumerable<GridColumnDefinition> gridColumnDefinitions = columnDefinitions.Select(x => new GridColumnDefinition()
            {
                ColumnName = x.Header,
                ColumnSize = x.ExcelWidth
            });

            // Any report type other than ReportType.MonthlyFBiH gets the "RS " prefix.
            string filePrefix = (ReportTypeCode == ReportType.MonthlyFBiH ? "FBiH " : "RS ") + startDt.ToString("yyMM");

            int count = 0;
            TimeSpan totalTime = new TimeSpan();

            // Employees keeps this export's list afterwards, so any later report that reads
            // Employees without rebuilding it will use this list.
            int employeesCount = Employees.Count();

            // Loaded once and passed into LoadDailyReports, which then skips fetching them for
            // each employee.
            IEnumerable<ShiftScheduleModel> shiftSchedules = shiftScheduleServices.GetAllShiftSchedules();
            IEnumerable<ShiftModel> shifts = shiftServices.GetAllShifts();

            foreach (EmployeeModel emp in Employees)
            {
                DateTime iterationStart = DateTime.Now;

                Status = $"Generisanje izvještaja: {(count + 1).ToString()} / {employeesCount.ToString()}";

                if (count > 0)
                {
                    // The estimate is the average minutes per finished employee times the
                    // employees left: 3 done in 1.5 minutes out of 10 in total gives 0.5 × 7 =
                    // 3.5.
                    double totalMinutesLeft = (totalTime.TotalMinutes / count) * (employeesCount - count);
                    Status += $"\t\tPreostalo minuta: {String.Format("{0:N1}", totalMinutesLeft)}";
                }

                // Passing true leaves out the employee filter, since each file covers a different
                // employee.
                var filtersDict = GetFilters(true);

                // Report Data; each file's rows are kept apart from the grid's GridData
                IEnumerable<object> reportData = LoadDailyReports(emp, startDt, endDt, shiftSchedules, shifts);
                List<List<string>> dataList = GetDataFromList(columnDefinitions, reportData.ToList());

                // The file title is the prefix, the year and month as yyMM, and the employee's
                // full name; it is passed to PrepareExport as the report title.
                string fileName = filePrefix + " - " + emp.FullName;

                // Export
                GridExport.PrepareExport(format, companyName, fileName, filtersDict, gridColumnDefinitions, dataList);
                GridExport.Export(path, true);

                DateTime iterationEnd = DateTime.Now;
                totalTime += (iterationEnd - iterationStart);
                count++;
            }

            // log action
            SolvatorLogger.LogAction(LogActionCode.ReportExport, "Izvještaj za odjel (" + department.Name.Replace("- ", "").Replace(" -", "") + "): " + this.Title + GetFiltersForLog(true) + ", Format: " + format.ToUpper());
        }
        catch
        {
            MessageBox.Show("Došlo je do greške u toku generisanja izvještaja. Pokušajte ponovo.", "Greška u toku generisanja", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        IsBusy = false;
    }
    #endregion

    #region Filters
    /// <summary>
    /// Turns the filter dictionary into text appended to a log message, each entry as ", key:
    /// value"; the result is empty when no filter is visible.
    /// </summary>
    private string GetFiltersForLog(bool ignoreEmployee = false)
    {
        StringBuilder filtersString = new StringBuilder();

        var filtersDict = GetFilters(ignoreEmployee);

        foreach (KeyValuePair<string, string> kvp in filtersDict)
        {
            filtersString.Append(", " + kvp.Key + ": " + kvp.Value);
        }

        return filtersString.ToString();
    }

    /// <summary>
    /// Builds caption-to-value pairs only for filters whose visibility flag is "Visible", so the
    /// same flags that shape the screen decide what exports and logs show. Each fixed caption is
    /// added at most once, so Add never meets a duplicate key.
    /// </summary>
    private Dictionary<string, string> GetFilters(bool ignoreEmployee = false)
    {
        Dictionary<string, string> filters = new Dictionary<string, string>();

        string visible = "Visible";

        if (FilterDepartmentVisibility == visible)
        {
            if (SelectedDepartment.Id == default(Guid))
            {
                filters.Add("Odjel", "Svi odjeli");
            }
            else
            {
                filters.Add("Odjel", SelectedDepartment.FullName);
            }
        }

        if (FilterAbsenceTypeVisibility == visible)
        {
            string absenceTypeKey = "Vrsta odsustva";
            if (SelectedAbsenceType == null || SelectedAbsenceType.Id == default(Guid))
            {
                filters.Add(absenceTypeKey, "Sva odsustva");
            }
            else
            {
                filters.Add(absenceTypeKey, SelectedAbsenceType.Name);
            }
        }

        // The month filter shows the full first-to-last-day range, followed by the local month
        // name chosen in the switch.
        if (FilterMonthVisibility == visible)
        {
            DateTime startDt = new DateTime(Month.Year, Month.Month, 1);
            DateTime endDt = startDt.AddMonths(1).AddDays(-1);

            string monthName = "";
            switch (Month.Month)
            {
                case 1: monthName = "januar"; break;
                case 2: monthName = "februar"; break;
                case 3: monthName = "mart"; break;
                case 4: monthName = "april"; break;
                case 5: monthName = "maj"; break;
                case 6: monthName = "jun"; break;
                case 7: monthName = "jul"; break;
                case 8: monthName = "avgust"; break;
                case 9: monthName = "septembar"; break;
                case 10: monthName = "oktobar"; break;
                case 11: monthName = "novembar"; break;
                case 12: monthName = "decembar"; break;
            }

            filters.Add("Period", startDt.ToString("dd.MM.yyyy") + " - " + endDt.ToString("dd.MM.yyyy.") + " (" + monthName + ")");
        }

        if (FilterStartDateVisibility == visible)
        {
            filters.Add("Od datuma", StartDate.ToString("dd.MM.yyyy."));
        }

        if (FilterEndDateVisibility == visible)
        {
            filters.Add("Do datuma", EndDate.ToString("dd.MM.yyyy."));
        }

        if (FilterDateVisibility == visible)
        {
            filters.Add("Datum", Date.ToString("dd.MM.yyyy."));
        }

        // The employee fields are skipped when the caller asks for that, or when no employee is
        // selected.
        if (!ignoreEmployee && FilterEmployeeVisibility == visible && SelectedEmployee != null)
        {
            filters.Add("Šifra zaposlenika", SelectedEmployee.EmployeeId);
            filters.Add("Ime i prezime", SelectedEmployee.FullName);
        }

        if (FilterTimeUnitsVisibility == visible)
        {
            filters.Add("Obračunska jedinica", SelectedTimeUnit.Name);
        }

        return filters;
    }

    /// <summary>
    /// Keeps only employees with no deactivation date who belong to the selected department, or to
    /// any department when its Id is Guid.Empty. ToList fixes the result, so later reads do not
    /// filter again.
    /// </summary>
    private void LoadFilteredEmployees()
    {
        Employees = allEmployees.Where(x => x.DeactivatedDate == null && (SelectedDepartment.Id == default(Guid) || x.Department.Id == SelectedDepartment.Id)).ToList();
    }
    #endregion

    /// <summary>
    /// Returns the view built in the constructor; the same instance is reused across ReloadModel
    /// calls.
    /// </summary>
    public UserControl UserInterface
    {
        get { return reportsView; }
    }
    public void UpdateView()
    {
    }
}
