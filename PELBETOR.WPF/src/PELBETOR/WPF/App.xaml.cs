using System.Windows;
using System.Windows.Threading;

namespace PELBETOR.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Startup is driven by StartupUri, so all exception hooks and licence checks live in the
        /// MainWindow constructor.
        /// </summary>
        public App()
        {
        }
    }
}
