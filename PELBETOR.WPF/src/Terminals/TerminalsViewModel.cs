/*
 * Shows the terminals from ITerminalServices, tracks the selected one, and exposes commands that
 * open dialogs to add, edit, delete, sync, assign, unassign, clear administrators or test a
 * terminal. UpdateView fetches a fresh list and recomputes OptionBtnVisibility. Most commands call
 * it after their dialog closes, so the list reflects changes. Add and edit compare the current
 * terminal count with the licensed count from GetTerminalsCount before opening TerminalCuDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Terminals
{
    public class TerminalsViewModel : ViewModelBase, IModelControl
    {
        public IEnumerable<TerminalModel> Terminals { get; set;  }
        public String Title { get; set; }
        public String Status { get; set; }
        public Boolean IsBusy { get; set; }

        TerminalsView terminalsView;

        ITerminalServices terminalServices;

        private TerminalModel selectedTerminal;

        public TerminalModel SelectedTerminal
        {
            get { return selectedTerminal; }
            set
            {
                selectedTerminal = value;
                OnPropertyChanged("SelectedTerminal");
                UpdateBtnVisibility();
            }
        }

        /// <summary>
        /// Visible only when at least one terminal is loaded and one is selected.
        /// OptionBtnVisibility has no notifying setter, so the change is announced here.
        /// </summary>
        void UpdateBtnVisibility()
        {
            if (Terminals != null && Terminals.Count() > 0 && this.SelectedTerminal != null)
                OptionBtnVisibility = "Visible";
            else
                OptionBtnVisibility = "Collapsed";
            OnPropertyChanged("OptionBtnVisibility");
        }

        public String OptionBtnVisibility { get; set; }

        public DelegateCommand AddTerminalCommand { get; set; }
        public DelegateCommand EditTerminalCommand { get; set; }
        public DelegateCommand DeleteTerminalCommand { get; set; }
        public DelegateCommand SyncTerminalCommand { get; set; }
        public DelegateCommand AssignTerminalCommand { get; set; }
        public DelegateCommand DeassignTerminalCommand { get; set; }
        public DelegateCommand DeleteAdminsCommand { get; set; }
        public DelegateCommand TestTerminalCommand { get; set; }

        public TerminalsViewModel()
        {
            String OLAP_QL = Settings.Default.OLAP_QL;
            String RANX_LKP = Settings.Default.RANX_LKP;

            terminalServices = new TerminalServices(OLAP_QL, RANX_LKP, false);

            AddTerminalCommand = new DelegateCommand(OnAddTerminalExecuted);
            EditTerminalCommand = new DelegateCommand(OnEditTerminalExecuted);
            DeleteTerminalCommand = new DelegateCommand(OnDeleteTerminalExecuted);
            SyncTerminalCommand = new DelegateCommand(OnSyncTerminalExecuted);
            AssignTerminalCommand = new DelegateCommand(OnAssignTerminalExecuted);
            DeassignTerminalCommand = new DelegateCommand(OnDeassignTerminalExecuted);
            DeleteAdminsCommand = new DelegateCommand(OnDeleteAdminsExecuted);
            TestTerminalCommand = new DelegateCommand(OnTestTerminalExecuted);

            Title = "Terminali";

            // Runs before the view exists, so the first list is already in place when the view
            // receives this DataContext.
            UpdateView();

            terminalsView = new TerminalsView();
            terminalsView.DataContext = this;
        }

        public UserControl UserInterface
        {
            get { return terminalsView; }
        }

        public void UpdateView()
        {
            // Each call replaces the list with a fresh fetch and rechecks button visibility
            // against it.
            Terminals = terminalServices.GetAllTerminals();
            OnPropertyChanged("Terminals");
            this.UpdateBtnVisibility();
        }

        #region == Command: Add Terminal ====
        private void OnAddTerminalExecuted(Object parameter)
        {
            // Adding is allowed only while the current count is below the licensed count, e.g. 4
            // of 5 allows it and 5 of 5 shows the alert. The dialog opens without a terminal, and
            // the list reloads only when it returns true.
            if (terminalServices.GetAllTerminals().Count() < terminalServices.GetTerminalsCount())
            {
                TerminalCuDialog addTerminalDialog = new TerminalCuDialog(null);

                if (addTerminalDialog.ShowDialog() == true)
                {
                    UpdateView();
                }
            }
            else
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = "Nije moguće dodati terminal",
                    Content = $"Unijeli ste maksimalan broj terminala dozvoljen licencom.",
                    OkButtonContent = "U redu"
                });
            }
        }
        #endregion

        #region == Command: Edit Terminal ====
        private void OnEditTerminalExecuted(Object parameter)
        {

            var allTerminals = terminalServices.GetAllTerminals();
            var count = allTerminals.Count();

            var allowedTerminalCount = terminalServices.GetTerminalsCount();
            // This check uses <= where adding uses <, so editing still works exactly at the limit
            // (5 of 5) and is blocked only when more terminals exist than are licensed (6 of 5).
            if (terminalServices.GetAllTerminals().Count() <= terminalServices.GetTerminalsCount())
            {
                TerminalCuDialog editTerminalDialog = new TerminalCuDialog(SelectedTerminal);

                if (editTerminalDialog.ShowDialog() == true)
                {
                    UpdateView();
                }
            }
            else
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = "Izmjene nisu moguće",
                    Content = $"Postoji više terminala nego što je licencom dozvoljeno.",
                    OkButtonContent = "U redu"
                });
            }
        }
        #endregion

        #region == Command: Delete Terminal ====
        private void OnDeleteTerminalExecuted(Object parameter)
        {
            // The confirmation text names the selected terminal; only a true result deletes it and
            // reloads the list.
            SolvatorDialog dialog = new SolvatorDialog("Brisanje terminala...", "Da li ste sigurni da želite da izbrišete terminal \"" + SelectedTerminal.Name + "\"?");

            if (dialog.ShowDialog() == true)
            {
                this.terminalServices.DeleteTerminal(SelectedTerminal.Id);
                UpdateView();
            }
        }
        #endregion

        #region == Command: Sync Terminal ====
        private void OnSyncTerminalExecuted(Object parameter)
        {
            if (this.SelectedTerminal != null)
            {
                // Calls SignNonSyncedTerminal for the selected terminal, then reloads the list.
                this.terminalServices.SignNonSyncedTerminal(SelectedTerminal.Id);
                UpdateView();
            }
        }
        #endregion

        #region == Command: Assign Terminal ====
        private void OnAssignTerminalExecuted(Object parameter)
        {
            if (this.SelectedTerminal != null)
            {
               // The same dialog assigns (true) or removes assignments (false); the list reloads
               // however the dialog was closed.
               TerminalAssignDialog assignDialog = new TerminalAssignDialog(this.SelectedTerminal, true);

                assignDialog.ShowDialog();
                UpdateView();
            }
        }
        #endregion

        #region == Command: Deassign Terminal ====

        private void OnDeassignTerminalExecuted(Object parameter)
        {
            if (this.SelectedTerminal != null)
            {
                TerminalAssignDialog assignDialog = new TerminalAssignDialog(this.SelectedTerminal, false);

                assignDialog.ShowDialog();
                UpdateView();
            }
        }
        #endregion

        #region == Command: Delete admins ====

        private void OnDeleteAdminsExecuted(Object parameter)
        {
            if (this.SelectedTerminal != null) {
                TerminalDeleteAdminsDialog deleteAdminsDialog = new TerminalDeleteAdminsDialog(this.SelectedTerminal.Id, this.SelectedTerminal.Name);
                // Modal; the list reloads after it closes, whether or not administrators were
                // deleted.
                deleteAdminsDialog.ShowDialog();
                UpdateView();
            }
            

        }
        #endregion

        #region == Command: Test terminal features ====

        private void OnTestTerminalExecuted(Object parameter)
        {
            if (this.selectedTerminal != null)
            {
                var testTerminalDialog = new TerminalTestDialog(this.selectedTerminal);
                // Opened modeless with Show, so the call returns at once, nothing reloads
                // afterwards, and several test windows can be open together.
                testTerminalDialog.Show();
            }
        }
        #endregion
    }
}
