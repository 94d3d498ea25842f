/*
 * Shows the department list and handles adding, editing and deleting departments through dialogs.
 * After each action UpdateView reloads the list, and UpdateBtnVisibility then decides whether the
 * edit and delete buttons show. Deletion is refused for the last remaining department. An empty
 * department is deleted after a confirmation. A department that still has employees needs a target
 * department picked in DepartmentDeleteDialog. The view is created on first access to
 * UserInterface and bound to this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Employees;

namespace PELBETOR.WPF.Controls.Departments
{
    public class DepartmentsViewModel : ViewModelBase, IModelControl
    {
        /// <summary>
        /// Provides the department list and the add, update and delete operations.
        /// </summary>
        private IDepartmentServices departmentServices;
        /// <summary>
        /// Built from two connection strings in the application settings and used only to count a
        /// department's employees before deletion.
        /// </summary>
        private IEmployeeServices employeeServices;

        DepartmentsView departmentsView = null;

        public bool IsBusy { get; set; }
        public string Status { get; set; }

        public IEnumerable<LookupItem> Departments { get; set; }

        private LookupItem selectedDepartment;
        public LookupItem SelectedDepartment
        {
            get { return selectedDepartment; }
            set
            {
                selectedDepartment = value;
                UpdateBtnVisibility();
            }
        }
                
        private void UpdateBtnVisibility()
        {
            // Edit and delete are shown only when the list has at least one department and one is
            // selected. Count() enumerates Departments.
            if (Departments != null && Departments.Count() > 0 && selectedDepartment != null )
            {
                EditDeleteBtnVisibility = "Visible";
            }
            else
            {
                EditDeleteBtnVisibility = "Collapsed";
            }
            OnPropertyChanged("EditDeleteBtnVisibility");
        }

        /// <summary>
        /// Holds "Visible" or "Collapsed" as a string for the view to bind to.
        /// </summary>
        public string EditDeleteBtnVisibility { get; set; }

        public string Title { get; set; }

        public DelegateCommand AddDepartmentCommand { get; set; }
        public DelegateCommand EditDepartmentCommand { get; set; }
        public DelegateCommand DeleteDepartmentCommand { get; set; }

        public UserControl UserInterface
        {
            get
            {
                // Built lazily on first access, then the same instance is returned.
                if (departmentsView == null)
                {
                    departmentsView = new DepartmentsView();
                    departmentsView.DataContext = this;
                }
                return departmentsView;
            }
        }

        public DepartmentsViewModel()
        {
            string solvatorOlapConStr = Properties.Settings.Default.OLAP_QL;
            string solvatorRanXlkpConStr = Properties.Settings.Default.RANX_LKP;

            departmentServices = new DepartmentServices();
            employeeServices = new EmployeeServices(solvatorOlapConStr, solvatorRanXlkpConStr);

            AddDepartmentCommand = new DelegateCommand(OnAddDepartmentExecuted);
            EditDepartmentCommand = new DelegateCommand(OnEditDepartmentExecuted);
            DeleteDepartmentCommand = new DelegateCommand(OnDeleteDepartmentExecuted);
            Title = "Odjeli";

            // Loads the list at construction so the view has data as soon as it binds.
            UpdateView();
        }


        
        private void OnAddDepartmentExecuted(object parameter)
        {
            DepartmentsCuDialog dialog = new DepartmentsCuDialog(null);
            dialog.ShowDialog();
            // The list reloads whatever the dialog returned, because the dialog itself saves the
            // changes.
            UpdateView();
        }

        private void OnEditDepartmentExecuted(object parameter)
        {
            DepartmentsCuDialog dialog = new DepartmentsCuDialog(SelectedDepartment);
            dialog.ShowDialog();
            UpdateView();
        }

        private void OnDeleteDepartmentExecuted(object parameter)
        {
            try
            {
                // Counts all departments, and the alert below blocks deleting the only one.
                int departmentsCount = departmentServices.GetAllDepartments(false).Count();
                if(departmentsCount <= 1)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Header = "Brisanje nije moguće",
                        Content = "Mora postojanji najmanje jedan odjel."

                    });
                    return;
                }

                int departmentEmployeesCount = employeeServices.GetEmployeesByDepartmentId(SelectedDepartment.Id).Count();

                // A department with no employees is deleted after a yes/no confirmation. Any
                // employees have to be moved to a department chosen in DepartmentDeleteDialog.
                if (departmentEmployeesCount == 0)
                {
                    SolvatorDialog dialog = new SolvatorDialog(
                        "Brisanje odjela...",
                        "Da li ste sigurni da želite da izbrišete neradni dan \""+SelectedDepartment.Name+"\"?"
                    );
                    bool? result = dialog.ShowDialog();

                    // GetValueOrDefault turns a null result, from a window closed without an
                    // answer, into false, so nothing is deleted.
                    if (result.GetValueOrDefault() == true)
                    {
                        departmentServices.DeleteDepartment(SelectedDepartment.Id);
                        UpdateView();
                    }
                }
                else
                {
                    DepartmentDeleteDialog deleteDialog = new DepartmentDeleteDialog(SelectedDepartment);
                    bool? result = deleteDialog.ShowDialog();

                    if (result.GetValueOrDefault() == true)
                    {
                        // The second Id is where the employees go; the dialog gives true only
                        // with a department chosen.
                        departmentServices.DeleteDepartment(SelectedDepartment.Id, deleteDialog.SelectedDepartment.Id);
                        UpdateView();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are caught here and shown to the user.
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Brisanje nije moguće",
                    Content = ex.Message
                });
            }
        }

        public void UpdateView()
        {
            // Reloading replaces Departments, and UpdateBtnVisibility then rechecks the buttons
            // against the new list and the current selection.
            Departments = departmentServices.GetAllDepartments(false);
            OnPropertyChanged("Departments");
            UpdateBtnVisibility();
        }
    }
}
