/*
 * Shows a modal form for creating a user, or for editing the passed UserModel when one is given.
 * The constructor loads all departments as checkable items. In edit mode it also marks the user's
 * departments and permissions and puts placeholder text in both password boxes. Accepting runs
 * ValidateInputs, copies the form into the model, and calls AddUser when its Id is Guid.Empty or
 * UpdateUser otherwise. After the first accept attempt, every text or password change reruns
 * validation, and the password rules apply only while updatePassword is set.
 */
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace PELBETOR.WPF.Controls.Users
{
    public partial class UserCuDialog : Window
    {
        /// <summary>
        /// Accept writes the form into this model. An Id of Guid.Empty selects the add path both
        /// when saving and in the duplicate-name check.
        /// </summary>
        UserModel userCu;
        IUserServices userServices;
        IDepartmentServices departmentServices;

        /// <summary>
        /// Set on the first accept press. Until then the change handlers skip validation, so an
        /// untouched form shows no errors.
        /// </summary>
        bool acceptClicked;
        /// <summary>
        /// True from the start for a new user. In edit mode it becomes true only once
        /// PasswordChanged clears the boxes. It gates the password checks and is passed to
        /// UpdateUser.
        /// </summary>
        bool updatePassword;

        public UserCuDialog(UserModel user)
        {
            InitializeComponent();

            userServices = new UserServices();
            departmentServices = new DepartmentServices();

            userCu = user != null ? user : new UserModel();

            IEnumerable<LookupItem> departments = departmentServices.GetAllDepartments(false);
            if (user == null)
            {
                this.updatePassword = true;
                Title = "Unos novog korisnika...";
            }
            else
            {
                Title = "Izmjena korisnika...";
                this.txtUserName.IsEnabled = false;

                this.txtUserName.Text = user.UserName;
                this.txtFullName.Text = user.FullName;
                // Both boxes get the same placeholder, so they match. With updatePassword false,
                // ValidateInputs applies no password rule to this text.
                this.txtPassword.Password = "password";
                this.txtPasswordConfirm.Password = "password";

                if (user.Departments != null && user.Departments.Count() > 0)
                {
                    // Rebuilds each department item with IsChecked true when the user's list has
                    // an entry with the same Id. If the user has no departments, the loaded items
                    // stay as they are.
                    departments = departments.Select(x =>
                        new LookupItem
                        {
                            Id = x.Id,
                            Designation = x.Designation,
                            Name = x.Name,
                            IsChecked = user.Departments.Where(q => q.Id == x.Id).FirstOrDefault() != null ? true : false
                        });
                }

                // A box is checked when the permission code appears in the user's Permissions
                // list.
                this.cboxPermissionRecords.IsChecked = user.Permissions.Where(q => q == PermissionTypeCode.Records).FirstOrDefault() != null ? true : false;
                this.cboxPermissionAdministration.IsChecked = user.Permissions.Where(q => q == PermissionTypeCode.Administration).FirstOrDefault() != null ? true : false;
            }

            this.lstDepartments.ItemsSource = departments;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.acceptClicked = true;
            if (!ValidateInputs())
            {
                return;
            }

            userCu.UserName = this.txtUserName.Text.Trim();
            userCu.FullName = this.txtFullName.Text.Trim();
            userCu.Password = this.txtPassword.Password;

            // Permissions are rebuilt from the two checkboxes, replacing the model's list. A box
            // whose IsChecked is false or null adds nothing.
            var perms = new List<string>();
            if (this.cboxPermissionRecords.IsChecked.GetValueOrDefault())
            {
                perms.Add(PermissionTypeCode.Records);
            }
            if (this.cboxPermissionAdministration.IsChecked.GetValueOrDefault())
            {
                perms.Add(PermissionTypeCode.Administration);
            }
            userCu.Permissions = perms;

            var depts = new List<LookupItem>();
            // Only items left checked in the list become the user's departments.
            foreach (LookupItem item in this.lstDepartments.Items)
            {
                if (item.IsChecked)
                {
                    depts.Add(item);
                }
            }
            userCu.Departments = depts;

            if (userCu.Id == Guid.Empty)
            {
                userServices.AddUser(userCu);
            }
            else 
            {
                userServices.UpdateUser(userCu, this.updatePassword);
            }

            // Setting DialogResult closes the window and makes ShowDialog return true. A failed
            // validation returns earlier and leaves the dialog open.
            this.DialogResult = true;
        }

        bool ValidateInputs()
        {
            // Checks run in order, and only the first failure's message is shown. The label is
            // cleared first, so a fully passing run leaves it empty.
            lblValidation.Content = "";
            // Success only needs a run of 3 to 20 letters, digits or underscores somewhere in the
            // trimmed name, e.g. "ab_12". The password pattern allows a run of 5 to 20 letters or
            // digits, with no underscore.
            var userNameRegEx = Regex.Match(txtUserName.Text.Trim(), @"([a-zA-Z0-9_]{3,20})");
            var passwordRegEx = Regex.Match(this.txtPassword.Password, @"([a-zA-Z0-9]{5,20})");

            if (this.txtUserName.Text.Trim().Length < 3)
            {
                lblValidation.Content = "Korisničko ima mora sadržati najmanje 3 karaktera";
            }
            else if (!userNameRegEx.Success)
            {
                lblValidation.Content = "Dozvoljeni karakteri za korisničko ime su: a-z, A-Z, 0-9 i donja crta";
            }
            else if (this.txtUserName.Text.Trim().ToLower() == "admin" ||
                this.txtUserName.Text.Trim().ToLower() == "administrator" ||
                this.txtUserName.Text.Trim().ToLower() == "sys" ||
                this.txtUserName.Text.Trim().ToLower() == "system" ||
                this.txtUserName.Text.Trim().ToLower() == "sysadmin" ||
                this.txtUserName.Text.Trim().ToLower() == "pelbetor")
            {
                // Reserved names are compared after lowercasing, so "Admin" or "SYSTEM" is refused
                // as well.
                lblValidation.Content = "Korisničko ime nije moguće koristiti";
            }
            else if (this.txtFullName.Text.Trim().Length < 5)
            {
                lblValidation.Content = "Ime i prezime mora sadržati najmanje 5 karaktera";
            }
            else if (this.updatePassword && this.txtPassword.Password.Length < 5)
            {
                // This check and the two after it are skipped while updatePassword is false, that
                // is, while an edited user's boxes still hold the placeholder.
                lblValidation.Content = "Lozinka mora sadržati najmanje 5 karaktera";
            }
            else if (this.updatePassword && !passwordRegEx.Success)
            {
                lblValidation.Content = "Dozvoljeni karakteri za lozinku su a-z, A-Z, 0-9";
            }
            else if (this.updatePassword && this.txtPassword.Password != this.txtPasswordConfirm.Password)
            {
                lblValidation.Content = "Lozinke se ne poklapaju";
            }
            else
            {
                // The service lookup runs only after every local check passes. An existing user
                // (non-empty Id) always passes here; a new user passes only when no user has this
                // name.
                var user = userServices.GetUserByUsername(this.txtUserName.Text.Trim());
                if (this.userCu.Id != Guid.Empty || user == null)
                {
                    return true;
                }

                lblValidation.Content = "Nije moguće koristiti prethodno unijeto korisničko ime";
            }

            return false;
        }

        private void TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (this.acceptClicked)
            {
                ValidateInputs();
            }
        }

        private int passwordChangedCnt = 0;

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Counts every change to either password box, including changes made by code.
            passwordChangedCnt++;

            // In edit mode the constructor assigns both boxes. If those assignments raise this
            // handler, they take the first two counts, so the third change is treated as the user
            // starting to edit. Both boxes are then cleared and must be typed fresh. The == test
            // keeps the change events raised by the clearing from repeating this.
            if (userCu.Id != Guid.Empty && passwordChangedCnt == 3)
            {
                this.updatePassword = true;

                this.txtPassword.Password = "";
                this.txtPasswordConfirm.Password = "";
            }

            if (this.acceptClicked)
            {
                ValidateInputs();
            }
        }
    }
}
