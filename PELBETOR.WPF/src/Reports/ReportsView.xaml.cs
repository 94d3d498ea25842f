/*
 * Code-behind for a report screen that limits its date pickers to a fixed window and rebuilds the
 * grid's columns whenever the report-type code changes. The constructor sets the date ranges and
 * the month picker's format once. Keyboard input to the pickers is discarded, and a selection that
 * does not hold a date is replaced with the current time. Column layout comes from a factory keyed
 * by the report-type text.
 */
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Workdays;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Data;


namespace PELBETOR.WPF.Controls.Reports
{
    /// <summary>
    /// Interaction logic for ReportsView.xaml
    /// </summary>
    public partial class ReportsView : UserControl
    {
        private string reportType;
        private IAbsenceServices absenceServices;
        private IWorkdayServices workdayServices;

        public ReportsView()
        {
            InitializeComponent();

            // The window is computed once, at construction, from the current time: seven years
            // back to two years ahead. It does not move while the control stays open.
            DateTime minDate = DateTime.Now.AddYears(-7);
            DateTime maxDate = DateTime.Now.AddYears(2);

            #region DatePicker Culture
            dtMonth.Culture = new CultureInfo("sr");
            // Replaces the short pattern so the month picker shows only month and year.
            dtMonth.Culture.DateTimeFormat.ShortDatePattern = "MMM yyyy.";

            dtMonth.DisplayDateStart = minDate;
            dtMonth.DisplayDateEnd = maxDate;

            dtStart.DisplayDateStart = minDate;
            dtStart.DisplayDateEnd = maxDate;

            dtDate.DisplayDateStart = minDate;
            dtDate.DisplayDateEnd = maxDate;

            dtEnd.DisplayDateStart = minDate;
            dtEnd.DisplayDateEnd = maxDate;
            #endregion

            absenceServices = new AbsenceServices();
            workdayServices = new WorkdayServices();
        }

        private void RadDatePicker_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled stops typed input from reaching the picker, so a date
            // can only be chosen from the calendar.
            e.Handled = true;
        }

        private void RadDatePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Telerik.Windows.Controls.RadDatePicker datePicker = (Telerik.Windows.Controls.RadDatePicker)sender;
            try
            {
                // Unboxing a null SelectedValue into DateTime throws. The catch then resets the
                // value to now. If that assignment raises this event again, the value is then a
                // DateTime and the cast succeeds.
                DateTime dateTime = (DateTime)datePicker.SelectedValue;
            }
            catch
            {
                datePicker.SelectedValue = DateTime.Now;
                e.Handled = true;
            }
        }

        #region DataGrid Columns
        private void InitializeColumns(string reportType)
        {
            List<GridViewColumnDefinition> columnDefinitions = GridViewColumnDefinitionFactory.GetColumnDefinitions(reportType);

            // Clearing first keeps columns from an earlier report type from piling up alongside
            // the new ones.
            dataGrid.Columns.Clear();

            foreach (GridViewColumnDefinition definition in columnDefinitions)
            {
                // Columns appear in the factory's list order; each is capped at 500 pixels wide
                // and bound by its path string.
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = definition.Header,
                    Width = definition.Width,
                    MaxWidth = 500,
                    Binding = new Binding(definition.DataMemberBinding)
                });
            }

            dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
        }
        #endregion

        private void txtReportTypeCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            reportType = txtReportTypeCode.Text;

            // The field is still updated when the text is empty, but the grid keeps its previous
            // columns.
            if (!String.IsNullOrEmpty(reportType))
            {
                InitializeColumns(reportType);
            }
        }
    }
}
