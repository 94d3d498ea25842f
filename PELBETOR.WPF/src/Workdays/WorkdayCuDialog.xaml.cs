/*
 * Drives a WPF window for creating or editing one employee workday: employee, date, shift, work
 * code, check-in and check-out times, an overtime flag and a list of absences. The constructor
 * loads employees and shifts through service objects and fills the pickers. It then either seeds
 * defaults or copies the passed workday, and only afterwards sets recalcAllowed, so control events
 * raised during setup skip recalculation. Date, shift and employee changes ask the workday service
 * to recalculate times and absences, or fall back to the shift's own times, and most handlers
 * re-run validation that writes messages to labels. cuWorkday is the state all handlers mutate,
 * and the accept button persists it with add or update depending on whether its Id is empty.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.Core.Modules.WorkCodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Workdays
{
    /// <summary>
    /// Interaction logic for WorkdayCuDialog.xaml
    /// </summary>
    public partial class WorkdayCuDialog : Window
    {
        /// <summary>
        /// The employee used by every check and by the save; set from the autocomplete boxes or, in
        /// edit mode, from the passed workday.
        /// </summary>
        private EmployeeModel selectedEmployee;
        private IEnumerable<EmployeeModel> allEmployees;
        private IEnumerable<ShiftModel> allShifts;
        /// <summary>
        /// The workday being built or edited. An Id of Guid.Empty marks it as new, which selects
        /// AddWorkday over UpdateWorkday on accept and enables the employee check. In edit mode it
        /// is the same object the caller passed in, so changes made here reach the caller's object
        /// even before saving.
        /// </summary>
        private WorkdayModel cuWorkday;

        /// <summary>
        /// Stays false until the constructor finishes, so RecalculateWorkday ignores selection
        /// changes fired while the controls are being filled.
        /// </summary>
        private bool recalcAllowed = false;

        /// <summary>
        /// Counts non-null employee selections; recalculation runs when the count reaches 3, and
        /// then it resets to zero.
        /// </summary>
        private int employeeChangedCnt = 0;

        private IEmployeeServices employeeServices;
        private IWorkdayServices workdayServices;
        private IWorkCodeServices workCodeServices;
        private IShiftServices shiftServices;
        /// <summary>
        /// Creates the services and loads active employees and all shifts once. One employee list
        /// feeds all three search boxes, so picking by id, first name or last name yields the same
        /// object.
        /// </summary>
        public WorkdayCuDialog(WorkdayModel model)
        {
            InitializeComponent();
            string OLAP_QL = Properties.Settings.Default.OLAP_QL;
            string RANX_LKP = Properties.Settings.Default.RANX_LKP;
            employeeServices = new EmployeeServices(OLAP_QL, RANX_LKP);
            workdayServices = new WorkdayServices();
            workCodeServices = new WorkCodeServices();
            shiftServices = new ShiftServices();

            allEmployees = employeeServices.GetActiveEmployees();
            allShifts = shiftServices.GetAllShifts();



            // Shifts are projected to LookupItem, the same type saved into WorkdayShift.Shift and
            // cast back in RecalculateWorkday.
            var shifts = allShifts.Select(x => new LookupItem { Id = x.Id, Designation = x.Designation, Name = x.Name });
            cmbShifts.ItemsSource = shifts;
            cmbWorkCodes.ItemsSource = workCodeServices.GetAllWorkCodes();
            cmbAbsenceTypes.ItemsSource = workdayServices.GetWorkdayAbsenceTypes(false);
            acEmployeeId.ItemsSource = allEmployees;
            acFirstName.ItemsSource = allEmployees;
            acLastName.ItemsSource = allEmployees;


            // A null model means a new workday: an empty absence list, 08:00–16:00 work time, a
            // 10:30–11:00 absence preset and today's date.
            if (model == null)
            {
                
                Title = "Dodavanje novog radnog dana";
                cuWorkday = new WorkdayModel();
                cuWorkday.WorkdayAbsences = new List<WorkdayAbsenceModel>();
                tsStartWork.Value = new TimeSpan(8, 0, 0);
                tsEndWork.Value = new TimeSpan(16, 0, 0);
                tsStartAbsenceTime.Value = new TimeSpan(10, 30, 0);
                tsEndAbsenceTime.Value = new TimeSpan(11, 0, 0);
                dtStartWork.SelectedValue = DateTime.Now;
                
            }
            else
            {
                // Employee and date are locked below, so for an existing workday only shift, work
                // code, times, overtime and absences can change.
                Title = "Izmjena radnog dana";
                dtStartWork.SelectedValue = model.WorkStartTime.Date;
                cmbShifts.SelectedValue = model.WorkdayShift.Shift;
                cmbWorkCodes.SelectedValue = model.WorkCode;
                tsStartWork.Value = model.CheckInTime.TimeOfDay;
                tsEndWork.Value = model.CheckOutTime.TimeOfDay;
                acEmployeeId.SearchText = model.Employee.EmployeeId;
                acFirstName.SearchText = model.Employee.FirstName;
                acLastName.SearchText = model.Employee.LastName;
                selectedEmployee = model.Employee;
                chkCalculateOvertime.IsChecked = model.CalculateOvertime;


                acEmployeeId.IsEnabled = false;
                acFirstName.IsEnabled = false;
                acLastName.IsEnabled = false;
                dtStartWork.IsEnabled = false;

                cuWorkday = model;
            }
            // Shows the absences (none for a new workday) and syncs the delete button before
            // recalculation is enabled.
            UpdateGrid();
            recalcAllowed = true;
        }

        private bool ValidateInputs()
        {
            return true;
        }

        

        /// <summary>
        /// Checks the current date and times against the employee's stored workdays on the same
        /// date and on the neighbouring dates. A workday on the same date with another Id is
        /// rejected outright; neighbours are rejected only when their periods overlap per
        /// SolvatorModel.CheckOverlap. Example: 22:00–06:00 on the 10th runs from 10th 22:00 to
        /// 11th 06:00, which collides with a workday on the 11th starting at 05:00.
        /// </summary>
        private bool ValidateWorktime()
        {
            lblWorktimeValidation.Content = "";

            // With no date, no employee or a cleared time, it returns false without showing a
            // message.
            if(dtStartWork.SelectedValue == null || selectedEmployee == null || tsStartWork.Value == null || tsEndWork.Value == null)
            {
                return false;
            }

            // Keeps cuWorkday's times in step with the pickers, so the overlap checks below
            // compare the edited period, not the stored one.
            cuWorkday.WorkStartTime = GetWorkStartDateTime();
            cuWorkday.WorkEndTime = GetWorkEndDateTime();

            var overlapWd = workdayServices.GetWorkday(selectedEmployee.Id, dtStartWork.SelectedValue.Value.Date);
            // The Id comparison lets an edited workday skip its own stored copy.
            if(overlapWd != null && overlapWd.Id != cuWorkday.Id)
            {
                lblWorktimeValidation.Content = "Radni dan već postoji na izabrani datum";
                return false;
            }

            overlapWd = workdayServices.GetWorkday(selectedEmployee.Id, dtStartWork.SelectedValue.Value.Date.AddDays(-1));
            if(overlapWd != null && overlapWd.Id != cuWorkday.Id && SolvatorModel.CheckOverlap(cuWorkday.WorkStartTime, cuWorkday.WorkEndTime, overlapWd.WorkStartTime, overlapWd.WorkEndTime))
            {
                lblWorktimeValidation.Content = "Nije moguće preklapanje sa danom ranije";
                return false;
            }

            overlapWd = workdayServices.GetWorkday(selectedEmployee.Id, dtStartWork.SelectedValue.Value.Date.AddDays(1));
            if (overlapWd != null && overlapWd.Id != cuWorkday.Id && SolvatorModel.CheckOverlap(cuWorkday.WorkStartTime, cuWorkday.WorkEndTime, overlapWd.WorkStartTime, overlapWd.WorkEndTime))
            {
                lblWorktimeValidation.Content = "Nije moguće preklapanje sa danom kasnije";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves every absence onto the currently selected date, keeping its times of day and using
        /// the same next-day rollover rules as new absences. An exception, for example from .Value
        /// when the date or start time is cleared, ends the loop and is ignored, so the remaining
        /// absences stay unchanged.
        /// </summary>
        private void ChangeAbsenceDates()
        {
            try
            {
                // ToList copies the sequence before the loop; the absence objects themselves are
                // updated in place.
                foreach (WorkdayAbsenceModel absence in cuWorkday.WorkdayAbsences.ToList())
                {
                    absence.StartDateTime = GetAbsenceStartDateTime(absence.StartDateTime.TimeOfDay);
                    // StartDateTime was just replaced, but its time of day is unchanged, so the
                    // end is rolled against the new start.
                    absence.EndDateTime = GetAbsenceEndDateTime(absence.StartDateTime.TimeOfDay, absence.EndDateTime.TimeOfDay);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops at the first absence outside the work period, so the label names only that one; an
        /// empty list passes.
        /// </summary>
        private bool ValidateWorkdayAbsenceList()
        {
            lblAbsenceValidation.Content = "";

            if (cuWorkday.WorkdayAbsences.Count() > 0)
            {
                foreach(WorkdayAbsenceModel absence in cuWorkday.WorkdayAbsences)
                {
                    if(!ValidateAbsencePeriod(absence))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only validates; editing the times by hand does not trigger recalculation. Absences are
        /// checked only once the work time is valid, because ValidateAbsencePeriod needs a date and
        /// both times.
        /// </summary>
        private void tsWorktime_ValueChanged(object sender, Telerik.Windows.Controls.TimeSpanPicker.ValueChangedEventArgs e)
        {
            

            if(!ValidateWorktime())
            {
                return;
            }

            ValidateWorkdayAbsenceList();
        }

        /// <summary>
        /// The try block detects a cleared date: .Value on a null SelectedValue throws, and the
        /// picker is reset to now.
        /// </summary>
        private void dtStartWork_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var datePicker = (RadDatePicker)sender;
            
            try
            {
                var val = datePicker.SelectedValue.Value;
                
            }
            catch
            {
                datePicker.SelectedValue = DateTime.Now;
                e.Handled = true;
            }

            // After a valid date, the workday is recalculated for it, and existing absences are
            // then moved onto it and rechecked.
            if (!ValidateWorktime())
            {
                return;
            }


            RecalculateWorkday();
            ChangeAbsenceDates();

            ValidateWorkdayAbsenceList();
            
        }

        /// <summary>
        /// Shows the first missing input in a fixed order: employee (only for a new workday), date,
        /// start time, end time, shift, work code.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {

            
            bool validInput = false;

            if(cuWorkday.Id == Guid.Empty && selectedEmployee == null)
            {
                lblEmployeeValidation.Content = "Izaberite zaposlenika";
            }
            else if(dtStartWork.SelectedValue == null)
            {
                lblWorktimeValidation.Content = "Izaberite datum radnog dana";
            }
            else if(tsStartWork.Value == null)
            {
                lblWorktimeValidation.Content = "Izaberite vrijeme prijave";
            }
            else if (tsEndWork.Value == null)
            {
                lblWorktimeValidation.Content = "Izaberite vrijeme odjave";
            }
            else if(cmbShifts.SelectedValue == null)
            {
                lblEmployeeValidation.Content = "Izaberite smjenu";
            }
            else if(cmbWorkCodes.SelectedValue == null)
            {
                lblEmployeeValidation.Content = "Izaberite vrstu rada";
            }
            else
            {
                validInput = true;
            }

            // Absences are rebased onto the selected date before validation, even when inputs are
            // missing.
            ChangeAbsenceDates();

            // Short-circuiting means ValidateWorktime and ValidateWorkdayAbsenceList run only with
            // all inputs present, which they rely on for .Value.
            if (validInput && ValidateWorktime() && ValidateWorkdayAbsenceList())
            {
                cuWorkday.Employee = selectedEmployee;
                // A new WorkdayShiftModel replaces any existing one and carries only the selected
                // shift.
                cuWorkday.WorkdayShift = new WorkdayShiftModel();
                cuWorkday.WorkdayShift.Shift = cmbShifts.SelectedValue as LookupItem;
                cuWorkday.WorkCode = cmbWorkCodes.SelectedValue as LookupItem;
                // Times are built from the date plus the picker's total minutes. An end earlier
                // than the start, such as 06:00 after 22:00, is moved to the next day below.
                cuWorkday.WorkStartTime = dtStartWork.SelectedValue.Value.Date.AddMinutes(tsStartWork.Value.Value.TotalMinutes);
                cuWorkday.WorkEndTime = dtStartWork.SelectedValue.Value.Date.AddMinutes(tsEndWork.Value.Value.TotalMinutes);
                cuWorkday.CalculateOvertime = chkCalculateOvertime.IsChecked.Value;
                
                if(cuWorkday.WorkEndTime < cuWorkday.WorkStartTime)
                {
                    cuWorkday.WorkEndTime = cuWorkday.WorkEndTime.AddDays(1);
                }


                try
                {
                    if (cuWorkday.Id == Guid.Empty)
                    {
                        workdayServices.AddWorkday(cuWorkday);
                    }
                    else
                    {
                        workdayServices.UpdateWorkday(cuWorkday);
                    }

                    // Setting DialogResult closes the window and reports success; on an exception
                    // the message is shown and the dialog stays open.
                    DialogResult = true;
                }
                catch(Exception ex)
                {
                    RadWindow.Alert(ex.Message);
                }
            }
            
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Reads the selection from whichever box raised the event and mirrors it into all three
        /// boxes. Recalculation, the overlap check and clearing the employee message happen only on
        /// every third non-null call.
        /// </summary>
        private void employeeAutocomplete_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedEmployee = (((RadAutoCompleteBox)sender).SelectedItem as EmployeeModel);

            if(selectedEmployee != null)
            {
                acEmployeeId.SelectedItem = selectedEmployee;
                acFirstName.SelectedItem = selectedEmployee;
                acLastName.SelectedItem = selectedEmployee;

                employeeChangedCnt++;

                if(employeeChangedCnt == 3)
                {
                    RecalculateWorkday();
                    ValidateWorktime();
                    lblEmployeeValidation.Content = "";
                    employeeChangedCnt = 0;
                }
            }
        }

        /// <summary>
        /// Removes the selected absence by Id through a deferred Where over the current list, then
        /// rebinds the grid.
        /// </summary>
        private void btnDeleteAbsence_Click(object sender, RoutedEventArgs e)
        {
            var selectedAbsence = dataGrid.SelectedItem as WorkdayAbsenceModel;
            if(selectedAbsence != null)
            {
                cuWorkday.WorkdayAbsences = cuWorkday.WorkdayAbsences.Where(q => q.Id != selectedAbsence.Id);
                UpdateGrid();
            }

            UpdateGrid();
        }

        /// <summary>
        /// Reports only the first missing absence field.
        /// </summary>
        private bool ValidateAbsenceInputs()
        {
            lblAbsenceValidation.Content = "";
            if (tsStartAbsenceTime.Value == null)
            {
                lblAbsenceValidation.Content = "Izaberite vrijeme početka odsustva";
                return false;
            }
            else if (tsEndAbsenceTime.Value == null)
            {
                lblAbsenceValidation.Content = "Izaberite vrijeme završetka odsustva";
                return false;
            }
            else if (cmbAbsenceTypes.SelectedValue == null)
            {
                lblAbsenceValidation.Content = "Izaberite vrstu odsustva";
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Compares the absence with the work period built from the pickers, not with cuWorkday's
        /// stored times, so the picker date and times must be set.
        /// </summary>
        private bool ValidateAbsencePeriod(WorkdayAbsenceModel model)
        {
            lblAbsenceValidation.Content = "";
            if (!SolvatorModel.ValidateAbsencePeriod(GetWorkStartDateTime(), GetWorkEndDateTime(), model.StartDateTime, model.EndDateTime))
            {
                lblAbsenceValidation.Content = $"Period odsustva {model.StartDateTime.ToString("HH:mm")}-{model.EndDateTime.ToString("HH:mm")} je izvan radnog vremena";
                return false;
            }

            return true;
        }
        /// <summary>
        /// While the absence times change, only missing values are reported; the period itself is
        /// checked when the absence is added.
        /// </summary>
        private void tsAbsenceTime_ValueChanged(object sender, Telerik.Windows.Controls.TimeSpanPicker.ValueChangedEventArgs e)
        {
            ValidateAbsenceInputs();
        }

        /// <summary>
        /// Absence times carry no date, so they are placed relative to work start. Example: with
        /// work from 22:00 on the 10th, an absence at 01:00 lands on the 11th at 01:00, while one
        /// at 23:00 stays on the 10th.
        /// </summary>
        private DateTime GetAbsenceStartDateTime(TimeSpan tsStartAbsence)
        {
            DateTime datetime = dtStartWork.SelectedValue.Value.Date.Add(tsStartAbsence);

            // ako je ranije od pocetka rada absence je u drugom danu
            if (datetime < GetWorkStartDateTime())
            {
                datetime = datetime.AddDays(1);
            }

            return datetime;
        }

        /// <summary>
        /// The end is compared with the resolved absence start, not with work start. Example: with
        /// work from 22:00, an absence of 23:30–00:30 runs from 10th 23:30 to 11th 00:30.
        /// </summary>
        private DateTime GetAbsenceEndDateTime(TimeSpan tsStartAbsence, TimeSpan tsEndAbsence)
        {
            DateTime datetime = dtStartWork.SelectedValue.Value.Date.Add(tsEndAbsence);

            if (datetime < GetAbsenceStartDateTime(tsStartAbsence))
            {
                datetime = datetime.AddDays(1);
            }

            return datetime;
        }

        private DateTime GetWorkStartDateTime()
        {
            return dtStartWork.SelectedValue.Value.Date.Add(tsStartWork.Value.Value);
        }

        /// <summary>
        /// Example: 22:00–06:00 on the 10th ends on the 11th at 06:00; equal start and end times
        /// give a zero-length period on the same day.
        /// </summary>
        private DateTime GetWorkEndDateTime()
        {
            DateTime datetime = dtStartWork.SelectedValue.Value.Date.Add(tsEndWork.Value.Value);

            if (datetime < GetWorkStartDateTime())
            {
                datetime = datetime.AddDays(1);
            }

            return datetime;
        }

        /// <summary>
        /// Builds a new absence with a fresh Id from the absence pickers and checks that it lies
        /// within work time and overlaps no existing absence. An absence longer than 180 minutes
        /// needs confirmation before the list is stored with it appended. Example: 10:30–14:00 is
        /// 210 minutes and asks for confirmation; the 10:30–11:00 preset is 30 minutes and does
        /// not.
        /// </summary>
        private void btnAddAbsence_Click(object sender, RoutedEventArgs e)
        {
            if(!ValidateAbsenceInputs())
            {
                return;
            }

            var model = new WorkdayAbsenceModel
            {
                Id = Guid.NewGuid(),
                StartDateTime = GetAbsenceStartDateTime(tsStartAbsenceTime.Value.Value),
                EndDateTime = GetAbsenceEndDateTime(tsStartAbsenceTime.Value.Value, tsEndAbsenceTime.Value.Value)
            };

            

            if (ValidateAbsenceInputs() && ValidateAbsencePeriod(model))
            {
                // A fresh list is built and assigned back, since WorkdayAbsences also holds plain
                // sequences such as the Where result from deletion.
                List<WorkdayAbsenceModel> absences = new List<WorkdayAbsenceModel>();
                if(cuWorkday.WorkdayAbsences != null && cuWorkday.WorkdayAbsences.Count() > 0)
                {
                    absences = cuWorkday.WorkdayAbsences.ToList();
                }

                var durationPeriod = model.EndDateTime - model.StartDateTime;

                foreach(WorkdayAbsenceModel ab in absences)
                {
                    if (SolvatorModel.CheckOverlap(ab.StartDateTime, ab.EndDateTime, model.StartDateTime, model.EndDateTime))
                    {
                        lblAbsenceValidation.Content = $"Nije moguće preklapanje odsustva. Odsustvo već postoji u periodu {ab.StartDateTime.ToString("HH:mm")}-{ab.EndDateTime.ToString("HH:mm")}";
                        // The first overlapping absence aborts the add, and its period is shown in
                        // the message.
                        return;
                    }
                }

                if(durationPeriod.TotalMinutes > 180)
                {
                    SolvatorDialog dialog = new SolvatorDialog("Period odsustva", "Trajanje odsustva je duže od tri časa. Da li ste sigurni da želite da dodate ovo odsustvo?");
                    if(!dialog.ShowDialog().GetValueOrDefault())
                    {
                        return;
                    }
                }

                // The type is set only after every check passes; ValidateAbsenceInputs has already
                // ensured it is not null.
                model.WorkdayAbsenceType = (LookupItem)cmbAbsenceTypes.SelectedValue;
                absences.Add(model);
                cuWorkday.WorkdayAbsences = absences;
                UpdateGrid();

                
            }
        }

        /// <summary>
        /// The selection handler is called with nulls because it reads dataGrid directly, which
        /// keeps the delete button in step with the new binding.
        /// </summary>
        private void UpdateGrid()
        {
            dataGrid.ItemsSource = cuWorkday.WorkdayAbsences;
            dataGrid_SelectionChanged(null, null);
        }

        /// <summary>
        /// Marks every key press as handled, so the date can't be typed and changes only through
        /// selection.
        /// </summary>
        private void dtStartWork_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedAbsence = dataGrid.SelectedItem as WorkdayAbsenceModel;
            if (selectedAbsence != null)
            {
                btnDeleteAbsence.IsEnabled = true;
            }
            else
            {
                btnDeleteAbsence.IsEnabled = false;
            }
        }

        /// <summary>
        /// Recalculation is skipped until the constructor sets recalcAllowed, so the shift set from
        /// an edited model doesn't overwrite its times.
        /// </summary>
        private void cmbShifts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RecalculateWorkday();
        }

        /// <summary>
        /// Needs a shift, an employee and a date. A recalculated workday from the service replaces
        /// the check-in and check-out times, the overtime flag and the absences. Otherwise the
        /// shift's CheckInEndTime and CheckOutStartTime become the work times, overtime is checked
        /// only when OvertimeRule equals 1, and absences are cleared. Either way, the grid is
        /// rebound and the absences are revalidated.
        /// </summary>
        private void RecalculateWorkday()
        {
            // The cast comes before the null check; a null SelectedItem casts to null and is then
            // excluded by the condition below.
            var selectedShift = (LookupItem)cmbShifts.SelectedItem;
            if (recalcAllowed && cuWorkday != null && cmbShifts.SelectedItem != null && selectedEmployee != null )
            {
                var workday = workdayServices.RecalculateWorkday(selectedEmployee.Id, dtStartWork.SelectedValue.Value.Date, selectedShift.Id);

                if (workday != null)
                {

                    tsStartWork.Value = workday.CheckInTime.TimeOfDay;
                    tsEndWork.Value = workday.CheckOutTime.TimeOfDay;
                    chkCalculateOvertime.IsChecked = workday.CalculateOvertime;
                    cuWorkday.WorkdayAbsences = workday.WorkdayAbsences;
                }
                else
                {
                    var shift = allShifts.Where(q => q.Id == selectedShift.Id).FirstOrDefault();

                    // Reset first, so a shift id missing from allShifts leaves overtime off.
                    chkCalculateOvertime.IsChecked = false;

                    if (shift != null)
                    {
                        tsStartWork.Value = shift.CheckInEndTime;
                        tsEndWork.Value = shift.CheckOutStartTime;
                        chkCalculateOvertime.IsChecked = shift.OvertimeRule == 1;
                    }

                    

                    cuWorkday.WorkdayAbsences = new List<WorkdayAbsenceModel>();
                }

                UpdateGrid();
                ValidateWorkdayAbsenceList();
            }

            
        }
    }
}
