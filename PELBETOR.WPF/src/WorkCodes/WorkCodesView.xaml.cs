/*
 * Code-behind for the work codes user control, whose constructor just loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.WorkCodes
{
    /// <summary>
    /// Interaction logic for WorkCodesView.xaml
    /// </summary>
    public partial class WorkCodesView : UserControl
    {
        public WorkCodesView()
        {
            // Builds the elements declared in XAML; named elements stay unset before this runs.
            InitializeComponent();
        }
    }
}
