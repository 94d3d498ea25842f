/*
 * WPF user control code-behind whose only logic is loading its XAML-defined content.
 */
namespace PELBETOR.WPF.Controls.Workdays {
    
    
    /// <summary>
    /// WorkdaysView
    /// </summary>
    public partial class WorkdaysView : System.Windows.Controls.UserControl {
        
        public WorkdaysView() {
            // The XAML-generated method builds the control's child elements from markup.
            InitializeComponent();
        }
    }
}
