/*
 * A modal window that adds a new absence or edits an existing one. The constructor creates the
 * services, loads active employees into three autocomplete boxes and absence types into a combo
 * box. With no absence it sets default dates; with an absence it fills and locks the fields.
 * Choosing an employee in any box stores it in selectedEmployee and mirrors it to the other two
 * boxes; the validators and the accept handler read that field. Accept validates, builds a binding
 * model and either adds or updates, then sets DialogResult to true so the caller knows a save
 * happened.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.WPF.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PELBETOR.WPF.Controls.Absences
{
    /// <summary>
    /// Interaction logic for AbsenceCuDialog.xaml
    /// </summary>
    public partial class AbsenceCuDialog : Window
    {
        #region Fields
        /// <summary>
        /// The chosen employee. It comes from an autocomplete selection or, when editing, from the
        /// absence, and stays null until then; ValidateEmployee rejects null.
        /// </summary>
        private EmployeeModel selectedEmployee;
        private IEnumerable<EmployeeModel> allEmployees;

        /// <summary>
        /// The absence being edited, or null when adding. This null test picks the title, the
        /// overlap rule in ValidateDates and whether accept adds or updates.
        /// </summary>
        AbsenceModel cuAbsence;

        IEmployeeServices employeeServices;
        IWorkdayServices workdayServices;
        IAbsenceServices absenceServices;
        #endregion

        public AbsenceCuDialog(AbsenceModel absence)
        {
            InitializeComponent();

            string OLAP_QL = Settings.Default.OLAP_QL;
            string RANX_LKP = Settings.Default.RANX_LKP;

            employeeServices = new EmployeeServices(OLAP_QL, RANX_LKP);
            absenceServices = new AbsenceServices();
            workdayServices = new WorkdayServices();

            // One list feeds all three boxes, so the item selected in one box is the same object
            // the other two can select.
            allEmployees = employeeServices.GetActiveEmployees();
            
            cmbAbsenceTypes.ItemsSource = absenceServices.GetActiveAbsenceTypes(false);
            
            acEmployeeCompanyId.ItemsSource = allEmployees;
            acFirstName.ItemsSource = allEmployees;
            acLastName.ItemsSource = allEmployees;

            cuAbsence = absence;

            if (absence == null)
            {
                Title = "Dodavanje odsustva...";
                dtStart.SelectedValue = DateTime.Now;
                // The default end is one day after the start, so the default range passes the
                // end-before-start check.
                dtEnd.SelectedValue = DateTime.Now.AddDays(1);
            }
            else
            {
                Title = "Izmjena odsustva...";
                // The employee is locked when editing, so an update always keeps the original
                // employee.
                acEmployeeCompanyId.IsEnabled = false;
                acFirstName.IsEnabled = false;
                acLastName.IsEnabled = false;
                
                // selectedEmployee is set directly here, so validation does not rely on the boxes
                // raising a selection change for the filled-in text.
                selectedEmployee = cuAbsence.Employee;
                acEmployeeCompanyId.SearchText = absence.Employee.EmployeeId;
                acFirstName.SearchText = absence.Employee.FirstName;
                acLastName.SearchText = absence.Employee.LastName;

                dtStart.SelectedValue = absence.StartDate;
                dtEnd.SelectedValue = absence.EndDate;

                txtDescription.Text = absence.Description;
                // Accept later casts SelectedValue to LookupItem, so this value must be a
                // LookupItem for its Id to be read.
                cmbAbsenceTypes.SelectedValue = absence.AbsenceType;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, and ShowDialog returns false to the caller.
            DialogResult = false;
        }
        #region Validations
        private bool ValidateEmployee()
        {
            // The label is cleared first so an earlier message does not stay after the problem is
            // fixed.
            lblEmployeeValidation.Content = "";
            if (selectedEmployee == null)
            {
                lblEmployeeValidation.Content = "Izaberite zaposlenika";
                return false;
            }
            return true;
        }

        private bool ValidateDates()
        {
            // Checks run in order and stop at the first failure, so the label shows one message at
            // a time. Equal dates pass, because only an end strictly before the start fails: start
            // and end both on the 5th are accepted.
            lblDateValidation.Content = "";
            if (!dtStart.SelectedValue.HasValue)
            {
                lblDateValidation.Content = "Izaberite datum početka odsustva";
                return false;
            }
            if (!dtEnd.SelectedValue.HasValue)
            {
                lblDateValidation.Content = "Izaberite datum završetka odsustva";
                return false;
            }
            if (dtEnd.SelectedValue < dtStart.SelectedValue)
            {
                lblDateValidation.Content = "Početni datum mora biti manji od krajnjeg";
                return false;
            }
            // Looks up this employee's absences between the chosen dates, by date only. When
            // adding, any match blocks saving. When editing, any match other than the edited
            // absence blocks saving, so the edited absence does not conflict with itself.
            if (selectedEmployee != null && dtStart.SelectedValue != null && dtEnd.SelectedValue != null) {
                // The time of day is dropped with .Date on both ends before the lookup. The last
                // two filters are passed as default(Guid).
                var absences = absenceServices.GetAbsencesByQuery(selectedEmployee.EmployeeId, null, null, dtStart.SelectedValue.Value.Date, dtEnd.SelectedValue.Value.Date, default(Guid), default(Guid));
                if (absences.Any(q => cuAbsence == null || q.Id != cuAbsence.Id))
                {
                    lblDateValidation.Content = "Odsustvo već postoji u izabranom periodu";
                    return false;
                }
                
            }
            return true;
        }
        #endregion
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // All checks run before the result is tested, so all labels show their messages at
            // the same time.
            var validDates = ValidateDates();
            var validEmployee = ValidateEmployee();
            // The type check is written inline and sets its own label, so all three labels are
            // updated before the early return.
            lblAbsenceTypeValidation.Content = cmbAbsenceTypes.SelectedValue == null ? "Izaberite tip odsustva" : "";
            if (!validDates || !validEmployee || cmbAbsenceTypes.SelectedValue == null)
                return;
            try
            {
                var absenceToCuModel = new AbsenceBindingModel();
                // The selected item is cast to LookupItem, and its Id is stored as the type.
                absenceToCuModel.AbsenceTypeId = (cmbAbsenceTypes.SelectedValue as LookupItem).Id;
                absenceToCuModel.EmployeeId = selectedEmployee.Id;
                // Both dates are stored at midnight, which matches the date-only overlap lookup.
                absenceToCuModel.StartDate = dtStart.SelectedValue.Value.Date;
                absenceToCuModel.EndDate = dtEnd.SelectedValue.Value.Date;

                absenceToCuModel.Description = txtDescription.Text;
                
                if (cuAbsence == null)
                {
                    absenceServices.AddAbsence(absenceToCuModel);
                }
                else
                {
                    absenceServices.UpdateAbsence(cuAbsence.Id, absenceToCuModel);
                }
                // Closing with true makes the caller reload its list.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any exception from building or saving shows its message in an alert, and the
                // dialog stays open with the entered values.
                Telerik.Windows.Controls.RadWindow.Alert(ex.Message);
            }

        }
        /// <summary>
        /// One handler is shared by all three boxes, so the sender tells which box changed.
        /// </summary>
        private void employeeAutocomplete_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedEmployee = (sender as Telerik.Windows.Controls.RadAutoCompleteBox).SelectedItem as EmployeeModel;
            // A cleared selection leaves selectedEmployee null and does not change the other
            // boxes.
            if (selectedEmployee != null)
            {
                acEmployeeCompanyId.SelectedItem = selectedEmployee;
                acFirstName.SelectedItem = selectedEmployee;
                acLastName.SelectedItem = selectedEmployee;
                // The overlap check runs again because it depends on the employee.
                ValidateDates();
            }
        }

        private void RadDatePicker_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking key presses handled stops typed input, so dates can only be picked.
            e.Handled = true;
        }

        private void dt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dt = (sender as Telerik.Windows.Controls.RadDatePicker);
            try
            {
                // Reading .Value of an empty Nullable throws, so an empty picker ends up in the
                // catch and is reset to the current time.
                var date = dt.SelectedValue.Value;
            }
            catch
            {
                dt.SelectedValue = DateTime.Now;
                e.Handled = true;
            }
            // Both the start and the end picker run this handler, so either change checks the
            // range and overlap again.
            ValidateDates();
        }
    }
}
