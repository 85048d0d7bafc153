/*
 * Exports risk or control data from the repository into an Excel workbook in stages, reporting
 * progress through a progress form. ExportRiskControlData starts a hidden Excel instance on a
 * template workbook, and SetNextEnumerator then moves through the stages: write a
 * semicolon-separated Unicode CSV to a temporary file, import it through a text query table,
 * format the columns, write the hyperlinks, and finally save and close Excel or show it. Each
 * stage sets globalEnum and jobsTotal. Next handles one item of the current stage per call and
 * starts the next stage once the enumerator runs out. Column formats and hyperlink cells are
 * collected while the CSV is written and applied to the sheet later. The type is kept in a static
 * field, so it is shared by all instances.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Windows.Forms;

using Excel = Interop.Excel;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Exception;

using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;

using PelvoLin.ProcessModeler.Database.ObjectData;

using PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
	public class RiskControlExport : IJobExecutor
	{
		private const string FORMATTING_COLUMN = "pm.riskcontrol.export.formatting.columns";
		private const string FORMATTING_LINKS = "pm.riskcontrol.export.formatting.links";

		private const string EXPORT_CSV_NAME = "export.csv";

		/// <summary>
		/// 65536 is the row limit of an .xls worksheet; when the record count reaches it, a warning
		/// is written into that row.
		/// </summary>
		private const int MAX_ALLOWED_EXCEL_ROWS = 65536;

		private const string SEMICOLON = ";";
		private const string DOT = ".";
		
		private string fileName;

		private string csvFileName;

		/// <summary>
		/// Static and overwritten by each constructor call, so RiskControlIdName and
		/// RiskControlName follow the most recently constructed export.
		/// </summary>
		private static RiskControlData.Type type;

		private Excel.Application app;
		private Excel.Workbook workbook;

		int jobsTotal;
		int jobsExecuted;
		string currentJobInfo;

		/// <summary>
		/// Sheet row and column of the next CSV data cell; column 1 holds the id, so the values
		/// start at column 2.
		/// </summary>
		int csvRow;
		int csvColumn;

		private StreamWriter writer;

		private FileInfo tempFile;

		// Attribute formats by column number
		private Hashtable formats = new Hashtable();

		// Cells of the columns that use the hyperlink format
		private ArrayList links;

		private enum ProgressState
		{
			Initial,
			CSVExport,
			ExcelImport,
			Formatting,
			WrittingLinks,
			ExportFinish
		};


		private Repository.Code.RiskControl.RiskControl rc;

		private ProgressForm progressForm;

		/// <summary>
		/// One cursor shared by all stages and replaced by each stage's setup method.
		/// </summary>
		IEnumerator globalEnum;

		ProgressState currentProgress = ProgressState.Initial;

		/// <summary>
		/// A null or empty fileName means the finished workbook is shown in Excel instead of being
		/// saved.
		/// </summary>
		public RiskControlExport(string fileName, RiskControlData.Type type)
		{
			this.fileName = fileName;

			RiskControlType = type;

			rc = new Repository.Code.RiskControl.RiskControl(type);
		}

		public RiskControlExport(RiskControlData.Type type) : this(null, type)
		{
		}

		private void StartApplication()
		{
			app = new Excel.ApplicationClass();

			if (app == null)
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.install.excelnotinstalled"),
								 CoreResourceHelper.Instance.GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			app.Visible = false;


			string template = GetTemplatePath(type);

			if (template == null)
			{
				workbook = app.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
				return;
			}

			// If the template cannot be opened, the error is logged and the export continues in a
			// blank single-worksheet workbook.
			try
			{
				workbook = app.Workbooks.Add(template);
			}
			catch (Exception ex)
			{
				PMLogger.Instance.Log(ex);
				workbook = app.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
			}
		}

		public void CloseApplication()
		{
			if (app != null)
			{
				// Without a file name, Excel is made visible and left open for the user; otherwise
				// the workbook is saved and Excel is closed.
				if(fileName == null || fileName == string.Empty)
				{
					app.Visible = true;
				}
				else
				{
					OfficeInterface.Util.ExcelHelper.SaveWorkbook(workbook, fileName);
					OfficeInterface.Util.ExcelHelper.CloseApplication(app, null, workbook);
				}
			}
		}

		private static string GetTemplatePath(RiskControlData.Type type)
		{
			// The Risk type uses the risk template preference, and every other type uses the
			// control template.
			FileReference fr = type == RiskControlData.Type.Risk ? Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlRiskTemplateFile) : Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlControlTemplateFile);
			string template;

			// A repository template is copied to a temporary file; if it cannot be found, the
			// error is logged and a RepositoryException is thrown. A file-system path is turned
			// into a full path with FileInfo, and an empty path yields string.Empty.
			if (fr.IsRepositoryReference)
			{
				template = fr.GetTemporaryRepositoryFile();
				if (template == null)
				{
					PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
					throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
				}
			}
			else
			{
				template = Preferences.Instance.GetFilePath(fr.FileSystemRef);

				if (!string.IsNullOrEmpty(template))
				{
					FileInfo file = new FileInfo(template);

					template = file.FullName;
				}
				else
				{
					return string.Empty;
				}
			}

			return template;
		}

		public bool Next()
		{
			if(globalEnum.MoveNext())
			{
				switch(currentProgress)
				{
					case ProgressState.CSVExport:
						// Writes the id, then one field for each value in the order of
						// rcData.Values; that order must match the header order written by
						// ExportToCsv, or cells end up under the wrong column.
						RiskControlData rcData = (RiskControlData)globalEnum.Current;
						
						writer.Write(rcData.Id);
						writer.Write(SEMICOLON);

						currentJobInfo = rcData.Id;

						foreach (RiskControlValueData value in rcData.Values)
						{
							// A hyperlink cell stays empty in the CSV; its value and position are
							// recorded so the hyperlink stage can write it into the sheet.
							if(value.RiskControlAttributeData.RiskControlAttributeFormat is AttributeFormatHyperlink)
							{
								AddToLinks(new HyperlinkCell(csvRow, csvColumn, value.Val));
								writer.Write(SEMICOLON);
								csvColumn++;
							}
							else if(value.RiskControlAttributeData.RiskControlAttributeFormat is AttributeFormatNumber)
							{
								// Replaces the dot in stored numbers with the current culture's
								// decimal separator, for example "3.5" becomes "3,5" when the
								// separator is a comma.
								writer.Write(value.Val.Replace(DOT, CurrentSystemCulture.Instance.CultureInfo.NumberFormat.NumberDecimalSeparator));
								writer.Write(SEMICOLON);
								csvColumn++;
							}
							else
							{
								writer.Write(ToCsvField(value.Val));
								writer.Write(SEMICOLON);
								csvColumn++;
							}
						}
						writer.WriteLine();
						// At the end of each record, the column goes back to 2 and the row moves
						// down by one.
						csvColumn = 2;
						csvRow++;

						jobsExecuted++;
					break;

					case ProgressState.Formatting:
						// The keys are sheet column numbers. Each column is formatted from row 2
						// to the last used row, which leaves the header untouched. A failure is
						// logged and skipped, and it does not count as an executed job.
						int auxKey = Convert.ToInt32(globalEnum.Current);

						try
						{
							RiskControlAttributeFormat currentFormat = (RiskControlAttributeFormat)formats[auxKey];

							string columnLetter = NumberConverter.ConvertFromDecimalToAlphabetical((ulong)auxKey); ;

							currentJobInfo = CoreResourceHelper.Instance.GetStringValueOrEmpty(FORMATTING_COLUMN) + " " + columnLetter;

							Excel.Range range = (Excel.Range)CurrentWorksheet.UsedRange.get_Range(columnLetter + 2, columnLetter + CurrentWorksheet.UsedRange.Rows.Count);

							RiskControlHelper.SetCellFormatting(currentFormat, range);
							jobsExecuted++;
						}
						catch(Exception ex)
						{
							PMLogger.Instance.Log(ex);
						}

					break;

					case ProgressState.WrittingLinks:
						Excel.Range currRange = CurrentWorksheet.UsedRange;

						HyperlinkCell link = (HyperlinkCell)globalEnum.Current;

						string colLetter = NumberConverter.ConvertFromDecimalToAlphabetical((ulong)link.Column);
						currentJobInfo = CoreResourceHelper.Instance.GetStringValueOrEmpty(FORMATTING_LINKS) + " " + AttributeFormatHyperlink.GetNameFromValue(link.StringVal);

						// A one-cell range at the link's row and column; the final flag is true
						// only for the empty row-2 entries added by AddToLinks.
						Excel.Range excelRange = (Excel.Range)currRange.get_Range(colLetter + link.Row, colLetter + link.Row);

						RiskControlHelper.SetHyperlinkFormat(link.StringVal, excelRange, link.Row == 2);

						jobsExecuted++;
					break;
				}
				return true;
			}
			else
			{
				// Closing the writer at the end of the CSV stage finishes the file before
				// ImportToExcel reads it.
				if(currentProgress == ProgressState.CSVExport)
				{
					writer.Close();
					tempFile = null;
				}
				// After the finish stage, Next returns false and the run ends; in every other
				// stage it advances to the next stage.
				if(currentProgress == ProgressState.ExportFinish)
				{
					return false;
				}
				return SetNextEnumerator();
			}
		}

		/// <summary>
		/// Line breaks become spaces so each record stays on one CSV line. A field containing ';'
		/// or '"' is quoted with its inner quotes doubled, for example a"b;c becomes "a""b;c". A
		/// null value is returned as null.
		/// </summary>
		private static string ToCsvField(string val)
		{
			if (val == null)
			{
				return val;
			}
			string field = val.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
			if (field.IndexOf(';') >= 0 || field.IndexOf('"') >= 0)
			{
				field = "\"" + field.Replace("\"", "\"\"") + "\"";
			}
			return field;
		}

		private void AddToLinks(HyperlinkCell hyperlinkCell)
		{
			// Add a dummy entry in the second row, this is required for Excel when applying hyperlinks

			links.Add(hyperlinkCell);

			// At most one row-2 entry is added per column; HasDummyEntry finds it by a linear scan
			// of the links already collected.
			if(!HasDummyEntry(hyperlinkCell))
			{
				links.Add(new HyperlinkCell(2, hyperlinkCell.Column, string.Empty));
			}
		}

		private bool HasDummyEntry(HyperlinkCell hyperlinkCell)
		{
			foreach (HyperlinkCell link in links)
			{
				if(link.Column == hyperlinkCell.Column && link.Row == 2)
				{
					return true;
				}
			}
			return false;
		}

		#region IJobExecutor Members

		/// <summary>
		/// The counters are per stage; SetNextEnumerator resets both to zero before each stage
		/// starts.
		/// </summary>
		public int Count
		{
			get
			{
				return jobsTotal;
			}
		}

		public string JobInfo
		{
			get
			{
				return currentJobInfo;
			}
		}

		public string Statistic1
		{
			get
			{
				return jobsExecuted.ToString();
			}
		}

		public string Statistic2
		{
			get
			{
				return jobsTotal.ToString();
			}
		}

		public string JobInfoCaption
		{
			get
			{
				return string.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.export.progress.form.label.currentjob"), RiskControlImport.RiskControlName);
			}
		}

		public string Statistic1Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.export.progress.form.label.statistic1");
			}
		}

		public string Statistic2Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.export.progress.form.label.statistic2");
			}
		}

		#endregion

		public void ExportRiskControlData()
		{
			// The first SetNextEnumerator call opens the progress dialog modally, so work done
			// while it is open runs under en-US until the finally block restores the system
			// culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

			try
			{
				StartApplication();
				SetNextEnumerator();
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
			}
		}

		/// <summary>
		/// Resets the counters, moves on by one stage and sets up that stage. The first call
		/// creates the progress dialog and shows it modally; later calls only reset its progress.
		/// Returns false if the user cancels and true otherwise.
		/// </summary>
		bool SetNextEnumerator()
		{

			if(progressForm != null)
			{
				progressForm.ResetProgress();
			}

			jobsExecuted = 0;
			jobsTotal = 0;


			switch (currentProgress)
			{
				case ProgressState.Initial:
					currentProgress = ProgressState.CSVExport;
					ExportToCsv();
				break;

				case ProgressState.CSVExport:
					currentProgress = ProgressState.ExcelImport;
					ImportToExcel();
				break;

				case ProgressState.ExcelImport:
					currentProgress = ProgressState.Formatting;
					SetFormatting();
				break;

				case ProgressState.Formatting:
					currentProgress = ProgressState.WrittingLinks;
					SetHyperlinks();
				break;

				case ProgressState.WrittingLinks:
					currentProgress = ProgressState.ExportFinish;
					CloseApplication();
				break;

			}

			if (progressForm == null)
			{
				progressForm = ProgressHelper.ShowProgress(this, true, false, string.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.export.progress.form.caption"), RiskControlName));
				// Cancel closes the CSV writer and the hidden Excel instance, shows a warning and
				// stops.
				if (progressForm.ShowDialog() == DialogResult.Cancel)
				{
					if (writer != null)
					{
						writer.Close();
					}
					// On cancel, Excel is closed without saving unless the finish stage has
					// already been reached.
					if (app != null && currentProgress != ProgressState.ExportFinish)
					{
						OfficeInterface.Util.ExcelHelper.CloseApplication(app, null, workbook);
					}
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.riskcontrolimport.canceled"), CoreResourceHelper.Instance.GetStringValue("pm.exception.riskcontrolimport.canceled.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			return true;
		}

		private void SetFormatting()
		{
			// Hashtable keys come in no fixed order, so the columns are not formatted left to
			// right.
			globalEnum = formats.Keys.GetEnumerator();

			jobsTotal = formats.Count;
		}

		private void SetHyperlinks()
		{
			globalEnum = links.GetEnumerator();

			jobsTotal = links.Count;
		}

		private Excel.Worksheet CurrentWorksheet
		{
			get
			{
				return (Excel.Worksheet)workbook.ActiveSheet;
			}
		}

		private void ImportToExcel()
		{
			// The import runs right here, so the empty enumerator makes the next Next call move
			// straight on to the formatting stage.
			globalEnum = new ArrayList().GetEnumerator();

			// A "TEXT;" connection to the CSV, anchored at A1 and split on semicolons; Refresh
			// performs the import.
			Excel.QueryTable queryTable =
				(Excel.QueryTable)CurrentWorksheet.QueryTables.Add("TEXT;" + csvFileName,
																   CurrentWorksheet.get_Range("A1", "A1"), Type.Missing);
			queryTable.TextFileSemicolonDelimiter = true;
			queryTable.Refresh(Type.Missing);

			// For example, with 70000 records the warning text overwrites cell A65536.
			if (rc.GetRiskControlData().Count >= MAX_ALLOWED_EXCEL_ROWS)
			{
				WriteMaxRowWarrning();
			}
		}

		private void WriteMaxRowWarrning()
		{
			Excel.Range range = CurrentWorksheet.get_Range("A" + MAX_ALLOWED_EXCEL_ROWS, Type.Missing);

			range.Value = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.maxsheetdataexceeded.text");
		}

		private void ExportToCsv()
		{

			csvFileName = Common.Util.FileManagement.GetTemporaryFile(EXPORT_CSV_NAME, true);

			tempFile = new FileInfo(csvFileName);

			IList attribs = rc.GetRiskControlAttributeData();
			IList data = rc.GetRiskControlData();

			// Encoding.Unicode writes UTF-16 little-endian with a byte-order mark.
			writer = new StreamWriter(tempFile.OpenWrite(), Encoding.Unicode);

			string riskControlIdName = RiskControlIdName;

			writer.Write(riskControlIdName);
			writer.Write(SEMICOLON);

			// column number for row 1 - riskcontrolidname
			int columnNumCount = 2;

			formats = new Hashtable();
			links = new ArrayList();

			foreach (RiskControlAttributeData attrib in attribs)
			{
				writer.Write(attrib.Name);
				writer.Write(SEMICOLON);
				// The formats are keyed by sheet column: the first attribute maps to 2, because
				// column 1 holds the id.
				formats.Add(columnNumCount, attrib.RiskControlAttributeFormat);
				columnNumCount++;
			}

			writer.WriteLine();

			// The second CSV line holds only separators and becomes the empty row 2, which is
			// where the hyperlink placeholder entries are written.
			for(int i = 1; i <= attribs.Count; i++)
			{
				writer.Write(SEMICOLON);
			}

			writer.WriteLine();

			// Preliminary export part done: all the headers have been written
			// Now initialze the function call to write proper output

			// csv Row 1 is header, row 2 empty, row 3 starts the data
			csvRow = 3;
			// id is at column 1
			csvColumn = 2;

			globalEnum = data.GetEnumerator();
			jobsTotal = data.Count;
		}

		public static RiskControlData.Type RiskControlType
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public static string RiskControlIdName
		{
			get
			{
				if(type == RiskControlData.Type.Risk)
				{
					return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.risk.id");
				}
				else
				{
					return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.control.id");
				}
			}
		}

		public static string RiskControlName
		{
			get
			{
				if (RiskControlType == RiskControlData.Type.Risk)
				{
					return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.risk");
				}
				else
				{
					return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.control");
				}
			}
		}
	}

	/// <summary>
	/// One cell to receive a hyperlink, given as a 1-based sheet row and column and the raw link
	/// value; row-2 entries with empty text are placeholders.
	/// </summary>
	public class HyperlinkCell
	{
		private int row;
		private int column;
		private string stringVal;

		public HyperlinkCell(int row, int column, string stringVal)
		{
			this.row = row;
			this.column = column;
			this.stringVal = stringVal;
		}

		public int Row
		{
			get
			{
				return row;

			}
			set
			{
				row = value;
			}
		}

		public int Column
		{
			get
			{
				return column;
			}
			set
			{
				column = value;
			}
		}

		public string StringVal
		{
			get
			{
				return stringVal;
			}
			set
			{
				stringVal = value;
			}
		}
	}
}
