/*
 * View model for the user list screen. It creates its own UsersView, sets itself as that view's
 * DataContext and exposes the view through UserInterface. UpdateView reloads Users from the user
 * service and raises change notifications, and the add, edit and delete commands each rerun it
 * once their dialog returns true. Selecting a user recomputes the edit/delete button visibility
 * string.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace PELBETOR.WPF.Controls.Users
{
    public class UsersViewModel : ViewModelBase, IModelControl
    {
        private UsersView usersView;
        private IUserServices userServices;

        public bool IsBusy { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public IEnumerable<UserModel> Users { get; set; }

        private UserModel selectedUser;
        public UserModel SelectedUser
        {
            get { return selectedUser; }
            set
            {
                selectedUser = value;
                OnPropertyChanged("SelectedUser");
                UpdateBtnVisibility();
            }
        }

        /// <summary>
        /// The result is the string Visible when the list holds at least one user and a user is
        /// selected, and Collapsed otherwise. The change is announced here because the property's
        /// own setter raises nothing.
        /// </summary>
        private void UpdateBtnVisibility()
        {
            if(Users != null && Users.Count() > 0 && SelectedUser != null)
            {
                EditDeleteBtnVisibility = "Visible";
            }
            else
            {
                EditDeleteBtnVisibility = "Collapsed";
            }

            OnPropertyChanged("EditDeleteBtnVisibility");
        }

        public string EditDeleteBtnVisibility { get; set; }

        public DelegateCommand AddUserCommand { get; set; }
        public DelegateCommand EditUserCommand { get; set; }
        public DelegateCommand DeleteUserCommand { get; set; }

        public UsersViewModel()
        {
            Title = "Korisnici aplikacije";

            AddUserCommand = new DelegateCommand(OnAddUserExecuted);
            EditUserCommand = new DelegateCommand(OnEditUserExecuted);
            DeleteUserCommand = new DelegateCommand(OnDeleteUserExecuted);

            userServices = new UserServices();
            usersView = new UsersView();

            usersView.DataContext = this;
        }

        public UserControl UserInterface => usersView;

        public void UpdateView()
        {
            // Replacing the collection and raising Users lets bound controls reload; visibility is
            // recomputed because the list may now be empty.
            Users = userServices.GetUsers(); //We need grid refresh
            OnPropertyChanged("Users");
            UpdateBtnVisibility();
        }

        #region Commands

        private void OnAddUserExecuted(object parameter)
        {
            UserCuDialog dlgUserCu = new UserCuDialog(null);
            // The list reloads only if the dialog returns true; a cancelled or closed dialog
            // leaves it unchanged.
            if (dlgUserCu.ShowDialog() == true)
            {
                UpdateView();
            }
            return;
        }

        private void OnEditUserExecuted(object parameter)
        {
            UserCuDialog dlgUserCu = new UserCuDialog(SelectedUser);
            if (dlgUserCu.ShowDialog() == true)
            {
                UpdateView();
            }
        }

        private void OnDeleteUserExecuted(object parameter)
        {
            SolvatorDialog dlgWindow = new SolvatorDialog("Brisanje korisnika...", $"Da li ste sigurni da želite da izbrišete korisnika \"{SelectedUser.FullName}\"?");
            // Deletion happens only after the confirmation dialog returns true, and the list is
            // reloaded afterwards.
            if (dlgWindow.ShowDialog() == true)
            {
                userServices.DeleteUser(SelectedUser.Id);
                UpdateView();
            }

            return;
        }

        #endregion
    }
}
