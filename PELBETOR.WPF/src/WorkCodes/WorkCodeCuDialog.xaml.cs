/*
 * Shows a modal form for adding a work code, or editing the LookupItem passed in, with a
 * designation and a name. Each field is validated on every text change and again on accept. A
 * check rejects an empty value or one already used by a different work code. Accept calls
 * AddWorkCode when no item was passed and UpdateWorkCode with its Id otherwise, closing with
 * DialogResult true on success.
 */
using System;
using System.Windows;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.WorkCodes;

namespace PELBETOR.WPF.Controls.WorkCodes
{
    public partial class WorkCodeCuDialog : Window
    {
        /// <summary>
        /// Null means add mode. Otherwise its Id identifies the record to update and to exclude
        /// from the duplicate checks.
        /// </summary>
        LookupItem workCodeCu;
        private IWorkCodeServices workCodeServices;

        public WorkCodeCuDialog(LookupItem workCode)
        {
            InitializeComponent();

            workCodeServices = new WorkCodeServices();
            workCodeCu = workCode;
            if (workCode == null)
            {
                txtDesignation.Text = "";
                txtName.Text = "";
                Title = "Unos nove vrste rada...";
            }
            else
            {
                txtDesignation.Text = workCode.Designation;
                txtName.Text = workCode.Name;
                Title = "Izmjena vrste rada...";

                // For a system work code, only the designation stays editable.
                if (workCode.IsSystemType)
                {
                    txtName.IsEnabled = false;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Both validators run before the result is tested, so each field's label is refreshed
            // even when the other field fails.
            bool nameValid = ValidateName();
            bool designationValid = ValidateDesignation();

            if (!nameValid || !designationValid)
            {
                return;
            }

            try
            {
                if (workCodeCu == null)
                {
                    workCodeServices.AddWorkCode(txtDesignation.Text.Trim(), txtName.Text.Trim());
                }
                else
                {
                    workCodeServices.UpdateWorkCode(workCodeCu.Id, txtDesignation.Text.Trim(), txtName.Text.Trim());
                }
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                // A service exception keeps the dialog open and shows its message under the
                // designation field.
                lblDesignationValidation.Content = ex.Message;
            }
        }

        bool ValidateName()
        {
            if (txtName.Text.Trim().Length == 0)
            {
                lblNameValidation.Content = "Naziv vrste rada mora sadržati najmanje jedan karakter";
                return false;
            }
            else
            {
                // The edited record is reloaded by Id and compared with the record found by name.
                // Example: editing record A with a name that record B holds gives different Ids
                // and fails; keeping A's own name finds A and passes. In add mode, any match
                // fails.
                LookupItem itemById = workCodeCu != null ? workCodeServices.GetWorkCode(workCodeCu.Id) : null;
                LookupItem itemByName = workCodeServices.GetWorkCodeByName(txtName.Text.Trim());

                if ((itemById == null && itemByName != null) ||
                    (itemById != null && itemByName != null && itemById.Id != itemByName.Id))
                {
                    lblNameValidation.Content = "Vrsta rada sa unesenim nazivom već postoji";
                    return false;
                }

                lblNameValidation.Content = "";
            }

            return true;
        }

        bool ValidateDesignation()
        {
            if (txtDesignation.Text.Trim() == "")
            {
                lblDesignationValidation.Content = "Šifra vrste rada mora sadržati najmanje jedan karakter";
                return false;
            }
            else
            {
                // Same duplicate rule as ValidateName, applied to the designation.
                LookupItem itemById = workCodeCu != null ? workCodeServices.GetWorkCode(workCodeCu.Id) : null;
                LookupItem itemByDesignation = workCodeServices.GetWorkCodeByDesignation(txtDesignation.Text.Trim());

                if ((itemById == null && itemByDesignation != null) ||
                    (itemById != null && itemByDesignation != null && itemById.Id != itemByDesignation.Id))
                {
                    lblDesignationValidation.Content = "Vrsta rada sa unesenom šifrom već postoji";
                    return false;
                }

                lblDesignationValidation.Content = "";
            }

            return true;
        }

        private void txtName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ValidateName();
        }

        private void txtDesignation_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ValidateDesignation();
        }
    }
}
