/*
 * Drives the employee list screen: it owns the EmployeesView, loads all employees through
 * IEmployeeServices and exposes a filtered subset for the grid. Setting any of the four filter
 * properties reruns UpdateQuery against the last loaded list, which also refreshes the visibility
 * of the edit, delete and hard-delete buttons. Commands open the add/edit dialog or the shift
 * schedule dialog, or ask for confirmation before deactivating or removing an employee; each
 * successful action calls UpdateView to reload. UpdateView has to run before a filter is set,
 * since UpdateQuery reads the loaded list.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Employees
{
    public class EmployeesViewModel : ViewModelBase, IModelControl
    {
        IEmployeeServices employeeServices;
        ITerminalServices terminalServices;

        /// <summary>
        /// Filtered rows for the grid; UpdateQuery replaces the whole sequence and raises the
        /// change notification itself.
        /// </summary>
        public IEnumerable<EmployeeModel> Employees { get; set; }
        /// <summary>
        /// Full list from the last successful load; filters always start from it, so clearing a
        /// filter brings rows back without a database call.
        /// </summary>
        IEnumerable<EmployeeModel> allEmployees { get; set; }
        public bool IsBusy { get; set; }
        public string Status { get; set; }

        private string employeeId;
        /// <summary>
        /// Each filter setter stores the text and refilters straight away.
        /// </summary>
        public string EmployeeId
        {
            get { return employeeId; }
            set
            {
                employeeId = value;
                this.UpdateQuery();
            }
        }

        private string firstName;
        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                this.UpdateQuery();
            }
        }

        private string lastName;
        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                this.UpdateQuery();
            }
        }

        private string cardNumber;

        public string CardNumber
        {
            get { return cardNumber; }
            set
            {
                cardNumber = value;
                this.UpdateQuery();
            }
        }

        private EmployeeModel selectedEmployee;
        /// <summary>
        /// Changing the selection refreshes the button visibility, so the edit and delete flags are
        /// Visible only while an employee is selected.
        /// </summary>
        public EmployeeModel SelectedEmployee
        {
            get { return selectedEmployee; }
            set
            {
                selectedEmployee = value;
                this.OnPropertyChanged("SelectedEmployee");
                this.UpdateBtnVisibility();
            }
        }

        /// <summary>
        /// Gives the visibility name as a string for binding; the empty setter discards any value
        /// written back.
        /// </summary>
        public string PersonIdVisibility
        {
            get { return AppData.IncludePersonId ? "Visible" : "Collapsed"; }
            set { }
        }

        /// <summary>
        /// Edit/delete become Visible when the filtered list has rows and an employee is selected;
        /// hard delete also needs the EnableEmployeeDeleting parameter. Visibility.ToString gives
        /// "Visible" or "Collapsed".
        /// </summary>
        private void UpdateBtnVisibility()
        {
            if (this.Employees != null && this.Employees.Any() && this.SelectedEmployee != null)
            {
                this.EditDeleteBtnVisibility = System.Windows.Visibility.Visible.ToString();
            }
            else
            {
                this.EditDeleteBtnVisibility = System.Windows.Visibility.Collapsed.ToString();
            }
            this.OnPropertyChanged("EditDeleteBtnVisibility");

            // Read on each call, so a change to the parameter shows at the next selection or
            // filter change.
            bool enableEmployeeDeleting = AppParameter.GetBitValue(AppParameterCode.EnableEmployeeDeleting);

            if (enableEmployeeDeleting && this.Employees != null && this.Employees.Any() && this.SelectedEmployee != null)
            {
                this.HardDeleteEmployeeVisibility = System.Windows.Visibility.Visible.ToString();
            }
            else
            {
                this.HardDeleteEmployeeVisibility = System.Windows.Visibility.Collapsed.ToString();
            }
            this.OnPropertyChanged("HardDeleteEmployeeVisibility");
        }

        public string EditDeleteBtnVisibility { get; set; }

        public string HardDeleteEmployeeVisibility { get; set; }

        public DelegateCommand AddEmployeeCommand { get; set; }
        public DelegateCommand EditEmployeeCommand { get; set; }
        public DelegateCommand DeleteEmployeeCommand { get; set; }
        public DelegateCommand HardDeleteEmployeeCommand { get; set; }
        public DelegateCommand AddShiftScheduleCommand { get; set; }
        public string Title { get; set; }
        private EmployeesView employeesView = null;
        /// <summary>
        /// Builds the view eagerly with this object as its DataContext, then creates the services
        /// from the same two settings the dialog uses, and then the commands.
        /// </summary>
        public EmployeesViewModel()
        {
            string emgmtDb = Settings.Default.OLAP_QL;
            string hrmsDb = Settings.Default.RANX_LKP;

            //init UI
            this.employeesView = new EmployeesView();
            this.employeesView.DataContext = this;

            // start services
            this.employeeServices = new EmployeeServices(emgmtDb, hrmsDb);
            this.terminalServices = new TerminalServices(emgmtDb, hrmsDb);

            // init commands
            this.AddEmployeeCommand = new DelegateCommand(OnAddEmployeeExecuted);
            this.EditEmployeeCommand = new DelegateCommand(OnEditEmployeeExecuted);
            this.AddShiftScheduleCommand = new DelegateCommand(OnAddShiftScheduleExecuted);
            this.DeleteEmployeeCommand = new DelegateCommand(OnDeleteEmployeeExecuted);
            this.HardDeleteEmployeeCommand = new DelegateCommand(OnHardDeleteEmployeeExecuted);
            
            this.Title = "Zaposlenici";
        }


        /// <summary>
        /// Returns the view built in the constructor; a new one is made only if the field is null.
        /// </summary>
        public UserControl UserInterface
        {
            get
            {
                if (employeesView == null)
                {
                    employeesView = new EmployeesView();
                    employeesView.DataContext = this;
                }
                return employeesView;
            }
        }

        /// <summary>
        /// Keeps employees whose fields contain every non-blank filter, ignoring case; blank
        /// filters are skipped. Example: FirstName "an" with the other filters blank keeps both
        /// "Ana" and "Ivan".
        /// </summary>
        private void UpdateQuery()
        {
            this.Employees = this.allEmployees.Where(x => (string.IsNullOrWhiteSpace(this.FirstName) || x.FirstName.ToLower().Contains(this.FirstName.ToLower())) &&
                                                          (string.IsNullOrWhiteSpace(this.LastName) || x.LastName.ToLower().Contains(this.LastName.ToLower())) &&
                                                          (string.IsNullOrWhiteSpace(this.EmployeeId) || x.EmployeeId.ToLower().Contains(this.EmployeeId.ToLower())) &&
                                                          (string.IsNullOrWhiteSpace(this.CardNumber) || x.CardNumber.ToLower().Contains(this.CardNumber.ToLower())));
            this.OnPropertyChanged("Employees");
            this.UpdateBtnVisibility();
        }

        private void LoadEmployees()
        {
            LoadEmployeesThread();
        }

        /// <summary>
        /// Runs on the caller's thread. Any exception from loading or filtering is swallowed, so
        /// Employees keeps its previous content, and IsBusy is reset either way.
        /// </summary>
        private void LoadEmployeesThread()
        {
            try
            {
                this.Status = "Pretraga zaposlenika...";
                this.allEmployees = this.employeeServices.GetAllEmployees();
                this.UpdateQuery();
            }
            catch
            {
            }

            this.IsBusy = false;
        }

        /// <summary>
        /// Reloads synchronously, so IsBusy is false again by the time this returns.
        /// </summary>
        public void UpdateView()
        {
            this.IsBusy = true;
            this.Status = "Pretraga zaposlenika...";
            LoadEmployees();
        }

        /// <summary>
        /// Opens the new-employee dialog only while the active count is below the number
        /// GetEmployeeCompanyId(Guid.Empty) returns, which serves as the license limit. Example:
        /// with 50 allowed, 49 active opens the dialog and 50 shows the alert.
        /// </summary>
        private void OnAddEmployeeExecuted(object parameter)
        {
            int numberOfActiveEmployees = employeeServices.GetActiveEmployees().Count();
            int numberOfEmployeesAllowedByLicense = employeeServices.GetEmployeeCompanyId(Guid.Empty);

            if (numberOfActiveEmployees < numberOfEmployeesAllowedByLicense)
            {
                EmployeeCuDialog dialog = new EmployeeCuDialog(null);
                // The list is reloaded only when the dialog ends with DialogResult true.
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    this.UpdateView();
                } 
            }
            else
            {
                DialogParameters param = new DialogParameters()
                {
                    Header = "Nije moguće dodati zaposlenika",
                    Content = $"Unijeli ste maksimalan broj zaposlenika dozvoljen licencom.",
                    OkButtonContent = "U redu"
                };
                RadWindow.Alert(param);
            }                        
        }

        /// <summary>
        /// Three gates: the service's active count must not exceed the limit, the selected employee
        /// must not be deactivated, and the active rows in the filtered list must not exceed the
        /// limit. Example: with 50 allowed, 50 active still allows edits and 51 blocks them.
        /// </summary>
        private void OnEditEmployeeExecuted(object parameter)
        {
            // Counts only the filtered Employees, not the full list.
            var activeEmployees = this.Employees.Where(q => q.DeactivatedDate == null);

            int numberOfActiveEmployees = employeeServices.GetActiveEmployees().Count();
            int numberOfEmployeesAllowedByLicense = employeeServices.GetEmployeeCompanyId(Guid.Empty);

            if (numberOfActiveEmployees > numberOfEmployeesAllowedByLicense)
            {
                DialogParameters param = new DialogParameters()
                {
                    Header = "Nije moguća izmjena zaposlenika",
                    Content = $"Postoji više zaposlenika nego što je licencom dozvoljeno.",
                    OkButtonContent = "U redu"
                };
                RadWindow.Alert(param);

                return;
            }

            // SelectedEmployee is read without a null check; EditDeleteBtnVisibility is Visible
            // only while it is set.
            if (this.SelectedEmployee.DeactivatedDate.HasValue)
            {
                DialogParameters param = new DialogParameters()
                {
                    Header = "Nije moguća izmjena zaposlenika",
                    Content = $"Nije moguće mijenjati podatke o deaktiviranim zaposlenicima.",
                    OkButtonContent = "U redu"
                };
                RadWindow.Alert(param);

                return;
            }

            if (activeEmployees.Count() <= numberOfEmployeesAllowedByLicense)
            {
                EmployeeCuDialog dialog = new EmployeeCuDialog(SelectedEmployee);
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    this.UpdateView();
                }
            }
            else
            {
                DialogParameters param = new DialogParameters()
                {
                    Header = "Izmjene nisu moguće",
                    Content = $"Postoji više zaposlenika nego što je licencom dozvoljeno.",
                    OkButtonContent = "U redu"
                };
                RadWindow.Alert(param);
            }
        }

        /// <summary>
        /// After confirmation, calls DeleteEmployee with the selected Id, which the dialog text
        /// presents as deactivation, then reloads the list.
        /// </summary>
        private void OnDeleteEmployeeExecuted(object parameter)
        {
            var dialog = new SolvatorDialog(
                "Deaktiviranje zaposlenika...",
                $"Ukoliko deaktivirate zaposlenika nećete moći više dodavati odsustva i radne dane za zaposlenika.\nZaposlenik će i dalje biti vidljiv u izvještajima.\n\nDa li ste sigurni da želite da deaktivirate zaposlenika \"{SelectedEmployee.FullName}\"?");

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this.employeeServices.DeleteEmployee(SelectedEmployee.Id);

                UpdateView();
            }
        }

        /// <summary>
        /// Same flow as deactivation but calls HardDeleteEmployee; HardDeleteEmployeeVisibility is
        /// Visible only when EnableEmployeeDeleting is set.
        /// </summary>
        private void OnHardDeleteEmployeeExecuted(object parameter)
        {
            var dialog = new SolvatorDialog("Brisanje zaposlenika iz baze...", $"Ukoliko izbrišete zaposlenika iz baze, biće izbrisani i svi podaci vezani za tog zaposlenika.\n\nDa li ste sigurni da želite da izbrišete zaposlenika \"{SelectedEmployee.FullName}\"?");
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this.employeeServices.HardDeleteEmployee(SelectedEmployee.Id);

                this.UpdateView();
            }
        }

        /// <summary>
        /// Opens the shift schedule dialog for the selected employee and reloads the list when it
        /// returns true.
        /// </summary>
        private void OnAddShiftScheduleExecuted(object parameter)
        {
            EmployeeShiftScheduleDialog dialog = new EmployeeShiftScheduleDialog(SelectedEmployee);
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this.UpdateView();
            }
        }
    }
}
