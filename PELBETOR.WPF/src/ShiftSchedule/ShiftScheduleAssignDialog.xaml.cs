/*
 * Lets the user apply the schedule passed in by the caller to a chosen department from a chosen
 * date, with a checkbox value passed to the service as well. The constructor loads the department
 * list and sets the date to now. Accept calls AssignShiftSchedule and closes with a true result.
 * Any exception keeps the dialog open and shows an error text instead.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.ShiftSchedules;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PELBETOR.WPF.Controls.ShiftSchedule
{
    /// <summary>
    /// Interaction logic for ShiftScheduleAssignDialog.xaml
    /// </summary>
    public partial class ShiftScheduleAssignDialog : Window
    {
        private ShiftScheduleModel schedule;
        private IDepartmentServices departmentServices;
        private IShiftScheduleServices shiftScheduleServices;

        public ShiftScheduleAssignDialog(ShiftScheduleModel schedule)
        {
            departmentServices = new DepartmentServices();
            shiftScheduleServices = new ShiftScheduleServices();

            this.InitializeComponent();
            dtDate.SelectedDate = DateTime.Now;
            cmbDepartments.ItemsSource = departmentServices.GetAllDepartments(true);

            this.schedule = schedule;
        }

        private void RadDatePicker_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks every key press on the picker as handled, so no later handler along the event
            // route acts on it.
            e.Handled = true;
        }

        private void RadDatePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dtPicker = (Telerik.Windows.Controls.RadDatePicker)sender;
            try
            {
                // Reading Value on a cleared selection throws, so the catch puts the picker back
                // to the current moment. This keeps a value in place for btnAccept_Click, which
                // reads SelectedValue.Value.
                var dt = dtPicker.SelectedValue.Value;
            }
            catch
            {
                dtPicker.SelectedValue = DateTime.Now;
                e.Handled = true;
            }
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the date part of the picked value is sent. A missing department throws on
                // the cast's Id access, and that lands in the catch like a service error.
                // DialogResult is therefore set only after AssignShiftSchedule returns.
                shiftScheduleServices.AssignShiftSchedule(schedule.Id, ((LookupItem)cmbDepartments.SelectedValue).Id, dtDate.SelectedValue.Value.Date, chkDeleteSchedules.IsChecked.Value);
                this.DialogResult = true;
            }
            catch
            {
                lblValidation.Content = "Došlo je do greške prilikom upisa";
            }
        }
    }
}
