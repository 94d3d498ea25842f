/*
 * Runs a dialog that creates a new shift or edits an existing one, with a live preview of how one
 * sample workday would be computed under the settings being typed in. The constructor fills the
 * combo boxes and time pickers from the given shift or from defaults, sets sample times, and only
 * then sets initialized so that change handlers start computing. The time, combo, date and
 * checkbox handlers call CalculateExampleWorkHours, which runs ValidateHours, then
 * ValidateHoursExample, copies the inputs into shiftCu through PrepareShiftModel and asks the
 * workday services for a sample workday. Accept runs the three validators, fills shiftCu again and
 * adds or updates it through the shift services, depending on whether its Id is empty.
 */
using PELBETOR.Core;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Shifts;
using PELBETOR.Core.Modules.Workdays;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.TimeSpanPicker;

namespace PELBETOR.WPF.Controls.Shifts
{
    /// <summary>
    /// Interaction logic for ShiftCuDialog.xaml
    /// </summary>
    public partial class ShiftCuDialog : Window
    {
        /// <summary>
        /// Setting control values in the constructor raises change events while other pickers may
        /// still be empty; until this is true, CalculateExampleWorkHours only clears the preview.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Model filled by PrepareShiftModel and saved by btnAccept_Click. Both constructor
        /// branches end by assigning a new instance, so it is never the object the caller passed
        /// in. Its Id decides between add and update.
        /// </summary>
        private ShiftModel shiftCu;
        private IShiftServices shiftServices;
        private IWorkdayServices workdayServices;
        /// <summary>
        /// A null shift means a new shift is being created; otherwise its values are loaded into
        /// the controls and its Id is kept for the update.
        /// </summary>
        public ShiftCuDialog(ShiftModel shift)
        {
            InitializeComponent();

            shiftCu = shift;
            shiftServices = new ShiftServices();
            workdayServices = new WorkdayServices();


            // Keys are the mode codes stored on ShiftModel. Code 1 uses a fixed time and shows the
            // matching time panel, and 0 hides it. Handlers cast SelectedValue to int, so the
            // selected value is the dictionary key.
            var workStartModes = new Dictionary<int, string>()
            {
                {1, "od vremena:" },
                {0, "od vremena prijave" },
            };

            cmbWorkStartMode.ItemsSource = workStartModes;

            var workEndModes = new Dictionary<int, string>()
            {
                {1, "do vremena:" },
                {0, "do vremena odjave" },
            };
            cmbWorkEndMode.ItemsSource = workEndModes;

            // Code 0 is the mode in which cmbOvertimeMode_SelectionChanged lets the user toggle
            // the overtime checkbox in the preview; code 1 forces it on.
            var overtimeModes = new Dictionary<int, string>()
            {
                {0, "uz ručno odobrenje u EVIDENCIJA > Radni dani" },
                {1, "automatski" },
            };
            cmbOvertimeMode.ItemsSource = overtimeModes;

            var overtimeRules = new Dictionary<int, string>()
            {
                {0, "rad duži od trajanja smjene" },
                {1, "rad na poslu izvan perioda smjene" },
            };
            cmbOvertimeRule.ItemsSource = overtimeRules;


            if (shiftCu != null)
            {
                Title = "Izmjena smjene";
                txtDesignation.Text = shift.Designation;
                txtName.Text = shift.Name;
                tsCheckInStart.Value = shift.CheckInStartTime;
                tsCheckInEnd.Value = shift.CheckInEndTime;

                tsWorkStartRounding.Value = shift.WorkStartRoundingTime;
                // Assigning SelectedValue raises SelectionChanged, whose handler also sets the
                // panel's visibility; its call to CalculateExampleWorkHours does nothing yet
                // because initialized is still false.
                cmbWorkStartMode.SelectedValue = shift.WorkStartMode;
                tsWorkStartTime.Value = shift.WorkStartTime;
                // The panel is made visible only for a fixed start; for other modes it keeps the
                // visibility it already has.
                if (shift.WorkStartMode == 1)
                {
                    panelWorkStartTime.Visibility = Visibility.Visible;
                }

                tsCheckOutStart.Value = shift.CheckOutStartTime;
                tsCheckOutEnd.Value = shift.CheckOutEndTime;

                tsWorkEndRounding.Value = shift.WorkEndRoundingTime;
                cmbWorkEndMode.SelectedValue = shift.WorkEndMode;
                tsWorkEndTime.Value = shift.WorkEndTime;
                if (shift.WorkEndMode == 1)
                {
                    panelWorkEndTime.Visibility = Visibility.Visible;
                }
                tsBreakOutStart.Value = shift.BreakOutStartTime;
                tsBreakOutEnd.Value = shift.BreakOutEndTime;
                tsBreakOutDuration.Value = shift.BreakOutDurationTime;

                tsWorkTime.Value = shift.WorkTimeTotal;
                tsOvertimeMin.Value = shift.WorkMinOvertime;
                cmbOvertimeMode.SelectedValue = shift.OvertimeMode;
                cmbOvertimeRule.SelectedValue = shiftCu.OvertimeRule;
                // The dialog fills its own model, so the preview and a cancel leave the caller's
                // shift as it was.
                shiftCu = new ShiftModel() { Id = shift.Id };

            }
            else
            {
                // Defaults describe an 08:00–16:00 shift with 8 hours of work and a 30-minute
                // break somewhere between 11:00 and 13:00. The mode combos get no selection here,
                // so ValidateHours fails on its int cast and the preview stays empty until both
                // modes are chosen.
                Title = "Dodavanje nove smjene";
                tsCheckInStart.Value = new TimeSpan(7, 45, 0);
                tsCheckInEnd.Value = new TimeSpan(8, 5, 0);

                tsWorkStartRounding.Value = new TimeSpan(0, 0, 0);
                tsWorkStartTime.Value = new TimeSpan(8, 0, 0);

                tsCheckOutStart.Value = new TimeSpan(15, 55, 0);
                tsCheckOutEnd.Value = new TimeSpan(16, 15, 0);

                tsWorkEndRounding.Value = new TimeSpan(0, 0, 0);
                tsWorkEndTime.Value = new TimeSpan(16, 0, 0);

                tsBreakOutStart.Value = new TimeSpan(11, 0, 0);
                tsBreakOutEnd.Value = new TimeSpan(13, 0, 0);
                tsBreakOutDuration.Value = new TimeSpan(0, 30, 0);

                tsWorkTime.Value = new TimeSpan(8, 0, 0);
                tsOvertimeMin.Value = new TimeSpan(0, 30, 0);

                tsCheckInExample.Value = TimeSpan.FromMinutes(tsCheckInStart.Value.Value.TotalMinutes - 5);
                // btnAccept_Click adds rather than updates when this model's Id is Guid.Empty.
                shiftCu = new ShiftModel();
            }

            // Sample check-in is 5 minutes before the check-in window opens, so with 07:45 it
            // becomes 07:40. Sample check-out is 15 minutes after the check-out window closes, so
            // 16:15 gives 16:30.
            tsCheckInExample.Value = TimeSpan.FromMinutes(tsCheckInStart.Value.Value.TotalMinutes - 5);
            tsCheckOutExample.Value = TimeSpan.FromMinutes(tsCheckOutEnd.Value.Value.TotalMinutes + 15);
            tsBreakOutStartExample.Value = TimeSpan.FromMinutes(tsBreakOutStart.Value.Value.TotalMinutes);
            // The sample break lasts 30 minutes from the break start and is stretched to the break
            // window end when shorter: 11:00 + 30 min = 11:30 is before 13:00, so the end becomes
            // 13:00.
            tsBreakOutEndExample.Value = TimeSpan.FromMinutes(tsBreakOutStart.Value.Value.TotalMinutes + 30);
            if (tsBreakOutEndExample.Value.Value.TotalMinutes < tsBreakOutEnd.Value.Value.TotalMinutes)
            {
                tsBreakOutEndExample.Value = tsBreakOutEnd.Value.Value;
            }
            // The sample private outing starts and ends at the break start, so it has zero length
            // until the user edits it.
            tsPrivateOutStartExample.Value = TimeSpan.FromMinutes(tsBreakOutStart.Value.Value.TotalMinutes);
            tsPrivateOutEndExample.Value = TimeSpan.FromMinutes(tsBreakOutStart.Value.Value.TotalMinutes);

            // The sample date is today; it matters for the weekend, holiday and night figures
            // returned by the workday services.
            dtDateExample.SelectedValue = DateTime.Now.Date;


            initialized = true;
            
            // First real computation, now that every picker holds a value and initialized is true.
            CalculateExampleWorkHours();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modally shown WPF window closes it and returns false to
            // the caller; nothing is saved.
            DialogResult = false;
        }

