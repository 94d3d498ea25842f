/*
 * Backs the shift schedule list screen. It creates its view, sets itself as the view's
 * DataContext, and exposes the schedule list, the selection and four commands. Add, edit and
 * assign open modal dialogs and reload the list after they close, whatever their result. Delete
 * asks the service whether the schedule is in use, then confirms before deleting. The edit/delete
 * button visibility is recomputed whenever the selection or the list changes.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.ShiftSchedules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.ShiftSchedule
{
    public class ShiftSchedulesViewModel : ViewModelBase, IModelControl
    {
        /// <summary>
        /// Created once in the constructor; UserInterface hands out this same instance on every
        /// call.
        /// </summary>
        private ShiftSchedulesView shiftSchedulesView;
        private IShiftScheduleServices shiftScheduleServices;
        private ShiftScheduleModel selectedShiftSchedule;


        /// <summary>
        /// These three auto-properties raise no change notification of their own.
        /// </summary>
        public string Title { get; set; }
        public string Status { get; set; }
        public bool IsBusy { get; set; }


        public IEnumerable<ShiftScheduleModel> ShiftSchedules { get; set; }
        public IEnumerable<ShiftModel> Shifts { get; set; }
        public ShiftScheduleModel SelectedShiftSchedule 
        { 
            get => selectedShiftSchedule;
            set
            {
                selectedShiftSchedule = value;
                // Only the button visibility is recomputed and announced; no notification is
                // raised for SelectedShiftSchedule itself.
                UpdateBtnVisibility();
            }
        }

        private void UpdateBtnVisibility()
        {
            // All three conditions must hold. For example, a loaded list of two schedules with
            // nothing selected gives Collapsed. Count() enumerates the sequence on every call.
            if ((ShiftSchedules != null) && (ShiftSchedules.Count() > 0) && (SelectedShiftSchedule != null))
            {
                // The view gets the enum name as a string, "Visible" or "Collapsed", not a
                // Visibility value.
                EditDeleteBtnVisibility = Visibility.Visible.ToString();
            }
            else
            {
                EditDeleteBtnVisibility = Visibility.Collapsed.ToString();
            }
            this.OnPropertyChanged(nameof(EditDeleteBtnVisibility));
        }

        public string EditDeleteBtnVisibility { get; set; }

        public DelegateCommand AddShiftScheduleCommand { get; set; }
        public DelegateCommand EditShiftScheduleCommand { get; set; }
        public DelegateCommand DeleteShiftScheduleCommand { get; set; }
        public DelegateCommand AssignShiftScheduleCommand { get; set; }

        /// <summary>
        /// No data is loaded here; ShiftSchedules stays null until UpdateView is called.
        /// </summary>
        public ShiftSchedulesViewModel()
        {
            shiftScheduleServices = new ShiftScheduleServices();
            AddShiftScheduleCommand = new DelegateCommand(OnAddShiftScheduleExecuted);
            EditShiftScheduleCommand = new DelegateCommand(OnEditShiftScheduleExecuted);
            DeleteShiftScheduleCommand = new DelegateCommand(OnDeleteShiftScheduleExecuted);
            AssignShiftScheduleCommand = new DelegateCommand(OnAssignShiftScheduleExecuted);


            Title = "Raspored smjena";
            shiftSchedulesView = new ShiftSchedulesView();
            shiftSchedulesView.DataContext = this;


        }

        private void OnAssignShiftScheduleExecuted(object parameter)
        {
            // The current selection is passed as-is and may be null.
            ShiftScheduleAssignDialog cuDialog = new ShiftScheduleAssignDialog(SelectedShiftSchedule);
            cuDialog.ShowDialog();
            // The list reloads whether the dialog was accepted or cancelled.
            UpdateView();
        }

        private void OnAddShiftScheduleExecuted(object parameter)
        {
            ShiftScheduleCuDialog cuDialog = new ShiftScheduleCuDialog(null);
            cuDialog.ShowDialog();
            UpdateView();
        }

        private void OnEditShiftScheduleExecuted(object parameter)
        {
            ShiftScheduleCuDialog cuDialog = new ShiftScheduleCuDialog(SelectedShiftSchedule);
            cuDialog.ShowDialog();
            UpdateView();
        }

        /// <summary>
        /// A schedule in use cannot be deleted; the alert tells the user to assign other schedules
        /// to employees first. Exceptions, including a null selection, are shown in an alert.
        /// </summary>
        private void OnDeleteShiftScheduleExecuted(object parameter)
        {
            try
            {
                if (shiftScheduleServices.CanDeleteShiftSchedule(SelectedShiftSchedule.Id))
                {
                    SolvatorDialog dialog = new SolvatorDialog("Brisanje rasporeda smjena", "Da li želite da izbrišete raspored \"" + SelectedShiftSchedule.Name + "\"?");
                    if (dialog.ShowDialog() == true)
                    {
                        shiftScheduleServices.DeleteShiftSchedule(SelectedShiftSchedule.Id);
                    }
                }
                else
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Header = "Brisanje nije moguće",
                        Content = $"Nije moguće brisati raspored u upotrebi.\nDodijelite nove rasporede zaposlenicima, a zatim izbrišite raspored.",
                        OkButtonContent = "Potvrdi"
                    });
                }
                // The list reloads after both branches, including when the user declines the
                // confirmation.
                UpdateView();
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Brisanje nije moguće",
                    Content = ex.Message,
                    OkButtonContent = "Potvrdi"
                });
            }
        }

        public UserControl UserInterface =>  shiftSchedulesView;

        public void UpdateView()
        {
            // The whole sequence is replaced and announced, and then visibility is recomputed. For
            // example, an empty result collapses the buttons even while a selection is still set.
            this.ShiftSchedules = shiftScheduleServices.GetAllShiftSchedules();
            this.OnPropertyChanged(nameof(ShiftSchedules));
            UpdateBtnVisibility();
        }
    }
}
