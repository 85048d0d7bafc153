using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// Reads and changes the Visio side of a Process Modeler document: the custom properties of its
	/// shapes and pages (Prop.* rows), the shape types of the BPMN stencil, the selection, the
	/// folders of the installation and of the user's files.
	/// </summary>
	public partial class VisioDocumentHelper
	{
		// Shape types: the value of a shape's Prop.id and the index of its master in the BPMN stencil.
		public const int ST_BPMN_START_EVENT = (int)SHAPE_TYPES.start_event;
		public const int ST_BPMN_INTERMEDIATE_EVENT = (int)SHAPE_TYPES.intermediate_event;
		public const int ST_BPMN_EMD_EVENT = (int)SHAPE_TYPES.end_event;
		public const int ST_BPMN_COLLAPSED_SUB_PROCESS = (int)SHAPE_TYPES.sub_process_collapsed;

		// Shape types of the markers, the sub-shapes that show a shape's BPMN markers; they lie in
		// the range from ST_BPMN_BEGIN_MARKER up to (without) ST_BPMN_END_MARKER.
		public const int ST_BPMN_BEGIN_MARKER = 300;
		public const int ST_BPMN_TASK_MI_MARKER = 300;
		public const int ST_BPMN_TASK_LOOP_MARKER = 301;
		public const int ST_BPMN_TASK_COMPENSATION_MARKER = 302;
		public const int ST_BPMN_COLLAPSED_ADHOC_MARKER = 303;
		public const int ST_BPMN_GATEWAY_MARKER = 304;
		public const int ST_BPMN_EVENT_TRIGGER_MARKER = 305;
		public const int ST_BPMN_EVENT_TRIGGER_THROWING_MARKER = 306;
		public const int ST_BPMN_EVENT_TRIGGER_CATCHING_MARKER = 307;
		public const int ST_BPMN_END_MARKER = 308;

		// The markers that a gateway shows.
		public const int GATEWAY_MARKER_NONE = 0;
		public const int GATEWAY_MARKER_XOR_DATA_BASED_SHAPE = 1;
		public const int GATEWAY_MARKER_XOR_EVENT_BASED_SHAPE = 2;
		public const int GATEWAY_MARKER_OR_SHAPE = 3;
		public const int GATEWAY_MARKER_AND_SHAPE = 4;
		public const int GATEWAY_MARKER_COMPLEX_SHAPE = 5;

		public const int ENTRY_COLLAPSED_SUBPROCESS_VALUE = (int)SHAPE_TYPES.sub_process_collapsed;
		public const int ENTRY_SUBPROCESS_VALUE = (int)SHAPE_TYPES.sub_process_expanded;
		public const int ENTRY_SEQUENCE_VALUE = (int)SHAPE_TYPES.sequence_flow;
		public const int ENTRY_ASSOCIATION_VALUE = (int)SHAPE_TYPES.association;
		public const int ENTRY_POOL_VALUE = (int)SHAPE_TYPES.pool;
		public const int ENTRY_SWIMLANE_VALUE = (int)SHAPE_TYPES.lane;

		private const string PropId = "Prop.id";
		private const string PropShapeVersion = "Prop.shapeVersion";
		private const string PropLogicalId = "Prop.logicalId";
		private const string PropPhysicalId = "Prop.physicalId";
		private const string PropPmVersion = "Prop.pmVersion";

		/// <summary>The name of Visio's connector master, which the connector tool draws.</summary>
		private const string DynamicConnectorName = "Dynamic connector";

		/// <summary>The language id of a Japanese Visio, which has stencils of its own.</summary>
		private const int JapaneseLanguage = 1041;

		/// <summary>Help topics that are named by their context.</summary>
		public enum HelpContext
		{
			HID_PM_VM_ATTRIBUTE = 20100,
			HID_PM_VM_HYPERLINKS = 20200
		}

		/// <summary>Help topics of the tools.</summary>
		public enum HelpTopic
		{
			ConversionUtilityBPD = 26200
		}

		/// <summary>The shape version of a shape that does not tell its version: the first one.</summary>
		private const int FirstShapeVersion = 100;

		private readonly VisioDocument visioDocument;

		public VisioDocumentHelper(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
		}

		#region Folders

		/// <summary>
		/// The folder the add-in is installed in (the folder of its assembly), with a separator at
		/// the end, so that a relative file name can be appended to it.
		/// </summary>
		public static string GetInstallPath()
		{
			string folder = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			return WithSeparator(folder);
		}

		/// <summary>
		/// The folder of the user's own files of the add-in in the application-data folder (made
		/// when missing), with a separator at the end.
		/// </summary>
		public static string GetApplicationDataPath()
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				Constants.PM_APPDATA_RELATIVE_PATH.Replace('\\', Path.DirectorySeparatorChar));
			folder = new DirectoryInfo(folder).FullName;
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			return WithSeparator(folder);
		}

		private static string WithSeparator(string folder)
		{
			return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
		}

		/// <summary>The name of the user who works with the document, for the author of a new diagram.</summary>
		public static string GetLoggedInUser()
		{
			return Environment.UserName;
		}

		#endregion

		#region Custom properties

		/// <summary>
		/// The value of a custom property (for example "Prop.pmVersion") as text, or null when the
		/// shape or the property does not exist.
		/// </summary>
		public static string GetStringCustomProperty(IVShape shape, string property)
		{
			Cell cell = ShapeUpdater.GetCustomPropertyCellOrNull(shape, property);
			if (cell == null)
			{
				return null;
			}
			return cell.get_ResultStr((short)VisUnitCodes.visNoCast);
		}

		/// <summary>The value of a custom property as a number; 0 when it is missing or no number.</summary>
		public static int GetIntCustomProperty(IVShape shape, string property)
		{
			return GetIntCustomProperty(shape, property, 0);
		}

		/// <summary>The value of a custom property as a number; the default when it is missing or no number.</summary>
		public static int GetIntCustomProperty(IVShape shape, string property, int defaultValue)
		{
			string value = GetStringCustomProperty(shape, property);
			int result;
			if (value != null && int.TryParse(value.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			double number;
			if (value != null && double.TryParse(value.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
			{
				return (int)Math.Round(number);
			}
			return defaultValue;
		}

		#endregion

		#region Shape types

		/// <summary>The shape type (Prop.id) of a shape; -1 for a shape without one.</summary>
		public static int GetShapeTypeId(IVShape shape)
		{
			return GetIntCustomProperty(shape, PropId, -1);
		}

		/// <summary>
		/// The shape type of a shape: its own Prop.id, or, for a shape that has none, the type of the
		/// master it was dropped from; -1 when neither tells it.
		/// </summary>
		public static int GetShapeTypeByShape(Shape shape)
		{
			int shapeType = GetShapeTypeId(shape);
			if (shapeType != -1)
			{
				return shapeType;
			}
			try
			{
				if (shape.Master != null && shape.Master.Shapes.Count > 0)
				{
					return GetShapeTypeId(shape.Master.Shapes[1]);
				}
			}
			catch
			{
			}
			return -1;
		}

		/// <summary>The version of a shape's cells and rows (Prop.shapeVersion); 100 for a shape that does not tell it.</summary>
		public int GetShapeVersionByShape(Shape shape)
		{
			return GetIntCustomProperty(shape, PropShapeVersion, FirstShapeVersion);
		}

		/// <summary>
		/// Whether a connector is drawn backwards: the arrowhead that marks its target is at its
		/// begin and none at its end (so the begin is its logical end).
		/// </summary>
		public static bool Is1dShapeBackward(Shape shape)
		{
			bool hasBegin = IsArrowhead(shape.get_Cells("BeginArrow").ResultIU);
			bool hasEnd = IsArrowhead(shape.get_Cells("EndArrow").ResultIU);
			return hasBegin && !hasEnd;
		}

		/// <summary>Arrow codes 1 to 8 and 12 to 19 are arrowheads; the others are none or markers.</summary>
		private static bool IsArrowhead(double arrowCode)
		{
			int code = (int)Math.Round(arrowCode);
			return (code >= 1 && code <= 8) || (code >= 12 && code <= 19);
		}

		/// <summary>Whether the shape is a connector (a 1-D shape).</summary>
		public static bool Is1dShape(Shape shape)
		{
			return shape.OneD != 0;
		}

		#endregion

		#region Pages

		/// <summary>The page sheet of the document's first page, which carries the document's marks.</summary>
		public static Shape GetMainPage(Document document)
		{
			foreach (Page page in document.Pages)
			{
				if (page.Background == 0)
				{
					return page.PageSheet;
				}
			}
			return null;
		}

		/// <summary>The page sheet of this document's first page.</summary>
		public Shape GetMainPage()
		{
			return GetMainPage(visioDocument.Document);
		}

		/// <summary>Gives a page (process level) a new logical id (Prop.logicalId) and returns it.</summary>
		public static string CreateNewLogicalId(Shape pageSheet)
		{
			string logicalId = Guid.NewGuid().ToString();
			ShapeUpdater.UpdateCustomProperty(pageSheet, PropLogicalId, logicalId);
			return logicalId;
		}

		/// <summary>
		/// Gives a new page of the same process level as another page the same logical id and the
		/// next physical id (Prop.physicalId) among the pages of that level, and returns it.
		/// </summary>
		public int CreateNewPhysicalId(Shape pageSheet, Shape newPageSheet)
		{
			string logicalId = GetStringCustomProperty(pageSheet, PropLogicalId);
			int physicalId = 1;
			foreach (Page page in visioDocument.Document.Pages)
			{
				if (page.PageSheet == newPageSheet)
				{
					continue;
				}
				if (logicalId != null && logicalId == GetStringCustomProperty(page.PageSheet, PropLogicalId))
				{
					physicalId = Math.Max(physicalId, GetIntCustomProperty(page.PageSheet, PropPhysicalId, 1) + 1);
				}
			}
			if (logicalId != null)
			{
				ShapeUpdater.UpdateCustomProperty(newPageSheet, PropLogicalId, logicalId);
			}
			ShapeUpdater.UpdateIntCustomProperty(newPageSheet, PropPhysicalId, physicalId);
			return physicalId;
		}

		/// <summary>
		/// Adds a new process level to the document: a page with a logical id of its own as its
		/// first page (physical id 1), named "(name of a new diagram) n (1)" with the next free n,
		/// which the model takes up and the window shows.
		/// </summary>
		public void CreateNewProcessLevel()
		{
			Page page;
			visioDocument.PageAddedManually = true;
			try
			{
				page = visioDocument.Document.Pages.Add();
			}
			finally
			{
				visioDocument.PageAddedManually = false;
			}
			CreateNewLogicalId(page.PageSheet);
			ShapeUpdater.UpdateIntCustomProperty(page.PageSheet, PropPhysicalId, 1);

			string baseName = CoreResourceHelper.Instance.GetStringValue("pm.interaction.diagramname.default");
			int number = GetAllLogicalIds().Count;
			while (PageNameExists(baseName + " " + number + " (1)"))
			{
				number++;
			}
			page.Name = baseName + " " + number + " (1)";

			visioDocument.ObjectModelUpdater.AddPage(page);
			SelectPage(page, true);
		}

		/// <summary>
		/// Adds a further page to the active process level; the document's page handler gives it
		/// the level's logical id, the next physical id and the level's name.
		/// </summary>
		public void CreateNewPhysicalSheet()
		{
			Page page = visioDocument.Document.Pages.Add();
			SelectPage(page, true);
		}

		private bool PageNameExists(string name)
		{
			foreach (Page page in visioDocument.Document.Pages)
			{
				if (page.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The name of a page's process level: the page name without the " (n)" that tells the pages
		/// of one level apart.
		/// </summary>
		public string GetNameFromPage(Shape pageSheet)
		{
			string name = pageSheet.ContainingPage.Name;
			int suffix = name.LastIndexOf(" (");
			if (suffix > 0 && name.EndsWith(")"))
			{
				return name.Substring(0, suffix);
			}
			return name;
		}

		/// <summary>The logical id (Prop.logicalId) of a page's process level, or null.</summary>
		public string GetLogicalIdByPageSheet(Shape pageSheet)
		{
			return GetStringCustomProperty(pageSheet, PropLogicalId);
		}

		/// <summary>The logical id of the process level a shape is on (of a page sheet: of its page).</summary>
		public string GetLogicalIdByShape(Shape shape)
		{
			if (shape.Type == (short)VisShapeTypes.visTypePage)
			{
				return GetStringCustomProperty(shape, PropLogicalId);
			}
			return GetStringCustomProperty(shape.ContainingPage.PageSheet, PropLogicalId);
		}

		/// <summary>The logical id of the process level that the element's first shape is on, or null.</summary>
		public string GetLogicalIdByElement(BPMNElement element)
		{
			if (element.PMShapes.Count == 0)
			{
				return null;
			}
			return GetLogicalIdByShape((Shape)((PMShape)element.PMShapes[0]).Shape);
		}

		#region Import and export

		/// <summary>Exports the whole diagram (the export dialog with its formats).</summary>
		public void ExportDiagram()
		{
			PelvoLin.ProcessModeler.Addin.Util.ExportForm exportForm = new PelvoLin.ProcessModeler.Addin.Util.ExportForm();
			exportForm.ShowDialog(null, false, visioDocument);
			exportForm.Dispose();
		}

		/// <summary>Exports the selected elements only (the export dialog with its formats).</summary>
		public void ExportElements()
		{
			PelvoLin.ProcessModeler.Addin.Util.ExportForm exportForm = new PelvoLin.ProcessModeler.Addin.Util.ExportForm();
			exportForm.ShowDialog(null, true, visioDocument);
			exportForm.Dispose();
		}

		/// <summary>
		/// Imports the implementations of the diagram's processes (the import dialog reads the
		/// file): what it read for a process or sub-process of the diagram is stored in the
		/// diagram's implementations as the repository's package import stores it, after its
		/// import rules are shown, and the diagram's implementation becomes that technology.
		/// </summary>
		public void Import()
		{
			PelvoLin.ProcessModeler.Addin.Import.ImportForm importForm = new PelvoLin.ProcessModeler.Addin.Import.ImportForm(PelvoLin.ProcessModeler.Addin.Import.ImportHelper.ImportType.Process, visioDocument);
			if (importForm.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			PelvoLin.ProcessModeler.Interchange.DiagramImplementations diagramImplementations = visioDocument.DiagramImplementations;
			ArrayList implementations = new ArrayList();
			ArrayList messages = new ArrayList();
			foreach (BPMNElement element in visioDocument.ElementModel.GetGraphicalElementsCollections())
			{
				PelvoLin.ProcessModeler.Interchange.Implementation implementation = importForm.GetImplementation(element, diagramImplementations);
				if (implementation != null)
				{
					implementations.Add(implementation);
					messages.AddRange(implementation.CheckImportRules(visioDocument.Diagram));
				}
			}
			if (messages.Count > 0)
			{
				PelvoLin.ProcessModeler.Addin.Util.MessageListForm messageListForm = new PelvoLin.ProcessModeler.Addin.Util.MessageListForm();
				messageListForm.Init(CoreResourceHelper.Instance.GetStringValue("pm.import.rule.violations.caption"),
					CoreResourceHelper.Instance.GetStringValue("pm.import.rule.violations.intro"), false, messages);
				if (messageListForm.ShowDialog() == DialogResult.Cancel)
				{
					return;
				}
			}
			foreach (PelvoLin.ProcessModeler.Interchange.Implementation implementation in implementations)
			{
				PelvoLin.ProcessModeler.Interchange.Implementation current = diagramImplementations.GetImplementation(implementation.ExternalProcessId, implementation.Technologie);
				if (current == null || current.ImplementationChanged(implementation))
				{
					diagramImplementations.ImportImplementation(implementation, visioDocument.Diagram);
				}
				else
				{
					current.UpdateState(PelvoLin.ProcessModeler.Interchange.ImplementationState.Import);
				}
				visioDocument.Diagram.UpdateImplementation().Value = implementation.Technologie.ToString();
				visioDocument.Document.Saved = false;
			}
		}

		#endregion

		#region Elements

		/// <summary>The elements that have shapes on the pages of a process level, each once.</summary>
		public ICollection GetAllElementsByLogicalId(string logicalId)
		{
			ArrayList elements = new ArrayList();
			foreach (PMPage pmPage in visioDocument.PMDrawing.GetPMPagesByLogicalId(logicalId))
			{
				foreach (PMShape pmShape in pmPage.PMShapes)
				{
					if (pmShape.Element != null && !elements.Contains(pmShape.Element))
					{
						elements.Add(pmShape.Element);
					}
				}
			}
			return elements;
		}

		/// <summary>
		/// The elements of a process level; with recursive also those of the levels that the
		/// collapsed sub-processes on it hold, and so on down.
		/// </summary>
		public ICollection GetAllElementsByProcessLevel(string logicalId, bool recursive)
		{
			ArrayList elements = new ArrayList();
			AddElementsOfProcessLevel(logicalId, recursive, elements, new ArrayList());
			return elements;
		}

		private void AddElementsOfProcessLevel(string logicalId, bool recursive, ArrayList elements, ArrayList visitedLevels)
		{
			if (string.IsNullOrEmpty(logicalId) || visitedLevels.Contains(logicalId))
			{
				return;
			}
			visitedLevels.Add(logicalId);
			foreach (BPMNElement element in GetAllElementsByLogicalId(logicalId))
			{
				if (!elements.Contains(element))
				{
					elements.Add(element);
				}
			}
			if (!recursive)
			{
				return;
			}
			foreach (PMPage pmPage in visioDocument.PMDrawing.GetPMPagesByLogicalId(logicalId))
			{
				foreach (PMShape pmShape in pmPage.PMShapes)
				{
					AddElementsOfSubProcessLevel(pmShape, elements, visitedLevels);
				}
			}
		}

		/// <summary>A collapsed sub-process shape adds the elements of the level it holds.</summary>
		private void AddElementsOfSubProcessLevel(PMShape pmShape, ArrayList elements, ArrayList visitedLevels)
		{
			Shape shape = pmShape.Shape as Shape;
			if (shape != null && GetShapeTypeId(shape) == ST_BPMN_COLLAPSED_SUB_PROCESS)
			{
				AddElementsOfProcessLevel(GetStringCustomProperty(shape, PropLogicalId), true, elements, visitedLevels);
			}
		}

		/// <summary>The elements of the top process levels of the diagram; with recursive also those of all levels below.</summary>
		public ICollection GetAllElementsByDiagram(BPMNDiagram diagram, bool recursive)
		{
			ArrayList elements = new ArrayList();
			ArrayList visitedLevels = new ArrayList();
			foreach (string logicalId in GetAllUnreferencedLogicalIds())
			{
				AddElementsOfProcessLevel(logicalId, recursive, elements, visitedLevels);
			}
			return elements;
		}

		/// <summary>
		/// The elements of the given (selected) shapes; with recursive also those of the levels that
		/// selected collapsed sub-processes hold.
		/// </summary>
		public ICollection GetAllElementsBySelection(ArrayList shapes, bool recursive)
		{
			ArrayList elements = new ArrayList();
			ArrayList visitedLevels = new ArrayList();
			foreach (Shape shape in shapes)
			{
				PMShape pmShape = visioDocument.PMDrawing.GetPMShapeByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
				if (pmShape == null || pmShape.Element == null)
				{
					continue;
				}
				if (!elements.Contains(pmShape.Element))
				{
					elements.Add(pmShape.Element);
				}
				if (recursive)
				{
					AddElementsOfSubProcessLevel(pmShape, elements, visitedLevels);
				}
			}
			return elements;
		}

		/// <summary>The elements of the process level of the active page.</summary>
		public ICollection GetAllElementsForActiveProcessLevel()
		{
			return GetAllElementsByProcessLevel(GetLogicalIdByPageSheet(visioDocument.ActivePage.PageSheet), false);
		}

		/// <summary>The objects of the active process level that are validated together: its elements.</summary>
		public ICollection GetAllObjectsForActiveProcessLevel()
		{
			return GetAllElementsForActiveProcessLevel();
		}

		/// <summary>
		/// Whether a shape of the element can be seen: it belongs to no layer, or to at least one
		/// layer that is visible.
		/// </summary>
		public bool IsAnyShapeOfElementVisible(BPMNElement element)
		{
			foreach (PMShape pmShape in element.PMShapes)
			{
				Shape shape = pmShape.Shape as Shape;
				if (shape == null)
				{
					continue;
				}
				if (shape.LayerCount == 0)
				{
					return true;
				}
				for (short i = 1; i <= shape.LayerCount; i++)
				{
					if (shape.get_Layer(i).get_CellsC((short)VisCellIndices.visLayerVisible).ResultIU != 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		/// <summary>The logical ids of the process levels that the element has shapes on, each once.</summary>
		public ICollection GetLogicalIdsByElement(BPMNElement element)
		{
			ArrayList logicalIds = new ArrayList();
			foreach (PMShape pmShape in element.PMShapes)
			{
				Shape shape = pmShape.Shape as Shape;
				string logicalId = shape == null ? null : GetLogicalIdByShape(shape);
				if (!string.IsNullOrEmpty(logicalId) && !logicalIds.Contains(logicalId))
				{
					logicalIds.Add(logicalId);
				}
			}
			return logicalIds;
		}

		/// <summary>The logical ids of all process levels of the document, each once, in page order.</summary>
		public ICollection GetAllLogicalIds()
		{
			ArrayList logicalIds = new ArrayList();
			foreach (Page page in visioDocument.Document.Pages)
			{
				string logicalId = GetStringCustomProperty(page.PageSheet, PropLogicalId);
				if (!string.IsNullOrEmpty(logicalId) && !logicalIds.Contains(logicalId))
				{
					logicalIds.Add(logicalId);
				}
			}
			return logicalIds;
		}

		/// <summary>
		/// The logical ids of the process levels that no collapsed sub-process holds: the top
		/// levels of the document.
		/// </summary>
		public ICollection GetAllUnreferencedLogicalIds()
		{
			ArrayList logicalIds = new ArrayList();
			foreach (string logicalId in GetAllLogicalIds())
			{
				Shape pageSheet = null;
				foreach (Page page in visioDocument.Document.Pages)
				{
					if (logicalId == GetStringCustomProperty(page.PageSheet, PropLogicalId))
					{
						pageSheet = page.PageSheet;
						break;
					}
				}
				if (GetSubProcessShapeByPageSheet(pageSheet) == null)
				{
					logicalIds.Add(logicalId);
				}
			}
			return logicalIds;
		}

		/// <summary>The name of the process level of a page: its page name without the " (n)" of its pages.</summary>
		public string GetProcessLevelName(Shape pageSheet)
		{
			return GetNameFromPage(pageSheet);
		}

		/// <summary>The name of the process level with this logical id, or an empty text when no page has it.</summary>
		public string GetProcessLevelName(string logicalId)
		{
			foreach (Page page in visioDocument.Document.Pages)
			{
				if (logicalId != null && logicalId == GetStringCustomProperty(page.PageSheet, PropLogicalId))
				{
					return GetNameFromPage(page.PageSheet);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The page sheet of the first page that holds the contents of a collapsed sub-process: the
		/// page with the sub-process shape's logical id; null when there is none.
		/// </summary>
		public Shape GetPageSheetBySubProcessShape(Shape subProcessShape)
		{
			string logicalId = GetStringCustomProperty(subProcessShape, PropLogicalId);
			if (string.IsNullOrEmpty(logicalId))
			{
				return null;
			}
			foreach (Page page in visioDocument.Document.Pages)
			{
				if (logicalId == GetStringCustomProperty(page.PageSheet, PropLogicalId))
				{
					return page.PageSheet;
				}
			}
			return null;
		}

		/// <summary>
		/// The collapsed sub-process shape whose contents a page holds (the shape with the page's
		/// logical id on another page); null for a page of the top level.
		/// </summary>
		public Shape GetSubProcessShapeByPageSheet(Shape pageSheet)
		{
			string logicalId = GetStringCustomProperty(pageSheet, PropLogicalId);
			if (string.IsNullOrEmpty(logicalId))
			{
				return null;
			}
			foreach (Page page in visioDocument.Document.Pages)
			{
				if (page.PageSheet == pageSheet)
				{
					continue;
				}
				foreach (Shape shape in page.Shapes)
				{
					if (GetShapeTypeId(shape) == ST_BPMN_COLLAPSED_SUB_PROCESS && logicalId == GetStringCustomProperty(shape, PropLogicalId))
					{
						return shape;
					}
				}
			}
			return null;
		}

		/// <summary>Whether the drawing was made by Process Modeler 5 or later (its pmVersion is 5.0 or higher).</summary>
		public bool IsPM5OrHigherDocument(PMDrawing drawing)
		{
			double version;
			return drawing.PmVersion != null
				&& double.TryParse(drawing.PmVersion, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out version)
				&& version >= 5.0;
		}

		/// <summary>Shows the page in the document's window; with select, its page sheet is selected too.</summary>
		public void SelectPage(IVPage page, bool select)
		{
			Window window = visioDocument.ParentWindow;
			if (window == null || page == null)
			{
				return;
			}
			window.Activate();
			window.Page = page;
			if (select)
			{
				window.DeselectAll();
			}
		}

		#endregion

		#region Selection

		/// <summary>The selected shapes of the document's window that belong to the BPMN model (they carry a pmVersion).</summary>
		public ArrayList GetSelectedShapes()
		{
			return GetSelectedShapes(false);
		}

		/// <summary>
		/// The selected BPMN shapes; with includeSubShapes also the shapes that are selected inside
		/// a group, else only those on the page itself.
		/// </summary>
		public ArrayList GetSelectedShapes(bool includeSubShapes)
		{
			ArrayList shapes = new ArrayList();
			foreach (Shape shape in GetSelectedShapesIncludingNonBpmnShapes(includeSubShapes))
			{
				if (GetStringCustomProperty(shape, PropPmVersion) != null)
				{
					shapes.Add(shape);
				}
			}
			return shapes;
		}

		/// <summary>All selected shapes of the document's window on the page itself.</summary>
		public ArrayList GetSelectedShapesIncludingNonBpmnShapes()
		{
			return GetSelectedShapesIncludingNonBpmnShapes(false);
		}

		/// <summary>
		/// All selected shapes of the document's window; with includeSubShapes also those selected
		/// inside a group.
		/// </summary>
		public ArrayList GetSelectedShapesIncludingNonBpmnShapes(bool includeSubShapes)
		{
			ArrayList shapes = new ArrayList();
			Window window = visioDocument.ParentWindow;
			if (window == null)
			{
				return shapes;
			}
			foreach (Shape shape in window.Selection)
			{
				if (includeSubShapes || !(shape.Parent is Shape))
				{
					shapes.Add(shape);
				}
			}
			return shapes;
		}

		/// <summary>Whether the description of a pool or lane runs horizontally (Prop.horizontalDescription is 1).</summary>
		public bool IsTextHorizontalOriented(Shape shape)
		{
			return GetIntCustomProperty(shape, "Prop.horizontalDescription", 0) == 1;
		}

		/// <summary>The shapes of the model (PMShape) of the selected BPMN shapes.</summary>
		public ArrayList GetSelectedPMShapes()
		{
			ArrayList pmShapes = new ArrayList();
			foreach (Shape shape in GetSelectedShapes())
			{
				PMShape pmShape = visioDocument.PMDrawing.GetPMShapeByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
				if (pmShape != null)
				{
					pmShapes.Add(pmShape);
				}
			}
			return pmShapes;
		}

		/// <summary>
		/// Selects the shape in the document's window, as the only selected shape; with showPage
		/// the window first turns to the shape's page.
		/// </summary>
		public void SelectShape(Shape shape, bool showPage)
		{
			Window window = visioDocument.ParentWindow;
			if (window == null || shape == null)
			{
				return;
			}
			if (showPage && shape.ContainingPage != null)
			{
				window.Activate();
				window.Page = shape.ContainingPage;
			}
			window.Select(shape, (short)(VisSelectArgs.visDeselectAll | VisSelectArgs.visSelect));
		}

		/// <summary>
		/// Selects the first shape of an element. An element whose shape is not in this document
		/// (with repositoryReference: the same repository element in another open document) is
		/// looked up by its id in the open process documents, and that document's window shows it.
		/// </summary>
		public void SelectShape(BPMNElement element, bool showPage, bool repositoryReference)
		{
			if (element == null)
			{
				return;
			}
			if (element.PMShapes.Count > 0 && visioDocument.ElementModel.GetElementById(element.GetId()) == element)
			{
				SelectShape((Shape)((PMShape)element.PMShapes[0]).Shape, showPage);
				return;
			}
			if (!repositoryReference)
			{
				return;
			}
			foreach (VisioDocument document in VisioDocument.AllOpenVisioDocuments)
			{
				BPMNElement found = document.ElementModel == null ? null : document.ElementModel.GetElementById(element.GetId());
				if (found != null && found.PMShapes.Count > 0)
				{
					document.VisioDocumentHelper.SelectShape((Shape)((PMShape)found.PMShapes[0]).Shape, true);
					return;
				}
			}
		}

		/// <summary>Selects exactly these shapes of the active page.</summary>
		public void SelectShapes(ArrayList shapes)
		{
			SelectShapes(shapes, true);
		}

		/// <summary>
		/// Selects exactly these shapes; with showPage the window first turns to the page of the
		/// first of them.
		/// </summary>
		public void SelectShapes(ArrayList shapes, bool showPage)
		{
			Window window = visioDocument.ParentWindow;
			if (window == null)
			{
				return;
			}
			if (showPage && shapes.Count > 0 && ((Shape)shapes[0]).ContainingPage != null)
			{
				window.Activate();
				window.Page = ((Shape)shapes[0]).ContainingPage;
			}
			window.DeselectAll();
			foreach (Shape shape in shapes)
			{
				window.Select(shape, (short)VisSelectArgs.visSelect);
			}
		}

		/// <summary>The shape (or page sheet) of the document with this unique id, or null.</summary>
		public Shape GetShapeByShapeId(string shapeId)
		{
			foreach (Page page in visioDocument.Document.Pages)
			{
				if (page.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID) == shapeId)
				{
					return page.PageSheet;
				}
				foreach (Shape shape in page.Shapes)
				{
					Shape found = FindShape(shape, shapeId);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		private static Shape FindShape(Shape shape, string shapeId)
		{
			if (shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID) == shapeId)
			{
				return shape;
			}
			foreach (Shape child in shape.Shapes)
			{
				Shape found = FindShape(child, shapeId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		#endregion

		#region Document settings

		/// <summary>The Visio version (major number) that last saved the document; 0 when it is not known.</summary>
		public static double GetVisioVersionOfDocument(Document document)
		{
			return GetIntCustomProperty(document.DocumentSheet, Constants.DOC_USER_ITP_VISIO_VERSION, 0);
		}

		/// <summary>Notes the running Visio's version (major number) in the document, before it is saved.</summary>
		public static void SetVisioVersionOfDocument(Document document)
		{
			string version = document.Application.Version;
			int major = (int)Convert.ToDouble(version, System.Globalization.CultureInfo.InvariantCulture);
			Shape sheet = document.DocumentSheet;
			if (sheet.get_CellExists(Constants.DOC_USER_ITP_VISIO_VERSION, (short)VisExistsFlags.visExistsAnywhere) == 0)
			{
				sheet.AddNamedRow((short)VisSectionIndices.visSectionUser, Constants.DOC_USER_ITP_VISIO_VERSION.Substring("User.".Length), (short)VisRowTags.visTagDefault);
			}
			sheet.get_Cells(Constants.DOC_USER_ITP_VISIO_VERSION).FormulaU = major.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Makes the document's connector master (which Visio's connector tool draws) a BPMN sequence
		/// flow: the sequence flow master of the BPMN stencil is copied into the document under the
		/// connector master's name, once.
		/// </summary>
		public void UpdateDynamicConnectorInDocumentStencil(VisioDocument document)
		{
			Masters documentMasters = document.Document.Masters;
			foreach (Master master in documentMasters)
			{
				if (master.NameU == DynamicConnectorName && master.Shapes.Count > 0 && GetShapeTypeId(master.Shapes[1]) == ENTRY_SEQUENCE_VALUE)
				{
					return;
				}
			}
			Document stencil = GetStencil(document.Application.Documents);
			if (stencil == null)
			{
				return;
			}
			Master connector = documentMasters.Drop(GetMaster(ENTRY_SEQUENCE_VALUE, stencil), 0, 0);
			connector.NameU = DynamicConnectorName;
		}

		/// <summary>Lets shapes that are dropped on a connector split it on every page of the document.</summary>
		public static void EnablePageShapeSplit(Document document)
		{
			foreach (Page page in document.Pages)
			{
				page.PageSheet.get_Cells("PageShapeSplit").FormulaU = "1";
			}
		}

		/// <summary>Turns on AutoConnect of the application that shows the document.</summary>
		public static void EnableAutoConnect(Document document)
		{
			document.Application.Settings.EnableAutoConnect = true;
		}

		#endregion

		#region Files and help

		/// <summary>
		/// The universal (UNC) name of a file on a network drive, so that others can open the
		/// path; a path on a local drive, or one that cannot be resolved, is returned as it is.
		/// </summary>
		public static string GetUniversalName(string path)
		{
			if (string.IsNullOrEmpty(path) || Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return path;
			}
			try
			{
				int size = 1024;
				IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
				try
				{
					// UNIVERSAL_NAME_INFO_LEVEL: the buffer starts with a pointer to the UNC name
					if (WNetGetUniversalName(path, 1, buffer, ref size) == 0)
					{
						return System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(buffer));
					}
				}
				finally
				{
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(buffer);
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.DebugLog(e);
			}
			return path;
		}

		[System.Runtime.InteropServices.DllImport("mpr.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern int WNetGetUniversalName(string lpLocalPath, int dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

		/// <summary>The whole content of a file.</summary>
		public static byte[] ReadFileToByteArray(string fileName)
		{
			return File.ReadAllBytes(fileName);
		}

		/// <summary>The name to show for a file's address: the file's name, without its folder and escapes.</summary>
		public static string GetFileNameToShow(string uri)
		{
			string path = Uri.UnescapeDataString(uri);
			int separator = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
			return separator >= 0 ? path.Substring(separator + 1) : path;
		}

		/// <summary>Opens the add-in's help (in the installation folder) at a topic.</summary>
		public static void ShowHelpTopic(int topicId)
		{
			try
			{
				Help.ShowHelp(null, GetInstallPath() + Constants.PM_HELPFILE_NAME, HelpNavigator.TopicId, topicId.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(typeof(VisioDocumentHelper), e.Message);
			}
		}

		public static void ShowHelpTopic(HelpTopic topic)
		{
			ShowHelpTopic((int)topic);
		}

		#endregion

		#region Stencil

		/// <summary>The BPMN stencil among the open documents; it is opened when it is not open.</summary>
		public static Document GetStencil(Documents documents)
		{
			return GetStencil(documents, true);
		}

		/// <summary>
		/// The BPMN stencil among the open documents (the stencil whose masters carry the BPMN shape
		/// types). When it is not open, it is opened (docked and read-only, from the stencil
		/// folders) with open; without open, a COMException tells that it is missing.
		/// </summary>
		public static Document GetStencil(Documents documents, bool open)
		{
			foreach (Document document in documents)
			{
				if (document.Type == (short)VisDocumentTypes.visTypeStencil && document.Masters.Count >= ENTRY_SWIMLANE_VALUE
					&& GetShapeTypeId(document.Masters[ENTRY_SWIMLANE_VALUE].Shapes[1]) == ENTRY_SWIMLANE_VALUE)
				{
					return document;
				}
			}
			string stencilName = documents.Application.Language == JapaneseLanguage
				? Constants.PM_STENCIL_ELEMENTSET_JA_FILENAME : Constants.PM_STENCIL_ELEMENTSET_EN_FILENAME;
			if (!open)
			{
				throw new System.Runtime.InteropServices.COMException("The stencil " + stencilName + " is not open.");
			}
			return documents.OpenEx(stencilName, (short)(VisOpenSaveArgs.visOpenDocked | VisOpenSaveArgs.visOpenRO));
		}

		/// <summary>The BPMN template that new process documents are made from: the one that the install registers.</summary>
		public static string GetBPMNVisioTemplateName()
		{
			return GetInstallPath() + CoreResourceHelper.Instance.GetStringValue("pm.setup.visio.newdiagram.folder")
				+ Path.DirectorySeparatorChar + CoreResourceHelper.Instance.GetStringValue("pm.setup.visio.newdiagram") + Constants.PM_TEMPLATE_EXTENSION;
		}

		/// <summary>The master of a shape type in the BPMN stencil of the running application, or null.</summary>
		public static Master GetMaster(int shapeType)
		{
			Document stencil = GetStencil(VisioApplication.Instance.Documents);
			return stencil == null ? null : GetMaster(shapeType, stencil);
		}

		/// <summary>The master of a shape type in the given BPMN stencil.</summary>
		public static Master GetMaster(int shapeType, Document stencil)
		{
			return stencil.Masters[shapeType];
		}

		#endregion
	}
}
