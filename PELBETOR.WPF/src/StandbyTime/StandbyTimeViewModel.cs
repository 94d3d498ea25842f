/*
 * Backs the standby list screen: it creates its StandbyTimeView, sets itself as the data context
 * and exposes the view through UserInterface. Each set of a filter property reloads the list
 * through UpdateView. The add, edit and delete commands open dialogs and reload only when the
 * dialog returns true. Changes to the list or the selection recompute whether the edit and delete
 * buttons are visible.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.StandbyTimes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.StandbyTime
{
    public class StandbyTimeViewModel : ViewModelBase, IModelControl
    {
        private StandbyTimeView standbyTimeView;
        private string employeeId;
        private string firstName;
        private string lastName;
        private DateTime startDateTime;
        private DateTime endDateTime;
        private IStandbyTimeServices standbyTimeServices;
        private StandbyTimeModel selectedStandbyTime;

        public bool IsBusy { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Every filter setter reloads immediately, so each change to a bound value triggers one
        /// query.
        /// </summary>
        public string EmployeeId { get { return employeeId; } set { employeeId = value; UpdateView(); } }
        public string FirstName { get { return firstName; } set { firstName = value; UpdateView(); } }
        public string LastName { get { return lastName; } set { lastName = value; UpdateView(); } }
        public DateTime StartDateTime { get { return startDateTime; } set { startDateTime = value; UpdateView(); } }
        public DateTime EndDateTime { get { return endDateTime; } set { endDateTime = value; UpdateView(); } }

        public IEnumerable<StandbyTimeModel> StandbyTimes { get; set; }

        /// <summary>
        /// Setting the selection also re-evaluates whether the edit and delete buttons show.
        /// </summary>
        public StandbyTimeModel SelectedStandbyTime
        {
            get
            {
                return selectedStandbyTime;
            }
            set
            {
                selectedStandbyTime = value;
                OnPropertyChanged("SelectedStandbyTime");
                UpdateBtnVisibility();
            }
        }
        /// <summary>
        /// The buttons show only when the list has at least one item and something is selected; the
        /// value is stored as the enum name, "Visible" or "Collapsed", for binding.
        /// </summary>
        private void UpdateBtnVisibility()
        {
            if (StandbyTimes != null && StandbyTimes.Count() > 0 && SelectedStandbyTime != null)
                EditDeleteBtnVisibility = Visibility.Visible.ToString();
            else
                EditDeleteBtnVisibility = Visibility.Collapsed.ToString();

            OnPropertyChanged("EditDeleteBtnVisibility");
        }

        public string EditDeleteBtnVisibility { get; set; }

        public DelegateCommand AddStandbyTimeCommand { get; set; }
        public DelegateCommand EditStandbyTimeCommand { get; set; }
        public DelegateCommand DeleteStandbyTimeCommand { get; set; }
        public DelegateCommand SearchCommand { get; set; }

        public string Title { get; set; }
        

        public StandbyTimeViewModel()
        {
            standbyTimeServices = new StandbyTimeServices();
            AddStandbyTimeCommand = new DelegateCommand(OnAddStandbyTimeExecuted);
            EditStandbyTimeCommand = new DelegateCommand(OnEditStandbyTimeExecuted);
            DeleteStandbyTimeCommand = new DelegateCommand(OnDeleteStandbyTimeExecuted);
            SearchCommand = new DelegateCommand(OnSearchExecuted);
            Title = "Pripravnosti";

            // The backing fields are set directly, so the constructor does not trigger a load; the
            // default range runs from one month before now to two weeks after.
            startDateTime = DateTime.Now.AddMonths(-1);
            endDateTime = DateTime.Now.AddDays(14);

            // The view is created once and returned on every read of UserInterface.
            standbyTimeView = new StandbyTimeView();
            standbyTimeView.DataContext = this;
        }

        public UserControl UserInterface
        {
            get
            {
                return standbyTimeView;
            }
        }

        private void LoadStandByTimes()
        {
            // All five filter values are passed as they stand, including null names or id.
            StandbyTimes = standbyTimeServices.GetStandbyTimesByQuery(EmployeeId, FirstName, LastName, StartDateTime, EndDateTime);
            OnPropertyChanged("StandbyTimes");
            UpdateBtnVisibility();
            IsBusy = false;
        }

        public void UpdateView()
        {
            IsBusy = true;
            Status = "Pretraga odsustva...";

            // Dispatcher.Invoke runs the load synchronously on the UI thread, so this returns only
            // after StandbyTimes has been replaced.
            Application.Current.Dispatcher.Invoke(new Action(() => LoadStandByTimes()));
        }

        private void OnSearchExecuted(object parameter)
        {
            UpdateView();
        }

        private void OnAddStandbyTimeExecuted(object parameter)
        {
            StandbyTimeCuDialog standbyTimeDialog = new StandbyTimeCuDialog(null);
            bool? dlgResult = standbyTimeDialog.ShowDialog();

            // GetValueOrDefault turns a null result into false, so only an accepted dialog
            // refreshes the list.
            if (dlgResult.GetValueOrDefault())
                UpdateView();
        }

        private void OnEditStandbyTimeExecuted(object parameter)
        {
            // A null selection is passed through, and the dialog treats it as add mode.
            StandbyTimeCuDialog standbyTimeDialog = new StandbyTimeCuDialog(SelectedStandbyTime);
            bool? dlgResult = standbyTimeDialog.ShowDialog();

            if (dlgResult.GetValueOrDefault())
                UpdateView();
        }

        private void OnDeleteStandbyTimeExecuted(object parameter)
        {
            if (SelectedStandbyTime != null)
            {
                // Deletion happens only after the confirmation dialog returns true; the list is
                // then reloaded so the removed row disappears.
                SolvatorDialog dialog = new SolvatorDialog("Brisanje pripravnosti", "Da li ste sigurni da želite da izbrišete ovu pripravnost?");
                bool? dlgResult = dialog.ShowDialog();

                if (dlgResult.GetValueOrDefault())
                {
                    standbyTimeServices.DeleteStandbyTime(SelectedStandbyTime.Id);
                    UpdateView();
                }
            }
        }
    }
}