        /// <summary>
        /// Builds a DateTime on day 1 of year 1 from the picker's hours and minutes. Seconds and
        /// whole days of the span are dropped, and an empty picker throws from .Value.
        /// </summary>
        private DateTime TimeSpanToDateTime(Telerik.Windows.Controls.RadTimeSpanPicker timeSpanPicker)
        {
            TimeSpan time = timeSpanPicker.Value.Value;
            return new DateTime(1, 1, 1, time.Hours, time.Minutes, 0);
        }

        /// <summary>
        /// Each validator writes to the shared lblValidation and clears it on success, so the label
        /// shows only the message of the last validator that ran.
        /// </summary>
        private bool ValidateDesignation()
        {
            string designation = txtDesignation.Text.Trim();

            if (designation.Length == 0)
            {
                lblValidation.Content = "Šifra smjene mora sadržati najmanje jedan karakter";
                return false;
            }

            // These four letters are rejected in either case, because the comparison is made on
            // the upper-cased text.
            if (designation.ToUpper() == "A" || designation.ToUpper() == "O" || designation.ToUpper() == "P" || designation.ToUpper() == "H")
            {
                lblValidation.Content = "Ovo slovo nije moguće koristiti za šifru smjene";
                return false;
            }

            // Checks uniqueness against every stored shift, skipping the shift being edited by its
            // Id. The comparison is exact and case-sensitive on the trimmed input, and it runs on
            // every keystroke through txtDesignation_TextChanged.
            ShiftModel shift = shiftServices.GetAllShifts().Where(x => x.Designation == designation && x.Id != shiftCu.Id).FirstOrDefault();
            if (shift != null)
            {
                lblValidation.Content = "Smjena sa unesenom šifrom već postoji";
                return false;
            }

            lblValidation.Content = "";

            return true;
        }

