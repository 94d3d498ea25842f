/*
 * Code-behind for a date-picker view that blocks keyboard entry into its date pickers and keeps
 * them from staying empty.
 */
namespace PELBETOR.WPF.Controls.StandbyTime
{
    using Telerik.Windows.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class StandbyTimeView : UserControl
    {
        public StandbyTimeView()
        {
            InitializeComponent();
        }
        private void RadDatePicker_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking each key press as handled stops typed text from reaching the picker, so the
            // date cannot be edited by typing.
            e.Handled = true;
        }
        
        private void RadDatePicker_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            RadDatePicker radDatePicker = (RadDatePicker)sender;
            try
            {
                // Reading Value on an empty nullable date throws, which sends a cleared selection
                // into the catch block.
                DateTime selectedDate = radDatePicker.SelectedValue.Value;
            }
            catch
            {
                // A cleared picker falls back to the current date and time instead of staying
                // empty.
                radDatePicker.SelectedValue = DateTime.Now;
                e.Handled = true;
            }
        }
    }
}
