/*
 * WPF user control whose constructor does nothing beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Shifts
{
    public partial class ShiftsView : UserControl
    {
        public ShiftsView()
        {
            InitializeComponent();
        }
    }
}
