/*
 * Edits one employee's shift schedules in a modal window. The constructor fills the schedule combo
 * box from EmployeeServices and binds the grid to the employee's collection. The add and delete
 * handlers replace that collection with a new sequence and rebind the grid, and Accept sends the
 * whole employee to the service. The employee model is shared with the caller, so edits are
 * visible there at once; a handler on Closed restores the original collection unless the dialog
 * ended with DialogResult true. Both list handlers end by calling the selection handler so the
 * delete button matches the grid.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.WPF.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PELBETOR.WPF.Controls.Employees
{
    /// <summary>
    /// Interaction logic for EmployeeShiftScheduleDialog.xaml
    /// </summary>
    public partial class EmployeeShiftScheduleDialog : Window
    {
        /// <summary>
        /// The caller's model, not a copy; every add and delete step writes its ShiftSchedules.
        /// </summary>
        EmployeeModel employeeCu;
        IEmployeeServices employeeServices;

        public EmployeeShiftScheduleDialog(EmployeeModel employee)
        {
            InitializeComponent();
            // The two settings values are passed unchanged to the EmployeeServices constructor.
            string iRANWH_SRVR = Settings.Default.OLAP_QL;
            string iRANWH_DB = Settings.Default.RANX_LKP;
            employeeServices = new EmployeeServices(iRANWH_SRVR, iRANWH_DB);
            cmbShiftSchedules.ItemsSource = employeeServices.GetShiftSchedules();
            dtShiftScheduleActivationDate.SelectedValue = DateTime.Now;
            Title = "Izmjena rasporeda - " + employee.FullName;
            // The grid shows the employee's own collection; edits below replace that collection on
            // the same model, not a copy, and a dialog closed without Accept puts it back.
            dataGrid.ItemsSource = employee.ShiftSchedules;
            employeeCu = employee;
            // Keeps a reference to the collection as it was on open; later edits assign new
            // sequences instead of changing this one, so putting it back undoes them.
            var shiftSchedules = employee.ShiftSchedules;
            Closed += (s, e) => { if (DialogResult != true) employee.ShiftSchedules = shiftSchedules; };
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Changes are made on employeeCu in memory and reach the service only here; cancelling
            // skips this call, and the in-memory model gets its schedules back on close.
            employeeServices.UpdateShiftSchedule(employeeCu);
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnAddShiftScheduleAccept_Click(object sender, RoutedEventArgs e)
        {
            lblAddingScheduleValidation.Content = "";
            // A combo box with no selection gives null here, and no schedule is added.
            LookupItem selectedSchedule = (LookupItem)cmbShiftSchedules.SelectedValue;
            if (selectedSchedule == null)
            {
                lblAddingScheduleValidation.Content = "Izaberite raspored smjena";
                return;
            }
            EmployeeShiftScheduleModel employeeSchedule = new EmployeeShiftScheduleModel()
            {
                Id = Guid.NewGuid(),
                ShiftScheduleId = selectedSchedule.Id,
                ShiftScheduleName = selectedSchedule.Name,
                ActivationDate = (DateTime)dtShiftScheduleActivationDate.SelectedValue
            };
            // A null or empty collection leaves an empty list, so an employee with no schedules
            // can still get a first one.
            List<EmployeeShiftScheduleModel> schedules = new List<EmployeeShiftScheduleModel>();
            if(employeeCu.ShiftSchedules != null && employeeCu.ShiftSchedules.Count() > 0)
            {
                schedules = employeeCu.ShiftSchedules.ToList();
            }
            // Only the calendar day is compared: a stored schedule at 08:00 and a new one at 17:30
            // on the same date count as a clash, and nothing is added.
            var scheduleSameDate = schedules.Where(q => q.ActivationDate.Date == employeeSchedule.ActivationDate.Date).FirstOrDefault();
            if (scheduleSameDate != null)
            {
                lblAddingScheduleValidation.Content = "Raspored sa unesenim datumom već postoji";
                return;
            }
            schedules.Add(employeeSchedule);
            // Newest activation date first; the grid is rebound because the property now holds a
            // new sequence.
            employeeCu.ShiftSchedules = schedules.OrderByDescending(o => o.ActivationDate);
            dataGrid.ItemsSource = employeeCu.ShiftSchedules;

            // Called with nulls because the handler reads only dataGrid.SelectedItem.
            dataGrid_SelectionChanged(null, null);
        }

        private void btnDeleteShiftSchedule_Click(object sender, RoutedEventArgs e)
        {
            EmployeeShiftScheduleModel selectedSchedule = dataGrid.SelectedItem as EmployeeShiftScheduleModel;
            if(selectedSchedule != null)
            {
                // Removal matches by Id, which each added schedule gets from Guid.NewGuid, so only
                // the selected entry is dropped.
                employeeCu.ShiftSchedules = employeeCu.ShiftSchedules.Where(q => q.Id != selectedSchedule.Id);
                dataGrid.ItemsSource = employeeCu.ShiftSchedules;
            }
            dataGrid_SelectionChanged(null, null);
        }

        /// <summary>
        /// Delete is enabled only while the grid's selected item is an EmployeeShiftScheduleModel.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            EmployeeShiftScheduleModel selectedSchedule = dataGrid.SelectedItem as EmployeeShiftScheduleModel;
            if(selectedSchedule != null)
            {
                btnDeleteShiftSchedule.IsEnabled = true;
            }
            else
            {
                btnDeleteShiftSchedule.IsEnabled = false;
            }
        }
    }
}
