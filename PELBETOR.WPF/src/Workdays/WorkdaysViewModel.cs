/*
 * Backs the workday search screen. Each of its five filters (employee id, first name, last name,
 * start date, end date) reruns the query when set, and the results fill Workdays. The add,
 * edit/delete and recalculate buttons show only when there are results and a selection and the
 * matching disable parameter is off. Each command opens a modal dialog or a confirmation, then
 * requeries with the current filters. The updateAllowed flag suppresses queries until the
 * constructor finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.WPF.Properties;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Workdays
{
    public class WorkdaysViewModel : ViewModelBase, IModelControl
    {
        WorkdaysView workdaysView;

        private string employeeId;
        private string firstName;
        private string lastName;
        private DateTime startDate;
        private DateTime endDate;
        private IWorkdayServices workdayServices;

        public IEnumerable<WorkdayModel> workdays;
        private WorkdayModel selectedWorkday;

        public string Title { get; set; }
        public string Status { get; set; }
        public bool IsBusy { get; set; }

        /// <summary>
        /// Each filter setter requeries immediately, so every edit of a filter reloads the list.
        /// </summary>
        public string EmployeeId
        {
            get { return employeeId; }
            set { employeeId = value; UpdateView(); }
        }
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; UpdateView(); }
        }
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; UpdateView(); }
        }
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; UpdateView(); }
        }
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; UpdateView(); }
        }
        public IEnumerable<WorkdayModel> Workdays
        {
            get { return workdays; }
            set { workdays = value; OnPropertyChanged("Workdays"); }
        }
        public IEnumerable<LookupItem> WorkdayTypes { get; set; }
        public WorkdayModel SelectedWorkday 
        { 
            get { return selectedWorkday; }
            set { selectedWorkday = value; OnPropertyChanged("SelectedWorkday"); UpdateBtnVisibility(); }
        }

        void UpdateBtnVisibility()
        {
            // These parameters are "Disable" flags, so a true value hides the matching button.
            bool recalculateDisabled = AppParameter.GetBitValue(AppParameterCode.DisableRecalculate);
            bool addDisabled = AppParameter.GetBitValue(AppParameterCode.DisableWorkdayAdd);
            bool updateDisabled = AppParameter.GetBitValue(AppParameterCode.DisableWorkdayUpdate);

            // Every button, Add included, requires results and a selection. Example: with a
            // selection and DisableWorkdayAdd true, Add collapses while Recalculate and
            // Edit/Delete follow their own flags.
            bool visible = (Workdays != null && Workdays.Any() && SelectedWorkday != null);

            RecalculateBtnVisibility = visible && !recalculateDisabled ? "Visible" : "Collapsed";
            AddBtnVisibility = visible && !addDisabled ? "Visible" : "Collapsed";
            EditDeleteBtnVisibility = visible && !updateDisabled ? "Visible" : "Collapsed";

            OnPropertyChanged("RecalculateBtnVisibility");
            OnPropertyChanged("AddBtnVisibility");
            OnPropertyChanged("EditDeleteBtnVisibility");
        }
        public string RecalculateBtnVisibility { get; set; }
        public string AddBtnVisibility { get; set; }
        public string EditDeleteBtnVisibility { get; set; }

        public DelegateCommand AddWorkdayCommand { get; set; }
        public DelegateCommand EditWorkdayCommand { get; set; }
        public DelegateCommand DeleteWorkdayCommand { get; set; }

        public DelegateCommand RecalculateCommand { get; set; }

        /// <summary>
        /// Stays false until the constructor's last step, so UpdateView runs no query while the
        /// object is being built.
        /// </summary>
        private bool updateAllowed = false;

        public WorkdaysViewModel()
        {
            var olapQL = WPF.Properties.Settings.Default.OLAP_QL;
            var ranxLkp = WPF.Properties.Settings.Default.RANX_LKP;

            workdayServices = new WorkdayServices();

            Title = "Radni dani";
            // The backing fields are set directly, which skips the setters' requery. The default
            // range is yesterday through today; run on the 15th, it covers the 14th and 15th.
            startDate = DateTime.Now.Date.AddDays(-1);
            endDate = DateTime.Now.Date;

            AddWorkdayCommand = new DelegateCommand(OnAddWorkdayExecuted);
            EditWorkdayCommand = new DelegateCommand(OnEditWorkdayExecuted);
            DeleteWorkdayCommand = new DelegateCommand(OnDeleteWorkdayExecuted);
            RecalculateCommand = new DelegateCommand(OnRecalculateExecuted);

            workdaysView = new WorkdaysView { DataContext = this };
            updateAllowed = true;
        }

        public UserControl UserInterface
        {
            get { return workdaysView; }
        }

        void LoadWorkdays()
        {
            try
            {
                // Only the date part of each bound is passed to the query.
                Workdays = workdayServices.GetWorkdaysByQuery(EmployeeId, FirstName, LastName, startDate.Date, EndDate.Date, Guid.Empty);

                UpdateBtnVisibility();
            }
            catch (Exception)
            {
            }

            // Reached whether the query succeeded or threw. On a failure the exception is
            // discarded, Workdays keeps its previous results, and button visibility is not
            // recomputed.
            IsBusy = false;
        }

        public void UpdateView()
        {
            if (updateAllowed)
            {
                // LoadWorkdays runs synchronously on this thread and resets IsBusy when it
                // finishes.
                IsBusy = true;
                Status = "Pretraga radnih dana...";

                LoadWorkdays();
            }
        }

        private void OnAddWorkdayExecuted(object parameter)
        {
            WorkdayCuDialog dlg = new WorkdayCuDialog(null);
            dlg.ShowDialog();

            UpdateView();
        }

        private void OnEditWorkdayExecuted(object parameter)
        {
            WorkdayCuDialog dlg = new WorkdayCuDialog(SelectedWorkday);
            dlg.ShowDialog();

            UpdateView();
        }

        private void OnDeleteWorkdayExecuted(object parameter)
        {
            // Without a selection the command does nothing. The delete and the refresh happen only
            // after the user confirms.
            if (SelectedWorkday != null)
            {
                SolvatorDialog dlg = new SolvatorDialog("Brisanje radnog vremena", "Da li ste sigurni da želite da izbrišete ovaj radni dan?");

                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    workdayServices.DeleteWorkday(SelectedWorkday.Id);
                    UpdateView();
                }
            }
        }

        private void OnRecalculateExecuted(object parameter)
        {
            RecalculateWorkdaysDialog dlg = new RecalculateWorkdaysDialog();
            // The list is requeried with the current filters after the recalculation dialog
            // closes, whatever it returned.
            dlg.ShowDialog();

            UpdateView();
        }
    }
}
