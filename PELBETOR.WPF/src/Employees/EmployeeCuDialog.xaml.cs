/*
 * Shows a modal form that adds a new employee or edits an existing one, and saves the result
 * through IEmployeeServices. The constructor sets up the services. It loads the employee list used
 * for duplicate checks, the departments and the terminals. It then either fills the form from the
 * given model or prepares an empty one with every terminal ticked. ValidateInputs runs the field
 * checks in a fixed order; the checks share the cached employees list and the single lblValidation
 * label, so the first failing check sets the message. Accept validates against a freshly loaded
 * list, copies the form into the model, saves it, and then either closes the dialog or clears the
 * form for the next entry.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PELBETOR.WPF.Controls.Employees
{
    public partial class EmployeeCuDialog : Window
    {
        /// <summary>
        /// The model being created or edited; Accept treats an Id of Guid.Empty as not yet
        /// inserted, and the validators compare against this Id so the employee's own values don't
        /// count as duplicates.
        /// </summary>
        private EmployeeModel employeeCu;
        IEmployeeServices employeeServices;
        IDepartmentServices departmentServices;
        ITerminalServices terminalServices;
        /// <summary>
        /// Cached employee list for the uniqueness checks; loaded in the constructor and replaced
        /// only when a validator runs with checkInDb set.
        /// </summary>
        IEnumerable<EmployeeModel> employees;

        public EmployeeCuDialog(EmployeeModel employee)
        {
            this.InitializeComponent();

            string emgmtDb = Settings.Default.OLAP_QL;
            string hrmsDb = Settings.Default.RANX_LKP;

            // services
            employeeServices = new EmployeeServices(emgmtDb, hrmsDb);
            // Loaded here so that ValidateInputs without checkInDb can check duplicates from
            // memory instead of calling the service.
            employees = employeeServices.GetAllEmployees();
            departmentServices = new DepartmentServices();
            terminalServices = new TerminalServices(emgmtDb, hrmsDb);

            // init combo boxes
            this.cmbDepartments.ItemsSource = departmentServices.GetAllDepartments();
            // ToList fetches the terminals once, but this Select and the later ones are deferred
            // and build new LookupItem objects whenever the sequence is enumerated.
            IEnumerable<LookupItem> terminals = terminalServices.GetAllTerminals().ToList().Select(x => new LookupItem()
            {
                Id = x.Id,
                Name = x.Name
            });

            // The terminal id box is display only; Accept does not copy it into the model.
            txtEmployeeTerminalId.IsEnabled = false;

            // new or edit existing
            if (employee == null)
            {
                // new
                this.Title = "Unos novog zaposlenika";
                this.employeeCu = new EmployeeModel();
                // A new employee is shown the terminal id the service hands out next, and every
                // terminal starts ticked.
                txtEmployeeTerminalId.Text = employeeServices.GetEmployeeTerminalId();
                terminals = terminals.Select(x => new LookupItem
                {
                    Id = x.Id,
                    Name = x.Name,
                    IsChecked = true
                });
            }
            else
            {
                // edit
                this.employeeCu = employee;
                this.Title = "Izmjena podataka o zaposleniku";
                this.txtFirstName.Text = employee.FirstName;
                this.txtLastName.Text = employee.LastName;
                this.txtCardNumber.Text = employee.CardNumber;
                this.txtEmployeeCompanyId.Text = employee.EmployeeId;
                this.txtPersonId.Text = employee.PersonId;
                this.txtEmployeeTerminalId.Text = employee.EmployeeTerminalId;
                this.txtPhone.Text = employee.Phone;
                this.txtMobile.Text = employee.Mobile;
                this.txtEmail.Text = employee.Email;
                // The combo selects this only if an equal item is among the departments returned
                // by GetAllDepartments.
                this.cmbDepartments.SelectedItem = employee.Department;
                // Accept-and-continue is hidden when editing, so Accept(true) comes only from
                // new-employee mode, and the company id of an existing employee is locked.
                this.btnAcceptAndContinue.Visibility = Visibility.Hidden;
                this.txtEmployeeCompanyId.IsEnabled = false;

                // With no stored terminals, IsChecked keeps its default; otherwise a terminal is
                // ticked when one of the employee's terminals has the same Id, e.g. stored Ids A
                // and C tick A and C out of A, B, C.
                if (employeeCu.Terminals != null && employeeCu.Terminals.Count() > 0)
                {
                    terminals = terminals.Select(x => new LookupItem
                    {
                        Id = x.Id,
                        Name = x.Name,
                        IsChecked = employeeCu.Terminals.Where(q => q.Id == x.Id).FirstOrDefault() != null ? true : false
                    });
                }
            }

            // Person id field and label are shown only when AppData.IncludePersonId is set; a
            // hidden field that holds text is still validated.
            txtPersonId.Visibility = AppData.IncludePersonId ? Visibility.Visible : Visibility.Collapsed;
            lblPersonId.Visibility = AppData.IncludePersonId ? Visibility.Visible : Visibility.Collapsed;

            lstTerminals.ItemsSource = terminals;
        }

        /// <summary>
        /// Rejects the code "0" and any code already held by a different employee; a match with the
        /// same Id as employeeCu is the employee itself and passes. An empty code passes here,
        /// because ValidateInputs checks presence first.
        /// </summary>
        private bool ValidateEmployeeId(bool checkInDb = false)
        {
            this.txtEmployeeCompanyId.Text = this.txtEmployeeCompanyId.Text.Trim();

            // Only the exact text "0" is caught here; "00" goes on to the duplicate check.
            if (txtEmployeeCompanyId.Text == "0")
            {
                this.lblValidation.Content = "Nula ne može biti šifra zaposlenika";
                return false;
            }

            if (checkInDb)
            {
                // Each validator reloads on its own when checkInDb is set, so one Accept can read
                // the list up to three times.
                employees = employeeServices.GetAllEmployees();
            }

            var employeeWithId = employees.Where(q => q.EmployeeId == txtEmployeeCompanyId.Text).FirstOrDefault();
            // The comparison is an exact, case-sensitive string match against the stored value.
            if ((employeeCu == null && employeeWithId != null) || (employeeCu != null && employeeWithId != null && employeeWithId.Id != employeeCu.Id))
            {
                this.lblValidation.Content = "Ova šifra je unesena za drugog zaposlenika";
                return false;
            }

            this.lblValidation.Content = "";
            return true;
        }

        /// <summary>
        /// Same duplicate rule as ValidateEmployeeId, applied to the person id, except that an
        /// empty person id is allowed and skips the check.
        /// </summary>
        private bool ValidatePersonId(bool checkInDb = false)
        {
            this.txtPersonId.Text = this.txtPersonId.Text.Trim();

            if (string.IsNullOrEmpty(txtPersonId.Text))
            {
                return true;
            }

            if (checkInDb)
            {
                employees = employeeServices.GetAllEmployees();
            }

            var employeeWithId = employees.Where(q => q.PersonId == txtPersonId.Text).FirstOrDefault();
            if ((employeeCu == null && employeeWithId != null) || (employeeCu != null && employeeWithId != null && employeeWithId.Id != employeeCu.Id))
            {
                this.lblValidation.Content = "Ovaj ID Osobe je unesen za drugog zaposlenika";
                return false;
            }

            this.lblValidation.Content = "";
            return true;
        }

        /// <summary>
        /// Clears the message, then allows an empty card; otherwise the trimmed text must be 5 to
        /// 10 characters long and not belong to another employee. Example: "1234" fails on length,
        /// and "12345" goes on to the duplicate check.
        /// </summary>
        private bool ValidateCardNumber(bool checkInDb = false)
        {
            this.lblValidation.Content = "";
            this.txtCardNumber.Text = txtCardNumber.Text.Trim();

            if (string.IsNullOrWhiteSpace(txtCardNumber.Text))
            {
                return true;
            }

            if (txtCardNumber.Text.Length < 5 || txtCardNumber.Text.Length > 10)
            {
                this.lblValidation.Content = "Broj kartice mora sadržati od 5 do 10 brojeva";
                return false;
            }

            if (checkInDb)
            {
                employees = employeeServices.GetAllEmployees();
            }

            var employeeWithCard = employees.Where(q => q.CardNumber == this.txtCardNumber.Text).FirstOrDefault();
            if ((employeeCu == null && employeeWithCard != null) || (employeeCu != null && employeeWithCard != null && employeeWithCard.Id != employeeCu.Id))
            {
                this.lblValidation.Content = "Ova kartica je unesena za drugog zaposlenika";
                return false;
            }

            // On success the label stays cleared from the start of this method.
            return true;
        }

        /// <summary>
        /// Trims every text box in place, then checks in order: code present, code unique, person
        /// id unique, first name, last name, card, department. It stops at the first failure, whose
        /// message is left in lblValidation.
        /// </summary>
        private bool ValidateInputs(bool checkInDb = false)
        {
            this.txtEmployeeCompanyId.Text = this.txtEmployeeCompanyId.Text.Trim();
            this.txtPersonId.Text = this.txtPersonId.Text.Trim();
            this.txtFirstName.Text = this.txtFirstName.Text.Trim();
            this.txtLastName.Text = this.txtLastName.Text.Trim();
            this.txtCardNumber.Text = this.txtCardNumber.Text.Trim();
            this.txtPhone.Text = this.txtPhone.Text.Trim();
            this.txtMobile.Text = this.txtMobile.Text.Trim();
            this.txtEmail.Text = this.txtEmail.Text.Trim();
            this.lblValidation.Content = "";

            // validate presence
            if (this.txtEmployeeCompanyId.Text == "")
            {
                this.lblValidation.Content = "Unesite šifru zaposlenika";
                return false;
            }

            // validate uniqueness
            if (!ValidateEmployeeId(checkInDb))
            {
                return false;
            }

            // validate person id
            if (!ValidatePersonId(checkInDb))
            {
                return false;
            }

            if (this.txtFirstName.Text == "")
            {
                this.lblValidation.Content = "Unesite ime zaposlenika";
                return false;
            }

            if (this.txtLastName.Text == "")
            {
                this.lblValidation.Content = "Unesite prezime zaposlenika";
                return false;
            }

            // validate uniqueness
            if (!ValidateCardNumber(checkInDb))
            {
                return false;
            }

            // An edited employee whose department was not found in the combo also stops here.
            if (this.cmbDepartments.SelectedValue == null)
            {
                this.lblValidation.Content = "Izaberite odjel";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the form: validates against a fresh list, copies the fields and ticked terminals
        /// into employeeCu, and inserts or updates it. It then closes the dialog, or for
        /// accept-and-continue clears the form for another employee.
        /// </summary>
        private void Accept(bool acceptAndContinue)
        {
            // checkInDb true reloads employees, so duplicates added since the dialog opened are
            // caught.
            if (!this.ValidateInputs(true))
            {
                return;
            }

            // fill model
            this.employeeCu.CardNumber = this.txtCardNumber.Text.Trim();
            this.employeeCu.Email = this.txtEmail.Text.Trim();
            this.employeeCu.Phone = this.txtPhone.Text.Trim();
            this.employeeCu.Mobile = this.txtMobile.Text.Trim();
            this.employeeCu.EmployeeId = this.txtEmployeeCompanyId.Text.Trim();
            this.employeeCu.PersonId = this.txtPersonId.Text.Trim();
            this.employeeCu.FirstName = this.txtFirstName.Text.Trim();
            this.employeeCu.LastName = this.txtLastName.Text.Trim();
            this.employeeCu.Department = (LookupItem)this.cmbDepartments.SelectedItem;

            List<LookupItem> activeList = new List<LookupItem>();

            // Only terminals with IsChecked set are stored; unticked ones are left out of the
            // employee's list.
            foreach (LookupItem item in this.lstTerminals.Items)
            {
                if (item.IsChecked)
                {
                    activeList.Add(item);
                }
            }

            this.employeeCu.Terminals = activeList;

            // commit changes to db
            if (this.employeeCu.Id == Guid.Empty)
            {
                // new; a failed insert returns null, and the model is kept with its empty Id
                this.employeeCu = this.employeeServices.AddEmployee(this.employeeCu) ?? this.employeeCu;
            }
            else
            {
                // existing
                this.employeeServices.UpdateInfo(this.employeeCu);
            }

            // Plain Accept closes the dialog once the employee has an Id, and an update keeps its
            // existing Id, so it closes too; a failed insert or accept-and-continue goes to the
            // else branch.
            if (acceptAndContinue == false && this.employeeCu.Id != Guid.Empty)
            {
                // close dialog
                this.DialogResult = true;
            }
            else
            {
                //clear input
                if (this.employeeCu.Id == Guid.Empty)
                {
                    // An employee still without an Id was not inserted, and the form is left
                    // filled.
                    lblValidation.Content = "Došlo je do greške prilikom unosa";
                }
                else
                {
                    // A fresh model makes the next Accept insert again; the person id, department
                    // and terminal ticks are kept from the previous entry.
                    this.employeeCu = new EmployeeModel();
                    this.txtFirstName.Text = "";
                    this.txtLastName.Text = "";
                    this.txtCardNumber.Text = "";
                    this.txtEmployeeCompanyId.Text = "";
                    this.txtEmployeeTerminalId.Text = employeeServices.GetEmployeeTerminalId();
                    this.txtPhone.Text = "";
                    this.txtMobile.Text = "";
                    this.txtEmail.Text = "";
                    this.txtEmployeeCompanyId.Focus();
                }
            }
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.Accept(false);
        }

        private void btnAcceptAndContinue_Click(object sender, RoutedEventArgs e)
        {
            this.Accept(true);
        }

        /// <summary>
        /// Setting DialogResult closes the modal window and makes ShowDialog return false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Revalidates from the cached list on each text change to refresh the message; the result
        /// is ignored and nothing is saved.
        /// </summary>
        private void TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.ValidateInputs();
        }
    }
}
