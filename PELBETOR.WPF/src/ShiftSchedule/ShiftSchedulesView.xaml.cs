/*
 * WPF user control code-behind; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.ShiftSchedule
{
    public partial class ShiftSchedulesView : UserControl
    {
        public ShiftSchedulesView()
        {
            InitializeComponent();
        }
    }
}
