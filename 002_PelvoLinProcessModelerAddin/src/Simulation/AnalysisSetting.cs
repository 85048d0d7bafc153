/*
 * Maps the analysis part of a simulation setting to and from XML: an Analysis element carries id
 * and flag attributes plus ProcessInstance, Duration, Input and Output children. Each class pairs
 * a static Make with a CreateXmlElement that writes every field back. Make starts from a default
 * instance and overwrites its fields from the element it is given. AnalysisSetting.Make passes
 * each child lookup straight to that child's Make, and the ProcessInstance, Duration and Input
 * versions return defaults for null. Enum values are stored as fixed strings through private
 * lookup pairs that must stay in step.
 */
using System.Xml;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Core.Simulation;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Holds one analysis configuration; the field initializers are exactly what Make returns when
	/// given a null element.
	/// </summary>
	public class AnalysisSetting {
		private string scenarioId = string.Empty;
		private string processId = string.Empty;

		private bool simulateSubProcesses = true;
		private bool externalData = false;
		private bool displayHistogram = false;
		private bool createOutput = true;
		private bool useResources = true;
		private bool displayData = false;

		/// <summary>
		/// Created eagerly because CreateXmlElement dereferences all four sub-settings without a
		/// null check; Make replaces them with parsed instances.
		/// </summary>
		private ProcessInstanceSetting piSetting = new ProcessInstanceSetting();
		private DurationSetting durationSetting = new DurationSetting();
		private InputSetting inputSetting = new InputSetting();
		private OutputSetting outputSetting = new OutputSetting();

		public string ScenarioId { get { return scenarioId; } set { scenarioId = value; } }
		public string ProcessId { get { return processId; } set { processId = value; } }
		public bool SimulateSubProcesses { get { return simulateSubProcesses; } set { simulateSubProcesses = value; } }
		public bool ExternalData { get { return externalData; } set { externalData = value; } }
		public bool DisplayHistogram { get { return displayHistogram; } set { displayHistogram = value; } }
		public bool CreateOutput { get { return createOutput; } set { createOutput = value; } }
		public bool UseResources { get { return useResources; } set { useResources = value; } }
		public bool DisplayData { get { return displayData; } set { displayData = value; } }

		/// <summary>
		/// Getter only: callers edit the sub-settings in place, and only Make swaps the instances.
		/// </summary>
		public ProcessInstanceSetting PiSetting { get { return piSetting; } }
		public DurationSetting DurationSetting { get { return durationSetting; } }
		public InputSetting InputSetting { get { return inputSetting; } }
		public OutputSetting OutputSetting { get { return outputSetting; } }

		/// <summary>
		/// A null element returns an all-default setting. Attributes are read by ref straight into
		/// the private fields, so the initializers are the starting values each reader sees.
		/// </summary>
		public static AnalysisSetting Make(XmlElement analysisElement) {
			AnalysisSetting setting = new AnalysisSetting();

			if(analysisElement != null) {
				XmlHelper.Instance.ReadStringAttribute(analysisElement, "ScenarioId", ref setting.scenarioId);
				XmlHelper.Instance.ReadStringAttribute(analysisElement, "ProcessId", ref setting.processId);

				XmlHelper.Instance.ReadBoolAttribute(analysisElement, "SimulateSubProcesses", ref setting.simulateSubProcesses);
				XmlHelper.Instance.ReadBoolAttribute(analysisElement, "ExternalData", ref setting.externalData);
				XmlHelper.Instance.ReadBoolAttribute(analysisElement, "DisplayHistogram", ref setting.displayHistogram);
				XmlHelper.Instance.ReadBoolAttribute(analysisElement, "CreateOutput", ref setting.createOutput);
				XmlHelper.Instance.ReadBoolAttribute(analysisElement, "UseResources", ref setting.useResources);
				XmlHelper.Instance.ReadBoolAttribute(analysisElement, "DisplayData", ref setting.displayData);

				// The lookup result may be null and is passed on unchecked; the child Make decides
				// what a missing element means.
				setting.piSetting = ProcessInstanceSetting.Make(XmlHelper.Instance.GetElementByTagName(analysisElement, "ProcessInstance"));
				setting.durationSetting = DurationSetting.Make(XmlHelper.Instance.GetElementByTagName(analysisElement, "Duration"));
				setting.inputSetting = InputSetting.Make(XmlHelper.Instance.GetElementByTagName(analysisElement, "Input"));
				setting.outputSetting = OutputSetting.Make(XmlHelper.Instance.GetElementByTagName(analysisElement, "Output"));
			}

			return setting;
		}

		/// <summary>
		/// Writes every field whether or not it differs from its default, and appends children in a
		/// fixed order: ProcessInstance, Duration, Input, Output. Bools go through bool.ToString,
		/// giving "True" or "False".
		/// </summary>
		public XmlElement CreateXmlElement(XmlDocument xmlDocument) {
			XmlElement dataElement = xmlDocument.CreateElement("Analysis");
			dataElement.SetAttribute("ProcessId", processId);
			dataElement.SetAttribute("ScenarioId", scenarioId);
			dataElement.SetAttribute("SimulateSubProcesses", simulateSubProcesses.ToString());
			dataElement.SetAttribute("ExternalData", externalData.ToString());
			dataElement.SetAttribute("DisplayHistogram", displayHistogram.ToString());
			dataElement.SetAttribute("CreateOutput", createOutput.ToString());
			dataElement.SetAttribute("UseResources", useResources.ToString());
			dataElement.SetAttribute("DisplayData", displayData.ToString());

			dataElement.AppendChild(piSetting.CreateXmlElement(xmlDocument));
			dataElement.AppendChild(durationSetting.CreateXmlElement(xmlDocument));
			dataElement.AppendChild(inputSetting.CreateXmlElement(xmlDocument));
			dataElement.AppendChild(outputSetting.CreateXmlElement(xmlDocument));

			return dataElement;
		}
	}

	/// <summary>
	/// Adds XML persistence to SimulationPISettings by reading and writing its fields directly; the
	/// private string/enum pairs below fix the stored spelling of each enum.
	/// </summary>
	public class ProcessInstanceSetting : SimulationPISettings {
		/// <summary>
		/// Every value other than Continous is written as "Periodic"; the text "Continous" must
		/// match the case in GetPICreationModeByString exactly, or saved files read back as
		/// Periodic.
		/// </summary>
		private static string GetStringByPICreationMode(SimulationPICreationMode piCreationMode) {
			if(piCreationMode == SimulationPICreationMode.Continous) {
				return "Continous";
			} else {
				return "Periodic";
			}
		}

		/// <summary>
		/// The string switch is case-sensitive, so unrecognized text such as "continous" falls back
		/// to Periodic rather than failing.
		/// </summary>
		private static SimulationPICreationMode GetPICreationModeByString(string s) {
			switch(s) {
				case "Continous":
					return SimulationPICreationMode.Continous;
				default:
					return SimulationPICreationMode.Periodic;
			}
		}

		/// <summary>
		/// FIFO is the only processing mode with its own text; every other value is stored as
		/// "ProcessCompletion", which reads back as ProcessCompletion.
		/// </summary>
		private static string GetStringByProcessingMode(SimulationProcessingMode processingMode) {
			if(processingMode == SimulationProcessingMode.FIFO) {
				return "FIFO";
			} else {
				return "ProcessCompletion";
			}
		}

		private static SimulationProcessingMode GetProcessingModeByString(string s) {
			switch(s) {
				case "FIFO":
					return SimulationProcessingMode.FIFO;
				default:
					return SimulationProcessingMode.ProcessCompletion;
			}
		}

		/// <summary>
		/// Second is the catch-all on both sides: a period not listed here is written as "Second",
		/// and a stored "Week" would be read back as Second.
		/// </summary>
		private static string GetStringByPeriod(SimulationPeriod period) {
			if(period == SimulationPeriod.Year) {
				return "Year";
			} else if(period == SimulationPeriod.Month) {
				return "Month";
			} else if(period == SimulationPeriod.Day) {
				return "Day";
			} else if(period == SimulationPeriod.Hour) {
				return "Hour";
			} else if(period == SimulationPeriod.Minute) {
				return "Minute";
			} else {
				return "Second";
			}
		}

		private static SimulationPeriod GetPeriodByString(string s) {
			switch(s) {
				case "Year":
					return SimulationPeriod.Year;
				case "Month":
					return SimulationPeriod.Month;
				case "Day":
					return SimulationPeriod.Day;
				case "Hour":
					return SimulationPeriod.Hour;
				case "Minute":
					return SimulationPeriod.Minute;
				default:
					return SimulationPeriod.Second;
			}
		}

		/// <summary>
		/// Each enum attribute is read into a scratch string and converted only when non-empty, so
		/// an empty result keeps the inherited default instead of collapsing to the lookup's
		/// fallback value.
		/// </summary>
		public static ProcessInstanceSetting Make(XmlElement piElement) {
			ProcessInstanceSetting setting = new ProcessInstanceSetting();

			if(piElement != null) {
				string tmpString = string.Empty;
				XmlHelper.Instance.ReadStringAttribute(piElement, "CreationMode", ref tmpString);
				if(tmpString != string.Empty) {
					setting.CreationMode = GetPICreationModeByString(tmpString);
				}

				// Reset so text left over from the CreationMode read cannot be taken as the
				// ProcessingMode value.
				tmpString = string.Empty;
				XmlHelper.Instance.ReadStringAttribute(piElement, "ProcessingMode", ref tmpString);
				if(tmpString != string.Empty) {
					setting.ProcessingMode = GetProcessingModeByString(tmpString);
				}

				// Integer attributes go straight into the inherited fields; this code applies no
				// range check to arrivals, quantities or deviations.
				XmlHelper.Instance.ReadIntAttribute(piElement, "PeriodicArrival", ref setting.periodicArrival);
				XmlHelper.Instance.ReadIntAttribute(piElement, "PeriodicArrivalDeviation", ref setting.periodicArrivalDeviation);

				tmpString = string.Empty;
				XmlHelper.Instance.ReadStringAttribute(piElement, "PeriodicPeriod", ref tmpString);
				if(tmpString != string.Empty) {
					setting.periodicPeriod = GetPeriodByString(tmpString);
				}

				XmlHelper.Instance.ReadIntAttribute(piElement, "PeriodicQuantity", ref setting.periodicQuantity);
				XmlHelper.Instance.ReadIntAttribute(piElement, "PeriodicQuantityDeviation", ref setting.periodicQuantityDeviation);
			}

			return setting;
		}

		/// <summary>
		/// Writes all seven attributes, converting enums through the same tables Make reads with,
		/// so listed enum values reload to the value they were saved with.
		/// </summary>
		public XmlElement CreateXmlElement(XmlDocument xmlDocument) {
			XmlElement piElement = xmlDocument.CreateElement("ProcessInstance");
			piElement.SetAttribute("CreationMode", GetStringByPICreationMode(creationMode));
			piElement.SetAttribute("ProcessingMode", GetStringByProcessingMode(processingMode));
			piElement.SetAttribute("PeriodicArrival", periodicArrival.ToString());
			piElement.SetAttribute("PeriodicArrivalDeviation", periodicArrivalDeviation.ToString());
			piElement.SetAttribute("PeriodicPeriod", GetStringByPeriod(periodicPeriod));
			piElement.SetAttribute("PeriodicQuantity", periodicQuantity.ToString());
			piElement.SetAttribute("PeriodicQuantityDeviation", periodicQuantityDeviation.ToString());

			return piElement;
		}
	}

	/// <summary>
	/// Persists SimulationDurationSettings: a start point, end conditions that each pair a check
	/// flag with a value, and the end period as a separate EndPeriod child.
	/// </summary>
	public class DurationSetting : SimulationDurationSettings {
		public static DurationSetting Make(XmlElement durationElement) {
			DurationSetting setting = new DurationSetting();

			if(durationElement != null) {
				XmlHelper.Instance.ReadBoolAttribute(durationElement, "StartNow", ref setting.startNow);
				XmlHelper.Instance.ReadDateTimeAttribute(durationElement, "StartDateTime", ref setting.startDateTime);
				XmlHelper.Instance.ReadBoolAttribute(durationElement, "EndCheckIterations", ref setting.endCheckIterations);
				XmlHelper.Instance.ReadIntAttribute(durationElement, "EndIterations", ref setting.endIterations);
				XmlHelper.Instance.ReadBoolAttribute(durationElement, "EndCheckDateTime", ref setting.endCheckDateTime);
				XmlHelper.Instance.ReadDateTimeAttribute(durationElement, "EndDateTime", ref setting.endDateTime);
				XmlHelper.Instance.ReadBoolAttribute(durationElement, "EndCheckPeriod", ref setting.endCheckPeriod);

				// The six period components are read only when an EndPeriod child exists;
				// otherwise they keep their inherited defaults.
				XmlElement elPeriod = XmlHelper.Instance.GetElementByTagName(durationElement, "EndPeriod");
				if(elPeriod != null) {
					XmlHelper.Instance.ReadIntAttribute(elPeriod, "Years", ref setting.endYears);
					XmlHelper.Instance.ReadIntAttribute(elPeriod, "Months", ref setting.endMonths);
					XmlHelper.Instance.ReadIntAttribute(elPeriod, "Days", ref setting.endDays);
					XmlHelper.Instance.ReadIntAttribute(elPeriod, "Hours", ref setting.endHours);
					XmlHelper.Instance.ReadIntAttribute(elPeriod, "Minutes", ref setting.endMinutes);
					XmlHelper.Instance.ReadIntAttribute(elPeriod, "Seconds", ref setting.endSeconds);
				}
			}

			return setting;
		}

		/// <summary>
		/// EndPeriod is appended unconditionally, so written files always carry it even when
		/// EndCheckPeriod is false.
		/// </summary>
		public XmlElement CreateXmlElement(XmlDocument xmlDocument) {
			XmlElement durationElement = xmlDocument.CreateElement("Duration");
			durationElement.SetAttribute("StartNow", startNow.ToString());
			durationElement.SetAttribute("StartDateTime", startDateTime.PmDateTimeString);
			durationElement.SetAttribute("EndCheckIterations", endCheckIterations.ToString());
			durationElement.SetAttribute("EndIterations", endIterations.ToString());
			durationElement.SetAttribute("EndCheckDateTime", endCheckDateTime.ToString());
			durationElement.SetAttribute("EndDateTime", endDateTime.PmDateTimeString);
			durationElement.SetAttribute("EndCheckPeriod", endCheckPeriod.ToString());

			// AppendChild returns the appended node, so the cast gives the attached child for
			// filling in.
			XmlElement elPeriod = (XmlElement) durationElement.AppendChild(xmlDocument.CreateElement("EndPeriod"));
			elPeriod.SetAttribute("Years", endYears.ToString());
			elPeriod.SetAttribute("Months", endMonths.ToString());
			elPeriod.SetAttribute("Days", endDays.ToString());
			elPeriod.SetAttribute("Hours", endHours.ToString());
			elPeriod.SetAttribute("Minutes", endMinutes.ToString());
			elPeriod.SetAttribute("Seconds", endSeconds.ToString());

			return durationElement;
		}
	}

	/// <summary>
	/// Keeps the fields for every input format side by side, and they are saved together whatever
	/// InputFormat is set to.
	/// </summary>
	public class InputSetting {
		/// <summary>
		/// Has no initializer, so a new instance holds the enum's default value until Make converts
		/// a Format attribute.
		/// </summary>
		private SimulationInputFormat inputFormat;
		private string excelFile = string.Empty;
		private string excelTable = string.Empty;
		private string accessFile = string.Empty;
		private string accessTable = string.Empty;
		private ConnectionConfig dbConnection = null;
		private bool dbIsSql = false;
		private string dbCommand = string.Empty;

		public SimulationInputFormat InputFormat { get { return inputFormat; } set { inputFormat = value; } }
		public string ExcelFile { get { return excelFile; } set { excelFile = value; } }
		public string ExcelTable { get { return excelTable; } set { excelTable = value; } }
		public string AccessFile { get { return accessFile; } set { accessFile = value; } }
		public string AccessTable { get { return accessTable; } set { accessTable = value; } }
		public ConnectionConfig DbConnection { get { return dbConnection; } set { dbConnection = value; } }
		public bool DbIsSql { get { return dbIsSql; } set { dbIsSql = value; } }
		public string DbCommand { get { return dbCommand; } set { dbCommand = value; } }

		/// <summary>
		/// Odbc and any other unlisted value are written as "Database", which StringToInputFormat
		/// turns back into Odbc; Odbc therefore round-trips although its stored name differs.
		/// </summary>
		private static string InputFormatToString(SimulationInputFormat inputFormat) {
			switch(inputFormat) {
				case SimulationInputFormat.Excel:
					return "Excel";
				case SimulationInputFormat.Access:
					return "Access";
				default:
					return "Database";
			}
		}

		/// <summary>
		/// Case-sensitive: "excel" or an empty string both become Odbc.
		/// </summary>
		private static SimulationInputFormat StringToInputFormat(string stringInputFormat) {
			if(stringInputFormat == "Excel") {
				return SimulationInputFormat.Excel;
			} else if(stringInputFormat == "Access") {
				return SimulationInputFormat.Access;
			} else {
				return SimulationInputFormat.Odbc;
			}
		}

		public static InputSetting Make(XmlElement inputElement) {
			InputSetting setting = new InputSetting();

			if(inputElement != null) {
				// Starts null and is converted only when the reader returns true, so a failed read
				// leaves inputFormat at its default instead of forcing Odbc.
				string tmpString = null;
				if(XmlHelper.Instance.ReadStringAttribute(inputElement, "Format", ref tmpString)) {
					setting.inputFormat = StringToInputFormat(tmpString);
				}
				
				XmlHelper.Instance.ReadStringAttribute(inputElement, "ExcelFile", ref setting.excelFile);
				XmlHelper.Instance.ReadStringAttribute(inputElement, "ExcelTable", ref setting.excelTable);
				XmlHelper.Instance.ReadStringAttribute(inputElement, "AccessFile", ref setting.accessFile);
				XmlHelper.Instance.ReadStringAttribute(inputElement, "AccessTable", ref setting.accessTable);
				XmlHelper.Instance.ReadBoolAttribute(inputElement, "DbIsSql", ref setting.dbIsSql);
				XmlHelper.Instance.ReadStringAttribute(inputElement, "DbCommand", ref setting.dbCommand);

				// dbConnection stays null unless a Connection child exists, matching
				// CreateXmlElement, which writes that child only for a non-null connection.
				XmlElement elConnection = XmlHelper.Instance.GetElementByTagName(inputElement, "Connection");
				if(elConnection != null) {
					setting.dbConnection = ConnectionConfig.MakeFromXmlElement(elConnection);
				}
			}

			return setting;
		}

		public XmlElement CreateXmlElement(XmlDocument xmlDocument) {
			XmlElement inputElement = xmlDocument.CreateElement("Input");
			inputElement.SetAttribute("Format", InputFormatToString(inputFormat));
			inputElement.SetAttribute("ExcelFile", excelFile);
			inputElement.SetAttribute("ExcelTable", excelTable);
			inputElement.SetAttribute("AccessFile", accessFile);
			inputElement.SetAttribute("AccessTable", accessTable);
			inputElement.SetAttribute("DbIsSql", dbIsSql.ToString());
			inputElement.SetAttribute("DbCommand", dbCommand);

			// The Connection child is attached first, then ConnectionConfig fills it in place.
			if(dbConnection != null) {
				XmlElement dbConnectionElement = (XmlElement) inputElement.AppendChild(xmlDocument.CreateElement("Connection"));
				dbConnection.StoreToXmlElement(dbConnectionElement);
			}

			return inputElement;
		}
	}
}
