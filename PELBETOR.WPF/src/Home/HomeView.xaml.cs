/*
 * WPF user control whose code-behind only loads its XAML markup on construction.
 */
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.Home;

public partial class HomeView : UserControl
{
    public HomeView()
    {
        InitializeComponent();
    }
}
