using System.Windows;

namespace PELBETOR.WPF.Controls.AppConfig
{
    /// <summary>
    /// Логика взаимодействия для AppConfigView.xaml
    /// </summary>
    public partial class AppConfigView
    {
        public AppConfigView()
        {
            // Loads the XAML markup, which declares only an empty Grid.
            InitializeComponent();
        }
    }
}
