/*
 * Writes simulation results into an Excel workbook through COM automation and, for repository
 * templates, offers to save the workbook back when it closes. UseData starts a hidden Excel and
 * opens a template workbook, or a blank one when the template is missing or fails to open. It then
 * adds any output sheet that does not yet exist and imports each sheet's semicolon-delimited text
 * file at cell A2. After the import it applies number formats and defines workbook names over the
 * data columns. PostExport autofits the sheets, then either leaves Excel to the user or saves the
 * workbook and closes Excel. A WorkbookBeforeClose handler uses static tables shared by all
 * instances to match the closing workbook to its repository document.
 */
namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;

	using PelvoLin.ProcessModeler.Database;
	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Common;
	using PelvoLin.ProcessModeler.Common.Logger;
	using PelvoLin.ProcessModeler.Common.Util;
	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Core;
	using PelvoLin.ProcessModeler.Core.Util;
	using PelvoLin.ProcessModeler.Core.Simulation.Output;
	using PelvoLin.ProcessModeler.Addin;
	using PelvoLin.ProcessModeler.Addin.Util;
	using PelvoLin.ProcessModeler.Addin.Repository;
	using PelvoLin.ProcessModeler.Addin.Repository.Code;
	using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
	using PelvoLin.ProcessModeler.Addin.Preference;
	using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
	using PelvoLin.ProcessModeler.Addin.Simulation;
	using PelvoLin.ProcessModeler.OfficeInterface.Util;

	using COMExcel = global::Interop.Excel;

	using Excel = global::Interop.Excel;	
	
	/// <summary>
	/// ExcelOutput is a subclass of SimulationOutput.
	/// It handles the presentation of the result in Excel.
	/// </summary>
	public class ExcelOutput : SimulationOutput
	{
		/// <summary>
		/// ExcelOutput constructor.
		/// </summary>
		/// <param name="sf">The simulation form whose results are written</param>
		/// <param name="saveFileName">The workbook file written when the result is not opened in Excel</param>
		public ExcelOutput(SimulationForm sf, string saveFileName) : base(sf)
		{
			// Read only by PostExport, and only when the result is not opened in Excel, as the
			// path the workbook is saved to.
			this.saveFileName = saveFileName;
			// Filled once by ListSheets with the names of the sheets present right after the
			// workbook is opened. UseData checks it so that only missing output sheets are
			// inserted.
			this.sheetNames = new ArrayList();
			// The delegate is built once so that UseData attaches this exact instance to Excel's
			// WorkbookBeforeClose event. UseData attaches it only for repository templates.
			this.excelBeforeDocumentCloseEventHandler = new COMExcel.AppEvents_WorkbookBeforeCloseEventHandler(ExcelApplication_WorkbookBeforeClose);

			// The sheet names the named ranges point at, the same names the sheets are created with.
			typeSimulation = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.simulationsheetname.text");
			typeInstanceTrace = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.processinstancetracesheetname.text");
			typeActivityTrace = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.activitytracesheetname.text");
			typeActivity = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.activitysheetname.text");
			typeResource = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcesheetname.text");
			typeStatistic = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text");
		}

		#region Constants

		/// <summary>
		/// Workbook names over the process instance trace sheet. CreateNamedRanges binds each name
		/// to one column, for example PIT_Start to column C and PIT_TotalTime to column G. Columns
		/// such as F, H and J get no name.
		/// </summary>
		private const string NAMED_RANGE_PIT_PROCESSINSTANCE	= "PIT_ProcessInstance";
		private const string NAMED_RANGE_PIT_NUMBEROFACTIVITIES = "PIT_NumberOfActivities";
		private const string NAMED_RANGE_PIT_START				= "PIT_Start";
		private const string NAMED_RANGE_PIT_END				= "PIT_End";
		private const string NAMED_RANGE_PIT_CYCLETIME			= "PIT_CycleTime";
		private const string NAMED_RANGE_PIT_TOTALTIME			= "PIT_TotalTime";
		private const string NAMED_RANGE_PIT_KPIACTIVETIME		= "PIT_KPIActiveTime";
		private const string NAMED_RANGE_PIT_KPIWAITTIME		= "PIT_KPIWaitTime";
		private const string NAMED_RANGE_PIT_RESOURCEWAITTIME   = "PIT_ResourceWaitTime";
		private const string NAMED_RANGE_PIT_TOTALCOST			= "PIT_TotalCost";
		private const string NAMED_RANGE_PIT_KPICOST			= "PIT_KPICost";
		private const string NAMED_RANGE_PIT_RESOURCECOST		= "PIT_ResourceCost";
		private const string NAMED_RANGE_PIT_STATE				= "PIT_State";

		/// <summary>
		/// Workbook names over the activity sheet. Columns run from A to AN with gaps, for example
		/// Activity_MeanTotalCost is AA and Activity_MaxResourceCost is AN.
		/// </summary>
		private const string NAMED_RANGE_ACTIVITY_ACTIVITYID				= "Activity_ActivityID";
		private const string NAMED_RANGE_ACTIVITY_ACTIVITYNAME				= "Activity_ActivityName";
		private const string NAMED_RANGE_ACTIVITY_ACTIVITYTYPE				= "Activity_ActivityType";
		private const string NAMED_RANGE_ACTIVITY_RESOURCE					= "Activity_Resource";
		private const string NAMED_RANGE_ACTIVITY_COUNT						= "Activity_Count";
		private const string NAMED_RANGE_ACTIVITY_FINISHED					= "Activity_Finished";
		private const string NAMED_RANGE_ACTIVITY_NOTFINISHED				= "Activity_NotFinished";
		private const string NAMED_RANGE_ACTIVITY_TOTALTIME					= "Activity_TotalTime";
		private const string NAMED_RANGE_ACTIVITY_KPIACTIVETIME				= "Activity_KPIActiveTime";
		private const string NAMED_RANGE_ACTIVITY_KPIWAITTIME				= "Activity_KPIWaitTime";
		private const string NAMED_RANGE_ACTIVITY_RESOURCEWAITTIME			= "Activity_ResourceWaitTime";
		private const string NAMED_RANGE_ACTIVITY_TOTALCOST					= "Activity_TotalCost";
		private const string NAMED_RANGE_ACTIVITY_KPICOST					= "Activity_KPICost";
		private const string NAMED_RANGE_ACTIVITY_RESOURCECOST				= "Activity_ResourceCost";
		private const string NAMED_RANGE_ACTIVITY_MEAN_TOTALTIME			= "Activity_MeanTotalTime";
		private const string NAMED_RANGE_ACTIVITY_MEAN_KPIACTIVETIME		= "Activity_MeanKPIActiveTime";
		private const string NAMED_RANGE_ACTIVITY_MEAN_KPIWAITTIME			= "Activity_MeanKPIWaitTime";
		private const string NAMED_RANGE_ACTIVITY_MEAN_RESOURCEWAITTIME		= "Activity_MeanResourceWaitTime";
		private const string NAMED_RANGE_ACTIVITY_MEAN_TOTALCOST			= "Activity_MeanTotalCost";
		private const string NAMED_RANGE_ACTIVITY_MEAN_KPICOST				= "Activity_MeanKPICost";
		private const string NAMED_RANGE_ACTIVITY_MEAN_RESOURCECOST			= "Activity_MeanResourceCost";
		private const string NAMED_RANGE_ACTIVITY_MAX_TOTALTIME				= "Activity_MaxTotalTime";
		private const string NAMED_RANGE_ACTIVITY_MAX_KPIACTIVETIME			= "Activity_MaxKPIActiveTime";
		private const string NAMED_RANGE_ACTIVITY_MAX_KPIWAITTIME			= "Activity_MaxKPIWaitTime";
		private const string NAMED_RANGE_ACTIVITY_MAX_RESOURCEWAITTIME		= "Activity_MaxResourceWaitTime";
		private const string NAMED_RANGE_ACTIVITY_MAX_TOTALCOST				= "Activity_MaxTotalCost";
		private const string NAMED_RANGE_ACTIVITY_MAX_KPICOST				= "Activity_MaxKPICost";
		private const string NAMED_RANGE_ACTIVITY_MAX_RESOURCECOST			= "Activity_MaxResourceCost";

		/// <summary>
		/// Workbook names over the activity instance trace sheet, one per column from A to S,
		/// skipping I, K, M and O.
		/// </summary>
		private const string NAMED_RANGE_AIT_PROCESSINSTANCE				= "AIT_ProcessInstance";
		private const string NAMED_RANGE_AIT_ACTIVITYID						= "AIT_ActivityID";
		private const string NAMED_RANGE_AIT_ACTIVITYNAME					= "AIT_ActivityName";
		private const string NAMED_RANGE_AIT_ACTIVITYTYPE					= "AIT_ActivityType";
		private const string NAMED_RANGE_AIT_RESOURCE						= "AIT_Resource";
		private const string NAMED_RANGE_AIT_START							= "AIT_Start";
		private const string NAMED_RANGE_AIT_END							= "AIT_End";
		private const string NAMED_RANGE_AIT_TOTALTIME						= "AIT_TotalTime";
		private const string NAMED_RANGE_AIT_KPIACTIVETIME					= "AIT_KPIActiveTime";
		private const string NAMED_RANGE_AIT_KPIWAITTIME					= "AIT_KPIWaitTime";
		private const string NAMED_RANGE_AIT_RESOURCEWAITTIME				= "AIT_ResourceWaitTime";
		private const string NAMED_RANGE_AIT_TOTALCOST						= "AIT_TotalCost";
		private const string NAMED_RANGE_AIT_KPICOST						= "AIT_KPICost";
		private const string NAMED_RANGE_AIT_RESOURCECOST					= "AIT_ResourceCost";
		private const string NAMED_RANGE_AIT_STATE							= "AIT_State";

		private const string NAMED_RANGE_RESOURCE_ID						= "Resource_ID";
		private const string NAMED_RANGE_RESOURCE_NAME						= "Resource_Name";
		private const string NAMED_RANGE_RESOURCE_DESC						= "Resource_Description";
		private const string NAMED_RANGE_RESOURCE_ISHUMAN					= "Resource_IsHuman";
		private const string NAMED_RANGE_RESOURCE_NUMBERCONFIGURED			= "Resource_NumberConfigured";
		private const string NAMED_RANGE_RESOURCE_NUMBEROFACTIVITIES		= "Resource_NumberOfActivities";
		private const string NAMED_RANGE_RESOURCE_WORKINGHOURS				= "Resource_WorkingHours";
		private const string NAMED_RANGE_RESOURCE_AVAILABILITYTIME			= "Resource_AvailabilityTime";
		private const string NAMED_RANGE_RESOURCE_ACTIVETIME				= "Resource_ActiveTime";
		private const string NAMED_RANGE_RESOURCE_UTILRATIO					= "Resource_UtilizationRatio";
		private const string NAMED_RANGE_RESOURCE_COSTPERHOUR				= "Resource_CostPerHour";
		private const string NAMED_RANGE_RESOURCE_COSTPERUSE				= "Resource_CostPerUse";
		private const string NAMED_RANGE_RESOURCE_TOTALCOST					= "Resource_TotalCost";
		private const string NAMED_RANGE_RESOURCE_TIMEBASEDCOST				= "Resource_TimeBasedCost";
		private const string NAMED_RANGE_RESOURCE_USEBASEDCOST				= "Resource_UseBasedCost";
		private const string NAMED_RANGE_RESOURCE_TIMEBASEDCOSTINSTANCE		= "Resource_TimeBasedCostPerInstance";
		private const string NAMED_RANGE_RESOURCE_TOTALWAGEINSTANCE			= "Resource_TotalWagePerInstance";

		/// <summary>
		/// 65536 rows is the sheet limit of the classic .xls format. Reaching it makes
		/// ShowDataInExcel write a warning into row 65536, and SetNumberFormats caps its formatted
		/// range at that row.
		/// </summary>
		private const int MAX_ALLOWED_EXCEL_ROWS = 65536;

		#endregion

		#region Instance variables

		/// <summary>
		/// A null app means Excel was never started, was closed after an import failure, or has
		/// been handed off by PostExport. UseData, PostExport and Kill all test it before touching
		/// Excel.
		/// </summary>
		private Excel.Application			app				= null;
		private Excel.Workbook				workbook		= null;
		/// <summary>
		/// A shared cursor that most methods reassign before use. PostExport only autofits when it
		/// is non-null, which means UseData got as far as choosing a sheet.
		/// </summary>
		private Excel.Worksheet				worksheet		= null;

		/// <summary>
		/// The 1-based position last returned by GetNextWorksheet. Starting at 0 makes the first
		/// call return sheet 1.
		/// </summary>
		private int							currentSheetIndex	= 0;

		private ArrayList					sheetNames			= null;

		private string						saveFileName		= "";

		// names of sheets
		
		protected string					typeActivity			= "";
		/// <summary>
		/// The localized sheet names set in the constructor. The Get...Range methods put them into
		/// the reference formula of each workbook name, so they must match the sheet names the data
		/// is imported into.
		/// </summary>
		protected string					typeActivityTrace		= "";
		protected string					typeSimulation			= "";
		protected string					typeInstanceTrace		= "";
		protected string					typeResource			= "";
		protected string					typeSummary				= "";
		protected string					typeStatistic			= "";

		/// <summary>
		/// Chosen in UseData. SaveRepositoryDocument also reads it later to decide, from the .xlt
		/// or .xltx extension, which question and which SaveForm variant to use.
		/// </summary>
		private string						template				= null;

		/// <summary>
		/// The handler instance that UseData attaches to the Excel application for repository
		/// templates.
		/// </summary>
		private COMExcel.AppEvents_WorkbookBeforeCloseEventHandler excelBeforeDocumentCloseEventHandler;

		#endregion

		/// <summary>
		/// UseData method
		/// </summary>
		protected override void UseData()
		{
			// Excel is driven under en-US culture for the whole method. The finally block restores
			// the system culture even when an Excel call throws.
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			
			try
			{
				// Each OnJobExecute call reports one progress step with a localized message.
				// NrOfSpecificJobs supplies the expected number of steps.
				OnJobExecute(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.startingexcel.text"));

				// When no Excel instance can be created, an error box is shown and the method ends
				// without producing any output.
				app = OfficeHelper.Instance.CreateExcelApplication(false);
				if(app == null)
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.novisioinstance.text"), 
					CoreResourceHelper.Instance.GetStringValue("pm.error"), System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
				}
				else
				{

					OnJobExecute(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.loadingexceltemplate.text"));
					// Turning off DisplayAlerts stops Excel from raising its own prompts while the
					// workbook is being filled.
					app.DisplayAlerts = false;

					// The default template path comes from the preferences; otherwise the form
					// supplies a user-chosen file path.
					if(sf.UseDefaultTemplate)
					{
						template = Preferences.Instance.GetSimulationTemplatePath();
					}
					else
					{
						template = sf.GetUserDefinedFilePath;
					}

					// A null or missing template falls back to a new workbook made from the
					// single-worksheet built-in template.
					if(template == null || !File.Exists(template))
					{
						workbook = app.Workbooks.Add(COMExcel.XlWBATemplate.xlWBATWorksheet);
					}
					else
					{
						try
						{
							// For repository templates, the Excel instance is registered once in
							// the static list. The new workbook is mapped to its DocumentData, and
							// the close handler is attached so that SaveRepositoryDocument can
							// offer a save-back later.
							if(sf.IsRepositoryTemplate)
							{
								if (!applications.Contains(app))
								{
									applications.Add(app);
								}

								DocumentData dd = sf.DocumentData;
								workbook = app.Workbooks.Add(template);

								// The event belongs to the Excel application, so it fires for any
								// workbook closing in that instance. SaveRepositoryDocument
								// filters the closing workbook by Name and FullName.
								app.WorkbookBeforeClose += excelBeforeDocumentCloseEventHandler;

								// The workbook object is the key, and SaveRepositoryDocument looks
								// it up by matching names and removes the entry once it has been
								// handled.
								documentsToSaveToRepository.Add(workbook, dd);
							}
							else
							{
								workbook = app.Workbooks.Add(template);
							}
						}
						catch (Exception e)
						{
							// If opening the template throws, the error is logged and a blank
							// workbook is used instead, so the output still gets produced.
							PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
							PMLogger.Instance.DebugLog(e);

							workbook = app.Workbooks.Add(COMExcel.XlWBATemplate.xlWBATWorksheet);
						}
					}
					
					
					
					// If not using a template there will not be any sheets,
					// so get last sheet, which is the first, to work upon
					// Otherwise use the second sheet, which leaves the original sheet
					// intact to be used as a template
					if(!sf.UseDefaultTemplate)
					{
						worksheet = GetLastWorksheet();
					}
					else
					{
						// With the default template the first GetNextWorksheet call returns sheet
						// 1. Each later call moves one position on, or appends a sheet when it
						// runs past the end.
						worksheet = GetNextWorksheet();
					}

					// This snapshot is taken before any insertion, so the check below compares
					// against the workbook's original sheets only.
					ListSheets();
				
					// insert all sheets that does not exist already
					OnJobExecute(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.insertingsheets.text"));
					// Each missing sheet is inserted directly after the current cursor sheet. For
					// example, a blank workbook holding only its one default sheet, with output
					// names X and Y, gets X after that sheet and then Y after X, each renamed
					// right after insertion.
					foreach(string sheetName in outputSheetNames)
					{
						if(!sheetNames.Contains(sheetName))
						{
							// The arguments are Before (not given), After = the current worksheet,
							// Count = 1 and Type (not given).
							app.Worksheets.Add(Type.Missing, worksheet, 1, Type.Missing);
							
							if(!sf.UseDefaultTemplate)
							{
								worksheet = GetLastWorksheet();
							}
							else
							{
								// After the insertion the new sheet sits at currentSheetIndex + 1,
								// which is exactly where GetNextWorksheet moves next, so the
								// cursor lands on the new sheet.
								worksheet = GetNextWorksheet();
							}

							// worksheet is empty if customized template is empty, else contains
							// maybe to much information
							worksheet.Name = sheetName;
						}
					}

					// On an import failure ShowDataInExcel closes Excel and sets app to null,
					// which is why the following check returns early.
					ShowDataInExcel(outputList);
					if(app == null)
					{
						return;
					}
					// The names are created after the import and use row-count fields such as
					// activityCount to find where each column's data ends.
					CreateNamedRanges();

					// Sheet 1 is activated so the workbook opens on its first tab.
					worksheet = GetWorksheet(1);
					worksheet.Activate();
	
					// Excel is only made visible here. When the result is not to be opened,
					// PostExport saves the workbook and closes Excel instead.
					if(sf.OpenInExcel)
					{
						app.Visible = true;
					}
				}
			}
			finally
			{
				// Restores the user's culture whether the method returns normally, returns early
				// or throws.
				Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
			}
		}

		/// <summary>
		/// Appends the name of every sheet in the workbook to sheetNames, in tab order.
		/// </summary>
		private void ListSheets()
		{
			foreach(COMExcel.Worksheet tmpWorksheet in workbook.Sheets)
			{
				sheetNames.Add(tmpWorksheet.Name);
			}
		}

		/// <summary>
		/// Excel collections are 1-based, so position 1 is the first worksheet.
		/// </summary>
		private COMExcel.Worksheet GetWorksheet(int position)
		{
			return (COMExcel.Worksheet)workbook.Worksheets.get_Item(position);
		}

		/// <summary>
		/// Matches names exactly and case-sensitively through string.Equals. When no sheet has that
		/// name, the first worksheet is returned instead of an error, so the caller still gets a
		/// sheet to write to.
		/// </summary>
		private COMExcel.Worksheet GetWorksheet(string sheetName)
		{
			foreach(COMExcel.Worksheet w in workbook.Worksheets)
			{
				if(w.Name.Equals(sheetName))
					return w;
			}

			return (COMExcel.Worksheet)workbook.Worksheets.get_Item(1);
		}

		/// <summary>
		/// Past the end of the workbook, a new sheet is added after the current last one.
		/// currentSheetIndex then equals the new count, so it still points at the sheet just
		/// returned.
		/// </summary>
		private COMExcel.Worksheet GetNextWorksheet()
		{
			currentSheetIndex ++;			
			
			if( currentSheetIndex <= workbook.Worksheets.Count)
			{
				return (COMExcel.Worksheet)workbook.Worksheets.get_Item(currentSheetIndex);
			}
			else
			{
				return (COMExcel.Worksheet)workbook.Worksheets.Add(Type.Missing, workbook.Worksheets.get_Item(workbook.Worksheets.Count),
															   Type.Missing, Type.Missing);
			}
		}
		/* First we take all jobs related to each output type, then we add the number of inserts.
		 * thus, picking up the correct value in SimulationOutput, set value then execute
		 ***/
		protected override int NrOfSpecificJobs()
		{
			// A fixed eight steps plus one for each data collector. Adding collectors therefore
			// raises the expected progress total by one each.
			return 8 + outputList.Count;
		}

		/// <summary>
		/// Uses the worksheet count as the position, which gives the rightmost sheet.
		/// </summary>
		private COMExcel.Worksheet GetLastWorksheet()
		{
			return GetWorksheet(app.Worksheets.Count);
		}

		private void CreateNamedRanges()
		{
			// Missing.Value fills every optional COM argument of Names.Add after the reference and
			// the Visible flag.
			object missing = System.Reflection.Missing.Value;

			// Each call passes the name, a reference formula returned by a Get...Range method, and
			// Visible = true. Every name covers one column from row 3 down to the last data row of
			// its sheet.
			workbook.Names.Add(NAMED_RANGE_PIT_PROCESSINSTANCE, GetProcessInstanceTraceRange("A"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_NUMBEROFACTIVITIES, GetProcessInstanceTraceRange("B"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_START, GetProcessInstanceTraceRange("C"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_END, GetProcessInstanceTraceRange("D"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_CYCLETIME, GetProcessInstanceTraceRange("E"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_TOTALTIME, GetProcessInstanceTraceRange("G"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_KPIACTIVETIME, GetProcessInstanceTraceRange("I"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_KPIWAITTIME, GetProcessInstanceTraceRange("K"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_RESOURCEWAITTIME, GetProcessInstanceTraceRange("M"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_TOTALCOST, GetProcessInstanceTraceRange("O"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_KPICOST, GetProcessInstanceTraceRange("P"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_RESOURCECOST, GetProcessInstanceTraceRange("Q"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_PIT_STATE, GetProcessInstanceTraceRange("R"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);

			workbook.Names.Add(NAMED_RANGE_ACTIVITY_ACTIVITYID, GetActivityRange("A"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_ACTIVITYNAME, GetActivityRange("B"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_ACTIVITYTYPE, GetActivityRange("C"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_RESOURCE, GetActivityRange("D"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_COUNT, GetActivityRange("E"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_COUNT, GetActivityRange("E"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_FINISHED, GetActivityRange("F"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_NOTFINISHED, GetActivityRange("G"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_TOTALTIME, GetActivityRange("H"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_KPIACTIVETIME, GetActivityRange("J"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_KPIWAITTIME, GetActivityRange("L"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_RESOURCEWAITTIME, GetActivityRange("N"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_TOTALCOST, GetActivityRange("P"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_KPICOST, GetActivityRange("Q"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_RESOURCECOST, GetActivityRange("R"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_TOTALTIME, GetActivityRange("S"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_KPIACTIVETIME, GetActivityRange("U"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_KPIWAITTIME, GetActivityRange("W"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_RESOURCEWAITTIME, GetActivityRange("Y"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_TOTALCOST, GetActivityRange("AA"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_KPICOST, GetActivityRange("AB"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MEAN_RESOURCECOST, GetActivityRange("AC"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_TOTALTIME, GetActivityRange("AD"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_KPIACTIVETIME, GetActivityRange("AF"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_KPIWAITTIME, GetActivityRange("AH"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_RESOURCEWAITTIME, GetActivityRange("AJ"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_TOTALCOST, GetActivityRange("AL"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_KPICOST, GetActivityRange("AM"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_ACTIVITY_MAX_RESOURCECOST, GetActivityRange("AN"),
								 true, missing, missing, missing, missing, missing, missing, missing, missing);

			workbook.Names.Add(NAMED_RANGE_AIT_PROCESSINSTANCE, GetActivityInstanceTraceRange("A"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_ACTIVITYID, GetActivityInstanceTraceRange("B"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_ACTIVITYNAME, GetActivityInstanceTraceRange("C"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_ACTIVITYTYPE, GetActivityInstanceTraceRange("D"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_RESOURCE, GetActivityInstanceTraceRange("E"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_START, GetActivityInstanceTraceRange("F"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_END, GetActivityInstanceTraceRange("G"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_TOTALTIME, GetActivityInstanceTraceRange("H"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_KPIACTIVETIME, GetActivityInstanceTraceRange("J"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_KPIWAITTIME, GetActivityInstanceTraceRange("L"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_RESOURCEWAITTIME, GetActivityInstanceTraceRange("N"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_TOTALCOST, GetActivityInstanceTraceRange("P"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_KPICOST, GetActivityInstanceTraceRange("Q"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_RESOURCECOST, GetActivityInstanceTraceRange("R"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_AIT_STATE, GetActivityInstanceTraceRange("S"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);

			workbook.Names.Add(NAMED_RANGE_RESOURCE_ID, GetResourceRange("A"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_NAME, GetResourceRange("B"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_DESC, GetResourceRange("C"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_ISHUMAN, GetResourceRange("D"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_NUMBERCONFIGURED, GetResourceRange("E"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_NUMBEROFACTIVITIES, GetResourceRange("F"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_WORKINGHOURS, GetResourceRange("G"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_AVAILABILITYTIME, GetResourceRange("H"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_ACTIVETIME, GetResourceRange("J"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_UTILRATIO, GetResourceRange("L"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_COSTPERHOUR, GetResourceRange("M"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_COSTPERUSE, GetResourceRange("N"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_TOTALCOST, GetResourceRange("O"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_TIMEBASEDCOST, GetResourceRange("P"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_USEBASEDCOST, GetResourceRange("Q"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_TIMEBASEDCOSTINSTANCE, GetResourceRange("R"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
			workbook.Names.Add(NAMED_RANGE_RESOURCE_TOTALWAGEINSTANCE, GetResourceRange("S"),
								true, missing, missing, missing, missing, missing, missing, missing, missing);
		}

		/// <summary>
		/// Builds an absolute reference from row 3 to count + 2. For example, with the sheet name
		/// "Trace", column "C" and instanceTraceCount 10, the result is ='Trace'!$C$3:$C$12. The
		/// quotes keep sheet names that contain spaces valid.
		/// </summary>
		private string GetProcessInstanceTraceRange(string column)
		{
			return "='" + typeInstanceTrace + "'!$" + column + "$3:$" + column + "$" + (instanceTraceCount + 2);
		}

		/// <summary>
		/// The same layout as GetProcessInstanceTraceRange, on the activity sheet and ending at
		/// activityCount + 2.
		/// </summary>
		private string GetActivityRange(string column)
		{
			return "='" + typeActivity + "'!$" + column + "$3:$" + column + "$" + (activityCount + 2);
		}

		/// <summary>
		/// The same layout, on the activity trace sheet and ending at activityTraceCount + 2.
		/// </summary>
		private string GetActivityInstanceTraceRange(string column)
		{
			return "='" + typeActivityTrace + "'!$" + column + "$3:$" + column + "$" + (activityTraceCount + 2);
		}

		/// <summary>
		/// The same layout, on the resource sheet and ending at resourceCount + 2.
		/// </summary>
		private string GetResourceRange(string column)
		{
			return "='" + typeResource + "'!$" + column + "$3:$" + column + "$" + (resourceCount + 2);
		}

		/// <summary>
		/// For each data collector in order, this picks the sheet by the collector's SheetName and
		/// imports its text file through a query table anchored at A2. It then applies the column
		/// formats. After all collectors succeed, the statistics sheet is imported last.
		/// </summary>
		private void ShowDataInExcel(ArrayList list)
		{
			Excel.QueryTable qt;

			foreach(DataCollector dc in list)
			{
				worksheet = GetWorksheet(dc.SheetName);
						
				try
				{
					OnJobExecute(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.importdatafor.text") + " " + dc.SheetName);

					// The "TEXT;" prefix makes the query table read a local text file. The path
					// comes from filePaths, keyed by the same sheet name.
					qt = worksheet.QueryTables.Add("TEXT;" + filePaths[dc.SheetName] , worksheet.get_Range("A2", "A2"), Type.Missing);
					// Splits each imported line on semicolons.
					qt.TextFileSemicolonDelimiter = true;
					// Refresh is the call that actually pulls the file contents into the sheet.
					qt.Refresh(Type.Missing);

					SetNumberFormats(dc);

					// Something is wrong with Excel, it does not import enough rows, if there is
					// more data to import.
					if(dc.Data.Keys.Count >= MAX_ALLOWED_EXCEL_ROWS)
					{
						// Writes a warning text into column A of row 65536 of the current sheet,
						// replacing whatever was imported into that cell.
						WriteMaxRowWarrning();
					}
				}
				catch(Exception e)
				{
					// Any failure while importing one collector logs the error, closes Excel with
					// the workbook, and reports the output as finished with true. It then clears
					// app so that UseData stops and the statistics import is skipped.
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);

					app.DisplayAlerts = false;
					ExcelHelper.CloseApplication(app, worksheet, workbook);
					OnOutputFinished(true);
					app = null;
					return;
				}
			}
			// The statistics sheet is imported separately after all result sheets have been
			// imported.
			ShowStatisticData();
		}

		private void WriteMaxRowWarrning()
		{
			// Row 65536 is the last row of an .xls sheet, so the message replaces the final
			// imported row.
			Excel.Range r = worksheet.get_Range("A" + MAX_ALLOWED_EXCEL_ROWS, Type.Missing);
			r.Value2 = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.maxsheetdataexceeded.text");
		}

		private void ShowStatisticData()
		{
			// Finds the statistics sheet and its source file by the localized statistics sheet
			// name. GetWorksheet falls back to sheet 1 if no sheet has that name.
			OnJobExecute(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.importstatisticfor.text")
				+ " " + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text"));

			worksheet = GetWorksheet(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text"));

			Excel.QueryTable qt = worksheet.QueryTables.Add("TEXT;" +
				filePaths[CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text")],
				worksheet.get_Range("A2", "A2"), Type.Missing);
			qt.TextFileSemicolonDelimiter = true;
			qt.Refresh(Type.Missing);

			SetStatisticsFormatsAndColors();
		}

		private void SetStatisticsFormatsAndColors()
		{
			// statisticsContent is read at keys 1 to Count, and entry i goes to row i + 1. For
			// example, entry 3 formats B4:K4. Entries without a NumberFormat leave their row
			// unchanged but still advance the row.
			int row = 2;
			for(int i = 1; i <= statisticsContent.Count; i ++)
			{
				Statistic statistic = (Statistic)statisticsContent[i];
				if(statistic.NumberFormat != null)
				{
					string numberFormat = statistic.NumberFormat;

					Excel.Range range = worksheet.get_Range("B" + row, "K" + row);
					
					range.NumberFormat = numberFormat;
				}
				row ++;
			}
		}

		private void SetNumberFormats(DataCollector dc)
		{
			int position = 1;
			// position is the 1-based index of the column in dc.Columns, and NumberConverter turns
			// it into the matching column letter. It is advanced for every column, including
			// unformatted ones, so the letters stay aligned with the imported columns.
			foreach(string column in dc.Columns)
			{
				string convertedColumn = NumberConverter.ConvertFromDecimalToAlphabetical((ulong)position);

				// Columns with no entry in Formats keep Excel's default format.
				if(dc.Formats[column] != null)
				{
					string numberFormat = dc.Formats[column].ToString();
					int rowCount = 0;
					// Data starts at row 3, so n rows end at row n + 2; for example, 100 rows
					// format X3:X102. Beyond 65536 rows the range is capped at the sheet's last
					// row.
					if(dc.Data.Count > MAX_ALLOWED_EXCEL_ROWS)
						rowCount = MAX_ALLOWED_EXCEL_ROWS;
					else
						rowCount = dc.Data.Count + 2;

					Excel.Range range = worksheet.get_Range(convertedColumn + "3", (convertedColumn + rowCount));
					
					range.NumberFormat = numberFormat;
				}
				position ++;
			}
		}

		protected override void PostExport()
		{
			// Runs under en-US culture like UseData, and the finally block restores the system
			// culture.
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			
			try
			{
				if(app != null)
				{
					// worksheet is non-null only if UseData reached the point of choosing a sheet.
					// Otherwise there is nothing to autofit.
					if(worksheet != null)
					{
						for(int i = 1; i <= workbook.Sheets.Count; i ++)
						{
							worksheet = GetWorksheet(i);
							
							// Every sheet except the one named by the localized summary sheet name
							// is autofitted.
							if(!worksheet.Name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.summarysheetname.text")))
							{
								try
								{
									// Each AutoFit call has its own empty catch, so a failure on
									// one sheet or axis does not stop the others or the save
									// below.
									worksheet.Columns.AutoFit();
								}
								catch {}
								try
								{
									worksheet.Rows.AutoFit();
								}
								catch {}
							}
						}
					}
					
					if(!sf.OpenInExcel)
					{
						// Without OpenInExcel, the workbook is saved to saveFileName and Excel is
						// closed. With OpenInExcel, Excel stays open and visible for the user.
						ExcelHelper.SaveWorkbook(workbook, saveFileName, true);
						ExcelHelper.CloseApplication(app, worksheet, workbook);
					}
				}
				
				// Clearing app in both cases means a later Kill will not close an Excel instance
				// that was handed to the user.
				app = null;
				
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
			}
		}

		/// <summary>
		/// Close Excel down in case of error
		/// </summary>
		public override void Kill()
		{
			// Closes Excel only while this instance still holds it, that is, after UseData started
			// it and before a failed import or PostExport cleared the reference.
			if(app != null)
			{
				ExcelHelper.CloseApplication(app, worksheet, workbook);
			}
			app = null;
		}

		#region Excel template handling

		#region Instance variables

		/// <summary>
		/// Static, so the entries outlive this output object and are shared by every ExcelOutput.
		/// The table maps each open repository-template workbook to its DocumentData until that
		/// workbook closes.
		/// </summary>
		private static Hashtable documentsToSaveToRepository = new Hashtable();
		/// <summary>
		/// DocumentData entries are only removed here, in SaveRepositoryDocument, when a workbook
		/// is handled.
		/// </summary>
		private static ArrayList currentlyOpenOfficeDocuments = new ArrayList();
		/// <summary>
		/// Holds each Excel application that a repository workbook was opened in. UseData adds an
		/// application only once.
		/// </summary>
		private static ArrayList applications = new ArrayList();

		#endregion

		#region Private methods

		/// <summary>
		/// Runs for any workbook closing in the Excel instance. Cancel is never set, so the close
		/// always goes ahead after the save-back dialog.
		/// </summary>
		private void ExcelApplication_WorkbookBeforeClose(COMExcel.Workbook excelWorkbook, ref bool Cancel)
		{
			if(sf.IsRepositoryTemplate)
			{
				SaveRepositoryDocument(excelWorkbook);
			}
		}

		/// <summary>
		/// Finds the closing workbook in the static table by comparing Name and FullName rather
		/// than the object reference. It saves a copy to a temporary file, asks whether to store it
		/// in the repository, and shows SaveForm if the answer is yes. The table entry is removed
		/// either way.
		/// </summary>
		private void SaveRepositoryDocument(COMExcel.Workbook excelWorkbook)
		{
			if (excelWorkbook == null)
			{
				return;
			}

			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			try
			{
				DocumentData dd = null;
				object objectToRemove = null;

				// make sure not to close anything else, so lets look at
				// the object.FullName, Name and hashcode before deciding
				// what to close
				foreach (object o in documentsToSaveToRepository.Keys)
				{
					if (o is COMExcel.Workbook)
					{
						COMExcel.Workbook excel = (COMExcel.Workbook)o;
						if (excel.Name == excelWorkbook.Name && excel.FullName == excelWorkbook.FullName)
						{
							objectToRemove = excel;
							dd = (DocumentData)documentsToSaveToRepository[excel];
							break;
						}
					}
				}
				
				// When no table entry matches, nothing is saved and nothing is removed.
				if (dd != null)
				{
					string name = excelWorkbook.Name;

					// fix file ending if not correct
					if (!RelatedDocumentHelper.IsExcelDocument(name))
					{
						// Appends ".xls" when RelatedDocumentHelper does not recognise the name as
						// an Excel document, so the temporary copy gets an Excel extension.
						name += ".xls";
					}

					// The workbook is saved to a temporary path built from its name. That copy is
					// what SaveForm receives.
					string path = FileManagement.GetTemporaryFile(name, true);

					ExcelHelper.SaveWorkbook(excelWorkbook, path);

					string message;

					// The comparison ignores case. An .xlt or .xltx template selects the question
					// text ending in "new" and the four-argument SaveForm constructor with true;
					// any other template uses the plain question and the three-argument
					// constructor.
					if(template.ToLower().EndsWith(".xlt") || template.ToLower().EndsWith(".xltx"))
					{
						message = CoreResourceHelper.Instance.GetStringValue("pmr.question.savetorepositorynew");
					}
					else
					{
						message = CoreResourceHelper.Instance.GetStringValue("pmr.question.savetorepository");
					}
					
					// OfficeHWND wraps the Excel application as the dialog owner, so the question
					// is parented to Excel's window.
					OfficeHWND win32window = new OfficeHWND();
					win32window.ExcelApplication = excelWorkbook.Application;

					DialogResult result = MessageBox.Show(win32window, message, 
						CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo,
						MessageBoxIcon.Question);

					if (result == DialogResult.Yes)
					{
						// gain focus - needs a win32 window
						win32window = new OfficeHWND();
						win32window.ExcelApplication = excelWorkbook.Application;

						try
						{
							// Loads the head DocumentData for the stored document id and folder
							// id. Any failure here or in SaveForm is logged, and the close
							// continues.
							DocumentData ddNewVersion = new Document().GetHeadDocumentData(dd.DocumentId, dd.FolderDocumentData.FolderId);
							
							SaveForm sForm;

							if(template.ToLower().EndsWith(".xlt") || template.ToLower().EndsWith(".xltx"))
							{
								sForm = new SaveForm(ddNewVersion, path, win32window, true);
							}
							else
							{
								sForm = new SaveForm(ddNewVersion, path, win32window);
							}

							sForm.ShowDialog(win32window);
						}
						catch (Exception e)
						{
							PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
							PMLogger.Instance.DebugLog(e);
						}
					}
					// The DocumentData is removed from the open-documents list whatever the user
					// answered.
					currentlyOpenOfficeDocuments.Remove(dd);
				}
				// Removing the entry means a later close of a workbook with the same names no
				// longer matches it.
				if (objectToRemove != null)
				{
					documentsToSaveToRepository.Remove(objectToRemove);
				}
			}
			finally
			{
				// Restores the system culture set before this method changed it to en-US.
				System.Threading.Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
			}
		}

		#endregion

		#endregion
	}
}
