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
            InitializeComponent();
        }
    }
}
