/*
 * Presents a modal dialog that exports either the open diagram or a repository document to one of
 * several formats, with the formats on offer chosen by the licence checks. Each ShowDialog
 * overload records its source and calls Init, which fills the format combo box with ExportItem
 * entries and their option trees and then restores the previous choices from static fields.
 * Pressing Export builds an ImplementationPackage from the diagram or the repository data, then
 * dispatches to the Export method for the chosen format. Each format method validates the package,
 * asks for a target file or folder, confirms overwrites and writes the output. Closing the form
 * stores the format, the option states, the encoding index and the template in static fields, so
 * the next instance starts from them.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using IOPath = System.IO.Path;
using System.Collections;
using System.Collections.Generic;
using Shape=Microsoft.Office.Interop.Visio.Shape;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Text;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using static PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute;
using Implementation = PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute.Implementation;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Interchange.BPEL;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Repository.Package;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.BPEL;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.XLANGS;
using PelvoLin.ProcessModeler.Interchange.XPDL;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Util {
   /// <summary>
   /// Implements ILocalizableForm so that FormHelper can localize the controls, and
   /// GetFormResourceString can then read this form's own resource strings.
   /// </summary>
   public class ExportForm : System.Windows.Forms.Form, ILocalizableForm {
      
      /// <summary>
      /// Resource keys, not display text: each is passed to GetFormResourceString to fetch the
      /// localized label, tooltip or message for the combo items, option nodes and message boxes.
      /// </summary>
      public const string EXPORT_TO_SIMPLE_XML                         = "exportto.simplexml";
      public const string EXPORT_TO_BPEL                               = "exportto.bpel";
      public const string EXPORT_TO_XPDL10                             = "exportto.xpdl10";
      public const string EXPORT_TO_XPDL20                             = "exportto.xpdl20";
      public const string EXPORT_TO_HTML                               = "exportto.html";
      public const string EXPORT_TO_XLANGS                             = "exportto.xlangs";
      public const string EXPORT_SOX_RCM                               = "export.sox.rcm";
      public const string EXPORT_SOX_WORKDESC                          = "export.sox.workdesc";      
      public const string OPTION_PROPAGATE_TEXT                        = "option.propagate.text";
      public const string OPTION_PROPAGATE_TOOLTIP                     = "option.propagate.tooltip";
      public const string OPTION_STRIPPED_TEXT                         = "option.stripped.text";
      public const string OPTION_STRIPPED_TOOLTIP                      = "option.stripped.tooltip";
      public const string OPTION_SIMPLEXML_VISIO_TEXT                  = "option.simplexml.visio.text";
      public const string OPTION_SIMPLEXML_VISIO_TOOLTIP               = "option.simplexml.visio.tooltip";
      public const string OPTION_ORACLE_SUPPORT_TEXT                   = "option.oraclesupport.text";
      public const string OPTION_ORACLE_SUPPORT_TOOLTIP                = "option.oraclesupport.tooltip";
      public const string OPTION_ORACLE_SUPPORT_OLDER_TEXT             = "option.oraclesupport.older.text";
      public const string OPTION_ORACLE_SUPPORT_OLDER_TOOLTIP          = "option.oraclesupport.older.tooltip";
      public const string OPTION_ORACLE_SUPPORT_NEWER_TEXT             = "option.oraclesupport.newer.text";
      public const string OPTION_ORACLE_SUPPORT_NEWER_TOOLTIP          = "option.oraclesupport.newer.tooltip";   
      public const string OPTION_EXT_ATTR_TEXT                         = "option.extattr.text";
      public const string OPTION_EXT_ATTR_TOOLTIP                      = "option.extattr.tooltip";
      public const string OPTION_EXT_ATTR_BPMN_TEXT                    = "option.extattrbpmn.text";
      public const string OPTION_EXT_ATTR_BPMN_TOOLTIP                 = "option.extattrbpmn.tooltip";
      public const string OPTION_EXT_ATTR_SDA_TEXT                     = "option.extattrsda.text";
      public const string OPTION_EXT_ATTR_SDA_TOOLTIP                  = "option.extattrsda.tooltip";
      public const string OPTION_EXT_ATTR_UDA_TEXT                     = "option.extattruda.text";
      public const string OPTION_EXT_ATTR_UDA_TOOLTIP                  = "option.extattruda.tooltip";
      public const string OPTION_CARNOT_SUPPORT_TEXT                   = "option.carnotsupport.text";
      public const string OPTION_CARNOT_SUPPORT_TOOLTIP                = "option.carnotsupport.tooltip";
      public const string OPTION_CARNOT_CHANGE_ORIENTATION_TEXT        = "option.carnotchangeorientation.text";
      public const string OPTION_CARNOT_CHANGE_ORIENTATION_TOOLTIP     = "option.carnotchangeorientation.tooltip";
      public const string OPTION_XPDL_TEMPLATE_TEXT                    = "option.xpdltemplate.text";
      public const string OPTION_XPDL_TEMPLATE_TOOLTIP                 = "option.xpdltemplate.tooltip";
      public const string OPTION_EXPORT_STATUS_TEXT                    = "option.exportstatus.text";
      public const string OPTION_EXPORT_STATUS_TOOLTIP                 = "option.exportstatus.tooltip";
      public const string OPTION_EXPORT_KPI_TEXT                       = "option.exportkpi.text";
      public const string OPTION_EXPORT_KPI_TOOLTIP                    = "option.exportkpi.tooltip";      
      public const string OPTION_EXPORT_BAM_DEFINITION_TEXT            = "option.exportbamdefinition.text";      
      public const string OPTION_EXPORT_BAM_DEFINITION_TOOLTIP         = "option.exportbamdefinition.tooltip";   
      public const string OPTION_FUJITSU_SUPPORT_TEXT                  = "option.fujitsusupport.text";
      public const string OPTION_FUJITSU_SUPPORT_TOOLTIP               = "option.fujitsusupport.tooltip";
      public const string OPTION_EXPORT_EMPTY_POOLS_TEXT               = "option.exportemptypools.text";
      public const string OPTION_EXPORT_EMPTY_POOLS_TOOLTIP            = "option.exportemptypools.tooltip";   
      public const string OPTION_EXPORT_VANILLA_COORDINATE_INFO_TEXT   = "option.exportvanillacoordinateinfo.text";
      public const string OPTION_EXPORT_VANILLA_COORDINATE_INFO_TOOLTIP= "option.exportvanillacoordinateinfo.tooltip";   
      /// <summary>
      /// Message keys shared by the export methods: ERROR_EXPORT_FAILED is the caption of the
      /// no-pool and nothing-to-export boxes and the title of the violation list.
      /// MANUAL_MERGE_INTRO is a format string that receives the element name.
      /// </summary>
      public const string ERROR_EXPORT_FAILED                          = "error.export.failed";
      public const string ERROR_NO_POOL                                = "error.no.pool";
      public const string ERROR_VALIDATION                             = "error.validation";
      public const string WARNING_BPEL_DEFAULTS_USED_TEXT              = "warning.bpel.defaults.used.text";
      public const string WARNING_BPEL_DEFAULTS_USED_TITLE             = "warning.bpel.defaults.used.title";
      public const string ERROR_XPDL_NOTHING_TO_EXPORT                 = "error.xpdl.nothing.to.export";
      public const string ERROR_XPDL_TEMPLATE_LOAD                     = "error.xpdl.template.load";
      public const string WARNING_FILES_EXIST                          = "warning.files.exist";
      public const string MANUAL_MERGE_CAPTION                         = "manual.merge.caption";
      public const string MANUAL_MERGE_INTRO                           = "manual.merge.intro";
      
      /// <summary>
      /// Source document for diagram exports. It stays null when the form is opened for repository
      /// data, and several export methods check for that.
      /// </summary>
      private VisioDocument visioDocument;
      private FormResourceManager formResourceManager;
      private Button buttonHelp;
      private Button buttonCancel;
      private Button buttonExport;
      private Label label1;
      private FolderBrowserDialog folderBrowserDialog;
      private ComboBox exportComboBox;
      private SaveFileDialog saveFileDialog;
      private IContainer components;
      private ToolTip toolTip;
      private GroupBox groupBox1;
      private GroupBox groupBox2;
      private ComboBox encodingComboBox;
      private Label label3;
      private Label labelEncoding;
      private BoolOptionTreeViewControl boolOptionTreeView;
      private FileReferenceControl fileReferenceControl;

      /// <summary>
      /// Whether fileReferenceControl is currently shown. Because the form and tree view heights
      /// are adjusted on every change, this flag must match the actual layout;
      /// UpdateFileReferenceControl(bool) compares against it so that each adjustment is applied
      /// only once.
      /// </summary>
      private bool fileReferenceControlVisible;
      /// <summary>
      /// Set by the diagram overload of ShowDialog; when true, only pools and elements among the
      /// Visio selection are exported.
      /// </summary>
      private bool exportSelectedElementsOnly;
      /// <summary>
      /// Export context filled by InitPackageFromCurrentDiagram or
      /// InitPackageFromRepositoryPackageData before any export method runs, so every ExportX
      /// method depends on Export having called one of them first.
      /// </summary>
      private WSDLSuite wsdlSuite;
      private DocumentData repositoryPackageData;
      private ImplementationPackage implementationPackage;
      private ImplementationCollection implementationCollection;
      private RepositoryPackage repositoryPackage;

      /// <summary>
      /// Option ids for the nodes in the option tree view. The same id is reused by several export
      /// items (OptionExtAttr by both XPDL items, OptionExportState by four), and IsOptionChecked
      /// always asks the currently selected item, so an id means whatever that item's node holds.
      /// </summary>
      int OptionOracleSupport = 1;
      int OptionStripped = 0;
      int OptionExtAttr = 2;
      int OptionExtAttrBPMN = 3;
      int OptionExtAttrSDA = 4;
      int OptionExtAttrUDA = 5;
      int OptionCarnotSupport = 6;
      int OptionCarnotChangeOrientation = 7;
      int OptionSimpleXMLVisio = 8;
      int OptionPropagate = 9;
      int OptionXPDLTemplate = 10;
      int OptionExportState = 11;
      int OptionExportKPIs = 12;
      int OptionExportBAMDefinition = 13;
      int OptionFujitsuSupport = 14;
      int OptionExportEmptyPools = 15;
      int OptionOracleSupportOlder = 16;
      int OptionOracleSupportNewer = 17;
      int OptionExportVanillaCoordinateInfo = 18;
      
      /// <summary>
      /// Static, so these values outlive the form and are shared by every ExportForm in the
      /// process. ExportForm_Closing writes them and RestoreSettings reads them back, which makes
      /// the dialog reopen with the last format, encoding, options, folder and template.
      /// </summary>
      static ExportItem.ExportTechnologie selectedExportTechnologie = ExportItem.ExportTechnologie.None;
      static int selectedEncodingIndex = 0;
      static string selectedPath = null;
      static Hashtable optionCheckStates = new Hashtable();
      static FileReference xpdlTemplate = new FileReference();

      /// <summary>
      /// Localization must run after InitializeComponent, because it needs the created controls.
      /// The template control then gets its preference value, and UpdateFileReferenceControl() runs
      /// with fileReferenceControlVisible still false. That shrinks the form and grows the tree
      /// view by the control's height and hides the control. For example, with a 40-pixel control
      /// the form starts 40 pixels shorter than designed.
      /// </summary>
      public ExportForm() {
         InitializeComponent();
         IconHelper.Instance.HandleEditionSensitivity(this);
         formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
         fileReferenceControl.Init(CoreResourceHelper.Instance.GetStringValue("pm.xpdl.export.template"),
                                   CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xpdl")+"|*.xpdl",
                                   "*.xpdl");
         fileReferenceControl.FileReference = Preferences.Instance.GetFileReference(Preferences.EntryId.XPDLExportTemplate);
         UpdateFileReferenceControl();

         // The folder falls back in order: the value remembered from an earlier dialog, then the
         // DefaultImportExportPath preference, then the process's current directory. An empty
         // string is treated the same as null at both levels.
         if (selectedPath == null || selectedPath == String.Empty) {
            selectedPath = Preferences.Instance.GetString(Preferences.EntryId.DefaultImportExportPath);
            if (selectedPath == null || selectedPath == String.Empty) {
               selectedPath = System.IO.Directory.GetCurrentDirectory();
            }
         }
      }

      #region Implement ILocalizableForm
      public string ResourceManagerBaseName {
         get { return "PelvoLin.ProcessModeler.Addin.Util.Resources.ExportForm"; }
      }

      public IContainer Components {
         get { return components; }
      }

      /// <summary>
      /// Returns an empty string if localization produced no resource manager; otherwise the
      /// manager's lookup result is returned, which may be null for an unknown key.
      /// </summary>
      public string GetFormResourceString(string key) {
         return (formResourceManager!=null) ? formResourceManager.GetStringValueOrNull(key) : ""; 
      }
      #endregion Implement ILocalizableForm

      /// <summary>
      /// Show the form and allow the user to export the current model. The currently available exports depend on the licence.
      /// </summary>
      /// <param name="owner">is the "callingControl", which will be the owner of possibly displayed MessageBoxes</param>
      /// <param name="exportSelectedElementsOnly">is used in exportSimpleXML, when the document is only partly selected e.g. a pool</param>
      /// <param name="visioDocument">is the source of the export</param>
      public DialogResult ShowDialog(IWin32Window owner, bool exportSelectedElementsOnly, VisioDocument visioDocument) {
         // A remembered format always wins. Only when none is stored is the diagram's
         // implementation type checked to preselect BPEL, XPDL 1.0, XPDL 2.0 or XLANGS, with no
         // licence check here. RestoreSettings later falls back to the first combo entry if that
         // format was not added.
         this.visioDocument = visioDocument;
         this.exportSelectedElementsOnly = exportSelectedElementsOnly;
         this.repositoryPackageData = null;
         if (selectedExportTechnologie == ExportItem.ExportTechnologie.None) {
            Implementation implementation = visioDocument.Diagram.UpdateImplementation();
            if (implementation.IsBPEL) {
               selectedExportTechnologie = ExportItem.ExportTechnologie.BPEL;
            } else if ( implementation.IsXPDL10 ) {
                selectedExportTechnologie = ExportItem.ExportTechnologie.XPDL10;
            } else if ( implementation.IsXPDL20 ) {
                selectedExportTechnologie = ExportItem.ExportTechnologie.XPDL20;
            } else if ( implementation.IsXLANGS ) {
               selectedExportTechnologie = ExportItem.ExportTechnologie.XLANGS;
            }
         }
         Init();         
         return ShowDialog(owner);
      }

      /// <summary>
      /// Show the form and allow the user to export the given document data from the repository. The currently available exports depend on the licence and the given file type.
      /// </summary>
      /// <param name="owner">is the "callingControl", which will be the owner of possibly displayed MessageBoxes</param>
      /// <param name="documentData">is the source of the export</param>
      public DialogResult ShowDialog(IWin32Window owner, DocumentData documentData) {
         // For repository exports visioDocument is left as it was, while repositoryPackageData
         // becomes non-null. That makes IsRepositoryPackageExport true, which changes which
         // options Init adds and how Export builds the package.
         this.exportSelectedElementsOnly = false;
         this.repositoryPackageData = documentData;
         Init();
         return ShowDialog(owner);
      }

      protected override void Dispose(bool disposing) {
         if (disposing) {
            if (components != null) {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region Init
      private bool IsRepositoryPackageExport {
         get {
            return repositoryPackageData != null;
         }
      }

      /// <summary>
      /// Diagram path of the package setup, called from Export. It collects the pools to export
      /// into a Hashtable keyed by pool id and wraps them with the diagram in a new
      /// ImplementationPackage. The document's implementation collection and its WSDL suite are
      /// taken unchanged. It always returns true; failures surface as exceptions caught in Export.
      /// </summary>
      private bool InitPackageFromCurrentDiagram() {
         Cursor.Current = Cursors.WaitCursor;

         if (visioDocument is VisibleVisioDocument) {
            // renew shapes in case they are replaced. rectangular shadows will be removed
            ((VisibleVisioDocument)visioDocument).ProcessExplorer.BeforeDocumentSave();
         }

         // With a selection, shapes are mapped to elements and only BPMNPool elements are kept;
         // Contains skips a pool hit twice through several selected shapes. Without a selection,
         // every pool in the diagram's element model is added, and Hashtable.Add throws if two
         // pools report the same id.
         Hashtable selectedPools = new Hashtable();
         if (exportSelectedElementsOnly) {
            foreach (Shape selectedShape in visioDocument.VisioDocumentHelper.GetSelectedShapes()) {
               BPMNElement element = visioDocument.ElementModel.GetElementByShapeId(selectedShape.get_UniqueID((short)VisUniqueIDArgs.visGetAll));
               if (element is BPMNPool && !selectedPools.Contains(((BPMNObject)element).GetId())) {
                  selectedPools.Add(((BPMNObject) element).GetId(), element);
               }
            }
         } else {
            foreach (BPMNElement element in ((BPMNObject)visioDocument.Diagram).ElementModel.Elements) {
               if (element is BPMNPool) {
                  selectedPools.Add(((BPMNObject) element).GetId(), element);
               }
            }
         }

         implementationPackage = new ImplementationPackage(visioDocument.Diagram, selectedPools);
         implementationCollection = visioDocument.DiagramImplementations;
         wsdlSuite = visioDocument.DiagramImplementations.WsdlSuite;

         Cursor.Current = Cursors.Default;
         return true;
      }

      /// <summary>
      /// Repository path of the package setup. RepositoryPackage.Make builds package,
      /// implementations and WSDL suite from the document data, and a null WSDL suite ends the
      /// export with false. When loadWsdls is true (Export passes true only for BPEL), a modal
      /// WSDLLoaderForm loads the WSDL documents and the schemas they reference before exporting.
      /// </summary>
      private bool InitPackageFromRepositoryPackageData(Control callingControl, bool loadWsdls) {
			repositoryPackage = RepositoryPackage.Make(callingControl, repositoryPackageData);
         if (repositoryPackage.WsdlSuite == null) {
            return false;
         }

			this.implementationPackage = repositoryPackage.ImplementationPackage;
         implementationCollection = repositoryPackage.ImplementationCollection;
			this.wsdlSuite = repositoryPackage.WsdlSuite;

         if (loadWsdls) {
            // Load all (WSDLs and referenced XSDs)
            WSDLLoaderForm wsdlLoaderForm = new WSDLLoaderForm();
            wsdlLoaderForm.Init(wsdlSuite.WsdlDocuments, string.Empty);
            wsdlLoaderForm.ShowDialog();
         }

         return true;
      }

      /// <summary>
      /// Fill the options into the export forms tree view depending on the currently selected export item.
      /// </summary>
      private void Init() {
         // Each licensed format adds one ExportItem in this fixed order, which is also the order
         // in the combo box and decides which entry index 0 picks as fallback. The last
         // constructor argument of OptionItemNode is the node's default check state. Child nodes
         // are added under a parent option, for example the newer and older Oracle variants under
         // Oracle support.
         if (LicenseManager.GetInstance().IsExecutable(Feature.BPELExport)) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.BPEL, GetFormResourceString(EXPORT_TO_BPEL));
            if (LicenseManager.GetInstance().IsExecutable(Feature.OracleIntegration)) {
               OptionItemNode option = new OptionItemNode(OptionOracleSupport, GetFormResourceString(OPTION_ORACLE_SUPPORT_TEXT), GetFormResourceString(OPTION_ORACLE_SUPPORT_TOOLTIP), true);
               option.Nodes.Add(new OptionItemNode(OptionOracleSupportNewer, GetFormResourceString(OPTION_ORACLE_SUPPORT_NEWER_TEXT), GetFormResourceString(OPTION_ORACLE_SUPPORT_NEWER_TOOLTIP), true));
               option.Nodes.Add(new OptionItemNode(OptionOracleSupportOlder, GetFormResourceString(OPTION_ORACLE_SUPPORT_OLDER_TEXT), GetFormResourceString(OPTION_ORACLE_SUPPORT_OLDER_TOOLTIP), false));
               item.Add(option);
            }
            item.Add(new OptionItemNode(OptionExportKPIs, GetFormResourceString(OPTION_EXPORT_KPI_TEXT), GetFormResourceString(OPTION_EXPORT_KPI_TOOLTIP), false));
            // The export-state option is offered only for repository exports, because Export uses
            // it only there, to call UpdateImplementationState on the repository package after a
            // successful export.
            if (IsRepositoryPackageExport) {
               item.Add(new OptionItemNode(OptionExportState, GetFormResourceString(OPTION_EXPORT_STATUS_TEXT), GetFormResourceString(OPTION_EXPORT_STATUS_TOOLTIP), true));
            }
            exportComboBox.Items.Add(item);
         }
         if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport)) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.XPDL10, GetFormResourceString(EXPORT_TO_XPDL10));
            if (LicenseManager.GetInstance().IsExecutable(Feature.CarnotIntegration)) {
               OptionItemNode option = new OptionItemNode(OptionCarnotSupport, GetFormResourceString(OPTION_CARNOT_SUPPORT_TEXT), GetFormResourceString(OPTION_CARNOT_SUPPORT_TOOLTIP), true);
               option.Nodes.Add(new OptionItemNode(OptionCarnotChangeOrientation, GetFormResourceString(OPTION_CARNOT_CHANGE_ORIENTATION_TEXT), GetFormResourceString(OPTION_CARNOT_CHANGE_ORIENTATION_TOOLTIP), false));
               item.Add(option);
            }
            OptionItemNode extAttrOption = new OptionItemNode(OptionExtAttr, GetFormResourceString(OPTION_EXT_ATTR_TEXT), GetFormResourceString(OPTION_EXT_ATTR_TOOLTIP), false);
            extAttrOption.Nodes.Add(new OptionItemNode(OptionExtAttrBPMN, GetFormResourceString(OPTION_EXT_ATTR_BPMN_TEXT), GetFormResourceString(OPTION_EXT_ATTR_BPMN_TOOLTIP), true));
            extAttrOption.Nodes.Add(new OptionItemNode(OptionExtAttrSDA, GetFormResourceString(OPTION_EXT_ATTR_SDA_TEXT), GetFormResourceString(OPTION_EXT_ATTR_SDA_TOOLTIP), true));
            extAttrOption.Nodes.Add(new OptionItemNode(OptionExtAttrUDA, GetFormResourceString(OPTION_EXT_ATTR_UDA_TEXT), GetFormResourceString(OPTION_EXT_ATTR_UDA_TOOLTIP), true));
            item.Add(extAttrOption);
            // The template option starts checked only when a template reference is already set in
            // fileReferenceControl, so a preference value makes template use the default.
            item.Add(new OptionItemNode(OptionXPDLTemplate, GetFormResourceString(OPTION_XPDL_TEMPLATE_TEXT), GetFormResourceString(OPTION_XPDL_TEMPLATE_TOOLTIP), !fileReferenceControl.FileReference.IsEmpty));
            if (IsRepositoryPackageExport) {
               item.Add(new OptionItemNode(OptionExportState, GetFormResourceString(OPTION_EXPORT_STATUS_TEXT), GetFormResourceString(OPTION_EXPORT_STATUS_TOOLTIP), true));
            }
            exportComboBox.Items.Add(item);
         }
         if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport)) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.XPDL20, GetFormResourceString(EXPORT_TO_XPDL20));
            if (LicenseManager.GetInstance().IsExecutable(Feature.FujitsuIntegration)) {
               OptionItemNode option = new OptionItemNode(OptionFujitsuSupport, GetFormResourceString(OPTION_FUJITSU_SUPPORT_TEXT), GetFormResourceString(OPTION_FUJITSU_SUPPORT_TOOLTIP), true);
               item.Add(option);
            }
            item.Add(new OptionItemNode(OptionExportEmptyPools, GetFormResourceString(OPTION_EXPORT_EMPTY_POOLS_TEXT), GetFormResourceString(OPTION_EXPORT_EMPTY_POOLS_TOOLTIP), true));
            OptionItemNode extAttrOption = new OptionItemNode(OptionExtAttr, GetFormResourceString(OPTION_EXT_ATTR_TEXT), GetFormResourceString(OPTION_EXT_ATTR_TOOLTIP), false);
            extAttrOption.Nodes.Add(new OptionItemNode(OptionExtAttrBPMN, GetFormResourceString(OPTION_EXT_ATTR_BPMN_TEXT), GetFormResourceString(OPTION_EXT_ATTR_BPMN_TOOLTIP), true));
            extAttrOption.Nodes.Add(new OptionItemNode(OptionExtAttrSDA, GetFormResourceString(OPTION_EXT_ATTR_SDA_TEXT), GetFormResourceString(OPTION_EXT_ATTR_SDA_TOOLTIP), true));
            extAttrOption.Nodes.Add(new OptionItemNode(OptionExtAttrUDA, GetFormResourceString(OPTION_EXT_ATTR_UDA_TEXT), GetFormResourceString(OPTION_EXT_ATTR_UDA_TOOLTIP), true));
            item.Add(extAttrOption);
            item.Add(new OptionItemNode(OptionXPDLTemplate, GetFormResourceString(OPTION_XPDL_TEMPLATE_TEXT), GetFormResourceString(OPTION_XPDL_TEMPLATE_TOOLTIP), !fileReferenceControl.FileReference.IsEmpty));
            if (IsRepositoryPackageExport) {
               item.Add(new OptionItemNode(OptionExportState, GetFormResourceString(OPTION_EXPORT_STATUS_TEXT), GetFormResourceString(OPTION_EXPORT_STATUS_TOOLTIP), true));
            }
            exportComboBox.Items.Add(item);
         }
         if (LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport)) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.XLANGS, GetFormResourceString(EXPORT_TO_XLANGS));
            item.Add(new OptionItemNode(OptionExportBAMDefinition, GetFormResourceString(OPTION_EXPORT_BAM_DEFINITION_TEXT), GetFormResourceString(OPTION_EXPORT_BAM_DEFINITION_TOOLTIP), false));
            if (IsRepositoryPackageExport) {
               item.Add(new OptionItemNode(OptionExportState, GetFormResourceString(OPTION_EXPORT_STATUS_TEXT), GetFormResourceString(OPTION_EXPORT_STATUS_TOOLTIP), true));
            }
            exportComboBox.Items.Add(item);
         }
         // The SOX exports have no options and are offered only for diagram exports;
         // ExportSoxWorkDesc needs visioDocument to do anything.
         if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl) && !IsRepositoryPackageExport) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.SoxRCM, GetFormResourceString(EXPORT_SOX_RCM));
            exportComboBox.Items.Add(item);

            item = new ExportItem(ExportItem.ExportTechnologie.SoxWorkDesc, GetFormResourceString(EXPORT_SOX_WORKDESC));
            exportComboBox.Items.Add(item);
         }
         if (LicenseManager.GetInstance().IsExecutable(Feature.XMLExport)) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.SimpleXml, GetFormResourceString(EXPORT_TO_SIMPLE_XML));
            item.Add(new OptionItemNode(OptionStripped, GetFormResourceString(OPTION_STRIPPED_TEXT), GetFormResourceString(OPTION_STRIPPED_TOOLTIP), true));
            item.Add(new OptionItemNode(OptionSimpleXMLVisio, GetFormResourceString(OPTION_SIMPLEXML_VISIO_TEXT), GetFormResourceString(OPTION_SIMPLEXML_VISIO_TOOLTIP), false));
            exportComboBox.Items.Add(item);
         }
         if (LicenseHelper.Instance.IsHtmlExportExecutable()) {
            ExportItem item = new ExportItem(ExportItem.ExportTechnologie.HTML, GetFormResourceString(EXPORT_TO_HTML));
            item.Add(new OptionItemNode(OptionPropagate, GetFormResourceString(OPTION_PROPAGATE_TEXT), GetFormResourceString(OPTION_PROPAGATE_TOOLTIP), true));
            exportComboBox.Items.Add(item);
         }

         // RestoreSettings must run after all items exist, since it selects among them.
         // UpdateControls then builds the option tree for whichever item ended up selected.
         RestoreSettings();
         UpdateControls();
      }

      private void RestoreSettings() {
         // With no remembered format, a diagram export preselects the format of the diagram's
         // implementation when that format is licensed. Failing that, XPDL 1.0 is used if both
         // XPDL export and Carnot integration are licensed, else XLANGS if licensed. Otherwise the
         // format stays None and the first combo entry is selected.
         if (selectedExportTechnologie == ExportItem.ExportTechnologie.None) {
            if (!IsRepositoryPackageExport && visioDocument != null) {
               Implementation implementation = visioDocument.Diagram.UpdateImplementation();
               if (implementation.IsBPEL && LicenseManager.GetInstance().IsExecutable(Feature.BPELExport)) {
                  selectedExportTechnologie = ExportItem.ExportTechnologie.BPEL;
               } else if ( implementation.IsXPDL10 && LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport)) {
                  selectedExportTechnologie = ExportItem.ExportTechnologie.XPDL10;
               } else if ( implementation.IsXPDL20 && LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport)) {
                  selectedExportTechnologie = ExportItem.ExportTechnologie.XPDL20;
               } else if ( implementation.IsXLANGS && LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport)) {
                  selectedExportTechnologie = ExportItem.ExportTechnologie.XLANGS;
               }
            }
            if (selectedExportTechnologie == ExportItem.ExportTechnologie.None) {
               if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) && LicenseManager.GetInstance().IsExecutable(Feature.CarnotIntegration)) {
                  selectedExportTechnologie = ExportItem.ExportTechnologie.XPDL10;
               } else if (LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport)) {
                  selectedExportTechnologie = ExportItem.ExportTechnologie.XLANGS;
               }
            }
         }
         exportComboBox.SelectedItem = null;
         // The loop applies the saved option states only to the item matching the remembered
         // format; other items keep the defaults from Init. Setting SelectedItem raises
         // SelectedIndexChanged, which calls UpdateControls before the saved states are applied,
         // and Init calls UpdateControls again afterwards.
         foreach (ExportItem item in exportComboBox.Items) {
            if (item.Technologie == selectedExportTechnologie) {
               exportComboBox.SelectedItem = item;
               ((ExportItem) exportComboBox.SelectedItem).SetOptionCheckStates(optionCheckStates);
            }
         }
         if (exportComboBox.SelectedItem==null && exportComboBox.Items.Count>0) {
            exportComboBox.SelectedIndex = 0; // select first export by default
         }

         // The encoding index is restored only if it is still in range for the combo box;
         // otherwise the first entry is used.
         if (selectedEncodingIndex < encodingComboBox.Items.Count) {
            encodingComboBox.SelectedIndex = selectedEncodingIndex;
         } else {
            encodingComboBox.SelectedIndex = 0;
         }
         
         if (selectedPath != null) {
            folderBrowserDialog.SelectedPath = selectedPath;
            saveFileDialog.InitialDirectory = selectedPath;
         }

         // A template remembered from the last close replaces the preference value set in the
         // constructor, but only when it is non-empty.
         if (!xpdlTemplate.IsEmpty) {
            fileReferenceControl.FileReference = xpdlTemplate;
         }
      }
      #endregion Init

      #region InitializeComponent
      /// <summary>
      /// Builds the controls and wires the handlers this class relies on: Export and Help clicks,
      /// the format combo's SelectedIndexChanged, the tree view's OptionChanged and the form's
      /// Closing. The three encoding entries come from resources, and their order must match the
      /// indices in GetEncoding. Cancel is the CancelButton and returns DialogResult.Cancel; Export
      /// is the AcceptButton.
      /// </summary>
      private void InitializeComponent() {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
         FileReference fileReference1 = new FileReference();
         this.buttonHelp = new System.Windows.Forms.Button();
         this.buttonCancel = new System.Windows.Forms.Button();
         this.buttonExport = new System.Windows.Forms.Button();
         this.exportComboBox = new System.Windows.Forms.ComboBox();
         this.label1 = new System.Windows.Forms.Label();
         this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
         this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.encodingComboBox = new System.Windows.Forms.ComboBox();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.groupBox2 = new System.Windows.Forms.GroupBox();
         this.fileReferenceControl = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
         this.boolOptionTreeView = new PelvoLin.ProcessModeler.Addin.Util.BoolOptionTreeViewControl();
         this.label3 = new System.Windows.Forms.Label();
         this.labelEncoding = new System.Windows.Forms.Label();
         this.groupBox2.SuspendLayout();
         this.SuspendLayout();
         // 
         // buttonHelp
         // 
         resources.ApplyResources(this.buttonHelp, "buttonHelp");
         this.buttonHelp.Name = "buttonHelp";
         this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
         this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
         // 
         // buttonCancel
         // 
         resources.ApplyResources(this.buttonCancel, "buttonCancel");
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.Name = "buttonCancel";
         this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
         // 
         // buttonExport
         // 
         resources.ApplyResources(this.buttonExport, "buttonExport");
         this.buttonExport.Name = "buttonExport";
         this.toolTip.SetToolTip(this.buttonExport, resources.GetString("buttonExport.ToolTip"));
         this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
         // 
         // exportComboBox
         // 
         resources.ApplyResources(this.exportComboBox, "exportComboBox");
         this.exportComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.exportComboBox.Name = "exportComboBox";
         this.toolTip.SetToolTip(this.exportComboBox, resources.GetString("exportComboBox.ToolTip"));
         this.exportComboBox.SelectedIndexChanged += new System.EventHandler(this.exportComboBox_SelectedIndexChanged);
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // encodingComboBox
         // 
         resources.ApplyResources(this.encodingComboBox, "encodingComboBox");
         this.encodingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.encodingComboBox.Items.AddRange(new object[] {
            resources.GetString("encodingComboBox.Items"),
            resources.GetString("encodingComboBox.Items1"),
            resources.GetString("encodingComboBox.Items2")});
         this.encodingComboBox.Name = "encodingComboBox";
         this.toolTip.SetToolTip(this.encodingComboBox, resources.GetString("encodingComboBox.ToolTip"));
         // 
         // groupBox1
         // 
         resources.ApplyResources(this.groupBox1, "groupBox1");
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.TabStop = false;
         // 
         // groupBox2
         // 
         resources.ApplyResources(this.groupBox2, "groupBox2");
         this.groupBox2.Controls.Add(this.fileReferenceControl);
         this.groupBox2.Controls.Add(this.boolOptionTreeView);
         this.groupBox2.Controls.Add(this.label3);
         this.groupBox2.Controls.Add(this.labelEncoding);
         this.groupBox2.Controls.Add(this.encodingComboBox);
         this.groupBox2.Controls.Add(this.label1);
         this.groupBox2.Controls.Add(this.exportComboBox);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.TabStop = false;
         // 
         // fileReferenceControl
         // 
         resources.ApplyResources(this.fileReferenceControl, "fileReferenceControl");
         fileReference1.FileReferenceString = "";
         this.fileReferenceControl.FileReference = fileReference1;
         this.fileReferenceControl.Name = "fileReferenceControl";
         // 
         // boolOptionTreeView
         // 
         resources.ApplyResources(this.boolOptionTreeView, "boolOptionTreeView");
         this.boolOptionTreeView.Name = "boolOptionTreeView";
         this.boolOptionTreeView.OptionChanged += new PelvoLin.ProcessModeler.Addin.Util.OptionChangedEventHandler(this.boolOptionTreeView_OptionChanged);
         // 
         // label3
         // 
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
         // 
         // labelEncoding
         // 
         resources.ApplyResources(this.labelEncoding, "labelEncoding");
         this.labelEncoding.Name = "labelEncoding";
         // 
         // ExportForm
         // 
         this.AcceptButton =this.buttonExport;
         resources.ApplyResources(this, "$this");
         this.CancelButton =this.buttonCancel;
         this.Controls.Add(this.groupBox2);
         this.Controls.Add(this.groupBox1);
         this.Controls.Add(this.buttonHelp);
         this.Controls.Add(this.buttonCancel);
         this.Controls.Add(this.buttonExport);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ExportForm";
         this.Closing += new System.ComponentModel.CancelEventHandler(this.ExportForm_Closing);
         this.groupBox2.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion InitializeComponent

      #region Export Methods
      /// <summary>
      /// Show a "save as" dialog in order to save the currently loaded process as xml. The file selected in the dialog will be used for the simplexml file.
      /// </summary>
      private bool ExportSimpleXML () {
         // Repository data goes to the per-diagram folder export; a diagram export runs only when
         // a document is present, else the result is false.
         if (this.IsRepositoryPackageExport) {
            return ExportSimpleXMLPackage();
         }
         return this.visioDocument!=null && ExportSimpleXMLDiagram();
      }

      /// <summary>
      /// Writes a single XML file chosen in the save dialog. When exportSelectedElementsOnly is
      /// set, each selected shape gives its element (added once) and its PMShape, and the shape's
      /// 1-D geometry is refreshed. The page of the last selected shape gets its title block
      /// updated before SaveXmlElementsAs runs. Otherwise every shape of every element and every
      /// page title block is refreshed and the whole diagram is saved. Errors are logged and shown,
      /// and the method returns false.
      /// </summary>
      private bool ExportSimpleXMLDiagram () {
         this.saveFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.simplexml") + "|*.xml";
         DialogResult result = saveFileDialog.ShowDialog(this);
         if (result == DialogResult.OK) {
            // Remembering the folder here puts it into the static selectedPath, which the next
            // dialog uses as its starting directory.
            selectedPath = IOPath.GetDirectoryName(saveFileDialog.FileName);
            try {
               SimpleXmlOutput outputProcessor = new SimpleXmlOutput();
               if (this.exportSelectedElementsOnly) {
                  ArrayList elements = new ArrayList();
                  ArrayList shapes = new ArrayList();
                  PMPage page = null;
                  foreach (Shape selectedShape in visioDocument.VisioDocumentHelper.GetSelectedShapes()) {
                     BPMNElement element = visioDocument.ElementModel.GetElementByShapeId(selectedShape.get_UniqueID((short)VisUniqueIDArgs.visGetAll));
                     if (!elements.Contains(element)) {
                        elements.Add(element);
                     }
                     PMShape pmShape = visioDocument.ObjectModelUpdater.GetShape(selectedShape);
                     page = pmShape.PMPage;
                     visioDocument.ObjectModelUpdater.UpdateGeometryOf1dShape(pmShape);
                     shapes.Add(pmShape);
                  }
                  if (page != null) {
                     visioDocument.ObjectModelUpdater.UpdateTitleBlock(page);
                  }
                  outputProcessor.SaveXmlElementsAs(visioDocument.Diagram, elements, shapes, saveFileDialog.FileName, GetEncoding(), IsOptionChecked(OptionStripped), true, IsOptionChecked(OptionSimpleXMLVisio));
               } else {
                  foreach (BPMNElement element in ((BPMNObject) visioDocument.Diagram).ElementModel.Elements) {
                     foreach (PMShape shape in element.PMShapes) {
                        visioDocument.ObjectModelUpdater.UpdateGeometryOf1dShape(shape);
                     }
                  }
                  foreach (PMPage page in visioDocument.PMDrawing.PMPages) {
                     visioDocument.ObjectModelUpdater.UpdateTitleBlock(page);
                  }
                  outputProcessor.SaveXmlDiagramAs(visioDocument.Diagram, saveFileDialog.FileName, GetEncoding(), IsOptionChecked(OptionStripped), true, IsOptionChecked(OptionSimpleXMLVisio));
               }
               return true;
            } catch (Exception ex) {
               PMLogger.Instance.ErrorLog(GetType(), ex.Message);
               PMLogger.Instance.DebugLog(ex);
               ExceptionUtil.Instance.ShowException(this, ex);
            }
         }
         return false;
      }

      /// <summary>
      /// Writes one XML file per package diagram into the chosen folder. Only an exception gives
      /// false; cancelling the folder dialog or declining the overwrite prompt still returns true
      /// without writing.
      /// </summary>
      private bool ExportSimpleXMLPackage() {
         DialogResult result = folderBrowserDialog.ShowDialog(this);
         if (result == DialogResult.OK) {
            selectedPath = folderBrowserDialog.SelectedPath;
            try {
               SimpleXmlOutput outputProcessor = new SimpleXmlOutput();

               Hashtable files = new Hashtable();
               // Names come from the diagram name, with a counter appended for repeats. For three
               // diagrams named "A" the keys become A.xml, A1.xml and A2.xml: the loop increases
               // index until file + index + ".xml" is unused. The Hashtable gives no fixed order
               // for writing the files.
               foreach (BPMNDiagram diagram in implementationPackage.Diagrams) {
                  string file = selectedPath + IOPath.DirectorySeparatorChar + diagram.GetName();
                  if (files.Contains(file + ".xml")) {
                     int index = 1;
                     while (files.Contains(file + index + ".xml")) {
                        index++;
                     }
                     file = file + index;
                  }
                  files.Add(file + ".xml", diagram);
               }

               // Every planned file name is passed to CheckExistingFiles, which prompts only if
               // the list is non-empty.
               if (CheckExistingFiles(files.Keys, this)) {
                  foreach (string fileName in files.Keys) {
                     outputProcessor.SaveXmlDiagramAs((BPMNDiagram)files[fileName], fileName, GetEncoding(), IsOptionChecked(OptionStripped), true, IsOptionChecked(OptionSimpleXMLVisio));
                  }
               }
            } catch (Exception ex) {
               PMLogger.Instance.ErrorLog(GetType(), ex.Message);
               PMLogger.Instance.DebugLog(ex);
               ExceptionUtil.Instance.ShowException(this, ex);
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Runs in a fixed order: pool check, building BPELManager (with a wait cursor), validation,
      /// folder choice, then writing. A failed check, failed validation or cancelled dialog returns
      /// false before anything is written.
      /// </summary>
      private bool ExportBPEL() {
         if (implementationPackage == null || !implementationPackage.HasPools(false)) {
            MessageBox.Show(this, GetFormResourceString(ERROR_NO_POOL), GetFormResourceString(ERROR_EXPORT_FAILED), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
         }
         Cursor.Current = Cursors.WaitCursor;
         BPELManager bpelManager = new BPELManager(implementationPackage, implementationCollection, new RepositoryReferenceLoader());
         Cursor.Current = Cursors.Default;
         if (!ValidateImplementationPackage(ValidationGroup.BPEL, bpelManager)) {
            return false;
         }
         DialogResult result = folderBrowserDialog.ShowDialog(this);
         if (result == DialogResult.OK) {
            selectedPath = folderBrowserDialog.SelectedPath;
            try {
               // A null result means the analysis failed or the user declined to overwrite. That
               // still counts as success here and produces the empty-export warning through a
               // count of 0. The defaults warning is shown at most once, for the first process
               // that used defaults.
               ICollection bpelProcesses = ExportBPEL(bpelManager, folderBrowserDialog.SelectedPath);
               if (bpelProcesses != null) {
                  foreach (BPELProcess bpelProcess in bpelProcesses) {
                     if (bpelProcess.UsedDefaults) {
                        MessageBox.Show(this, GetFormResourceString(WARNING_BPEL_DEFAULTS_USED_TEXT), GetFormResourceString(WARNING_BPEL_DEFAULTS_USED_TITLE), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                     }
                  }
               }
               ShowExportCompleteMessage(this, bpelProcesses != null ? bpelProcesses.Count : 0);
               return true;
            } catch (Exception ex) {
               PMLogger.Instance.ErrorLog(GetType(), ex.Message);
               PMLogger.Instance.DebugLog(ex);
               ExceptionUtil.Instance.ShowException(this, ex);
            }
         }
         return false;
      }

      /// <summary>
      /// Writing needs both a successful analysis and overwrite confirmation for the files the
      /// manager predicts. The predicted names depend on the two Oracle options, which are passed
      /// again to the export itself.
      /// </summary>
      private ICollection ExportBPEL(BPELManager bpelManager, string path) {
         if (bpelManager.SuccessfulAnalyses && CheckExistingFiles(bpelManager.ExistingFiles(path, IsOptionChecked(OptionOracleSupport), IsOptionChecked(OptionOracleSupportNewer)), this)) {
            return bpelManager.ExportBPELDocuments(path, GetEncoding(), wsdlSuite, IsOptionChecked(OptionOracleSupport), IsOptionChecked(OptionOracleSupportNewer), IsOptionChecked(OptionExportKPIs));
         }
         return null;
      }

      /// <summary>
      /// XPDL 1.0 export. Pools are counted without empty ones, and an optional template document
      /// is loaded before validation. The manager is built with the negated Carnot option. The
      /// default file name is the package name made file-safe, plus ".xpdl".
      /// </summary>
      private bool ExportXPDL10() {
         if (implementationPackage == null || !implementationPackage.HasPools(false)) {
            MessageBox.Show(this, GetFormResourceString(ERROR_XPDL_NOTHING_TO_EXPORT), GetFormResourceString(ERROR_EXPORT_FAILED), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
         }

         PelvoLin.ProcessModeler.Interchange.XPDL.XPDLDocument xpdlTemplate = null;
         if (IsOptionChecked(OptionXPDLTemplate)) {
            try {
               FileReference fileReference = fileReferenceControl.FileReference;
               String filename;
               // A repository template is first copied to a temporary file. A null result is
               // turned into a RepositoryException, so it takes the same path as a load error:
               // logged, shown as a template-load error, and the export returns false.
               if (fileReference.IsRepositoryReference) {
                  filename = fileReference.GetTemporaryRepositoryFile();
                  if (filename == null) {
                          PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
                          throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
                  }
               } else {
                  filename = fileReference.FileSystemRef;
               }
               xpdlTemplate = new PelvoLin.ProcessModeler.Interchange.XPDL.XPDLDocument();
               xpdlTemplate.Load(filename);
            } catch(Exception e) {
               PMLogger.Instance.ErrorLog(e.Message);
               PMLogger.Instance.ErrorLog(GetFormResourceString(ERROR_XPDL_TEMPLATE_LOAD));
               PMLogger.Instance.DebugLog(e);
               ExceptionUtil.Instance.ShowException(this, new PmException(e.Message, GetFormResourceString(ERROR_XPDL_TEMPLATE_LOAD)));
               return false;
            }
         }

         Cursor.Current = Cursors.WaitCursor;
         PelvoLin.ProcessModeler.Interchange.XPDL.XPDLManager xpdlManager = new PelvoLin.ProcessModeler.Interchange.XPDL.XPDLManager(implementationPackage, !IsOptionChecked(OptionCarnotSupport), implementationCollection, new RepositoryReferenceLoader());
         Cursor.Current = Cursors.Default;
         if (!ValidateImplementationPackage(ValidationGroup.XPDL, xpdlManager)) {
            return false;
         }

         saveFileDialog.FileName = FileManagement.MakeValidFileName(implementationPackage.Name) + ".xpdl";
         saveFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xpdl") + "|*.xpdl";
         DialogResult result = saveFileDialog.ShowDialog(this);
         if (result == DialogResult.OK) {
            selectedPath = IOPath.GetDirectoryName(saveFileDialog.FileName);
            try {
               bool extAttrSelected = IsOptionChecked(OptionExtAttr);
               // ManualMerge is attached only for the duration of the export call, so conflicts
               // the manager cannot resolve are asked of the user through this form. If the user
               // cancels, ManualMerge throws and the catch below reports it and returns false. The
               // pool count in the completion message counts non-empty pools only.
               ManualXmlMergeEventHandler manualMergeHandler = new ManualXmlMergeEventHandler(ManualMerge);
               xpdlManager.ManualMerge += manualMergeHandler;
               xpdlManager.ExportXpdlDocument(saveFileDialog.FileName, GetEncoding(), extAttrSelected && IsOptionChecked(OptionExtAttrBPMN), extAttrSelected && IsOptionChecked(OptionExtAttrSDA), extAttrSelected && IsOptionChecked(OptionExtAttrUDA), IsOptionChecked(OptionCarnotSupport), IsOptionChecked(OptionCarnotChangeOrientation), xpdlTemplate);
               xpdlManager.ManualMerge -= manualMergeHandler;
               ShowExportCompleteMessage(this, implementationPackage.GetPools(false).Count);
               return true;
            } catch (Exception ex) {
               PMLogger.Instance.ErrorLog(GetType(), ex.Message);
               PMLogger.Instance.DebugLog(ex);
               ExceptionUtil.Instance.ShowException(this, ex);
            }
         }
         return false;
      }

      /// <summary>
      /// Same flow as ExportXPDL10, but the export-empty-pools option is used consistently in the
      /// pool check, the manager constructor and the count in the completion message. For example,
      /// a package whose only pool is empty passes the check only with that option checked.
      /// </summary>
      private bool ExportXPDL20() {
         if (implementationPackage == null || !implementationPackage.HasPools(IsOptionChecked(OptionExportEmptyPools))) {
            MessageBox.Show(this, GetFormResourceString(ERROR_XPDL_NOTHING_TO_EXPORT), GetFormResourceString(ERROR_EXPORT_FAILED), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
         }
         
         PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLDocument xpdlTemplate = null;
         if (IsOptionChecked(OptionXPDLTemplate)) {
            try {
               FileReference fileReference = fileReferenceControl.FileReference;
               String filename;
               if (fileReference.IsRepositoryReference) {
                  filename = fileReference.GetTemporaryRepositoryFile();
                  if (filename == null) {
                     PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
                     throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
                  }
               } else {
                  filename = fileReference.FileSystemRef;
               }
               xpdlTemplate = new PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLDocument();
               xpdlTemplate.Load(filename);
            } catch(Exception e) {
               PMLogger.Instance.ErrorLog(e.Message);
               PMLogger.Instance.ErrorLog(GetFormResourceString(ERROR_XPDL_TEMPLATE_LOAD));
               PMLogger.Instance.DebugLog(e);
               ExceptionUtil.Instance.ShowException(this, new PmException(e.Message, GetFormResourceString(ERROR_XPDL_TEMPLATE_LOAD)));
               return false;
            }
         }

         Cursor.Current = Cursors.WaitCursor;
         PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager xpdlManager = new PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager(implementationPackage, IsOptionChecked(OptionExportEmptyPools), implementationCollection, new RepositoryReferenceLoader());
         Cursor.Current = Cursors.Default;
         if (!ValidateImplementationPackage(ValidationGroup.XPDL20, xpdlManager)) {
            return false;
         }

         saveFileDialog.FileName = FileManagement.MakeValidFileName(implementationPackage.Name) + ".xpdl";
         saveFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xpdl") + "|*.xpdl";
         DialogResult result = saveFileDialog.ShowDialog(this);
         if (result == DialogResult.OK) {
            selectedPath = IOPath.GetDirectoryName(saveFileDialog.FileName);
            try {
               bool extAttrSelected = IsOptionChecked(OptionExtAttr);
               ManualXmlMergeEventHandler manualMergeHandler = new ManualXmlMergeEventHandler(ManualMerge);
               xpdlManager.ManualMerge += manualMergeHandler;
               // The last two flags are the Fujitsu option and the vanilla-coordinate option;
               // IsOptionChecked returns false for any id that the selected item holds no node
               // for.
               xpdlManager.ExportXpdlDocument(saveFileDialog.FileName, GetEncoding(), extAttrSelected && IsOptionChecked(OptionExtAttrBPMN), extAttrSelected && IsOptionChecked(OptionExtAttrSDA), extAttrSelected && IsOptionChecked(OptionExtAttrUDA), IsOptionChecked(OptionFujitsuSupport), IsOptionChecked(OptionExportVanillaCoordinateInfo), xpdlTemplate);
               xpdlManager.ManualMerge -= manualMergeHandler;
               ShowExportCompleteMessage(this, implementationPackage.GetPools(IsOptionChecked(OptionExportEmptyPools)).Count);
               return true;
            } catch (Exception ex) {
                  PMLogger.Instance.Log(ex);
                  ExceptionUtil.Instance.ShowException(this, ex);
            }
         }
         return false;
      }

      /// <summary>
      /// Follows the BPEL flow: pool check, manager with validation, folder choice, then writing
      /// through the helper. A null collection from the helper reports an empty export but still
      /// returns true.
      /// </summary>
      private bool ExportXLANGS() {
         if (implementationPackage == null || !implementationPackage.HasPools(false)) {
            MessageBox.Show(this, GetFormResourceString(ERROR_NO_POOL), GetFormResourceString(ERROR_EXPORT_FAILED), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
         }
         Cursor.Current = Cursors.WaitCursor;
         XLANGSManager xlangsManager = new XLANGSManager(implementationPackage, implementationCollection, new RepositoryReferenceLoader());
         Cursor.Current = Cursors.Default;
         if (!ValidateImplementationPackage(ValidationGroup.XLANGS, xlangsManager)) {
            return false;
         }
         DialogResult result = folderBrowserDialog.ShowDialog(this);
         if (result == DialogResult.OK) {
            selectedPath = folderBrowserDialog.SelectedPath;
            try {
               ICollection xlangsDocuments = ExportXLANGS(xlangsManager, folderBrowserDialog.SelectedPath);
               ShowExportCompleteMessage(this, xlangsDocuments != null ? xlangsDocuments.Count : 0);
               return true;
            } catch (Exception ex) {
               PMLogger.Instance.ErrorLog(GetType(), ex.Message);
               PMLogger.Instance.DebugLog(ex);
               ExceptionUtil.Instance.ShowException(this, ex);
            }
         }
         return false;
      }

      /// <summary>
      /// As for BPEL, the manager predicts the files for the chosen BAM option, and nothing is
      /// written unless the analysis succeeded and any overwrite was confirmed.
      /// </summary>
      private ICollection ExportXLANGS(XLANGSManager xlangsManager, string path) {
         if (xlangsManager.SuccessfulAnalyses && CheckExistingFiles(xlangsManager.ExistingFiles(path, IsOptionChecked(OptionExportBAMDefinition)), this)) {
            return xlangsManager.ExportXLANGSDocuments(path, GetEncoding(), IsOptionChecked(OptionExportBAMDefinition));
         }
         return null;
      }

      #region ManualMerge
      /// <summary>
      /// Callback for the XPDL managers: lists the candidates for the named element and returns the
      /// index the user picks. Any result other than OK logs a cancel message and throws
      /// PmException, which aborts the running XPDL export.
      /// </summary>
      public int ManualMerge(ICollection xmlMergeItems, string element) {
         MessageListForm messageList = new MessageListForm();
         messageList.Init(GetFormResourceString(MANUAL_MERGE_CAPTION), string.Format(GetFormResourceString(MANUAL_MERGE_INTRO), element), true, xmlMergeItems);
         if (messageList.ShowDialog() == DialogResult.OK) {
            return messageList.SelectedIndex;
         }
         PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.export.canceled"));
                    throw new PmException(CoreResourceHelper.Instance.GetStringValue("pmr.error.export.canceled"));
      }
      #endregion ManualMerge

      /// <summary>
      /// For a diagram the layout shapes of every page are sent to the back before saving, which
      /// changes the open drawing. Repository data is exported as a package and a document as a
      /// diagram, both with the propagate option. With neither source, or on an exception, the
      /// result is false.
      /// </summary>
      private bool ExportHTML() {
         try {
            if (visioDocument != null) {
               // make shapes appear in the background to improve automatic layout
               foreach (PMPage page in (IEnumerable)visioDocument.PMDrawing.PMPages) {
                  ArrayList shapes = page.GetShapesForLayouting();
                  foreach (PMShape shape in shapes) {
                     ((IVShape)shape.Shape).SendToBack();
                  }
               }
            }
            SaveAsWebPage saveAsWeb = new SaveAsWebPage(GetEncoding());
            if (IsRepositoryPackageExport) {
               return saveAsWeb.ExportPackage(this, repositoryPackageData, IsOptionChecked(OptionPropagate));
            } else if (visioDocument != null) {
               return saveAsWeb.ExportDiagram(visioDocument, IsOptionChecked(OptionPropagate));
            }
         } catch (Exception ex) {
            PMLogger.Instance.ErrorLog(GetType(), ex.Message);
            PMLogger.Instance.DebugLog(ex);
            ExceptionUtil.Instance.ShowException(this, ex);
         }
         return false;
      }

      /// <summary>
      /// Always reports success; any exception from RCMExport propagates to the catch in Export.
      /// </summary>
      private bool ExportSoxRCM() {
         RCMExport.Export(implementationPackage, true);
         return true;
      }

      /// <summary>
      /// Returns true even when there is no document and nothing is created.
      /// </summary>
      private bool ExportSoxWorkDesc() {
         if (visioDocument != null) {
            visioDocument.DocumentationHelper.CreateWorkDescription(implementationPackage, true);
         }
         return true;
      }
      #endregion Export Methods

      #region UpdateControls
      /// <summary>
      /// Called on every format change. It rebuilds the option tree from the selected item, shows
      /// the template picker only for an XPDL format with the template option checked, and hides
      /// the encoding controls for both SOX formats.
      /// </summary>
      private void UpdateControls() {
         if (exportComboBox.SelectedItem is OptionItemProvider) {
            boolOptionTreeView.AddOptions((OptionItemProvider)exportComboBox.SelectedItem);
         } else {
            boolOptionTreeView.ClearOptions();
         }
         UpdateFileReferenceControl((IsXPDL10Export() || IsXPDL20Export()) && IsOptionChecked(OptionXPDLTemplate));
         UpdateEncodingControls(!IsSoxRCMExport() && !IsSoxWorkDescExport());
      }

      /// <summary>
      /// With nothing selected in the combo, every option reads as unchecked, and CheckOption below
      /// does nothing.
      /// </summary>
      private bool IsOptionChecked(int optionId)  {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).IsOptionChecked(optionId);
      }

      private void CheckOption(int optionId, bool check) {
         if (exportComboBox.SelectedItem is ExportItem) {
            ((ExportItem)exportComboBox.SelectedItem).CheckOption(optionId, check);
         }
      }
      #endregion UpdateControls

      #region EventHandling
      /// <summary>
      /// Setting DialogResult closes a modal form, so the dialog closes after every click: with
      /// Abort when nothing is selected or the export fails, and with OK on success.
      /// ExportForm_Closing then saves the settings in either case.
      /// </summary>
      private void buttonExport_Click(object sender, EventArgs e) {
         this.DialogResult = DialogResult.Abort;
         if (exportComboBox.SelectedItem is ExportItem && Export()) {
            this.DialogResult = DialogResult.OK;
         }
      }

      /// <summary>
      /// The package is always rebuilt from its source at the time of the click, so changes to the
      /// diagram made while the dialog is open are included. Repository WSDLs are loaded only for
      /// BPEL. A false setup result stops before dispatch, and any exception is logged and shown
      /// with the result left as it was.
      /// </summary>
      private bool Export() {
         bool result = false;
         if (exportComboBox.SelectedItem is ExportItem) {
            try {
               if (IsRepositoryPackageExport) {
						result = InitPackageFromRepositoryPackageData(this, IsBPELExport());
               } else { 
                  result = InitPackageFromCurrentDiagram();
               }
               if (!result) {
                  return result;
               }
               if (IsSimpleXmlExport()) {
                  result = ExportSimpleXML();
               } else if (IsBPELExport()) {
                  result = ExportBPEL();
               } else if (IsXPDL10Export()) {
                  result = ExportXPDL10();
               } else if (IsXPDL20Export()) {
                  result = ExportXPDL20();
               } else if (IsXLANGSExport()) {
                  result = ExportXLANGS();
               } else if (IsHTMLExport()) {
                  result = ExportHTML();
               } else if (IsSoxRCMExport()) {
                  result = ExportSoxRCM();
               } else if (IsSoxWorkDescExport()) {
                  result = ExportSoxWorkDesc();
               }
               // Only the four implementation formats have follow-up steps. A repository export
               // updates the package's implementation state when that option is checked. A diagram
               // export marks the Visio document as unsaved and rebuilds the repository menu and
               // toolbar.
               if (result) {
                  if (IsBPELExport() || IsXPDL10Export() || IsXPDL20Export() || IsXLANGSExport()) {
                     if (IsRepositoryPackageExport) {
                        if (IsOptionChecked(OptionExportState)) {
                           repositoryPackage.UpdateImplementationState();
                        }
                     } else if (visioDocument != null) {
                        visioDocument.Document.Saved = false;
                        VisioMenu.Instance.CreateRepositoryMainMenuAndToolbar();
                     }
                  }
               }
            } catch (Exception ex) {
               PMLogger.Instance.ErrorLog(GetType(), ex.Message);
               PMLogger.Instance.DebugLog(ex);
               ExceptionUtil.Instance.ShowException(this, ex);
            }
         }
         return result;
      }

      private bool IsSimpleXmlExport() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.SimpleXml;
      }

      private bool IsBPELExport() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.BPEL;
      }

      private bool IsXPDL10Export() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.XPDL10;
      }

      private bool IsXPDL20Export() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.XPDL20;
      }

      private bool IsXLANGSExport() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.XLANGS;
      }

      private bool IsHTMLExport() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.HTML;
      }

      private bool IsSoxRCMExport() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.SoxRCM;
      }

      private bool IsSoxWorkDescExport() {
         return exportComboBox.SelectedItem is ExportItem && ((ExportItem)exportComboBox.SelectedItem).Technologie == ExportItem.ExportTechnologie.SoxWorkDesc;
      }

      /// <summary>
      /// Index 0 gives Encoding.Default, the system's default code page; 1 gives UTF-8 with a byte
      /// order mark; any other index gives UTF-8 without one. The order must match the three
      /// encoding entries built in InitializeComponent.
      /// </summary>
      private Encoding GetEncoding() {
         if (encodingComboBox.SelectedIndex == 0) {
            return Encoding.Default;
         } else if (encodingComboBox.SelectedIndex == 1) {
            return new UTF8Encoding(true);
         } else {
            return new UTF8Encoding(false);
         }
      }

      private void exportComboBox_SelectedIndexChanged(object sender, EventArgs e) {
         UpdateControls();
      }

      /// <summary>
      /// Saves the state that RestoreSettings reads. With no format selected, the format is reset
      /// to None and the saved option states are cleared, so the next dialog picks its default
      /// again. The current template reference is stored even when empty, and RestoreSettings then
      /// ignores it.
      /// </summary>
      private void ExportForm_Closing(object sender, CancelEventArgs e) {
         selectedEncodingIndex = encodingComboBox.SelectedIndex;
         if (exportComboBox.SelectedItem is ExportItem) {
            selectedExportTechnologie = ((ExportItem)exportComboBox.SelectedItem).Technologie;
            optionCheckStates = ((ExportItem) exportComboBox.SelectedItem).GetOptionCheckStates();
         } else {
            selectedExportTechnologie = ExportItem.ExportTechnologie.None;
            optionCheckStates.Clear();
         }
         xpdlTemplate = fileReferenceControl.FileReference;
      }

      private void buttonHelp_Click(object sender, EventArgs e) {
         VisioDocumentHelper.ShowHelpTopic(22300);
      }
      #endregion EventHandling

      #region Helper Methods
      /// <summary>
      /// 1. Create an ImplementationValidator, which will contain ValidationViolations
      /// 2. Validate ImplementationManager with ImplementationValidator for the given ValidationGroup
      /// 3. Validate each BPMNObject with ImplementationValidator
      /// 4. Display ValidationViolations
      /// </summary>
      /// <param name="validationGroup">is used to select the validation rules for the export</param>
      /// <param name="implementationManager">is used to create the ImplementationValidator and validate the BPMNObjects</param>
      /// <returns>true, if no violations occurred</returns>
      private bool ValidateImplementationPackage(ValidationGroup validationGroup, ImplementationManager implementationManager) {
         // The registry returns the objects checked for this validation group. Only violations of
         // Error severity block the export; objects with none, or no objects at all, give true.
         ICollection validatableObjects = ValidatorRegistry.CreateAll(wsdlSuite, UserView.Instance).ValidateForExport(validationGroup, implementationManager);
         if (validatableObjects.Count > 0) {
            ArrayList violations = new ArrayList();
            foreach(BPMNObject validatableObject in validatableObjects) {
               ICollection viols = validatableObject.GetViolationsCollection(Core.Validation.SyntaxViolation.TSeverity.Error);
               if (viols.Count > 0) {
                  violations.AddRange(viols);
                  // For repository exports an element with errors gets its own diagram recorded in
                  // ExportDiagramRef, if that is not set yet. Diagram exports instead get a
                  // description built from the selected item's text, while repository exports pass
                  // null.
                  if (IsRepositoryPackageExport && validatableObject is BPMNElement && ((BPMNElement) validatableObject).ExportDiagramRef==null) {
                     ((BPMNElement) validatableObject).ExportDiagramRef = validatableObject.ElementModel.Diagram;
                  }
               }
            }
            if (violations.Count > 0) {
               string errorDescription = null;
               if (!IsRepositoryPackageExport) {
                  errorDescription = String.Format(GetFormResourceString(ERROR_VALIDATION), exportComboBox.SelectedItem.ToString(), exportComboBox.SelectedItem.ToString());
               }
               ViolationListForm errorList = new ViolationListForm(visioDocument, 
                                                                   new ViolationProvider (ViolationProviderType.Export, violations, GetFormResourceString(ERROR_EXPORT_FAILED), errorDescription));
               errorList.ShowDialog(this);
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Only two option groups have side effects: the template option shows or hides the file
      /// picker, and any Oracle option keeps the newer and older variants consistent.
      /// </summary>
      private void boolOptionTreeView_OptionChanged(int optionId, bool selected) {
         if (optionId == OptionXPDLTemplate) {
            UpdateFileReferenceControl(selected);
         } else if (optionId==OptionOracleSupport || optionId==OptionOracleSupportOlder || optionId==OptionOracleSupportNewer) {
            UpdateOracleOptions(optionId);
         }
      }

      private void UpdateEncodingControls(bool visible) {
         this.encodingComboBox.Visible = visible;
         this.labelEncoding.Visible = visible;
      }

      /// <summary>
      /// The guard keeps the height changes in UpdateFileReferenceControl() from stacking. Without
      /// it, two "visible" events in a row would grow the form and shrink the tree view twice.
      /// </summary>
      private void UpdateFileReferenceControl(bool visible) {
         if (fileReferenceControlVisible != visible) {
            fileReferenceControlVisible = visible;
            UpdateFileReferenceControl();
         }
      }

      /// <summary>
      /// Moves the control's height between the form and the option tree so the tree fills the
      /// space when the picker is hidden. For a 40-pixel control, showing it makes the form 40
      /// taller and the tree 40 shorter, and hiding it reverses this.
      /// </summary>
      private void UpdateFileReferenceControl() {
         if (fileReferenceControlVisible) {
            this.Height += fileReferenceControl.Height;
            boolOptionTreeView.Height -= fileReferenceControl.Height;
         } else {
            this.Height -= fileReferenceControl.Height;
            boolOptionTreeView.Height += fileReferenceControl.Height;
         }
         fileReferenceControl.Visible = fileReferenceControlVisible;
      }

      /// <summary>
      /// Check for existing files.
      /// </summary>
      /// <param name="existingFiles">is the collection of files to check</param>
      /// <param name="callingControl">is the control requesting to check the files</param>
      private bool CheckExistingFiles(ICollection existingFiles, Control callingControl) {
         // An empty list means no conflicts, and the method returns true without asking. Otherwise
         // the files are listed one per line in a Yes/No warning whose caption is the form's
         // title, and only Yes returns true.
         if (existingFiles.Count == 0) {
            return true;
         }
         string files = String.Empty;
         foreach (string file in existingFiles) {
            files += file + Environment.NewLine;
         }
         return MessageBox.Show(callingControl, string.Format(GetFormResourceString(WARNING_FILES_EXIST), files), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
      }

      /// <summary>
      /// Public and static so other callers can reuse it. A positive count is formatted into the
      /// completion message; zero, including the cases where an export wrote nothing, shows a
      /// warning instead.
      /// </summary>
      public static void ShowExportCompleteMessage(Control callingControl, int exportedProcessesCount) {
         if (exportedProcessesCount > 0) {
            MessageBox.Show(callingControl, String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.export.complete"), exportedProcessesCount), CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.export"));
         } else {
            MessageBox.Show(callingControl, CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.export.empty"), CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.export"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
         }
      }

      /// <summary>
      /// The first branch applies whenever Oracle support is on with neither variant checked,
      /// whichever option changed, and checks the newer variant. Otherwise, if both variants end up
      /// checked, the one not just changed is cleared. For example, checking older while newer is
      /// on clears newer.
      /// </summary>
      private void UpdateOracleOptions(int optionId) {
         if (IsOptionChecked(OptionOracleSupport) && !IsOptionChecked(OptionOracleSupportNewer) && !IsOptionChecked(OptionOracleSupportOlder)) {
            // set Oracle 10 support by default
            CheckOption(OptionOracleSupportNewer, true);
         } else if (optionId == OptionOracleSupportNewer && IsOptionChecked(OptionOracleSupportNewer) && IsOptionChecked(OptionOracleSupportOlder)) {
            CheckOption(OptionOracleSupportOlder, false);
         } else if (optionId == OptionOracleSupportOlder && IsOptionChecked(OptionOracleSupportNewer) && IsOptionChecked(OptionOracleSupportOlder)) {
            CheckOption(OptionOracleSupportNewer, false);
         }
      }
      #endregion Helper Methods

      #region Nested type ExportItem
      /// <summary>
      /// Combo box entry that pairs a format with its localized text, which ToString supplies to
      /// the combo box. Its option nodes, check queries and saved check states come from the
      /// OptionItemProvider base, and the option tree view reads them through that base.
      /// </summary>
      private class ExportItem : OptionItemProvider {
         public enum ExportTechnologie {
            /// <summary>
            /// None means no remembered or chosen format, and it makes ShowDialog and
            /// RestoreSettings choose a default.
            /// </summary>
            None,
            SimpleXml,
            BPEL,
            XPDL10, 
            XPDL20, 
            HTML, 
            XLANGS, 
            SoxRCM,
            SoxWorkDesc
         }

         private ExportTechnologie exportTechnologie;
         private string text;

         public ExportItem(ExportTechnologie exportTechnologie, string text) {
            this.exportTechnologie = exportTechnologie;
            this.text = text;
         }

         public ExportTechnologie Technologie {
            get { return exportTechnologie; }
         }

         public override string ToString() {
            return text;
         }
      }
      #endregion Nested type ExportItem
   }
}
