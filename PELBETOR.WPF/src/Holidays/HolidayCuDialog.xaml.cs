/*
 * Add-or-edit window for one non-working day: a null HolidayViewModel means adding, otherwise the
 * fields start from the given holiday. Accept runs the date and name checks, then calls AddHoliday
 * or UpdateHoliday on HolidayServices and closes with DialogResult true; errors from the service
 * keep the window open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PELBETOR.Core.Modules.Holidays;
using Telerik.Windows.Controls;


namespace PELBETOR.WPF.Controls.Holidays
{
    /// <summary>
    /// Interaction logic for HolidayCuDialog.xaml
    /// </summary>
    public partial class HolidayCuDialog : Window
    {
        HolidayViewModel cuHoliday;
        IHolidayServices holidayServices = new HolidayServices();

        public HolidayCuDialog(HolidayViewModel holiday)
        {
            InitializeComponent();
            cuHoliday = holiday;
            if (holiday == null)
            {
                this.Title = "Dodavanje neradnog dana...";
                dtDate.SelectedValue = DateTime.Now;
                txtName.Text = "";
            }
            else
            {
                this.Title = "Izmjena neradnog dana...";
                dtDate.SelectedValue = holiday.Date;
                txtName.Text = holiday.Name;
            }
        }


        private bool ValidateHolidayDate()
        {
            // Editing reloads the stored holiday by Id; adding leaves it null.
            HolidayViewModel existingHoliday = cuHoliday != null ? holidayServices.GetHoliday(cuHoliday.Id) : null;
            HolidayViewModel newHoliday = holidayServices.GetHoliday(dtDate.SelectedValue.Value);
            
            // A clash when adding and the date is taken, or when editing and the date belongs to a
            // holiday with another Id; editing holiday A and keeping its own date finds A again,
            // the Ids match, and the check passes.
            if(existingHoliday == null && newHoliday != null || (existingHoliday != null && newHoliday != null && existingHoliday.Id != newHoliday.Id))
            {
                lblDateValidation.Content = "Neradni dan već postoji na izabrani datum";
                return false;
            }
            lblDateValidation.Content = "";
            return true;
        }

        private bool ValidateHolidayName()
        {
            // Checks the trimmed text, so "  ab " fails with length 2.
            if (txtName.Text.Trim().Length < 3)
            {
                lblNameValidation.Content = "Naziv mora sadržati najmanje tri karaktera";
                return false;
            }
            lblNameValidation.Content = "";
            return true;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Both checks run before the test, so both labels are refreshed in one click.
            bool isHolidayDateValid = ValidateHolidayDate();
            bool isHolidayNameValid = ValidateHolidayName();
            if (!isHolidayDateValid || !isHolidayNameValid)
            {
                return;
            }
            try {
                HolidayBindingModel holidayBinding = new HolidayBindingModel()
                {
                    Date = dtDate.SelectedValue.Value,
                    Name = txtName.Text.Trim(),
                    IsActive = true
                };
                if(cuHoliday == null)
                {
                    // cuHoliday takes the model the service returns.
                    cuHoliday = holidayServices.AddHoliday(holidayBinding);
                }
                else
                {
                    cuHoliday = holidayServices.UpdateHoliday(cuHoliday.Id, holidayBinding);
                }
            }
            catch(Exception ex)
            {
                // The exception message is shown in the date label and the dialog stays open.
                lblDateValidation.Content = ex.Message;
                return;
            }
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void dtDate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Revalidates on every date change, so a clash shows before Accept.
            ValidateHolidayDate();
        }

        private void filterDate_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks every key as handled, so a date can only be picked, not typed.
            e.Handled = true;
        }
    }
}
