using Telerik.Windows.Controls;

namespace PELBETOR.WPF.ViewModels
{
    /// <summary>
    /// View model of PELBETORView, the host of the modules. Placeholder: it does not build the
    /// modules yet.
    /// </summary>
    public class PELBETORViewModel : ViewModelBase
    {
        public PELBETORViewModel()
        {
        }
    }
}
