/*
 * One dialog adds or edits a department's designation and name. A null department puts it in add
 * mode, and any other department puts it in edit mode with the fields prefilled. Both fields are
 * checked on every text change and again on Accept. Each check rejects blank input and any value
 * that another department already uses. Accept calls AddDepartment or UpdateDepartment with
 * trimmed text and closes with true. A service exception stays on screen in the designation label.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Departments
{
    /// <summary>
    /// Interaction logic for DepartmentsCuDialog.xaml
    /// </summary>
    public partial class DepartmentsCuDialog : Window
    {
        IDepartmentServices departmentServices = new DepartmentServices();
        /// <summary>
        /// Null means add mode; otherwise it is the department being edited, and its Id is used for
        /// the update and the uniqueness checks.
        /// </summary>
        LookupItem departmentCu;
        public DepartmentsCuDialog(LookupItem department)
        {
            InitializeComponent();
            departmentCu = department;
            if (department==null)//Add
            {
                txtDesignation.Text = "";
                txtName.Text = "";
                Title = "Unos novog odjela...";
            }
            else//Edit
            {
                txtDesignation.Text = department.Designation;
                txtName.Text = department.Name;
                Title = "Izmjena odjela...";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Both validators run before the check, so each label shows its own message even when
            // the other field also fails.
            bool nameValid = ValidateName();
            bool designationValid = ValidateDesignation();
            
            if (!nameValid || !designationValid)
                return;

            try
            {
                if (departmentCu == null)
                {                    
                    departmentServices.AddDepartment(txtDesignation.Text.Trim(),txtName.Text.Trim());
                }
                else
                {                    
                    departmentServices.UpdateDepartment(departmentCu.Id,txtDesignation.Text.Trim(), txtName.Text.Trim());
                }
                DialogResult = true;
            }catch(Exception ex)
            {
                // The dialog stays open and the service's error text appears under the designation
                // field.
                lblDesignationValidation.Content = ex.Message;
            }
        }

        private bool ValidateName()
        {
            if (txtName.Text.Trim().Length == 0)
            {
                lblNameValidation.Content = "Naziv odjela mora sadržati najmanje jedan karakter";
                return false;
            }

            // The current department is reloaded by Id so the stored record can be compared with
            // the one found by name.
            LookupItem dept = departmentCu != null ? departmentServices.GetDepartment(departmentCu.Id) : null;  //  current or NULL
            LookupItem deptByName = departmentServices.GetDepartmentByName(txtName.Text.Trim());  //  new Name or NULL

            // A match is rejected in add mode, or in edit mode when it belongs to another
            // department. Example: editing Id 3 and keeping its own name finds Id 3 again, so it
            // passes. Typing a name owned by Id 5 fails.
            if ((dept == null && deptByName != null) || (dept != null && deptByName != null && dept.Id != deptByName.Id))
            {
                lblNameValidation.Content = "Odjel sa unesenim nazivom već postoji";
                return false;
            }
            else
            {
                lblNameValidation.Content = "";
            }
            return true;
        }

        private bool ValidateDesignation()
        {
            if (txtDesignation.Text.Trim() == "")
            {
                lblDesignationValidation.Content = "Šifra odjela mora sadržati najmanje jedan karakter";
                return false;
            }
            
            LookupItem dept = departmentCu != null ? departmentServices.GetDepartment(departmentCu.Id) : null;  //  current or NULL
            // The same rule as the name check: a designation is unique unless the match is the
            // department being edited.
            LookupItem deptByDesignation = departmentServices.GetDepartmentByDesignation(txtDesignation.Text.Trim());  //  new Designation or NULL
            
            if ((dept == null && deptByDesignation != null) || (dept != null && deptByDesignation != null && dept.Id != deptByDesignation.Id))
            {
                lblDesignationValidation.Content = "Odjel sa unesenom šifrom već postoji";
                return false;
            }
            else
            {
                lblDesignationValidation.Content = "";
            }
            return true;
        }

        /// <summary>
        /// Each keystroke runs the full validation, including the service lookups.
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
