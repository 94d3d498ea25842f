/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Terminals
{
    /// <summary>
	/// TerminalsView.xaml etkileşim mantığı
    /// </summary>
    public partial class TerminalsView : UserControl
    {
        public TerminalsView()
        {
            InitializeComponent();
        }
    }
}
