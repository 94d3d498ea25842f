/*
 * Backs the shift list screen. It creates its view with itself as DataContext and exposes the
 * shift list, the selection and three commands. Edit/delete button visibility is derived from the
 * list and the selection. Add and edit open ShiftCuDialog and reload only when the dialog returns
 * true, while delete goes through the service's usage check and a confirmation.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Shifts;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Shifts
{
    public class ShiftsViewModel : ViewModelBase, IModelControl
    {
        /// <summary>
        /// Built once in the constructor and returned unchanged by UserInterface.
        /// </summary>
        private ShiftsView _shiftsView;
        private IShiftServices _shiftServices;
        private ShiftModel _selectedShift;

        public IEnumerable<ShiftModel> Shifts { get; set; }
        /// <summary>
        /// These auto-properties raise no change notification of their own.
        /// </summary>
        public string Title { get; set; }
        public string Status { get; set; }
        public bool IsBusy { get; set; }
        public ShiftModel SelectedShift 
        {
            get => _selectedShift;
            set
            {
                // Storing the selection recomputes and announces button visibility, but no
                // notification is raised for SelectedShift itself.
                _selectedShift = value;
                UpdateBtnVisibility();
            }
        }

	    private void UpdateBtnVisibility()
	    {
            // Visible needs a non-empty list and a selection. For example, an empty list with a
            // leftover selection still gives Collapsed. Count() enumerates the sequence each time.
            if ((Shifts != null) && (Shifts.Count() > 0) && (SelectedShift != null))
            {
                EditDeleteBtnVisibility = Visibility.Visible.ToString();
            }
            else
            {
                EditDeleteBtnVisibility = Visibility.Collapsed.ToString();
            }
            this.OnPropertyChanged(nameof(EditDeleteBtnVisibility));
	    }

	    /// <summary>
	    /// Holds the enum name as a string, "Visible" or "Collapsed", set only by
	    /// UpdateBtnVisibility.
	    /// </summary>
	    public string EditDeleteBtnVisibility { get; set; }



        public DelegateCommand AddShiftCommand { get; set; }
        public DelegateCommand EditShiftCommand { get; set; }
        public DelegateCommand DeleteShiftCommand { get; set; }


        /// <summary>
        /// Shifts stays null until UpdateView is called; the constructor loads nothing.
        /// </summary>
        public ShiftsViewModel()
        {
            _shiftServices = new ShiftServices();
            AddShiftCommand = new DelegateCommand(OnAddShiftExecuted);
            EditShiftCommand= new DelegateCommand(OnEditShiftExecuted);
            DeleteShiftCommand = new DelegateCommand(OnDeleteShiftExecuted);
            Title = "Smjene";
            _shiftsView = new ShiftsView();
            _shiftsView.DataContext = this;


        }

        private void OnAddShiftExecuted(object parameter)
        {
            ShiftCuDialog cuDialog = new ShiftCuDialog(null);
            // Only a true result triggers a reload; cancelling or closing leaves the current list
            // in place.
            if (cuDialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }

        private void OnEditShiftExecuted(object parameter)
        {
            // The current selection is passed unchanged and may be null.
            ShiftCuDialog cuDialog = new ShiftCuDialog(SelectedShift);
            if (cuDialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }

        /// <summary>
        /// The usage check runs before the confirmation dialog, so a shift still in use is refused
        /// without asking. The list is reloaded either way, and any exception, including a null
        /// selection, is shown in an alert.
        /// </summary>
        private void OnDeleteShiftExecuted(object parameter)
        {
            try
            {
                if (_shiftServices.CanDeleteShift(SelectedShift.Id))
                {
                    SolvatorDialog dialog = new SolvatorDialog("Brisanje smjene", "Da li želite da izbrišete smjenu \"" + SelectedShift.Name + "\"?");
                    if (dialog.ShowDialog() == true)
                    {
                        _shiftServices.DeleteShift(SelectedShift.Id);
                    }
                }
                else
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Header = "Brisanje nije moguće",
                        Content = $"Nije moguće brisati smjene u upotrebi.",
                        OkButtonContent = "Potvrdi"
                    });
                }
                UpdateView();
            }
            catch (System.Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Brisanje nije moguće",
                    Content = ex.Message,
                    OkButtonContent = "Potvrdi"
                });
            }
        }

        public UserControl UserInterface => _shiftsView;

        public void UpdateView()
        {
            // Replaces the whole sequence, announces it, then recomputes visibility against the
            // new list.
            Shifts = _shiftServices.GetAllShifts();
            this.OnPropertyChanged(nameof(Shifts));
            UpdateBtnVisibility();
        }
    }
}
