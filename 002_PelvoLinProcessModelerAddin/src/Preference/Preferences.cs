/*
 * Holds the add-in's user settings as one shared object. A table maps each EntryId to a typed
 * entry (bool, int, string, color or file reference), and each entry keeps a default value and a
 * current value and reads and writes its own registry key through RegistryHelper. The first read
 * of Instance builds every entry with its default and then loads any stored values over them.
 * Callers read with the Get methods, change memory only with the Set methods, and persist with the
 * Store methods or StoreToRegistry. The path helpers turn stored file names into full paths by
 * looking first in the application data folder and then in the install folder, and they copy some
 * files from the install folder on first use.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Collections;
using PelvoLin.ProcessModeler.Addin.ElementNumbering;
using PelvoLin.ProcessModeler.Addin.Simulation.Scenario;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Objects are made only through Instance, since the constructor is private; all settings live
	/// in the entries table and in the registry.
	/// </summary>
	public class Preferences
	{
		/// <summary>
		/// Backing field for Instance; it stays null until Instance is first read.
		/// </summary>
		private static Preferences preferences = null;

		/// <summary>
		/// Keys of the entries table. Each id names one setting, and the Get, Set or Store method
		/// used with it must match the entry type added for it in the constructor.
		/// </summary>
		public enum EntryId
		{
			ShowAttributExplorer,
			ShowElementFinder,
			ShowProcessExplorer,
			ShowTransactionProgress,
			ShowToDoList,
			CheckFrameworkVersion,

			AutoAttributeValidation,	// Validation settings
			AutoElementValidation,
			AutoDiagramValidation,
			MarkElements,
			ShowInfos,
			ShowWarnings,
			ShowErrors,
			BPELValidation,
			BPELOracleValidation,
			XPDL10Validation,
			XPDL20Validation,
			XPDLCarnotValidation,
			XLANGSValidation,
			SimulationValidation,
			ValidationIconError,
			ValidationIconWarning,
			ValidationIconInfo,

			ShowTaskTypeIcon,			// Icons for element types
			TaskTypeIconFamily,
			TaskTypeIconSize,
			TaskTypeIconService,
			TaskTypeIconReceive,
			TaskTypeIconSend,
			TaskTypeIconUser,
			TaskTypeIconScript,
			TaskTypeIconManual,
			TaskTypeIconReference,
			TaskTypeIconNone,

			ThemeColors,
			ThemeEffects,
			UserTemplateFile,
			UseTemplateForAttributePropagation,
			MaximumRTFSize,
			DefaultWordTemplateFile,
			DefaultExcelTemplateFile,
			DefaultPowerPointTemplateFile,
			PredefinedLabels,

			NumberingElementTypes,
			NumberingRecursive,
			NumberingConfirm,
			NumberingColor,
			NumberingPrefix,
			NumberingStartNumber,
			NumberingCounterType,
			NumberingCounterFormat,
			NumberingCounterOrder,
			NumberingStyle,

			ReportsFile,
			ExcelTemplateFile,
			ProcessDocFile,
			ProcessDocExpandAttributeVariables,
			Proxy,
			CreateHyperlinkForSubProcess,
			CreateHyperlinkForLinkEvents,
			TitleBlockBitmap,
			XORDataMarkerVisible,
			MoveShapesWithContainer,
			MoveBorderlineShapesWithActivity,
			ResizeLanesWithContainer,
			DefaultDiagramImplementation,
			AlwaysAskToSaveUniqueCopy,
			ProcessExplorerWidth,
			ProcessExplorerHeight,
			TransactionProgressWidth,
			TransactionProgressHeight,
			ElementFinderWidth,
			ElementFinderHeight,
			DefaultImportExportPath,
			ExportLockLevel,
			HtmlExportTemplateFile,
			HtmlExportCssFile,
			IncPackageRevisionOnImport,
			IncDiagramRevisionOnImport,
			XPDLExportTemplate,
			SimulationTemplatePath,
			SimulationDefaultScenario,
			LogFilePath,
			LogLevel,
			HibernateLevel,
			UseExclusiveLock,
			RiskControlRiskTemplateFile,
			RiskControlControlTemplateFile,
			RiskControlRCMTemplateFile,
			RiskControlWorkDescTemplateFile,
			ConversionMappingFile,
			FirstTimeCopy,
			/// <summary>
			/// Null has no entry. GetFilePath passes it to mean a path that belongs to no setting,
			/// so a missing absolute file then yields null instead of a default, and
			/// CopyFileToApplicationDataFolderIfNotExist never copies such a file.
			/// </summary>
			Null

		}

		/// <summary>
		/// Stored as an int under EntryId.ExportLockLevel, so the numbers follow declaration order:
		/// Unlocked is 0, UserDefined 1 and Locked 2. Reordering these members would change what
		/// already stored values mean.
		/// </summary>
		public enum ExportLockLevel
		{
			Unlocked,
			UserDefined,
			Locked
		}

		// Note: DO NOT REMOVE ANY LINES THAT START WITH "entries.Add"
		// BECAUSE THIS DETERMINES THE ORDERING OF ENTRIES IN THE PREFERENCES FILE!!!
		private Preferences()
		{
			// Every entry must be added before LoadFromRegistry runs at the end, because that call
			// only walks the entries already in the table. Each id may be added once only, since
			// Hashtable.Add throws on a duplicate key.
			entries = new Hashtable();
			entries.Add(EntryId.ShowAttributExplorer, new BoolEntry(@"Preferences\AttributeExplorerShowOnStartup", false));
			entries.Add(EntryId.ShowElementFinder, new BoolEntry(@"Preferences\ElementFinderShowOnStartup", false));
			entries.Add(EntryId.ShowProcessExplorer, new BoolEntry(@"Preferences\ProcessExplorerShowOnStartup", false));
			entries.Add(EntryId.ShowTransactionProgress, new BoolEntry(@"Preferences\TransactionProgressShowOnStartup", false));
			entries.Add(EntryId.ShowToDoList, new BoolEntry(@"Preferences\ToDoListShowOnStartup", false));
			entries.Add(EntryId.CheckFrameworkVersion, new BoolEntry(@"Preferences\CheckFrameworkVersion", true));

			entries.Add(EntryId.AutoAttributeValidation, new BoolEntry(@"Preferences\ValidationAttribute", true));
			entries.Add(EntryId.AutoElementValidation, new BoolEntry(@"Preferences\ValidationElement", true));
			entries.Add(EntryId.AutoDiagramValidation, new BoolEntry(@"Preferences\ValidationDiagram", false));
			entries.Add(EntryId.MarkElements, new BoolEntry(@"Preferences\ValidationMarkElements", true));
			entries.Add(EntryId.ShowInfos, new BoolEntry(@"Preferences\ValidationShowInfo", true));
			entries.Add(EntryId.ShowWarnings, new BoolEntry(@"Preferences\ValidationShowError", true));
			entries.Add(EntryId.ShowErrors, new BoolEntry(@"Preferences\ValidationShowWarning", true));
			entries.Add(EntryId.BPELValidation, new BoolEntry(@"Preferences\ValidationBPEL", false));
			entries.Add(EntryId.BPELOracleValidation, new BoolEntry(@"Preferences\ValidationBPELOracle", false));
			entries.Add(EntryId.XPDL10Validation, new BoolEntry(@"Preferences\ValidationXPDL", false));
			entries.Add(EntryId.XPDL20Validation, new BoolEntry(@"Preferences\ValidationXPDL20", false));
			entries.Add(EntryId.XPDLCarnotValidation, new BoolEntry(@"Preferences\ValidationXPDLCarnot", false));
			entries.Add(EntryId.XLANGSValidation, new BoolEntry(@"Preferences\ValidationXLANGs", false));
			entries.Add(EntryId.SimulationValidation, new BoolEntry(@"Preferences\ValidationSimulation", false));
			entries.Add(EntryId.ValidationIconError, new StringEntry(@"Preferences\ValidationIconError", @"Images\Violation\error.png"));
			entries.Add(EntryId.ValidationIconWarning, new StringEntry(@"Preferences\ValidationIconWarning", @"Images\Violation\warning.png"));
			entries.Add(EntryId.ValidationIconInfo, new StringEntry(@"Preferences\ValidationIconInfo", @"Images\Violation\info.png"));

			entries.Add(EntryId.ShowTaskTypeIcon, new BoolEntry(@"Preferences\ShowTaskTypeIcon", true));
			entries.Add(EntryId.TaskTypeIconFamily, new StringEntry(@"Preferences\TaskTypeIconFamily", string.Empty));
			entries.Add(EntryId.TaskTypeIconSize, new StringEntry(@"Preferences\TaskTypeIconSize", string.Empty));
			entries.Add(EntryId.TaskTypeIconService, new StringEntry(@"Preferences\TaskTypeIconService", @"Images\TaskType\tasktype_service.png"));
			entries.Add(EntryId.TaskTypeIconReceive, new StringEntry(@"Preferences\TaskTypeIconReceive", @"Images\TaskType\tasktype_receive.png"));
			entries.Add(EntryId.TaskTypeIconSend, new StringEntry(@"Preferences\TaskTypeIconSend", @"Images\TaskType\tasktype_send.png"));
			entries.Add(EntryId.TaskTypeIconUser, new StringEntry(@"Preferences\TaskTypeIconUser", @"Images\TaskType\tasktype_user.png"));
			entries.Add(EntryId.TaskTypeIconScript, new StringEntry(@"Preferences\TaskTypeIconScript", @"Images\TaskType\tasktype_script.png"));
			entries.Add(EntryId.TaskTypeIconManual, new StringEntry(@"Preferences\TaskTypeIconManual", @"Images\TaskType\tasktype_manual.png"));
			entries.Add(EntryId.TaskTypeIconReference, new StringEntry(@"Preferences\TaskTypeIconReference", @"Images\TaskType\tasktype_reference.png"));
			entries.Add(EntryId.TaskTypeIconNone, new StringEntry(@"Preferences\TaskTypeIconNone", @"Images\TaskType\tasktype_none.png"));

			entries.Add(EntryId.ThemeColors, new StringEntry(@"Preferences\ThemeColors", @"itpThemeColorsOrange"));
			entries.Add(EntryId.ThemeEffects, new StringEntry(@"Preferences\ThemeEffects", @"itpThemeEffectsFacelift"));
			entries.Add(EntryId.UserTemplateFile, new StringEntry(@"Preferences\UserTemplateFile", @"Templates\normal.atx"));
			entries.Add(EntryId.UseTemplateForAttributePropagation, new BoolEntry(@"Preferences\UseTemplateForAttributePropagation", true));
			entries.Add(EntryId.MaximumRTFSize, new IntEntry(@"Preferences\MaximumRTFSize", 64));
			entries.Add(EntryId.DefaultWordTemplateFile, new StringEntry(@"Preferences\DefaultWordTemplateFile", ""));
			entries.Add(EntryId.DefaultExcelTemplateFile, new StringEntry(@"Preferences\DefaultExcelTemplateFile", ""));
			entries.Add(EntryId.DefaultPowerPointTemplateFile, new StringEntry(@"Preferences\DefaultPowerPointTemplateFile", ""));
			// The default for predefined labels is read from a resource of this assembly at
			// construction rather than written here as a literal.
			ResourceHelper rs = new ResourceHelper("PelvoLin.ProcessModeler.Addin.Preference.Resources.PredefinedLabelsForm", Assembly.GetExecutingAssembly());
			string defaultPredefinedLabelValues = rs.GetStringValue("default.predefined.names");
			entries.Add(EntryId.PredefinedLabels, new StringEntry(@"Preferences\PredefinedLabels", defaultPredefinedLabelValues));

			// The default is the bitwise OR of three BaseElementType values, so the stored int
			// acts as a set of flags.
			entries.Add(EntryId.NumberingElementTypes, new IntEntry(@"Preferences\NumberingElementTypes", (int)BaseElementType.Activity | (int)BaseElementType.SequenceFlow | (int)BaseElementType.Message));
			entries.Add(EntryId.NumberingRecursive, new BoolEntry(@"Preferences\NumberingRecursive", false));
			entries.Add(EntryId.NumberingConfirm, new BoolEntry(@"Preferences\NumberingConfirm", false));
			// Stored as the color's ARGB integer. This opaque default is 0xFFCCFFCC, which is
			// -3342388 as a signed int.
			entries.Add(EntryId.NumberingColor, new ColorEntry(@"Preferences\NumberingColor", Color.FromArgb(204, 255, 204)));
			entries.Add(EntryId.NumberingPrefix, new StringEntry(@"Preferences\NumberingPrefix", ""));
			entries.Add(EntryId.NumberingStartNumber, new IntEntry(@"Preferences\NumberingStartNumber", 1));
			entries.Add(EntryId.NumberingCounterType, new IntEntry(@"Preferences\NumberingCounterType", (int)ElementNumberingHelper.NumberingType.Flat));
			entries.Add(EntryId.NumberingCounterFormat, new IntEntry(@"Preferences\NumberingCounterFormat", (int)ElementNumberingHelper.NumberingFormat.Normal));
			entries.Add(EntryId.NumberingCounterOrder, new IntEntry(@"Preferences\NumberingCounterOrder", (int)ElementNumberingHelper.NumberingOrder.ControlFlow));
			// Kept as the enum member's name rather than its number, unlike the numbering settings
			// above, which are stored as ints.
			entries.Add(EntryId.NumberingStyle, new StringEntry(@"Preferences\NumberingStyle", ElementNumberingHelper.NumberingStyle.Notes.ToString()));

			entries.Add(EntryId.ReportsFile, new StringEntry(@"Preferences\ReportsFile", @"Templates\Reports\normal.rdx"));
			entries.Add(EntryId.ExcelTemplateFile, new StringEntry(@"Preferences\ExcelTemplateFile", @"Templates\Reports\default.xlt"));
			entries.Add(EntryId.ProcessDocFile, new StringEntry(@"Preferences\ProcessDocFile", @"Templates\Process Documentation\default.pdx"));
			entries.Add(EntryId.ProcessDocExpandAttributeVariables, new BoolEntry(@"Preferences\ProcessDocExpandAttributeVariables", false));
			entries.Add(EntryId.Proxy, new StringEntry(@"Preferences\Proxy", ""));
			entries.Add(EntryId.CreateHyperlinkForSubProcess, new BoolEntry(@"Preferences\CreateHyperlinkForSubProcess", true));
			entries.Add(EntryId.CreateHyperlinkForLinkEvents, new BoolEntry(@"Preferences\CreateHyperlinkForLinkEvents", true));
			entries.Add(EntryId.TitleBlockBitmap, new StringEntry(@"Preferences\TitleBlockBitmap", @"Images\small_logo.emf"));
			entries.Add(EntryId.XORDataMarkerVisible, new BoolEntry(@"Preferences\XORDataMarkerVisible", false));
			entries.Add(EntryId.MoveShapesWithContainer, new BoolEntry(@"Preferences\MoveShapesWithContainer", true));
			entries.Add(EntryId.MoveBorderlineShapesWithActivity, new BoolEntry(@"Preferences\MoveBorderlineShapesWithActivity", true));
			entries.Add(EntryId.ResizeLanesWithContainer, new BoolEntry(@"Preferences\ResizeLanesWithContainer", true));
			entries.Add(EntryId.DefaultDiagramImplementation, new StringEntry(@"Preferences\DefaultDiagramImplementation", new SystemDefinedAttribute.Implementation().ToString()));
			entries.Add(EntryId.AlwaysAskToSaveUniqueCopy, new BoolEntry(@"Preferences\AlwaysAskToSaveUniqueCopy", false));
			entries.Add(EntryId.ProcessExplorerWidth, new IntEntry(@"Preferences\ProcessExplorerWidth", 440));
			entries.Add(EntryId.ProcessExplorerHeight, new IntEntry(@"Preferences\ProcessExplorerHeight", 220));
			entries.Add(EntryId.TransactionProgressWidth, new IntEntry(@"Preferences\TransactionProgressWidth", 440));
			entries.Add(EntryId.TransactionProgressHeight, new IntEntry(@"Preferences\TransactionProgressHeight", 220));
			entries.Add(EntryId.ElementFinderWidth, new IntEntry(@"Preferences\ElementFinderWidth", 440));
			entries.Add(EntryId.ElementFinderHeight, new IntEntry(@"Preferences\ElementFinderHeight", 220));
			entries.Add(EntryId.DefaultImportExportPath, new StringEntry(@"Preferences\DefaultImportExportPath", string.Empty));
			// Stored as the enum's int value, which is 1 for UserDefined.
			entries.Add(EntryId.ExportLockLevel, new IntEntry(@"Preferences\ExportLockLevel", (int)ExportLockLevel.UserDefined));
			entries.Add(EntryId.HtmlExportTemplateFile, new StringEntry(@"Preferences\HtmlExportTemplateFile", @"Templates\Html\template.html"));
			entries.Add(EntryId.HtmlExportCssFile, new StringEntry(@"Preferences\HtmlExportTemplateCss", @"Templates\Html\pmdefault.css"));
			entries.Add(EntryId.IncPackageRevisionOnImport, new BoolEntry(@"Preferences\IncPackageRevisionOnImport", true));
			entries.Add(EntryId.IncDiagramRevisionOnImport, new BoolEntry(@"Preferences\IncDiagramRevisionOnImport", false));
			// File reference defaults are given as strings, and the entry builds FileReference
			// objects from them; this one passes null.
			entries.Add(EntryId.XPDLExportTemplate, new FileReferenceEntry(@"Preferences\XpdlExportTemplate", null));
			entries.Add(EntryId.SimulationTemplatePath, new StringEntry(@"Preferences\SimulationXlsTemplateFile", @"Templates\Simulation\simulation.xlt"));
			// Built during construction by encoding the factory default scenario as a Base64
			// string, so the first read of Instance creates that scenario once.
			entries.Add(EntryId.SimulationDefaultScenario, new StringEntry(@"Preferences\SimulationDefaultScenario", ScenarioHelper.GetScenarioAsBase64EncodedString(ScenarioHelper.CreateFactoryDefaultScenario())));
			// This path is relative, and CopyFileToApplicationDataFolderIfNotExist places it in
			// the application data folder even before the file exists.
			entries.Add(EntryId.LogFilePath, new StringEntry(@"Preferences\LogFilePath", @"pmlog.txt"));
			entries.Add(EntryId.LogLevel, new IntEntry(@"Preferences\LogLevel", (int)PMLogger.LogLevels.Normal));
			entries.Add(EntryId.HibernateLevel, new IntEntry(@"Preferences\HibernateLevel", (int)ProxyEvents.HibernateProxiesLevels.HibernateProxiesOff));
			entries.Add(EntryId.UseExclusiveLock, new BoolEntry(@"Preferences\UseExclusiveLock", true));

			// RiskControl Dialog
			entries.Add(EntryId.RiskControlRiskTemplateFile, new FileReferenceEntry(@"Preferences\RiskControl\RiskTemplateFile", @"Templates\RiskControl\RiskAttribute.xlt"));
			entries.Add(EntryId.RiskControlControlTemplateFile, new FileReferenceEntry(@"Preferences\RiskControl\ControlTemplateFile", @"Templates\RiskControl\ControlAttribute.xlt"));
			entries.Add(EntryId.RiskControlRCMTemplateFile, new FileReferenceEntry(@"Preferences\RiskControl\RCMTemplateFile", @"Templates\RiskControl\RCM.xlt"));
			entries.Add(EntryId.RiskControlWorkDescTemplateFile, new FileReferenceEntry(@"Preferences\RiskControl\WorkDescTemplateFile", @"Templates\RiskControl\WorkDescription.dot"));

			entries.Add(EntryId.FirstTimeCopy, new BoolEntry(@"Preferences\FirstTimeCopy", true));

			// Replaces each default with the stored registry value where one exists; an entry
			// without a stored value keeps its default.
			LoadFromRegistry();
		}

		/// <summary>
		/// The first read creates the object, which also loads every setting from the registry.
		/// Later reads return that same object, so a change made with a Set method is seen by all
		/// callers for the rest of the process.
		/// </summary>
		public static Preferences Instance
		{
			get
			{
				if (preferences == null)
				{
					preferences = new Preferences();
				}
				return preferences;
			}
		}

		/// <summary>
		/// Reloads every entry. A value changed with a Set method but not yet stored is replaced by
		/// the registry value, or by the default if the key is absent.
		/// </summary>
		public void LoadFromRegistry()
		{
			foreach (Entry entry in entries.Values)
			{
				entry.LoadFromRegistry();
			}
		}

		/// <summary>
		/// Writes every entry and then calls RegistryHelper.Flush once at the end; the overload for
		/// a single entry below does not flush.
		/// </summary>
		public void StoreToRegistry()
		{
			foreach (Entry entry in entries.Values)
			{
				entry.StoreToRegistry();
			}

			RegistryHelper.Flush();
		}

		/// <summary>
		/// Writes the current value of one entry. An id that has no entry is logged and raises a
		/// plain Exception.
		/// </summary>
		public void StoreToRegistry(EntryId entryId)
		{
			if (entries.ContainsKey(entryId))
			{
				((Entry)entries[entryId]).StoreToRegistry();
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to store to registry: " + entryId.ToString());
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Returns the current value. The id must exist and hold a BoolEntry:
		/// GetBool(EntryId.LogLevel), for example, logs and throws, because LogLevel was added as
		/// an IntEntry. Every typed accessor below uses the same check before its cast.
		/// </summary>
		public bool GetBool(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is BoolEntry))
			{
				return ((BoolEntry)entries[entryId]).Value;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get the boolean ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Returns the value given in the constructor and ignores anything loaded or set since.
		/// </summary>
		public bool GetBoolDefault(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is BoolEntry))
			{
				return ((BoolEntry)entries[entryId]).Default;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying get the boolean default ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// A true flag returns the constructor default through GetBoolDefault; a false flag returns
		/// the current value.
		/// </summary>
		public bool GetBool(EntryId entryId, bool getDefault)
		{
			if (getDefault)
			{
				return GetBoolDefault(entryId);
			}
			else
			{
				return GetBool(entryId);
			}
		}

		/// <summary>
		/// Changes only the value in memory. Nothing reaches the registry until StoreToRegistry or
		/// a Store method runs, and a LoadFromRegistry call before then discards the change.
		/// </summary>
		public void SetBool(EntryId entryId, bool newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is BoolEntry))
			{
				((BoolEntry)entries[entryId]).Value = newValue;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to set the boolean ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Sets the value and writes only this key at once, without the flush that the full
		/// StoreToRegistry performs.
		/// </summary>
		public void StoreBool(EntryId entryId, bool newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is BoolEntry))
			{
				((BoolEntry)entries[entryId]).Value = newValue;
				StoreToRegistry(entryId);
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to store the boolean ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Int entries include settings backed by enums, such as LogLevel and ExportLockLevel,
		/// which callers cast back to their enum; GetInt(EntryId.ExportLockLevel) returns 1 until
		/// it is changed.
		/// </summary>
		public int GetInt(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is IntEntry))
			{
				return ((IntEntry)entries[entryId]).Value;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get the integer ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Returns the constructor default, for example 64 for MaximumRTFSize.
		/// </summary>
		public int GetIntDefault(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is IntEntry))
			{
				return ((IntEntry)entries[entryId]).Default;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get the integer default ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Follows the same flag rule as the bool overload.
		/// </summary>
		public int GetInt(EntryId entryId, bool getDefault)
		{
			if (getDefault)
			{
				return GetIntDefault(entryId);
			}
			else
			{
				return GetInt(entryId);
			}
		}

		/// <summary>
		/// Changes memory only, as SetBool does.
		/// </summary>
		public void SetInt(EntryId entryId, int newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is IntEntry))
			{
				((IntEntry)entries[entryId]).Value = newValue;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to set integer ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Sets the value and writes this one key without a flush.
		/// </summary>
		public void StoreInt(EntryId entryId, int newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is IntEntry))
			{
				((IntEntry)entries[entryId]).Value = newValue;
				StoreToRegistry(entryId);
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to store integer ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// String settings often hold relative file paths; GetFilePath turns them into full paths,
		/// while this method returns the raw text.
		/// </summary>
		public string GetString(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is StringEntry))
			{
				return ((StringEntry)entries[entryId]).Value;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get string ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// For file settings, this default is what GetFilePath falls back to when a stored absolute
		/// path no longer exists.
		/// </summary>
		public string GetStringDefault(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is StringEntry))
			{
				return ((StringEntry)entries[entryId]).Default;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get string default ");
				throw new Exception("Not found");
			}
		}

		public string GetString(EntryId entryId, bool getDefault)
		{
			if (getDefault)
			{
				return GetStringDefault(entryId);
			}
			else
			{
				return GetString(entryId);
			}
		}

		/// <summary>
		/// The string is kept exactly as given; GetFilePathToStoreInRegistry produces the relative
		/// form that GetFilePath later resolves back to a full path.
		/// </summary>
		public void SetString(EntryId entryId, string newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is StringEntry))
			{
				((StringEntry)entries[entryId]).Value = newValue;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to set string ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Sets the value and writes this one key without a flush.
		/// </summary>
		public void StoreString(EntryId entryId, string newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is StringEntry))
			{
				((StringEntry)entries[entryId]).Value = newValue;
				StoreToRegistry(entryId);
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to store string ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// In the constructor's table, NumberingColor is the only color entry.
		/// </summary>
		public Color GetColor(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is ColorEntry))
			{
				return ((ColorEntry)entries[entryId]).Value;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get the color value ");
				throw new Exception("Not found");
			}
		}

		public Color GetColorDefault(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is ColorEntry))
			{
				return ((ColorEntry)entries[entryId]).Default;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get the color default value ");
				throw new Exception("Not found");
			}
		}

		public Color GetColor(EntryId entryId, bool getDefault)
		{
			if (getDefault)
			{
				return GetColorDefault(entryId);
			}
			else
			{
				return GetColor(entryId);
			}
		}

		/// <summary>
		/// Changes memory only; StoreColor or StoreToRegistry persists the value as its ARGB int.
		/// </summary>
		public void SetColor(EntryId entryId, Color newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is ColorEntry))
			{
				((ColorEntry)entries[entryId]).Value = newValue;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to set the color value ");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Sets the value and writes this one key without a flush.
		/// </summary>
		public void StoreColor(EntryId entryId, Color newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is ColorEntry))
			{
				((ColorEntry)entries[entryId]).Value = newValue;
				StoreToRegistry(entryId);
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to store the color value ");
				throw new Exception("Not found");
			}
		}


		/// <summary>
		/// Returns the result of Clone on the held FileReference, not the held object itself.
		/// </summary>
		public FileReference GetFileReference(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is FileReferenceEntry))
			{
				return ((FileReferenceEntry)entries[entryId]).Value;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get file reference");
				throw new Exception("Not found");
			}
		}

		public FileReference GetFileReferenceDefault(EntryId entryId)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is FileReferenceEntry))
			{
				return ((FileReferenceEntry)entries[entryId]).Default;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to get the file reference default");
				throw new Exception("Not found");
			}
		}

		public FileReference GetFileReference(EntryId entryId, bool getDefault)
		{
			if (getDefault)
			{
				return GetFileReferenceDefault(entryId);
			}
			else
			{
				return GetFileReference(entryId);
			}
		}

		/// <summary>
		/// Passes newValue to Copy on the entry's existing object; the entry's field is never
		/// reassigned to the caller's reference.
		/// </summary>
		public void SetFileReference(EntryId entryId, FileReference newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is FileReferenceEntry))
			{
				((FileReferenceEntry)entries[entryId]).Value = newValue;
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to set the file reference");
				throw new Exception("Not found");
			}
		}

		/// <summary>
		/// Sets the value through Copy and writes only the reference string of this one key.
		/// </summary>
		public void StoreFileReference(EntryId entryId, FileReference newValue)
		{
			if ((entries.ContainsKey(entryId)) && (entries[entryId] is FileReferenceEntry))
			{
				((FileReferenceEntry)entries[entryId]).Value = newValue;
				StoreToRegistry(entryId);
			}
			else
			{
				PMLogger.Instance.ErrorLog("Entry id not found while trying to store the file reference");
				throw new Exception("Not found");
			}
		}


		/// <summary>
		/// Each helper from here to GetExcelTemplateFile resolves one string setting through
		/// GetFilePath(EntryId), so it returns a full path, or null when the file is found in
		/// neither folder.
		/// </summary>
		public string GetUserTemplateFilePath()
		{
			return GetFilePath(EntryId.UserTemplateFile);
		}

		public string GetTitleBlockBitmapPath()
		{
			return GetFilePath(EntryId.TitleBlockBitmap);
		}

		public string GetDefaultWordTemplateFile()
		{
			return GetFilePath(EntryId.DefaultWordTemplateFile);
		}

		public string GetDefaultExcelTemplateFile()
		{
			return GetFilePath(EntryId.DefaultExcelTemplateFile);
		}

		public string GetDefaultPowerPointTemplateFile()
		{
			return GetFilePath(EntryId.DefaultPowerPointTemplateFile);
		}

		public string GetTaskTypeIconService()
		{
			return GetFilePath(EntryId.TaskTypeIconService);
		}

		public string GetTaskTypeIconReceive()
		{
			return GetFilePath(EntryId.TaskTypeIconReceive);
		}

		public string GetTaskTypeIconSend()
		{
			return GetFilePath(EntryId.TaskTypeIconSend);
		}

		public string GetTaskTypeIconUser()
		{
			return GetFilePath(EntryId.TaskTypeIconUser);
		}

		public string GetTaskTypeIconScript()
		{
			return GetFilePath(EntryId.TaskTypeIconScript);
		}

		public string GetTaskTypeIconManual()
		{
			return GetFilePath(EntryId.TaskTypeIconManual);
		}

		public string GetTaskTypeIconReference()
		{
			return GetFilePath(EntryId.TaskTypeIconReference);
		}

		public string GetTaskTypeIconNone()
		{
			return GetFilePath(EntryId.TaskTypeIconNone);
		}

		public string GetValidationIconError()
		{
			return GetFilePath(EntryId.ValidationIconError);
		}

		public string GetValidationIconWarning()
		{
			return GetFilePath(EntryId.ValidationIconWarning);
		}
    
		public string GetValidationIconInfo()
		{
			return GetFilePath(EntryId.ValidationIconInfo);
		}

		public string GetReportsFile()
		{
			return GetFilePath(EntryId.ReportsFile);
		}

		public string GetSimulationTemplatePath()
		{
			return GetFilePath(EntryId.SimulationTemplatePath);
		}

		public string GetHtmlExportTemplateFile()
		{
			return GetFilePath(EntryId.HtmlExportTemplateFile);
		}

		public string GetHtmlExportCssFile()
		{
			return GetFilePath(EntryId.HtmlExportCssFile);
		}

		/// <summary>
		/// When the stored value is relative, this always yields the location in the application
		/// data folder, even when no log file exists there yet.
		/// </summary>
		public string GetLogFilePath()
		{
			return GetFilePath(EntryId.LogFilePath);
		}

		/// <summary>
		/// Falls back to the built-in default when the configured file cannot be found;
		/// GetDefaultProcessDocFile can also return null.
		/// </summary>
		public string GetProcessDocFile()
		{
			string path = GetFilePath(EntryId.ProcessDocFile);
			if (path == null)
			{
				return GetDefaultProcessDocFile();
			}
			return path;
		}

		/// <summary>
		/// Resolves the shipped default with EntryId.Null, so the file is looked up in the
		/// application data folder and then the install folder, but it is never copied.
		/// </summary>
		public string GetDefaultProcessDocFile()
		{
			string returnValue = GetFilePath(@"Templates\Process Documentation\default.pdx");
			return returnValue;
		}

		/// <summary>
		/// Builds the path in the install folder by plain concatenation and does not check that the
		/// file exists.
		/// </summary>
		public string GetFallbackProcessDocFile()
		{
			string returnValue = VisioDocumentHelper.GetInstallPath() + @"Templates\Process Documentation\default.pdx";
			return returnValue;
		}

		public string GetDefaultITILProcessDocFile()
		{
			string returnValue = GetFilePath(@"Templates\Process Documentation\ITIL\ITIL_SM_PDOC.pdx");
			return returnValue;
		}

		/// <summary>
		/// Unlike GetFallbackProcessDocFile, this puts a backslash between the install path and
		/// "Templates", and it also skips any check that the file exists.
		/// </summary>
		public string GetFallbackITILProcessDocFile()
		{
			string returnValue = VisioDocumentHelper.GetInstallPath() + "\\Templates\\Process Documentation" + @"\ITIL\ITIL_SM_PDOC.pdx";
			return returnValue;
		}

		public string GetExcelTemplateFile()
		{
			return GetFilePath(EntryId.ExcelTemplateFile);
		}

		/// <summary>
		/// Reads the current string and resolves it together with its id, which turns on the
		/// default fallback and any copy rule for that setting.
		/// </summary>
		public string GetFilePath(EntryId entryId)
		{
			string fileName = GetString(entryId);
			return GetFilePath(fileName, entryId);
		}

		/// <summary>
		/// A bare path gets no default fallback. The mapping file path is the exception: it is tied
		/// to ConversionMappingFile, so CopyFileToApplicationDataFolderIfNotExist copies it into
		/// the application data folder on first use.
		/// </summary>
		public string GetFilePath(string filePath)
		{
			if (filePath == @"Templates\Mappings\default.mdx")
			{
				return GetFilePath(filePath, EntryId.ConversionMappingFile);
			}
			return GetFilePath(filePath, EntryId.Null);
		}

		/// <summary>
		/// When createIfNotExist is true, a missing file is created empty before it is resolved. An
		/// absolute path is created where it points; a relative one is created under the
		/// application data folder, but only when neither folder has it. Errors during creation are
		/// swallowed, so the result can still be null.
		/// </summary>
		public string GetFilePath(string filePath, bool createIfNotExist)
		{
			if (createIfNotExist)
			{
				if (Path.IsPathRooted(filePath))
				{
					// absolute path
					if (!File.Exists(filePath))
					{
						try
						{
							// The parent folders are created first because File.Create fails when
							// the directory is missing; Close releases the handle so later opens
							// are not blocked.
							new FileInfo(filePath).Directory.Create();
							File.Create(filePath).Close();
						}
						catch {}
					}
				}
				else
				{
					// relative path
					if (GetFilePath(filePath) == null)
					{
						// From here filePath is absolute, so the final GetFilePath call takes the
						// rooted branch and returns the new file, or null if creating it failed.
						filePath = new FileInfo(VisioDocumentHelper.GetApplicationDataPath() + filePath).FullName;
						try
						{
							new FileInfo(filePath).Directory.Create();
							File.Create(filePath).Close();
						}
						catch {}
					}
				}
			}
			// Matches only when filePath is still the relative constant, that is, when it was not
			// replaced above.
			if (filePath == @"Templates\Mappings\default.mdx")
			{
				return GetFilePath(filePath, EntryId.ConversionMappingFile);
			}
			return GetFilePath(filePath, EntryId.Null);
		}

		/// <summary>
		/// The central resolver. A rooted path to an existing file returns that file's universal
		/// form. A rooted path to a missing file switches to the setting's default string and looks
		/// that up, or returns null for EntryId.Null. A relative path is looked up through
		/// CopyFileToApplicationDataFolderIfNotExist. For example, a UserTemplateFile set to a
		/// deleted absolute file resolves to "Templates\normal.atx", found in the application data
		/// folder or copied there from the install folder.
		/// </summary>
		public string GetFilePath(string filePath, EntryId entryId)
		{

			if (Path.IsPathRooted(filePath))
			{
				// absolute path
				if (File.Exists(filePath))
				{
					return GetProperUniversalPath(filePath);
				}
				else if (entryId != EntryId.Null)
				{
					filePath = GetString(entryId, true);
					return CopyFileToApplicationDataFolderIfNotExist(filePath, entryId);
				}
			}
			else
			{
				// relative path
				return CopyFileToApplicationDataFolderIfNotExist(filePath, entryId);
			}
			return null;
		}

		/// <summary>
		/// Works in the reverse direction of the lookup. An absolute path inside the application
		/// data or install folder is stored as the remainder after that prefix, so GetFilePath can
		/// find it again by concatenation. Other absolute paths are stored in universal form, and
		/// relative ones are returned unchanged. For example, with application data path A, the
		/// file A + "Templates\normal.atx" is stored as "Templates\normal.atx".
		/// </summary>
		public string GetFilePathToStoreInRegistry(string filePath)
		{
			if (Path.IsPathRooted(filePath))
			{
				// Expands the path to its full form so that the prefix tests compare like with
				// like.
				filePath = new FileInfo(filePath).FullName;

				// The application data prefix is tested first, so a path that lies under both
				// folders is stored relative to the application data folder.
				if (filePath.StartsWith(VisioDocumentHelper.GetApplicationDataPath()))
				{
					// opt out: application data prefix
					return filePath.Substring(VisioDocumentHelper.GetApplicationDataPath().Length);
				}
				else if (!string.IsNullOrEmpty(VisioDocumentHelper.GetInstallPath()) && filePath.StartsWith(VisioDocumentHelper.GetInstallPath()))
				{
					// opt out: install location prefix
					return filePath.Substring(VisioDocumentHelper.GetInstallPath().Length);
				}
				else
				{
					return GetProperUniversalPath(filePath);
				}
			}
			else
			{
				return filePath;
			}
		}

		// returns the universal name if the path is a drive path
		private string GetProperUniversalPath(string path)
		{
			if (!Path.IsPathRooted(path))
			{
				return path;
			}
			else
			{
				// FileInfo expands the path to its full form before GetUniversalName is asked for
				// the universal name.
				FileInfo fileInfo = new FileInfo(path);
				return VisioDocumentHelper.GetUniversalName(fileInfo.FullName);
			}
		}

		/// <summary>
		/// Looks in the application data folder first, then in the install folder, and returns null
		/// when neither has the file. Each folder and the file name are joined by plain string
		/// concatenation, so each base path needs a trailing separator for the name to land inside
		/// that folder.
		/// </summary>
		private string CopyFileToApplicationDataFolderIfNotExist(string filename, EntryId entryId)
		{
			string filePathInApplicationDataFolder = new FileInfo(VisioDocumentHelper.GetApplicationDataPath() + filename).FullName;
			// For LogFilePath this returns the path in the application data folder whether or not
			// the file exists there.
			if (File.Exists(filePathInApplicationDataFolder) || (entryId == EntryId.LogFilePath))
			{
				return GetProperUniversalPath(filePathInApplicationDataFolder);
			}
			else
			{
				string filePathInInstallLocation = new FileInfo(VisioDocumentHelper.GetInstallPath() + filename).FullName;
				if (File.Exists(filePathInInstallLocation))
				{
					// Only the listed settings are copied into the application data folder; any
					// other setting found in the install folder is used from there directly.
					switch (entryId)
					{
						case EntryId.UserTemplateFile:
						case EntryId.ReportsFile:
						case EntryId.ConversionMappingFile:
						case EntryId.LogFilePath:
							try
							{
								// The folder part is cut at the last backslash, so the full path
								// must use backslashes. File.Copy without overwrite throws if the
								// target already exists, and any failure here falls through to the
								// install copy below.
								Directory.CreateDirectory(filePathInApplicationDataFolder.Substring(0, filePathInApplicationDataFolder.LastIndexOf("\\")));
								File.Copy(filePathInInstallLocation, filePathInApplicationDataFolder);
								return GetProperUniversalPath(filePathInApplicationDataFolder);
							}
							catch
							{
							}
							break;
						default:
							break;
					}
					// Reached after a failed copy as well as for every setting outside the listed
					// cases.
					return GetProperUniversalPath(filePathInInstallLocation);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Maps each EntryId to an Entry subclass. The constructor fills it and nothing adds or
		/// removes entries afterwards, so the set of ids is fixed for the life of the instance.
		/// </summary>
		private Hashtable entries;

		/// <summary>
		/// Each subclass keeps a default and a current value and converts between its own type and
		/// the registry data; Preferences uses only these two methods to load and store.
		/// </summary>
		private abstract class Entry
		{
			public abstract void LoadFromRegistry();

			public abstract void StoreToRegistry();

			public Entry(string registryKey)
			{
				this.registryKey = registryKey;
			}

			/// <summary>
			/// Registry value path passed to RegistryHelper, for example "Preferences\LogLevel".
			/// </summary>
			protected string registryKey;
		}

		/// <summary>
		/// Like every subclass, it starts with the current value equal to the default, so a setting
		/// reads as its default until a load or a set changes it.
		/// </summary>
		private class BoolEntry : Entry
		{
			private bool curValue;

			private bool defValue;

			public BoolEntry(string registryKey, bool defValue)
				: base(registryKey)
			{
				this.curValue = defValue;
				this.defValue = defValue;
			}

			public bool Default
			{
				get { return defValue; }
			}

			public bool Value
			{
				set { curValue = value; }
				get { return curValue; }
			}

			public override void LoadFromRegistry()
			{
				// A null result resets the value to its default, so a key removed from the
				// registry restores that default on the next load.
				object obj = RegistryHelper.GetValueData(registryKey);
				if (obj == null)
				{
					curValue = defValue;
				}
				else
				{
					// Convert.ToBoolean accepts a bool, a number (nonzero means true) or the
					// strings "True" and "False" in any case; any other string throws
					// FormatException, which this method does not catch.
					curValue = Convert.ToBoolean(obj);
				}
			}

			public override void StoreToRegistry()
			{
				RegistryHelper.SetValue(registryKey, curValue);
			}
		}

		private class StringEntry : Entry
		{
			private string curValue;

			private string defValue;

			public StringEntry(string registryKey, string defValue)
				: base(registryKey)
			{
				this.curValue = defValue;
				this.defValue = defValue;
			}

			public string Default
			{
				get { return defValue; }
			}

			public string Value
			{
				set { curValue = value; }
				get { return curValue; }
			}

			public override void LoadFromRegistry()
			{
				object obj = RegistryHelper.GetValueData(registryKey);
				if (obj == null)
				{
					curValue = defValue;
				}
				else
				{
					// Any data that is not null goes through Convert.ToString, so numeric data
					// becomes its decimal text.
					curValue = Convert.ToString(obj);
				}
			}

			public override void StoreToRegistry()
			{
				RegistryHelper.SetValue(registryKey, curValue);
			}
		}

		private class ColorEntry : Entry
		{
			private Color curValue;

			private Color defValue;

			public ColorEntry(string registryKey, Color defValue)
				: base(registryKey)
			{
				this.curValue = defValue;
				this.defValue = defValue;
			}

			public Color Default
			{
				get { return defValue; }
			}

			public Color Value
			{
				set { curValue = value; }
				get { return curValue; }
			}

			public override void LoadFromRegistry()
			{
				object obj = RegistryHelper.GetValueData(registryKey);
				if (obj == null)
				{
					curValue = defValue;
				}
				else
				{
					// The stored int is read back with Color.FromArgb, so -3342388 gives alpha
					// 255, red 204, green 255 and blue 204; a named color comes back as a plain
					// ARGB color.
					curValue = Color.FromArgb(Convert.ToInt32(obj));
				}
			}

			public override void StoreToRegistry()
			{
				// ToArgb packs alpha, red, green and blue into one int, so opaque colors are
				// stored as negative numbers.
				RegistryHelper.SetValue(registryKey, curValue.ToArgb());
			}
		}

		private class IntEntry : Entry
		{
			private int curValue;

			private int defValue;

			public IntEntry(string registryKey, int defValue)
				: base(registryKey)
			{
				this.curValue = defValue;
				this.defValue = defValue;
			}

			public int Default
			{
				get { return defValue; }
			}

			public int Value
			{
				set { curValue = value; }
				get { return curValue; }
			}

			public override void LoadFromRegistry()
			{
				object obj = RegistryHelper.GetValueData(registryKey);
				if (obj == null)
				{
					curValue = defValue;
				}
				else
				{
					// Convert.ToInt32 also accepts numeric strings; text that is not a number
					// throws FormatException.
					curValue = Convert.ToInt32(obj);
				}
			}

			public override void StoreToRegistry()
			{
				RegistryHelper.SetValue(registryKey, curValue);
			}
		}

		/// <summary>
		/// Unlike the other entries, Value and Default hand out the result of Clone, and the setter
		/// calls Copy on the held object, so callers never receive or replace the stored
		/// FileReference itself.
		/// </summary>
		private class FileReferenceEntry : Entry
		{
			private FileReference defValue;

			private FileReference curValue;

			public FileReferenceEntry(string registryKey, string defFileReferenceString)
				: base(registryKey)
			{
				// defValue and curValue are two separate objects built from the same string, so
				// the setter's Copy into curValue does not touch defValue.
				defValue = new FileReference(defFileReferenceString);
				curValue = new FileReference(defFileReferenceString);
			}

			public FileReference Value
			{
				set { curValue.Copy(value); }
				get { return (FileReference)curValue.Clone(); }
			}

			public FileReference Default
			{
				get { return (FileReference)defValue.Clone(); }
			}

			public override void LoadFromRegistry()
			{
				object obj = RegistryHelper.GetValueData(registryKey);
				// Only string data is accepted. A stored string updates curValue in place through
				// FileReferenceString; anything else, including an absent key, replaces curValue
				// with a new FileReference built from defValue.
				if (obj is string)
				{
					curValue.FileReferenceString = (string)obj;
				}
				else
				{
					curValue = new FileReference(defValue);
				}
			}

			public override void StoreToRegistry()
			{
				// Only the FileReferenceString text is written, so that text is all that survives
				// a store and reload.
				RegistryHelper.SetValue(registryKey, curValue.FileReferenceString);
			}
		}
	}
}
