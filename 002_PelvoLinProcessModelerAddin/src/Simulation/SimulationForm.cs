using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Simulation.Replay;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Simulation.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Simulation;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.Preference;
using PelvoLin.ProcessModeler.Addin.Simulation.Output;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.OfficeInterface.Util;
using PelvoLin.ProcessModeler.Addin.Simulation;
using PelvoLin.ProcessModeler.Core.License;
using Document = PelvoLin.ProcessModeler.Addin.Repository.Code.Document;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
    /// <summary>
    /// Implementation for simulation window
    /// </summary>
    public class SimulationForm : System.Windows.Forms.Form, ILocalizableForm, IViolationProvider
    {
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comboBoxOutputFormat;
        private System.Windows.Forms.Label labelOutputFormat;
        private System.Windows.Forms.CheckBox checkBoxOpenInExcel;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NumericUpDown numericUpDownDisplayTime;
        private System.Windows.Forms.TabPage tabPageAnalysis;
        private System.Windows.Forms.Button buttonAnalysisStop;
        private System.Windows.Forms.Button buttonAnalysisPause;
        private System.Windows.Forms.Button buttonAnalysisStart;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPageMessages;
        private System.Windows.Forms.TabPage tabPageBreakpoints;
        private System.Windows.Forms.TabControl tabControlAnalysis;
        private System.Windows.Forms.TabPage tabPageDuration;
        private System.Windows.Forms.TabPage tabPageOutput;
        private System.Windows.Forms.Label labelDisplayTime;
        private System.Windows.Forms.TabPage tabPageTrace;
        private System.Windows.Forms.TabPage tabPageController;
        private System.Windows.Forms.TabPage tabPageContollerAnalysis;
        private System.Windows.Forms.Label labelProcessAnalysis;
        private System.Windows.Forms.ComboBox comboBoxProcessAnalysis;
        private System.Windows.Forms.TabControl tabControlTrace;
        private System.Windows.Forms.Button buttonTraceStop;
        private System.Windows.Forms.Button buttonTraceStart;
        private System.Windows.Forms.Button buttonTracePause;
        /// <summary>
        /// Set in the constructor from FormHelper.LocalizeResources; GetFormResourceString returns
        /// an empty string while it is null.
        /// </summary>
        private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;
        /// <summary>
        /// The Visio document the form simulates; it supplies the diagram, its pages, its scenarios
        /// and the selection-event switches used during a run.
        /// </summary>
        private VisibleVisioDocument visibleVisioDocument;
        private System.Windows.Forms.ProgressBar progressIterations;
        private System.Windows.Forms.ComboBox comboBoxProcessTrace;
        private System.Windows.Forms.Label labelProcessTrace;
        private System.Windows.Forms.CheckBox checkBoxRecursivelyTrace;
        private System.Windows.Forms.ImageList imageListButtons;

        /// <summary>
        /// True when the Excel output template is a repository document rather than a local file.
        /// LoadFrom, defaultRadio_CheckedChanged, repositoryButton_Click, SelectOutputFile and
        /// GetUserDefinedFilePath all rewrite it.
        /// </summary>
        private bool isRepositoryTemplate;
        /// <summary>
        /// Repository record of the selected template, fetched by guid and revision in LoadFrom,
        /// repositoryButton_Click and GetUserDefinedFilePath.
        /// </summary>
        private DocumentData documentData = null;
        private System.Windows.Forms.ImageList imageListTabs;

        /// <summary>
        /// Local path of the chosen template file, or of the temporary copy downloaded from the
        /// repository. GetUserDefinedFilePath returns it first when that file exists.
        /// </summary>
        private string documentBase = string.Empty;
        private System.Windows.Forms.ProgressBar progressDuration;
        private System.Windows.Forms.Label labelElapsedCpuTime;
        private System.Windows.Forms.ProgressBar progressSimulationOuput;
        private System.Windows.Forms.Label progressStepText;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        /// <summary>
        /// Set by AnalysisOutput when the save dialog is cancelled while it still holds a file
        /// name; also exposed through OverwriteExistingFile.
        /// </summary>
        private bool overwriteExistingFile = false;
        /// <summary>
        /// Target path from the save dialog, passed to ExcelOutput when the workbook is not opened
        /// in Excel; it stays empty otherwise.
        /// </summary>
        private string saveFilePath = string.Empty;
        /// <summary>
        /// Polls a running analysis. No Interval is set in InitializeComponent, so it ticks at the
        /// WinForms default of 100 ms; buttonAnalysisStart_Click starts it and AnalysisFinished
        /// stops it.
        /// </summary>
        private System.Windows.Forms.Timer timerAnalysis;
        /// <summary>
        /// Maps each Visio Shape that a trace has touched to its original transparency formulas, so
        /// the path can be dimmed and later restored. Connectors store "line"; flow objects store
        /// "line@foreground@background".
        /// </summary>
        private Hashtable traversedShapes = new Hashtable();
        private System.Windows.Forms.ProgressBar progressSimulationOutput;
        private System.Windows.Forms.Label simulationProgressText;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button repositoryButton;
        private System.Windows.Forms.TextBox textBoxBase;
        private System.Windows.Forms.RadioButton basedRadio;
        private System.Windows.Forms.RadioButton defaultRadio;
        private System.Windows.Forms.TextBox csvPathText;
        private System.Windows.Forms.Button browseCSVFolder;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.CheckBox checkBoxSuppressActivityTracing;
        private System.Windows.Forms.CheckBox checkBoxSuppressInstanceTracing;
        private System.Windows.Forms.GroupBox groupExcel;
        private System.Windows.Forms.GroupBox groupCSV;
        private System.Windows.Forms.Panel panelAnalysisController;
        private System.Windows.Forms.CheckBox checkBoxSingleStep;
        /// <summary>
        /// The single state that UpdateControls and IsInReplayMode read. It is changed only through
        /// UpdateState, so every change also refreshes the UI.
        /// </summary>
        private SimulationState simulationState = SimulationState.Stopped;
        private System.Windows.Forms.CheckBox checkBoxShowController;
        private BreakpointControl breakpointControl;
        private LogControl logControl;
        /// <summary>
        /// Feeds the trace message list; the log control and the controller form are both connected
        /// to this same instance.
        /// </summary>
        private LogProvider logProvider = new LogProvider();
        /// <summary>
        /// The trace and decision handlers are kept in fields so that TraceFinished can remove the
        /// very delegates TraceStart added, so a later trace does not receive each event twice.
        /// </summary>
        private SimulationEventHandler traceStartedEventHandler;
        private SimulationEventHandler traceFinishedEventHandler;
        private TokenEventHandler traceTokenEnterEventHandler;
        private TokenEventHandler traceTokenLeaveEventHandler;
        private ManualAndDecisionEventHandler manualAndDecisionEventHandler;
        private ManualXorDecisionEventHandler manualXorDecisionEventHandler;
        private ManualOrDecisionEventHandler manualOrDecisionEventHandler;
        private System.Windows.Forms.CheckBox checkBoxTokens;
        private System.Windows.Forms.CheckBox checkBoxFullQualified;
        private System.Windows.Forms.CheckBox checkBoxExternalData;
        /// <summary>
        /// Clone elements that have held a token in the current trace. TraceTokenEnter uses it to
        /// mark an incoming sequence flow as traversed only when that flow's source was already
        /// visited.
        /// </summary>
        private ArrayList elementsWithTokens = new ArrayList();
        private System.Windows.Forms.TabPage tabPageInput;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabControl tabControlInput;
        private System.Windows.Forms.TabPage tabPageExcel;
        private System.Windows.Forms.TabPage tabPageAccess;
        private System.Windows.Forms.TextBox textBoxAccessFile;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBoxExcelFile;
        private System.Windows.Forms.TextBox textBoxExcelTable;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button buttonExcelBrowse;
        private System.Windows.Forms.Button buttonAccessBrowse;
        private System.Windows.Forms.Panel panelExternalDataSource;
        private System.Windows.Forms.ListView listViewInputLog;
        private System.Windows.Forms.Splitter splitterInput;
        private System.Windows.Forms.Panel panelInputLog;
        private System.Windows.Forms.TabPage tabPageDatabase;
        private System.Windows.Forms.TextBox textBoxConnection;
        private System.Windows.Forms.Button buttonDatabaseBrowse;
        private System.Windows.Forms.TextBox textBoxDbSql;
        private System.Windows.Forms.GroupBox groupBoxDb;
        private System.Windows.Forms.RadioButton radioButtonDbTable;
        private System.Windows.Forms.RadioButton radioButtonDbSql;
        private System.Windows.Forms.ComboBox comboBoxAccessTable;
        private System.Windows.Forms.Button buttonDbTest;
        private System.Windows.Forms.TabPage tabPagePICreationMode;
        private System.Windows.Forms.CheckBox checkBoxSimulationOutput;
        /// <summary>
        /// Reads and writes the output format through the OutputFormatItem wrappers in the combo
        /// box. The getter selects the first item when nothing is selected, so it has a side
        /// effect. The setter selects the last item whose Format matches, and falls back to index 0
        /// when none does.
        /// </summary>
        private PelvoLin.ProcessModeler.Addin.Simulation.SimulationOutputFormat OutputFormat
        {
            get
            {
                if(comboBoxOutputFormat.SelectedItem == null)
                {
                    comboBoxOutputFormat.SelectedIndex = 0;
                }
                return((OutputFormatItem) comboBoxOutputFormat.SelectedItem).Format;
            }
            set
            {
                foreach(OutputFormatItem item in comboBoxOutputFormat.Items)
                {
                    if(item.Format == value)
                    {
                        comboBoxOutputFormat.SelectedItem = item;
                    }
                }
                if(comboBoxOutputFormat.SelectedItem == null)
                {
                    comboBoxOutputFormat.SelectedIndex = 0;
                }
            }
        }
        private System.Windows.Forms.ComboBox comboBoxScenario;
        private System.Windows.Forms.Label labelScenario;
        private System.Windows.Forms.ComboBox comboBoxDbTable;
        private System.Windows.Forms.Button buttonEditScenario;
        private System.Windows.Forms.Label labelSimulationDateTime;
        private System.Windows.Forms.Label labelPI;
        private System.Windows.Forms.TabControl tabControlPI;
        private System.Windows.Forms.TabPage tabPagePICreation;
        private System.Windows.Forms.TabPage tabPagePIProcessing;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown numericUpDownPIPeriodicQuantityDeviation;
        private System.Windows.Forms.NumericUpDown numericUpDownPIPeriodicArrivalDeviation;
        private System.Windows.Forms.NumericUpDown numericUpDownPIPeriodicQuantity;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ComboBox comboBoxArrivalPeriod;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown numericUpDownPIPeriodicArrival;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.RadioButton radioButtonPIModeContinous;
        private System.Windows.Forms.RadioButton radioButtonPIModePeriodic;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.RadioButton radioButtonPIModeProcessCompletion;
        private System.Windows.Forms.RadioButton radioButtonPIModeFIFO;
        private System.Windows.Forms.TabPage tabPageReplay;
        private System.Windows.Forms.CheckBox checkBoxRecursivelyAnalysis;
        private System.Windows.Forms.CheckBox checkBoxSuppressResources;
        /// <summary>
        /// These constants are resource keys passed to GetFormResourceString, not the texts that
        /// are shown.
        /// </summary>
        private const string DURATION_INVALID = "durationinvalid.text";
        private const string VALIDATION_ERRORS = "validationerrors.text";
        private const string ERROR_OCCURED_IN_OUTPUT = "erroroccuredinoutput.text";
        private const string CREATE_OUTPUT_AFTER_STOP = "createoutputafterstop.text";
        private const string WRONG_CSV_PATH = "wrong.csv.path.text";
        private const string WRONG_TEMPLATE_PATH = "wrong.template.path.text";
        private const string REPOSITORY = "repository.text";
        private const string OUTPUTFORMAT_EXCEL = "outputformat.excel";
        private const string OUTPUTFORMAT_CSV = "outputformat.csv";
        private const string CONTEXT_COPY = "context.copy";
        private const string MISSING_END = "missingend.text";
        private const string KEYS_PERIOD_YEAR = "year.text";
        private const string KEYS_PERIOD_MONTH = "month.text";
        private const string KEYS_PERIOD_DAY = "day.text";
        private const string KEYS_PERIOD_HOUR = "hour.text";
        private const string KEYS_PERIOD_MINUTE = "minute.text";
        private const string KEYS_PERIOD_SECOND = "second.text";
        private const string KEYS_ERROR_ACCESS_FILE = "error.access.file";
        private const string KEYS_ERROR_ACCESS_FILE_DETAILS = "error.access.file.details";
        /// <summary>
        /// Set by the Stop button for a running analysis. AnalysisFinished then asks before writing
        /// output, and AnalysisFinishedAfterOutput clears it again.
        /// </summary>
        private bool userStopped = false;
        /// <summary>
        /// True while connector layout cells are changed and Visio selection events are off for a
        /// run. It is guarded by locker so UpdateState and TraceFinished apply and undo the change
        /// only once.
        /// </summary>
        private bool selectionChangedDisabled = false;
        /// <summary>
        /// The settings object last handed to LoadFrom or assigned through
        /// CurrentSimulationSetting; the form itself only stores it.
        /// </summary>
        private SimulationSetting currentSimulationSettings;
        /// <summary>
        /// The one simulator instance for trace, analysis and replay data. It is created at the end
        /// of the constructor and can be swapped through the Simulator property.
        /// </summary>
        private PelvoLin.ProcessModeler.Core.Simulation.Simulator simulator;
        /// <summary>
        /// Draws token markers on the original diagram shapes during a trace.
        /// </summary>
        private Tokens tokens;
        /// <summary>
        /// Floating trace controller window. ResetController can replace it, so code reads it
        /// through this field instead of keeping its own copy.
        /// </summary>
        private ControllerForm controllerForm;

        // DB und Excel
        private ConnectionConfig inputDbConnection;
        /// <summary>
        /// Controller events are routed to the same TraceStart, TracePause and TraceStop methods as
        /// the form's own buttons, so both surfaces behave the same.
        /// </summary>
        private ControllerEventHandler controllerStartEventHandler;
        private ControllerEventHandler controllerPauseEventHandler;
        private ControllerEventHandler controllerStopEventHandler;
        private ControllerEventHandler controllerCloseEventHandler;
        private System.Windows.Forms.NumericUpDown numericUpDownIterations;
        private System.Windows.Forms.CheckBox checkBoxDurationEndIterations;
        private System.Windows.Forms.Button buttonDurationStartDate;
        private System.Windows.Forms.TextBox textBoxDurationStartDate;
        private System.Windows.Forms.RadioButton radioButtonDurationStartDate;
        private System.Windows.Forms.RadioButton radioButtonDurationStartNow;
        private System.Windows.Forms.CheckBox checkBoxDurationEndPeriod;
        private System.Windows.Forms.NumericUpDown numericUpDownSeconds;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numericUpDownMinutes;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numericUpDownHours;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDownDays;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDownMonths;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownYears;
        private System.Windows.Forms.Label labelTimeLength;
        private System.Windows.Forms.Button buttonDurationEndDate;
        private System.Windows.Forms.TextBox textBoxDurationEndDate;
        private System.Windows.Forms.CheckBox checkBoxDurationEndDate;
        private System.Windows.Forms.Label labelDurationInfo;
        private ReplayControl replayControl;
        private System.Windows.Forms.Label labelSimulationDateTimeDesc;
        private System.Windows.Forms.Label labelElapsedCpuTimeDesc;
        private System.Windows.Forms.TrackBar trackBarReplay;
        private System.Windows.Forms.Label labelEmpty;
        private System.Windows.Forms.Button buttonReplayBack;
        private System.Windows.Forms.Button buttonReplayForward;
        private System.Windows.Forms.Label labelPIDesc;
        private System.Windows.Forms.CheckBox checkBoxDisplayData;
        private System.Windows.Forms.CheckBox checkBoxBreakpoint;
        private System.Windows.Forms.CheckBox checkBoxDisplayPath;
        /// <summary>
        /// Guid of the repository template. Together with documentRevision it identifies the
        /// document to fetch in DocumentData and GetUserDefinedFilePath.
        /// </summary>
        private string documentGuid;
        private Revision documentRevision;
        /// <summary>
        /// Raised by the controller after the user answers a manual gateway decision;
        /// ControllerDecision then releases the waiting decision loop.
        /// </summary>
        private ControllerEventHandler controllerDecisionEventHandler;
        /// <summary>
        /// Violations found by the last Validate call. All three IViolationProvider queries return
        /// this same list.
        /// </summary>
        private ArrayList violations = new ArrayList();
        /// <summary>
        /// Lock object for the one-time selection and connector change that UpdateState and
        /// TraceFinished apply and undo.
        /// </summary>
        private Object locker = new Object();

        /// <summary>
        /// The steps run in a fixed order: InitializeComponent creates the controls, then the
        /// helpers and lists are filled, the handlers are synced by calling them directly, the
        /// event delegates are built, and the simulator is created last.
        /// </summary>
        public SimulationForm(VisibleVisioDocument visibleVisioDocument)
        {
            this.visibleVisioDocument = visibleVisioDocument;

            // Must run first, because every later step reads or changes controls that it creates.
            InitializeComponent();

            // Init Tokens
            tokens = new Tokens(visibleVisioDocument);

            // Init breakpoints
            breakpointControl.Init(visibleVisioDocument);

            // Adjusts the form for the running edition before the texts are localized.
            IconHelper.Instance.HandleEditionSensitivity(this);
            // Loads localized texts. GetFormResourceString, and so the period and output-format
            // items added below, depend on this being done.
            formResourceManager = (FormResourceManager) FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            // Fills the scenario and process combo boxes from the current diagram before any saved
            // settings are loaded.
            UpdateScenarioList();
            UpdateProcessList();
            // Calling the handlers with null arguments sets enablement to match the designer
            // defaults without waiting for a user click.
            radioButtonPIMode_CheckedChanged(null, null);

            // The period items must exist before LoadFrom, which selects an entry by its localized
            // text.
            comboBoxArrivalPeriod.Items.Clear();
            comboBoxArrivalPeriod.Items.Add(GetLocalizedPeriod(SimulationPeriod.Year));
            comboBoxArrivalPeriod.Items.Add(GetLocalizedPeriod(SimulationPeriod.Month));
            comboBoxArrivalPeriod.Items.Add(GetLocalizedPeriod(SimulationPeriod.Day));
            comboBoxArrivalPeriod.Items.Add(GetLocalizedPeriod(SimulationPeriod.Hour));
            comboBoxArrivalPeriod.Items.Add(GetLocalizedPeriod(SimulationPeriod.Minute));
            comboBoxArrivalPeriod.Items.Add(GetLocalizedPeriod(SimulationPeriod.Second));

            // Again called directly, so the date and end-condition controls start enabled to match
            // the default check states.
            radioButtonDurationStart_CheckedChanged(null, null);
            checkBoxDurationEnd_CheckedChanged(null, null);

            // Define event handlers
            traceStartedEventHandler = new SimulationEventHandler(TraceStarted);
            traceFinishedEventHandler = new SimulationEventHandler(TraceFinished);
            traceTokenEnterEventHandler = new TokenEventHandler(TraceTokenEnter);
            traceTokenLeaveEventHandler = new TokenEventHandler(TraceTokenLeave);
            manualAndDecisionEventHandler = new ManualAndDecisionEventHandler(ManualAndDecision);
            manualXorDecisionEventHandler = new ManualXorDecisionEventHandler(ManualXorDecision);
            manualOrDecisionEventHandler = new ManualOrDecisionEventHandler(ManualOrDecision);

            // Connect log control
            logControl.Connect(logProvider);

            // Init controller
            controllerStartEventHandler = new ControllerEventHandler(TraceStart);
            controllerPauseEventHandler = new ControllerEventHandler(TracePause);
            controllerStopEventHandler = new ControllerEventHandler(TraceStop);
            controllerCloseEventHandler = new ControllerEventHandler(ControllerClose);
            controllerDecisionEventHandler = new ControllerEventHandler(ControllerDecision);
            // Creates the controller window and subscribes it; the handler fields above must
            // already be assigned, or null delegates would be added.
            InitController();

            // Each item pairs an output format with its localized label, so the combo shows text
            // while OutputFormat reads the enum value.
            comboBoxOutputFormat.Items.Add(
                new OutputFormatItem(
                    SimulationOutputFormat.Excel,
                    GetFormResourceString(OUTPUTFORMAT_EXCEL)));
            comboBoxOutputFormat.Items.Add(
                new OutputFormatItem(
                    SimulationOutputFormat.CSV,
                    GetFormResourceString(OUTPUTFORMAT_CSV)));

            // Selecting Excel fires comboBoxOutputFormat_SelectedIndexChanged, which shows the
            // Excel group and hides the CSV group.
            OutputFormat = SimulationOutputFormat.Excel;

            // Puts the zero placeholders into the clock labels before any run.
            ResetElapsedCpuTime();
            ResetActualSimulationDateTime();

            // Runs UpdateControls once for the idle state. This is done before the simulator
            // exists, which works because UpdateState reads the simulator only for Trace and
            // AnalysisCreateHistogram.
            UpdateState(SimulationState.Stopped);
            // Syncs the scenario controls with the default resource-suppression check state.
            checkBoxSuppressResources_CheckedChanged(null, null);

            // Opens the analysis area on its controller sub-tab.
            tabControlAnalysis.SelectedTab = tabPageContollerAnalysis;

            // Gives the replay control the shared labels, the track bar and the document, so
            // replay updates the same displays as a live analysis.
            replayControl.LabelPIs = labelPI;
            replayControl.LabelSimulationDate = labelSimulationDateTime;
            replayControl.TrackBar = trackBarReplay;
            replayControl.VisibleVisioDocument = visibleVisioDocument;

            // The data display option stays hidden unless the Visio version check succeeds; any
            // exception from the check keeps it hidden.
            checkBoxDisplayData.Visible = false;
            try
            {
                if (VisioApplication.IsVisio2007OrHigher())
                {
                    checkBoxDisplayData.Visible = true;
                }
            }
            catch { }

            // Created last. No earlier step in the constructor dereferences the simulator.
            simulator = new Simulator();
        }

        /// <summary>
        /// Lets the host replace the simulator. Handlers added in TraceStart stay on whichever
        /// instance was current when the trace began.
        /// </summary>
        public Simulator Simulator
        {
            get
            {
                return simulator;
            }
            set
            {
                simulator = value;
            }
        }

        /// <summary>
        /// Base name of this form's resource set, supplied to the localization code through
        /// ILocalizableForm.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return @"PelvoLin.ProcessModeler.Addin.Simulation.Resources.SimulationForm";
            }
        }

        /// <summary>
        /// Exposes the designer container that owns the tool tip, the image lists and the timer.
        /// </summary>
        public IContainer Components
        {
            get
            {
                return components;
            }
        }

        /// <summary>
        /// Returns the localized text for a key, or an empty string before the resource manager is
        /// assigned or when the key is missing.
        /// </summary>
        private string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
            {
                return formResourceManager.GetStringValueOrEmpty(key);
            }
            return "";
        }

        /// <summary>
        /// Id of the process picked for tracing. When no ProcessItem is selected, it falls back to
        /// the process of the diagram's invisible pool.
        /// </summary>
        private string SelectedTraceProcessId
        {
            get
            {
                if (comboBoxProcessTrace.SelectedItem is ProcessItem)
                {
                    return ((ProcessItem) comboBoxProcessTrace.SelectedItem).Process.GetId();
                }
                return ((visibleVisioDocument.Diagram.GetInvisiblePool().GetProcess()).GetId());
            }
        }

        /// <summary>
        /// The same fallback as SelectedTraceProcessId, applied to the analysis process combo.
        /// </summary>
        private string SelectedAnalysisProcessId
        {
            get
            {
                if (comboBoxProcessAnalysis.SelectedItem is ProcessItem)
                {
                    return ((ProcessItem) comboBoxProcessAnalysis.SelectedItem).Process.GetId();
                }
                return ((visibleVisioDocument.Diagram.GetInvisiblePool().GetProcess()).GetId());
            }
        }

        public Tokens Tokens
        {
            get
            {
                return tokens;
            }
        }

        /// <summary>
        /// Exposes the breakpoint list that TraceTokenEnter and TraceTokenLeave query by flow
        /// object id.
        /// </summary>
        public BreakpointControl BreakpointControl
        {
            get
            {
                return breakpointControl;
            }
        }

        /// <summary>
        /// Breakpoints count as editable only while the Trace tab is in front.
        /// </summary>
        public bool CanEditBreakpoints
        {
            get
            {
                return tabControlMain.SelectedTab == tabPageTrace;
            }
        }

        /// <summary>
        /// Hides the breakpoint and token layers and the controller, and stops a trace only when
        /// the Stop button shows one is active.
        /// </summary>
        public void FormClosed()
        {
            UpdateLayerVisibility(false);
            UpdateControllerVisibility(false);
            if (buttonTraceStop.Enabled)
            {
                TraceStop();
            }
        }

        /// <summary>
        /// Only stores the reference. LoadFrom sets it; SaveTo neither reads nor writes it.
        /// </summary>
        public SimulationSetting CurrentSimulationSetting
        {
            get
            {
                return currentSimulationSettings;
            }
            set
            {
                currentSimulationSettings = value;
            }
        }

        /// <summary>
        /// Copies a SimulationSetting into the controls and does nothing for null.
        /// NumericUpDown.Value throws when a stored value lies outside the control's range, for
        /// example iterations outside 1..1000000 or a display time outside 10..5000.
        /// </summary>
        public void LoadFrom(SimulationSetting simulationSetting)
        {
            if (simulationSetting != null)
            {
                // Stored before the controls are filled, so the reference is kept even if a later
                // assignment throws.
                CurrentSimulationSetting = simulationSetting;

                // Analysis

                foreach(ProcessItem processItem in comboBoxProcessAnalysis.Items)
                {
                    // Matches by process id. When no pool matches, the selection made by
                    // UpdateProcessList stays.
                    if(processItem.Process.GetId().Equals(simulationSetting.AnalysisSetting.ProcessId))
                    {
                        comboBoxProcessAnalysis.SelectedItem = processItem;
                    }
                }
                // An unknown scenario id returns null, and the current scenario selection is then
                // left as it is.
                SimulationScenario scenario = visibleVisioDocument.PMDrawing.GetSimulationScenarioById(
                    simulationSetting.AnalysisSetting.ScenarioId);
                if(scenario != null)
                {
                    comboBoxScenario.SelectedItem = scenario;
                }

                // Checked unconditionally here, whatever the setting holds.
                checkBoxRecursivelyAnalysis.Checked = true;
                checkBoxExternalData.Checked = simulationSetting.AnalysisSetting.ExternalData;
                checkBoxSimulationOutput.Checked = simulationSetting.AnalysisSetting.CreateOutput;
                // The setting stores "use resources", while the checkbox means the opposite, so
                // the value is inverted.
                checkBoxSuppressResources.Checked = !simulationSetting.AnalysisSetting.UseResources;
                checkBoxDisplayData.Checked = simulationSetting.AnalysisSetting.DisplayData;
                // The two creation-mode radios get complementary values, so exactly one stays
                // checked for the two enum values shown.
                radioButtonPIModePeriodic.Checked = simulationSetting.AnalysisSetting.PiSetting.CreationMode ==
                    SimulationPICreationMode.Periodic;
                radioButtonPIModeContinous.Checked = simulationSetting.AnalysisSetting.PiSetting.CreationMode ==
                    SimulationPICreationMode.Continous;
                radioButtonPIModeFIFO.Checked = simulationSetting.AnalysisSetting.PiSetting.ProcessingMode ==
                    SimulationProcessingMode.FIFO;
                radioButtonPIModeProcessCompletion.Checked = simulationSetting.AnalysisSetting.PiSetting.ProcessingMode ==
                    SimulationProcessingMode.ProcessionCompletion;
                // These values must lie within the designer ranges: arrival and quantity have a
                // minimum of 1.
                numericUpDownPIPeriodicArrival.Value =
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicArrival;
                numericUpDownPIPeriodicArrivalDeviation.Value =
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicArrivalDeviation;
                // Selects by localized text, so this only matches if the period items were added
                // with the same resource texts.
                comboBoxArrivalPeriod.SelectedItem =
                    GetLocalizedPeriod(simulationSetting.AnalysisSetting.PiSetting.PeriodicPeriod);
                numericUpDownPIPeriodicQuantity.Value =
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicQuantity;
                numericUpDownPIPeriodicQuantityDeviation.Value =
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicQuantityDeviation;

                // The two start radios are set as opposites of one StartNow flag.
                radioButtonDurationStartNow.Checked = simulationSetting.AnalysisSetting.DurationSetting.StartNow;
                radioButtonDurationStartDate.Checked = !simulationSetting.AnalysisSetting.DurationSetting.StartNow;
                textBoxDurationStartDate.Text = simulationSetting.AnalysisSetting.DurationSetting.StartDateTime.ToString() ;
                checkBoxDurationEndIterations.Checked = simulationSetting.AnalysisSetting.DurationSetting.EndCheckIterations;
                // Iterations must be at least 1, the designer minimum of this control.
                numericUpDownIterations.Value = simulationSetting.AnalysisSetting.DurationSetting.EndIterations;
                checkBoxDurationEndDate.Checked = simulationSetting.AnalysisSetting.DurationSetting.EndCheckDateTime;
                textBoxDurationEndDate.Text = simulationSetting.AnalysisSetting.DurationSetting.EndDateTime.ToString();
                checkBoxDurationEndPeriod.Checked = simulationSetting.AnalysisSetting.DurationSetting.EndCheckPeriod;
                numericUpDownYears.Value = simulationSetting.AnalysisSetting.DurationSetting.EndYears;
                numericUpDownMonths.Value = simulationSetting.AnalysisSetting.DurationSetting.EndMonths;
                numericUpDownDays.Value = simulationSetting.AnalysisSetting.DurationSetting.EndDays;
                numericUpDownHours.Value = simulationSetting.AnalysisSetting.DurationSetting.EndHours;
                numericUpDownMinutes.Value = simulationSetting.AnalysisSetting.DurationSetting.EndMinutes;
                numericUpDownSeconds.Value = simulationSetting.AnalysisSetting.DurationSetting.EndSeconds;

                // Picks the input tab; the InputFormat getter later reads the format back from the
                // selected tab.
                InputFormat = simulationSetting.AnalysisSetting.InputSetting.InputFormat;
                textBoxExcelFile.Text = simulationSetting.AnalysisSetting.InputSetting.ExcelFile;
                textBoxExcelTable.Text = simulationSetting.AnalysisSetting.InputSetting.ExcelTable;
                textBoxAccessFile.Text = simulationSetting.AnalysisSetting.InputSetting.AccessFile;
                comboBoxAccessTable.Text = simulationSetting.AnalysisSetting.InputSetting.AccessTable;
                // Stored in a field, because the connection exists only as an object; the text box
                // only displays its ToString.
                inputDbConnection = simulationSetting.AnalysisSetting.InputSetting.DbConnection;
                radioButtonDbSql.Checked = simulationSetting.AnalysisSetting.InputSetting.DbIsSql;
                radioButtonDbTable.Checked = !simulationSetting.AnalysisSetting.InputSetting.DbIsSql;
                // A single DbCommand string holds either the SQL text or the table name, chosen by
                // DbIsSql.
                if(simulationSetting.AnalysisSetting.InputSetting.DbIsSql)
                {
                    textBoxDbSql.Text = simulationSetting.AnalysisSetting.InputSetting.DbCommand;
                }
                else
                {
                    comboBoxDbTable.Text = simulationSetting.AnalysisSetting.InputSetting.DbCommand;
                }
                // Syncs visibility, the connection text and the test-button state with the values
                // just loaded.
                UpdateDbControls();

                // The setter falls back to the first format when the stored one is not in the
                // list.
                OutputFormat = simulationSetting.AnalysisSetting.OutputSetting.OutputFormat;
                checkBoxSuppressActivityTracing.Checked = simulationSetting.AnalysisSetting.OutputSetting.SupressActivityTracing;
                checkBoxSuppressInstanceTracing.Checked = simulationSetting.AnalysisSetting.OutputSetting.SupressInstanceTracing;
                checkBoxOpenInExcel.Checked = simulationSetting.AnalysisSetting.OutputSetting.OpenInExcel;
                // Setting basedRadio to the inverse of UseDefaultExcelTemplate leaves defaultRadio
                // checked in the other case, because they are grouped radios.
                basedRadio.Checked = !simulationSetting.AnalysisSetting.OutputSetting.UseDefaultExcelTemplate;
                textBoxBase.Text = simulationSetting.AnalysisSetting.OutputSetting.UserDefinedExcelFileName;
                documentGuid = simulationSetting.AnalysisSetting.OutputSetting.UserDefinedExcelRepositoryGuid;
                documentRevision = simulationSetting.AnalysisSetting.OutputSetting.UserDefinedExcelRepositoryRevision;
                csvPathText.Text = simulationSetting.AnalysisSetting.OutputSetting.UserDefinedCsvPath;
                checkBoxFullQualified.Checked = simulationSetting.AnalysisSetting.OutputSetting.UseFullQualifiedNames;
                // The repository button needs the user-template option, a Repository licence and
                // repository use enabled in configuration.
                repositoryButton.Enabled = (basedRadio.Checked &&
                    LicenseManager.GetInstance().IsExecutable(Feature.Repository) &&
                    Configuration.UseRepository);
                browseButton.Enabled = basedRadio.Checked;
                isRepositoryTemplate = simulationSetting.AnalysisSetting.OutputSetting.IsRepositoryTemplate;
                // The path box is editable only for a non-repository, non-empty user template.
                textBoxBase.Enabled = (!isRepositoryTemplate && textBoxBase.Text != string.Empty && basedRadio.Checked);
                // Repository templates are fetched again by guid and revision so documentData
                // matches the loaded setting.
                if(isRepositoryTemplate)
                {
                    documentData = new Document().GetDocumentDataByGuidAndRevision(
                        documentGuid, documentRevision);
                }

                // Trace

                foreach(ProcessItem processItem in comboBoxProcessTrace.Items)
                {
                    // Restores the trace process by id in the same way as the analysis process
                    // above.
                    if(processItem.Process.GetId().Equals(simulationSetting.TraceSetting.ProcessId))
                    {
                        comboBoxProcessTrace.SelectedItem = processItem;
                    }
                }

                // Trace display time in the range 10..5000, with a step of 100.
                numericUpDownDisplayTime.Value = simulationSetting.TraceSetting.DisplayTime;
                checkBoxRecursivelyTrace.Checked = simulationSetting.TraceSetting.SimulateSubProcesses;
                checkBoxSingleStep.Checked = simulationSetting.TraceSetting.SingleStep;
                checkBoxBreakpoint.Checked = simulationSetting.TraceSetting.DisplayBreakpoints;
                checkBoxTokens.Checked = simulationSetting.TraceSetting.DisplayTokens;
                checkBoxShowController.Checked = simulationSetting.TraceSetting.ShowController;
                checkBoxDisplayPath.Checked = simulationSetting.TraceSetting.DisplayPath;
                // Breakpoints are restored last, from the trace part of the setting.
                breakpointControl.LoadFrom(simulationSetting.TraceSetting);
            }
        }

        /// <summary>
        /// Copies the controls into a SimulationSetting; null is ignored. buttonAnalysisStart_Click
        /// also uses it to build the temporary setting for a run.
        /// </summary>
        public void SaveTo(SimulationSetting simulationSetting)
        {
            if (simulationSetting != null)
            {
                // Any exception stops the copy at that point, is logged and is swallowed, leaving
                // the fields written so far.
                try
                {
                    // Analysis
                    simulationSetting.AnalysisSetting.ProcessId = SelectedAnalysisProcessId;
                    // Without a selected scenario, the existing ScenarioId in the setting is kept.
                    if(comboBoxScenario.SelectedItem != null)
                    {
                        simulationSetting.AnalysisSetting.ScenarioId = ((SimulationScenario)comboBoxScenario.SelectedItem).Id;
                    }
                    simulationSetting.AnalysisSetting.SimulateSubProcesses = checkBoxRecursivelyAnalysis.Checked;
                    simulationSetting.AnalysisSetting.ExternalData = checkBoxExternalData.Checked;
                    simulationSetting.AnalysisSetting.CreateOutput = checkBoxSimulationOutput.Checked;
                    // Inverted, because the checkbox suppresses resources while the setting stores
                    // their use.
                    simulationSetting.AnalysisSetting.UseResources = !checkBoxSuppressResources.Checked;
                    simulationSetting.AnalysisSetting.DisplayData = checkBoxDisplayData.Checked;
                    // Any state other than Periodic is saved as Continous.
                    if(radioButtonPIModePeriodic.Checked)
                    {
                        simulationSetting.AnalysisSetting.PiSetting.CreationMode = SimulationPICreationMode.Periodic;
                    }
                    else
                    {
                        simulationSetting.AnalysisSetting.PiSetting.CreationMode = SimulationPICreationMode.Continous;
                    }
                    // Any state other than FIFO is saved as ProcessionCompletion.
                    if(radioButtonPIModeFIFO.Checked)
                    {
                        simulationSetting.AnalysisSetting.PiSetting.ProcessingMode = SimulationProcessingMode.FIFO;
                    }
                    else
                    {
                        simulationSetting.AnalysisSetting.PiSetting.ProcessingMode = SimulationProcessingMode.ProcessionCompletion;
                    }
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicArrival =
                        (int)numericUpDownPIPeriodicArrival.Value;
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicArrivalDeviation =
                        (int)numericUpDownPIPeriodicArrivalDeviation.Value;
                    // The localized text is mapped back to the enum; with no selection the
                    // previous period is kept.
                    if(comboBoxArrivalPeriod.SelectedItem != null)
                    {
                        simulationSetting.AnalysisSetting.PiSetting.PeriodicPeriod =
                            GetPeriodByLocalizedString(comboBoxArrivalPeriod.SelectedItem.ToString());
                    }
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicQuantity =
                        (int)numericUpDownPIPeriodicQuantity.Value;
                    simulationSetting.AnalysisSetting.PiSetting.PeriodicQuantityDeviation =
                        (int)numericUpDownPIPeriodicQuantityDeviation.Value;

                    simulationSetting.AnalysisSetting.DurationSetting.StartNow = radioButtonDurationStartNow.Checked;
                    // The read-only date boxes hold localized strings that are parsed back into
                    // dates here.
                    simulationSetting.AnalysisSetting.DurationSetting.StartDateTime =
                        PMDateTime.MakeFromLocalizedString(textBoxDurationStartDate.Text);
                    simulationSetting.AnalysisSetting.DurationSetting.EndCheckIterations =
                        checkBoxDurationEndIterations.Checked;
                    simulationSetting.AnalysisSetting.DurationSetting.EndIterations =
                        (int)numericUpDownIterations.Value;
                    simulationSetting.AnalysisSetting.DurationSetting.EndCheckDateTime =
                        checkBoxDurationEndDate.Checked;
                    simulationSetting.AnalysisSetting.DurationSetting.EndDateTime =
                        PMDateTime.MakeFromLocalizedString(textBoxDurationEndDate.Text);
                    simulationSetting.AnalysisSetting.DurationSetting.EndCheckPeriod =
                        checkBoxDurationEndPeriod.Checked;
                    simulationSetting.AnalysisSetting.DurationSetting.EndYears =
                        (int)numericUpDownYears.Value;
                    simulationSetting.AnalysisSetting.DurationSetting.EndMonths =
                        (int)numericUpDownMonths.Value;
                    simulationSetting.AnalysisSetting.DurationSetting.EndDays =
                        (int)numericUpDownDays.Value;
                    simulationSetting.AnalysisSetting.DurationSetting.EndHours =
                        (int)numericUpDownHours.Value;
                    simulationSetting.AnalysisSetting.DurationSetting.EndMinutes =
                        (int)numericUpDownMinutes.Value;
                    simulationSetting.AnalysisSetting.DurationSetting.EndSeconds =
                        (int)numericUpDownSeconds.Value;
                    // Runs after all duration fields are written. CheckStartAndEnd later compares
                    // EffectiveStart and CalculatedEffectiveEnd of this same setting.
                    simulationSetting.AnalysisSetting.DurationSetting.CalculateEffectiveDateTime();

                    // Derived from the selected input tab: Excel, Access, or Odbc for anything
                    // else.
                    simulationSetting.AnalysisSetting.InputSetting.InputFormat = InputFormat;
                    simulationSetting.AnalysisSetting.InputSetting.ExcelFile = textBoxExcelFile.Text;
                    simulationSetting.AnalysisSetting.InputSetting.ExcelTable = textBoxExcelTable.Text;
                    simulationSetting.AnalysisSetting.InputSetting.AccessFile = textBoxAccessFile.Text;
                    simulationSetting.AnalysisSetting.InputSetting.AccessTable = comboBoxAccessTable.Text;
                    simulationSetting.AnalysisSetting.InputSetting.DbConnection = inputDbConnection;
                    simulationSetting.AnalysisSetting.InputSetting.DbIsSql = radioButtonDbSql.Checked;
                    // Only the command of the visible mode is saved into the shared DbCommand
                    // field.
                    if(radioButtonDbSql.Checked)
                    {
                        simulationSetting.AnalysisSetting.InputSetting.DbCommand = textBoxDbSql.Text;
                    }
                    else
                    {
                        simulationSetting.AnalysisSetting.InputSetting.DbCommand = comboBoxDbTable.Text;
                    }

                    simulationSetting.AnalysisSetting.OutputSetting.OutputFormat = OutputFormat;
                    simulationSetting.AnalysisSetting.OutputSetting.SupressActivityTracing = checkBoxSuppressActivityTracing.Checked;
                    simulationSetting.AnalysisSetting.OutputSetting.SupressInstanceTracing = checkBoxSuppressInstanceTracing.Checked;
                    simulationSetting.AnalysisSetting.OutputSetting.OpenInExcel = checkBoxOpenInExcel.Checked;
                    // Saved from defaultRadio, the mirror of what LoadFrom reads through
                    // basedRadio.
                    simulationSetting.AnalysisSetting.OutputSetting.UseDefaultExcelTemplate = defaultRadio.Checked;
                    simulationSetting.AnalysisSetting.OutputSetting.UserDefinedExcelFileName = textBoxBase.Text;
                    simulationSetting.AnalysisSetting.OutputSetting.UserDefinedExcelRepositoryGuid = documentGuid;
                    simulationSetting.AnalysisSetting.OutputSetting.UserDefinedExcelRepositoryRevision = documentRevision;
                    simulationSetting.AnalysisSetting.OutputSetting.UserDefinedCsvPath = csvPathText.Text;
                    simulationSetting.AnalysisSetting.OutputSetting.UseFullQualifiedNames = checkBoxFullQualified.Checked;
                    simulationSetting.AnalysisSetting.OutputSetting.IsRepositoryTemplate = isRepositoryTemplate;

                    // Trace
                    simulationSetting.TraceSetting.ProcessId = SelectedTraceProcessId;
                    // The trace settings are taken from the Trace tab, separate from the analysis
                    // process.
                    simulationSetting.TraceSetting.DisplayTime = (int)numericUpDownDisplayTime.Value;
                    simulationSetting.TraceSetting.SimulateSubProcesses = checkBoxRecursivelyTrace.Checked;
                    simulationSetting.TraceSetting.SingleStep = checkBoxSingleStep.Checked;
                    simulationSetting.TraceSetting.DisplayBreakpoints = checkBoxBreakpoint.Checked;
                    simulationSetting.TraceSetting.DisplayTokens = checkBoxTokens.Checked;
                    simulationSetting.TraceSetting.ShowController = checkBoxShowController.Checked;
                    simulationSetting.TraceSetting.DisplayPath = checkBoxDisplayPath.Checked;
                    // Breakpoints are saved into the trace setting last.
                    breakpointControl.SaveTo(simulationSetting.TraceSetting);
                }
                catch (Exception exc)
                {
                    // Logs the message at error level and the full exception at debug level.
                    PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
                    PMLogger.Instance.DebugLog(exc);
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: the designer container, and with it the timer, image lists and
        /// tool tip, is disposed only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Every text and position comes from the form's resources. It also
        /// sets the value ranges that LoadFrom must respect and wires each control event to the
        /// handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationForm));
            this.checkBoxOpenInExcel = new System.Windows.Forms.CheckBox();
            this.comboBoxOutputFormat = new System.Windows.Forms.ComboBox();
            this.labelOutputFormat = new System.Windows.Forms.Label();
            this.labelDisplayTime = new System.Windows.Forms.Label();
            this.numericUpDownDisplayTime = new System.Windows.Forms.NumericUpDown();
            this.checkBoxSingleStep = new System.Windows.Forms.CheckBox();
            this.imageListButtons = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxTokens = new System.Windows.Forms.CheckBox();
            this.checkBoxShowController = new System.Windows.Forms.CheckBox();
            this.comboBoxProcessTrace = new System.Windows.Forms.ComboBox();
            this.checkBoxRecursivelyTrace = new System.Windows.Forms.CheckBox();
            this.labelSimulationDateTime = new System.Windows.Forms.Label();
            this.labelElapsedCpuTime = new System.Windows.Forms.Label();
            this.progressDuration = new System.Windows.Forms.ProgressBar();
            this.checkBoxRecursivelyAnalysis = new System.Windows.Forms.CheckBox();
            this.buttonEditScenario = new System.Windows.Forms.Button();
            this.comboBoxScenario = new System.Windows.Forms.ComboBox();
            this.checkBoxSimulationOutput = new System.Windows.Forms.CheckBox();
            this.checkBoxExternalData = new System.Windows.Forms.CheckBox();
            this.checkBoxSuppressResources = new System.Windows.Forms.CheckBox();
            this.comboBoxProcessAnalysis = new System.Windows.Forms.ComboBox();
            this.numericUpDownIterations = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPIPeriodicQuantityDeviation = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPIPeriodicArrivalDeviation = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPIPeriodicQuantity = new System.Windows.Forms.NumericUpDown();
            this.comboBoxArrivalPeriod = new System.Windows.Forms.ComboBox();
            this.numericUpDownPIPeriodicArrival = new System.Windows.Forms.NumericUpDown();
            this.radioButtonPIModeContinous = new System.Windows.Forms.RadioButton();
            this.radioButtonPIModePeriodic = new System.Windows.Forms.RadioButton();
            this.radioButtonPIModeFIFO = new System.Windows.Forms.RadioButton();
            this.radioButtonPIModeProcessCompletion = new System.Windows.Forms.RadioButton();
            this.textBoxDurationEndDate = new System.Windows.Forms.TextBox();
            this.textBoxDurationStartDate = new System.Windows.Forms.TextBox();
            this.radioButtonDurationStartDate = new System.Windows.Forms.RadioButton();
            this.radioButtonDurationStartNow = new System.Windows.Forms.RadioButton();
            this.buttonExcelBrowse = new System.Windows.Forms.Button();
            this.textBoxExcelFile = new System.Windows.Forms.TextBox();
            this.textBoxExcelTable = new System.Windows.Forms.TextBox();
            this.buttonAccessBrowse = new System.Windows.Forms.Button();
            this.textBoxAccessFile = new System.Windows.Forms.TextBox();
            this.buttonDbTest = new System.Windows.Forms.Button();
            this.textBoxDbSql = new System.Windows.Forms.TextBox();
            this.buttonDatabaseBrowse = new System.Windows.Forms.Button();
            this.textBoxConnection = new System.Windows.Forms.TextBox();
            this.progressIterations = new System.Windows.Forms.ProgressBar();
            this.checkBoxDisplayData = new System.Windows.Forms.CheckBox();
            this.checkBoxBreakpoint = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayPath = new System.Windows.Forms.CheckBox();
            this.tabPageTrace = new System.Windows.Forms.TabPage();
            this.tabControlTrace = new System.Windows.Forms.TabControl();
            this.tabPageController = new System.Windows.Forms.TabPage();
            this.labelProcessTrace = new System.Windows.Forms.Label();
            this.tabPageMessages = new System.Windows.Forms.TabPage();
            this.logControl = new PelvoLin.ProcessModeler.Addin.Simulation.LogControl();
            this.tabPageBreakpoints = new System.Windows.Forms.TabPage();
            this.breakpointControl = new PelvoLin.ProcessModeler.Addin.Simulation.BreakpointControl();
            this.buttonTraceStop = new System.Windows.Forms.Button();
            this.buttonTraceStart = new System.Windows.Forms.Button();
            this.buttonTracePause = new System.Windows.Forms.Button();
            this.tabPageAnalysis = new System.Windows.Forms.TabPage();
            this.labelPIDesc = new System.Windows.Forms.Label();
            this.labelSimulationDateTimeDesc = new System.Windows.Forms.Label();
            this.labelElapsedCpuTimeDesc = new System.Windows.Forms.Label();
            this.labelPI = new System.Windows.Forms.Label();
            this.tabControlAnalysis = new System.Windows.Forms.TabControl();
            this.tabPageContollerAnalysis = new System.Windows.Forms.TabPage();
            this.panelAnalysisController = new System.Windows.Forms.Panel();
            this.labelScenario = new System.Windows.Forms.Label();
            this.labelProcessAnalysis = new System.Windows.Forms.Label();
            this.tabPagePICreationMode = new System.Windows.Forms.TabPage();
            this.labelDurationInfo = new System.Windows.Forms.Label();
            this.checkBoxDurationEndIterations = new System.Windows.Forms.CheckBox();
            this.tabControlPI = new System.Windows.Forms.TabControl();
            this.tabPagePICreation = new System.Windows.Forms.TabPage();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.tabPagePIProcessing = new System.Windows.Forms.TabPage();
            this.tabPageDuration = new System.Windows.Forms.TabPage();
            this.checkBoxDurationEndPeriod = new System.Windows.Forms.CheckBox();
            this.numericUpDownSeconds = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDownMinutes = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDownHours = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDownDays = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownMonths = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownYears = new System.Windows.Forms.NumericUpDown();
            this.labelTimeLength = new System.Windows.Forms.Label();
            this.buttonDurationEndDate = new System.Windows.Forms.Button();
            this.checkBoxDurationEndDate = new System.Windows.Forms.CheckBox();
            this.buttonDurationStartDate = new System.Windows.Forms.Button();
            this.tabPageInput = new System.Windows.Forms.TabPage();
            this.panelInputLog = new System.Windows.Forms.Panel();
            this.listViewInputLog = new System.Windows.Forms.ListView();
            this.splitterInput = new System.Windows.Forms.Splitter();
            this.panelExternalDataSource = new System.Windows.Forms.Panel();
            this.tabControlInput = new System.Windows.Forms.TabControl();
            this.tabPageExcel = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.tabPageAccess = new System.Windows.Forms.TabPage();
            this.comboBoxAccessTable = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.tabPageDatabase = new System.Windows.Forms.TabPage();
            this.groupBoxDb = new System.Windows.Forms.GroupBox();
            this.comboBoxDbTable = new System.Windows.Forms.ComboBox();
            this.radioButtonDbSql = new System.Windows.Forms.RadioButton();
            this.radioButtonDbTable = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.tabPageOutput = new System.Windows.Forms.TabPage();
            this.checkBoxFullQualified = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.progressStepText = new System.Windows.Forms.Label();
            this.progressSimulationOuput = new System.Windows.Forms.ProgressBar();
            this.progressSimulationOutput = new System.Windows.Forms.ProgressBar();
            this.simulationProgressText = new System.Windows.Forms.Label();
            this.checkBoxSuppressActivityTracing = new System.Windows.Forms.CheckBox();
            this.checkBoxSuppressInstanceTracing = new System.Windows.Forms.CheckBox();
            this.groupExcel = new System.Windows.Forms.GroupBox();
            this.defaultRadio = new System.Windows.Forms.RadioButton();
            this.browseButton = new System.Windows.Forms.Button();
            this.repositoryButton = new System.Windows.Forms.Button();
            this.textBoxBase = new System.Windows.Forms.TextBox();
            this.basedRadio = new System.Windows.Forms.RadioButton();
            this.groupCSV = new System.Windows.Forms.GroupBox();
            this.csvPathText = new System.Windows.Forms.TextBox();
            this.browseCSVFolder = new System.Windows.Forms.Button();
            this.tabPageReplay = new System.Windows.Forms.TabPage();
            this.replayControl = new PelvoLin.ProcessModeler.Addin.Simulation.ReplayControl();
            this.buttonAnalysisStart = new System.Windows.Forms.Button();
            this.buttonAnalysisStop = new System.Windows.Forms.Button();
            this.buttonAnalysisPause = new System.Windows.Forms.Button();
            this.labelEmpty = new System.Windows.Forms.Label();
            this.buttonReplayBack = new System.Windows.Forms.Button();
            this.buttonReplayForward = new System.Windows.Forms.Button();
            this.trackBarReplay = new System.Windows.Forms.TrackBar();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
            this.timerAnalysis = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDisplayTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIterations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicQuantityDeviation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicArrivalDeviation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicQuantity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicArrival)).BeginInit();
            this.tabPageTrace.SuspendLayout();
            this.tabControlTrace.SuspendLayout();
            this.tabPageController.SuspendLayout();
            this.tabPageMessages.SuspendLayout();
            this.tabPageBreakpoints.SuspendLayout();
            this.tabPageAnalysis.SuspendLayout();
            this.tabControlAnalysis.SuspendLayout();
            this.tabPageContollerAnalysis.SuspendLayout();
            this.panelAnalysisController.SuspendLayout();
            this.tabPagePICreationMode.SuspendLayout();
            this.tabControlPI.SuspendLayout();
            this.tabPagePICreation.SuspendLayout();
            this.tabPagePIProcessing.SuspendLayout();
            this.tabPageDuration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSeconds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMonths)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYears)).BeginInit();
            this.tabPageInput.SuspendLayout();
            this.panelInputLog.SuspendLayout();
            this.panelExternalDataSource.SuspendLayout();
            this.tabControlInput.SuspendLayout();
            this.tabPageExcel.SuspendLayout();
            this.tabPageAccess.SuspendLayout();
            this.tabPageDatabase.SuspendLayout();
            this.groupBoxDb.SuspendLayout();
            this.tabPageOutput.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupExcel.SuspendLayout();
            this.groupCSV.SuspendLayout();
            this.tabPageReplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarReplay)).BeginInit();
            this.tabControlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxOpenInExcel
            // 
            resources.ApplyResources(this.checkBoxOpenInExcel, "checkBoxOpenInExcel");
            this.checkBoxOpenInExcel.Checked = true;
            this.checkBoxOpenInExcel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxOpenInExcel.Name = "checkBoxOpenInExcel";
            this.toolTip.SetToolTip(this.checkBoxOpenInExcel, resources.GetString("checkBoxOpenInExcel.ToolTip"));
            // 
            // comboBoxOutputFormat
            // 
            this.comboBoxOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxOutputFormat, "comboBoxOutputFormat");
            this.comboBoxOutputFormat.Name = "comboBoxOutputFormat";
            this.comboBoxOutputFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxOutputFormat_SelectedIndexChanged);
            // 
            // labelOutputFormat
            // 
            resources.ApplyResources(this.labelOutputFormat, "labelOutputFormat");
            this.labelOutputFormat.Name = "labelOutputFormat";
            // 
            // labelDisplayTime
            // 
            resources.ApplyResources(this.labelDisplayTime, "labelDisplayTime");
            this.labelDisplayTime.Name = "labelDisplayTime";
            // 
            // numericUpDownDisplayTime
            // 
            this.numericUpDownDisplayTime.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            resources.ApplyResources(this.numericUpDownDisplayTime, "numericUpDownDisplayTime");
            this.numericUpDownDisplayTime.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numericUpDownDisplayTime.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownDisplayTime.Name = "numericUpDownDisplayTime";
            this.toolTip.SetToolTip(this.numericUpDownDisplayTime, resources.GetString("numericUpDownDisplayTime.ToolTip"));
            this.numericUpDownDisplayTime.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownDisplayTime.ValueChanged += new System.EventHandler(this.numericUpDownDisplayTime_ValueChanged);
            this.numericUpDownDisplayTime.Leave += new System.EventHandler(this.numericUpDownDisplayTime_ValueChanged);
            // 
            // checkBoxSingleStep
            // 
            resources.ApplyResources(this.checkBoxSingleStep, "checkBoxSingleStep");
            this.checkBoxSingleStep.Name = "checkBoxSingleStep";
            this.toolTip.SetToolTip(this.checkBoxSingleStep, resources.GetString("checkBoxSingleStep.ToolTip"));
            this.checkBoxSingleStep.CheckedChanged += new System.EventHandler(this.checkBoxSingleStep_CheckedChanged);
            // 
            // imageListButtons
            // 
            this.imageListButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButtons.ImageStream")));
            this.imageListButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListButtons.Images.SetKeyName(0, "");
            this.imageListButtons.Images.SetKeyName(1, "");
            this.imageListButtons.Images.SetKeyName(2, "");
            this.imageListButtons.Images.SetKeyName(3, "");
            this.imageListButtons.Images.SetKeyName(4, "");
            this.imageListButtons.Images.SetKeyName(5, "");
            this.imageListButtons.Images.SetKeyName(6, "");
            // 
            // checkBoxTokens
            // 
            resources.ApplyResources(this.checkBoxTokens, "checkBoxTokens");
            this.checkBoxTokens.Checked = true;
            this.checkBoxTokens.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxTokens.Name = "checkBoxTokens";
            this.toolTip.SetToolTip(this.checkBoxTokens, resources.GetString("checkBoxTokens.ToolTip"));
            this.checkBoxTokens.CheckedChanged += new System.EventHandler(this.checkBoxTokens_CheckedChanged);
            // 
            // checkBoxShowController
            // 
            resources.ApplyResources(this.checkBoxShowController, "checkBoxShowController");
            this.checkBoxShowController.Checked = true;
            this.checkBoxShowController.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowController.Name = "checkBoxShowController";
            this.toolTip.SetToolTip(this.checkBoxShowController, resources.GetString("checkBoxShowController.ToolTip"));
            this.checkBoxShowController.CheckedChanged += new System.EventHandler(this.checkBoxShowController_CheckedChanged);
            // 
            // comboBoxProcessTrace
            // 
            this.comboBoxProcessTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxProcessTrace, "comboBoxProcessTrace");
            this.comboBoxProcessTrace.Name = "comboBoxProcessTrace";
            this.toolTip.SetToolTip(this.comboBoxProcessTrace, resources.GetString("comboBoxProcessTrace.ToolTip"));
            // 
            // checkBoxRecursivelyTrace
            // 
            resources.ApplyResources(this.checkBoxRecursivelyTrace, "checkBoxRecursivelyTrace");
            this.checkBoxRecursivelyTrace.Checked = true;
            this.checkBoxRecursivelyTrace.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRecursivelyTrace.Name = "checkBoxRecursivelyTrace";
            this.toolTip.SetToolTip(this.checkBoxRecursivelyTrace, resources.GetString("checkBoxRecursivelyTrace.ToolTip"));
            // 
            // labelSimulationDateTime
            // 
            resources.ApplyResources(this.labelSimulationDateTime, "labelSimulationDateTime");
            this.labelSimulationDateTime.BackColor = System.Drawing.Color.Black;
            this.labelSimulationDateTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSimulationDateTime.ForeColor = System.Drawing.Color.Lime;
            this.labelSimulationDateTime.Name = "labelSimulationDateTime";
            this.toolTip.SetToolTip(this.labelSimulationDateTime, resources.GetString("labelSimulationDateTime.ToolTip"));
            this.labelSimulationDateTime.Click += new System.EventHandler(this.labelSimulationDateTime_Click);
            // 
            // labelElapsedCpuTime
            // 
            resources.ApplyResources(this.labelElapsedCpuTime, "labelElapsedCpuTime");
            this.labelElapsedCpuTime.BackColor = System.Drawing.Color.Black;
            this.labelElapsedCpuTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelElapsedCpuTime.ForeColor = System.Drawing.Color.Lime;
            this.labelElapsedCpuTime.Name = "labelElapsedCpuTime";
            this.toolTip.SetToolTip(this.labelElapsedCpuTime, resources.GetString("labelElapsedCpuTime.ToolTip"));
            // 
            // progressDuration
            // 
            resources.ApplyResources(this.progressDuration, "progressDuration");
            this.progressDuration.Name = "progressDuration";
            this.toolTip.SetToolTip(this.progressDuration, resources.GetString("progressDuration.ToolTip"));
            // 
            // checkBoxRecursivelyAnalysis
            // 
            resources.ApplyResources(this.checkBoxRecursivelyAnalysis, "checkBoxRecursivelyAnalysis");
            this.checkBoxRecursivelyAnalysis.Checked = true;
            this.checkBoxRecursivelyAnalysis.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRecursivelyAnalysis.Name = "checkBoxRecursivelyAnalysis";
            this.toolTip.SetToolTip(this.checkBoxRecursivelyAnalysis, resources.GetString("checkBoxRecursivelyAnalysis.ToolTip"));
            // 
            // buttonEditScenario
            // 
            resources.ApplyResources(this.buttonEditScenario, "buttonEditScenario");
            this.buttonEditScenario.Name = "buttonEditScenario";
            this.toolTip.SetToolTip(this.buttonEditScenario, resources.GetString("buttonEditScenario.ToolTip"));
            this.buttonEditScenario.Click += new System.EventHandler(this.buttonEditScenario_Click);
            // 
            // comboBoxScenario
            // 
            resources.ApplyResources(this.comboBoxScenario, "comboBoxScenario");
            this.comboBoxScenario.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxScenario.Name = "comboBoxScenario";
            this.toolTip.SetToolTip(this.comboBoxScenario, resources.GetString("comboBoxScenario.ToolTip"));
            this.comboBoxScenario.SelectedIndexChanged += new System.EventHandler(this.comboBoxScenario_SelectedIndexChanged);
            // 
            // checkBoxSimulationOutput
            // 
            resources.ApplyResources(this.checkBoxSimulationOutput, "checkBoxSimulationOutput");
            this.checkBoxSimulationOutput.Name = "checkBoxSimulationOutput";
            this.toolTip.SetToolTip(this.checkBoxSimulationOutput, resources.GetString("checkBoxSimulationOutput.ToolTip"));
            // 
            // checkBoxExternalData
            // 
            resources.ApplyResources(this.checkBoxExternalData, "checkBoxExternalData");
            this.checkBoxExternalData.Name = "checkBoxExternalData";
            this.toolTip.SetToolTip(this.checkBoxExternalData, resources.GetString("checkBoxExternalData.ToolTip"));
            this.checkBoxExternalData.CheckedChanged += new System.EventHandler(this.checkBoxExternalData_CheckedChanged);
            // 
            // checkBoxSuppressResources
            // 
            resources.ApplyResources(this.checkBoxSuppressResources, "checkBoxSuppressResources");
            this.checkBoxSuppressResources.Name = "checkBoxSuppressResources";
            this.toolTip.SetToolTip(this.checkBoxSuppressResources, resources.GetString("checkBoxSuppressResources.ToolTip"));
            this.checkBoxSuppressResources.CheckedChanged += new System.EventHandler(this.checkBoxSuppressResources_CheckedChanged);
            // 
            // comboBoxProcessAnalysis
            // 
            resources.ApplyResources(this.comboBoxProcessAnalysis, "comboBoxProcessAnalysis");
            this.comboBoxProcessAnalysis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxProcessAnalysis.Name = "comboBoxProcessAnalysis";
            this.toolTip.SetToolTip(this.comboBoxProcessAnalysis, resources.GetString("comboBoxProcessAnalysis.ToolTip"));
            // 
            // numericUpDownIterations
            // 
            this.numericUpDownIterations.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this.numericUpDownIterations, "numericUpDownIterations");
            this.numericUpDownIterations.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownIterations.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownIterations.Name = "numericUpDownIterations";
            this.toolTip.SetToolTip(this.numericUpDownIterations, resources.GetString("numericUpDownIterations.ToolTip"));
            this.numericUpDownIterations.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // numericUpDownPIPeriodicQuantityDeviation
            // 
            resources.ApplyResources(this.numericUpDownPIPeriodicQuantityDeviation, "numericUpDownPIPeriodicQuantityDeviation");
            this.numericUpDownPIPeriodicQuantityDeviation.Name = "numericUpDownPIPeriodicQuantityDeviation";
            this.toolTip.SetToolTip(this.numericUpDownPIPeriodicQuantityDeviation, resources.GetString("numericUpDownPIPeriodicQuantityDeviation.ToolTip"));
            // 
            // numericUpDownPIPeriodicArrivalDeviation
            // 
            resources.ApplyResources(this.numericUpDownPIPeriodicArrivalDeviation, "numericUpDownPIPeriodicArrivalDeviation");
            this.numericUpDownPIPeriodicArrivalDeviation.Name = "numericUpDownPIPeriodicArrivalDeviation";
            this.toolTip.SetToolTip(this.numericUpDownPIPeriodicArrivalDeviation, resources.GetString("numericUpDownPIPeriodicArrivalDeviation.ToolTip"));
            // 
            // numericUpDownPIPeriodicQuantity
            // 
            resources.ApplyResources(this.numericUpDownPIPeriodicQuantity, "numericUpDownPIPeriodicQuantity");
            this.numericUpDownPIPeriodicQuantity.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownPIPeriodicQuantity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPIPeriodicQuantity.Name = "numericUpDownPIPeriodicQuantity";
            this.toolTip.SetToolTip(this.numericUpDownPIPeriodicQuantity, resources.GetString("numericUpDownPIPeriodicQuantity.ToolTip"));
            this.numericUpDownPIPeriodicQuantity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // comboBoxArrivalPeriod
            // 
            this.comboBoxArrivalPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxArrivalPeriod, "comboBoxArrivalPeriod");
            this.comboBoxArrivalPeriod.Name = "comboBoxArrivalPeriod";
            this.toolTip.SetToolTip(this.comboBoxArrivalPeriod, resources.GetString("comboBoxArrivalPeriod.ToolTip"));
            // 
            // numericUpDownPIPeriodicArrival
            // 
            resources.ApplyResources(this.numericUpDownPIPeriodicArrival, "numericUpDownPIPeriodicArrival");
            this.numericUpDownPIPeriodicArrival.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownPIPeriodicArrival.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPIPeriodicArrival.Name = "numericUpDownPIPeriodicArrival";
            this.toolTip.SetToolTip(this.numericUpDownPIPeriodicArrival, resources.GetString("numericUpDownPIPeriodicArrival.ToolTip"));
            this.numericUpDownPIPeriodicArrival.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // radioButtonPIModeContinous
            // 
            resources.ApplyResources(this.radioButtonPIModeContinous, "radioButtonPIModeContinous");
            this.radioButtonPIModeContinous.Name = "radioButtonPIModeContinous";
            this.toolTip.SetToolTip(this.radioButtonPIModeContinous, resources.GetString("radioButtonPIModeContinous.ToolTip"));
            this.radioButtonPIModeContinous.CheckedChanged += new System.EventHandler(this.radioButtonPIMode_CheckedChanged);
            // 
            // radioButtonPIModePeriodic
            // 
            this.radioButtonPIModePeriodic.Checked = true;
            resources.ApplyResources(this.radioButtonPIModePeriodic, "radioButtonPIModePeriodic");
            this.radioButtonPIModePeriodic.Name = "radioButtonPIModePeriodic";
            this.radioButtonPIModePeriodic.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonPIModePeriodic, resources.GetString("radioButtonPIModePeriodic.ToolTip"));
            this.radioButtonPIModePeriodic.CheckedChanged += new System.EventHandler(this.radioButtonPIMode_CheckedChanged);
            // 
            // radioButtonPIModeFIFO
            // 
            resources.ApplyResources(this.radioButtonPIModeFIFO, "radioButtonPIModeFIFO");
            this.radioButtonPIModeFIFO.Name = "radioButtonPIModeFIFO";
            this.toolTip.SetToolTip(this.radioButtonPIModeFIFO, resources.GetString("radioButtonPIModeFIFO.ToolTip"));
            // 
            // radioButtonPIModeProcessCompletion
            // 
            this.radioButtonPIModeProcessCompletion.Checked = true;
            resources.ApplyResources(this.radioButtonPIModeProcessCompletion, "radioButtonPIModeProcessCompletion");
            this.radioButtonPIModeProcessCompletion.Name = "radioButtonPIModeProcessCompletion";
            this.radioButtonPIModeProcessCompletion.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonPIModeProcessCompletion, resources.GetString("radioButtonPIModeProcessCompletion.ToolTip"));
            // 
            // textBoxDurationEndDate
            // 
            resources.ApplyResources(this.textBoxDurationEndDate, "textBoxDurationEndDate");
            this.textBoxDurationEndDate.Name = "textBoxDurationEndDate";
            this.textBoxDurationEndDate.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxDurationEndDate, resources.GetString("textBoxDurationEndDate.ToolTip"));
            // 
            // textBoxDurationStartDate
            // 
            resources.ApplyResources(this.textBoxDurationStartDate, "textBoxDurationStartDate");
            this.textBoxDurationStartDate.Name = "textBoxDurationStartDate";
            this.textBoxDurationStartDate.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxDurationStartDate, resources.GetString("textBoxDurationStartDate.ToolTip"));
            // 
            // radioButtonDurationStartDate
            // 
            resources.ApplyResources(this.radioButtonDurationStartDate, "radioButtonDurationStartDate");
            this.radioButtonDurationStartDate.Name = "radioButtonDurationStartDate";
            this.toolTip.SetToolTip(this.radioButtonDurationStartDate, resources.GetString("radioButtonDurationStartDate.ToolTip"));
            this.radioButtonDurationStartDate.CheckedChanged += new System.EventHandler(this.radioButtonDurationStart_CheckedChanged);
            // 
            // radioButtonDurationStartNow
            // 
            this.radioButtonDurationStartNow.Checked = true;
            resources.ApplyResources(this.radioButtonDurationStartNow, "radioButtonDurationStartNow");
            this.radioButtonDurationStartNow.Name = "radioButtonDurationStartNow";
            this.radioButtonDurationStartNow.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonDurationStartNow, resources.GetString("radioButtonDurationStartNow.ToolTip"));
            this.radioButtonDurationStartNow.CheckedChanged += new System.EventHandler(this.radioButtonDurationStart_CheckedChanged);
            // 
            // buttonExcelBrowse
            // 
            resources.ApplyResources(this.buttonExcelBrowse, "buttonExcelBrowse");
            this.buttonExcelBrowse.Name = "buttonExcelBrowse";
            this.toolTip.SetToolTip(this.buttonExcelBrowse, resources.GetString("buttonExcelBrowse.ToolTip"));
            this.buttonExcelBrowse.Click += new System.EventHandler(this.buttonExcelBrowse_Click);
            // 
            // textBoxExcelFile
            // 
            resources.ApplyResources(this.textBoxExcelFile, "textBoxExcelFile");
            this.textBoxExcelFile.Name = "textBoxExcelFile";
            this.toolTip.SetToolTip(this.textBoxExcelFile, resources.GetString("textBoxExcelFile.ToolTip"));
            // 
            // textBoxExcelTable
            // 
            resources.ApplyResources(this.textBoxExcelTable, "textBoxExcelTable");
            this.textBoxExcelTable.Name = "textBoxExcelTable";
            this.toolTip.SetToolTip(this.textBoxExcelTable, resources.GetString("textBoxExcelTable.ToolTip"));
            // 
            // buttonAccessBrowse
            // 
            resources.ApplyResources(this.buttonAccessBrowse, "buttonAccessBrowse");
            this.buttonAccessBrowse.Name = "buttonAccessBrowse";
            this.toolTip.SetToolTip(this.buttonAccessBrowse, resources.GetString("buttonAccessBrowse.ToolTip"));
            this.buttonAccessBrowse.Click += new System.EventHandler(this.buttonAccessBrowse_Click);
            // 
            // textBoxAccessFile
            // 
            resources.ApplyResources(this.textBoxAccessFile, "textBoxAccessFile");
            this.textBoxAccessFile.Name = "textBoxAccessFile";
            this.toolTip.SetToolTip(this.textBoxAccessFile, resources.GetString("textBoxAccessFile.ToolTip"));
            // 
            // buttonDbTest
            // 
            resources.ApplyResources(this.buttonDbTest, "buttonDbTest");
            this.buttonDbTest.ImageList = this.imageListButtons;
            this.buttonDbTest.Name = "buttonDbTest";
            this.toolTip.SetToolTip(this.buttonDbTest, resources.GetString("buttonDbTest.ToolTip"));
            this.buttonDbTest.Click += new System.EventHandler(this.buttonDbTest_Click);
            // 
            // textBoxDbSql
            // 
            resources.ApplyResources(this.textBoxDbSql, "textBoxDbSql");
            this.textBoxDbSql.Name = "textBoxDbSql";
            this.toolTip.SetToolTip(this.textBoxDbSql, resources.GetString("textBoxDbSql.ToolTip"));
            this.textBoxDbSql.TextChanged += new System.EventHandler(this.dbCommand_Changed);
            // 
            // buttonDatabaseBrowse
            // 
            resources.ApplyResources(this.buttonDatabaseBrowse, "buttonDatabaseBrowse");
            this.buttonDatabaseBrowse.Name = "buttonDatabaseBrowse";
            this.toolTip.SetToolTip(this.buttonDatabaseBrowse, resources.GetString("buttonDatabaseBrowse.ToolTip"));
            this.buttonDatabaseBrowse.Click += new System.EventHandler(this.buttonDatabaseBrowse_Click);
            // 
            // textBoxConnection
            // 
            resources.ApplyResources(this.textBoxConnection, "textBoxConnection");
            this.textBoxConnection.Name = "textBoxConnection";
            this.textBoxConnection.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxConnection, resources.GetString("textBoxConnection.ToolTip"));
            // 
            // progressIterations
            // 
            resources.ApplyResources(this.progressIterations, "progressIterations");
            this.progressIterations.Name = "progressIterations";
            this.toolTip.SetToolTip(this.progressIterations, resources.GetString("progressIterations.ToolTip"));
            // 
            // checkBoxDisplayData
            // 
            resources.ApplyResources(this.checkBoxDisplayData, "checkBoxDisplayData");
            this.checkBoxDisplayData.Name = "checkBoxDisplayData";
            this.toolTip.SetToolTip(this.checkBoxDisplayData, resources.GetString("checkBoxDisplayData.ToolTip"));
            this.checkBoxDisplayData.UseVisualStyleBackColor = true;
            this.checkBoxDisplayData.CheckedChanged += new System.EventHandler(this.checkBoxDisplayData_CheckedChanged);
            // 
            // checkBoxBreakpoint
            // 
            resources.ApplyResources(this.checkBoxBreakpoint, "checkBoxBreakpoint");
            this.checkBoxBreakpoint.Checked = true;
            this.checkBoxBreakpoint.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBreakpoint.Name = "checkBoxBreakpoint";
            this.toolTip.SetToolTip(this.checkBoxBreakpoint, resources.GetString("checkBoxBreakpoint.ToolTip"));
            this.checkBoxBreakpoint.CheckedChanged += new System.EventHandler(this.checkBoxBreakpoint_CheckedChanged_1);
            // 
            // checkBoxDisplayPath
            // 
            resources.ApplyResources(this.checkBoxDisplayPath, "checkBoxDisplayPath");
            this.checkBoxDisplayPath.Checked = true;
            this.checkBoxDisplayPath.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDisplayPath.Name = "checkBoxDisplayPath";
            this.toolTip.SetToolTip(this.checkBoxDisplayPath, resources.GetString("checkBoxDisplayPath.ToolTip"));
            // 
            // tabPageTrace
            // 
            this.tabPageTrace.Controls.Add(this.tabControlTrace);
            this.tabPageTrace.Controls.Add(this.buttonTraceStop);
            this.tabPageTrace.Controls.Add(this.buttonTraceStart);
            this.tabPageTrace.Controls.Add(this.buttonTracePause);
            resources.ApplyResources(this.tabPageTrace, "tabPageTrace");
            this.tabPageTrace.Name = "tabPageTrace";
            this.tabPageTrace.UseVisualStyleBackColor = true;
            // 
            // tabControlTrace
            // 
            resources.ApplyResources(this.tabControlTrace, "tabControlTrace");
            this.tabControlTrace.Controls.Add(this.tabPageController);
            this.tabControlTrace.Controls.Add(this.tabPageMessages);
            this.tabControlTrace.Controls.Add(this.tabPageBreakpoints);
            this.tabControlTrace.Name = "tabControlTrace";
            this.tabControlTrace.SelectedIndex = 0;
            // 
            // tabPageController
            // 
            this.tabPageController.Controls.Add(this.checkBoxDisplayPath);
            this.tabPageController.Controls.Add(this.checkBoxTokens);
            this.tabPageController.Controls.Add(this.checkBoxShowController);
            this.tabPageController.Controls.Add(this.comboBoxProcessTrace);
            this.tabPageController.Controls.Add(this.checkBoxRecursivelyTrace);
            this.tabPageController.Controls.Add(this.checkBoxSingleStep);
            this.tabPageController.Controls.Add(this.numericUpDownDisplayTime);
            this.tabPageController.Controls.Add(this.labelProcessTrace);
            this.tabPageController.Controls.Add(this.labelDisplayTime);
            resources.ApplyResources(this.tabPageController, "tabPageController");
            this.tabPageController.Name = "tabPageController";
            // 
            // labelProcessTrace
            // 
            resources.ApplyResources(this.labelProcessTrace, "labelProcessTrace");
            this.labelProcessTrace.Name = "labelProcessTrace";
            // 
            // tabPageMessages
            // 
            this.tabPageMessages.Controls.Add(this.logControl);
            resources.ApplyResources(this.tabPageMessages, "tabPageMessages");
            this.tabPageMessages.Name = "tabPageMessages";
            // 
            // logControl
            // 
            resources.ApplyResources(this.logControl, "logControl");
            this.logControl.Name = "logControl";
            // 
            // tabPageBreakpoints
            // 
            this.tabPageBreakpoints.Controls.Add(this.checkBoxBreakpoint);
            this.tabPageBreakpoints.Controls.Add(this.breakpointControl);
            resources.ApplyResources(this.tabPageBreakpoints, "tabPageBreakpoints");
            this.tabPageBreakpoints.Name = "tabPageBreakpoints";
            // 
            // breakpointControl
            // 
            resources.ApplyResources(this.breakpointControl, "breakpointControl");
            this.breakpointControl.Name = "breakpointControl";
            // 
            // buttonTraceStop
            // 
            resources.ApplyResources(this.buttonTraceStop, "buttonTraceStop");
            this.buttonTraceStop.ImageList = this.imageListButtons;
            this.buttonTraceStop.Name = "buttonTraceStop";
            this.buttonTraceStop.Click += new System.EventHandler(this.buttonTraceStop_Click);
            // 
            // buttonTraceStart
            // 
            resources.ApplyResources(this.buttonTraceStart, "buttonTraceStart");
            this.buttonTraceStart.ImageList = this.imageListButtons;
            this.buttonTraceStart.Name = "buttonTraceStart";
            this.buttonTraceStart.Click += new System.EventHandler(this.buttonTraceStart_Click);
            // 
            // buttonTracePause
            // 
            resources.ApplyResources(this.buttonTracePause, "buttonTracePause");
            this.buttonTracePause.ImageList = this.imageListButtons;
            this.buttonTracePause.Name = "buttonTracePause";
            this.buttonTracePause.Click += new System.EventHandler(this.buttonTracePause_Click);
            // 
            // tabPageAnalysis
            // 
            this.tabPageAnalysis.Controls.Add(this.labelPIDesc);
            this.tabPageAnalysis.Controls.Add(this.labelSimulationDateTime);
            this.tabPageAnalysis.Controls.Add(this.labelSimulationDateTimeDesc);
            this.tabPageAnalysis.Controls.Add(this.labelElapsedCpuTime);
            this.tabPageAnalysis.Controls.Add(this.labelElapsedCpuTimeDesc);
            this.tabPageAnalysis.Controls.Add(this.progressDuration);
            this.tabPageAnalysis.Controls.Add(this.labelPI);
            this.tabPageAnalysis.Controls.Add(this.tabControlAnalysis);
            this.tabPageAnalysis.Controls.Add(this.progressIterations);
            this.tabPageAnalysis.Controls.Add(this.buttonAnalysisStart);
            this.tabPageAnalysis.Controls.Add(this.buttonAnalysisStop);
            this.tabPageAnalysis.Controls.Add(this.buttonAnalysisPause);
            this.tabPageAnalysis.Controls.Add(this.labelEmpty);
            this.tabPageAnalysis.Controls.Add(this.buttonReplayBack);
            this.tabPageAnalysis.Controls.Add(this.buttonReplayForward);
            this.tabPageAnalysis.Controls.Add(this.trackBarReplay);
            resources.ApplyResources(this.tabPageAnalysis, "tabPageAnalysis");
            this.tabPageAnalysis.Name = "tabPageAnalysis";
            this.tabPageAnalysis.UseVisualStyleBackColor = true;
            // 
            // labelPIDesc
            // 
            resources.ApplyResources(this.labelPIDesc, "labelPIDesc");
            this.labelPIDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelPIDesc.Name = "labelPIDesc";
            // 
            // labelSimulationDateTimeDesc
            // 
            resources.ApplyResources(this.labelSimulationDateTimeDesc, "labelSimulationDateTimeDesc");
            this.labelSimulationDateTimeDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSimulationDateTimeDesc.Name = "labelSimulationDateTimeDesc";
            this.labelSimulationDateTimeDesc.Click += new System.EventHandler(this.labelSimulationDateTime_Click);
            // 
            // labelElapsedCpuTimeDesc
            // 
            resources.ApplyResources(this.labelElapsedCpuTimeDesc, "labelElapsedCpuTimeDesc");
            this.labelElapsedCpuTimeDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelElapsedCpuTimeDesc.Name = "labelElapsedCpuTimeDesc";
            // 
            // labelPI
            // 
            resources.ApplyResources(this.labelPI, "labelPI");
            this.labelPI.BackColor = System.Drawing.Color.Black;
            this.labelPI.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelPI.ForeColor = System.Drawing.Color.Lime;
            this.labelPI.Name = "labelPI";
            // 
            // tabControlAnalysis
            // 
            resources.ApplyResources(this.tabControlAnalysis, "tabControlAnalysis");
            this.tabControlAnalysis.Controls.Add(this.tabPageContollerAnalysis);
            this.tabControlAnalysis.Controls.Add(this.tabPagePICreationMode);
            this.tabControlAnalysis.Controls.Add(this.tabPageDuration);
            this.tabControlAnalysis.Controls.Add(this.tabPageInput);
            this.tabControlAnalysis.Controls.Add(this.tabPageOutput);
            this.tabControlAnalysis.Controls.Add(this.tabPageReplay);
            this.tabControlAnalysis.Name = "tabControlAnalysis";
            this.tabControlAnalysis.SelectedIndex = 0;
            this.tabControlAnalysis.SelectedIndexChanged += new System.EventHandler(this.tabControlAnalysis_SelectedIndexChanged);
            // 
            // tabPageContollerAnalysis
            // 
            this.tabPageContollerAnalysis.Controls.Add(this.panelAnalysisController);
            resources.ApplyResources(this.tabPageContollerAnalysis, "tabPageContollerAnalysis");
            this.tabPageContollerAnalysis.Name = "tabPageContollerAnalysis";
            // 
            // panelAnalysisController
            // 
            this.panelAnalysisController.Controls.Add(this.checkBoxDisplayData);
            this.panelAnalysisController.Controls.Add(this.checkBoxRecursivelyAnalysis);
            this.panelAnalysisController.Controls.Add(this.buttonEditScenario);
            this.panelAnalysisController.Controls.Add(this.comboBoxScenario);
            this.panelAnalysisController.Controls.Add(this.labelScenario);
            this.panelAnalysisController.Controls.Add(this.checkBoxSimulationOutput);
            this.panelAnalysisController.Controls.Add(this.checkBoxExternalData);
            this.panelAnalysisController.Controls.Add(this.checkBoxSuppressResources);
            this.panelAnalysisController.Controls.Add(this.comboBoxProcessAnalysis);
            this.panelAnalysisController.Controls.Add(this.labelProcessAnalysis);
            resources.ApplyResources(this.panelAnalysisController, "panelAnalysisController");
            this.panelAnalysisController.Name = "panelAnalysisController";
            // 
            // labelScenario
            // 
            resources.ApplyResources(this.labelScenario, "labelScenario");
            this.labelScenario.Name = "labelScenario";
            // 
            // labelProcessAnalysis
            // 
            resources.ApplyResources(this.labelProcessAnalysis, "labelProcessAnalysis");
            this.labelProcessAnalysis.Name = "labelProcessAnalysis";
            // 
            // tabPagePICreationMode
            // 
            this.tabPagePICreationMode.Controls.Add(this.labelDurationInfo);
            this.tabPagePICreationMode.Controls.Add(this.numericUpDownIterations);
            this.tabPagePICreationMode.Controls.Add(this.checkBoxDurationEndIterations);
            this.tabPagePICreationMode.Controls.Add(this.tabControlPI);
            resources.ApplyResources(this.tabPagePICreationMode, "tabPagePICreationMode");
            this.tabPagePICreationMode.Name = "tabPagePICreationMode";
            // 
            // labelDurationInfo
            // 
            resources.ApplyResources(this.labelDurationInfo, "labelDurationInfo");
            this.labelDurationInfo.Name = "labelDurationInfo";
            // 
            // checkBoxDurationEndIterations
            // 
            this.checkBoxDurationEndIterations.Checked = true;
            this.checkBoxDurationEndIterations.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxDurationEndIterations, "checkBoxDurationEndIterations");
            this.checkBoxDurationEndIterations.Name = "checkBoxDurationEndIterations";
            this.checkBoxDurationEndIterations.CheckedChanged += new System.EventHandler(this.checkBoxDurationEnd_CheckedChanged);
            // 
            // tabControlPI
            // 
            resources.ApplyResources(this.tabControlPI, "tabControlPI");
            this.tabControlPI.Controls.Add(this.tabPagePICreation);
            this.tabControlPI.Controls.Add(this.tabPagePIProcessing);
            this.tabControlPI.Name = "tabControlPI";
            this.tabControlPI.SelectedIndex = 0;
            // 
            // tabPagePICreation
            // 
            this.tabPagePICreation.Controls.Add(this.label16);
            this.tabPagePICreation.Controls.Add(this.numericUpDownPIPeriodicQuantityDeviation);
            this.tabPagePICreation.Controls.Add(this.numericUpDownPIPeriodicArrivalDeviation);
            this.tabPagePICreation.Controls.Add(this.numericUpDownPIPeriodicQuantity);
            this.tabPagePICreation.Controls.Add(this.label15);
            this.tabPagePICreation.Controls.Add(this.comboBoxArrivalPeriod);
            this.tabPagePICreation.Controls.Add(this.label14);
            this.tabPagePICreation.Controls.Add(this.numericUpDownPIPeriodicArrival);
            this.tabPagePICreation.Controls.Add(this.label9);
            this.tabPagePICreation.Controls.Add(this.radioButtonPIModeContinous);
            this.tabPagePICreation.Controls.Add(this.radioButtonPIModePeriodic);
            this.tabPagePICreation.Controls.Add(this.label17);
            this.tabPagePICreation.Controls.Add(this.label19);
            this.tabPagePICreation.Controls.Add(this.label20);
            resources.ApplyResources(this.tabPagePICreation, "tabPagePICreation");
            this.tabPagePICreation.Name = "tabPagePICreation";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // tabPagePIProcessing
            // 
            this.tabPagePIProcessing.Controls.Add(this.radioButtonPIModeFIFO);
            this.tabPagePIProcessing.Controls.Add(this.radioButtonPIModeProcessCompletion);
            resources.ApplyResources(this.tabPagePIProcessing, "tabPagePIProcessing");
            this.tabPagePIProcessing.Name = "tabPagePIProcessing";
            // 
            // tabPageDuration
            // 
            this.tabPageDuration.Controls.Add(this.checkBoxDurationEndPeriod);
            this.tabPageDuration.Controls.Add(this.numericUpDownSeconds);
            this.tabPageDuration.Controls.Add(this.label5);
            this.tabPageDuration.Controls.Add(this.numericUpDownMinutes);
            this.tabPageDuration.Controls.Add(this.label4);
            this.tabPageDuration.Controls.Add(this.numericUpDownHours);
            this.tabPageDuration.Controls.Add(this.label3);
            this.tabPageDuration.Controls.Add(this.numericUpDownDays);
            this.tabPageDuration.Controls.Add(this.label2);
            this.tabPageDuration.Controls.Add(this.numericUpDownMonths);
            this.tabPageDuration.Controls.Add(this.label1);
            this.tabPageDuration.Controls.Add(this.numericUpDownYears);
            this.tabPageDuration.Controls.Add(this.labelTimeLength);
            this.tabPageDuration.Controls.Add(this.buttonDurationEndDate);
            this.tabPageDuration.Controls.Add(this.textBoxDurationEndDate);
            this.tabPageDuration.Controls.Add(this.checkBoxDurationEndDate);
            this.tabPageDuration.Controls.Add(this.buttonDurationStartDate);
            this.tabPageDuration.Controls.Add(this.textBoxDurationStartDate);
            this.tabPageDuration.Controls.Add(this.radioButtonDurationStartDate);
            this.tabPageDuration.Controls.Add(this.radioButtonDurationStartNow);
            resources.ApplyResources(this.tabPageDuration, "tabPageDuration");
            this.tabPageDuration.Name = "tabPageDuration";
            // 
            // checkBoxDurationEndPeriod
            // 
            resources.ApplyResources(this.checkBoxDurationEndPeriod, "checkBoxDurationEndPeriod");
            this.checkBoxDurationEndPeriod.Name = "checkBoxDurationEndPeriod";
            this.checkBoxDurationEndPeriod.CheckedChanged += new System.EventHandler(this.checkBoxDurationEnd_CheckedChanged);
            // 
            // numericUpDownSeconds
            // 
            resources.ApplyResources(this.numericUpDownSeconds, "numericUpDownSeconds");
            this.numericUpDownSeconds.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownSeconds.Name = "numericUpDownSeconds";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // numericUpDownMinutes
            // 
            resources.ApplyResources(this.numericUpDownMinutes, "numericUpDownMinutes");
            this.numericUpDownMinutes.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownMinutes.Name = "numericUpDownMinutes";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numericUpDownHours
            // 
            resources.ApplyResources(this.numericUpDownHours, "numericUpDownHours");
            this.numericUpDownHours.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownHours.Name = "numericUpDownHours";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // numericUpDownDays
            // 
            resources.ApplyResources(this.numericUpDownDays, "numericUpDownDays");
            this.numericUpDownDays.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownDays.Name = "numericUpDownDays";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // numericUpDownMonths
            // 
            resources.ApplyResources(this.numericUpDownMonths, "numericUpDownMonths");
            this.numericUpDownMonths.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownMonths.Name = "numericUpDownMonths";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // numericUpDownYears
            // 
            resources.ApplyResources(this.numericUpDownYears, "numericUpDownYears");
            this.numericUpDownYears.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownYears.Name = "numericUpDownYears";
            // 
            // labelTimeLength
            // 
            resources.ApplyResources(this.labelTimeLength, "labelTimeLength");
            this.labelTimeLength.Name = "labelTimeLength";
            // 
            // buttonDurationEndDate
            // 
            resources.ApplyResources(this.buttonDurationEndDate, "buttonDurationEndDate");
            this.buttonDurationEndDate.Name = "buttonDurationEndDate";
            this.buttonDurationEndDate.Click += new System.EventHandler(this.buttonTimePeriodEnd_Click);
            // 
            // checkBoxDurationEndDate
            // 
            resources.ApplyResources(this.checkBoxDurationEndDate, "checkBoxDurationEndDate");
            this.checkBoxDurationEndDate.Name = "checkBoxDurationEndDate";
            this.checkBoxDurationEndDate.CheckedChanged += new System.EventHandler(this.checkBoxDurationEnd_CheckedChanged);
            // 
            // buttonDurationStartDate
            // 
            resources.ApplyResources(this.buttonDurationStartDate, "buttonDurationStartDate");
            this.buttonDurationStartDate.Name = "buttonDurationStartDate";
            this.buttonDurationStartDate.Click += new System.EventHandler(this.buttonTimePeriodStart_Click);
            // 
            // tabPageInput
            // 
            this.tabPageInput.Controls.Add(this.panelInputLog);
            this.tabPageInput.Controls.Add(this.splitterInput);
            this.tabPageInput.Controls.Add(this.panelExternalDataSource);
            resources.ApplyResources(this.tabPageInput, "tabPageInput");
            this.tabPageInput.Name = "tabPageInput";
            // 
            // panelInputLog
            // 
            this.panelInputLog.Controls.Add(this.listViewInputLog);
            resources.ApplyResources(this.panelInputLog, "panelInputLog");
            this.panelInputLog.Name = "panelInputLog";
            // 
            // listViewInputLog
            // 
            this.listViewInputLog.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.listViewInputLog, "listViewInputLog");
            this.listViewInputLog.MultiSelect = false;
            this.listViewInputLog.Name = "listViewInputLog";
            this.listViewInputLog.UseCompatibleStateImageBehavior = false;
            this.listViewInputLog.View = System.Windows.Forms.View.List;
            this.listViewInputLog.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewInputLog_MouseUp);
            // 
            // splitterInput
            // 
            this.splitterInput.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitterInput, "splitterInput");
            this.splitterInput.Name = "splitterInput";
            this.splitterInput.TabStop = false;
            // 
            // panelExternalDataSource
            // 
            this.panelExternalDataSource.Controls.Add(this.tabControlInput);
            resources.ApplyResources(this.panelExternalDataSource, "panelExternalDataSource");
            this.panelExternalDataSource.Name = "panelExternalDataSource";
            // 
            // tabControlInput
            // 
            resources.ApplyResources(this.tabControlInput, "tabControlInput");
            this.tabControlInput.Controls.Add(this.tabPageExcel);
            this.tabControlInput.Controls.Add(this.tabPageAccess);
            this.tabControlInput.Controls.Add(this.tabPageDatabase);
            this.tabControlInput.Name = "tabControlInput";
            this.tabControlInput.SelectedIndex = 0;
            // 
            // tabPageExcel
            // 
            this.tabPageExcel.Controls.Add(this.buttonExcelBrowse);
            this.tabPageExcel.Controls.Add(this.textBoxExcelFile);
            this.tabPageExcel.Controls.Add(this.textBoxExcelTable);
            this.tabPageExcel.Controls.Add(this.label12);
            this.tabPageExcel.Controls.Add(this.label13);
            resources.ApplyResources(this.tabPageExcel, "tabPageExcel");
            this.tabPageExcel.Name = "tabPageExcel";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // tabPageAccess
            // 
            this.tabPageAccess.Controls.Add(this.comboBoxAccessTable);
            this.tabPageAccess.Controls.Add(this.buttonAccessBrowse);
            this.tabPageAccess.Controls.Add(this.textBoxAccessFile);
            this.tabPageAccess.Controls.Add(this.label10);
            this.tabPageAccess.Controls.Add(this.label11);
            resources.ApplyResources(this.tabPageAccess, "tabPageAccess");
            this.tabPageAccess.Name = "tabPageAccess";
            // 
            // comboBoxAccessTable
            // 
            resources.ApplyResources(this.comboBoxAccessTable, "comboBoxAccessTable");
            this.comboBoxAccessTable.Name = "comboBoxAccessTable";
            this.comboBoxAccessTable.Sorted = true;
            this.comboBoxAccessTable.DropDown += new System.EventHandler(this.comboBoxAccessTable_DropDown);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // tabPageDatabase
            // 
            this.tabPageDatabase.Controls.Add(this.groupBoxDb);
            this.tabPageDatabase.Controls.Add(this.buttonDatabaseBrowse);
            this.tabPageDatabase.Controls.Add(this.label8);
            this.tabPageDatabase.Controls.Add(this.textBoxConnection);
            resources.ApplyResources(this.tabPageDatabase, "tabPageDatabase");
            this.tabPageDatabase.Name = "tabPageDatabase";
            // 
            // groupBoxDb
            // 
            resources.ApplyResources(this.groupBoxDb, "groupBoxDb");
            this.groupBoxDb.Controls.Add(this.buttonDbTest);
            this.groupBoxDb.Controls.Add(this.comboBoxDbTable);
            this.groupBoxDb.Controls.Add(this.textBoxDbSql);
            this.groupBoxDb.Controls.Add(this.radioButtonDbSql);
            this.groupBoxDb.Controls.Add(this.radioButtonDbTable);
            this.groupBoxDb.Name = "groupBoxDb";
            this.groupBoxDb.TabStop = false;
            // 
            // comboBoxDbTable
            // 
            resources.ApplyResources(this.comboBoxDbTable, "comboBoxDbTable");
            this.comboBoxDbTable.Name = "comboBoxDbTable";
            this.comboBoxDbTable.Sorted = true;
            this.comboBoxDbTable.SelectedIndexChanged += new System.EventHandler(this.dbCommand_Changed);
            this.comboBoxDbTable.TextChanged += new System.EventHandler(this.dbCommand_Changed);
            this.comboBoxDbTable.DropDown += new System.EventHandler(this.comboBoxDbTable_DropDown);
            this.comboBoxDbTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            // 
            // radioButtonDbSql
            // 
            resources.ApplyResources(this.radioButtonDbSql, "radioButtonDbSql");
            this.radioButtonDbSql.Name = "radioButtonDbSql";
            this.radioButtonDbSql.Click += new System.EventHandler(this.radioDbButton_Click);
            // 
            // radioButtonDbTable
            // 
            this.radioButtonDbTable.Checked = true;
            resources.ApplyResources(this.radioButtonDbTable, "radioButtonDbTable");
            this.radioButtonDbTable.Name = "radioButtonDbTable";
            this.radioButtonDbTable.TabStop = true;
            this.radioButtonDbTable.Click += new System.EventHandler(this.radioDbButton_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tabPageOutput
            // 
            this.tabPageOutput.Controls.Add(this.checkBoxFullQualified);
            this.tabPageOutput.Controls.Add(this.groupBox1);
            this.tabPageOutput.Controls.Add(this.progressStepText);
            this.tabPageOutput.Controls.Add(this.progressSimulationOuput);
            this.tabPageOutput.Controls.Add(this.comboBoxOutputFormat);
            this.tabPageOutput.Controls.Add(this.labelOutputFormat);
            this.tabPageOutput.Controls.Add(this.progressSimulationOutput);
            this.tabPageOutput.Controls.Add(this.simulationProgressText);
            this.tabPageOutput.Controls.Add(this.checkBoxSuppressActivityTracing);
            this.tabPageOutput.Controls.Add(this.checkBoxSuppressInstanceTracing);
            this.tabPageOutput.Controls.Add(this.groupExcel);
            this.tabPageOutput.Controls.Add(this.groupCSV);
            resources.ApplyResources(this.tabPageOutput, "tabPageOutput");
            this.tabPageOutput.Name = "tabPageOutput";
            // 
            // checkBoxFullQualified
            // 
            this.checkBoxFullQualified.Checked = true;
            this.checkBoxFullQualified.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxFullQualified, "checkBoxFullQualified");
            this.checkBoxFullQualified.Name = "checkBoxFullQualified";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.button4);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            // 
            // progressStepText
            // 
            resources.ApplyResources(this.progressStepText, "progressStepText");
            this.progressStepText.Name = "progressStepText";
            // 
            // progressSimulationOuput
            // 
            resources.ApplyResources(this.progressSimulationOuput, "progressSimulationOuput");
            this.progressSimulationOuput.Name = "progressSimulationOuput";
            this.progressSimulationOuput.Step = 1;
            // 
            // progressSimulationOutput
            // 
            resources.ApplyResources(this.progressSimulationOutput, "progressSimulationOutput");
            this.progressSimulationOutput.Name = "progressSimulationOutput";
            this.progressSimulationOutput.Step = 1;
            // 
            // simulationProgressText
            // 
            resources.ApplyResources(this.simulationProgressText, "simulationProgressText");
            this.simulationProgressText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.simulationProgressText.Name = "simulationProgressText";
            // 
            // checkBoxSuppressActivityTracing
            // 
            this.checkBoxSuppressActivityTracing.Checked = true;
            this.checkBoxSuppressActivityTracing.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxSuppressActivityTracing, "checkBoxSuppressActivityTracing");
            this.checkBoxSuppressActivityTracing.Name = "checkBoxSuppressActivityTracing";
            // 
            // checkBoxSuppressInstanceTracing
            // 
            this.checkBoxSuppressInstanceTracing.Checked = true;
            this.checkBoxSuppressInstanceTracing.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxSuppressInstanceTracing, "checkBoxSuppressInstanceTracing");
            this.checkBoxSuppressInstanceTracing.Name = "checkBoxSuppressInstanceTracing";
            // 
            // groupExcel
            // 
            resources.ApplyResources(this.groupExcel, "groupExcel");
            this.groupExcel.Controls.Add(this.defaultRadio);
            this.groupExcel.Controls.Add(this.browseButton);
            this.groupExcel.Controls.Add(this.repositoryButton);
            this.groupExcel.Controls.Add(this.textBoxBase);
            this.groupExcel.Controls.Add(this.basedRadio);
            this.groupExcel.Controls.Add(this.checkBoxOpenInExcel);
            this.groupExcel.Name = "groupExcel";
            this.groupExcel.TabStop = false;
            // 
            // defaultRadio
            // 
            this.defaultRadio.Checked = true;
            resources.ApplyResources(this.defaultRadio, "defaultRadio");
            this.defaultRadio.Name = "defaultRadio";
            this.defaultRadio.TabStop = true;
            this.defaultRadio.CheckedChanged += new System.EventHandler(this.defaultRadio_CheckedChanged);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // repositoryButton
            // 
            resources.ApplyResources(this.repositoryButton, "repositoryButton");
            this.repositoryButton.Name = "repositoryButton";
            this.repositoryButton.Click += new System.EventHandler(this.repositoryButton_Click);
            // 
            // textBoxBase
            // 
            resources.ApplyResources(this.textBoxBase, "textBoxBase");
            this.textBoxBase.Name = "textBoxBase";
            // 
            // basedRadio
            // 
            resources.ApplyResources(this.basedRadio, "basedRadio");
            this.basedRadio.Name = "basedRadio";
            // 
            // groupCSV
            // 
            resources.ApplyResources(this.groupCSV, "groupCSV");
            this.groupCSV.Controls.Add(this.csvPathText);
            this.groupCSV.Controls.Add(this.browseCSVFolder);
            this.groupCSV.Name = "groupCSV";
            this.groupCSV.TabStop = false;
            // 
            // csvPathText
            // 
            resources.ApplyResources(this.csvPathText, "csvPathText");
            this.csvPathText.Name = "csvPathText";
            // 
            // browseCSVFolder
            // 
            resources.ApplyResources(this.browseCSVFolder, "browseCSVFolder");
            this.browseCSVFolder.Name = "browseCSVFolder";
            this.browseCSVFolder.Click += new System.EventHandler(this.browseCSVFolder_Click);
            // 
            // tabPageReplay
            // 
            this.tabPageReplay.Controls.Add(this.replayControl);
            resources.ApplyResources(this.tabPageReplay, "tabPageReplay");
            this.tabPageReplay.Name = "tabPageReplay";
            // 
            // replayControl
            // 
            this.replayControl.DisplayData = false;
            resources.ApplyResources(this.replayControl, "replayControl");
            this.replayControl.LabelPIs = null;
            this.replayControl.LabelSimulationDate = null;
            this.replayControl.Name = "replayControl";
            this.replayControl.ReplayData = null;
            this.replayControl.TrackBar = null;
            this.replayControl.VisibleVisioDocument = null;
            // 
            // buttonAnalysisStart
            // 
            resources.ApplyResources(this.buttonAnalysisStart, "buttonAnalysisStart");
            this.buttonAnalysisStart.ImageList = this.imageListButtons;
            this.buttonAnalysisStart.Name = "buttonAnalysisStart";
            this.buttonAnalysisStart.Click += new System.EventHandler(this.buttonAnalysisStart_Click);
            // 
            // buttonAnalysisStop
            // 
            resources.ApplyResources(this.buttonAnalysisStop, "buttonAnalysisStop");
            this.buttonAnalysisStop.ImageList = this.imageListButtons;
            this.buttonAnalysisStop.Name = "buttonAnalysisStop";
            this.buttonAnalysisStop.Click += new System.EventHandler(this.buttonAnalysisStop_Click);
            // 
            // buttonAnalysisPause
            // 
            resources.ApplyResources(this.buttonAnalysisPause, "buttonAnalysisPause");
            this.buttonAnalysisPause.ImageList = this.imageListButtons;
            this.buttonAnalysisPause.Name = "buttonAnalysisPause";
            this.buttonAnalysisPause.Click += new System.EventHandler(this.buttonAnalysisPause_Click);
            // 
            // labelEmpty
            // 
            resources.ApplyResources(this.labelEmpty, "labelEmpty");
            this.labelEmpty.Name = "labelEmpty";
            // 
            // buttonReplayBack
            // 
            resources.ApplyResources(this.buttonReplayBack, "buttonReplayBack");
            this.buttonReplayBack.ImageList = this.imageListButtons;
            this.buttonReplayBack.Name = "buttonReplayBack";
            this.buttonReplayBack.Click += new System.EventHandler(this.buttonReplayBack_Click);
            // 
            // buttonReplayForward
            // 
            resources.ApplyResources(this.buttonReplayForward, "buttonReplayForward");
            this.buttonReplayForward.ImageList = this.imageListButtons;
            this.buttonReplayForward.Name = "buttonReplayForward";
            this.buttonReplayForward.Click += new System.EventHandler(this.buttonReplayForward_Click);
            // 
            // trackBarReplay
            // 
            resources.ApplyResources(this.trackBarReplay, "trackBarReplay");
            this.trackBarReplay.LargeChange = 100;
            this.trackBarReplay.Maximum = 1000;
            this.trackBarReplay.Name = "trackBarReplay";
            this.trackBarReplay.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // tabControlMain
            // 
            resources.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Controls.Add(this.tabPageAnalysis);
            this.tabControlMain.Controls.Add(this.tabPageTrace);
            this.tabControlMain.ImageList = this.imageListTabs;
            this.tabControlMain.Multiline = true;
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            // 
            // imageListTabs
            // 
            this.imageListTabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTabs.ImageStream")));
            this.imageListTabs.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTabs.Images.SetKeyName(0, "");
            this.imageListTabs.Images.SetKeyName(1, "");
            // 
            // timerAnalysis
            // 
            this.timerAnalysis.Tick += new System.EventHandler(this.analysisTimer_Tick);
            // 
            // SimulationForm
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.tabControlMain);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimulationForm";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDisplayTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIterations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicQuantityDeviation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicArrivalDeviation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicQuantity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPIPeriodicArrival)).EndInit();
            this.tabPageTrace.ResumeLayout(false);
            this.tabControlTrace.ResumeLayout(false);
            this.tabPageController.ResumeLayout(false);
            this.tabPageMessages.ResumeLayout(false);
            this.tabPageBreakpoints.ResumeLayout(false);
            this.tabPageAnalysis.ResumeLayout(false);
            this.tabControlAnalysis.ResumeLayout(false);
            this.tabPageContollerAnalysis.ResumeLayout(false);
            this.panelAnalysisController.ResumeLayout(false);
            this.tabPagePICreationMode.ResumeLayout(false);
            this.tabControlPI.ResumeLayout(false);
            this.tabPagePICreation.ResumeLayout(false);
            this.tabPagePIProcessing.ResumeLayout(false);
            this.tabPageDuration.ResumeLayout(false);
            this.tabPageDuration.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSeconds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMonths)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYears)).EndInit();
            this.tabPageInput.ResumeLayout(false);
            this.panelInputLog.ResumeLayout(false);
            this.panelExternalDataSource.ResumeLayout(false);
            this.tabControlInput.ResumeLayout(false);
            this.tabPageExcel.ResumeLayout(false);
            this.tabPageExcel.PerformLayout();
            this.tabPageAccess.ResumeLayout(false);
            this.tabPageAccess.PerformLayout();
            this.tabPageDatabase.ResumeLayout(false);
            this.tabPageDatabase.PerformLayout();
            this.groupBoxDb.ResumeLayout(false);
            this.groupBoxDb.PerformLayout();
            this.tabPageOutput.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupExcel.ResumeLayout(false);
            this.groupExcel.PerformLayout();
            this.groupCSV.ResumeLayout(false);
            this.groupCSV.PerformLayout();
            this.tabPageReplay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarReplay)).EndInit();
            this.tabControlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Derives the enablement of every trace and analysis control from simulationState and the
        /// replay status. It is called after every state change.
        /// </summary>
        private void UpdateControls()
        {
            // Trace
            tabPageTrace.Enabled =
                simulationState == SimulationState.Stopped ||
                simulationState == SimulationState.TracePause ||
                simulationState == SimulationState.Trace ||
                simulationState == SimulationState.TraceStarting ||
                simulationState == SimulationState.TraceManualDecision;
            // The process, recursion and path options can change only before a trace starts.
            comboBoxProcessTrace.Enabled = simulationState == SimulationState.Stopped;
            checkBoxRecursivelyTrace.Enabled = simulationState == SimulationState.Stopped;
            checkBoxDisplayPath.Enabled = simulationState == SimulationState.Stopped;
            // Start also resumes from pause, ends a manual decision, and, in single-step mode
            // during Trace, advances one step.
            buttonTraceStart.Enabled =
                simulationState == SimulationState.Stopped ||
                simulationState == SimulationState.TracePause ||
                (simulationState == SimulationState.Trace && checkBoxSingleStep.Checked) ||
                simulationState == SimulationState.TraceManualDecision;
            // Pause makes sense only in continuous tracing; single-step mode already halts after
            // each step.
            buttonTracePause.Enabled =
                simulationState == SimulationState.Trace &&
                !checkBoxSingleStep.Checked;
            // Stop is allowed in any active trace state, but not while a trace is still starting.
            buttonTraceStop.Enabled =
                simulationState == SimulationState.Trace ||
                simulationState == SimulationState.TracePause ||
                simulationState == SimulationState.TraceManualDecision;
            // Called after the trace buttons are set, because the controller copies their Enabled
            // values.
            UpdateControllerVisibility(true);

            // Analysis
            tabPageAnalysis.Enabled =
                simulationState == SimulationState.Stopped ||
                simulationState == SimulationState.AnalysisPause ||
                simulationState == SimulationState.Analysis ||
                simulationState == SimulationState.AnalysisStarting ||
                simulationState == SimulationState.AnalysisOutput;
            // The setup controls for an analysis are locked as soon as a run leaves Stopped.
            panelAnalysisController.Enabled = simulationState == SimulationState.Stopped;
            tabPageDuration.Enabled = simulationState == SimulationState.Stopped;
            tabPagePICreation.Enabled = simulationState == SimulationState.Stopped;
            tabPagePIProcessing.Enabled = simulationState == SimulationState.Stopped;
            // The input tab also needs external data to be selected.
            tabPageInput.Enabled = simulationState == SimulationState.Stopped && checkBoxExternalData.Checked;
            // Start serves two purposes. Outside replay it starts or resumes an analysis; the next
            // line adds the replay case of starting or resuming playback.
            buttonAnalysisStart.Enabled =
                (!IsInReplayMode &&
                    (simulationState == SimulationState.Stopped ||
                    simulationState == SimulationState.AnalysisPause));
            // OR-ed with the value above, so either condition enables the button.
            buttonAnalysisStart.Enabled = buttonAnalysisStart.Enabled ||
                (IsInReplayMode &&
                    (!replayControl.IsRunning || replayControl.IsSuspended));
            // The same two-part pattern for Pause: a running analysis, or an active replay that is
            // not suspended.
            buttonAnalysisPause.Enabled =
                !IsInReplayMode &&
                simulationState == SimulationState.Analysis;
            buttonAnalysisPause.Enabled = buttonAnalysisPause.Enabled ||
                (IsInReplayMode &&
                    replayControl.IsRunning && !replayControl.IsSuspended);
            // Stop for an analysis that is running or paused.
            buttonAnalysisStop.Enabled =
                (!IsInReplayMode &&
                    (simulationState == SimulationState.Analysis ||
                    simulationState == SimulationState.AnalysisPause));
            // Also enabled whenever the replay control reports IsRunning, or when in replay mode
            // and suspended.
            buttonAnalysisStop.Enabled = buttonAnalysisStop.Enabled ||
                ((IsInReplayMode && replayControl.IsSuspended) || replayControl.IsRunning);
            // The output options are locked during a run so the output matches the settings the
            // run started with.
            groupExcel.Enabled = simulationState == SimulationState.Stopped;
            groupCSV.Enabled = simulationState == SimulationState.Stopped;
            checkBoxSuppressActivityTracing.Enabled = simulationState == SimulationState.Stopped;
            checkBoxSuppressInstanceTracing.Enabled = simulationState == SimulationState.Stopped;
            comboBoxOutputFormat.Enabled = simulationState == SimulationState.Stopped;
            checkBoxFullQualified.Enabled = simulationState == SimulationState.Stopped;

            // Refreshes the breakpoint and token layers, which depend on the selected tab.
            UpdateLayerVisibility(true);
        }

        /// <summary>
        /// The only place that changes simulationState. When entering Trace or
        /// AnalysisCreateHistogram, it first switches off Visio selection events and changes
        /// connector layout cells, once, before updating the state and the controls.
        /// </summary>
        private void UpdateState(SimulationState newSimulationState)
        {
            // Only these two states apply the change below; TraceFinished and AnalysisFinished
            // undo it.
            if((newSimulationState == SimulationState.AnalysisCreateHistogram)
                || (newSimulationState == SimulationState.Trace))
            {
                // The lock and the flag make the change one-time even if UpdateState is entered
                // again, for example on every resume into Trace.
                lock(locker)
                {
                    if(!selectionChangedDisabled)
                    {
                        // Stops the add-in's selection handler from reacting while the simulation
                        // selects pages and changes shapes.
                        visibleVisioDocument.DisableSelectionChangedEventHandler();
                        foreach (BPMNElement bpmnElement in simulator.SimulationProcess.GetCloneSimulationElements(true))
                        {
                            if(bpmnElement is BPMNConnectingObject)
                            {
                                BPMNConnectingObject bpmnConnectingObject = (BPMNConnectingObject) bpmnElement;
                                // Only connectors that have at least one shape are changed, and
                                // only the first shape of each.
                                if(bpmnConnectingObject.Shapes.Count > 0)
                                {
                                    Shape connectorShape = (Shape) bpmnConnectingObject.Shapes[0];
                                    IVCell xccell = ((IVShape) connectorShape).get_CellsSRC(
                                        (short) VisSectionIndices.visSectionObject, 
                                        (short) VisRowIndices.visRowShapeLayout, 
                                        (short) VisCellIndices.visSLOConFixedCode);
                                    // Writes 3.0 into the ConFixedCode cell of the connector's
                                    // layout row; TraceFinished writes 0.0 back.
                                    xccell.set_Result(VisUnitCodes.visNoCast, 3.0);
                                }
                            }
                        }
                        // Marks the change as applied so TraceFinished and AnalysisFinished know
                        // to re-enable selection events.
                        selectionChangedDisabled = true;
                    }
                }
            }
            // The new state is assigned before UpdateControls, which reads it.
            simulationState = newSimulationState;
            UpdateControls();
        }

        /// <summary>
        /// Progress bars are shown only for the end conditions in use, and never in replay mode.
        /// </summary>
        private void UpdateVisibilityOfProgress()
        {
            progressIterations.Visible = !IsInReplayMode && checkBoxDurationEndIterations.Checked;
            progressDuration.Visible = !IsInReplayMode && (checkBoxDurationEndDate.Checked || checkBoxDurationEndPeriod.Checked);
        }

        /// <summary>
        /// Called by the timer and once more when an analysis ends, so the final figures stay
        /// visible.
        /// </summary>
        private void UpdateAnalysisProgressAndDateTime()
        {
            labelElapsedCpuTime.Text = ElapsedCPUTime;
            labelSimulationDateTime.Text = ActualSimulationDateTime;
            UpdateIterationProgress();
            UpdateDurationProgress();
        }

        /// <summary>
        /// Shows "started / finished" instance counts and advances the iteration bar by finished
        /// instances, but only while an analysis is running or paused.
        /// </summary>
        private void UpdateIterationProgress()
        {
            if (simulationState == SimulationState.Analysis ||
                simulationState == SimulationState.AnalysisPause)
            {
                // Read from the simulator's PIFactory; for example 12 started and 9 finished gives
                // "12 / 9".
                int numberOfStarted = simulator.PIFactory.NumberOfStartedPIs;
                int numberOfFinished = simulator.PIFactory.NumberOfFinishedPIs;
                labelPI.Text = numberOfStarted + " / " + numberOfFinished;
                if (progressIterations.Visible)
                {
                    // The maximum was set to EndIterations when the run started, so 250 finished
                    // of 500 shows the bar half full.
                    progressIterations.Value = numberOfFinished;
                }
            }
        }

        /// <summary>
        /// Sets Value to 0 before Maximum, so a smaller new maximum never falls below the current
        /// value.
        /// </summary>
        private void ResetIterationProgress(int maximum)
        {
            labelPI.Text = "0 / 0";
            progressIterations.Value = 0;
            progressIterations.Minimum = 0;
            progressIterations.Maximum = maximum;
        }

        /// <summary>
        /// Shows elapsed simulated time as a percentage of the span from the clock's start to its
        /// calculated end.
        /// </summary>
        private void UpdateDurationProgress()
        {
            if (simulationState == SimulationState.Analysis ||
                simulationState == SimulationState.AnalysisPause)
            {
                if (progressDuration.Visible)
                {
                    // For example, with a start at 0 h, an end at 100 h and the clock at 25 h, now
                    // is 25 h and overall is 100 h in ticks, giving 25%.
                    long now = simulator.Clock.ActualDateTime.Ticks - simulator.Clock.StartDateTime.Ticks;
                    long overall = simulator.Clock.CalculatedEndDateTime.Ticks - simulator.Clock.StartDateTime.Ticks;
                    int percent = (int)(((double)now / (double)overall) * 100);
                    // Simulated time can pass the calculated end, so the percentage is capped at
                    // the bar's maximum, which is 100 during an analysis.
                    if (percent >= progressDuration.Maximum)
                    {
                        percent = progressDuration.Maximum;
                    }
                    progressDuration.Value = percent;
                }
            }
        }

        /// <summary>
        /// Resets the duration bar; a maximum below zero is stored as 0.
        /// </summary>
        private void ResetDurationProgress(int maximum)
        {
            progressDuration.Value = 0;
            progressDuration.Minimum = 0;
            progressDuration.Maximum = (maximum > 0) ? maximum : 0;
        }

        /// <summary>
        /// Shows zero elapsed seconds in the format DateTimeUtil uses for the running value.
        /// </summary>
        private void ResetElapsedCpuTime()
        {
            labelElapsedCpuTime.Text = DateTimeUtil.SecondsToString(0);
        }

        /// <summary>
        /// Formats a date made only of ones with the culture's "G" pattern, then replaces each '1'
        /// with '0'. This gives a zero placeholder in the same layout as the live value; in en-US,
        /// "11/11/1111 11:11:11 AM" becomes "00/00/0000 00:00:00 AM".
        /// </summary>
        private void ResetActualSimulationDateTime()
        {
            labelSimulationDateTime.Text = new DateTime(1111, 11, 11, 11, 11, 11).ToString("G").Replace(
                "1", "0");
        }

        /// <summary>
        /// Clears all analysis displays back to idle; AnalysisFinishedAfterOutput calls it when a
        /// run ends.
        /// </summary>
        private void ResetProgressAndDateTime()
        {
            ResetIterationProgress(0);
            ResetDurationProgress(0);
            ResetElapsedCpuTime();
            ResetActualSimulationDateTime();
        }

        /// <summary>
        /// Fills both process combos from the current element model; it is public so the host can
        /// call it after the diagram changes.
        /// </summary>
        public void UpdateProcessList()
        {
            UpdateProcessList(ref comboBoxProcessAnalysis);
            UpdateProcessList(ref comboBoxProcessTrace);
        }

        /// <summary>
        /// Lists every pool of the model. It keeps the previous selection if that same pool object
        /// still exists, and otherwise selects the pool whose process has the most graphical
        /// elements.
        /// </summary>
        private void UpdateProcessList(ref ComboBox comboBoxProcess)
        {
            BPMNPool selectedBPMNPool = null;
            BPMNPool processBPMNPool = null;
            ArrayList pools = new ArrayList();

            // Remembers the selected pool before Items.Clear removes the selection.
            if (comboBoxProcess.SelectedItem is ProcessItem)
            {
                selectedBPMNPool = ((ProcessItem) comboBoxProcess.SelectedItem).Pool;
            }

            comboBoxProcess.Items.Clear();

            foreach(BPMNElement bpmnElement in visibleVisioDocument.ElementModel.Elements)
            {
                if(bpmnElement is BPMNPool)
                {
                    pools.Add(bpmnElement);
                    // Compared by reference, so a pool is kept only if it is the very same object.
                    if((object) bpmnElement == (object) selectedBPMNPool)
                    {
                        processBPMNPool = selectedBPMNPool;
                    }
                }
            }
            // Fallback choice: a strict "<" keeps the first of equal counts. For example, pools
            // with 5, 9 and 9 elements select the first pool with 9.
            if(processBPMNPool == null)
            {
                foreach(BPMNPool bpmnPool in pools)
                {
                    if(processBPMNPool == null || processBPMNPool.GetProcess().GraphicalElementsCount <
                            bpmnPool.GetProcess().GraphicalElementsCount)
                    {
                        processBPMNPool = bpmnPool;
                    }
                }
            }
            // Items are added in model order, and the chosen pool is selected as its item is
            // added.
            foreach(BPMNPool bpmnPool in pools)
            {
                ProcessItem processItem = ProcessItem.Make(bpmnPool);
                comboBoxProcess.Items.Add(processItem);
                if(processBPMNPool == bpmnPool)
                {
                    comboBoxProcess.SelectedItem = processItem;
                }
            }
        }

        /// <summary>
        /// The breakpoint and token layers show only when visible is true, the Trace tab is in
        /// front and the matching checkbox is checked; FormClosed passes false to hide both.
        /// </summary>
        public void UpdateLayerVisibility(bool visible)
        {
            BreakpointLayer.Instance.SetVisible(
                visible && tabControlMain.SelectedTab == tabPageTrace && checkBoxBreakpoint.Checked,
                visibleVisioDocument.Document.Pages);
            TokenLayer.Instance.SetVisible(
                visible && tabControlMain.SelectedTab == tabPageTrace && checkBoxTokens.Checked,
                visibleVisioDocument.Document.Pages);
        }

        /// <summary>
        /// Pushes the trace state and button enablement to the controller, then shows it only on an
        /// enabled Trace tab with the controller option checked.
        /// </summary>
        public void UpdateControllerVisibility(bool visible)
        {
            bool controllerVisible = visible && tabControlMain.SelectedTab == tabPageTrace && tabPageTrace.Enabled && checkBoxShowController.Checked;
            if(controllerForm != null)
            {
                // The controller mirrors the form's buttons, so the state and enablement must be
                // computed before this call.
                controllerForm.UdpateControls(simulationState, buttonTraceStart.Enabled, buttonTracePause.Enabled, buttonTraceStop.Enabled);
                controllerForm.Visible = controllerVisible;
            }
        }

        /// <summary>
        /// Creates the controller only if none exists, then subscribes its five events. The same
        /// handler fields are used so that ResetController can remove them.
        /// </summary>
        private void InitController()
        {
            if (controllerForm == null)
            {
                controllerForm = new ControllerForm(logProvider, visibleVisioDocument);
            }
            // Subscribing again to an existing controller would add duplicate handlers;
            // ResetController therefore clears the field before it calls this method.
            controllerForm.ControllerStart += this.controllerStartEventHandler;
            controllerForm.ControllerPause += this.controllerPauseEventHandler;
            controllerForm.ControllerStop += this.controllerStopEventHandler;
            controllerForm.ControllerClose += this.controllerCloseEventHandler;
            controllerForm.ControllerDecision += this.controllerDecisionEventHandler;
        }

        /// <summary>
        /// Unsubscribes and drops the current controller, then builds a new one through
        /// InitController.
        /// </summary>
        private void ResetController()
        {
            if (controllerForm != null)
            {
                controllerForm.ControllerStart -= this.controllerStartEventHandler;
                controllerForm.ControllerPause -= this.controllerPauseEventHandler;
                controllerForm.ControllerStop -= this.controllerStopEventHandler;
                controllerForm.ControllerClose -= this.controllerCloseEventHandler;
                controllerForm.ControllerDecision -= this.controllerDecisionEventHandler;
                // Clearing the field makes InitController create a fresh controller instead of
                // subscribing the old one again.
                controllerForm = null;
            }
            InitController();
        }

        /// <summary>
        /// Shared by the Start button and the controller. It resumes a paused trace, advances one
        /// step in single-step mode, ends a manual decision, or begins a new trace.
        /// </summary>
        private void TraceStart()
        {
            // A suspended simulator resumes. The state is set to Trace first, so the controls
            // already show the running state.
            if (simulator.IsSuspended)
            {
                UpdateState(SimulationState.Trace);
                simulator.Resume();
            }
            else
            {
                // In single-step mode, a press during a running trace asks the simulator for one
                // more step.
                if (checkBoxSingleStep.Checked && simulator.IsRunning)
                {
                    simulator.StepInc();
                }
                else
                {
                    // Leaving TraceManualDecision lets the polling loop in ManualAndDecision,
                    // ManualXorDecision or ManualOrDecision return.
                    if (simulationState == SimulationState.TraceManualDecision)
                    {
                        UpdateState(SimulationState.Trace);
                        return;
                    }
                    // A thread from a previous run is still alive, so nothing is started until it
                    // ends.
                    if (simulator.IsThreadStillAlive)
                    {
                        return;
                    }

                    // TraceStarting blocks a second start; TraceStarted switches to Trace once the
                    // simulator reports its start.
                    UpdateState(SimulationState.TraceStarting);

                    // Each subscription here is removed in TraceFinished, which keeps handlers
                    // from piling up across runs.
                    simulator.SimulationStarted += this.traceStartedEventHandler;
                    simulator.SimulationFinished += this.traceFinishedEventHandler;
                    simulator.TokenEnter += this.traceTokenEnterEventHandler;
                    simulator.TokenLeave += this.traceTokenLeaveEventHandler;
                    simulator.ManualAndDecision += this.manualAndDecisionEventHandler;
                    simulator.ManualXorDecision += this.manualXorDecisionEventHandler;
                    simulator.ManualOrDecision += this.manualOrDecisionEventHandler;
                    // Clears the previous trace's messages before the new run logs anything.
                    logProvider.OnClearLog();
                    // A fresh SimulationProcess is built for the chosen process, so element
                    // changes since the last run are included.
                    simulator.SimulationProcess = new SimulationProcess(visibleVisioDocument.Diagram,
                        SelectedTraceProcessId);
                    // Passes recursion, the display delay in milliseconds and the single-step
                    // flag, all read from the Trace tab.
                    simulator.StartTrace(checkBoxRecursivelyTrace.Checked, (int)numericUpDownDisplayTime.Value, checkBoxSingleStep.Checked);
                }
            }
        }

        /// <summary>
        /// Sets the state before suspending, so the buttons switch at once; TraceStart later
        /// resumes.
        /// </summary>
        private void TracePause()
        {
            UpdateState(SimulationState.TracePause);
            simulator.Suspend();
        }

        /// <summary>
        /// Marks the form Stopped and asks the simulator to stop; the cleanup runs in TraceFinished
        /// when the simulator reports the end.
        /// </summary>
        private void TraceStop()
        {
            UpdateState(SimulationState.Stopped);
            simulator.Stop();
        }

        /// <summary>
        /// Runs when the controller window closes. It turns the option off, builds a new hidden
        /// controller, and releases any pending decision so the simulation does not stay blocked.
        /// </summary>
        private void ControllerClose()
        {
            checkBoxShowController.Checked = false;
            ResetController();
            ControllerDecision();
        }

        /// <summary>
        /// Ends a manual decision by returning the state to Trace, which the decision polling loops
        /// wait for; in any other state it does nothing.
        /// </summary>
        private void ControllerDecision()
        {
            if (simulationState == SimulationState.TraceManualDecision)
            {
                UpdateState(SimulationState.Trace);
            }
        }

        /// <summary>
        /// The three trace buttons delegate to the same methods as the controller events.
        /// </summary>
        private void buttonTraceStart_Click(object sender, EventArgs e)
        {
            TraceStart();
        }

        private void buttonTracePause_Click(object sender, EventArgs e)
        {
            TracePause();
        }

        private void buttonTraceStop_Click(object sender, EventArgs e)
        {
            TraceStop();
        }

        /// <summary>
        /// Handles a token entering a node. It marks the incoming flow as traversed, moves the
        /// token marker, logs, optionally starts task commands and pauses at breakpoints. All of
        /// this runs under the simulator mutex.
        /// </summary>
        private void TraceTokenEnter(SimulationToken token)
        {
            if (token != null && token.FlowObject != null)
            {
                // Only these two node kinds are handled. If the mutex is not acquired within 100
                // ms, the event is skipped with no update.
                if ((token.CurrentObject is FASimple || token.CurrentObject is FASubProcess)
                    && simulator.Mutex.WaitOne(100, true))
                {
                    try
                    {
                        // New traversed path
                        foreach(BPMNSequenceFlow sequenceFlow in token.FlowObject.GetIncomingSequenceFlows())
                        {
                            // A flow is marked traversed when its source already held a token and
                            // it maps to exactly one original shape.
                            if (sequenceFlow.GetSource() != null && elementsWithTokens.Contains(sequenceFlow.GetSource()) &&
                                simulator.SimulationProcess.GetOriginalShapesOfClone(sequenceFlow).Count == 1)
                            {
                                if (ShowTraversedPath)
                                {
                                    foreach(Shape shape in simulator.SimulationProcess.GetOriginalShapesOfClone(sequenceFlow))
                                    {
                                        AddShapeToTraversedPath(sequenceFlow, shape);
                                    }
                                }
                                // Each flow is added once; the list serves as a visited set.
                                if(!elementsWithTokens.Contains(sequenceFlow))
                                {
                                    elementsWithTokens.Add(sequenceFlow);
                                }
                            }
                        }

                        // Breakpoint
                        bool highlightBreakpoint = simulator.Mode == SimulationMode.Trace &&
                            (token.CurrentObject is FASimple || token.CurrentObject is FASubProcess) &&
                            breakpointControl.Breakpoints.HasEnabledBreakpoint(token.FlowObject.GetId());

                        // Show PM-Shape (select first shape of element)
                        List<PMShape> shapes = simulator.SimulationProcess.GetOriginalPMShapesOfClone(token.FlowObject);
                        // Switches to the page holding the first original shape of the node, so
                        // the token stays in view.
                        if(shapes.Count > 0)
                        {
                            if(visibleVisioDocument.ActivePage != shapes[0].PMPage.Page)
                            {
                                visibleVisioDocument.VisioDocumentHelper.SelectPage(shapes[0].PMPage.Page, false);
                            }
                        }

                        // Records the node, so its outgoing flows qualify as traversed when the
                        // next node is entered.
                        if(!elementsWithTokens.Contains(token.FlowObject))
                        {
                            elementsWithTokens.Add(token.FlowObject);
                        }

                        // The log entry comes before execution, so the Enter line appears before
                        // the Execute and Operation lines.
                        logProvider.OnAddLog(token, LogAction.Enter);
                        // The licence is checked both here and inside TraceTokenExecute; either
                        // check alone stops execution.
                        if(LicenseManager.GetInstance().IsExecutable(Feature.SimulationProcessEngine))
                        {
                            TraceTokenExecute(token);
                        }

                        // Tokens are drawn on the original diagram element, not on the simulation
                        // clone.
                        BPMNElement originalElement = simulator.SimulationProcess.GetOriginalElementOfClone(token.FlowObject);
                        if(originalElement is BPMNFlowObject)
                        {
                            tokens.Enter(token, (BPMNFlowObject) originalElement, checkBoxTokens.Checked);
                        }

                        // Applies the dimmed transparency again to every recorded shape, including
                        // the ones just added.
                        UpdateTraversedPath();

                        // Breakpoint
                        if (highlightBreakpoint)
                        {
                            // Decided before the other steps. A breakpoint is highlighted and then
                            // paused through the same path as the Pause button.
                            breakpointControl.HighlightBreakpoint(token.FlowObject.GetId(), true);
                            buttonTracePause_Click(null, null);
                        }
                    }
                    finally
                    {
                        // Released in finally, so an exception in the steps above cannot leave the
                        // simulator waiting on the mutex.
                        simulator.Mutex.ReleaseMutex();
                    }
                }
            }
        }

        /// <summary>
        /// Logs execution and, for a task whose conditional WebService attribute holds a supporting
        /// type, starts each non-empty Operation value with Process.Start.
        /// </summary>
        private void TraceTokenExecute(SimulationToken token)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.SimulationProcessEngine))
            {
                return;
            }

            logProvider.OnAddLog(token, LogAction.Execute);
            logProvider.OnAddLog(token, LogAction.Operation);

            if (token.FlowObject is BPMNTask)
            {
                BPMNTask bpmnTask = (BPMNTask)token.FlowObject;
                // Only attributes whose conditions are fulfilled are returned, so tasks whose
                // conditions are not met start nothing.
                BPMNAttribute bpmnAttributeWebService = bpmnTask.GetAttributeByNameIfConditionsFulfilled(
                    "WebService");
                if (bpmnAttributeWebService != null && 
                    bpmnAttributeWebService.GetAttributeValue() is BPMNSupportingType)
                {
                    // The Operation attribute is searched inside the WebService value, not on the
                    // task itself.
                    BPMNAttribute bpmnAttributeOperation = (
                        (BPMNSupportingType)bpmnAttributeWebService.GetAttributeValue()).GetAttributeByName(
                        "Operation");
                    if (bpmnAttributeOperation != null && 
                        bpmnAttributeOperation.GetAttributeValuesCollection().Count > 0)
                    {
                        foreach (BPMNBasicType bpmnBasicType in bpmnAttributeOperation.GetAttributeValuesCollection())
                        {
                            // Each value of the collection is used as a command string; empty and
                            // null values are skipped.
                            string command = (string)bpmnBasicType.Value;
                            if (!string.IsNullOrEmpty(command))
                            {
                                try
                                {
                                    System.Diagnostics.Process.Start(command);
                                }
                                catch (Exception exc)
                                {
                                    // A failed start is shown to the user, and the remaining
                                    // commands still run.
                                    ExceptionUtil.Instance.ShowException(exc);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a token leaving a node: it records the node's shapes for path dimming, logs,
        /// removes the marker where the token ends, and clears the breakpoint highlight. It uses
        /// the same 100 ms mutex rule as TraceTokenEnter.
        /// </summary>
        private void TraceTokenLeave(SimulationToken token)
        {
            if (token != null && token.FlowObject != null)
            {
                if ((token.CurrentObject is FASimple || token.CurrentObject is FASubProcess)
                    && simulator.Mutex.WaitOne(100, true))
                {
                    try
                    {
                        // Nodes are recorded when left, while flows are recorded when the next
                        // node is entered.
                        if (ShowTraversedPath)
                        {
                            foreach(Shape shape in simulator.SimulationProcess.GetOriginalShapesOfClone(token.FlowObject))
                            {
                                AddShapeToTraversedPath(token.FlowObject, shape);
                            }
                        }
                        logProvider.OnAddLog(token, LogAction.Leave);
                        // The marker is removed when the token leaves a subprocess, when the only
                        // successor is an end, or when a split token reaches a merge.
                        if (token.CurrentObject is FASubProcess ||
                            ((token.CurrentObject is IFASingleOutput)
                                 && ((IFASingleOutput)token.CurrentObject).Next is FAEnd) ||
                            (token.IsSplittedToken && ((IFASingleOutput)
                                token.CurrentObject).Next is FAMerge))
                        {
                            tokens.Remove(token);
                        }

                        // Breakpoint
                        if (simulator.Mode == SimulationMode.Trace &&
                            breakpointControl.Breakpoints.HasEnabledBreakpoint(token.FlowObject.GetId()))
                        {
                            breakpointControl.HighlightBreakpoint(token.FlowObject.GetId(), false);
                        }
                    }
                    finally
                    {
                        // Released in finally, just as in TraceTokenEnter.
                        simulator.Mutex.ReleaseMutex();
                    }
                }
            }
        }

        /// <summary>
        /// The simulator's start signal. It moves from TraceStarting to Trace, which also applies
        /// the one-time connector change, and starts an empty traversed-path map.
        /// </summary>
        private void TraceStarted()
        {
            UpdateState(SimulationState.Trace);
            traversedShapes = new Hashtable();
        }

        /// <summary>
        /// Undoes a trace: it restores selection events and connector cells, sets Stopped, restores
        /// shape transparency, removes tokens and unsubscribes every trace handler.
        /// </summary>
        private void TraceFinished()
        {
            // Waits at most one second for the mutex and continues even without it; the finally
            // block releases it only if it was acquired.
            bool simulatorMutexHeld = simulator.Mutex.WaitOne(1000, true);
            try
            {
                // The same lock as UpdateState, so the connector change is undone once and only if
                // it was applied.
                lock(locker)
                {
                    if (selectionChangedDisabled)
                    {
                        visibleVisioDocument.EnableSelectionChangedEventHandler();
                        foreach (BPMNElement bpmnElement in simulator.SimulationProcess.GetCloneSimulationElements(true))
                        {
                            if(bpmnElement is BPMNConnectingObject)
                            {
                                BPMNConnectingObject bpmnConnectingObject = (BPMNConnectingObject) bpmnElement;
                                if(bpmnConnectingObject.Shapes.Count > 0)
                                {
                                    Shape connectorShape = (Shape) bpmnConnectingObject.Shapes[0];
                                    IVCell xccell = ((IVShape) connectorShape).get_CellsSRC(
                                        (short) VisSectionIndices.visSectionObject, 
                                        (short) VisRowIndices.visRowShapeLayout, 
                                        (short) VisCellIndices.visSLOConFixedCode);
                                    xccell.set_Result(VisUnitCodes.visNoCast, 0.0);
                                }
                            }
                        }
                        selectionChangedDisabled = false;
                    }
                }
                // Stopped is set before the visual cleanup, so the buttons are already usable.
                UpdateState(SimulationState.Stopped);
                // Must run before ClearTokens, which replaces traversedShapes; otherwise the saved
                // transparencies would be lost before they are restored.
                ClearTraversedPath();
                ClearTokens();
                // Removes exactly the delegates added in TraceStart, so the next trace subscribes
                // a clean set.
                simulator.SimulationStarted -= this.traceStartedEventHandler;
                simulator.SimulationFinished -= this.traceFinishedEventHandler;
                simulator.TokenEnter -= this.traceTokenEnterEventHandler;
                simulator.TokenLeave -= this.traceTokenLeaveEventHandler;
                simulator.ManualAndDecision -= this.manualAndDecisionEventHandler;
                simulator.ManualXorDecision -= this.manualXorDecisionEventHandler;
                simulator.ManualOrDecision -= this.manualOrDecisionEventHandler;
            }
            finally
            {
                if(simulatorMutexHeld)
                {
                    simulator.Mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Removes all token markers and breakpoint highlights and starts a new visited list and
        /// path map.
        /// </summary>
        private void ClearTokens()
        {
            tokens.RemoveAll();
            breakpointControl.HighlightBreakpoints(false);
            elementsWithTokens = new ArrayList();
            traversedShapes = new Hashtable();
        }

        /// <summary>
        /// Called by the simulator at a manual parallel gateway. Without a visible controller it
        /// returns null at once; otherwise it shows the choice and blocks the calling thread until
        /// the state leaves TraceManualDecision.
        /// </summary>
        private ArrayList ManualAndDecision(ArrayList sequenceFlows,
            ArrayList borderIntermediateEvents)
        {
            if (!checkBoxShowController.Checked)
            {
                return null;
            }
            // This state hides Pause and enables Start, and it is the condition the loop below
            // waits on.
            UpdateState(SimulationState.TraceManualDecision);
            controllerForm.ManualAndDecision(sequenceFlows, borderIntermediateEvents, simulator.SimulationProcess);
            // Checks every 100 ms. ControllerDecision, TraceStart, unchecking single step, or
            // Stop, which sets Stopped, each end the wait.
            while (simulationState == SimulationState.TraceManualDecision)
            {
                Thread.Sleep(100);
            }
            // Stays null if the controller is gone; otherwise the chosen indices are read and the
            // controller's choice is cleared for the next gateway.
            ArrayList selectedIndices = null;
            if (controllerForm != null)
            {
                selectedIndices = controllerForm.SelectedIndices;
                controllerForm.ClearDecision();
            }
            return selectedIndices;
        }

        /// <summary>
        /// The single-choice version: it returns the selected index, or int.MinValue when no
        /// controller is shown or none exists after the wait.
        /// </summary>
        private int ManualXorDecision(ArrayList sequenceFlows)
        {
            if (!checkBoxShowController.Checked)
            {
                return int.MinValue;
            }
            UpdateState(SimulationState.TraceManualDecision);
            controllerForm.ManualXorDecision(sequenceFlows, simulator.SimulationProcess);
            while (simulationState == SimulationState.TraceManualDecision)
            {
                Thread.Sleep(100);
            }
            int selectedIndex = int.MinValue;
            if (controllerForm != null)
            {
                selectedIndex = controllerForm.SelectedIndex;
                controllerForm.ClearDecision();
            }
            return selectedIndex;
        }

        /// <summary>
        /// The inclusive-gateway version, with the same blocking and null rules as
        /// ManualAndDecision.
        /// </summary>
        private ArrayList ManualOrDecision(ArrayList sequenceFlows,
            ArrayList borderIntermediateEvents)
        {
            if (!checkBoxShowController.Checked)
            {
                return null;
            }
            UpdateState(SimulationState.TraceManualDecision);
            controllerForm.ManualOrDecision(sequenceFlows, borderIntermediateEvents, simulator.SimulationProcess);
            while (simulationState == SimulationState.TraceManualDecision)
            {
                Thread.Sleep(100);
            }
            ArrayList selectedIndices = null;
            if (controllerForm != null)
            {
                selectedIndices = controllerForm.SelectedIndices;
                controllerForm.ClearDecision();
            }
            return selectedIndices;
        }

        /// <summary>
        /// Path dimming follows the display-path checkbox, which can only change while stopped.
        /// </summary>
        private bool ShowTraversedPath
        {
            get
            {
                return checkBoxDisplayPath.Checked;
            }
        }

        /// <summary>
        /// Records a shape's current transparency formulas, once per shape, so UpdateTraversedPath
        /// can later restore them.
        /// </summary>
        private void AddShapeToTraversedPath(BPMNElement element, Shape shape)
        {
            // A shape is recorded only once; recording it again after dimming would save the
            // dimmed 66% as its original value.
            if (traversedShapes.ContainsKey(shape))
            {
                return;
            }
            string lineTransparency;
            // Reads the line transparency formula of the shape's line row.
            short[] cellIndices = new short[] { 
                (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineColorTrans };
            object[] transparencies;
            try
            {
                ((IVShape) shape).GetFormulas(ref cellIndices, out transparencies);
                lineTransparency = (string) transparencies[0];
            }
            catch(COMException)
            {
                // A shape without that cell is treated as fully opaque.
                lineTransparency = "0%";
            }
            // Flow objects also have fill transparency, so three values are joined with '@', for
            // example "0%@20%@20%"; connectors keep only the line value.
            if (element is BPMNFlowObject)
            {
                cellIndices = new short[] { 
                    (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillForegndTrans,
                    (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillBkgndTrans };
                string foregroundTransparency;
                string backgroundTransparency;
                try
                {
                    ((IVShape) shape).GetFormulas(ref cellIndices, out transparencies);
                    foregroundTransparency = (string)transparencies[0];
                    backgroundTransparency = (string)transparencies[1];
                }
                catch(COMException)
                {
                    foregroundTransparency = "0%";
                    backgroundTransparency = "0%";
                }
                traversedShapes.Add(shape, lineTransparency + "@" + foregroundTransparency + "@" + backgroundTransparency);
            }
            else
            {
                traversedShapes.Add(shape, lineTransparency);
            }
        }

        /// <summary>
        /// Applies or removes dimming according to the display-path option.
        /// </summary>
        private void UpdateTraversedPath()
        {
            UpdateTraversedPath(ShowTraversedPath);
        }

        /// <summary>
        /// With show true, every recorded shape gets 66% transparency; with show false, each one
        /// gets back its recorded formulas. The number of parts in the stored value decides between
        /// one cell and three.
        /// </summary>
        private void UpdateTraversedPath(bool show)
        {
            foreach (DictionaryEntry entry in traversedShapes)
            {
                Shape traveresedShape = (Shape)entry.Key;
                // 66% is the value applied while the path is shown.
                string lineTransparency = "66%";
                string foregroundTransparency = "66%";
                string backgroundTransparency = "66%";
                string[] transparencies = ((string)entry.Value).Split("@".ToCharArray());
                if (!show)
                {
                    lineTransparency = transparencies[0];
                    if (transparencies.Length > 1)
                    {
                        foregroundTransparency = transparencies[1];
                        backgroundTransparency = transparencies[2];
                    }
                }
                // A single part means a connector, so only the line cell is written.
                if (transparencies.Length == 1)
                {
                    short[] cellIndices = new short[] { 
                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineColorTrans };
                    object[] cellValues = new object[1];
                    cellValues[0] = lineTransparency;
                    ((IVShape) traveresedShape).SetFormulas (
                        ref cellIndices, ref cellValues, (short)VisGetSetArgs.visSetUniversalSyntax);
                }
                else
                {
                    short[] cellIndices = new short[] { 
                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineColorTrans,
                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillForegndTrans,
                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillBkgndTrans };
                    object[] cellValues = new object[3];
                    cellValues[0] = lineTransparency;
                    cellValues[1] = foregroundTransparency;
                    cellValues[2] = backgroundTransparency;
                    ((IVShape) traveresedShape).SetFormulas(
                        ref cellIndices, ref cellValues, (short)VisGetSetArgs.visSetUniversalSyntax);
                }
            }
        }

        /// <summary>
        /// Restores the recorded transparencies; TraceFinished calls it before ClearTokens discards
        /// the map.
        /// </summary>
        private void ClearTraversedPath()
        {
            UpdateTraversedPath(false);
        }

        #region Analysis Events

        /// <summary>
        /// Starts or resumes replay playback in replay mode. Otherwise it resumes a paused
        /// analysis, or checks the inputs and starts a new one, whose end the timer later detects.
        /// </summary>
        private void buttonAnalysisStart_Click(object sender, EventArgs e)
        {
            if(IsInReplayMode)
            {
                if (!replayControl.IsRunning || replayControl.IsSuspended)
                {
                    replayControl.Start();
                    UpdateControls();
                    return;
                }
            }

            // A suspended simulator is resumed, and none of the checks below run again.
            if (simulator.IsSuspended)
            {
                UpdateState(SimulationState.Analysis);
                simulator.Resume();
            }
            else
            {
                // Returns to the controller sub-tab. Leaving the replay tab also makes
                // IsInReplayMode false for the new run.
                tabControlAnalysis.SelectedTab = tabPageContollerAnalysis;

                // Drops the previous replay data before the new run.
                replayControl.ResetData();

                SimulationProcess simulationProcess = new SimulationProcess(
                    visibleVisioDocument.Diagram,
                    SelectedAnalysisProcessId);
                // Stored before the checks because GetExternalData reads
                // simulator.SimulationProcess.
                simulator.SimulationProcess = simulationProcess;

                SimulationSetting tmpSettings = new SimulationSetting();
                // A temporary setting captures the current controls, including the effective
                // dates, without changing CurrentSimulationSetting.
                this.SaveTo(tmpSettings);

                // The checks short-circuit in this order: validation, end conditions, external
                // data (always true, but it fills the input log), then the CSV folder. The first
                // failure aborts the start.
                if (!Validate(simulationProcess) || !CheckStartAndEnd(tmpSettings) ||
                    !GetExternalData() || !CheckCSVPath())
                {
                    return;
                }

                // Set before StartAnalysis, so the controls lock while the simulator starts.
                UpdateState(SimulationState.AnalysisStarting);

                // The scenario is looked up by the saved id; whether resources are used is the
                // inverse of the suppress checkbox.
                simulator.StartAnalysis(
                    simulationProcess,
                    checkBoxRecursivelyAnalysis.Checked,
                    !checkBoxSuppressResources.Checked,
                    tmpSettings.AnalysisSetting.PiSetting,
                    tmpSettings.AnalysisSetting.DurationSetting,
                    visibleVisioDocument.PMDrawing.GetSimulationScenarioById(tmpSettings.AnalysisSetting.ScenarioId));

                UpdateVisibilityOfProgress();

                // The iteration bar's maximum equals the configured end iteration count.
                ResetIterationProgress(tmpSettings.AnalysisSetting.DurationSetting.EndIterations);
                // The duration bar works in percent, matching the calculation in
                // UpdateDurationProgress.
                ResetDurationProgress(100);
                // From here on, the timer drives the progress display and detects the end.
                timerAnalysis.Start();

                UpdateState(SimulationState.Analysis);
            }
        }

        /// <summary>
        /// Requires at least one end condition. When a date or period end is used, the effective
        /// start must lie before the calculated end. An iteration-only setup passes without a date
        /// check.
        /// </summary>
        private bool CheckStartAndEnd(SimulationSetting setting)
        {
            if(setting.AnalysisSetting.DurationSetting.EndCheckDateTime ||
                setting.AnalysisSetting.DurationSetting.EndCheckPeriod)
            {
                // For example, a start of 10:00 with an end date of 09:00 fails here, and the
                // Duration tab is shown together with the error.
                if(setting.AnalysisSetting.DurationSetting.EffectiveStart >=
                    setting.AnalysisSetting.DurationSetting.CalculatedEffectiveEnd)
                {
                    tabControlAnalysis.SelectedTab = tabPageDuration;
                    MessageBox.Show(GetFormResourceString(DURATION_INVALID), this.Text, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else if(!setting.AnalysisSetting.DurationSetting.EndCheckDateTime &&
                !setting.AnalysisSetting.DurationSetting.EndCheckPeriod &&
                !setting.AnalysisSetting.DurationSetting.EndCheckIterations)
            {
                MessageBox.Show(GetFormResourceString(MISSING_END),
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates the cloned process, all its graphical elements including children, and the
        /// diagram. It collects their violations at Info severity and shows them in a
        /// ViolationListForm, with this form as the provider.
        /// </summary>
        private bool Validate(SimulationProcess simulationProcess)
        {
            // Cleared first, so the list shows only the current run's findings.
            violations.Clear();
            ArrayList elements = simulationProcess.CloneProcess.GetGraphicalElementsIncludingChilds();
            elements.Add(simulationProcess.CloneProcess);
            elements.Add(simulationProcess.SimulationDiagram);
            ValidatorRegistry.ValidateForSimulation(
                elements, UserView.Instance);
            foreach (BPMNObject bpmnObject in elements)
            {
                ICollection elementViolations = bpmnObject.GetViolationsCollection(SyntaxViolation.TSeverity.Info);
                if (elementViolations.Count > 0)
                {
                    violations.AddRange(elementViolations);
                }
            }
            // Any collected violation blocks the start after the modal list is closed.
            if (violations.Count > 0)
            {
                ViolationListForm violationListForm =
                    new ViolationListForm(visibleVisioDocument, this);
                violationListForm.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// CSV output needs an existing target folder; Excel output is not checked here.
        /// </summary>
        private bool CheckCSVPath()
        {
            if (OutputFormat == SimulationOutputFormat.CSV && !Directory.Exists(csvPathText.Text))
            {
                MessageBox.Show(this, string.Format(GetFormResourceString(WRONG_CSV_PATH)), this.Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// All three IViolationProvider queries return the list built by the last Validate call.
        /// </summary>
        public ICollection CurrentSelectionViolations()
        {
            return violations;
        }

        public ICollection CurrentSheetViolations()
        {
            return violations;
        }

        public ICollection DiagramViolations()
        {
            return violations;
        }

        public ViolationProviderType Type
        {
            get { return ViolationProviderType.Simulation; }
        }

        /// <summary>
        /// Title text for the violation list, taken from this form's resources.
        /// </summary>
        public string Caption
        {
            get { return GetFormResourceString(VALIDATION_ERRORS); }
        }

        public string Info
        {
            get { return null; }
        }

        /// <summary>
        /// Pauses replay playback when the replay control is running; otherwise it suspends the
        /// analysis, setting the state first so the buttons change at once.
        /// </summary>
        private void buttonAnalysisPause_Click(object sender, EventArgs e)
        {
            if (replayControl.IsRunning)
            {
                replayControl.Pause();
                UpdateControls();
            }
            else
            {
                UpdateState(SimulationState.AnalysisPause);
                simulator.Suspend();
            }
        }

        /// <summary>
        /// Stops replay if it is active. Otherwise it records that the user stopped the analysis,
        /// marks the form Stopped and stops the simulator.
        /// </summary>
        private void buttonAnalysisStop_Click(object sender, EventArgs e)
        {            
            if(replayControl.IsRunning || replayControl.IsSuspended)
            {
                replayControl.Stop();
                UpdateControls();
            }
            else
            {
                userStopped = true;
                UpdateState(SimulationState.Stopped);
                simulator.Stop();
            }
        }

        /// <summary>
        /// Acts only while an analysis runs or is paused. It refreshes the displays, and once the
        /// simulator is neither running nor suspended it finishes the analysis.
        /// </summary>
        private void analysisTimer_Tick(object sender, EventArgs e)
        {
            if (simulationState == SimulationState.Analysis ||
                simulationState == SimulationState.AnalysisPause)
            {
                UpdateAnalysisProgressAndDateTime();

                // Simulator ready
                if (simulator.NotRunningAndNotSuspended)
                {
                    AnalysisFinished();
                }
            }
        }

        /// <summary>
        /// Real elapsed seconds followed by one tenth digit; for example 12.37 s gives
        /// SecondsToString(12.37) + "." + (int)(123.7 % 10), which ends in ".3".
        /// </summary>
        private string ElapsedCPUTime
        {
            get
            {
                double realTimeSeconds =
                    ((RealTimeClock) simulator.Clock).RealTimeSeconds;
                return DateTimeUtil.SecondsToString(realTimeSeconds) + "." + 
                    ((int)((realTimeSeconds*10) % 10));
            }
        }

        /// <summary>
        /// Current simulated date and time in the culture's "G" format, the same pattern used for
        /// the zero placeholder.
        /// </summary>
        private string ActualSimulationDateTime
        {
            get
            {
                return simulator.Clock.ActualDateTime.ToString("G");
            }
        }

        /// <summary>
        /// Runs once the simulator has stopped. It re-enables selection events, shows the final
        /// figures and stops the timer, then either writes output or finishes directly.
        /// </summary>
        private void AnalysisFinished()
        {
            if(this.selectionChangedDisabled)
            {
                 this.visibleVisioDocument.EnableSelectionChangedEventHandler();
                 this.selectionChangedDisabled = false;
            }
            UpdateAnalysisProgressAndDateTime();
            timerAnalysis.Stop();
            // Output is written when it is enabled and the run ended by itself, or when the user
            // stopped it and answers Yes.
            if(checkBoxSimulationOutput.Checked &&
                (!userStopped || userStopped &&
                    MessageBox.Show(string.Format(GetFormResourceString(CREATE_OUTPUT_AFTER_STOP)), this.Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes ))
            {
                // A false result means output never started, so finishing happens here; otherwise
                // OutputFinished does it once output ends.
                if (!AnalysisOutput())
                {
                    AnalysisFinishedAfterOutput();
                }
            }
            else
            {
                AnalysisFinishedAfterOutput();
            }
        }

        /// <summary>
        /// Common end of an analysis: it sets Stopped, resets the displays, builds replay data from
        /// the simulator and opens the replay tab.
        /// </summary>
        private void AnalysisFinishedAfterOutput()
        {
            UpdateState(SimulationState.Stopped);
            userStopped = false;
            ResetProgressAndDateTime();
            progressSimulationOutput.Value = 0;
            // Data display is requested only when its checkbox is visible, which needs a recent
            // Visio, and checked.
            replayControl.InitReplayData(new ReplayData(simulator), 
                checkBoxDisplayData.Visible && checkBoxDisplayData.Checked);
            // Changing the tab fires tabControlAnalysis_SelectedIndexChanged, and
            // UpdateReplayControls then runs again below.
            tabControlAnalysis.SelectedTab = tabPageReplay;
            UpdateReplayControls();
        }

        #endregion

        /// <summary>
        /// Switching between Analysis and Trace changes which controls, layers and controller are
        /// allowed.
        /// </summary>
        private void tabControlMain_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Shows the breakpoint layer on every page as soon as the option changes, whichever tab is
        /// selected.
        /// </summary>
        private void checkBoxBreakpoint_CheckedChanged_1(object sender, System.EventArgs e)
        {
            BreakpointLayer.Instance.SetVisible(checkBoxBreakpoint.Checked, 
                visibleVisioDocument.Document.Pages);
        }

        /// <summary>
        /// Shows or hides the token layer and tells the token helper whether to keep drawing
        /// markers.
        /// </summary>
        private void checkBoxTokens_CheckedChanged(object sender, System.EventArgs e)
        {
            TokenLayer.Instance.SetVisible(checkBoxTokens.Checked, 
                visibleVisioDocument.Document.Pages);
            tokens.Update(checkBoxTokens.Checked);
        }

        /// <summary>
        /// Passes single-step mode to the simulator only during a trace; before a trace, TraceStart
        /// passes the value. Unchecking also releases a pending manual decision.
        /// </summary>
        private void checkBoxSingleStep_CheckedChanged(object sender, System.EventArgs e)
        {
            if (simulationState == SimulationState.Trace ||
                simulationState == SimulationState.TracePause ||
                simulationState == SimulationState.TraceManualDecision)
            {
                simulator.TraceSingleStep = checkBoxSingleStep.Checked;
            }
            if (!checkBoxSingleStep.Checked)
            {
                ControllerDecision();
            }
            UpdateControls();
        }

        private void checkBoxShowController_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Wired to both ValueChanged and Leave, so a typed value is also applied when focus leaves
        /// the control. It is sent to the simulator only while tracing; TraceStart reads it
        /// otherwise.
        /// </summary>
        private void numericUpDownDisplayTime_ValueChanged(object sender, System.EventArgs e)
        {
            if(simulationState == SimulationState.Trace ||
                simulationState == SimulationState.TracePause)
            {   
                simulator.DisplayTime = (int)numericUpDownDisplayTime.Value;
            }
        }

        /// <summary>
        /// Opens a date picker centred on the mouse, seeded with the current text or the current
        /// time, and writes the result back only on OK.
        /// </summary>
        private void buttonTimePeriodStart_Click(object sender, System.EventArgs e)
        {
            DateTimeForm dateTimeForm = new DateTimeForm();
            Point mousePosition = Control.MousePosition;
            dateTimeForm.Top = mousePosition.Y - dateTimeForm.Height / 2;
            dateTimeForm.Left = mousePosition.X - dateTimeForm.Width / 2;
            if (textBoxDurationStartDate.Text != string.Empty)
            {
                dateTimeForm.SetDateAndOrTime(textBoxDurationStartDate.Text);
            }
            else
            {
                dateTimeForm.SetDateTime(DateTime.Now);
            }
            if (dateTimeForm.ShowDialog(this) == DialogResult.OK)
            {
                textBoxDurationStartDate.Text = dateTimeForm.GetDateAndOrTime();
            }
        }

        /// <summary>
        /// The same as the start picker; an empty end date starts one day after now.
        /// </summary>
        private void buttonTimePeriodEnd_Click(object sender, System.EventArgs e)
        {
            DateTimeForm dateTimeForm = new DateTimeForm();
            Point mousePosition = Control.MousePosition;
            dateTimeForm.Top = mousePosition.Y - dateTimeForm.Height / 2;
            dateTimeForm.Left = mousePosition.X - dateTimeForm.Width / 2;
            if (textBoxDurationEndDate.Text != string.Empty)
            {
                dateTimeForm.SetDateAndOrTime(textBoxDurationEndDate.Text);
            }
            else
            {
                dateTimeForm.SetDateTime(DateTime.Now.AddDays(1));
            }
            if (dateTimeForm.ShowDialog(this) == DialogResult.OK)
            {
                textBoxDurationEndDate.Text = dateTimeForm.GetDateAndOrTime();
            }
        }

        /// <summary>
        /// Reads external KPI values into the simulation diagram when that option is on, and lists
        /// the reader's log lines in their colours on the input tab. It returns true in every case.
        /// </summary>
        private bool GetExternalData()
        {
            listViewInputLog.Items.Clear();
            if (checkBoxExternalData.Checked && simulator.SimulationProcess != null)
            {
                Cursor = Cursors.WaitCursor;
                KpiReader kpiReader = MakeKpiReader();
                if (kpiReader != null)
                {
                    ICollection logItems = kpiReader.ReadKPIs(simulator.SimulationProcess.SimulationDiagram);
                    foreach (KpiReader.LogItem logItem in logItems)
                    {
                        ListViewItem listViewItem = listViewInputLog.Items.Add(logItem.ToString());
                        listViewItem.ForeColor = logItem.Color;
                    }
                }
                // Brings the input tab forward so the user sees the import log before the run
                // starts.
                tabControlAnalysis.SelectedTab = tabPageInput;
                Cursor = Cursors.Default;
            }
            return true;
        }

        /// <summary>
        /// Builds the reader for the selected input tab; the database case chooses SQL text or a
        /// table name according to the radio.
        /// </summary>
        private KpiReader MakeKpiReader()
        {
            switch (InputFormat)
            {
                case SimulationInputFormat.Excel:
                    return new ExcelKpiReader(textBoxExcelFile.Text, textBoxExcelTable.Text);
                case SimulationInputFormat.Access:
                    return new AccessKpiReader(textBoxAccessFile.Text, comboBoxAccessTable.Text);
                default:
                    return DbKpiReader.Make(inputDbConnection, radioButtonDbSql.Checked,
                        radioButtonDbSql.Checked ? textBoxDbSql.Text : comboBoxDbTable.Text);
            }
        }

        /// <summary>
        /// Only the Input tab's enablement follows here; UpdateControls also applies the Stopped
        /// condition.
        /// </summary>
        private void checkBoxExternalData_CheckedChanged(object sender, System.EventArgs e)
        {
            tabPageInput.Enabled = checkBoxExternalData.Checked;
        }

        private void radioDbButton_Click(object sender, System.EventArgs e)
        {
            UpdateDbControls();
        }

        /// <summary>
        /// Shows either the SQL box or the table combo, enables the database group only when a
        /// connection exists, and clears the table selection and the last test result icon.
        /// </summary>
        private void UpdateDbControls()
        {
            textBoxDbSql.Visible = radioButtonDbSql.Checked;
            comboBoxDbTable.Visible = !radioButtonDbSql.Checked;
            comboBoxDbTable.SelectedIndex = -1;
            if (inputDbConnection != null)
            {
                textBoxConnection.Text = inputDbConnection.ToString();
                groupBoxDb.Enabled = true;
            }
            else
            {
                textBoxConnection.Text = string.Empty;
                groupBoxDb.Enabled = false;
            }
            // Testing is offered only for free SQL text.
            buttonDbTest.Visible = radioButtonDbSql.Checked;
            buttonDbTest.ImageIndex = -1;
        }

        /// <summary>
        /// Reloads the table names from the Access file each time the list opens; a missing file
        /// gives an empty list, and errors are shown with their details.
        /// </summary>
        private void comboBoxAccessTable_DropDown(object sender, System.EventArgs e)
        {
            comboBoxAccessTable.Items.Clear();
            try
            {
                Cursor = Cursors.WaitCursor;
                if (File.Exists(textBoxAccessFile.Text))
                {
                    // MakeKpiReader builds an Access reader here because this combo sits on the
                    // Access tab, which makes InputFormat return Access.
                    foreach (string tableName in MakeKpiReader().GetTabelNames())
                    {
                        comboBoxAccessTable.Items.Add(tableName);
                    }
                }
            }
            catch(Exception exception)
            {
                MessageBox.Show(
                    GetFormResourceString(KEYS_ERROR_ACCESS_FILE_DETAILS) + "\n\n" + exception,
                    GetFormResourceString(KEYS_ERROR_ACCESS_FILE),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Loads table names for the database source each time the list opens; errors go to the
        /// shared exception dialog.
        /// </summary>
        private void comboBoxDbTable_DropDown(object sender, System.EventArgs e)
        {
            comboBoxDbTable.Items.Clear();
            try
            {
                Cursor = Cursors.WaitCursor;
                foreach (string tableName in MakeKpiReader().GetTabelNames())
                {
                    comboBoxDbTable.Items.Add(tableName);
                }
            }
            catch(Exception exception)
            {
                ExceptionUtil.Instance.ShowException(exception);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs the SQL command through the reader, lists each log line, and sets the button icon
        /// to image 3 when no line is an error and to image 4 otherwise.
        /// </summary>
        private void buttonDbTest_Click(object sender, System.EventArgs e)
        {
            listViewInputLog.Items.Clear();
            Cursor = Cursors.WaitCursor;
            ICollection logItems = MakeKpiReader().TestCommand();
            bool noError = true;
            foreach (KpiReader.LogItem logItem in logItems)
            {
                if (logItem.IsError)
                {
                    noError = false;
                }
                ListViewItem listViewItem = listViewInputLog.Items.Add(logItem.ToString());
                listViewItem.ForeColor = logItem.Color;
            }
            buttonDbTest.ImageIndex = noError ? 3 : 4;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Any edit of the command clears the test icon, so an old test result is not shown for new
        /// text.
        /// </summary>
        private void dbCommand_Changed(object sender, System.EventArgs e)
        {
            buttonDbTest.ImageIndex = -1;
        }

        /// <summary>
        /// A single right click opens a context menu whose only entry copies the input log.
        /// </summary>
        private void listViewInputLog_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && e.Clicks == 1)
            {
                ContextMenu contextMenu = new ContextMenu();
                System.Windows.Forms.MenuItem menuItemCopy;

                menuItemCopy = new System.Windows.Forms.MenuItem();
                menuItemCopy.Click += new EventHandler(context_inputLogCopy);
                menuItemCopy.Text = GetFormResourceString(CONTEXT_COPY);
                contextMenu.MenuItems.Add(menuItemCopy);
                contextMenu.Show(listViewInputLog, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Joins all log lines, each followed by a newline, and puts the text on the clipboard with
        /// copy set to true so it remains after the add-in exits; failures are ignored.
        /// </summary>
        private void context_inputLogCopy(object sender, System.EventArgs e)
        {
            try
            {
                string clipboardText = string.Empty;
                foreach (ListViewItem listViewItem in listViewInputLog.Items)
                {
                    clipboardText += listViewItem.Text + Environment.NewLine;
                }
                Clipboard.SetDataObject(clipboardText, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The input format is not stored; it is the selected input tab. Excel and Access have
        /// their own tabs, and anything else counts as Odbc.
        /// </summary>
        private SimulationInputFormat InputFormat
        {
            get
            {
                if(tabControlInput.SelectedTab == tabPageExcel)
                {
                    return SimulationInputFormat.Excel;
                }
                if(tabControlInput.SelectedTab == tabPageAccess)
                {
                    return SimulationInputFormat.Access;
                }
                return SimulationInputFormat.Odbc;
            }
            set
            {
                switch(value)
                {
                    case SimulationInputFormat.Excel:
                        tabControlInput.SelectedTab = tabPageExcel;
                        break;
                    case SimulationInputFormat.Access:
                        tabControlInput.SelectedTab = tabPageAccess;
                        break;
                    // Any format other than Excel or Access selects the database tab.
                    default:
                        tabControlInput.SelectedTab = tabPageDatabase;
                        break;
                }
            }
        }

        private void buttonExcelBrowse_Click(object sender, System.EventArgs e)
        {
            openFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xls.xlsx") + "|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBoxExcelFile.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Choosing a new Access file clears the table selection, because tables of the old file no
        /// longer apply.
        /// </summary>
        private void buttonAccessBrowse_Click(object sender, System.EventArgs e)
        {
            openFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.mdb.accdb") + "|*.mdb;*.accdb";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBoxAccessFile.Text = openFileDialog.FileName;
                comboBoxAccessTable.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Edits a copy of the connection in a dialog and keeps it only on OK, then refreshes the
        /// database controls.
        /// </summary>
        private void buttonDatabaseBrowse_Click(object sender, System.EventArgs e)
        {
            ConnectionConfigForm configForm = new ConnectionConfigForm(false, false);
            configForm.Edit(inputDbConnection);
            if (configForm.ShowDialog() == DialogResult.OK)
            {
                inputDbConnection = configForm.Connection;
                UpdateDbControls();
            }
        }

        public bool UseDefaultTemplate
        {
            get
            {
                return defaultRadio.Checked;
            }
        }

        public string UserDefinedCsvPath
        {
            get
            {
                return csvPathText.Text;
            }
        }

        public bool IsRepositoryTemplate
        {
            get
            {
                return isRepositoryTemplate;
            }
            set
            {
                isRepositoryTemplate = value;
            }
        }

        /// <summary>
        /// Looks up the repository template again on each read; it is null unless both guid and
        /// revision are set.
        /// </summary>
        public DocumentData DocumentData
        {
            get
            {
                if(documentGuid != null && documentRevision != null)
                {
                    return new Document().GetDocumentDataByGuidAndRevision(
                        documentGuid, documentRevision);
                }
                return null;
            }
        }

        /// <summary>
        /// Resolves the Excel template path in this order: a stored documentBase that exists, a
        /// path typed in the box, or a temporary copy downloaded from the repository. It returns an
        /// empty string when none works.
        /// </summary>
        public string GetUserDefinedFilePath
        {
            get
            {
                if (File.Exists(documentBase))
                {
                    return documentBase;
                }
                else
                {
                    // A local file in the text box wins over the repository, so the repository
                    // flag is cleared.
                    if (File.Exists(textBoxBase.Text))
                    {
                        IsRepositoryTemplate = false;
                        documentBase = textBoxBase.Text;
                        return documentBase;
                    }
                    else
                    {
                        // With a repository guid, the template is downloaded to a temporary file,
                        // whose path is then cached in documentBase.
                        if (documentGuid != string.Empty) //Is it in repository
                        {
                            try
                            {
                                documentData = new Document()
                                    .GetDocumentDataByGuidAndRevision(documentGuid, documentRevision);
                                FolderDocumentData folderDocumentData = documentData.FolderDocumentData;
                                RelatedDocumentDO relatedDocumentDO = new RelatedDocumentDO();
                                relatedDocumentDO.GetTemporaryFileFromRepository(
                                    folderDocumentData.DocumentData);
                                documentBase = relatedDocumentDO.TemporaryFilename;
                                IsRepositoryTemplate = true;
                                return documentBase;
                            }
                            catch (Exception exc)
                            {
                                // Download failures are logged and turned into an empty path
                                // instead of an exception.
                                PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
                                PMLogger.Instance.DebugLog(exc);
                                return string.Empty;
                            }
                        }
                    }
                }
                return string.Empty;
            }
        }

        public bool OpenInExcel
        {
            get
            {
                return checkBoxOpenInExcel.Checked;
            }
        }

        /// <summary>
        /// Returns true when the suppress-activity checkbox is unchecked.
        /// </summary>
        public bool SuppressActivityTrace
        {
            get
            {
                return !checkBoxSuppressActivityTracing.Checked;
            }
        }

        /// <summary>
        /// Returns true when the suppress-instance checkbox is unchecked.
        /// </summary>
        public bool SuppressInstanceTrace
        {
            get
            {
                return !checkBoxSuppressInstanceTracing.Checked;
            }
        }

        /// <summary>
        /// These getters expose the last run's results to the output writers, which receive this
        /// form.
        /// </summary>
        public ICollection GetFAObjects()
        {
            return simulator.FlowAnalyser.Registry.FAObjects;
        }

        public ArrayList GetFinishedSimulationPIs()
        {
            return simulator.FinishedPIs;
        }

        public ArrayList GetAbortedSimulationPIs()
        {
            return simulator.AbortedPIs;
        }

        /// <summary>
        /// Finished instances come first, followed by aborted ones.
        /// </summary>
        public ArrayList GetAllSimulationPIs()
        {
            ArrayList allPIs = new ArrayList();
            allPIs.AddRange(GetFinishedSimulationPIs());
            allPIs.AddRange(GetAbortedSimulationPIs());
            return allPIs;
        }

        public bool UseFullQualified
        {
            get
            {
                return checkBoxFullQualified.Checked;
            }
        }

        public bool OutputInExcel
        {
            get
            {
                return OutputFormat == SimulationOutputFormat.Excel;
            }
        }

        public bool EnableRepository
        {
            set
            {
                repositoryButton.Enabled = value;
            }
        }

        public bool OverwriteExistingFile
        {
            get
            {
                return overwriteExistingFile;
            }
            set
            {
                overwriteExistingFile = value;
            }
        }

        /// <summary>
        /// Writes the analysis results in the chosen format and returns false only when the user
        /// cancels choosing a template or a save file. In every other case completion comes through
        /// OutputFinished.
        /// </summary>
        public bool AnalysisOutput()
        {
            // A user template is checked only while its path box is enabled; a missing file leads
            // to a file chooser.
            if (basedRadio.Checked && textBoxBase.Enabled)
            {
                string file = textBoxBase.Text;

                if (!File.Exists(file))
                {
                    DialogResult result = SelectOutputFile();
                    if (result == DialogResult.Cancel)
                    {
                        string warningMessage = string.Format(GetFormResourceString(WRONG_TEMPLATE_PATH));
                        MessageBox.Show(this, warningMessage, this.Name);
                        return false;
                    }
                }
            }

            SimulationOutput simulationOutput = null;
            progressSimulationOutput.Value = 0;
            if (OutputFormat == SimulationOutputFormat.Excel)
            {
                // When the workbook is not opened in Excel, a save path is needed. The filter
                // depends on whether the installed Excel is 2007 or newer, which is found by
                // starting Excel hidden and closing it again.
                if (OpenInExcel == false)
                {
                    saveFileDialog = new SaveFileDialog();
                    Interop.Excel.Application xlApp = OfficeHelper.Instance.CreateExcelApplication(false);
                    if (ExcelHelper.IsExcel2007OrNewer(xlApp) == true)
                    {
                        saveFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlsx") + "|*.xlsx";
                    }
                    else
                    {
                        saveFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xls") + "|*.xls";
                    }
                    ExcelHelper.CloseApplication(xlApp);

                    DialogResult DoSaveFile = saveFileDialog.ShowDialog();
                    if (DoSaveFile == DialogResult.Cancel)
                    {
                        // A cancelled dialog that still holds a file name marks overwriting and
                        // goes on; an empty name ends the output.
                        if(saveFileDialog.FileName != "") overwriteExistingFile = true; //It is possible that the user want to overwrite the file
                        else return false;
                    }
                    saveFilePath = saveFileDialog.FileName;
                }

                tabControlAnalysis.SelectedTab = tabPageOutput;

                try
                {
                    // AnalysisOutput keeps the analysis tab enabled while the output runs.
                    UpdateState(SimulationState.AnalysisOutput);

                    simulationOutput = new ExcelOutput(this, saveFilePath);

                    // The bar's maximum is the writer's job count. Each progress event steps by 1,
                    // so 8 jobs fill the bar after 8 events.
                    SetOutputProgresMaxValue(simulationOutput.GetJobNumber());
                    simulationOutput.SimulationOutputEvent +=
                        new SimulationOutput.SimulationOutputEventHandler(IncreaseOutputProgress);
                    simulationOutput.OutputFinishedEvent +=
                        new SimulationOutput.OutputFinishedEventHandler(OutputFinished);
                    simulationOutput.DoOutput();
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    // A failed start of the output finishes the analysis with an error text, then
                    // stops the writer if one was created.
                    OutputFinished(true);
                    if(simulationOutput != null)
                    {
                        simulationOutput.Kill();
                    }
                }
            }
            else if (OutputFormat == SimulationOutputFormat.CSV)
            {
                tabControlAnalysis.SelectedTab = tabPageOutput;

                try
                {
                    UpdateState(SimulationState.AnalysisOutput);
                    simulationOutput = new CSVOutput(this);

                    SetOutputProgresMaxValue(simulationOutput.GetJobNumber());
                    simulationOutput.SimulationOutputEvent +=
                        new SimulationOutput.SimulationOutputEventHandler(IncreaseOutputProgress);
                    simulationOutput.OutputFinishedEvent +=
                        new SimulationOutput.OutputFinishedEventHandler(OutputFinished);
                    simulationOutput.DoOutput();
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    // The same error path as for Excel output.
                    OutputFinished(true);
                    if(simulationOutput != null)
                    {
                        simulationOutput.Kill();
                    }
                }
            }
            return true;
        }

        public void SetOutputProgresMaxValue(int maxValue)
        {
            progressSimulationOutput.Maximum = maxValue;
        }

        public void IncreaseOutputProgress(string message)
        {
            simulationProgressText.Text = message;
            progressSimulationOutput.PerformStep();
        }

        /// <summary>
        /// End of output, by event or after an error. It shows the error text when needed and then
        /// finishes the analysis.
        /// </summary>
        public void OutputFinished(bool withError)
        {
            if (withError)
            {
                simulationProgressText.Text = string.Format(GetFormResourceString(ERROR_OCCURED_IN_OUTPUT));
            }
            AnalysisFinishedAfterOutput();
        }

        /// <summary>
        /// Shows only the option group of the selected format.
        /// </summary>
        private void comboBoxOutputFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (OutputFormat == SimulationOutputFormat.Excel)
            {
                groupExcel.Visible = true;
                groupCSV.Visible = false;

            }
            else
            {
                groupExcel.Visible = false;
                groupCSV.Visible = true;
            }
        }

        /// <summary>
        /// Enables the template browse and repository buttons for the user-template option.
        /// isRepositoryTemplate follows basedRadio here, so the final line disables the path box in
        /// both cases; SelectOutputFile enables it again.
        /// </summary>
        private void defaultRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            textBoxBase.Enabled = basedRadio.Checked;
            browseButton.Enabled = basedRadio.Checked;

            repositoryButton.Enabled = (basedRadio.Checked && 
                LicenseManager.GetInstance().IsExecutable(Feature.Repository) && Configuration.UseRepository);

            isRepositoryTemplate = basedRadio.Checked;

            textBoxBase.Enabled = (!isRepositoryTemplate && basedRadio.Checked);
        }

        /// <summary>
        /// Replaces the dialog each time and takes the folder only on OK.
        /// </summary>
        private void browseCSVFolder_Click(object sender, System.EventArgs e)
        {
            folderBrowserDialog = new FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                csvPathText.Text = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Lets the user pick an Excel document from the repository. It stores its guid and
        /// revision, downloads a temporary copy and shows "[repository label] file name" in a
        /// disabled path box.
        /// </summary>
        private void repositoryButton_Click(object sender, System.EventArgs e)
        {
            if (Configuration.UseRepository)
            {
                OpenForm openForm = new OpenForm();
                openForm.OpenSelectedDocumentImmediately = false;
                openForm.DisableBpdOnly = true;
                openForm.DisableOpenForUpdate = true;
                openForm.DocumentTypes = Document.GetExcelDocumentTypes();

                if (openForm.ShowDialog() == DialogResult.OK && openForm.FolderDocumentData != null)
                {
                    FolderDocumentData folderDocumentData = openForm.FolderDocumentData;
                    documentGuid = folderDocumentData.DocumentData.Guid;
                    documentRevision = folderDocumentData.DocumentData.Revision;
                    documentData = new Document().GetDocumentDataByGuidAndRevision(documentGuid, documentRevision);
                    RelatedDocumentDO dataObject = new RelatedDocumentDO();
                    dataObject.GetTemporaryFileFromRepository(folderDocumentData.DocumentData);
                    isRepositoryTemplate = true;
                    documentBase = dataObject.TemporaryFilename;
                    textBoxBase.Text = "[" + string.Format(GetFormResourceString(
                        REPOSITORY)) + "] " + dataObject.Filename;
                    basedRadio.Checked = true;
                    textBoxBase.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Lets the user pick a workbook or template file; on OK it becomes the local,
        /// non-repository template and the path box is enabled.
        /// </summary>
        private DialogResult SelectOutputFile()
        {
            openFileDialog = new OpenFileDialog();
            openFileDialog.Filter =
                CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xls.xlsx") + "|*.xls;*.xlsx" +
                "|" +
                CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlt.xltx") + "|*.xlt;*.xltx";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBoxBase.Enabled = true;
                textBoxBase.Text = openFileDialog.FileName;
                documentBase = openFileDialog.FileName;
                basedRadio.Checked = true;
                isRepositoryTemplate = false;
                return DialogResult.OK;
            }
            return DialogResult.Cancel;
        }

        private void browseButton_Click(object sender, System.EventArgs e)
        {
            SelectOutputFile();
        }

        /// <summary>
        /// Maps a period to its localized label; any value other than the five checked first maps
        /// to the seconds label.
        /// </summary>
        private string GetLocalizedPeriod(SimulationPeriod period)
        {
            if(period == SimulationPeriod.Year)
            {
                return GetFormResourceString(KEYS_PERIOD_YEAR);
            }
            else if(period == SimulationPeriod.Month)
            {
                return GetFormResourceString(KEYS_PERIOD_MONTH);
            }
            else if(period == SimulationPeriod.Day)
            {
                return GetFormResourceString(KEYS_PERIOD_DAY);
            }
            else if(period == SimulationPeriod.Hour)
            {
                return GetFormResourceString(KEYS_PERIOD_HOUR);
            }
            else if(period == SimulationPeriod.Minute)
            {
                return GetFormResourceString(KEYS_PERIOD_MINUTE);
            }
            return GetFormResourceString(KEYS_PERIOD_SECOND);
        }

        /// <summary>
        /// The reverse of GetLocalizedPeriod; text matching none of the first five labels is read
        /// as Second.
        /// </summary>
        private SimulationPeriod GetPeriodByLocalizedString(string s)
        {
            if(s.Equals(GetFormResourceString(KEYS_PERIOD_YEAR)))
            {
                return SimulationPeriod.Year;
            }
            else if(s.Equals(GetFormResourceString(KEYS_PERIOD_MONTH)))
            {
                return SimulationPeriod.Month;
            }
            else if(s.Equals(GetFormResourceString(KEYS_PERIOD_DAY)))
            {
                return SimulationPeriod.Day;
            }
            else if(s.Equals(GetFormResourceString(KEYS_PERIOD_HOUR)))
            {
                return SimulationPeriod.Hour;
            }
            else if(s.Equals(GetFormResourceString(KEYS_PERIOD_MINUTE)))
            {
                return SimulationPeriod.Minute;
            }
            return SimulationPeriod.Second;
        }

        /// <summary>
        /// The arrival and quantity fields apply only to periodic creation of process instances.
        /// </summary>
        private void radioButtonPIMode_CheckedChanged(object sender, System.EventArgs e)
        {
            numericUpDownPIPeriodicArrival.Enabled = radioButtonPIModePeriodic.Checked;
            numericUpDownPIPeriodicArrivalDeviation.Enabled = radioButtonPIModePeriodic.Checked;
            comboBoxArrivalPeriod.Enabled = radioButtonPIModePeriodic.Checked;
            numericUpDownPIPeriodicQuantity.Enabled = radioButtonPIModePeriodic.Checked;
            numericUpDownPIPeriodicQuantityDeviation.Enabled = radioButtonPIModePeriodic.Checked;
        }

        /// <summary>
        /// The start date can be edited or picked only when a fixed start is chosen.
        /// </summary>
        private void radioButtonDurationStart_CheckedChanged(object sender, System.EventArgs e)
        {
            textBoxDurationStartDate.ReadOnly = !radioButtonDurationStartDate.Checked;
            buttonDurationStartDate.Enabled = radioButtonDurationStartDate.Checked;
        }

        /// <summary>
        /// Enables each end-condition input with its checkbox. It shows the hint when no end
        /// condition is set and shows the progress bars that match.
        /// </summary>
        private void checkBoxDurationEnd_CheckedChanged(object sender, System.EventArgs e)
        {
            textBoxDurationEndDate.ReadOnly = !checkBoxDurationEndDate.Checked;
            buttonDurationEndDate.Enabled = checkBoxDurationEndDate.Checked;
            numericUpDownYears.Enabled = checkBoxDurationEndPeriod.Checked;
            numericUpDownMonths.Enabled = checkBoxDurationEndPeriod.Checked;
            numericUpDownDays.Enabled = checkBoxDurationEndPeriod.Checked;
            numericUpDownHours.Enabled = checkBoxDurationEndPeriod.Checked;
            numericUpDownMinutes.Enabled = checkBoxDurationEndPeriod.Checked;
            numericUpDownSeconds.Enabled = checkBoxDurationEndPeriod.Checked;
            progressDuration.Visible = checkBoxDurationEndDate.Checked || checkBoxDurationEndPeriod.Checked;
            labelDurationInfo.Visible =
                !checkBoxDurationEndIterations.Checked &&
                !checkBoxDurationEndDate.Checked &&
                !checkBoxDurationEndPeriod.Checked;
            numericUpDownIterations.Enabled = checkBoxDurationEndIterations.Checked;
            progressIterations.Visible = checkBoxDurationEndIterations.Checked;
        }

        /// <summary>
        /// Opens the scenario editor of the document.
        /// </summary>
        private void buttonEditScenario_Click(object sender, System.EventArgs e)
        {
            visibleVisioDocument.ScenarioHelper.ShowPerformerDefinitionForm();  
        }

        /// <summary>
        /// Rebuilds the scenario list and selects the document's active scenario, or the first
        /// entry. The change handler is detached meanwhile so filling the list does not overwrite
        /// the active scenario.
        /// </summary>
        public void UpdateScenarioList()
        {
            comboBoxScenario.SelectedIndexChanged -= new EventHandler(comboBoxScenario_SelectedIndexChanged);
            comboBoxScenario.Items.Clear();
            int selectedIndex = 0;
            foreach (SimulationScenario simulationScenario in 
                this.visibleVisioDocument.ScenarioHelper.GetSimulationScenarios(true))
            {
                comboBoxScenario.Items.Add(simulationScenario);
                if(simulationScenario.Equals(
                    visibleVisioDocument.PMDrawing.ActiveSimulationScenario))
                {
                    selectedIndex = comboBoxScenario.Items.Count - 1;
                }
            }
            // The index is only applied when the list has that many entries, so an empty list
            // stays without a selection.
            if(selectedIndex < comboBoxScenario.Items.Count)
            {
                comboBoxScenario.SelectedIndex = selectedIndex;
            }
            // Reattached with a new delegate of the same method; delegates compare by target and
            // method, so the removal above matched.
            comboBoxScenario.SelectedIndexChanged += new EventHandler(comboBoxScenario_SelectedIndexChanged);
        }

        /// <summary>
        /// Picking a scenario immediately makes it the document's active scenario.
        /// </summary>
        private void comboBoxScenario_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.visibleVisioDocument.PMDrawing.ActiveSimulationScenario =
                (SimulationScenario) comboBoxScenario.SelectedItem;
        }

        /// <summary>
        /// Switches the analysis tab between live and replay layouts: the CPU time is hidden in
        /// replay, and the replay buttons and track bar are brought above or sent behind the live
        /// controls by z-order. Errors are ignored.
        /// </summary>
        private void UpdateReplayControls()
        {
            try
            {
                labelElapsedCpuTime.Visible = !IsInReplayMode;
                labelElapsedCpuTimeDesc.Visible = !IsInReplayMode;
                UpdateVisibilityOfProgress();

                tabPageReplay.Enabled = IsInReplayMode;
                if (IsInReplayMode)
                {
                    this.labelEmpty.BringToFront();
                    this.buttonReplayBack.BringToFront();
                    this.buttonReplayForward.BringToFront();
                    this.trackBarReplay.BringToFront();
                }
                else
                {
                    this.labelEmpty.SendToBack();
                    this.buttonReplayBack.SendToBack();
                    this.buttonReplayForward.SendToBack();
                    this.trackBarReplay.SendToBack();
                }
                Refresh();
            }
            catch { }
        }

        /// <summary>
        /// While a replay runs, any other sub-tab is refused by switching straight back to replay.
        /// </summary>
        private void tabControlAnalysis_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(replayControl.IsRunning)
            {
                tabControlAnalysis.SelectedTab = tabPageReplay;
            }
            else
            {
                UpdateReplayControls();
            }
        }
        
        /// <summary>
        /// Replay mode needs the Analysis tab, the replay sub-tab and loaded replay data, and no
        /// analysis may be starting, running, paused or writing output.
        /// </summary>
        private bool IsInReplayMode
        {
            get
            {
                return
                    (tabControlMain.SelectedTab == tabPageAnalysis) &&
                    (tabControlAnalysis.SelectedTab == tabPageReplay) &&
                    (replayControl.ReplayData != null) &&
                    (simulationState != SimulationState.Analysis) &&
                    (simulationState != SimulationState.AnalysisCreateHistogram) &&
                    (simulationState != SimulationState.AnalysisOutput) &&
                    (simulationState != SimulationState.AnalysisPause) &&
                    (simulationState != SimulationState.AnalysisStarting);
            }
        }

        /// <summary>
        /// In replay, clicking the date label or its caption sets a marker at the current replay
        /// position.
        /// </summary>
        private void labelSimulationDateTime_Click(object sender, System.EventArgs e)
        {
            if((tabControlMain.SelectedTab == tabPageAnalysis) &&
                (tabControlAnalysis.SelectedTab == tabPageReplay))
            {
                replayControl.SetMarker();
            }
        }

        private void buttonReplayBack_Click(object sender, System.EventArgs e)
        {
            replayControl.SkipBackward();
        }

        private void buttonReplayForward_Click(object sender, System.EventArgs e)
        {
            replayControl.SkipForward();
        }

        /// <summary>
        /// Scenarios define resources, so their controls are disabled when resources are
        /// suppressed.
        /// </summary>
        private void checkBoxSuppressResources_CheckedChanged(object sender, System.EventArgs e)
        {
            comboBoxScenario.Enabled = !checkBoxSuppressResources.Checked;
            buttonEditScenario.Enabled = !checkBoxSuppressResources.Checked;
            labelScenario.Enabled = !checkBoxSuppressResources.Checked;
        }

        /// <summary>
        /// Data display takes effect only when its checkbox is both visible and checked.
        /// </summary>
        private void checkBoxDisplayData_CheckedChanged(object sender, System.EventArgs e)
        {
            replayControl.DisplayData = checkBoxDisplayData.Visible && checkBoxDisplayData.Checked;
        }

        /// <summary>
        /// Combo entry for a pool. It shows the process or pool name and gives access to both the
        /// pool and its process.
        /// </summary>
        private class ProcessItem
        {
            private BPMNPool bpmnPool;

            private ProcessItem() { }

            public static ProcessItem Make(BPMNPool bpmnPool)
            {
                ProcessItem processItem = new ProcessItem();
                processItem.bpmnPool = bpmnPool;
                return processItem;
            }

            public BPMNProcess Process
            {
                get
                {
                    return bpmnPool.GetProcess();
                }
            }

            public BPMNPool Pool
            {
                get
                {
                    return bpmnPool;
                }
            }

            public override string ToString()
            {
                return bpmnPool.GetProcess().ProcessOrPoolName;
            }
        }

        /// <summary>
        /// Combo entry pairing an output format with its localized label.
        /// </summary>
        private class OutputFormatItem
        {
            private SimulationOutputFormat format;

            private string text;

            public OutputFormatItem(SimulationOutputFormat format, string text)
            {
                this.format = format;
                this.text = text;
            }

            public SimulationOutputFormat Format
            {
                get
                {
                    return format;
                }
            }

            public override string ToString()
            {
                return this.text;
            }
        }
    }
}
