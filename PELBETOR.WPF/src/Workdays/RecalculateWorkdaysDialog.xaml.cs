using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Workdays;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace PELBETOR.WPF.Controls.Workdays
{
    /// <summary>
    /// Recalculates the workdays of one department (or of all) in a period. The calculation runs on
    /// a worker thread; the dialog shows how many employees of the total are done, cannot be closed
    /// while it runs, and closes with true when it has finished.
    /// </summary>
    public partial class RecalculateWorkdaysDialog : Window
    {
        private IDepartmentServices departmentServices;
        private IWorkdayServices workdayServices;

        /// <summary>
        /// Reads the service's progress counters while the worker thread runs.
        /// </summary>
        private DispatcherTimer progressTimer;
        private bool running;

        public RecalculateWorkdaysDialog()
        {
            departmentServices = new DepartmentServices();
            workdayServices = new WorkdayServices();

            InitializeComponent();

            // The first item is "- Svi odjeli -" (Guid.Empty), so all departments is the default.
            cmbDepartments.ItemsSource = departmentServices.GetAllDepartments(true);
            cmbDepartments.SelectedIndex = 0;

            // The default period runs from the first day of this month to today.
            dtStart.SelectedValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            dtEnd.SelectedValue = DateTime.Now.Date;

            progressTimer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher);
            progressTimer.Interval = TimeSpan.FromMilliseconds(250);
            progressTimer.Tick += (sender, e) => ShowProgress();
        }

        private void RadDatePicker_KeyDown(object sender, KeyEventArgs e)
        {
            // Dates can only be picked from the calendar, never typed.
            e.Handled = true;
        }

        private void RadDatePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dtPicker = (Telerik.Windows.Controls.RadDatePicker)sender;
            // A cleared picker is set back to today, so both ends of the period always have a date.
            if (!dtPicker.SelectedValue.HasValue)
            {
                dtPicker.SelectedValue = DateTime.Now.Date;
                e.Handled = true;
            }
        }

        private bool ValidateInputs()
        {
            lblValidation.Content = "";

            if (cmbDepartments.SelectedItem == null)
            {
                lblValidation.Content = "Izaberite odjel";
                return false;
            }

            if (dtEnd.SelectedValue.Value.Date < dtStart.SelectedValue.Value.Date)
            {
                lblValidation.Content = "Početni datum mora biti manji od krajnjeg";
                return false;
            }

            return true;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateInputs())
            {
                return;
            }

            Guid departmentId = ((LookupItem)cmbDepartments.SelectedItem).Id;
            DateTime startDate = dtStart.SelectedValue.Value.Date;
            DateTime endDate = dtEnd.SelectedValue.Value.Date;
            bool excludeModified = chkExcludeModified.IsChecked.GetValueOrDefault();

            SetRunning(true);
            lblProgress.Content = "Obračun radnih dana...";
            progressTimer.Start();

            Thread thread = new Thread(() => RecalculateThread(departmentId, startDate, endDate, excludeModified));
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread; the result goes back to the dialog through the dispatcher.
        /// </summary>
        private void RecalculateThread(Guid departmentId, DateTime startDate, DateTime endDate, bool excludeModified)
        {
            bool result = false;
            Exception error = null;

            try
            {
                result = workdayServices.RecalculateWorkdays(departmentId, startDate, endDate, excludeModified);
            }
            catch (Exception ex)
            {
                error = ex;
                SolvatorLogger.LogError(LogErrorType.App, ex);
            }

            Dispatcher.BeginInvoke(new Action(() => RecalculateFinished(result, error)));
        }

        private void RecalculateFinished(bool result, Exception error)
        {
            progressTimer.Stop();
            ShowProgress();
            SetRunning(false);

            if (error != null)
            {
                lblValidation.Content = "Došlo je do greške prilikom obračuna: " + error.Message;
            }
            else if (!result)
            {
                lblValidation.Content = "Obračun radnih dana nije uspio";
            }
            else
            {
                DialogResult = true;
            }
        }

        private void ShowProgress()
        {
            int total = workdayServices.CalcTotalEmps;
            int current = workdayServices.CalcCurrentEmp;

            progressBar.Maximum = total > 0 ? total : 1;
            progressBar.Value = Math.Min(current, progressBar.Maximum);
            lblProgress.Content = "Obračunato zaposlenika: " + current + " od " + total;
        }

        private void SetRunning(bool value)
        {
            running = value;

            cmbDepartments.IsEnabled = !value;
            dtStart.IsEnabled = !value;
            dtEnd.IsEnabled = !value;
            chkExcludeModified.IsEnabled = !value;
            btnAccept.IsEnabled = !value;
            btnCancel.IsEnabled = !value;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The calculation cannot be stopped halfway, so the dialog stays open until it ends.
            if (running)
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }
    }
}
