/*
 * Builds the employee grid view and shows its second column only when AppData.IncludePersonId is
 * set.
 */
using PELBETOR.Core.Modules;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Employees
{
    public partial class EmployeesView : UserControl
    {

        public EmployeesView()
        {
            InitializeComponent();

            dataGrid.Columns[1].Visibility = AppData.IncludePersonId ? Visibility.Visible : Visibility.Collapsed;
        }

    }
}
