/*
 * WPF user control whose constructor only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Holidays;

public partial class HolidaysView : UserControl
{
    public HolidaysView()
    {
        InitializeComponent();
    }
}