        private bool ValidateName()
        {
            if (txtName.Text.Trim().Length == 0)
            {
                lblValidation.Content = "Naziv smjene mora sadržati najmanje jedan karakter";
                return false;
            }
            lblValidation.Content = "";
            return true;
        }

        /// <summary>
        /// An empty picker throws from .Value and an unselected mode combo throws on the int cast;
        /// both end in the catch block, which reports that all fields must be filled.
        /// </summary>
        private bool ValidateHours()
        {
            try
            {

                TimeSpan checkInStart = tsCheckInStart.Value.Value;
                TimeSpan checkInEnd = tsCheckInEnd.Value.Value;
                TimeSpan checkOutStart = tsCheckOutStart.Value.Value;
                TimeSpan checkOutEnd = tsCheckOutEnd.Value.Value;
                TimeSpan workValue = tsWorkTime.Value.Value;
                TimeSpan breakOutStart = tsBreakOutStart.Value.Value;
                TimeSpan breakOutEnd = tsBreakOutEnd.Value.Value;
                TimeSpan breakOutDuration = tsBreakOutDuration.Value.Value;

                // These are plain TimeSpan comparisons, so a check-in or check-out window itself
                // can't cross midnight: 23:50–00:10 is rejected.
                if (checkInEnd < checkInStart)
                {
                    lblValidation.Content = "\"Prijava - do vremena\" ne može biti manja od \"Prijava - od vremena\"";
                    return false;
                }

                if (checkOutEnd < checkOutStart)
                {
                    lblValidation.Content = "\"Odjava - do vremena\" ne može biti manja od \"Odjava - od vremena\"";
                    return false;
                }

                // Both ends are placed on today so that a shift can cross midnight. A check-out
                // end earlier than the check-in start moves to the next day: 22:00 to 06:15 gives
                // 8 h 15 min, which allows an 8-hour work time.
                DateTime dateTimeCheckInStart = DateTime.Now.Date.Add(checkInStart);
                DateTime dateTimeCheckOutEnd = DateTime.Now.Date.Add(checkOutEnd);

                if (dateTimeCheckOutEnd < dateTimeCheckInStart)
                {
                    dateTimeCheckOutEnd = dateTimeCheckOutEnd.AddDays(1);
                }

                // The required work time must fit between the opening of check-in and the closing
                // of check-out.
                if (dateTimeCheckOutEnd - dateTimeCheckInStart < workValue)
                {
                    lblValidation.Content = "Radno vrijeme ne može biti duže od perioda između prijave i odjave";
                    return false;
                }

                // A fixed start must lie inside the check-in window, bounds included; for
                // 07:45–08:05, 08:00 passes and 08:10 fails.
                if ((int)cmbWorkStartMode.SelectedValue == 1)
                {
                    TimeSpan workStartValue = tsWorkStartTime.Value.Value;

                    if (workStartValue < checkInStart || workStartValue > checkInEnd)
                    {
                        lblValidation.Content = "Početak rada ne može biti izvan perioda prijave";
                        return false;
                    }
                }

                // A fixed end must lie inside the check-out window, bounds included.
                if ((int)cmbWorkEndMode.SelectedValue == 1)
                {
                    TimeSpan workEndValue = tsWorkEndTime.Value.Value;

                    if (workEndValue < checkOutStart || workEndValue > checkOutEnd)
                    {
                        lblValidation.Content = "Kraj rada ne može biti izvan perioda odjave";
                        return false;
                    }
                }

                DateTime dateTimeBreakOutStart = DateTime.Now.Date.Add(breakOutStart);
                DateTime dateTimeBreakOutEnd = DateTime.Now.Date.Add(breakOutEnd);

                // A break that starts before check-in opens belongs to the next day, as in a 22:00
                // shift with a break at 01:00.
                if (dateTimeBreakOutStart < dateTimeCheckInStart)
                {
                    dateTimeBreakOutStart = dateTimeBreakOutStart.AddDays(1);
                }

                if (dateTimeBreakOutEnd < dateTimeBreakOutStart)
                {
                    dateTimeBreakOutEnd = dateTimeBreakOutEnd.AddDays(1);
                }

                // The whole break window must fall between the check-in start and the check-out
                // end after the day shifts above.
                if (dateTimeBreakOutStart < dateTimeCheckInStart || dateTimeBreakOutStart > dateTimeCheckOutEnd || dateTimeBreakOutEnd < dateTimeCheckInStart || dateTimeBreakOutEnd > dateTimeCheckOutEnd)
                {
                    lblValidation.Content = "Pauza ne može biti izvan perioda radnog vremena";
                    return false;
                }

                // The break window must be at least as long as the break duration: 11:00–13:00
                // leaves 2 hours, enough for 30 minutes.
                if (dateTimeBreakOutEnd - dateTimeBreakOutStart < breakOutDuration)
                {
                    lblValidation.Content = "Trajanje pauze ne može biti duže od podešenog perioda";
                    return false;
                }

                if ((int)cmbOvertimeMode.SelectedValue == 0)
                {
                    TimeSpan overtimeValue = tsOvertimeMin.Value.Value;
                }

            }
            catch
            {
                // Reached for any empty picker or unselected mode combo.
                lblValidation.Content = "Popunite sva polja";
                return false;
            }
            lblValidation.Content = "";

            return true;
        }

