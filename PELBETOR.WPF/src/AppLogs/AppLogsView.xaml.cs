/*
 * Code-behind for a logs view that swallows key presses on date-time pickers, and resets a picker
 * to the start of the current hour when a selection leaves it empty.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.AppLogs
{
    /// <summary>
    /// Логика взаимодействия для AppLogsView.xaml
    /// </summary>
    public partial class AppLogsView
    {
        public AppLogsView()
        {
            InitializeComponent();
        }

        private void RadDateTimePicker_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void RadDateTimePicker_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)sender;

            try
            {
                // Reading Value on an empty nullable throws, so the catch acts as the
                // empty-selection check.
                var value = picker.SelectedValue.Value;
            }
            catch
            {
                var now = DateTime.Now;
                // For example, 14:37:25 becomes 14:00:25 and then 14:00:00; sub-second parts
                // remain.
                picker.SelectedValue = now.AddSeconds(-now.Second).AddMinutes(-now.Minute);
                e.Handled = true;
            }
        }
    }
}
