using System.Windows;

namespace PELBETOR.WPF.Controls
{
    /// <summary>
    /// Yes/no question: the title and the message come from the caller. ShowDialog returns true
    /// only for "Da"; "Ne", Escape and closing the window give false.
    /// </summary>
    public partial class SolvatorDialog : Window
    {
        public SolvatorDialog(string title, string message)
        {
            InitializeComponent();

            Title = title;
            txtMessage.Text = message;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