        /// <summary>
        /// Reads every picker and combo with .Value or an int cast, so it expects all of them to
        /// hold values and throws otherwise.
        /// </summary>
        private void PrepareShiftModel()
        {
            shiftCu.Name = txtName.Text.Trim();
            shiftCu.Designation = txtDesignation.Text.Trim();
            shiftCu.CheckInStartTime = tsCheckInStart.Value.Value;
            shiftCu.CheckInEndTime = tsCheckInEnd.Value.Value;
            shiftCu.WorkStartMode = (int)cmbWorkStartMode.SelectedValue;
            // Without a fixed start, the end of the check-in window is stored as the work start,
            // for example 08:05.
            shiftCu.WorkStartTime = shiftCu.WorkStartMode == 1 ? tsWorkStartTime.Value.Value : tsCheckInEnd.Value.Value;
            shiftCu.WorkStartRoundingTime = tsWorkStartRounding.Value.Value;
            shiftCu.CheckOutStartTime = tsCheckOutStart.Value.Value;
            shiftCu.CheckOutEndTime = tsCheckOutEnd.Value.Value;
            shiftCu.WorkEndMode = (int)cmbWorkEndMode.SelectedValue;
            // Without a fixed end, the start of the check-out window is stored as the work end,
            // for example 15:55.
            shiftCu.WorkEndTime = shiftCu.WorkEndMode == 1 ? tsWorkEndTime.Value.Value : tsCheckOutStart.Value.Value;
            shiftCu.WorkEndRoundingTime = tsWorkEndRounding.Value.Value;
            shiftCu.BreakOutStartTime = tsBreakOutStart.Value.Value;
            shiftCu.BreakOutEndTime = tsBreakOutEnd.Value.Value;
            shiftCu.BreakOutDurationTime = tsBreakOutDuration.Value.Value;
            shiftCu.WorkTimeTotal = tsWorkTime.Value.Value;
            shiftCu.OvertimeMode = (int)cmbOvertimeMode.SelectedValue;
            shiftCu.OvertimeRule = (int)cmbOvertimeRule.SelectedValue;
            shiftCu.WorkMinOvertime = tsOvertimeMin.Value.Value;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // The && chain stops at the first failure, so only that validator's message stays on
            // the label.
            if (!(ValidateDesignation() && ValidateName() && ValidateHours()))
            {
                return;
            }

            // Copies the inputs into shiftCu only after all three checks pass; an exception from
            // the services is not caught here.
            PrepareShiftModel();

            if (shiftCu.Id == Guid.Empty)
            {
                shiftServices.AddShift(shiftCu);
            }
            else
            {
                shiftServices.UpdateShift(shiftCu);
            }

            // Closes the dialog and reports success only after the add or update call has
            // returned.
            DialogResult = true;
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Gives immediate feedback on the label while typing.
            ValidateName();
        }

