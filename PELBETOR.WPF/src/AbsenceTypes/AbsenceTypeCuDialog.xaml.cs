/*
 * Adds a new absence type or edits an existing one, depending on whether the constructor receives
 * null or an existing lookup item. The constructor fills the text fields and a combo of system
 * absence types. When a system type is edited, it locks the name and designation and hides the
 * type panel. Designation and name are checked for emptiness and case-insensitive duplicates as
 * the user types, and again on accept, followed by the combo check. Only when all checks pass does
 * the dialog call the service to add or update, then close with a true result.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.AbsenceTypes
{
    public partial class AbsenceTypeCuDialog : Window
    {
        private IAbsenceServices absenceServices;
        /// <summary>
        /// Null in add mode; otherwise the item being edited, whose Id drives the update call and
        /// both duplicate checks.
        /// </summary>
        private LookupItem absenceTypeCu;

        public AbsenceTypeCuDialog(LookupItem absenceType)
        {
            InitializeComponent();
            absenceServices = new AbsenceServices();
            absenceTypeCu = absenceType;

            // Only system types are offered. The Where is deferred, so the filter runs again each
            // time the sequence is enumerated, here for the combo source and for each selection
            // below.
            var systemAbsenceTypes = absenceServices.GetAllAbsenceTypes().Where(q => q.IsSystemType == true);
            cmbAbsenceTypes.ItemsSource = systemAbsenceTypes;

            if (absenceType == null)
            {
                txtDesignation.Text = "";
                txtName.Text = "";
                this.Title = "Unos vrste odsustva...";
                cmbAbsenceTypes.SelectedValue = systemAbsenceTypes.FirstOrDefault();
            }
            else
            {
                txtDesignation.Text = absenceType.Designation;
                txtName.Text = absenceType.Name;
                this.Title = "Izmjena vrste odsustva...";

                if (absenceType.IsSystemType == true)
                {
                    // user is trying to update a system-type! do not allow to change the designation, name and type
                    txtDesignation.IsEnabled = false;
                    txtName.IsEnabled = false;
                    // Hidden, unlike Collapsed, keeps the panel's space in the layout.
                    panelAbsenceType.Visibility = Visibility.Hidden;
                }

                // Preselects the system type sharing the edited type's Code. With no match,
                // FirstOrDefault gives null, the combo stays empty and ValidateParentAbsenceType
                // refuses accept until one is picked.
                cmbAbsenceTypes.SelectedValue = systemAbsenceTypes.Where(q => q.Code == absenceType.Code && q.IsSystemType == true).FirstOrDefault();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure, so the label keeps that
            // failure's message; each check that passes clears the label.
            if (!ValidateDesignation())
                return;
            if (!ValidateName())
                return;
            if (!ValidateParentAbsenceType())
                return;

            try
            {
                // Both calls pass trimmed text and the Code of the chosen system type; the cast
                // relies on SelectedValue holding the LookupItem itself, as the constructor sets
                // it.
                if (this.absenceTypeCu == null)
                    // add mode
                    absenceServices.AddAbsenceType(txtDesignation.Text.Trim(), txtName.Text.Trim(), ((LookupItem)cmbAbsenceTypes.SelectedValue).Code);
                else
                    // update mode
                    absenceServices.UpdateAbsenceType(absenceTypeCu.Id, txtDesignation.Text.Trim(), txtName.Text.Trim(), ((LookupItem)cmbAbsenceTypes.SelectedValue).Code);

                // Reached only if the service call did not throw; setting DialogResult closes a
                // window opened with ShowDialog and hands true to the caller.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                // A service error keeps the dialog open and shows the exception message in the
                // validation label.
                lblValidation.Content = ex.Message;
                return;
            }
        }

        private bool ValidateName()
        {
            if (txtName.Text.Trim().Length == 0)
            {
                lblValidation.Content = "Naziv vrste odsustva mora sadržati najmanje jedan karakter";
                return false;
            }

            // is name changed while updating?
            var oldAbsenceType = absenceTypeCu != null ? absenceServices.GetAbsenceType(absenceTypeCu.Id) : null; 
            
            // check for duplicate name
            var newAbsenceType = absenceServices.GetActiveAbsenceTypes(false).Where(q => q.Name.ToLower() == txtName.Text.Trim().ToLower()).FirstOrDefault();

            // Passes when no active type has the name, or in update mode when the match is the
            // edited type itself; only the first match is compared. Example: editing Id 7 named
            // "Annual", the input " annual" matches Id 7 after trimming and lowercasing and
            // passes, while a match on Id 3 fails.
            if ((oldAbsenceType == null && newAbsenceType != null) || (oldAbsenceType != null && newAbsenceType != null && oldAbsenceType.Id != newAbsenceType.Id))
            {
                // name invalid, we are trying to change the absence type name to a name used in another absence type
                lblValidation.Content = "Vrsta odsustva sa unesenim nazivom već postoji";
                return false;
            }

            lblValidation.Content = "";
            return true;
        }

        private bool ValidateDesignation()
        {
            if (txtDesignation.Text.Trim() == "")
            {
                lblValidation.Content = "Šifra vrste odsustva mora sadržati najmanje jedan karakter";
                return false;
            }

            // is designation changed while updating?
            var oldAbsenceType = absenceTypeCu != null ? absenceServices.GetAbsenceType(absenceTypeCu.Id) : null;

            // check for duplicate designation
            var newAbsenceType = absenceServices.GetActiveAbsenceTypes(false).Where(q => q.Designation.ToLower() == txtDesignation.Text.Trim().ToLower()).FirstOrDefault();

            // Same rule as ValidateName, applied to Designation: a trimmed, case-insensitive match
            // is a duplicate unless it is the type being edited.
            if ((oldAbsenceType == null && newAbsenceType != null) || (oldAbsenceType != null && newAbsenceType != null && oldAbsenceType.Id != newAbsenceType.Id))
            {
                // designation invalid, we are trying to change this absence type designation to a designation used in another absence type
                lblValidation.Content = "Vrsta odsustva sa unesenom šifrom već postoji";
                return false;
            }

            lblValidation.Content = "";
            return true;
        }

        private bool ValidateParentAbsenceType()
        {
            // Cleared first, so a passing combo check wipes any earlier message.
            lblValidation.Content = "";
            if (cmbAbsenceTypes.SelectedValue == null)
            {
                lblValidation.Content = "Izaberite vrstu odsustva za prikaz u zakonskim izvještajima";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on every keystroke, so each change queries the service again.
        /// </summary>
        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateName();
        }

        private void txtDesignation_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateDesignation();
        }
    }
}
