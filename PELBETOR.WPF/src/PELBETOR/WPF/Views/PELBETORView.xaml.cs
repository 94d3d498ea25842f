/*
 * Code-behind for the main view. It binds a new view model, installs the custom Telerik
 * localization and fixes the content height to the primary screen.
 */
using PELBETOR.WPF.Controls;
using PELBETOR.WPF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Views
{
    /// <summary>
    /// Interaction logic for PELBETORView.xaml
    /// </summary>
    public partial class PELBETORView : UserControl
    {
        public PELBETORView()
        {
            InitializeComponent();
            DataContext = new PELBETORViewModel();
            // Manager is a static property, so this localization applies to every Telerik control
            // in the process.
            Telerik.Windows.Controls.LocalizationManager.Manager = new TelerikLocalizationManager();
            // The height is fixed when the view is built. For example, a 1080-pixel primary screen
            // gives 770, and a later resize is not followed.
            userInterface.Height = (int)SystemParameters.PrimaryScreenHeight - 310;
        }
    }
}