        private void txtDesignation_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateDesignation();
        }

        private void cmbWorkStartMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int mode = (int)cmbWorkStartMode.SelectedValue;
            // Mode 1 needs the fixed start picker; any other mode collapses it.
            panelWorkStartTime.Visibility = mode == 1 ? Visibility.Visible : Visibility.Collapsed;

            CalculateExampleWorkHours();
        }

        private void cmbWorkEndMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int mode = (int)cmbWorkEndMode.SelectedValue;
            // Mode 1 needs the fixed end picker; any other mode collapses it.
            panelWorkEndTime.Visibility = mode == 1 ? Visibility.Visible : Visibility.Collapsed;

            CalculateExampleWorkHours();
        }

        private void timeSpan_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Handler shared by time pickers; any value change recomputes the preview.
            CalculateExampleWorkHours();
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CalculateExampleWorkHours();
        }

        private void chkCalculateOvertimeExample_Checked(object sender, RoutedEventArgs e)
        {
            CalculateExampleWorkHours();
        }

        /// <summary>
        /// Checks the sample times against a tolerance window that runs from 2 hours before
        /// check-in opens to 2 hours after check-out closes on the sample date, and unwraps times
        /// past midnight. With 07:45 and 16:15 the window runs from 05:45 to 18:15.
        /// </summary>
        private bool ValidateHoursExample()
        {
            try
            {
                DateTime date = dtDateExample.SelectedValue.Value.Date;

                DateTime dateTimeShiftStartExample = date.Add(tsCheckInStart.Value.Value).AddHours(-2);
                DateTime dateTimeShiftEndExample = date.Add(tsCheckOutEnd.Value.Value).AddHours(2);

                DateTime dateTimeCheckInExample = date.Add(tsCheckInExample.Value.Value);
                DateTime dateTimeCheckOutExample = date.Add(tsCheckOutExample.Value.Value);
                DateTime dateTimeBreakOutStartExample = date.Add(tsBreakOutStartExample.Value.Value);
                DateTime dateTimeBreakOutEndExample = date.Add(tsBreakOutEndExample.Value.Value);

                DateTime dateTimePrivateOutStartExample = date.Add(tsPrivateOutStartExample.Value.Value);
                DateTime dateTimePrivateOutEndExample = date.Add(tsPrivateOutEndExample.Value.Value);

                // For a night shift from 22:00 to 06:15, the window runs from 20:00 to 08:15 the
                // next day.
                if (dateTimeShiftEndExample < dateTimeShiftStartExample)
                {
                    dateTimeShiftEndExample = dateTimeShiftEndExample.AddDays(1);
                }

                // A sample check-in earlier than the window start is read as the next day, so
                // every sample time moves one day with it; the check-in must then still be no
                // later than the window end.
                if (dateTimeCheckInExample < dateTimeShiftStartExample)
                {
                    dateTimeCheckInExample = dateTimeCheckInExample.AddDays(1);
                    dateTimeCheckOutExample = dateTimeCheckOutExample.AddDays(1);
                    dateTimeBreakOutStartExample = dateTimeBreakOutStartExample.AddDays(1);
                    dateTimeBreakOutEndExample = dateTimeBreakOutEndExample.AddDays(1);
                    dateTimePrivateOutStartExample = dateTimePrivateOutStartExample.AddDays(1);
                    dateTimePrivateOutEndExample = dateTimePrivateOutEndExample.AddDays(1);

                    if (dateTimeCheckInExample > dateTimeShiftEndExample)
                    {
                        lblValidationExample.Content = "\"Dolazak\" je izvan perioda smjene";
                        return false;
                    }
                }

                // A check-out before the check-in crosses midnight: with 21:55 and 06:30, the
                // check-out moves to the next day and must stay within the window end.
                if (dateTimeCheckOutExample < dateTimeCheckInExample)
                {
                    dateTimeCheckOutExample = dateTimeCheckOutExample.AddDays(1);
                    if (dateTimeCheckOutExample > dateTimeShiftEndExample)
                    {
                        lblValidationExample.Content = "\"Odlazak\" je izvan perioda smjene";
                        return false;
                    }
                }

                // Break and private times earlier than the check-in, or ends before starts, are
                // moved forward a day so that they follow the check-in.
                if (dateTimeBreakOutStartExample < dateTimeCheckInExample)
                {
                    dateTimeBreakOutStartExample = dateTimeBreakOutStartExample.AddDays(1);
                }

                if (dateTimeBreakOutEndExample < dateTimeBreakOutStartExample)
                {
                    dateTimeBreakOutEndExample = dateTimeBreakOutEndExample.AddDays(1);
                }

                if (dateTimePrivateOutStartExample < dateTimeCheckInExample)
                {
                    dateTimePrivateOutStartExample = dateTimePrivateOutStartExample.AddDays(1);
                }

                if (dateTimePrivateOutEndExample < dateTimePrivateOutStartExample)
                {
                    dateTimePrivateOutEndExample = dateTimePrivateOutEndExample.AddDays(1);
                }

                // The break must lie between the sample check-in and check-out.
                if (dateTimeBreakOutStartExample < dateTimeCheckInExample || dateTimeBreakOutEndExample > dateTimeCheckOutExample || dateTimeBreakOutEndExample < dateTimeBreakOutStartExample)
                {
                    lblValidationExample.Content = "Pauza je izvan perioda smjene";
                    return false;
                }

                // The private outing must also lie between the sample check-in and check-out.
                if (dateTimePrivateOutStartExample < dateTimeCheckInExample || dateTimePrivateOutEndExample > dateTimeCheckOutExample || dateTimePrivateOutEndExample < dateTimePrivateOutStartExample)
                {
                    lblValidationExample.Content = "Privatni izlaz je izvan perioda smjene";
                    return false;
                }

                // Rejected when CheckOverlap reports that the break and the private outing
                // intervals overlap.
                if (SolvatorModel.CheckOverlap(dateTimeBreakOutStartExample, dateTimeBreakOutEndExample, dateTimePrivateOutStartExample, dateTimePrivateOutEndExample))
                {
                    lblValidationExample.Content = "Pauza i privatni izlaz se ne mogu preklapati";
                    return false;
                }
            }
            catch
            {
                // Reached when the date or any sample picker is empty.
                lblValidationExample.Content = "Unesite sva polja";
                return false;
            }

            return true;
        }

        private void ClearExampleFields()
        {
            txtCheckInExample.Text = "";
            txtWorkStartExample.Text = "";
            txtCheckOutExample.Text = "";
            txtWorkEndExample.Text = "";
            txtWorkHoursExample.Text = "";
            txtOvertimeExample.Text = "";
            txtNightHoursExample.Text = "";
            txtSaturdayHoursExample.Text = "";
            txtSundayExample.Text = "";
            txtHolidayExample.Text = "";
        }

        /// <summary>
        /// Hides the example label first. If ValidateHours fails, its message is on the main label
        /// and the preview is cleared. If only the sample check fails, the example label is shown
        /// again with its message.
        /// </summary>
        private void CalculateExampleWorkHours()
        {
            lblValidationExample.Visibility = Visibility.Hidden;


            if (initialized && ValidateHours())
            {

                if (ValidateHoursExample())
                {
                    TimeSpan checkIn = tsCheckInExample.Value.Value;
                    TimeSpan obligedBreakOutStart = tsBreakOutStartExample.Value.Value;
                    TimeSpan obligedBreakOutEnd = tsBreakOutEndExample.Value.Value;
                    TimeSpan privateOutStart = tsPrivateOutStartExample.Value.Value;
                    TimeSpan privateOutEnd = tsPrivateOutEndExample.Value.Value;
                    TimeSpan checkOut = tsCheckOutExample.Value.Value;
                    DateTime date = dtDateExample.SelectedValue.Value.Date;

                    // This copies the current inputs into shiftCu even though nothing is saved
                    // here. shiftCu is the dialog's own model, so the caller's shift is not
                    // changed by the preview.
                    PrepareShiftModel();

                    // The overtime checkbox is passed as a plain bool, so an unchecked or
                    // indeterminate box means false.
                    var workday = workdayServices.GetWorkdayForExample(date, shiftCu, checkIn, obligedBreakOutStart, obligedBreakOutEnd, checkOut,  privateOutStart, privateOutEnd, chkCalculateOvertimeExample.IsChecked.GetValueOrDefault());

                    // Only the time-of-day part of each returned time is shown; its date is
                    // dropped.
                    txtCheckInExample.Text = DateTimeConvert.Time(workday.CheckInTime.TimeOfDay, false);
                    txtWorkStartExample.Text = DateTimeConvert.Time(workday.WorkStartTime.TimeOfDay, false);
                    txtCheckOutExample.Text = DateTimeConvert.Time(workday.CheckOutTime.TimeOfDay, false);
                    txtWorkEndExample.Text = DateTimeConvert.Time(workday.WorkEndTime.TimeOfDay, false);
                    txtWorkHoursExample.Text = DateTimeConvert.Time(workday.WorkTotalTime, false);
                    txtOvertimeExample.Text = DateTimeConvert.Time(workday.Overtime, false);
                    txtNightHoursExample.Text = DateTimeConvert.Time(workday.NightShiftTotalTime, false);
                    txtSaturdayHoursExample.Text = DateTimeConvert.Time(workday.SaturdayShiftTotalTime, false);
                    txtSundayExample.Text = DateTimeConvert.Time(workday.SundayShiftTotalTime, false);
                    txtHolidayExample.Text = DateTimeConvert.Time(workday.HolidayShiftTotalTime, false);

                }
                else
                {
                    ClearExampleFields();
                    lblValidationExample.Visibility = Visibility.Visible;
                }
            }
            else
            {
                ClearExampleFields();
            }


        }

        private void RadDatePicker_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks every key press as handled, so the date can only be picked with the control
            // itself and not typed.
            e.Handled = true;
        }

        private void dt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dt = (Telerik.Windows.Controls.RadDatePicker)sender;
            try
            {
                // Reading .Value throws when the selection has been cleared, which sends control
                // to the reset below.
                var test = dt.SelectedValue.Value;

            }
            catch
            {
                // Puts a date back so that the preview always has one; the time of day is ignored
                // because ValidateHoursExample uses .Date.
                dt.SelectedValue = DateTime.Now;
                e.Handled = true;
            }

            CalculateExampleWorkHours();
        }

        private void cmbOvertimeMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection counts as manual mode (0) instead of throwing on the cast.
            int mode = cmbOvertimeMode.SelectedValue == null ? 0 : (int)cmbOvertimeMode.SelectedValue;
            if (mode == 0)
            {
                // In manual mode the user may switch overtime on in the preview; the box starts
                // unchecked each time this mode is chosen.
                chkCalculateOvertimeExample.IsEnabled = true;
                chkCalculateOvertimeExample.IsChecked = false;
                chkCalculateOvertimeExample.Content = "Računaj prekovremene sate (ručno odobrenje)";
            }
            else
            {
                // In automatic mode overtime is always calculated, so the box is forced on and
                // locked.
                chkCalculateOvertimeExample.IsEnabled = false;
                chkCalculateOvertimeExample.IsChecked = true;
                chkCalculateOvertimeExample.Content = "Računaj prekovremene sate (automatski obračun)";
            }
            // Recomputes once more in case changing the checkbox did not raise an event that
            // triggers the preview.
            CalculateExampleWorkHours();
        }
    }
}
