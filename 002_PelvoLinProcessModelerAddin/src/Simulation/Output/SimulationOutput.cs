/*
 * Turns the results of a simulation run into report tables. It gathers run, process-instance,
 * activity, activity-trace, resource and statistics data into DataCollector objects, writes each
 * one to a CSV file, then hands over to a subclass for tool-specific output. DoOutput runs
 * CollectData, WriteCsvFiles, UseData and PostExport in that fixed order, raising
 * SimulationOutputEvent with a progress text before each step and OutputFinishedEvent at the end.
 * The fill methods share the column and line cursors and the running totals, so FillStatistics
 * must run after FillProcessInstanceTrace and FillActivity. Each duration is written twice: as raw
 * seconds, and as a formula dividing those seconds by 86400.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Simulation.Output;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Simulation.Util;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
  /// <summary>
  /// 
  /// <para>With this Class the Output in Microsoft Excel will be created.</para>
  /// </summary>
  public abstract class SimulationOutput
  {
    /// <summary>
    /// Percent display format for utilisation columns. The spreadsheet multiplies by 100, so a
    /// stored ratio of 0.75 shows as 75.00%.
    /// </summary>
    private const string NUMBER_FORMAT_PERCENT = "0.00%";
    /// <summary>
    /// Duration format used on the day-fraction formula cells. The brackets let hours run past 24,
    /// so 90000 seconds, or 90000/86400 = 1.0417 days, shows as 25:00:00 and not 01:00:00.
    /// </summary>
    private const string NUMBER_FORMAT_DURATION = "[hh]:mm:ss";
    /// <summary>
    /// One-decimal number format; FillStatistics uses it only for the total process duration, which
    /// is written as raw seconds.
    /// </summary>
    private const string NUMBER_FORMAT_FLOAT = "0.0";
    /// <summary>
    /// Joins a prefix to a header name, and separates integer from fraction digits in the currency
    /// format built by the constructor.
    /// </summary>
    private const string POINT_SEPARATOR = ".";
    /// <summary>
    /// Suffix for the raw-seconds column that sits next to each formatted duration column. The
    /// formula in the formatted column reads its value from this seconds column, so the pair must
    /// stay adjacent.
    /// </summary>
    private const string ADDED_SECOND = " (s)";

    /// <summary>
    /// Currency display format, built once in the constructor from the diagram's currency decimal
    /// digits and applied to every cost column of every sheet.
    /// </summary>
    private string NumberFormatCurrency;

    /// <summary>
    /// Column cursor shared by all fill methods. It is the 1-based key of a cell within a row
    /// Hashtable, so each method resets it before building a row.
    /// </summary>
    private int column = 1;
    /// <summary>
    /// Sheet row number shared by the fill methods and spliced into cell formulas such as
    /// "=F3/(24*60*60)". Data rows start at row 3, which is why it is set to 2 or 3, or derived as
    /// i + 2.
    /// </summary>
    private int line = 1;
    /// <summary>
    /// Number of activity rows written by FillActivity; activities never entered are not counted.
    /// Protected so a subclass can use it after CollectData.
    /// </summary>
    protected int activityCount;
    /// <summary>
    /// Number of trace rows produced by FillActivityTrace, counting only footprints of KPI-capable
    /// objects or timer intermediate events.
    /// </summary>
    protected int activityTraceCount;
    /// <summary>
    /// Incremented once per process instance visited by FillProcessInstanceTrace, before the row is
    /// built, so an instance whose row fails is still counted.
    /// </summary>
    protected int instanceTraceCount;
    /// <summary>
    /// Set by FillResource to the number of performer rows written; group performers are not
    /// counted.
    /// </summary>
    protected int resourceCount;
    /// <summary>
    /// Sheet names in the order the sheets are produced. The constructor fills it, and leaves out
    /// the trace sheets when the form suppresses them.
    /// </summary>
    protected ArrayList outputSheetNames = new ArrayList();
    /// <summary>
    /// DataCollector per sheet, in the order CollectData adds them. WriteCsvFiles walks it, and its
    /// count feeds NrOfBaseJobs.
    /// </summary>
    protected ArrayList outputList = new ArrayList();
    /// <summary>
    /// Holds the CSVWriter in use; after WriteCsvFiles it refers to the writer that exported the
    /// statistics sheet.
    /// </summary>
    protected CSVWriter writer;
    /// <summary>
    /// Maps each sheet name to the value returned by that sheet's CSV export. WriteCsvFiles
    /// rebuilds it, and subclasses can read it in UseData.
    /// </summary>
    protected Hashtable filePaths = new Hashtable();
    /// <summary>
    /// Prefix for simulation-computed headers. Empty unless the form asks for fully qualified
    /// names, in which case it becomes a localized feature name plus a dot.
    /// </summary>
    protected string sim = string.Empty;
    /// <summary>
    /// Prefix for headers of system-defined attributes such as KPI times and total cost; either
    /// "system." or empty.
    /// </summary>
    protected string system = string.Empty;
    /// <summary>
    /// Prefix for user-defined attribute columns on the activity and activity-trace sheets; either
    /// "user." or empty.
    /// </summary>
    protected string user = string.Empty;
    /// <summary>
    /// Prefix for headers taken from the BPMN model, such as id, name and type; either "bpmn." or
    /// empty.
    /// </summary>
    protected string bpmn = string.Empty;

    // events
    /// <summary>
    /// 
    /// <para>The Event which notifies about progress.</para>
    /// </summary>
    public delegate void SimulationOutputEventHandler(
        string message
        );
    /// <summary>
    /// 
    /// <para>The event-call.</para>
    /// </summary>
    public event SimulationOutputEventHandler SimulationOutputEvent;

    /// <summary>
    /// 
    /// <para>The Event which notifies when the output is finished.</para>
    /// </summary>
    public delegate void OutputFinishedEventHandler(
        bool withError
        );
    /// <summary>
    /// 
    /// <para>The event-call</para>
    /// </summary>
    public event OutputFinishedEventHandler OutputFinishedEvent;
    /// <summary>
    /// Fixed part of the progress job count that NrOfBaseJobs reports.
    /// </summary>
    private int collectDataJobNr = 12;
    protected SimulationForm sf;
    /// <summary>
    /// Statistics rows keyed 1 to 9 in display order, each a Statistic. FillStatistics replaces the
    /// table, and WriteCsvFiles exports it as its own sheet.
    /// </summary>
    protected Hashtable statisticsContent = new Hashtable();
    /// <summary>
    /// Flow-analyser objects from the form. The constructor passes them to ProcessData, which
    /// aggregates per flow object.
    /// </summary>
    private ICollection faObjects;
    protected ProcessData fr;
    /// <summary>
    /// Per-flow-object aggregates and the list of user-defined KPI attributes. It is built and
    /// created once in the constructor, before any fill method reads Data or UdaKpiColumns.
    /// </summary>
    private ProcessData processData;
    /// <summary>
    /// 
    /// <para>The Simulation Parameters</para>
    /// </summary>
    protected SimulationScenario scenario;
    /// <summary>
    /// Sum of TotalCost over the activities written by FillActivity; FillStatistics uses it for
    /// average and total cost.
    /// </summary>
    private double costTotalSum;
    /// <summary>
    /// Sum of TotalTime in seconds over the activities written by FillActivity; FillStatistics uses
    /// it for average and total duration.
    /// </summary>
    private double durationTotalSum;
    /// <summary>
    /// Sum of footprint counts over all instances, added in FillProcessInstanceTrace. It therefore
    /// stays at its prior value when the instance trace is suppressed.
    /// </summary>
    private int traversedActivities;

    /// <summary>
    /// 
    /// <para>The Constructor.</para>
    /// </summary>
    public SimulationOutput(
        SimulationForm sf
        )
    {
      this.sf = sf;
      // Reads how many fraction digits the diagram's currency culture uses, after UpdateCurrency
      // returns the currency object for the diagram.
      int fractionDigits = sf.Simulator.SimulationProcess.SimulationDiagram.UpdateCurrency().CultureInfo.NumberFormat.CurrencyDecimalDigits;
      // With 2 fraction digits this yields "$ #,##0.00"; with 0 it yields "$ #,##0", with no
      // point, because the separator is added only when fraction digits exist.
      NumberFormatCurrency = "$ #,##0" + (fractionDigits > 0 ? POINT_SEPARATOR : string.Empty) + new string('0', fractionDigits);

      // The FA objects and scenario are captured here, so later changes to the form's selection
      // are not seen by this output.
      faObjects = sf.GetFAObjects();
      scenario = sf.Simulator.Scenario;
      // Names are added in the same order in which CollectData builds the sheets; the instance and
      // activity trace names appear only when those traces are not suppressed.
      outputSheetNames.Clear();
      outputSheetNames.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.simulationsheetname.text"));
      if (!sf.SuppressInstanceTrace)
        outputSheetNames.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.processinstancetracesheetname.text"));
      if (!sf.SuppressActivityTrace)
        outputSheetNames.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.activitytracesheetname.text"));
      outputSheetNames.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.activitysheetname.text"));
      outputSheetNames.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcesheetname.text"));
      outputSheetNames.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text"));

      // Aggregation over the flow objects happens here, once. The fill methods only read
      // processData.Data and UdaKpiColumns, so Create must have run before DoOutput.
      processData = new ProcessData(faObjects, sf.UseFullQualified);
      processData.Create();

      // Without fully qualified output, all four prefixes keep their empty defaults and every
      // header carries its bare localized name.
      if (sf.UseFullQualified)
      {
        sim = CoreResourceHelper.Instance.GetStringValue("pm.feature.simulation") + POINT_SEPARATOR;
        user = "user.";
        system = "system.";
        bpmn = "bpmn.";
      }
    }
    /// <summary>
    /// 
    /// <para>The total number of Jobs, cause Performer-dependend output-Information.</para>
    /// </summary>
    protected abstract int NrOfSpecificJobs();
    /// <summary>
    /// 
    /// <para>The total number of Jobs.</para>
    /// </summary>
    private int NrOfBaseJobs
    {
      get
      {
        // Sum of the fixed 12, one job per collected sheet, and the subclass-specific job count.
        // Because outputList only fills in CollectData, the value read before DoOutput is smaller
        // than the one read afterwards.
        return this.collectDataJobNr + outputList.Count + NrOfSpecificJobs();
      }
    }
    /// <summary>
    /// 
    /// <para>Returns the current number of Jobs.</para>
    /// </summary>
    public int GetJobNumber(
        )
    {
      // Public accessor so the caller can size its progress display from the same count the
      // property computes.
      return NrOfBaseJobs;
    }

    /// <summary>
    /// 
    /// <para>Write the Output into the Excel File.</para>
    /// </summary>
    public void DoOutput(
        )
    {
      // Any exception from the steps below ends up in the catch, which reports the output as
      // failed and calls Kill; no later step runs after a failure.
      try
      {
        #region Gather Data
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.colectingdata.text")
            );
        // Must come first: WriteCsvFiles walks outputList and statisticsContent, which only
        // CollectData fills.
        CollectData();
        #endregion
        #region Write CSV File
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.creatingcsvfiles.text")
            );
        // Produces the files and fills filePaths before UseData runs, so the tool-specific step
        // can work from the exported data.
        WriteCsvFiles();
        #endregion
        #region Tool specific output
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.creatingoutput.text")
            );
        // Abstract step in which the subclass builds its tool-specific output from the exported
        // data.
        UseData();
        #endregion
        #region Post Actions
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.postactions.text")
            );
        // Abstract step in which the subclass performs its actions after the export.
        PostExport();
        #endregion
        #region Finish
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.outputfinished.text")
            );
        // Reports success with withError false; reached only when every step above returned
        // normally.
        OnOutputFinished(
            false
            );
        #endregion
      }
      catch (Exception ex)
      {
        // Logs the message at error level and the full exception at debug level before notifying
        // listeners.
        PMLogger.Instance.ErrorLog(
            GetType(),
            ex.Message
            );
        PMLogger.Instance.DebugLog(
            ex
            );
        // Listeners learn of the failure before Kill runs, so a subscriber can react while the
        // tool-specific process still exists.
        OnOutputFinished(
            true
            );
        // Abstract cleanup that stops the subclass's tool-specific process after a failed output.
        Kill();
      }
    }
    /// <summary>
    /// 
    /// <para>Use data from CSV File and collect data on fly.</para>
    /// </summary>
    protected abstract void UseData();
    /// <summary>
    /// 
    /// <para>Perform tool-specific post export actions.</para>
    /// </summary>
    protected abstract void PostExport();
    /// <summary>
    /// 
    /// <para>Kills the tool-specific process.</para>
    /// </summary>
    public abstract void Kill();

    /// <summary>
    /// 
    /// <para>Collect data  from the simulation Object.</para>
    /// </summary>
    private void CollectData(
        )
    {
      // Any failure in a fill method is logged, shown to the user in a message box, and turned
      // into a new exception, so DoOutput's catch still reports a failed output.
      try
      {
        // Cleared so a repeated call does not append sheets to an earlier run's list.
        outputList.Clear();
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.preparesimulation.text")
            );
        // The run and process summary sheet is always built first and is always present.
        outputList.Add(
            FillSimulationAndProcessData()
            );
        // Suppressed traces still raise a progress message, a "skipping" text, so the number of
        // messages stays the same whether or not the trace is built.
        if (!sf.SuppressInstanceTrace)
        {
          OnJobExecute(
              CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.preprareinstancetrace.text")
              );
          outputList.Add(
              FillProcessInstanceTrace()
              );
        }
        else
        {
          OnJobExecute(
              CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.skippinginstancetrace.text")
              );
        }
        // The activity trace sheet is built, and its collector appended, only when the form does
        // not suppress it.
        if (!sf.SuppressActivityTrace)
        {
          OnJobExecute(
              CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.prepareactivitytrace.text")
              );
          outputList.Add(
              FillActivityTrace()
              );
        }
        else
        {
          OnJobExecute(
              CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.skippingactivitytrace.text")
              );
        }
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.preprareactivity.text")
            );
        // Also sets costTotalSum, durationTotalSum and activityCount, which FillStatistics reads
        // two steps later.
        outputList.Add(
            FillActivity()
            );
        // The resource sheet exists only when the simulator used resources; with resources off,
        // outputList has no resource collector.
        if (sf.Simulator.UseResources)
        {
          OnJobExecute(
              CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.prepareresource.text")
              );
          outputList.Add(
              FillResource()
              );
        }
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.preparestatistic.text")
            );
        // Statistics are kept apart from outputList in statisticsContent, because WriteCsvFiles
        // exports them through a different CSVWriter constructor and ExportStatistics.
        FillStatistics();
      }
      catch (Exception ex)
      {
        PMLogger.Instance.ErrorLog(
            GetType(),
            ex.Message
            );
        PMLogger.Instance.DebugLog(
            ex
            );
        PMLogger.Instance.InfoLog(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.erroronfilling.text")
            );
        PMLogger.Instance.ErrorLog(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.erroronfilling.text") + ". " + ex.Message
            );
        MessageBox.Show(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.erroronfilling.text") + ". " + ex.Message
            );
        // The rethrown exception has no message; the details were already logged and shown above.
        throw new Exception();
      }
    }
    /// <summary>
    /// 
    /// <para>Create CSV Files.</para>
    /// </summary>
    private void WriteCsvFiles(
        )
    {
      // Cleared first, because Hashtable.Add throws on a sheet name already present from a
      // previous run.
      filePaths.Clear();
      // Sheets are exported in outputList order, with one progress message per sheet.
      foreach (DataCollector dc in outputList)
      {
        OnJobExecute(
            CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.writingcsvfor.text") + " " + dc.SheetName
            );
        // A fresh writer per sheet, configured by the form's OutputInExcel flag.
        writer = new CSVWriter(
            dc,
            sf.OutputInExcel
            );
        // Keyed by sheet name, so sheet names must be distinct across outputList and the
        // statistics sheet.
        filePaths.Add(
            dc.SheetName,
            writer.ExportSheet()
            );
      }
      // The statistics table takes a separate path: the writer is built from a name and the
      // Hashtable, and exported with ExportStatistics.
      writer = new CSVWriter(
          CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text"),
          statisticsContent);
      filePaths.Add(
          CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.statisticssheetname.text"),
          writer.ExportStatistics()
          );
    }
    #region filling sheets
    /// <summary>
    /// 
    /// <para>Fill Sim and Process Info.</para>
    /// </summary>
    private DataCollector FillSimulationAndProcessData(
        )
    {
      // Resets the shared cursors. The header loop below advances column from 1, so the first data
      // cell key continues after the 16 header cells, giving keys 1 to 49.
      column = 1;
      line = 1;
      // Single-row summary sheet: the first 16 columns hold run and process metadata, the next 33
      // hold sums, means and maxima per instance.
      DataCollector dc = new DataCollector();
      dc.HeaderColorIndex = 22;
      dc.SheetName = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.simulationsheetname.text");

      // Header texts are the localized attribute names of the diagram, prefixed with bpmn. when
      // names are fully qualified.
      string processId = bpmn + sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Id").LocalizedName;
      string processName = bpmn + sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Name").LocalizedName;
      string processAuthor = bpmn + sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Author").LocalizedName;
      string processVersion = bpmn + sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Version").LocalizedName;
      // The revision header is taken from the system-defined attribute type, unlike the other
      // headers, which are looked up on the diagram by name.
      string processRevission = bpmn + SystemDefinedAttribute.LocalizedNameByType(SystemDefinedAttribute.AttributeType.Revision);
      string processCreationDate = bpmn + sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("CreationDate").LocalizedName;
      string processModificationDate = bpmn + sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("ModificationDate").LocalizedName;
      string processStatus = bpmn + CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.status");

      #region Header
      ArrayList clientContent = new ArrayList();
      // Each DictionaryEntry pairs a header text, the key, with its cell value; the list order
      // fixes the column order, A for the report name through P for the modification date.
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.name.text")), GetDefaultReportName()));
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.creationdatetime.text")), System.DateTime.Now.ToString()));
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.startdatetime.text")), sf.Simulator.Clock.StartDateTime.ToString()));
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.enddatetime.text")), sf.Simulator.Clock.ActualDateTime.ToString()));
      // Simulated time span in seconds, taken as the clock's actual time minus its start time.
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.timelength.text")), (sf.Simulator.Clock.ActualDateTime - sf.Simulator.Clock.StartDateTime).TotalSeconds));
      // The cast requires the simulator clock to be a RealTimeClock; any other clock type throws
      // InvalidCastException here, which CollectData reports as a filling error.
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.elapsedcputime.text")), ((RealTimeClock)sf.Simulator.Clock).RealTimeSeconds));
      // Column G holds the started instance count and column H the finished instance count. The
      // mean formulas further down divide by H.
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pistarted.text")), sf.Simulator.PIFactory.NumberOfStartedPIs));
      clientContent.Add(new System.Collections.DictionaryEntry(sim + string.Format(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pifinished.text")), sf.Simulator.PIFactory.NumberOfFinishedPIs));
      // Diagram attribute objects themselves are stored as cell values, so their rendered text
      // depends on how the writer converts them.
      clientContent.Add(new System.Collections.DictionaryEntry(processId, sf.Simulator.SimulationProcess.SimulationDiagram.GetId()));
      clientContent.Add(new System.Collections.DictionaryEntry(processName, sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Name")));
      clientContent.Add(new System.Collections.DictionaryEntry(processAuthor, sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Author")));
      clientContent.Add(new System.Collections.DictionaryEntry(processVersion, sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("Version")));
      // Falls back to the localized "no revision" text when the diagram has no revision attribute,
      // and otherwise uses its string form.
      string revisionString = CoreResourceHelper.Instance.GetStringValue("pm.no.revision");
      object revObject = sf.Simulator.SimulationProcess.SimulationDiagram.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Revision);
      if (revObject != null)
      {
        revisionString = Convert.ToString(revObject);
      }
      clientContent.Add(new System.Collections.DictionaryEntry(processRevission, revisionString));
      clientContent.Add(new System.Collections.DictionaryEntry(processStatus, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.status.created")));
      clientContent.Add(new System.Collections.DictionaryEntry(processCreationDate, sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("CreationDate")));
      clientContent.Add(new System.Collections.DictionaryEntry(processModificationDate, sf.Simulator.SimulationProcess.SimulationDiagram.GetAttributeByName("ModificationDate")));

      // Row keyed by 1-based column number; the header loop gives the 16 metadata values keys 1 to
      // 16, A to P, and leaves column at 17.
      Hashtable actual = new Hashtable();
      foreach (System.Collections.DictionaryEntry de in clientContent)
      {
        // Formats is keyed by the header text, so duplicate header texts within a sheet would
        // collide; metadata columns get no number format.
        dc.Columns.Add(Convert.ToString(de.Key));
        dc.Formats.Add(Convert.ToString(de.Key), null);
        actual.Add(column++, de.Value);
      }
      #endregion

      #region Realtime Infos
      // Headers of the 33 statistic columns, Q to AW, in three blocks of 11: sums, then means,
      // then maxima. The formats table records which of them are durations or currency.
      ArrayList realTimeData = new ArrayList();
      Hashtable formats = new Hashtable();
      // cycle time
      realTimeData.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"));
      // Only the formatted duration column gets a Duration entry; its seconds twin, added next
      // with the suffix, stays unformatted.
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"), AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime") + ADDED_SECOND);
      // KPI active time
      realTimeData.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      // KPI wait time
      realTimeData.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      // resource wait time
      realTimeData.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      // total cost
      realTimeData.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      realTimeData.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      // resource cost
      realTimeData.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      // mean col
      string tmp = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.mean") + " ";
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"), AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime") + ADDED_SECOND);
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      // max col
      tmp = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.max") + " ";
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"), AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime") + ADDED_SECOND);
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      realTimeData.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      realTimeData.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      // Translates each recorded format type into its number format string: currency, percent or
      // duration. A header with no entry, such as a seconds column, keeps a null format.
      foreach (string s in realTimeData)
      {
        dc.Columns.Add(s);
        dc.Formats.Add(s, null);
        if (formats.ContainsKey(s))
        {
          if (formats[s].ToString() == AttributeFormat.FormatType.Currency.ToString())
            dc.Formats[s] = this.NumberFormatCurrency;
          else if (formats[s].ToString() == AttributeFormat.FormatType.Percent.ToString())
            dc.Formats[s] = NUMBER_FORMAT_PERCENT;
          else if (formats[s].ToString() == AttributeFormat.FormatType.Duration.ToString())
            dc.Formats[s] = NUMBER_FORMAT_DURATION;
        }
      }

      // Divisor for the means: the factory's count of finished instances, the same figure written
      // to column H.
      int piCount = sf.Simulator.PIFactory.NumberOfFinishedPIs;
      double pimSeconds = 0;
      double pimResourceSeconds = 0;
      double pimKPISeconds = 0;
      double pimResourceWaitSeconds = 0;
      double pimCost = 0;
      double pimResourceCost = 0;
      double pimKPICost = 0;
      double maxSeconds = 0;
      double maxResourceSeconds = 0;
      double maxKPISeconds = 0;
      double maxKPIWaitSeconds = 0;
      double maxCost = 0;
      double maxResourceCost = 0;
      double maxKPICost = 0;
      // One pass over the finished instances accumulates the sums and maxima for all seven
      // measures.
      foreach (SimulationPI pi in sf.Simulator.FinishedPIs)
      {
        pimSeconds += pi.CycleTime.TotalSeconds;
        pimResourceSeconds += pi.KPIActiveTime.TotalSeconds;
        pimKPISeconds += pi.KPIWaitTime.TotalSeconds;
        pimResourceWaitSeconds += pi.ResourceWaitTime.TotalSeconds;
        pimCost += pi.TotalCost;
        pimResourceCost += pi.KPICost;
        pimKPICost += pi.ResourceCost;
        // Maxima start at 0, so with no finished instances or only non-positive values the max
        // columns stay 0.
        if (pi.CycleTime.TotalSeconds > maxSeconds)
          maxSeconds = pi.CycleTime.TotalSeconds;
        if (pi.KPIActiveTime.TotalSeconds > maxResourceSeconds)
          maxResourceSeconds = pi.KPIActiveTime.TotalSeconds;
        if (pi.KPIWaitTime.TotalSeconds > maxKPISeconds)
          maxKPISeconds = pi.KPIWaitTime.TotalSeconds;
        if (pi.ResourceWaitTime.TotalSeconds > maxKPIWaitSeconds)
          maxKPIWaitSeconds = pi.ResourceWaitTime.TotalSeconds;
        if (pi.TotalCost > maxCost)
          maxCost = pi.TotalCost;
        if (pi.KPICost > maxResourceCost)
          maxResourceCost = pi.KPICost;
        if (pi.ResourceCost > maxKPICost)
          maxKPICost = pi.ResourceCost;
      }
      double meanSeconds = 0;
      double meanResourceSeconds = 0;
      double meanKPISeconds = 0;
      double meanResourceWaitSeconds = 0;
      double meanCost = 0;
      double meanResourceCost = 0;
      double meanKPICost = 0;
      // Means stay 0 when no instance finished, which avoids dividing by zero. Example: 3 finished
      // instances with cycle times summing to 900 s give a mean of 300 s.
      if (piCount > 0)
      {
        if (pimSeconds > 0)
          meanSeconds = pimSeconds / piCount;
        if (pimResourceSeconds > 0)
          meanResourceSeconds = pimResourceSeconds / piCount;
        if (pimKPISeconds > 0)
          meanKPISeconds = pimKPISeconds / piCount;
        if (pimResourceWaitSeconds > 0)
          meanResourceWaitSeconds = pimResourceWaitSeconds / piCount;
        if (pimCost > 0)
          meanCost = pimCost / piCount;
        if (pimResourceCost > 0)
          meanResourceCost = pimResourceCost / piCount;
        if (pimKPICost > 0)
          meanKPICost = pimKPICost / piCount;
      }
      // The one data row lands on sheet row 3, so every formula below addresses row 3. Moving that
      // row means changing this value.
      line = 3;
      // Column Q: converts the seconds in R to a day fraction for the [hh]:mm:ss format. Example:
      // R3 = 5400 gives 0.0625, shown as 01:30:00. The value added next is R.
      actual.Add(column++, "=R" + line + "/(24*60*60)");
      actual.Add(column++, pimSeconds);
      actual.Add(column++, "=T" + line + "/(24*60*60)");

      // Columns T to AA: the remaining sums. T, V and X are the seconds behind the duration
      // formulas in S, U and W.
      actual.Add(column++, pimResourceSeconds);
      actual.Add(column++, "=V" + line + "/(24*60*60)");
      actual.Add(column++, pimKPISeconds);
      actual.Add(column++, "=X" + line + "/(24*60*60)");
      actual.Add(column++, pimResourceWaitSeconds);
      actual.Add(column++, pimCost);
      actual.Add(column++, pimResourceCost);
      actual.Add(column++, pimKPICost);
      // Column AB recomputes the mean cycle time in the sheet itself: sum in R divided by finished
      // count in H, then by 86400. Example: R3 = 900 and H3 = 3 give 300 s, shown as 00:05:00.
      actual.Add(column++, "=(R" + line + "/H" + line + ")/(24*60*60)");
      // Column AC holds the mean computed in code, which agrees with the formula in AB as long as
      // H equals piCount.
      actual.Add(column++, meanSeconds);
      actual.Add(column++, "=(T" + line + "/H" + line + ")/(24*60*60)");

      actual.Add(column++, meanResourceSeconds);
      actual.Add(column++, "=(V" + line + "/H" + line + ")/(24*60*60)");
      actual.Add(column++, meanKPISeconds);
      actual.Add(column++, "=(X" + line + "/H" + line + ")/(24*60*60)");
      actual.Add(column++, meanResourceWaitSeconds);
      actual.Add(column++, meanCost);
      actual.Add(column++, meanResourceCost);
      actual.Add(column++, meanKPICost);
      // Max block, AM to AW: AM, AO, AQ and AS convert the seconds in AN, AP, AR and AT.
      actual.Add(column++, "=AN" + line + "/(24*60*60)");
      actual.Add(column++, maxSeconds);
      actual.Add(column++, "=AP" + line + "/(24*60*60)");
      actual.Add(column++, maxResourceSeconds);
      actual.Add(column++, "=AR" + line + "/(24*60*60)");
      actual.Add(column++, maxKPISeconds);
      actual.Add(column++, "=AT" + line + "/(24*60*60)");
      actual.Add(column++, maxKPIWaitSeconds);
      actual.Add(column++, maxCost);
      actual.Add(column++, maxResourceCost);
      actual.Add(column++, maxKPICost);
      // The whole sheet is this single row, under key 1.
      dc.Data.Add(1, actual);
      #endregion
      return dc;
    }
    private string GetDefaultReportName(
        )
    {
      // The counter is fixed at 1, so the result is always the localized default simulation name
      // followed by "_1".
      int fileCount = 1;
      string fileName = CoreResourceHelper.Instance.GetStringValue("pm.simulation.default.simulation.name");
      return fileName + '_' + fileCount;
    }
    private DataCollector FillProcessInstanceTrace(
        )
    {
      // Instance trace columns A to R: number, activity count, start, end, then duration pairs
      // (formatted, seconds), three cost columns, and the state text.
      ArrayList header = new ArrayList();
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pitrace.nr"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pitrace.activities"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pitrace.start"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pitrace.end"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime") + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime") + ADDED_SECOND);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state"));

      DataCollector dc = new DataCollector();
      dc.HeaderColorIndex = 19;
      dc.SheetName = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.processinstancetracesheetname.text");
      foreach (string header1 in header)
      {
        dc.Columns.Add(header1);
        dc.Formats.Add(header1, null);
      }
      // Only the formatted duration columns and the three cost columns get formats. Seconds
      // columns, counts and state stay null.
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.cycletime")] = NUMBER_FORMAT_DURATION;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime")] = NUMBER_FORMAT_DURATION;
      dc.Formats[system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName] = NUMBER_FORMAT_DURATION;
      dc.Formats[system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName] = NUMBER_FORMAT_DURATION;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime")] = NUMBER_FORMAT_DURATION;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost")] = this.NumberFormatCurrency;
      dc.Formats[system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost")] = this.NumberFormatCurrency;

      // i is the Data key, counting only rows added successfully; line starts at 2 so the first
      // instance writes to sheet row 3.
      int i = 1;
      column = 1;
      line = 2;
      // Covers every simulation instance from the form, not only finished ones; the state column
      // tells them apart.
      foreach (SimulationPI pi in sf.GetAllSimulationPIs())
      {
        column = 1;
        line++;
        // Counted before the row is built, so an instance whose row throws is still included in
        // instanceTraceCount.
        instanceTraceCount++;
        try
        {
          Hashtable actual = new Hashtable();
          // Column 1 is added with the current value and each later cell uses ++column, so the
          // keys run 1 to 18 without gaps.
          actual.Add(column, pi.Id);
          actual.Add(++column, pi.FootPrints.Count);
          // Adds this instance's footprint count to the total that FillStatistics reports as
          // traversed activities.
          traversedActivities += pi.FootPrints.Count;
          actual.Add(++column, pi.StartTime.ToString());
          // An instance with no end time carries DateTime.MaxValue. Its end cell is left out and
          // only the column is advanced, keeping the later cells in their columns.
          if (pi.EndTime != DateTime.MaxValue)
          {
            actual.Add(++column, pi.EndTime.ToString());
          }
          else
            column++;
          // Column E turns the cycle seconds in F into a day fraction.
          actual.Add(++column, "=F" + line + "/(24*60*60)");
          actual.Add(++column, pi.CycleTime.TotalSeconds);
          // Column G adds the three formatted durations I, K and M, which are already day
          // fractions, rather than converting the total seconds in H.
          actual.Add(++column, "=I" + line + "+K" + line + "+M" + line);
          actual.Add(++column, pi.TotalTime.TotalSeconds);
          actual.Add(++column, "=J" + line + "/(24*60*60)");
          actual.Add(++column, pi.KPIActiveTime.TotalSeconds);
          actual.Add(++column, "=L" + line + "/(24*60*60)");
          actual.Add(++column, pi.KPIWaitTime.TotalSeconds);
          actual.Add(++column, "=N" + line + "/(24*60*60)");
          actual.Add(++column, pi.ResourceWaitTime.TotalSeconds);
          actual.Add(++column, pi.TotalCost);
          actual.Add(++column, pi.KPICost);
          actual.Add(++column, pi.ResourceCost);
          // Any state other than finished, terminated or aborted writes an empty state cell.
          string state = string.Empty;
          if (pi.PIState == SimulationPI.State.Finished)
            state = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.finished");
          else if (pi.PIState == SimulationPI.State.Terminated)
            state = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.terminated");
          else if (pi.PIState == SimulationPI.State.Aborted)
            state = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.aborted");
          actual.Add(++column, state);
          // Added only when the whole row was built; i does not advance on failure, so the Data
          // keys stay consecutive.
          dc.Data.Add(i++, actual);
        }
        catch (Exception ex)
        {
          // A failing instance is logged and skipped; the trace continues with the next instance
          // instead of stopping the output.
          PMLogger.Instance.ErrorLog(
              GetType(),
              ex.Message
              );
          PMLogger.Instance.DebugLog(
              ex
              );
          continue;
        }
      }
      return dc;
    }
    private DataCollector FillActivity(
        )
    {
      // Activity sheet columns: A to C model data, D resource, E to G footprint counts, H to R
      // totals, S to AC means, AD to AN maxima, then one column per user-defined KPI attribute
      // from AO onward.
      column = 1;
      ArrayList header = new ArrayList();
      Hashtable formats = new Hashtable();
      header.Add(bpmn + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.id"));
      header.Add(bpmn + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.name"));
      header.Add(bpmn + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.type"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.count"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.finished"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.notfinished"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime") + ADDED_SECOND);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      // mean col
      string tmp = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.mean") + " ";
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime") + ADDED_SECOND);
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      // max col
      tmp = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.max") + " ";
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime") + ADDED_SECOND);
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      header.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + tmp + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      header.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + tmp + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      // Tracks, per attribute name, the highest suffix used, so equal names get distinct headers.
      // Example: two attributes named X give "<prefix> X" and "<prefix> X_1", and a third gives
      // "<prefix> X_2".
      Hashtable udaKpiHashtable = new Hashtable();
      foreach (ProcessData.SimpleUDA simple in processData.UdaKpiColumns)
      {
        string headerName = user + CoreResourceHelper.Instance.GetStringValue("pm.simulation.total.text") + " " + simple.Name;
        if (!header.Contains(headerName))
        {
          header.Add(headerName);
          udaKpiHashtable.Add(simple.Name, 0);
          // The attribute's own type string is recorded as its format, so currency, percent or
          // duration attributes get matching number formats below.
          formats.Add(headerName, simple.Type);
        }
        else
        {
          int nextUnit = Convert.ToInt32(udaKpiHashtable[simple.Name]);
          nextUnit++;
          header.Add(headerName + "_" + nextUnit);
          formats.Add(headerName + "_" + nextUnit, simple.Type);
          udaKpiHashtable[simple.Name] = nextUnit;
        }
      }

      DataCollector dc = new DataCollector();
      dc.HeaderColorIndex = 45;
      dc.SheetName = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.activitysheetname.text");
      foreach (string header1 in header)
      {
        dc.Columns.Add(header1);
        dc.Formats.Add(header1, null);
        if (formats.ContainsKey(header1))
        {
          if (formats[header1].ToString() == AttributeFormat.FormatType.Currency.ToString())
            dc.Formats[header1] = this.NumberFormatCurrency;
          else if (formats[header1].ToString() == AttributeFormat.FormatType.Percent.ToString())
            dc.Formats[header1] = NUMBER_FORMAT_PERCENT;
          else if (formats[header1].ToString() == AttributeFormat.FormatType.Duration.ToString())
            dc.Formats[header1] = NUMBER_FORMAT_DURATION;
        }
        // Only counts the headers; the row loop resets column before use.
        column++;
      }

      int i = 1;

      // One row per flow object that was entered at least once; i counts written rows only, so
      // line = i + 2 stays in step with the sheet row.
      foreach (FlowObjectData fo in processData.Data)
      {
        column = 1;
        Hashtable actual = new Hashtable();
        try
        {
          actual.Add(column, fo.ActivityId);
          // The name is wrapped in double quotes so it is written as a single quoted field.
          actual.Add(++column, "\"" + fo.Name + "\"");
          actual.Add(++column, fo.ActivityType);
          // Flow objects with zero footprints are left out. The continue skips dc.Data.Add and
          // i++, so no empty row and no gap in row numbers.
          if (fo.NumberOfFootPrints == 0)
          {
            continue;//Ignore activities, which were never entered
          }
          line = i + 2;
          // A performer name is shown only when resources are in use, the object has a performer,
          // and it is a BPMNActivity; otherwise the localized "none" text is used.
          if (sf.Simulator.UseResources && fo.Performer != null && fo.FlowObject is BPMNActivity)
            actual.Add(++column, fo.Performer.ToString(true));
          else
            actual.Add(++column, CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.none"));
          actual.Add(++column, fo.NumberOfFootPrints);
          actual.Add(++column, fo.NumberOfFinishedFootPrints);
          actual.Add(++column, fo.NumberOfNotFinishedFootPrints);
          actual.Add(++column, "=J" + line + "+L" + line + "+N" + line);
          actual.Add(++column, fo.TotalTime.TotalSeconds);
          actual.Add(++column, "=K" + line + "/(24*60*60)");
          actual.Add(++column, fo.KPIActiveTime.TotalSeconds);
          actual.Add(++column, "=M" + line + "/(24*60*60)");
          actual.Add(++column, fo.KPIWaitTime.TotalSeconds);
          actual.Add(++column, "=O" + line + "/(24*60*60)");
          actual.Add(++column, fo.ResourceWaitTime.TotalSeconds);
          actual.Add(++column, fo.TotalCost);
          actual.Add(++column, fo.KPICost);
          actual.Add(++column, fo.ResourceCost);
          actual.Add(++column,
              "=(I" + line + "/E" + line + ")/(24*60*60)");
          // Column T holds the mean seconds computed by FlowObjectData, next to the sheet-side
          // formula in S.
          actual.Add(++column, fo.MeanTotalTime.TotalSeconds);
          actual.Add(++column,
              "=(K" + line + "/E" + line + ")/(24*60*60)");
          actual.Add(++column, fo.MeanKPIActiveTime.TotalSeconds);
          actual.Add(++column, "=(M" + line + "/E" + line + ")/(24*60*60)");
          actual.Add(++column, fo.MeanKPIWaitTime.TotalSeconds);
          actual.Add(++column, "=(O" + line + "/E" + line + ")/(24*60*60)");
          actual.Add(++column, fo.MeanResourceWaitTime.TotalSeconds);
          actual.Add(++column, fo.MeanTotalCost);
          actual.Add(++column, fo.MeanKPICost);
          actual.Add(++column, fo.MeanResourceCost);
          // Max block: AD, AF, AH and AJ convert the maximum seconds held in AE, AG, AI and AK.
          actual.Add(++column, "=AE" + line + "/(24*60*60)");
          actual.Add(++column, fo.MaxTotalTime.TotalSeconds);
          actual.Add(++column, "=AG" + line + "/(24*60*60)");
          actual.Add(++column, fo.MaxKPIActiveTime.TotalSeconds);
          actual.Add(++column, "=AI" + line + "/(24*60*60)");
          actual.Add(++column, fo.MaxKPIWaitTime.TotalSeconds);
          actual.Add(++column, "=AK" + line + "/(24*60*60)");
          actual.Add(++column, fo.MaxResourceWaitTime.TotalSeconds);
          actual.Add(++column, fo.MaxTotalCost);
          actual.Add(++column, fo.MaxKPICost);
          actual.Add(++column, fo.MaxResourceCost);
          // Only activities that get a row contribute to these totals and to activityCount.
          costTotalSum += fo.TotalCost;
          durationTotalSum += fo.TotalTime.TotalSeconds;
          activityCount++;
          // One cell per user-defined KPI attribute, in the same order as the headers built above,
          // so each value lands under its header.
          foreach (ProcessData.SimpleUDA simpleUDA in processData.UdaKpiColumns)
          {
            // The attribute's value is multiplied by the number of times the activity was entered.
            // Example: a value of 30 on an activity entered 4 times gives 120. Missing or
            // mismatched attributes contribute 0.
            double addSeconds = Convert.ToDouble(this.GetUdaValue(fo.FlowObject, simpleUDA)) * fo.NumberOfFootPrints;
            if (simpleUDA.Type == AttributeFormat.FormatType.Duration.ToString())
              actual.Add(++column, DateTimeUtil.SecondsToString(addSeconds));
            else
              actual.Add(++column, addSeconds);
          }
        }
        catch (Exception ex)
        {
          PMLogger.Instance.ErrorLog(
              GetType(),
              ex.Message
              );
          PMLogger.Instance.DebugLog(
              ex
              );
          // Unlike the instance trace, one failing activity aborts the whole sheet. The rethrown
          // exception keeps only the message and reaches CollectData's handler.
          throw new Exception(ex.Message);
        }
        dc.Data.Add(i++, actual);
      }
      return dc;
    }
    private DataCollector FillActivityTrace(
        )
    {
      ArrayList header = new ArrayList();
      Hashtable formats = new Hashtable();
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.pitrace.nr"));
      header.Add(bpmn + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.id"));
      header.Add(bpmn + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.name"));
      header.Add(bpmn + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.type"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.processingstart"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.processingend"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totaltime") + ADDED_SECOND);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIActiveTime).LocalizedName + ADDED_SECOND);
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName, AttributeFormat.FormatType.Duration.ToString());
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.KPIWaitTime).LocalizedName + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime"), AttributeFormat.FormatType.Duration.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcewaittime") + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalcost"), AttributeFormat.FormatType.Currency.ToString());
      header.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName);
      formats.Add(system + new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.TotalCost).LocalizedName, AttributeFormat.FormatType.Currency.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"));
      formats.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcecost"), AttributeFormat.FormatType.Currency.ToString());
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state"));
      // 19 fixed headers, so headerCount is 20: the 1-based column of the first user-defined
      // attribute column, captured before those headers are added.
      int headerCount = header.Count + 1;
      Hashtable udaKpiHashtable = new Hashtable();
      foreach (ProcessData.SimpleUDA simpleUDA in processData.UdaKpiColumns)
      {
        // Trace headers use the bare attribute name with the user prefix, not the total-text
        // prefix used on the activity sheet; duplicates get _1, _2 suffixes as there.
        string headerName = user + simpleUDA.Name;
        if (!header.Contains(headerName))
        {
          header.Add(headerName);
          udaKpiHashtable.Add(simpleUDA.Name, 0);
          formats.Add(headerName, simpleUDA.Type);
        }
        else
        {
          int nextUnit = Convert.ToInt32(udaKpiHashtable[simpleUDA.Name]);
          nextUnit++;
          header.Add(headerName + "_" + nextUnit);
          formats.Add(headerName + "_" + nextUnit, simpleUDA.Type);
          udaKpiHashtable[simpleUDA.Name] = nextUnit;
        }
      }
      DataCollector dc = new DataCollector();
      dc.HeaderColorIndex = 43;
      dc.SheetName = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.activitytracesheetname.text");
      // Starts at 0 and advances before each header, so after the loop column equals the number of
      // headers.
      column = 0;
      foreach (string header1 in header)
      {
        column++;
        dc.Columns.Add(header1);
        dc.Formats.Add(header1, null);
        if (formats.ContainsKey(header1))
        {
          if (formats[header1].ToString() == AttributeFormat.FormatType.Currency.ToString())
            dc.Formats[header1] = this.NumberFormatCurrency;
          else if (formats[header1].ToString() == AttributeFormat.FormatType.Percent.ToString())
            dc.Formats[header1] = NUMBER_FORMAT_PERCENT;
          else if (formats[header1].ToString() == AttributeFormat.FormatType.Duration.ToString())
            dc.Formats[header1] = NUMBER_FORMAT_DURATION;
        }
      }
      int i = 1;
      // One row per footprint of every instance, in instance order, then footprint order.
      foreach (SimulationPI pi in sf.GetAllSimulationPIs())
      {
        foreach (SimulationTokenData st in pi.FootPrints)
        {
          column = 1;
          Hashtable actual = new Hashtable();
          BPMNFlowObject bpmnFlowObject = st.FAObject.GetBPMNFlowObject();
          // Only footprints of objects that can carry KPIs, or of timer intermediate events,
          // become rows; other footprints are skipped without using a row number.
          if (bpmnFlowObject.CanHaveKPIs || (bpmnFlowObject is BPMNIntermediateEvent && ((BPMNEvent)((BPMNIntermediateEvent)bpmnFlowObject)).IsEventTypeTimer))
          {
            activityTraceCount++;
            // Cells use column++ starting from 1, so the fixed part fills keys 1 to 19, A to S.
            actual.Add(column++, pi.Id);
            actual.Add(column++, bpmnFlowObject.GetAttributeByName("Id").ToString());
            actual.Add(column++, "\"" + bpmnFlowObject.DisplayTextWithNumber + "\"");
            actual.Add(column++, bpmnFlowObject.LocalizedName);
            if (sf.Simulator.UseResources && st.Performer != null)
              actual.Add(column++, st.Performer.ToString(true));
            else
              actual.Add(column++, CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.none"));
            actual.Add(column++, st.StartTime.ToString());
            actual.Add(column++, st.EndTime.ToString());
            // Row number for the formulas, computed from i, which counts only rows written. The
            // first qualifying footprint is sheet row 3.
            int line1 = i + 2;
            actual.Add(column++,
                "=J" + line1 + "+L" + line1 + "+N" + line1);
            actual.Add(column++, st.TotalTime.TotalSeconds);
            actual.Add(column++, "=K" + line1 + "/(24*60*60)");
            actual.Add(column++, st.KPIActiveTime.TotalSeconds);
            actual.Add(column++, "=M" + line1 + "/(24*60*60)");
            actual.Add(column++, st.KPIWaitTime.TotalSeconds);
            actual.Add(column++, "=O" + line1 + "/(24*60*60)");
            actual.Add(column++, st.ResourceWaitTime.TotalSeconds);
            actual.Add(column++, st.TotalCost);
            actual.Add(column++, st.KPICost);
            // The resource cost cell is the sum of the use-based and time-based cost of this
            // footprint.
            actual.Add(column++, st.UseBasedCost + st.TimeBasedCost);
            // Terminated, aborted and exception tokens get their own texts; every other token
            // state is reported as finished.
            if (st.TokenState == SimulationToken.State.Terminated)
              actual.Add(column++, CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.terminated"));
            else if (st.TokenState == SimulationToken.State.Aborted)
              actual.Add(column++, CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.aborted"));
            else if (st.TokenState == SimulationToken.State.Exception)
              actual.Add(column++, CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.exception"));
            else
              actual.Add(column++, CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.state.finished"));
            // Already 20 after the fixed 19 cells; setting it again ties the attribute cells to
            // headerCount.
            column = headerCount;
            foreach (ProcessData.SimpleUDA simpleUDA in processData.UdaKpiColumns)
            {
              // The raw value, or "0" from GetUdaValue. Unlike the activity sheet, it is not
              // multiplied by a count, because each row is a single pass through the object.
              string value = this.GetUdaValue(bpmnFlowObject, simpleUDA);
              if (simpleUDA.Type == AttributeFormat.FormatType.Duration.ToString())
                value = DateTimeUtil.SecondsToString(Convert.ToDouble(value));
              actual.Add(column++, value);
            }
            dc.Data.Add(i++, actual);
          }
        }
      }
      return dc;
    }
    private DataCollector FillResource(
        )
    {
      // Resource columns A to S: identity, capacity and usage counts, theoretical and actual
      // working time as formatted/seconds pairs, utilisation, then cost figures.
      ArrayList header = new ArrayList();
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.id"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.name"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.desc"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.ishuman"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.resourcenumbers"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.activitynumbers"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workinghours.week"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workingduration.theoretic"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workingduration.theoretic") + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workingduration.actual"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workingduration.actual") + ADDED_SECOND);
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.utilratio"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.costperhour"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.costperuse"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.totalcost"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.timebasedcost"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.usebasedcost"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.timebasedcost.perinstance"));
      header.Add(sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.totalwage.perinstance"));

      DataCollector dc = new DataCollector();
      dc.HeaderColorIndex = 43;
      dc.SheetName = CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resourcesheetname.text");
      foreach (string header1 in header)
      {
        dc.Columns.Add(header1);
        dc.Formats.Add(header1, null);
      }
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workingduration.theoretic")] = NUMBER_FORMAT_DURATION;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.workingduration.actual")] = NUMBER_FORMAT_DURATION;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.utilratio")] = NUMBER_FORMAT_PERCENT;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.costperhour")] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.costperuse")] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.totalcost")] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.timebasedcost")] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.usebasedcost")] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.timebasedcost.perinstance")] = this.NumberFormatCurrency;
      dc.Formats[sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.resource.totalwage.perinstance")] = this.NumberFormatCurrency;

      int i = 1;
      // Iterates the scenario's performers with their capacity entries; the key of each entry is
      // the Performer.
      foreach (System.Collections.DictionaryEntry de in scenario.PerformersWithCapacity)
      {
        column = 1;
        Hashtable actual = new Hashtable();
        Performer performer = (Performer)de.Key;
        // Total capacity of the performer as a double. It is written as an int in column E, which
        // truncates fractions: 2.5 shows as 2.
        double capacity = scenario.GetTotalCapacityAsDouble(performer);
        // Group performers are skipped without using a row number, so i counts only individual
        // performers.
        if (!(performer is GroupPerformer))
        {
          actual.Add(column++, performer.Id);
          actual.Add(column++, performer.Name);
          actual.Add(column++, performer.Description);
          actual.Add(column++, performer.IsHuman);
          actual.Add(column++, (int)capacity);
          actual.Add(column++, performer.FootPrints.Count);
          // Weekly working hours, from the performer's own shifts or the default shifts.
          actual.Add(column++, performer.GetWorkingHours(performer.ShiftsOrDefaultShifts));
          // Theoretical working time over the simulated span, scaled by capacity. Example: 40 for
          // one unit with capacity 2 gives 80.
          double theoreticDuration = performer.GetTheoreticWorkingDuration(sf.Simulator.Clock.StartDateTime, sf.Simulator.Clock.ActualDateTime);
          theoreticDuration *= capacity;
          double effectiveDuration = performer.GetEffectiveWorkingDuration();
          double utilRatio = 0;
          // Utilisation is effective divided by theoretical, or 0 when either is 0. Example: 60 /
          // 80 = 0.75, shown as 75.00%.
          if (effectiveDuration != 0 && theoreticDuration != 0)
            utilRatio = effectiveDuration / theoreticDuration;
          double timeBasedCostPerInstance = 0;
          // Time-based cost spread over finished instances, or 0 when there is no such cost or no
          // finished instance. Example: 1200 over 10 instances gives 120.
          if (performer.TimeBasedCost != 0 && sf.Simulator.FinishedPIs.Count != 0)
            timeBasedCostPerInstance = performer.TimeBasedCost / sf.Simulator.FinishedPIs.Count;
          double totalWagePerInstance = 0;
          // Divides the per-instance time cost by the utilisation, giving the wage including idle
          // time. Example: 120 / 0.75 = 160. Stays 0 whenever either input is 0, which avoids
          // dividing by zero.
          if (timeBasedCostPerInstance != 0 && utilRatio != 0)
            totalWagePerInstance = timeBasedCostPerInstance / utilRatio;
          actual.Add(column++, "=I" + (i + 2) + "/(24*60*60)");
          // The working duration is multiplied by 3600 to fill the seconds column; J and K do the
          // same for the effective duration.
          actual.Add(column++, theoreticDuration * 3600);
          actual.Add(column++, "=K" + (i + 2) + "/(24*60*60)");
          actual.Add(column++, effectiveDuration * 3600);
          actual.Add(column++, utilRatio);
          actual.Add(column++, performer.CostPerHour);
          actual.Add(column++, performer.CostPerUse);
          actual.Add(column++, performer.TotalCost);
          actual.Add(column++, performer.TimeBasedCost);
          actual.Add(column++, performer.UseBasedCost);
          actual.Add(column++, timeBasedCostPerInstance);
          actual.Add(column++, totalWagePerInstance);
          dc.Data.Add(i++, actual);
        }
      }
      // i ends one past the last row key written, so this is the number of performer rows.
      resourceCount = i - 1;
      return dc;
    }

    private string GetUdaValue(
      BPMNFlowObject bpmnFlowObject,
      ProcessData.SimpleUDA simple
    )
    {
      // Looks the attribute up by the full name held in SimpleUDA.Name.
      UserDefinedAttribute attribute = bpmnFlowObject.GetUserDefinedAttributeByFullname(simple.Name);
      // An object without the attribute yields "0", so callers can always convert the result to a
      // number.
      if (attribute == null)
        return 0.ToString();
      // The value is used only when the attribute's format type, as a string, equals the type
      // recorded for the column; otherwise "0" is returned, so a column never mixes types.
      if (attribute.Format.Type.ToString().Equals(simple.Type))
        return attribute.Value.ToString();
      else
        return 0.ToString();
    }
    private void FillStatistics(
        )
    {
      int index = 0;
      // Replaced rather than cleared. Rows get keys 1 to 9 through ++index, in the order they are
      // shown.
      statisticsContent = new Hashtable();
      Statistic tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.averagecost.text");
      tmpStat.NumberFormat = this.NumberFormatCurrency;
      // Average cost per flow object. The divisor counts every entry of processData.Data, while
      // the sum covers only activities written by FillActivity; both sides are doubles, so an
      // empty Data yields NaN instead of throwing.
      tmpStat.Value = costTotalSum / processData.Data.Count;
      statisticsContent.Add(++index, tmpStat);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.averageduration.text");
      tmpStat.NumberFormat = NUMBER_FORMAT_DURATION;
      // Average duration, written as text from SecondsToString, while the total duration row
      // further down stays numeric seconds.
      tmpStat.Value = DateTimeUtil.SecondsToString(durationTotalSum / processData.Data.Count);
      statisticsContent.Add(++index, tmpStat);
      // Copies the flow objects into an ArrayList so they can be sorted twice without touching
      // processData.Data.
      ArrayList allFoD = new ArrayList();
      foreach (FlowObjectData fod in processData.Data)
      {
        allFoD.Add(fod);
      }
      // Sorted with CompareCost; the low group then takes the first entries of the sorted list and
      // the high group the last.
      IComparer comp = new CompareCost();
      allFoD.Sort(comp);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.lowestcostprocesses.text");
      tmpStat.NumberFormat = this.NumberFormatCurrency;
      // The value is a list of up to five FlowObjectData entries, not a number; how it is rendered
      // is up to ExportStatistics.
      tmpStat.Value = this.GetSameCostProcesses(allFoD, SimulationOutput.CostGroup.low);
      statisticsContent.Add(++index, tmpStat);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.highestcostprocesses.text");
      tmpStat.NumberFormat = this.NumberFormatCurrency;
      tmpStat.Value = this.GetSameCostProcesses(allFoD, SimulationOutput.CostGroup.high);
      statisticsContent.Add(++index, tmpStat);
      // Re-sorted with CompareDuration before the duration groups are taken, so the cost groups
      // above must be taken first.
      IComparer comp1 = new CompareDuration();
      allFoD.Sort(comp1);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.lowestdurationprocesses.text");
      tmpStat.NumberFormat = NUMBER_FORMAT_DURATION;
      tmpStat.Value = this.GetSameDurationProcesses(allFoD, SimulationOutput.CostGroup.low);
      statisticsContent.Add(++index, tmpStat);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.highestdurationprocesses.text");
      tmpStat.NumberFormat = NUMBER_FORMAT_DURATION;
      tmpStat.Value = this.GetSameDurationProcesses(allFoD, SimulationOutput.CostGroup.high);
      statisticsContent.Add(++index, tmpStat);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalprocesscost.text");
      tmpStat.NumberFormat = this.NumberFormatCurrency;
      // Total cost is the same sum used for the average, written as a number.
      tmpStat.Value = costTotalSum;
      statisticsContent.Add(++index, tmpStat);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.totalprocessduration.text");
      // Total duration stays in seconds with one decimal.
      tmpStat.NumberFormat = NUMBER_FORMAT_FLOAT;
      tmpStat.Value = durationTotalSum;
      statisticsContent.Add(++index, tmpStat);
      tmpStat = new Statistic();
      tmpStat.FirstColumnName = sim + CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.traversedactivities.text");
      tmpStat.NumberFormat = null;
      // Comes from FillProcessInstanceTrace; when the instance trace is suppressed, nothing is
      // added to it during this run.
      tmpStat.Value = traversedActivities;
      statisticsContent.Add(++index, tmpStat);
    }
    /// <summary>
    /// Picks up to five entries from an already sorted list: the low group from the start, the high
    /// group from the end.
    /// </summary>
    private ArrayList GetSameCostProcesses(
        ArrayList proc,
        CostGroup cs
        )
    {
      ArrayList tmp = new ArrayList();
      if (cs == CostGroup.low)
      {
        // Takes indexes 0 to 4. On a shorter list the out-of-range index throws and the empty
        // catch skips it. Example: a list of 3 returns all 3 in order.
        for (int i = 0; i < 5; i++)
        {
          try
          {
            tmp.Add(proc[i]);
          }
          catch
          {
          }
        }
      }
      else if (cs == CostGroup.high)
      {
        // Takes Count-1 down to Count-5, so the last element comes first. Example: a list of 3
        // returns indexes 2, 1, 0, and the negative indexes are skipped by the catch.
        for (int i = 1; i <= 5; i++)
        {
          try
          {
            tmp.Add(proc[proc.Count - i]);
          }
          catch
          {
          }
        }
      }
      return tmp;
    }
    /// <summary>
    /// Same selection as GetSameCostProcesses; FillStatistics calls it after re-sorting the list by
    /// duration.
    /// </summary>
    private ArrayList GetSameDurationProcesses(
        ArrayList proc,
        CostGroup cs
        )
    {
      ArrayList tmp = new ArrayList();
      // The low group takes up to the first five entries; short lists are handled by catching the
      // out-of-range index.
      if (cs == CostGroup.low)
      {
        for (int i = 0; i < 5; i++)
        {
          try
          {
            tmp.Add(proc[i]);
          }
          catch
          {
          }
        }
      }
      else if (cs == CostGroup.high)
      {
        // The high group takes up to the last five entries, the last element first.
        for (int i = 1; i <= 5; i++)
        {
          try
          {
            tmp.Add(proc[proc.Count - i]);
          }
          catch
          {
          }
        }
      }
      return tmp;
    }
    /// <summary>
    /// Chooses whether the selection helpers read from the start (low) or the end (high) of the
    /// sorted list.
    /// </summary>
    enum CostGroup { high, low };

    #endregion


    /// <summary>
    /// Raises the progress event with the given text. With no subscriber the call does nothing, so
    /// output also runs without a listener.
    /// </summary>
    public void OnJobExecute(
        string message
        )
    {
      // The event field is read once for the check and once for the call; a subscriber removed in
      // between, from another thread, would leave it null.
      if (SimulationOutputEvent != null)
        SimulationOutputEvent(message);
    }

    /// <summary>
    /// Raises the completion event; DoOutput passes false after all steps and true from its failure
    /// handler, just before Kill.
    /// </summary>
    public void OnOutputFinished(
        bool withError
        )
    {
      if (OutputFinishedEvent != null)
        OutputFinishedEvent(withError);
    }
  }
}
