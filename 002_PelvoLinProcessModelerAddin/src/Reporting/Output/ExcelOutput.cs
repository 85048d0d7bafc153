/*
 * Exports a report table into an Excel workbook through COM interop. PreExport starts a hidden
 * Excel instance and creates a workbook from the preferred template, or a blank one if there is
 * none. It then picks up the template's named header styles, names the first sheet after the
 * report and writes the column header row. Next is then called repeatedly, and each call writes
 * one group header or data row at the shared line and column cursor. PostExport autofits the sheet
 * and either shows Excel or saves the workbook through a dialog and closes Excel. Each of these
 * three methods switches the thread culture to en-US for its duration and restores the system
 * culture in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Excel = Interop.Excel;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Format;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.OfficeInterface.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Output
{
    /// <summary>
    /// Holds the Excel objects and write cursor between PreExport, the repeated Next calls and
    /// PostExport, so one instance serves one export.
    /// </summary>
    public class ExcelOutput : ReportOutput
    {
        /// <summary>
        /// Style names looked up in the workbook, so a template can define how header and group
        /// rows look.
        /// </summary>
        private const string MainHeaderFormat = "PMMainHeader";
        private const string GroupHeaderFormat = "PMGroupHeader";

        private Excel.Application app;
        private Excel.Workbook workbook;
        /// <summary>
        /// The main report sheet. It is assigned only in PreExport, so hyperlink sheets never
        /// become the target of later rows.
        /// </summary>
        private Excel.Worksheet worksheet;
        /// <summary>
        /// Keeps a blank separator row from being inserted above the very first group header.
        /// </summary>
        private bool firstGroup = true;

        //list of rpcolumns format
        private ArrayList columnsFormat;

        /// <summary>
        /// 1-based index of the sheet last handed out by GetNextWorksheet. It starts at 0, so the
        /// first call returns sheet 1.
        /// </summary>
        private int currentSheetIndex;
        /// <summary>
        /// Excel cells are 1-based, so the cursor starts at row 1, column 1.
        /// </summary>
        private int column = 1;

        private int line = 1;

        /// <summary>
        /// Stays null unless the workbook defines the style, and null selects the fallback
        /// formatting.
        /// </summary>
        private string mainHeaderStyle;
        private string groupHeaderStyle;
        /// <summary>
        /// Chooses in PostExport between leaving Excel open for the user and saving through a
        /// dialog followed by closing Excel.
        /// </summary>
        private bool showSaveAs;

        //Registry for the hyperlinks.
        private Hashtable hyperlinkSheetNameRegistry = new Hashtable();

        public ExcelOutput(bool showSaveAs)
            : base(null, "\n\n", "    ", false)
        {
            this.showSaveAs = showSaveAs;
        }

        public override void PreExport(RPReport report)
        {
            Report = report;
            // Every exit path, including the early return and any exception, reaches the finally
            // block that restores the system culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Indexed by column minus one in Next, so it must line up with the order of the
                // table's columns.
                columnsFormat = Report.Table.GetColumnsFormat();

                app = new Excel.ApplicationClass();
                if (app == null)
                {
                    MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pm.install.excelnotinstalled"),
                        CoreResourceHelper.Instance.GetStringValue("pm.error"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                    return;
                }

                // Excel stays hidden while it is being filled, and PostExport decides whether it
                // ever becomes visible.
                app.Visible = false;

                // get the chosen template from preferences !
                string excelTemplateFileName = Preferences.Instance.GetExcelTemplateFile();
                // With no template configured, the workbook is a blank one made from the
                // single-worksheet template.
                if (String.IsNullOrEmpty(excelTemplateFileName))
                {
                    // if there is no template - use the default!
                    workbook = app.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
                }
                else
                {
                    // An unusable template file is logged, and the export carries on with a blank
                    // workbook instead of failing.
                    try
                    {
                        workbook = app.Workbooks.Add(excelTemplateFileName);
                    }
                    catch(Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);


                        workbook = app.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
                    }
                }

                worksheet = GetNextWorksheet();

                // find the main & group heading style for this excel file
                int x;
                // Styles is a 1-based collection. If a style name is absent, its field stays null
                // and the formatting methods fall back to bold text.
                for (x = 1; x <= workbook.Styles.Count; x++)
                {
                    Excel.Style style = workbook.Styles[x];
                    if (style.Name.Equals(MainHeaderFormat))
                    {
                        mainHeaderStyle = MainHeaderFormat;
                    }
                    else if (style.Name.Equals(GroupHeaderFormat))
                    {
                        groupHeaderStyle = GroupHeaderFormat;
                    }
                }

                // strip out forbidden characters from worksheet names
                string newSheetName = "";
                // The pattern matches every character except : \ / ? * [ ], so joining the matches
                // drops the forbidden ones, for example "Q1/Q2 [draft]" becomes "Q1Q2 draft".
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"[^:\\/\?\*\[\]]");
                System.Text.RegularExpressions.MatchCollection mc = re.Matches(Report.Name);
                foreach (System.Text.RegularExpressions.Match m in mc)
                    newSheetName += m.Value;

                // Names are cut to 31 characters, and a name that ends up empty leaves the sheet's
                // default name in place.
                if (newSheetName.Length > 31)
                    worksheet.Name = newSheetName.Substring(0, 31);
                else if (newSheetName.Length > 0)
                    worksheet.Name = newSheetName;

                // graphic header
                column = 1;
                line = 1;
                // Writes one header cell per table column in row 1.
                foreach (RPColumn rpColumn in Report.Table.Columns)
                {
                    Excel.Range rangeHeader = worksheet.Cells[line, column] as Excel.Range;
                    FormatHeaderRange(rangeHeader);
                    SetRangeValue(rangeHeader, rpColumn.Name);
                    column++;
                }
                // Moves the cursor to row 2, where the first group or data row goes.
                line++;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
            }
        }

        public override void PostExport()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Nothing is formatted, shown or saved when Excel was never started.
                if (app == null)
                return;

                if (worksheet != null)
                {
                    worksheet.Columns.AutoFit();
                    worksheet.Rows.AutoFit();
                    worksheet.Activate();
                }

                // Without the dialog, Excel is only made visible, and the unsaved workbook is left
                // to the user.
                if (!showSaveAs)
                {
                    app.Visible = true;
                }
                else
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    // The file filter offers .xlsx or .xls depending on the Excel version, which
                    // ExcelHelper reports.
                    if (ExcelHelper.IsExcel2007OrNewer(app))
                    {
                        dialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlsx") + "|*.xlsx";
                    }
                    else
                    {
                        dialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xls") + "|*.xls";
                    }
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The workbook is saved only when the user confirms the dialog.
                        ExcelHelper.SaveWorkbook(workbook, dialog.FileName, true);
                    }
                    // Excel is closed whether or not the dialog was confirmed, so cancelling
                    // discards the workbook.
                    ExcelHelper.CloseApplication(app, worksheet, workbook);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
            }
        }

        /// <summary>
        /// Returns false once the iterator is exhausted or no worksheet exists. Any other element
        /// returns true, including elements that are neither groups nor lines, which are skipped.
        /// </summary>
        public override bool Next()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                //next element to be processed
                object next = Iterator.Next();
                if ((next == null) || worksheet == null)
                {
                    return false;
                }

                // Group elements write nothing unless UseGroupBreaks is set.
                if (next is RPGroup)
                {
                    //if we have to do group header
                    if (UseGroupBreaks)
                    {
                        // Every group after the first gets a blank row above it. If the last data
                        // row was row 5, line is 6, so the header goes to row 7.
                        if (this.firstGroup == false)
                        {
                            //jump a line... next group header
                            line = line + 1;
                        }
                        else
                        {
                            this.firstGroup = false;
                        }
                        column = 1;
                        //do header of this group

                        while (column <= Report.Table.Columns.Count)
                        {
                            FormatGroupRange(worksheet.Cells[line, column] as Excel.Range);
                            column++;
                        }
                        // print only in the first column!
                        SetRangeValue(worksheet.Cells[line, 1] as Excel.Range, next.ToString());
                        line++;
                    }
                }
                //if this is a new line, print it
                else if (next is RPLine)
                {
                    // Each cell takes the format of its column. A line with more cells than there
                    // are column formats would index past columnsFormat.
                    column = 1;
                    foreach (RPCell rpCell in ((RPLine)next).Cells)
                    {
                        // Cells are written left to right starting at column 1 of the current row.
                        InitializeCell(worksheet.Cells[line, column] as Excel.Range, rpCell, (RPValueFormat)columnsFormat[column - 1]);
                        column++;
                    }
                    line++;
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
            }

            return true;
        }

        /// <summary>
        /// Sets the alignment first, then the number format, and then either the value or the
        /// hyperlinks.
        /// </summary>
        private void InitializeCell(Excel.Range range, RPCell rpCell, RPValueFormat format)
        {
            //formats according to the RPValue format
            switch (format.Alignment)
            {
                // Any other alignment value leaves Excel's default horizontal alignment.
                case RPValueFormat.TextAlign.Left:
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    break;
                case RPValueFormat.TextAlign.Center:
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    break;
                case RPValueFormat.TextAlign.Right:
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                    break;
            }
            //Text should always use the total cell height as excel displays texts vertically centered.
            range.VerticalAlignment = Excel.XlVAlign.xlVAlignTop;

            // Builds an Excel pattern from the number format. With grouping, separator "," and 2
            // decimals it yields "#,##0.00", and with no grouping and 0 decimals it yields just
            // "0".
            if (format is RPNumberFormat)
            {
                string numberPattern = "";
                if (((RPNumberFormat)format).NumberGrouping)
                {
                    numberPattern += "#";
                    numberPattern += ((RPNumberFormat)format).NumberFormatInfo.NumberGroupSeparator;
                    numberPattern += "##";
                }

                int numberOfDecimals = ((RPNumberFormat)format).NumberDecimalDigits;
                numberPattern += "0";
                if (numberOfDecimals > 0)
                {
                    numberPattern += ".";
                    for (int i = 0; i < numberOfDecimals; i++)
                    {
                        numberPattern += "0";
                    }
                }
                try
                {
                    // If Excel rejects the pattern, the error is logged and the cell keeps its
                    // existing format.
                    range.NumberFormatLocal = numberPattern;
                }
                catch(Exception ex)
                {
                    PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                }
            }
            else if (format is RPDateTimeFormat)
            {
                try
                {
                    // The date/time pattern is passed straight to Excel, and a rejected pattern is
                    // only logged.
                    range.NumberFormat = ((RPDateTimeFormat)format).DateTimePattern;
                }
                catch (Exception ex)
                {
                    PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                }
            }
            else if (!(format is RPBoolFormat))
            {
                range.NumberFormat = "@";
            }

            object val = rpCell.Value;
            ICollection hyperlinks = rpCell.Hyperlinks;

            // A single hyperlink on an empty cell goes directly into the cell. Anything more gets
            // its own worksheet, and the cell links to that sheet.
            if (hyperlinks != null && hyperlinks.Count > 0)
            {
                if (hyperlinks.Count == 1 && val == null)
                {
                    // only one hyperlink && no value.
                    foreach (Hyperlink query in hyperlinks)
                    {
                        // The URI is used both as the address and as the screen tip, and the
                        // hyperlink's ToString is shown as the text.
                        worksheet.Hyperlinks.Add(range, query.URI, Type.Missing, query.URI, query.ToString());
                    }
                }
                else
                {
                    // GetNextWorksheet may return a template sheet that is not yet used, or add a
                    // new one. Either way the sheet is renamed, and the main worksheet field is
                    // left unchanged.
                    Excel.Worksheet newWorkSheet = GetNextWorksheet();

                    //the name of the new workseet!
                    newWorkSheet.Name = GetHyperlinkWorksheetName(rpCell);
                    // An empty address with the sub-address "'Name'!A1" makes this an in-workbook
                    // link to the new sheet's first cell.
                    worksheet.Hyperlinks.Add(range, "", "'" + newWorkSheet.Name.Replace("'", "''") + "'!A1", newWorkSheet.Name, rpCell.Column.Name);

                    // A cell value goes into row 1 and the links follow it, so a value plus two
                    // links fills rows 1 to 3. Without a value, the links start at row 1.
                    int queryRow = 1;
                    if (val != null)
                    {
                        SetRangeValue(newWorkSheet.Cells[queryRow, 1] as Excel.Range, val);
                        queryRow++;
                    }
                    foreach (Hyperlink query in hyperlinks)
                    {
                        newWorkSheet.Hyperlinks.Add(newWorkSheet.Cells[queryRow, 1] as Excel.Range, query.URI, Type.Missing, query.URI, query.ToString());
                        queryRow++;
                    }

                    newWorkSheet.Columns.AutoFit();
                }
            }
            else if (val != null)
            {
                SetRangeValue(range, val);
            }
        }

        /// <summary>
        /// A null value leaves the cell untouched.
        /// </summary>
        private void SetRangeValue(Excel.Range range, object val)
        {
            if (val == null)
            {
                return;
            }

            // Only string, bool, int and double go to Excel as they are, and every other type is
            // written as its ToString text.
            if (!(val is string) && !(val is bool) && !(val is int) && !(val is double))
            {
                val = val.ToString();
            }

            if (val is string)
            {
                // Carriage returns are removed, so "a\r\nb" is stored as "a\nb" and shows only a
                // single line break in the cell.
                val = ((string)val).Replace('\r'.ToString(), string.Empty);
            }

            range.Value = val;
        }

        /// <summary>
        /// Sets the style of the given range to the main header style or if this style
        /// is not available to a standard style.
        /// </summary>
        /// <param name="range">The range to format</param>
        private void FormatHeaderRange(Excel.Range range)
        {
            if (mainHeaderStyle != null)
            {
                range.Style = mainHeaderStyle;
            }
            else
            {
                range.Font.Bold = true;
                range.Interior.Color = Color.LightGray.ToArgb();
            }
        }

        /// <summary>
        /// Sets the style of the given range to the group header style or
        /// if this style is not available to a standard style.
        /// </summary>
        /// <param name="range">The range to format</param>
        private void FormatGroupRange(Excel.Range range)
        {
            if (groupHeaderStyle != null)
            {
                range.Style = groupHeaderStyle;
            }
            else
            {
                range.Font.Bold = true;
            }
        }

        /// <summary>
        /// Hands out the workbook's existing sheets in order before creating any new ones. With a
        /// three-sheet template, hyperlink sheets reuse sheets 2 and 3, and the fourth call adds a
        /// sheet after the last one.
        /// </summary>
        private Excel.Worksheet GetNextWorksheet()
        {
            currentSheetIndex++;
            if (currentSheetIndex <= workbook.Worksheets.Count)
            {
                return workbook.Worksheets[currentSheetIndex] as Excel.Worksheet;
            }
            // The new sheet is placed after the current last sheet, so sheets appear in the order
            // they were created.
            return workbook.Worksheets.Add(Type.Missing, workbook.Worksheets[workbook.Worksheets.Count], Type.Missing, Type.Missing) as Excel.Worksheet;
        }

        /// <summary>
        /// Derives a unique sheet name from the column name plus a running count per column, so the
        /// first link sheet from "Owner" is "Owner_1" and the second is "Owner_2".
        /// </summary>
        private string GetHyperlinkWorksheetName(RPCell rpCell)
        {
            //name of the worksheet = name of the column in which it's linked.
            string name = rpCell.Column.Name;
            int refCount = 1;

            //but there may be more links from the same column so we'll have to name all the worksheets
            //uniquely by appending a number to the column name. This number is counted in the registry!
            if (hyperlinkSheetNameRegistry.Contains(name))
            {
                refCount = ((int)hyperlinkSheetNameRegistry[name]) + 1;
            }

            // The registry is keyed by the raw column name, and counting happens before forbidden
            // characters are stripped.
            hyperlinkSheetNameRegistry[name] = refCount;

            // Excel rejects : \ / ? * [ ] in sheet names and limits them to 31 characters.
            string suffix = "_" + refCount.ToString();
            string baseName = System.Text.RegularExpressions.Regex.Replace(name, @"[:\\/\?\*\[\]]", "");
            // Cuts the base name so the suffix still fits in 31 characters. With suffix "_12",
            // which is 3 characters, at most 28 characters of the column name are kept.
            if (baseName.Length > 31 - suffix.Length)
            {
                baseName = baseName.Substring(0, 31 - suffix.Length);
            }
            return baseName + suffix;
        }
    }
}
