/*
 * Code-behind for a user control whose date-time picker handlers stop typed keys and reset a null
 * selection to the start of the current hour.
 */
using System;
using System.Windows.Controls;

namespace PELBETOR.WPF.Controls.TerminalLogs
{
    /// <summary>
    /// TerminalLogsView.xaml 		
    /// </summary>
    public partial class TerminalLogsView : UserControl
    {
        public TerminalLogsView()
        {
            InitializeComponent();
        }
        private void RadDateTimePicker_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking every key press handled keeps typing from editing the picker's value.
            e.Handled = true;
        }

        private void RadDateTimePicker_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Telerik.Windows.Controls.RadDateTimePicker picker = (Telerik.Windows.Controls.RadDateTimePicker)sender;
            try
            {
                // Reading Value on a null SelectedValue throws, which sends control to the catch.
                DateTime selected = picker.SelectedValue.Value;
            }
            catch
            {
                var dtNow = DateTime.Now;
                // For example, 14:37:25 becomes 14:00:00, with milliseconds kept.
                picker.SelectedValue = dtNow.AddSeconds(-dtNow.Second).AddMinutes(-dtNow.Minute);
                e.Handled = true;
            }
        }
    }
}
