/*
 * Page model for the list of non-working days: it loads all holidays from HolidayServices on
 * construction and again after each successful add, edit or delete. Add and edit open
 * HolidayCuDialog and reload only when it returns true; delete first asks for confirmation. Edit
 * and delete buttons are shown through EditDeleteBtnVisibility, recomputed whenever the list is
 * reloaded or the selection changes.
 */
using PELBETOR.Core.Modules.Holidays;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Holidays
{
    public class HolidaysViewModel : ViewModelBase, IModelControl
    {
        IHolidayServices holidayServices;
        IEnumerable<HolidayViewModel> holidays;
        HolidaysView holidaysView = null;
        HolidayViewModel selectedHoliday;

        #region Properties

        /// <summary>
        /// Plain auto properties: unlike Holidays and EditDeleteBtnVisibility they raise no change
        /// notice.
        /// </summary>
        public bool IsBusy { get; set; }
        public string Status { get; set; }
        public IEnumerable<HolidayViewModel> Holidays 
        {
            get => holidays;
            set
            {
                holidays = value;
                this.OnPropertyChanged("Holidays");
            }
        }
        public string EditDeleteBtnVisibility { get; set; }
        /// <summary>
        /// Setting the selection raises no notice for SelectedHoliday itself but recomputes the
        /// button visibility.
        /// </summary>
        public HolidayViewModel SelectedHoliday 
        { 
            get => selectedHoliday;
            set
            {
                selectedHoliday = value;
                UpdateBtnVisibility();
            } 
        }

        public DelegateCommand AddHolidayCommand { get; set; }
        public DelegateCommand EditHolidayCommand { get; set; }
        public DelegateCommand DeleteHolidayCommand { get; set; }

        public string Title { get; set; }
        /// <summary>
        /// Builds the view on first access and reuses it afterwards, with this model as its
        /// DataContext.
        /// </summary>
        public UserControl UserInterface 
        { 
            get
            {
                if (holidaysView == null)
                {
                    holidaysView = new HolidaysView();
                    holidaysView.DataContext = this;
                }
                
                return holidaysView;
            }
        }
        #endregion

        #region Constructor
        public HolidaysViewModel()
        {
            this.holidayServices = new HolidayServices();
            this.AddHolidayCommand = new DelegateCommand(this.OnAddHolidayExecuted);
            this.EditHolidayCommand = new DelegateCommand(this.OnEditHolidayExecuted);
            this.DeleteHolidayCommand = new DelegateCommand(this.OnDeleteHolidayExecuted);
            this.Title = "Neradni dani";
            this.UpdateView();
        }
        #endregion

        #region Events
        private void OnAddHolidayExecuted(object parameter)
        {
            HolidayCuDialog dialog = new HolidayCuDialog(null);
            if (dialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }
        private void OnEditHolidayExecuted(object parameter)
        {
            HolidayCuDialog dialog = new HolidayCuDialog(SelectedHoliday);
            if (dialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }
        private void OnDeleteHolidayExecuted(object parameter)
        {
            // SelectedHoliday is deleted by Id only after the confirmation returns true.
            var dialog = new SolvatorDialog("Brisanje neradnog dana...",
                $"Da li ste sigurni da želite da izbrišete neradni dan \"{SelectedHoliday.Name}\"?");
            if (dialog.ShowDialog() == true)
            {
                holidayServices.DeleteHoliday(SelectedHoliday.Id);
                UpdateView();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Replaces the whole list, then recomputes the buttons since the list may now be empty.
        /// </summary>
        public void UpdateView()
        {
            this.Holidays = holidayServices.GetAllHolidays();
            UpdateBtnVisibility();
        }

        private void UpdateBtnVisibility()
        {
            // Visible needs a non-empty list and a selection; an empty list hides the buttons even
            // while a holiday is still selected. Count() walks the sequence each time.
            if (this.Holidays != null && this.Holidays.Count() > 0 && this.SelectedHoliday != null)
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
