/*
 * Plain data describing one report column: on-screen width limits, Excel export width, format and
 * sum or number flags, a display format string, and the name of the bound data member.
 */
namespace PELBETOR.WPF.Controls.Reports
{
    public class GridViewColumnDefinition
    {
        public string Header { get; set; }
        public int MinWidth { get; set; }
        public int Width { get; set; }
        public int MaxWidth { get; set; }        
        public int ExcelWidth { get; set; }
        public string ExcelColumnFormat { get; set; }
        public bool ExcelIsSumColumn { get; set; }
        public bool ExcelIsNumberColumn { get; set; }
        public string DataFormatString { get; set; }
        public string DataMemberBinding { get; set; }        
    }
}
