/*
 * Backs the absence type list screen. It loads all types from the absence services, tracks the
 * selected one, and runs the add, edit, delete and status commands, each of which reloads the list
 * when it changes something. Button visibility is kept as a string for the view and is recomputed
 * whenever the list or the selection changes.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.AbsenceTypes
{
    /// <summary>
    /// Screen listing the absence types with add, edit, delete and switching a type on or off.
    /// System types are kept: the service ignores edits and deletes of them.
    /// </summary>
    public class AbsenceTypesViewModel : ViewModelBase, IModelControl
    {
        /// <summary>
        /// Created once in the constructor; every command goes through it.
        /// </summary>
        IAbsenceServices absenceServices;
        IEnumerable<LookupItem> absenceTypes;
        AbsenceTypesView absenceTypesView = null;
        LookupItem selectedAbsenceType;

        #region Properties

        /// <summary>
        /// IsBusy, Status and Title raise no change notice, so later changes to them are not pushed
        /// to the view.
        /// </summary>
        public bool IsBusy { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public IEnumerable<LookupItem> AbsenceTypes
        {
            get => absenceTypes;
            set
            {
                absenceTypes = value;
                this.OnPropertyChanged("AbsenceTypes");
            }
        }
        /// <summary>
        /// Holds the visibility name as text, Visible or Collapsed; only UpdateBtnVisibility sets
        /// it and raises its change.
        /// </summary>
        public string EditDeleteBtnVisibility { get; set; }
        public LookupItem SelectedAbsenceType
        {
            get => selectedAbsenceType;
            set
            {
                // No change notice is raised for the selection itself, only for the button
                // visibility.
                selectedAbsenceType = value;
                UpdateBtnVisibility();
            }
        }

        public DelegateCommand AddAbsenceTypeCommand { get; set; }
        public DelegateCommand EditAbsenceTypeCommand { get; set; }
        public DelegateCommand DeleteAbsenceTypeCommand { get; set; }
        /// <summary>
        /// Switches the selected type on or off; a type switched off is not offered for new
        /// absences.
        /// </summary>
        public DelegateCommand ChangeAbsenceTypeStatusCommand { get; set; }

        /// <summary>
        /// The view is created on first read and bound to this view model, so every read returns
        /// the same view.
        /// </summary>
        public UserControl UserInterface
        {
            get
            {
                if (absenceTypesView == null)
                {
                    absenceTypesView = new AbsenceTypesView();
                    absenceTypesView.DataContext = this;
                }

                return absenceTypesView;
            }
        }
        #endregion

        #region Constructor
        public AbsenceTypesViewModel()
        {
            this.absenceServices = new AbsenceServices();
            this.AddAbsenceTypeCommand = new DelegateCommand(this.OnAddAbsenceTypeExecuted);
            this.EditAbsenceTypeCommand = new DelegateCommand(this.OnEditAbsenceTypeExecuted);
            this.DeleteAbsenceTypeCommand = new DelegateCommand(this.OnDeleteAbsenceTypeExecuted);
            this.ChangeAbsenceTypeStatusCommand = new DelegateCommand(this.OnChangeAbsenceTypeStatusExecuted);
            this.Title = "Vrste odsustva";
            // Loads the list at once, so the screen is filled before it is first shown.
            this.UpdateView();
        }
        #endregion

        #region Events
        private void OnAddAbsenceTypeExecuted(object parameter)
        {
            // A null item opens the dialog for a new type; the list reloads only when the dialog
            // returns true.
            AbsenceTypeCuDialog dialog = new AbsenceTypeCuDialog(null);
            if (dialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }
        private void OnEditAbsenceTypeExecuted(object parameter)
        {
            AbsenceTypeCuDialog dialog = new AbsenceTypeCuDialog(SelectedAbsenceType);
            if (dialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }
        private void OnDeleteAbsenceTypeExecuted(object parameter)
        {
            // System types are stopped here with an alert, before any confirmation is asked.
            if (SelectedAbsenceType.IsSystemType)
            {
                RadWindow.Alert(new DialogParameters() { Header = "Brisanje nije moguće", Content = "Nije moguće brisati sistemski dodate vrste odsustva.", OkButtonContent = "Potvrdi" });
                return;
            }
            var dialog = new SolvatorDialog("Brisanje vrste odsustva...",
                $"Da li ste sigurni da želite da izbrišete vrstu odsustva \"{SelectedAbsenceType.Name}\"?");
            if (dialog.ShowDialog() == true)
            {
                absenceServices.DeleteAbsenceType(SelectedAbsenceType.Id);
                UpdateView();
            }
        }
        private void OnChangeAbsenceTypeStatusExecuted(object parameter)
        {
            // IsChecked is read as the current status, so the new status sent is its opposite; for
            // example, a checked type is sent as false.
            absenceServices.UpdateAbsenceTypeStatus(SelectedAbsenceType.Id, !SelectedAbsenceType.IsChecked);
            UpdateView();
        }
        #endregion

        #region Methods

        public void UpdateView()
        {
            this.AbsenceTypes = absenceServices.GetAllAbsenceTypes();
            UpdateBtnVisibility();
        }

        private void UpdateBtnVisibility()
        {
            // Edit and delete are shown only when the list has items and one is selected;
            // otherwise they collapse.
            if (this.AbsenceTypes != null && this.AbsenceTypes.Count() > 0 && this.SelectedAbsenceType != null)
            {
                this.EditDeleteBtnVisibility = "Visible";
            }
            else
            {
                this.EditDeleteBtnVisibility = "Collapsed";
            }
            this.OnPropertyChanged("EditDeleteBtnVisibility");
        }

        #endregion
    }
}
