/*
 * Assigns a terminal to, or unassigns it from, a department the user picks from a combo box. The
 * constructor loads every department returned by GetAllDepartments(true) into the combo box and
 * stores the terminal and the mode flag, which also picks one of two window titles. Accept sends
 * the terminal Id, the picked department's Id and the flag to AssignTerminal, then closes with
 * DialogResult true; Cancel closes with false.
 */
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Terminals
{
    /// <summary>
    /// Interaction logic for TerminalAssignDialog.xaml
    /// </summary>
    public partial class TerminalAssignDialog : Window
    {
        private bool assignMode; //Assign or unassign
        TerminalModel terminal;

        IDepartmentServices departmentServices;
        ITerminalServices terminalServices;

        public TerminalAssignDialog(TerminalModel terminal, bool assignMode)
        {
            InitializeComponent();

            var olapQl = Settings.Default.OLAP_QL;
            var ranxLkp = Settings.Default.RANX_LKP;
            terminalServices = new TerminalServices(olapQl, ranxLkp, false);
            departmentServices = new PELBETOR.Core.Modules.Departments.DepartmentServices();

            cmbDepartments.ItemsSource = departmentServices.GetAllDepartments(true);

            this.terminal = terminal;
            this.assignMode = assignMode;

            if(assignMode)
            {
                this.Title = "Omogući pristup odjelu";
            }
            else
            {
                this.Title = "Onemogući pristup odjelu";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Without a terminal or a picked department nothing is sent, and the dialog stays open
            // because DialogResult is not set.
            if(terminal == null || cmbDepartments.SelectedValue == null)
            {
                return;
            }
            else
            {
                terminalServices.AssignTerminal(terminal.Id, ((PELBETOR.Core.Modules.LookupItem)cmbDepartments.SelectedValue).Id, assignMode);
                this.DialogResult = true;
            }
        }
    }
}
