using PELBETOR.Core.Modules.Employees;
using PELBETOR.WPF.Properties;
using System;
using System.Linq;
using System.Windows;

namespace PELBETOR.WPF.Views
{
    /// <summary>
    /// Licence check at startup: shows this installation's client id and takes the licence key
    /// issued for it. Only what the program's own licence check accepts is valid; the key is
    /// stored only then.
    /// </summary>
    public partial class LicenceDialog : Window
    {
        public LicenceDialog()
        {
            InitializeComponent();

            Title = PELBETOR.Core.Properties.Resources.LicenceEnterLicence;
            lblClientId.Content = PELBETOR.Core.Properties.Resources.LicenceClientId;
            lblLicenceKey.Content = PELBETOR.Core.Properties.Resources.LicenceLicenceKey;
            txtSendClientId.Text = PELBETOR.Core.Properties.Resources.LicenceSendClientIdToEmail;

            // The client id is made once, when none is stored yet, and stays with this
            // installation's settings.
            if (string.IsNullOrWhiteSpace(Settings.Default.OLAP_QL))
            {
                var random = new Random();
                Settings.Default.OLAP_QL = new string(Enumerable.Range(0, 6).Select(i => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[random.Next(36)]).ToArray());
                Settings.Default.Save();
            }
            txtClientId.Text = Settings.Default.OLAP_QL;
            txtLicenceKey.Text = Settings.Default.RANX_LKP;
        }

        /// <summary>
        /// The time zone of this machine.
        /// </summary>
        public string TimeDesignation
        {
            get { return TimeZoneInfo.Local.Id; }
        }

        /// <summary>
        /// When the licence was last checked, dd.MM.yyyy. HH:mm:ss.
        /// </summary>
        public string TimeSyncDateTime { get; private set; }

        public bool IsLicenceValid()
        {
            return IsLicenceValid(Settings.Default.OLAP_QL, Settings.Default.RANX_LKP);
        }

        /// <summary>
        /// A key is valid when the employee service built from it grants a number of employees.
        /// </summary>
        private bool IsLicenceValid(string clientId, string licenceKey)
        {
            TimeSyncDateTime = DateTime.Now.ToString("dd.MM.yyyy. HH:mm:ss");
            return new EmployeeServices(clientId, licenceKey).GetEmployeeCompanyId(Guid.Empty) > 0;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            string licenceKey = txtLicenceKey.Text.Trim();
            if (!IsLicenceValid(Settings.Default.OLAP_QL, licenceKey))
            {
                lblValidation.Content = PELBETOR.Core.Properties.Resources.LicenceNotCorrect;
                return;
            }

            Settings.Default.RANX_LKP = licenceKey;
            Settings.Default.Save();
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
