using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.AbsenceTypes;

/// <summary>
///     Interaction logic for AbsenceTypesView.xaml
/// </summary>
public partial class AbsenceTypesView : UserControl
{
    public AbsenceTypesView()
    {
        // Loads the XAML; the dataGrid field stays null until this runs.
        InitializeComponent();
    }
}
