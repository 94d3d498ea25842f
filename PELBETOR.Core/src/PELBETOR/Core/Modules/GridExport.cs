/*
 * Turns a grid of string rows into a saved report file. The csv and txt formats are built in
 * memory as quoted, delimited text. The xlsx, pdf and xps formats are built as an Excel workbook
 * with a logo, title, filter table, data grid, optional sum row and remarks, then saved as xlsx or
 * exported to PDF or XPS. PrepareExport must run first, because it fills the static state (format,
 * file name, text buffer, or the Excel application, workbook and sheet) that both Export overloads
 * read. The parameterless Export asks the user for a path and hands its folder to Export(dirPath,
 * disableAlerts), which writes the file and releases Excel. All state is static and shared by
 * every caller, so calling PrepareExport again before exporting overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.IO;

namespace PELBETOR.Core.Modules
{
    public sealed class GridExport
    {
        /// <summary>
        /// Created by PrepareExport only for xlsx, pdf and xps. The Export methods quit it and set
        /// it to null, and their null checks decide whether Excel still needs releasing.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Application excel;
        /// <summary>
        /// The workbook being laid out. Export closes it, and after an xlsx save it is set to null
        /// so the later cleanup skips it.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Workbook book;
        private static Microsoft.Office.Interop.Excel.Worksheet sheet;

        /// <summary>
        /// Filled only by PrepareExport for csv and txt: a header line first, then one line per
        /// data row.
        /// </summary>
        private static StringBuilder stringBuilder;
        /// <summary>
        /// Trimmed and lower-cased by PrepareExport. Both Export overloads branch on it, and a
        /// value other than the five handled formats leaves nothing prepared.
        /// </summary>
        private static string exportFormat;
        /// <summary>
        /// Starts as the report name plus a minute stamp, with no folder or extension. Export()
        /// replaces it with the dialog's full path, and Export(dirPath, ...) turns it into the
        /// final path.
        /// </summary>
        private static string fileName;

        /// <summary>
        /// Saves the prepared output into dirPath under the stored file name, then always closes
        /// the workbook and quits Excel, including when saving fails. With alerts disabled a failed
        /// save is thrown to the caller.
        /// </summary>
        public static void Export(string dirPath, bool disableAlerts)
        {
            // Defaults to PDF, and only "xps" switches it. These settings are used only by the
            // fixed-format branch.
            var fileType = Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF;
            var quality = Microsoft.Office.Interop.Excel.XlFixedFormatQuality.xlQualityStandard;
            var includeDocProps = true;
            var ignorePrintAreas = true;

            var openAfterPublish = false;
            // Type.Missing leaves the optional page range unspecified in ExportAsFixedFormat.
            object from = Type.Missing;
            object to = Type.Missing;

            // Path.Combine returns the second path unchanged when it is rooted. A full path coming
            // from Export() passes through as is, while a bare name from PrepareExport becomes
            // dirPath joined with that name.
            fileName = Path.Combine(dirPath, fileName);

            if (exportFormat == "xps")
            {
                fileType = Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypeXPS;
            }

            try
            {
                // The check compares against the format without a dot. "Report" becomes
                // "Report.pdf", while a name already ending in "pdf" is left unchanged.
                if (!fileName.EndsWith(exportFormat))
                {
                    fileName += "." + exportFormat;
                }

                if (exportFormat == "csv" || exportFormat == "txt")
                {
                    // Writes the buffer built by PrepareExport as UTF-8, replacing any existing
                    // file of that name.
                    File.WriteAllText(fileName, stringBuilder.ToString(), Encoding.UTF8);
                }
                else if (exportFormat == "xlsx")
                {
                    book.SaveAs(fileName);
                    // The workbook is closed here, so the finally block does not close it again.
                    book.Close(false);
                    book = null;
                }
                else
                {
                    // Reached for pdf and xps, using the file type chosen above.
                    book.ExportAsFixedFormat(fileType, fileName, quality, includeDocProps, ignorePrintAreas, from, to, openAfterPublish);
                }
            }
            catch (Exception ex)
            {
                // With alerts enabled the error is shown and swallowed, so the caller returns
                // normally. The finally block still releases Excel in both cases.
                if (!disableAlerts)
                {
                    MessageBox.Show("Greška pri čuvanju dokumenta!\n\nDokument je možda već otvoren.\n\n" + ex.Message, "Greška", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Without the alert the caller learns of the failure from the error itself.
                    throw;
                }
            }
            finally
            {
                try
                {
                    // Excel is released only if it was started, which PrepareExport never does for
                    // csv or txt. Errors while closing are ignored, so they cannot replace the
                    // rethrown save error.
                    if (excel != null)
                    {
                        book?.Close(false);
                        excel.Quit();
                        excel = null;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Shows a save dialog limited to the prepared format, then exports into the chosen folder.
        /// Cancelling closes the prepared workbook and quits Excel.
        /// </summary>
        public static void Export()
        {
            // The dialog is restricted to the one format that PrepareExport prepared.
            var sfd = new SaveFileDialog();
            sfd.Title = "Sačuvaj kao...";
            // Pre-fills the suggested name built by PrepareExport, which has no extension yet.
            sfd.FileName = fileName;

            string ext = "";
            string extName = "";

            // Unlike the check in Export(dirPath, ...), ext here includes the dot.
            if (exportFormat == "xlsx")
            {
                ext = ".xlsx";
                extName = "Excel";
            }
            else if (exportFormat == "pdf")
            {
                ext = ".pdf";
                extName = "PDF";
            }
            else if (exportFormat == "xps")
            {
                ext = ".xps";
                extName = "XPS";
            }
            else if (exportFormat == "csv")
            {
                ext = ".csv";
                extName = "CSV";
            }
            else if (exportFormat == "txt")
            {
                ext = ".txt";
                extName = "Text File";
            }

            // For "pdf" this gives the filter "PDF|*.pdf", so the dialog offers a single file
            // type.
            sfd.Filter = extName + "|*" + ext;

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                fileName = sfd.FileName;
                // After this step the dot-less check in Export(dirPath, ...) also passes, so no
                // second extension is added.
                if (!fileName.EndsWith(ext))
                {
                    fileName = fileName + ext;
                }

                // Only the folder is passed on, but fileName already holds the full rooted path,
                // and Path.Combine in Export keeps it intact.
                var dir = Path.GetDirectoryName(fileName);
                Export(dir, false);
            }
            else if (excel != null)
            {
                // Cancelling releases the prepared workbook and Excel without saving. For csv and
                // txt there is nothing to release, and the text buffer is left as it is.
                book.Close(false);
                excel.Quit();
                excel = null;
            }
        }

        /// <summary>
        /// Builds the output for one report and stores it in the static fields for a later Export
        /// call. The csv and txt formats use only the column names and data rows. The Excel formats
        /// also place companyName, the filters and the remarks on the sheet. A format outside the
        /// five handled ones sets only exportFormat and fileName.
        /// </summary>
        public static void PrepareExport(string format, string companyName, string reportName, Dictionary<string, string> filters, IEnumerable<GridColumnDefinition> columnDefinitions, IEnumerable<IEnumerable<string>> data, IEnumerable<string> remarks = null)
        {
            // Normalising lets " PDF " and "pdf" choose the same branch.
            format = format.Trim().ToLower();
            exportFormat = format;
            // The stamp has minute resolution and uses underscores, so it is valid in a file name.
            // Export adds the folder and the extension later.
            fileName = reportName + " " + DateTime.Now.ToString("yyyy_MM_dd_HH_mm");

            if (format == "csv" || format == "txt")
            {
                stringBuilder = new StringBuilder();

                // The separator is empty before the first value, then becomes "," for csv or a tab
                // for txt. It is reset at the start of every row.
                string separator = "";
                foreach (var c in columnDefinitions)
                {
                    // Every header and cell is wrapped in quotes, and quotes inside a value are
                    // doubled.
                    stringBuilder.Append(separator + "\"" + c.ColumnName?.Replace("\"", "\"\"") + "\"");
                    if (separator == "")
                    {
                        separator = format == "csv" ? "," : "\t";
                    }
                }

                stringBuilder.AppendLine();

                foreach (var row in data)
                {
                    separator = "";
                    foreach (var cell in row)
                    {
                        // A null cell gives an empty quoted value, because null concatenates as
                        // empty. A value like He said "hi" is written as "He said ""hi""".
                        stringBuilder.Append(separator + "\"" + cell?.Replace("\"", "\"\"") + "\"");
                        if (separator == "")
                        {
                            separator = format == "csv" ? "," : "\t";
                        }
                    }
                    stringBuilder.AppendLine();
                }
            }
            else if (format == "xlsx" || format == "pdf" || format == "xps")
            {
                // Only Export releases this Excel instance. Failures while creating it happen
                // before the try block and are not logged. DisplayAlerts false suppresses Excel's
                // prompts, including the overwrite prompt during a later SaveAs.
                excel = new Microsoft.Office.Interop.Excel.Application();
                excel.DisplayAlerts = false;
                book = excel.Workbooks.Add();
                // Worksheets are indexed from 1.
                sheet = book.Worksheets[1] as Microsoft.Office.Interop.Excel.Worksheet;

                try
                {
                    // endRow is the next sheet row to fill, and it moves down through the title,
                    // filters, grid and remarks. startCol is the 1-based column cursor.
                    int endRow = 1;
                    int startCol = 1;
                    var converter = new ColorConverter();

                    excel.DisplayFormulaBar = false;
                    excel.Windows.Application.ActiveWindow.DisplayGridlines = false;

                    // Landscape layout, fitted one page wide with any number of pages tall. Zoom
                    // must be false for the FitToPages settings to take effect.
                    sheet.PageSetup.Orientation = Microsoft.Office.Interop.Excel.XlPageOrientation.xlLandscape;
                    sheet.PageSetup.TopMargin = excel.CentimetersToPoints(0.8);
                    sheet.PageSetup.LeftMargin = excel.CentimetersToPoints(1.2);
                    sheet.PageSetup.RightMargin = excel.CentimetersToPoints(1.2);
                    sheet.PageSetup.BottomMargin = excel.CentimetersToPoints(0.8);
                    sheet.PageSetup.Zoom = false;
                    sheet.PageSetup.FitToPagesWide = 1;
                    sheet.PageSetup.FitToPagesTall = false;
                    sheet.Name = "PELBETOR";

                    excel.StandardFont = "Arial";
                    excel.StandardFontSize = 10;

                    try
                    {
                        // The logo area spans rows 1–4 and columns 1–2, with the picture placed at
                        // the top-left at 160 by 44 points. If the logo step fails, for example
                        // because logo.png is missing, it is skipped and the layout continues.
                        sheet[sheet.Cells[1, 1], sheet.Cells[4, 2]].Merge();
                        sheet.Shapes.AddPicture(Application.StartupPath +
                            @"\logo.png", Microsoft.Office.Core.MsoTriState.msoFalse,
                            Microsoft.Office.Core.MsoTriState.msoCTrue, 0, 0, 160, 44);
                    }
                    catch { }

                    // Titles go in column 4, to the right of the logo: the company name in row 1,
                    // a 5-point spacer in row 2, and the report name in row 3.
                    sheet.Cells[endRow, 4].EntireRow.Font.Size = 16;
                    sheet.Cells[endRow, 4].EntireRow.Font.Bold = true;
                    sheet.Cells[endRow, 4] = companyName;
                    endRow++;

                    sheet.Cells[endRow, 1].EntireRow.RowHeight = 5;
                    endRow++;

                    sheet.Cells[endRow, 4].EntireRow.Font.Size = 12;
                    sheet.Cells[endRow, 4].EntireRow.Font.Bold = true;
                    sheet.Cells[endRow, 4] = reportName;
                    if (filters == null)
                    {
                        filters = new Dictionary<string, string>();
                    }
                    // The creation time becomes the last filter row. It is added to the dictionary
                    // passed in, not to a copy. If that key is already present, Add throws and the
                    // outer catch logs it, leaving the sheet only partly built.
                    filters.Add("Vrijeme kreiranja dokumenta", DateTime.Now.ToString("dd.MM.yyyy. HH:mm"));
                    // Skips row 4, so the filters start at row 5.
                    endRow += 2;

                    var cellStart = sheet.Cells[endRow, 1];
                    foreach(var filter in filters)
                    {
                        // Each filter row puts the label in columns 1–3 (merged) and the value
                        // from column 4 to the last grid column (merged), both as text. With two
                        // filters plus the time, rows 5–7 are filled and endRow ends at 8.
                        sheet.Cells[endRow, 1].Font.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#F2F2F2"));
                        sheet.Cells[endRow, 1].Interior.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#2A579A"));
                        sheet.Cells[endRow, 2].Font.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#F2F2F2"));
                        sheet.Cells[endRow, 2].Interior.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#2A579A"));
                        sheet.Cells[endRow, 3].Font.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#F2F2F2"));
                        sheet.Cells[endRow, 3].Interior.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#2A579A"));
                        sheet[sheet.Cells[endRow, 1], sheet.Cells[endRow, 3]].Merge();
                        sheet[sheet.Cells[endRow, 4], sheet.Cells[endRow, columnDefinitions.Count()]].Merge();
                        sheet.Cells[endRow, 1].EntireRow.Font.Bold = true;
                        sheet.Cells[endRow, 1].NumberFormat = GridColumnFormat.StringFormat;
                        sheet.Cells[endRow, 1] = filter.Key + ":";
                        sheet.Cells[endRow, 4].NumberFormat = GridColumnFormat.StringFormat;
                        sheet.Cells[endRow, 4] = filter.Value;
                        endRow++;
                    }
                    var cellEnd = sheet.Cells[endRow - 1, columnDefinitions.Count()];
                    var range = sheet[cellStart, cellEnd];
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#c4c8ce"));
                    // Leaves one blank row, so in that example the column headers land in row 9.
                    endRow++;

                    cellStart = sheet.Cells[endRow, 1];

                    if (columnDefinitions != null && columnDefinitions.Count() > 0)
                    {
                        startCol = 1;

                        // The header row gets a height of 40 points, wrapped text and left,
                        // vertically centred alignment. Each header cell is blue with light text,
                        // and its column width comes from ColumnSize.
                        sheet.Cells[endRow, 1].EntireRow.RowHeight = 40;
                        sheet.Cells[endRow, 4].EntireRow.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                        sheet.Cells[endRow, 4].EntireRow.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                        sheet.Cells[endRow, 4].EntireRow.WrapText = true;

                        foreach (var d in columnDefinitions)
                        {
                            sheet.Cells[endRow, startCol].Font.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#F2F2F2"));
                            sheet.Cells[endRow, startCol].Interior.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#2A579A"));
                            sheet.Cells[endRow, startCol] = d.ColumnName;

                            sheet.Columns[startCol].ColumnWidth = d.ColumnSize;

                            sheet.Cells[endRow, startCol].EntireRow.Font.Bold = true;
                            startCol++;
                        }
                    }

                    // The list lets each data cell find its column definition by position.
                    var columns = columnDefinitions.ToList();

                    if (data != null && data.Count() > 0)
                    {
                        endRow++;
                        // startRow keeps the first data row for the SUM ranges below.
                        int startRow = endRow;

                        foreach (var row in data)
                        {
                            startCol = 1;

                            sheet.Cells[endRow, 1].EntireRow.WrapText = true;

                            foreach (var cell in row)
                            {
                                // Cell n uses definition n. A row with more cells than definitions
                                // makes this index throw, and the outer catch logs it.
                                var definition = columns[startCol - 1];
                                // The format is set before the value is written, so the value is
                                // entered under that format.
                                if (definition.ColumnFormat == GridColumnFormat.StringFormat)
                                {
                                    sheet.Cells[endRow, startCol].NumberFormat = GridColumnFormat.StringFormat;
                                }

                                sheet.Cells[endRow, startCol] = cell;

                                // Shading follows the sheet row number, not the position in the
                                // data. With data starting at row 10, rows 10, 12 and so on are
                                // shaded.
                                if (endRow % 2 == 0)
                                {
                                    sheet.Cells[endRow, startCol].Interior.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#F2F2F2"));
                                }

                                startCol++;
                            }

                            endRow++;
                        }

                        if (columnDefinitions.Where(q => q.IsSumColumn).Count() > 0)
                        {
                            // Traced: data in rows 10–12 leaves endRow at 13, which becomes 14 for
                            // the sum row. endingRow is then 13, so each SUM covers rows 10–13,
                            // where row 13 is the empty gap.
                            endRow++;
                            startCol = 1;
                            int endingRow = endRow - 1;

                            sheet.Cells[endRow, 1].EntireRow.WrapText = true;

                            foreach (var d in columnDefinitions)
                            {
                                var definition = columns[startCol - 1];

                                if (definition.IsSumColumn)
                                {
                                    // 65 is 'A', so column 1 gives A and column 3 gives C. The
                                    // formula uses this single letter for its range.
                                    var columnLetter = (char)(65 + (startCol - 1));
                                    if (!definition.IsNumberColumn)
                                    {
                                        // [hh]:mm shows the total as elapsed hours, so sums
                                        // totalling 30 hours display as 30:00 instead of wrapping
                                        // at 24.
                                        sheet.Cells[endRow, startCol].NumberFormat = "[hh]:mm";
                                    }
                                    sheet.Cells[endRow, startCol] = string.Format("=SUM({0}{1}:{2}{3})", columnLetter, startRow, columnLetter, endingRow);
                                }

                                startCol++;
                            }
                        }

                        // Moves past the last written row, so the border range below ends at
                        // endRow - 1.
                        endRow++;
                    }

                    cellEnd = sheet.Cells[endRow - 1, columnDefinitions.Count()];
                    // Borders the header, data and sum block in the same style as the filter
                    // block.
                    range = sheet[cellStart, cellEnd];
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                    range.Borders.Color = ColorTranslator.ToOle((Color)converter.ConvertFromString("#c4c8ce"));

                    if (remarks == null)
                    {
                        remarks = new List<string>();
                    }

                    if (remarks.Count() > 0)
                    {
                        // The remarks start two rows further down, under a bold "NAPOMENE:" line.
                        // Each remark gets its own bold row, merged across the grid width and
                        // prefixed with "    - ".
                        endRow += 2;
                        sheet[sheet.Cells[endRow, 1], sheet.Cells[endRow, columnDefinitions.Count()]].Merge();
                        sheet.Cells[endRow, 1] = "NAPOMENE:";
                        sheet.Cells[endRow, 1].EntireRow.Font.Bold = true;

                        foreach (var remark in remarks)
                        {
                            endRow++;
                            sheet[sheet.Cells[endRow, 1], sheet.Cells[endRow, columnDefinitions.Count()]].Merge();
                            sheet.Cells[endRow, 1].EntireRow.Font.Bold = true;
                            sheet.Cells[endRow, 1] = "    - " + remark;
                        }
                    }
                }
                catch(Exception ex)
                {
                    // A failure here is logged, and the workbook keeps whatever was already
                    // written. excel stays set, so a later Export still saves or exports that
                    // partial sheet and releases Excel.
                    SolvatorLogger.LogError(LogErrorType.ExportData, ex);
                }
            }
        }
    }
}
