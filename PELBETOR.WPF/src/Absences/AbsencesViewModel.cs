/*
 * A view model for the absence list, holding filter inputs, results and commands. Each filter
 * setter calls UpdateView, which marks the model busy and runs LoadAbsences through the UI
 * dispatcher. LoadAbsences queries the service with all current filters and raises a change notice
 * for Absences. Add and edit open AbsenceCuDialog and reload only when it returns true. Delete
 * asks for confirmation first. The constructor creates the view with this object as its
 * DataContext and exposes it through UserInterface.
 */
using System;
using Telerik.Windows.Controls;
using PELBETOR.Core.Modules.Absences;
using System.Collections.Generic;
using PELBETOR.Core.Modules;
using System.Windows.Controls;
using System.Linq;

namespace PELBETOR.WPF.Controls.Absences
{
    public class AbsencesViewModel : ViewModelBase, IModelControl
    {
        AbsencesView absencesView;
        #region ModelControl
        /// <summary>
        /// These are plain auto-properties and raise no property change notice.
        /// </summary>
        public bool IsBusy { get; set; }
        public string Status { get; set; }
        #endregion

        #region Inputs
        string employeeId;
        /// <summary>
        /// Each input setter reloads right away, so changing two filters runs two queries.
        /// </summary>
        public string EmployeeId { get { return employeeId; }
            set
            {
                employeeId = value;
                UpdateView();
            } }
        string firstName;
        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                UpdateView();
            }
        }
        string lastName;
        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                UpdateView();
            }
        }
        DateTime startDate;
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                UpdateView();
            }
        }
        DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Its Id is passed to every query. If it is null, the query line throws, and LoadAbsences
        /// keeps the previous results.
        /// </summary>
        LookupItem selectedAbsenceType;
        public LookupItem SelectedAbsenceType
        {
            get { return selectedAbsenceType; }
            set
            {
                selectedAbsenceType = value;
                UpdateView();
            }
        }
        #endregion

        #region Outputs
        public IEnumerable<AbsenceModel> Absences { get; set; }
        IEnumerable<LookupItem> absenceTypes;
        public IEnumerable<LookupItem> AbsenceTypes
        {
            get { return absenceTypes; }
            set
            {
                absenceTypes = value;
                // A null or empty list selects nothing and starts no load. Otherwise the first
                // item goes through SelectedAbsenceType's setter, which loads.
                if (absenceTypes != null && absenceTypes.Count() > 0)
                {
                    SelectedAbsenceType = absenceTypes.FirstOrDefault();
                }
            }
        }
        AbsenceModel selectedAbsence;
        public AbsenceModel SelectedAbsence
        {
            get { return selectedAbsence; }
            set
            {
                selectedAbsence = value;
                OnPropertyChanged("SelectedAbsence");
                UpdateBtnVisibility();
            }
        }

        /// <summary>
        /// The edit and delete buttons are visible only when the list has items and an absence is
        /// selected. The bound strings are "Visible" and "Collapsed".
        /// </summary>
        private void UpdateBtnVisibility()
        {
            if (Absences != null && Absences.Count() > 0 && SelectedAbsence != null)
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
        #endregion

        #region Commands
        public DelegateCommand AddAbsenceCommand { get; set; }
        public DelegateCommand EditAbsenceCommand { get; set; }
        public DelegateCommand DeleteAbsenceCommand { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        #endregion

        public string Title { get; set; }

        IAbsenceServices absenceServices;

        

        public AbsencesViewModel()
        {
            absenceServices = new AbsenceServices();
            AddAbsenceCommand = new DelegateCommand(OnAddAbsenceExecuted);
            EditAbsenceCommand = new DelegateCommand(OnEditAbsenceExecuted);
            DeleteAbsenceCommand = new DelegateCommand(OnDeleteAbsenceExecuted);
            SearchCommand = new DelegateCommand(OnSearchExecuted);
            Title = "Odsustva";
            // The default range runs from one month back to one month ahead. The dates are written
            // to the fields, not the properties, so they start no load of their own.
            startDate = DateTime.Now.AddMonths(-1);
            endDate = DateTime.Now.AddMonths(1);
            // The first load happens here, with the dates above.
            AbsenceTypes = absenceServices.GetActiveAbsenceTypes(addAll: true);
            // The view is created after the first load and bound afterwards, so it reads the
            // already loaded values.
            absencesView = new AbsencesView();
            absencesView.DataContext = this;
        }

        

        #region ModelControl
        public UserControl UserInterface { get { return absencesView; } } 

        /// <summary>
        /// Any exception leaves Absences as it was. IsBusy is cleared in both cases, because it is
        /// reset after the try block.
        /// </summary>
        private void LoadAbsences()
        {
            try
            {
                // The current values of all filters are read here, so the result always matches
                // the latest inputs.
                Absences = absenceServices.GetAbsencesByQuery(EmployeeId, FirstName, LastName, StartDate, EndDate, SelectedAbsenceType.Id);
                OnPropertyChanged("Absences");
                Console.WriteLine("Absences.Count(): "+Absences.Count().ToString());
                UpdateBtnVisibility();
            }
            catch
            {

            }
            IsBusy = false;
        }

        public void UpdateView()
        {
            IsBusy = true;
            Status = "Pretraga odsustva...";
            // Invoke runs LoadAbsences synchronously on the UI thread, so the results are in place
            // when UpdateView returns.
            System.Windows.Application.Current.Dispatcher.Invoke(() => LoadAbsences());
        }
        #endregion


        #region Commands

        private void OnSearchExecuted(object parameter)
        {
            UpdateView();
        }

        private void OnAddAbsenceExecuted(object parameter)
        {
            var dialog = new AbsenceCuDialog(null);
            // ShowDialog returns bool?, and only an explicit true triggers a reload.
            if (dialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }
        private void OnEditAbsenceExecuted(object parameter)
        {
            // If SelectedAbsence is null, the dialog opens in add mode.
            var dialog = new AbsenceCuDialog(SelectedAbsence);
            if (dialog.ShowDialog() == true)
            {
                UpdateView();
            }
        }
        private void OnDeleteAbsenceExecuted(object parameter)
        {
            if (SelectedAbsence != null)
            {
                // The delete and the reload run only when the confirmation dialog returns true.
                var result = new SolvatorDialog("Brisanje odsustva", "Da li ste sigurni da želite da izbrišete ovo odsustvo?").ShowDialog();
                if (result == true)
                {
                    absenceServices.DeleteAbsence(SelectedAbsence.Id);
                    UpdateView();
                }
            }
        }
        #endregion
    }
}
