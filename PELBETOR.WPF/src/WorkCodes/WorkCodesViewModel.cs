/*
 * Backs the work-code list screen, holding the loaded work codes and the selection and exposing
 * add, edit and delete commands. Add and edit open WorkCodeCuDialog modally and reload the list
 * after it closes, whatever its result. Delete refuses system and in-use work codes, asks for
 * confirmation, then deletes and reloads. Edit and delete button visibility is a string property
 * recomputed whenever the selection or the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.WorkCodes;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.WorkCodes
{
    public class WorkCodesViewModel : ViewModelBase, IModelControl
    {
        WorkCodesView workCodesView;
        private IWorkCodeServices workCodeServices;

        private LookupItem selectedWorkCode;

        public string Title { get; set; }
        public string Status { get; set; }

        public bool IsBusy { get; set; }

        private WorkCodesView WorkCodesView = null;

        public IEnumerable<LookupItem> WorkCodes { get; set; }
        public LookupItem SelectedWorkCode 
        { 
            get { return selectedWorkCode; }
            // Changing the selection recomputes button visibility. The setter raises no change
            // event for SelectedWorkCode itself.
            set { selectedWorkCode = value; UpdateBtnVisibility(); }
        }

        void UpdateBtnVisibility()
        {
            // The strings name WPF Visibility values. The buttons show only with a non-empty list
            // and a selection, so an empty reload collapses them even while a selection remains.
            if (WorkCodes != null && WorkCodes.Count() > 0 && SelectedWorkCode != null)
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

        public DelegateCommand AddWorkCodeCommand { get; set; }
        public DelegateCommand EditWorkCodeCommand { get; set; }
        public DelegateCommand DeleteWorkCodeCommand { get; set; }

        public WorkCodesViewModel()
        {
            workCodeServices = new WorkCodeServices();

            AddWorkCodeCommand = new DelegateCommand(OnAddWorkCodeExecuted);
            EditWorkCodeCommand = new DelegateCommand(OnEditWorkCodeExecuted);
            DeleteWorkCodeCommand = new DelegateCommand(OnDeleteWorkCodeExecuted);

            Title = "Vrste rada";
            workCodesView = new WorkCodesView();
            workCodesView.DataContext = this;
        }

        private void OnAddWorkCodeExecuted(object parameter)
        {
            WorkCodeCuDialog dlg = new WorkCodeCuDialog(null);
            dlg.ShowDialog();

            UpdateView();
        }

        private void OnEditWorkCodeExecuted(object parameter)
        {
            WorkCodeCuDialog dlg = new WorkCodeCuDialog(SelectedWorkCode);
            dlg.ShowDialog();

            UpdateView();
        }

        private void OnDeleteWorkCodeExecuted(object parameter)
        {
            try
            {
                // System types are refused first, without a service call. Next come codes the
                // service reports as in use. Only after both checks pass is the user asked to
                // confirm.
                if (SelectedWorkCode.IsSystemType)
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters() { Header = "Brisanje nije moguće", Content = "Nije moguće brisati sistemtski dodate vrste rada.", OkButtonContent = "Potvrdi" });
                    return;
                }

                if (!workCodeServices.CanDeleteWorkCode(SelectedWorkCode.Id))
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters() { Header = "Brisanje nije moguće", Content = "Nije moguće brisati vrste rada u upotrebi.", OkButtonContent = "Potvrdi" });
                    return;
                }

                SolvatorDialog dlg = new SolvatorDialog("Brisanje neradnog dana...", "Da li ste sigurni da želite da izbrišete neradni dan \"" + SelectedWorkCode.Name + "\"?");
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    workCodeServices.DeleteWorkCode(SelectedWorkCode.Id);
                    UpdateView();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the delete ends up in this alert and does not
                // propagate out of the command.
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters() { Header = "Brisanje nije moguće", Content = ex.Message, OkButtonContent = "Potvrdi" });
            }
        }

        public UserControl UserInterface
        {
            get
            {
                // The view is created on first access and bound to this view model. Later calls
                // return the same instance.
                if (WorkCodesView == null)
                {
                    WorkCodesView = new WorkCodesView();
                    WorkCodesView.DataContext = this;
                }

                return WorkCodesView;
            }
        }

        public void UpdateView()
        {
            // Reloads all work codes, notifies bindings, and recomputes button visibility for the
            // new list.
            WorkCodes = workCodeServices.GetAllWorkCodes();
            OnPropertyChanged("WorkCodes");
            UpdateBtnVisibility();
        }
    }
}
