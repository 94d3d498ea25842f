using System;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Absences
{
    /// <summary>
    /// List of absences; AbsencesViewModel creates it and is its DataContext.
    /// </summary>
    public partial class AbsencesView : UserControl
    {
        public AbsencesView()
        {
            InitializeComponent();
        }

        private void RadDatePicker_KeyDown(object sender, KeyEventArgs e)
        {
            // Swallowing every key blocks typed input, so dates come only from the calendar.
            e.Handled = true;
        }

        private void RadDatePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RadDatePicker radDatePicker = (RadDatePicker)sender;
            // A cleared picker is set back to today, so the search period always has both ends.
            if (!radDatePicker.SelectedValue.HasValue)
            {
                radDatePicker.SelectedValue = DateTime.Now;
                e.Handled = true;
            }
        }
    }
}
