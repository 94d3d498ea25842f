/*
 * Creates or edits one standby record for an employee. The constructor loads active employees into
 * three linked autocomplete boxes. It then either fills defaults (today, 08:00–16:00) or copies
 * the passed record's values and locks the employee boxes. The selection and picker change
 * handlers rerun ValidateTimes, so the validation label updates as the user edits. The accept
 * button runs both validators, builds a new model carrying the edited record's Id, and adds or
 * updates it depending on whether that Id is Guid.Empty.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.StandbyTimes;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.StandbyTime
{
    /// <summary>
    /// Interaction logic for StandbyTimeCuDialog.xaml
    /// </summary>
    public partial class StandbyTimeCuDialog : Window
    {
        /// <summary>
        /// Set from any of the three autocomplete boxes, or from the passed record when editing;
        /// null means no employee is chosen, and saving is blocked.
        /// </summary>
        private EmployeeModel selectedEmployee = null;
        private System.Collections.Generic.IEnumerable<EmployeeModel> allEmployees;
        /// <summary>
        /// Holds the record being edited, or a fresh model in add mode; its Id decides add versus
        /// update and keeps the record from matching itself in the overlap check.
        /// </summary>
        private StandbyTimeModel cuStandbyTime;
        private IEmployeeServices employeeServices;
        private IAbsenceServices absenceServices;
        private IStandbyTimeServices standbyTimeServices;

        public StandbyTimeCuDialog(StandbyTimeModel standbyTime)
        {
            InitializeComponent();

            // Both settings go straight to EmployeeServices, and nothing else here reads them.
            string olapQl = Properties.Settings.Default.OLAP_QL;
            string ranxKey = Properties.Settings.Default.RANX_LKP;
            employeeServices = new EmployeeServices(olapQl, ranxKey);

            absenceServices = new AbsenceServices();
            standbyTimeServices = new StandbyTimeServices();

            // The same sequence backs all three boxes, so an item chosen in one can be set as
            // SelectedItem in the others.
            allEmployees = employeeServices.GetActiveEmployees();
            acEmployeeCompanyId.ItemsSource = allEmployees;
            acFirstName.ItemsSource = allEmployees;
            acLastName.ItemsSource = allEmployees;

            cuStandbyTime = standbyTime;

            // A null argument means add mode.
            if (standbyTime == null)
            {
                this.Title = "Dodavanje pripravnosti...";
                dtDate.SelectedValue = DateTime.Now.Date;
                // AddHours on midnight followed by TimeOfDay yields plain times of 08:00 and 16:00
                // for the time pickers.
                tsStart.Value = DateTime.Now.Date.AddHours(8).TimeOfDay;
                tsEnd.Value = DateTime.Now.Date.AddHours(16).TimeOfDay;
                cuStandbyTime = new StandbyTimeModel();
            }
            else
            {
                this.Title = "Izmjena pripravnosti...";
                // In edit mode the employee cannot change; SearchText only displays the current
                // employee, while selectedEmployee is assigned directly.
                acEmployeeCompanyId.IsEnabled = false;
                acFirstName.IsEnabled = false;
                acLastName.IsEnabled = false;
                selectedEmployee = cuStandbyTime.Employee;
                acEmployeeCompanyId.SearchText = standbyTime.Employee.EmployeeId;
                acFirstName.SearchText = standbyTime.Employee.FirstName;
                acLastName.SearchText = standbyTime.Employee.LastName;
                dtDate.SelectedValue = standbyTime.StartDateTime.Date;
                tsStart.Value = standbyTime.StartDateTime.TimeOfDay;
                tsEnd.Value = standbyTime.EndDateTime.TimeOfDay;
                txtDescription.Text = standbyTime.Description;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Clears the label before checking, so an earlier message does not linger.
        /// </summary>
        private bool ValidateEmployee()
        {
            lblValidation.Content = "";

            if (selectedEmployee == null)
            {
                lblValidation.Content = "Izaberite zaposlenika";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the fields in order and stops at the first failure, leaving its message in
        /// lblValidation; equal start and end times pass, because only a start later than the end
        /// fails.
        /// </summary>
        private bool ValidateTimes()
        {
            lblValidation.Content = "";

            if (!dtDate.SelectedValue.HasValue)
            {
                lblValidation.Content = "Izaberite datum pripravnosti";
                return false;
            }
            else if (!tsStart.Value.HasValue)
            {
                lblValidation.Content = "Izaberite vrijeme početka pripravnosti";
                return false;
            }
            else if (!tsEnd.Value.HasValue)
            {
                lblValidation.Content = "Izaberite vrijeme završetka pripravnosti";
                return false;
            } 
            else if(tsStart.Value > tsEnd.Value.Value)
            {
                lblValidation.Content = "Vrijeme početka mora biti manje od vremena završetka";
                return false;
            }
            
            // The overlap checks need an employee; without one, the times alone are accepted and
            // ValidateEmployee reports the missing employee.
            if (selectedEmployee != null)
            {
                // Absences are matched by the employee's EmployeeId over the single selected day,
                // with both bounds set to that date.
                var standbyAbsences = absenceServices.GetAbsencesByQuery(selectedEmployee.EmployeeId, null, null, dtDate.SelectedValue.Value.Date, dtDate.SelectedValue.Value.Date);
                

                if (standbyAbsences.Count() > 0)
                {
                    lblValidation.Content = "Postoji odsustvo u izabranom periodu";
                    return false;
                }

                // Times are added as minutes to the date's midnight: 08:00 and 16:00 become 480
                // and 960 minutes, giving that date at 08:00 and 16:00, the same values
                // btnAccept_Click stores.
                var standbyFrom = dtDate.SelectedValue.Value.Date.AddMinutes(tsStart.Value.Value.TotalMinutes);
                var standbyTo = dtDate.SelectedValue.Value.Date.AddMinutes(tsEnd.Value.Value.TotalMinutes);

                // Excludes the record being edited, so saving it unchanged does not collide with
                // itself; standby times are queried by the employee's Id rather than EmployeeId.
                var standbyTimes = standbyTimeServices.GetStandbyTimesByQuery(selectedEmployee.Id, standbyFrom, standbyTo).Where(q => q.Id != cuStandbyTime.Id);

                if (standbyTimes.Count() > 0)
                {
                    lblValidation.Content = "Postoji pripravnost u izabranom periodu";
                    return false;
                }
            }

            return true;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Short-circuits, so ValidateTimes runs only once an employee is chosen and the label
            // shows a single message.
            if (!ValidateEmployee() || !ValidateTimes())
                return;

            try
            {
                // Builds a new model instead of changing cuStandbyTime, so the caller's record
                // keeps its old values if saving throws.
                StandbyTimeModel newStandbyTime = new StandbyTimeModel
                {
                    Id = cuStandbyTime.Id,
                    Employee = selectedEmployee,
                    StartDateTime = dtDate.SelectedValue.Value.Date.AddMinutes(tsStart.Value.Value.TotalMinutes),
                    EndDateTime = dtDate.SelectedValue.Value.Date.AddMinutes(tsEnd.Value.Value.TotalMinutes),
                    Description = txtDescription.Text
                };

                if (cuStandbyTime.Id == Guid.Empty)
                {
                    standbyTimeServices.AddStandbyTime(newStandbyTime);
                }
                else
                {
                    standbyTimeServices.UpdateStandbyTime(newStandbyTime);
                }
                // Setting DialogResult closes the window and makes ShowDialog return true, which
                // tells the caller to reload its list.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any service exception is shown, and the dialog stays open so the user can
                // correct the input and retry.
                RadWindow.Alert(ex.Message);
            }

        }

        private void employeeAutocomplete_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Whichever box raised the event supplies the employee; a cleared selection sets the
            // field to null without changing the other boxes.
            selectedEmployee = ((RadAutoCompleteBox)sender).SelectedItem as EmployeeModel;

            if (selectedEmployee != null)
            {
                acEmployeeCompanyId.SelectedItem = selectedEmployee;
                acFirstName.SelectedItem = selectedEmployee;
                acLastName.SelectedItem = selectedEmployee;

                ValidateTimes();
            }
        }

        /// <summary>
        /// Marks every key press as handled, so the date can only be picked and not typed.
        /// </summary>
        private void RadDatePicker_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void dt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RadDatePicker datePicker = (RadDatePicker)sender;

            try
            {
                // Reading Value on an empty nullable throws InvalidOperationException, which
                // serves as the emptiness test; an empty picker is reset to the current date and
                // time.
                var testDate = datePicker.SelectedValue.Value;
            }
            catch
            {
                datePicker.SelectedValue = DateTime.Now;
                e.Handled = true;
            }

            ValidateTimes();
        }

        private void tsStart_ValueChanged(object sender, Telerik.Windows.Controls.TimeSpanPicker.ValueChangedEventArgs e)
        {
            ValidateTimes();
        }

        private void tsEnd_ValueChanged(object sender, Telerik.Windows.Controls.TimeSpanPicker.ValueChangedEventArgs e)
        {
            ValidateTimes();
        }
    }
}
