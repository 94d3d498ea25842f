/*
 * Loads terminal log records from ITerminalServices into AllTerminalLogs for one terminal and date
 * range, then narrows them in memory into TerminalLogs for display. The terminal and date setters
 * reload from the service through UpdateView. The name, employee and type setters only re-run
 * FilterData on rows already loaded. The constructor keeps updateViewAllowed false while it fills
 * the lookup lists and defaults, so those setters make no calls, then runs one load once the view
 * exists. Selecting a log looks for a matching photo file on disk and exposes it together with a
 * visibility string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.TerminalLogs
{
    public class TerminalLogsViewModel : ViewModelBase, IModelControl
    {
        private TerminalLogsView terminalLogsView = null;

        private ITerminalServices terminalServices;
        private IEnumerable<TerminalLogModel> terminalLogs;
        private TerminalLogModel selectedLog;

        private String employeeId;
        private String employeeCompanyId;
        private String firstName;
        private String lastName;
        private DateTime startDateTime;
        private DateTime endDateTime;
        private LookupItem selectedTerminalLogType;
        private TerminalModel selectedTerminal;
        /// <summary>
        /// While false, UpdateView does nothing, so the SelectedTerminal, StartDateTime and
        /// EndDateTime assignments in the constructor make no service calls.
        /// </summary>
        private Boolean updateViewAllowed = false;
        private System.Windows.Media.Imaging.BitmapImage capturedPhoto;
        /// <summary>
        /// Kept in step with CapturedPhoto by its setter: "Visible" when a photo is set, otherwise
        /// "Hidden". It starts hidden because no photo is loaded.
        /// </summary>
        private String capturedPhotoVisibility = "Hidden";

        public String Title { get; set; }
        public String Status { get; set; }
        public Boolean IsBusy { get; set; }

        public IEnumerable<TerminalLogModel> TerminalLogs
        {
            get
            {
                return terminalLogs;
            }
            set
            {
                terminalLogs = value;
                OnPropertyChanged("TerminalLogs");
            }
        }

        /// <summary>
        /// Unfiltered result of the last successful GetLogs call. It stays null until a load
        /// succeeds, and while it is null FilterData leaves TerminalLogs untouched.
        /// </summary>
        public IEnumerable<TerminalLogModel> AllTerminalLogs { get; set; }

        public TerminalLogModel SelectedLog {
            get
            {
                return selectedLog;
            }
            set
            {
                selectedLog = value;
                try
                {
                    // The photo name is the log's local time as a 14-digit yyyyMMddHHmmss stamp, a
                    // dash, and the employee id, e.g. EmployeeId "17" gives "<stamp>-17.jpg". The
                    // file is looked up under Photos/<TerminalId> in the application folder. A
                    // null value, or any exception on the way, lands in the catch and clears the
                    // photo.
                    String photoFileName = selectedLog.LogDateTime.ToString("yyyyMMddHHmmss") + "-" + selectedLog.EmployeeId + ".jpg";
                    String folderPath =  Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Photos", this.selectedLog.TerminalId.ToString());
                    String photoPath = Path.Combine(folderPath, photoFileName);
                    if (File.Exists(photoPath))
                    {
                        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                        bitmap.BeginInit();
                        // BitmapImage accepts its source only between BeginInit and EndInit;
                        // EndInit then loads from this file path.
                        bitmap.UriSource = new Uri(photoPath); // File path
                        bitmap.EndInit();
                        CapturedPhoto = bitmap;
                    } else
                    {
                        CapturedPhoto = null;
                    }
                } catch
                {
                    CapturedPhoto = null;
                }
            }
        }

        public IEnumerable<LookupItem> TerminalLogTypes { get; set; }
        public IEnumerable<TerminalModel> Terminals { get; set; }
        /// <summary>
        /// Setting EmployeeId re-filters the loaded rows at once. The same value is also passed to
        /// GetLogs on the next reload.
        /// </summary>
        public String EmployeeId
        {
            get
            {
                return employeeId;
            }
            set
            {
                employeeId = value;
                FilterData();
            }
        }
        public String EmployeeCompanyId
        {
            get
            {
                return employeeCompanyId;
            }
            set
            {
                employeeCompanyId = value;
                FilterData();
            }
        }
        public String FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                firstName = value;
                FilterData();
            }
        }
        public String LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                lastName = value;
                FilterData();
            }
        }
        /// <summary>
        /// Changing either date re-queries the service through UpdateView, whereas the text and
        /// type filters only re-filter what is already loaded.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {
                startDateTime = value;
                UpdateView();
            }
        }
        public DateTime EndDateTime
        {
            get
            {
                return endDateTime;
            }
            set
            {
                endDateTime = value;
                UpdateView();
            }
        }
        public LookupItem SelectedTerminalLogType
        {
            get
            {
                return selectedTerminalLogType;
            }
            set
            {
                selectedTerminalLogType = value;
                FilterData();
            }
        }
        public TerminalModel SelectedTerminal
        {
            get
            {
                return selectedTerminal;
            }
            set
            {
                selectedTerminal = value;
                UpdateView();
            }
        }

        public DelegateCommand SearchCommand { get; set; }

        public String CapturedPhotoVisibility
        {
            get {
                return capturedPhotoVisibility;
            }
            set {
                capturedPhotoVisibility = value;
                OnPropertyChanged("CapturedPhotoVisibility");
            }
        }

        public System.Windows.Media.Imaging.BitmapImage CapturedPhoto
        {
            get { return capturedPhoto; }
            set
            {
                capturedPhoto = value;
                OnPropertyChanged("CapturedPhoto");
                CapturedPhotoVisibility = capturedPhoto != null ? "Visible" : "Hidden";
            }
        }

        public TerminalLogsViewModel()
        {
            String OLAP_QL = Settings.Default.OLAP_QL;
            String RANX_LKP = Settings.Default.RANX_LKP;

            this.terminalServices = new TerminalServices(OLAP_QL, RANX_LKP, false);

            this.Terminals = new List<TerminalModel>();
            Title = "Prijave/odjave sa terminala";
            // This blank-Designation item is the default selection. FilterData treats a blank
            // Designation as no restriction on IsProcessed. Its setter runs FilterData here, which
            // does nothing because AllTerminalLogs is still null.
            SelectedTerminalLogType = new LookupItem
            {
                Id = Guid.Empty,
                Designation = "",
                Name = "- Sve prijave/odjave -"
            };

            // The casts below rely on this property holding a List. In FilterData, Designation "0"
            // keeps unprocessed rows and "1" keeps processed ones.
            TerminalLogTypes = new List<LookupItem>();

            ((List<LookupItem>)TerminalLogTypes).Add(SelectedTerminalLogType);
            ((List<LookupItem>)TerminalLogTypes).Add(new LookupItem
            {
                Id = Guid.NewGuid(),
                Designation = "0", // false
                Name = "Neobrađene prijave/odjave"
            });
            ((List<LookupItem>)TerminalLogTypes).Add(new LookupItem
            {
                Id = Guid.NewGuid(),
                Designation = "1", // true
                Name = "Obrađene prijave/odjave"
            });

            // Placeholder with Guid.Empty, listed ahead of the service's terminals and selected by
            // default. Its Id is what GetLogs receives until another terminal is picked.
            TerminalModel tm = new TerminalModel
            {
                Id = Guid.Empty,
                Name = "- Svi terminali -"
            };

            ((List<TerminalModel>)this.Terminals).Add(tm);

            foreach (TerminalModel terminal in this.terminalServices.GetAllTerminals())
            {
                ((List<TerminalModel>)this.Terminals).Add(terminal);
            }

            SelectedTerminal = tm;

            // The default range runs from today's midnight to tomorrow's midnight, one calendar
            // day.
            StartDateTime = DateTime.Now.Date;
            EndDateTime = DateTime.Now.Date.AddDays(1);
            SearchCommand = new DelegateCommand(OnSearchExecuted);

            this.terminalLogsView = new TerminalLogsView();
            this.terminalLogsView.DataContext = this;

            // Loading is enabled only after every default is set and the view is attached, and
            // then exactly one initial load runs.
            this.updateViewAllowed = true;

            this.UpdateView();
        }

        private void OnSearchExecuted(Object parameter)
        {
            this.UpdateView();
        }

        public UserControl UserInterface
        {
            get { return terminalLogsView; }
        }

        void LoadLogs()
        {
            try
            {
                // Queries by terminal, employee id and date range. On an exception the error is
                // logged, AllTerminalLogs keeps its previous rows and TerminalLogs is not rebuilt.
                this.AllTerminalLogs = terminalServices.GetLogs(
                SelectedTerminal.Id,
                EmployeeId, StartDateTime, EndDateTime);

                FilterData();
            }
            catch (Exception e)
            {
                SolvatorLogger.LogError(LogErrorType.App, e);
            }

            // Reset whether the load succeeded or failed.
            this.IsBusy = false;
        }

        public void UpdateView()
        {
            if (this.updateViewAllowed)
            {
                this.IsBusy = true;
                this.Status = "Pretraga zapisa...";
                // Dispatcher.Invoke runs LoadLogs synchronously on the UI thread, so UpdateView
                // returns only after the rows are loaded and filtered.
                Application.Current.Dispatcher.Invoke(new Action(() => this.LoadLogs()));
            }
        }

        public void FilterData()
        {
            if (this.AllTerminalLogs != null)
            {

                // All conditions are ANDed. Each text filter passes when blank; otherwise it is a
                // case-insensitive substring test, e.g. EmployeeId "12" matches "0125" but not
                // "0215". The Where is lazy, so the predicate reads the filter properties whenever
                // TerminalLogs is enumerated, not at assignment.
                this.TerminalLogs =
                    this.AllTerminalLogs.Where(log =>
                       (String.IsNullOrWhiteSpace(this.EmployeeId) || log.EmployeeId.IndexOf(this.EmployeeId, 0, StringComparison.CurrentCultureIgnoreCase) != -1) &&
                       (String.IsNullOrWhiteSpace(this.EmployeeCompanyId) || log.EmployeeCompanyId.IndexOf(this.EmployeeCompanyId, 0, StringComparison.CurrentCultureIgnoreCase) != -1) &&
                       (String.IsNullOrWhiteSpace(this.FirstName) || log.FirstName.IndexOf(this.FirstName, 0, StringComparison.CurrentCultureIgnoreCase) != -1) &&
                       (String.IsNullOrWhiteSpace(this.LastName) || log.LastName.IndexOf(this.LastName, 0, StringComparison.CurrentCultureIgnoreCase) != -1) &&
                       (SelectedTerminalLogType == null || SelectedTerminalLogType.Designation == "" || (SelectedTerminalLogType.Designation == "0" && !log.IsProcessed) || (SelectedTerminalLogType.Designation == "1" && log.IsProcessed))
                    );
            }
        }
    }
}
