/*
 * Creates or edits a shift schedule: a name plus an ordered list of days, where each day holds a
 * shift lookup and, for a real shift, a work code. The constructor fills the shift and work-code
 * lists and either starts a new model or shows the given one. Adding or deleting a day replaces
 * the model's ShiftScheduleDays sequence, then UpdateGrid renumbers and rebinds it, and the delete
 * button follows the grid selection. Accept validates, copies the trimmed name into the model, and
 * picks add or update by whether the Id is empty.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.ShiftSchedules;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.WorkCodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PELBETOR.WPF.Controls.ShiftSchedule
{
    /// <summary>
    /// Interaction logic for ShiftScheduleCuDialog.xaml
    /// </summary>
    public partial class ShiftScheduleCuDialog : Window
    {
        /// <summary>
        /// For an existing schedule this is the caller's own instance, so day edits made here land
        /// on that object as they happen.
        /// </summary>
        private ShiftScheduleModel shiftScheduleCu;
        private IShiftScheduleServices shiftScheduleServices;
        private IShiftServices shiftServices;
        private IWorkCodeServices workCodeServices;
        
        


        public ShiftScheduleCuDialog(ShiftScheduleModel shiftSchedule)
        {
            this.InitializeComponent();

            this.shiftScheduleServices = new ShiftScheduleServices();
            this.shiftServices = new ShiftServices();
            this.workCodeServices = new WorkCodeServices();

            cmbShifts.ItemsSource = this.shiftScheduleServices.GetShifts();
            cmbWorkCodes.ItemsSource = workCodeServices.GetAllWorkCodes();

            if (shiftSchedule == null)
            {
                Title = "Dodavanje novog rasporeda...";
                shiftScheduleCu = new ShiftScheduleModel();
            }
            else
            {
                Title = $"Pregled rasporeda";
                shiftScheduleCu = shiftSchedule;
                txtName.Text = shiftSchedule.Name; 
            }

            // UpdateGrid returns early while there are no days, so a new schedule starts with an
            // unbound grid.
            UpdateGrid();
        }


        private bool ValidateInputs()
        {
            // Clears any earlier message so a passing check leaves no stale text behind.
            lblValidation.Content = "";

            // Length is counted after trimming, so "ab  " counts as 2 and is rejected.
            if (txtName.Text.Trim().Length < 3)
            {
                lblValidation.Content = "Naziv rasporeda mora sadržati minimalno tri karaktera";
                return false;
            }
            // Names must be unique across all stored schedules, compared exactly on trimmed text.
            // Excluding this schedule's own Id lets an edit keep its current name. A new model's
            // empty Id matches no stored schedule.
            var schedule = this.shiftScheduleServices.GetAllShiftSchedules().Where(x => x.Name == txtName.Text.Trim() && x.Id != shiftScheduleCu.Id).FirstOrDefault();
            if (schedule != null)
            {
                lblValidation.Content = "Raspored sa unesenim nazivom već postoji";
                return false;
            }
            // Days added in this dialog get a fresh Guid, so this check in effect asks for at
            // least one day in the list.
            if (shiftScheduleCu.ShiftScheduleDays == null || shiftScheduleCu.ShiftScheduleDays.Where(q => q.Id != Guid.Empty).Count() == 0)
            {
                lblValidation.Content = "Raspored mora sadržati minimalno jednu radnu smjenu";
                return false;
            }
            // A day counts here only if its shift lookup has a non-empty Id. For example, three
            // days that all use the empty-Id shift entry pass the check above but fail this one.
            var shifts = shiftScheduleCu.ShiftScheduleDays.Where(x => x.Shift.Id != Guid.Empty);
            if (shifts.Count() == 0)
            {
                lblValidation.Content = "Raspored mora sadržati minimalno jednu smjenu";
                return false;
            }
            return true;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            if(!ValidateInputs())
            {
                return;
            }

            // The name is written to the model only after validation passes, so a rejected accept
            // leaves the model's name unchanged.
            shiftScheduleCu.Name = txtName.Text.Trim();
            try
            {
                // An empty Id marks a schedule that has not been stored yet.
                if (shiftScheduleCu.Id == Guid.Empty)
                {
                    shiftScheduleServices.AddShiftSchedule(shiftScheduleCu);
                }
                else
                {
                    shiftScheduleServices.UpdateShiftSchedule(shiftScheduleCu);
                }
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                // The service's message is shown and the dialog stays open for another try.
                lblValidation.Content = ex.Message;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnAddShift_Click(object sender, RoutedEventArgs e)
        {
            var selectedShift = (LookupItem)cmbShifts.SelectedValue;
            if (selectedShift == null) return;
            // The days are copied into a new list, and the extended list is assigned back to the
            // model below.
            var shiftScheduleDays = new List<ShiftScheduleDayModel>();
            if (shiftScheduleCu.ShiftScheduleDays != null && shiftScheduleCu.ShiftScheduleDays.Count() > 0)
            {
                shiftScheduleDays = shiftScheduleCu.ShiftScheduleDays.ToList();
            }
            // The schedule is capped at 100 days, so a 101st add returns without any message.
            if (shiftScheduleDays.Count() >= 100) return;
            // Each day gets its own Guid, so deleting by Id removes only that entry even when the
            // same shift was added twice. The empty-Id shift gets no work code; any other shift
            // takes the selected work code, which may itself be null.
            shiftScheduleDays.Add(new ShiftScheduleDayModel()
            {
                Id = Guid.NewGuid(),
                Shift = selectedShift,
                WorkCode = selectedShift.Id == Guid.Empty ? null : (LookupItem)cmbWorkCodes.SelectedItem
            });

            shiftScheduleCu.ShiftScheduleDays = shiftScheduleDays;

            UpdateGrid();
            // The handler reads only the grid, so null arguments are enough to refresh the delete
            // button after the rebind.
            dataGrid_SelectionChanged(null, null);
        }

        private void btnDeleteShift_Click(object sender, RoutedEventArgs e)
        {
            var selectedDay = dataGrid.SelectedItem as ShiftScheduleDayModel;
            if(selectedDay != null)
            {
                // The filter yields a lazy sequence that UpdateGrid then enumerates to renumber
                // and bind.
                shiftScheduleCu.ShiftScheduleDays = shiftScheduleCu.ShiftScheduleDays.Where(q => q.Id != selectedDay.Id);
                UpdateGrid();
            }
            dataGrid_SelectionChanged(null, null);
        }


        private void UpdateGrid()
        {
            if (shiftScheduleCu.ShiftScheduleDays == null) return;

            // Indexes restart from 1 on every call. After deleting day 2 of three, the remaining
            // days become 1 and 2.
            int index = 1;
            foreach (var item in shiftScheduleCu.ShiftScheduleDays)
            {
                item.Index = index++;
            }
            dataGrid.ItemsSource = shiftScheduleCu.ShiftScheduleDays;
        }

        /// <summary>
        /// The work code panel is enabled only for a real shift, as only such a day gets a work
        /// code; with no shift or the empty-Id entry it is disabled.
        /// </summary>
        private void cmbShifts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedShift = cmbShifts.SelectedItem as LookupItem;
            if(selectedShift == null || selectedShift.Id == Guid.Empty)
            {
                panelWorkCode.IsEnabled = false;
            }
            else
            {
                panelWorkCode.IsEnabled = true;
            }

        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedDay = dataGrid.SelectedItem as ShiftScheduleDayModel;
            if(selectedDay != null)
            {
                btnDeleteShift.IsEnabled = true;
            }
            else
            {
                btnDeleteShift.IsEnabled = false;
            }
        }
    }
}
