using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Employees;
using PELBETOR.WPF.Properties;
using System;
using System.Windows;

namespace PELBETOR.WPF.Views
{
    /// <summary>
    /// Licence check at startup. Placeholder: it accepts only what the licence checks of the
    /// services accept, and its window does not yet ask for a licence, so closing it ends the
    /// program.
    /// </summary>
    public partial class LicenceDialog : Window
    {
        public LicenceDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read when the startup parameters are saved; until the dialog sets them, the stored
        /// values are returned, so saving them changes nothing.
        /// </summary>
        public string TimeDesignation
        {
            get { return AppParameter.GetStringValue(AppParameterCode.TimeDesignation); }
        }

        public string TimeSyncDateTime
        {
            get { return AppParameter.GetStringValue(AppParameterCode.TimeSyncDateTime); }
        }

        /// <summary>
        /// True only when the stored client id and key give a licensed number of employees.
        /// </summary>
        public bool IsLicenceValid()
        {
            EmployeeServices employeeServices = new EmployeeServices(Settings.Default.OLAP_QL, Settings.Default.RANX_LKP);
            return employeeServices.GetEmployeeCompanyId(Guid.Empty) > 0;
        }
    }
}
