/*
 * Dialog that checks a typed password against a stored value. The value is read once at
 * construction, using the passed string as the parameter code. Enter or the Accept button compares
 * the input, and Cancel closes the dialog with false.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Properties;
using System.Windows;
using System.Windows.Input;

namespace PELBETOR.WPF.Views
{
    /// <summary>
    /// Interaction logic for InputPasswordDialog.xaml
    /// </summary>
    public partial class InputPasswordDialog : Window
    {
        /// <summary>
        /// Counts wrong tries. On the third wrong entry DialogResult is set to false, which closes
        /// a dialog opened with ShowDialog. After the first and second wrong entries, only the
        /// error label is shown.
        /// </summary>
        int faultCounter = 0;
        string pass = "";

        public InputPasswordDialog(string passwordType)
        {
            InitializeComponent();
            pass = AppParameter.GetStringValue(passwordType);
            txtPass.Focus();
        }

        private void ValidatePassword()
        {
            // Accepts only the stored password; an empty stored password accepts empty input.
            if (txtPass.Password == pass)
            {
                DialogResult = true;
            }
            else
            {
                lblValidation.Content = PELBETOR.Core.Properties.Resources.LoginWrongPassword;
                faultCounter++;
                if (faultCounter == 3)
                {
                    DialogResult = false;
                }
            }
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            ValidatePassword();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void txtPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ValidatePassword();
            }
        }
    }
}
