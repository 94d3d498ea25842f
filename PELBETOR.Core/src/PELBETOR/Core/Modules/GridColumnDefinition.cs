/*
 * Holds the settings of one grid column: its size, name, format string, and flags for number and
 * sum columns.
 */
namespace PELBETOR.Core.Modules
{
    public class GridColumnDefinition
    {
        public double ColumnSize { get; set; }
        public string ColumnName { get; set; }
        public string ColumnFormat { get; set; }
        public bool IsSumColumn { get; set; }
        public bool IsNumberColumn { get; set; }
    }
}
