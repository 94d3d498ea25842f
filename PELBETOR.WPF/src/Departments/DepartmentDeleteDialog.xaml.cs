/*
 * A picker dialog that asks for the department that will receive another department's employees.
 * It lists every department except the one passed in. Accept closes the dialog with true only when
 * a department is selected, and leaves the choice in SelectedDepartment. Cancel closes it with
 * false.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Departments;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Departments
{
    /// <summary>
    /// Interaction logic for DepartmentDeleteDialog.xaml
    /// </summary>
    public partial class DepartmentDeleteDialog : Window
    {
        public LookupItem SelectedDepartment { get; set; }

        private IDepartmentServices departmentServices;
        public DepartmentDeleteDialog(LookupItem department)
        {
            InitializeComponent();
            departmentServices = new DepartmentServices();
            // Filters out the department being deleted by Id, so it can't be chosen as the target
            // for its own employees.
            cmbDepartments.ItemsSource = departmentServices.GetAllDepartments(false).Where(x => x.Id != department.Id);
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            SelectedDepartment = (LookupItem)cmbDepartments.SelectedItem;
            // The dialog stays open until a department is chosen.
            if (SelectedDepartment != null)
            {
                // Setting DialogResult closes the window, and ShowDialog returns true to the
                // caller.
                DialogResult = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
