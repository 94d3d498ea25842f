using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Users
{
    /// <summary>
    /// Interaction logic for UsersView.xaml
    /// </summary>
    public partial class UsersView : UserControl
    {
        public UsersView()
        {
            // Loads the XAML; the dataGrid field stays null until this call returns.
            InitializeComponent();
        }
    }
}
