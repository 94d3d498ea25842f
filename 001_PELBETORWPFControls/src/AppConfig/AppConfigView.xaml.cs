using System.Windows;
using PELBETOR.Core.Enums;
using PELBETOR.Core.Models;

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
