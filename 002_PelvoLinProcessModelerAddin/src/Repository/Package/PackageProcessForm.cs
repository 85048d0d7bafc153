/*
 * Shows a search dialog over repository documents and turns the matches into tree nodes whose
 * process data the caller reads back. The user sets filters, picks a folder with the browse dialog
 * or by typing its full path, and runs the search with the Search button or Enter in a text box.
 * selectedFolderId holds the folder state shared by these steps, and Int32.MaxValue in it stands
 * for all folders. UpdateControls runs after each folder change and enables Search only when the
 * folder grants the Open permission. After OK closes the dialog, GetProcessDatas gathers the data
 * from the tree.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.Exceptions;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Repository.Package 
{
   public class PackageProcessForm : System.Windows.Forms.Form, ILocalizableForm
   {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Button buttonCancel;
      private System.Windows.Forms.Button buttonHelp;
      private System.Windows.Forms.Button buttonOK;
      private System.Windows.Forms.ToolTip toolTip;
      private System.Windows.Forms.TreeView treeView;
      private System.Windows.Forms.GroupBox groupBoxSearchOptions;
      private System.Windows.Forms.TextBox textBoxKeywords;
      private System.Windows.Forms.TextBox textBoxAuthor;
      private System.Windows.Forms.TextBox textBoxFilename;
      private System.Windows.Forms.TextBox textBoxFolder;
      private System.Windows.Forms.CheckBox checkBoxRecursiveFolder;
      private System.Windows.Forms.Button buttonBrowseFolder;
      private System.Windows.Forms.Label labelFolder;
      private System.Windows.Forms.Label labelFilename;
      private System.Windows.Forms.Label labelAuthor;
      private System.Windows.Forms.Label labelKeywords;
      private System.Windows.Forms.Label labelName;
      private System.Windows.Forms.CheckBox checkBoxIncludeHistory;
      private System.Windows.Forms.Button buttonSearch;
      private System.Windows.Forms.Label labelCreationDate;
      private System.Windows.Forms.Label labelVersion;
      private System.Windows.Forms.Label labelModifiedDate;
      private System.Windows.Forms.Label labelRevision;
      private System.Windows.Forms.TextBox textBoxVersion;
      private System.Windows.Forms.DateTimePicker dateTimePickerModifiedDate;
      private System.Windows.Forms.DateTimePicker dateTimePickerCreationDate;
      private System.Windows.Forms.GroupBox groupBox1;
      private System.Windows.Forms.Panel panel3;
      private System.Windows.Forms.TextBox textBoxName;
      private System.Windows.Forms.TextBox textBoxFromRevision;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.TextBox textBoxToRevision;
      private System.Windows.Forms.ImageList imageList;

      /// <summary>
      /// Int32.MaxValue means no single folder: searchItems sets it when the folder box is empty,
      /// and Folder.GetFolderIdFromFullName returns it for an unknown path.
      /// </summary>
      private int selectedFolderId=Int32.MaxValue;

      public PackageProcessForm(int initialFolderId)
      {

         // This call is required by the Windows Form Designer.
         InitializeComponent();
         // Handle Edition-Sensitivity
         IconHelper.Instance.HandleEditionSensitivity(this);

         // Localize the resources
         FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

         // The id is stored before the lookup, so a failed GetFolder still leaves the requested
         // folder selected; only the text box stays empty.
         selectedFolderId=initialFolderId;
         try
         {
            textBoxFolder.Text=FolderData.GetFolder(initialFolderId).FullName;
         }
         catch (Exception ex)
         {
            PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
            PMLogger.Instance.DebugLog(ex);
            ExceptionUtil.Instance.ShowException(ex);
         }

         // Sets the Search button's state for the initial folder.
         UpdateControls();
      }

      /// <summary>
      /// The base filename from whose properties the dialog resource name is derived. 
      /// </summary>      
      /// <remarks>
      /// The resource manager will search for resources with the following names:
      /// 1) de-DE: <ResourceManagerBaseName>.de-DE
      /// 2) de:    <ResourceManagerBaseName>.de
      /// 
      /// If the fallback is used, the language portion of the locale name will be changed to the fallback language.
      /// </remarks>
      public string ResourceManagerBaseName
      {
         get
         {
            // The form's localized strings are found by this fixed base name, so it must match the
            // embedded resource.
            return "PelvoLin.ProcessModeler.Addin.Repository.Package.Resources.PackageProcessForm";
         }
      }


      /// <summary>
      /// Reflection property to get the private field components.
      /// </summary>
      public IContainer Components
      {
         get{ return components;}
      }


      #region Reflection Interface

      /// <summary>
      /// Only top-level nodes that are PackageTreeNode are asked for data, and each appends to the
      /// same list passed by ref. An empty tree gives an empty collection.
      /// </summary>
      public ICollection GetProcessDatas()
      {
         ArrayList processDataList=new ArrayList();
         foreach (TreeNode node in treeView.Nodes)
         {
            if (node is PackageTreeNode)
            {
               ((PackageTreeNode)node).AddProcessDatas(ref processDataList);
            }
         }

         return processDataList;
      }
      #endregion



      #region Windows Form Designer generated code
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         // The container owns the tooltip and the image list, so disposing it frees both.
         if( disposing )
         {
            if (components != null) 
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }


      /// <summary>
      /// Designer-generated; most texts and layout come from the resource file through
      /// ApplyResources.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageProcessForm));
         this.buttonCancel = new System.Windows.Forms.Button();
         this.buttonHelp = new System.Windows.Forms.Button();
         this.buttonOK = new System.Windows.Forms.Button();
         this.panel3 = new System.Windows.Forms.Panel();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.treeView = new System.Windows.Forms.TreeView();
         this.imageList = new System.Windows.Forms.ImageList(this.components);
         this.textBoxToRevision = new System.Windows.Forms.TextBox();
         this.textBoxName = new System.Windows.Forms.TextBox();
         this.textBoxKeywords = new System.Windows.Forms.TextBox();
         this.textBoxAuthor = new System.Windows.Forms.TextBox();
         this.textBoxFilename = new System.Windows.Forms.TextBox();
         this.textBoxFolder = new System.Windows.Forms.TextBox();
         this.checkBoxRecursiveFolder = new System.Windows.Forms.CheckBox();
         this.buttonBrowseFolder = new System.Windows.Forms.Button();
         this.checkBoxIncludeHistory = new System.Windows.Forms.CheckBox();
         this.buttonSearch = new System.Windows.Forms.Button();
         this.textBoxVersion = new System.Windows.Forms.TextBox();
         this.textBoxFromRevision = new System.Windows.Forms.TextBox();
         this.dateTimePickerModifiedDate = new System.Windows.Forms.DateTimePicker();
         this.dateTimePickerCreationDate = new System.Windows.Forms.DateTimePicker();
         this.groupBoxSearchOptions = new System.Windows.Forms.GroupBox();
         this.label1 = new System.Windows.Forms.Label();
         this.labelFolder = new System.Windows.Forms.Label();
         this.labelFilename = new System.Windows.Forms.Label();
         this.labelAuthor = new System.Windows.Forms.Label();
         this.labelKeywords = new System.Windows.Forms.Label();
         this.labelName = new System.Windows.Forms.Label();
         this.labelCreationDate = new System.Windows.Forms.Label();
         this.labelVersion = new System.Windows.Forms.Label();
         this.labelModifiedDate = new System.Windows.Forms.Label();
         this.labelRevision = new System.Windows.Forms.Label();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.groupBoxSearchOptions.SuspendLayout();
         this.groupBox1.SuspendLayout();
         this.SuspendLayout();
         // 
         // buttonCancel
         // 
         this.buttonCancel.AccessibleDescription = null;
         this.buttonCancel.AccessibleName = null;
         resources.ApplyResources(this.buttonCancel, "buttonCancel");
         this.buttonCancel.BackgroundImage = null;
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.Font = null;
         this.buttonCancel.Name = "buttonCancel";
         this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
         // 
         // buttonHelp
         // 
         this.buttonHelp.AccessibleDescription = null;
         this.buttonHelp.AccessibleName = null;
         resources.ApplyResources(this.buttonHelp, "buttonHelp");
         this.buttonHelp.BackgroundImage = null;
         this.buttonHelp.Font = null;
         this.buttonHelp.Name = "buttonHelp";
         this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
         this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
         // 
         // buttonOK
         // 
         this.buttonOK.AccessibleDescription = null;
         this.buttonOK.AccessibleName = null;
         resources.ApplyResources(this.buttonOK, "buttonOK");
         this.buttonOK.BackgroundImage = null;
         this.buttonOK.Font = null;
         this.buttonOK.Name = "buttonOK";
         this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
         this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
         // 
         // panel3
         // 
         this.panel3.AccessibleDescription = null;
         this.panel3.AccessibleName = null;
         resources.ApplyResources(this.panel3, "panel3");
         this.panel3.BackgroundImage = null;
         this.panel3.Font = null;
         this.panel3.Name = "panel3";
         this.toolTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
         // 
         // treeView
         // 
         this.treeView.AccessibleDescription = null;
         this.treeView.AccessibleName = null;
         resources.ApplyResources(this.treeView, "treeView");
         this.treeView.BackgroundImage = null;
         this.treeView.Font = null;
         this.treeView.ImageList = this.imageList;
         this.treeView.ItemHeight = 16;
         this.treeView.Name = "treeView";
         this.treeView.Sorted = true;
         this.toolTip.SetToolTip(this.treeView, resources.GetString("treeView.ToolTip"));
         this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
         this.treeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
         // 
         // imageList
         // 
         this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
         this.imageList.TransparentColor = System.Drawing.Color.Transparent;
         this.imageList.Images.SetKeyName(0, "");
         this.imageList.Images.SetKeyName(1, "");
         this.imageList.Images.SetKeyName(2, "");
         this.imageList.Images.SetKeyName(3, "");
         // 
         // textBoxToRevision
         // 
         this.textBoxToRevision.AccessibleDescription = null;
         this.textBoxToRevision.AccessibleName = null;
         resources.ApplyResources(this.textBoxToRevision, "textBoxToRevision");
         this.textBoxToRevision.BackgroundImage = null;
         this.textBoxToRevision.Font = null;
         this.textBoxToRevision.Name = "textBoxToRevision";
         this.toolTip.SetToolTip(this.textBoxToRevision, resources.GetString("textBoxToRevision.ToolTip"));
         this.textBoxToRevision.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRevision_KeyPress);
         this.textBoxToRevision.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // textBoxName
         // 
         this.textBoxName.AccessibleDescription = null;
         this.textBoxName.AccessibleName = null;
         resources.ApplyResources(this.textBoxName, "textBoxName");
         this.textBoxName.BackgroundImage = null;
         this.textBoxName.Font = null;
         this.textBoxName.Name = "textBoxName";
         this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
         this.textBoxName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // textBoxKeywords
         // 
         this.textBoxKeywords.AccessibleDescription = null;
         this.textBoxKeywords.AccessibleName = null;
         resources.ApplyResources(this.textBoxKeywords, "textBoxKeywords");
         this.textBoxKeywords.BackgroundImage = null;
         this.textBoxKeywords.Font = null;
         this.textBoxKeywords.Name = "textBoxKeywords";
         this.toolTip.SetToolTip(this.textBoxKeywords, resources.GetString("textBoxKeywords.ToolTip"));
         this.textBoxKeywords.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // textBoxAuthor
         // 
         this.textBoxAuthor.AccessibleDescription = null;
         this.textBoxAuthor.AccessibleName = null;
         resources.ApplyResources(this.textBoxAuthor, "textBoxAuthor");
         this.textBoxAuthor.BackgroundImage = null;
         this.textBoxAuthor.Font = null;
         this.textBoxAuthor.Name = "textBoxAuthor";
         this.toolTip.SetToolTip(this.textBoxAuthor, resources.GetString("textBoxAuthor.ToolTip"));
         this.textBoxAuthor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // textBoxFilename
         // 
         this.textBoxFilename.AccessibleDescription = null;
         this.textBoxFilename.AccessibleName = null;
         resources.ApplyResources(this.textBoxFilename, "textBoxFilename");
         this.textBoxFilename.BackgroundImage = null;
         this.textBoxFilename.Font = null;
         this.textBoxFilename.Name = "textBoxFilename";
         this.toolTip.SetToolTip(this.textBoxFilename, resources.GetString("textBoxFilename.ToolTip"));
         this.textBoxFilename.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // textBoxFolder
         // 
         this.textBoxFolder.AccessibleDescription = null;
         this.textBoxFolder.AccessibleName = null;
         resources.ApplyResources(this.textBoxFolder, "textBoxFolder");
         this.textBoxFolder.BackgroundImage = null;
         this.textBoxFolder.Font = null;
         this.textBoxFolder.Name = "textBoxFolder";
         this.toolTip.SetToolTip(this.textBoxFolder, resources.GetString("textBoxFolder.ToolTip"));
         this.textBoxFolder.Leave += new System.EventHandler(this.textBoxFolder_Leave);
         this.textBoxFolder.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // checkBoxRecursiveFolder
         // 
         this.checkBoxRecursiveFolder.AccessibleDescription = null;
         this.checkBoxRecursiveFolder.AccessibleName = null;
         resources.ApplyResources(this.checkBoxRecursiveFolder, "checkBoxRecursiveFolder");
         this.checkBoxRecursiveFolder.BackgroundImage = null;
         this.checkBoxRecursiveFolder.Font = null;
         this.checkBoxRecursiveFolder.Name = "checkBoxRecursiveFolder";
         this.toolTip.SetToolTip(this.checkBoxRecursiveFolder, resources.GetString("checkBoxRecursiveFolder.ToolTip"));
         // 
         // buttonBrowseFolder
         // 
         this.buttonBrowseFolder.AccessibleDescription = null;
         this.buttonBrowseFolder.AccessibleName = null;
         resources.ApplyResources(this.buttonBrowseFolder, "buttonBrowseFolder");
         this.buttonBrowseFolder.BackgroundImage = null;
         this.buttonBrowseFolder.Font = null;
         this.buttonBrowseFolder.Name = "buttonBrowseFolder";
         this.toolTip.SetToolTip(this.buttonBrowseFolder, resources.GetString("buttonBrowseFolder.ToolTip"));
         this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
         // 
         // checkBoxIncludeHistory
         // 
         this.checkBoxIncludeHistory.AccessibleDescription = null;
         this.checkBoxIncludeHistory.AccessibleName = null;
         resources.ApplyResources(this.checkBoxIncludeHistory, "checkBoxIncludeHistory");
         this.checkBoxIncludeHistory.BackgroundImage = null;
         this.checkBoxIncludeHistory.Font = null;
         this.checkBoxIncludeHistory.Name = "checkBoxIncludeHistory";
         this.toolTip.SetToolTip(this.checkBoxIncludeHistory, resources.GetString("checkBoxIncludeHistory.ToolTip"));
         // 
         // buttonSearch
         // 
         this.buttonSearch.AccessibleDescription = null;
         this.buttonSearch.AccessibleName = null;
         resources.ApplyResources(this.buttonSearch, "buttonSearch");
         this.buttonSearch.BackgroundImage = null;
         this.buttonSearch.Font = null;
         this.buttonSearch.Name = "buttonSearch";
         this.toolTip.SetToolTip(this.buttonSearch, resources.GetString("buttonSearch.ToolTip"));
         this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
         // 
         // textBoxVersion
         // 
         this.textBoxVersion.AccessibleDescription = null;
         this.textBoxVersion.AccessibleName = null;
         resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
         this.textBoxVersion.BackgroundImage = null;
         this.textBoxVersion.Font = null;
         this.textBoxVersion.Name = "textBoxVersion";
         this.toolTip.SetToolTip(this.textBoxVersion, resources.GetString("textBoxVersion.ToolTip"));
         this.textBoxVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // textBoxFromRevision
         // 
         this.textBoxFromRevision.AccessibleDescription = null;
         this.textBoxFromRevision.AccessibleName = null;
         resources.ApplyResources(this.textBoxFromRevision, "textBoxFromRevision");
         this.textBoxFromRevision.BackgroundImage = null;
         this.textBoxFromRevision.Font = null;
         this.textBoxFromRevision.Name = "textBoxFromRevision";
         this.toolTip.SetToolTip(this.textBoxFromRevision, resources.GetString("textBoxFromRevision.ToolTip"));
         this.textBoxFromRevision.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRevision_KeyPress);
         this.textBoxFromRevision.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
         // 
         // dateTimePickerModifiedDate
         // 
         this.dateTimePickerModifiedDate.AccessibleDescription = null;
         this.dateTimePickerModifiedDate.AccessibleName = null;
         resources.ApplyResources(this.dateTimePickerModifiedDate, "dateTimePickerModifiedDate");
         this.dateTimePickerModifiedDate.BackgroundImage = null;
         this.dateTimePickerModifiedDate.CalendarFont = null;
         this.dateTimePickerModifiedDate.Checked = false;
         this.dateTimePickerModifiedDate.CustomFormat = null;
         this.dateTimePickerModifiedDate.Font = null;
         this.dateTimePickerModifiedDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
         this.dateTimePickerModifiedDate.Name = "dateTimePickerModifiedDate";
         this.dateTimePickerModifiedDate.ShowCheckBox = true;
         this.toolTip.SetToolTip(this.dateTimePickerModifiedDate, resources.GetString("dateTimePickerModifiedDate.ToolTip"));
         // 
         // dateTimePickerCreationDate
         // 
         this.dateTimePickerCreationDate.AccessibleDescription = null;
         this.dateTimePickerCreationDate.AccessibleName = null;
         resources.ApplyResources(this.dateTimePickerCreationDate, "dateTimePickerCreationDate");
         this.dateTimePickerCreationDate.BackgroundImage = null;
         this.dateTimePickerCreationDate.CalendarFont = null;
         this.dateTimePickerCreationDate.Checked = false;
         this.dateTimePickerCreationDate.CustomFormat = null;
         this.dateTimePickerCreationDate.Font = null;
         this.dateTimePickerCreationDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
         this.dateTimePickerCreationDate.Name = "dateTimePickerCreationDate";
         this.dateTimePickerCreationDate.ShowCheckBox = true;
         this.toolTip.SetToolTip(this.dateTimePickerCreationDate, resources.GetString("dateTimePickerCreationDate.ToolTip"));
         // 
         // groupBoxSearchOptions
         // 
         this.groupBoxSearchOptions.AccessibleDescription = null;
         this.groupBoxSearchOptions.AccessibleName = null;
         resources.ApplyResources(this.groupBoxSearchOptions, "groupBoxSearchOptions");
         this.groupBoxSearchOptions.BackgroundImage = null;
         this.groupBoxSearchOptions.Controls.Add(this.label1);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxToRevision);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxName);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxKeywords);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxAuthor);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxFilename);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxFolder);
         this.groupBoxSearchOptions.Controls.Add(this.checkBoxRecursiveFolder);
         this.groupBoxSearchOptions.Controls.Add(this.buttonBrowseFolder);
         this.groupBoxSearchOptions.Controls.Add(this.labelFolder);
         this.groupBoxSearchOptions.Controls.Add(this.labelFilename);
         this.groupBoxSearchOptions.Controls.Add(this.labelAuthor);
         this.groupBoxSearchOptions.Controls.Add(this.labelKeywords);
         this.groupBoxSearchOptions.Controls.Add(this.labelName);
         this.groupBoxSearchOptions.Controls.Add(this.checkBoxIncludeHistory);
         this.groupBoxSearchOptions.Controls.Add(this.buttonSearch);
         this.groupBoxSearchOptions.Controls.Add(this.labelCreationDate);
         this.groupBoxSearchOptions.Controls.Add(this.labelVersion);
         this.groupBoxSearchOptions.Controls.Add(this.labelModifiedDate);
         this.groupBoxSearchOptions.Controls.Add(this.labelRevision);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxVersion);
         this.groupBoxSearchOptions.Controls.Add(this.textBoxFromRevision);
         this.groupBoxSearchOptions.Controls.Add(this.dateTimePickerModifiedDate);
         this.groupBoxSearchOptions.Controls.Add(this.dateTimePickerCreationDate);
         this.groupBoxSearchOptions.Font = null;
         this.groupBoxSearchOptions.Name = "groupBoxSearchOptions";
         this.groupBoxSearchOptions.TabStop = false;
         this.toolTip.SetToolTip(this.groupBoxSearchOptions, resources.GetString("groupBoxSearchOptions.ToolTip"));
         // 
         // label1
         // 
         this.label1.AccessibleDescription = null;
         this.label1.AccessibleName = null;
         resources.ApplyResources(this.label1, "label1");
         this.label1.Font = null;
         this.label1.Name = "label1";
         this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
         // 
         // labelFolder
         // 
         this.labelFolder.AccessibleDescription = null;
         this.labelFolder.AccessibleName = null;
         resources.ApplyResources(this.labelFolder, "labelFolder");
         this.labelFolder.Name = "labelFolder";
         this.toolTip.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip"));
         // 
         // labelFilename
         // 
         this.labelFilename.AccessibleDescription = null;
         this.labelFilename.AccessibleName = null;
         resources.ApplyResources(this.labelFilename, "labelFilename");
         this.labelFilename.Font = null;
         this.labelFilename.Name = "labelFilename";
         this.toolTip.SetToolTip(this.labelFilename, resources.GetString("labelFilename.ToolTip"));
         // 
         // labelAuthor
         // 
         this.labelAuthor.AccessibleDescription = null;
         this.labelAuthor.AccessibleName = null;
         resources.ApplyResources(this.labelAuthor, "labelAuthor");
         this.labelAuthor.Font = null;
         this.labelAuthor.Name = "labelAuthor";
         this.toolTip.SetToolTip(this.labelAuthor, resources.GetString("labelAuthor.ToolTip"));
         // 
         // labelKeywords
         // 
         this.labelKeywords.AccessibleDescription = null;
         this.labelKeywords.AccessibleName = null;
         resources.ApplyResources(this.labelKeywords, "labelKeywords");
         this.labelKeywords.Font = null;
         this.labelKeywords.Name = "labelKeywords";
         this.toolTip.SetToolTip(this.labelKeywords, resources.GetString("labelKeywords.ToolTip"));
         // 
         // labelName
         // 
         this.labelName.AccessibleDescription = null;
         this.labelName.AccessibleName = null;
         resources.ApplyResources(this.labelName, "labelName");
         this.labelName.Font = null;
         this.labelName.Name = "labelName";
         this.toolTip.SetToolTip(this.labelName, resources.GetString("labelName.ToolTip"));
         // 
         // labelCreationDate
         // 
         this.labelCreationDate.AccessibleDescription = null;
         this.labelCreationDate.AccessibleName = null;
         resources.ApplyResources(this.labelCreationDate, "labelCreationDate");
         this.labelCreationDate.Font = null;
         this.labelCreationDate.Name = "labelCreationDate";
         this.toolTip.SetToolTip(this.labelCreationDate, resources.GetString("labelCreationDate.ToolTip"));
         // 
         // labelVersion
         // 
         this.labelVersion.AccessibleDescription = null;
         this.labelVersion.AccessibleName = null;
         resources.ApplyResources(this.labelVersion, "labelVersion");
         this.labelVersion.Font = null;
         this.labelVersion.Name = "labelVersion";
         this.toolTip.SetToolTip(this.labelVersion, resources.GetString("labelVersion.ToolTip"));
         // 
         // labelModifiedDate
         // 
         this.labelModifiedDate.AccessibleDescription = null;
         this.labelModifiedDate.AccessibleName = null;
         resources.ApplyResources(this.labelModifiedDate, "labelModifiedDate");
         this.labelModifiedDate.Font = null;
         this.labelModifiedDate.Name = "labelModifiedDate";
         this.toolTip.SetToolTip(this.labelModifiedDate, resources.GetString("labelModifiedDate.ToolTip"));
         // 
         // labelRevision
         // 
         this.labelRevision.AccessibleDescription = null;
         this.labelRevision.AccessibleName = null;
         resources.ApplyResources(this.labelRevision, "labelRevision");
         this.labelRevision.Font = null;
         this.labelRevision.Name = "labelRevision";
         this.toolTip.SetToolTip(this.labelRevision, resources.GetString("labelRevision.ToolTip"));
         // 
         // groupBox1
         // 
         this.groupBox1.AccessibleDescription = null;
         this.groupBox1.AccessibleName = null;
         resources.ApplyResources(this.groupBox1, "groupBox1");
         this.groupBox1.BackgroundImage = null;
         this.groupBox1.Controls.Add(this.treeView);
         this.groupBox1.Font = null;
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.TabStop = false;
         this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
         // 
         // PackageProcessForm
         // 
         this.AcceptButton = this.buttonOK;
         this.AccessibleDescription = null;
         this.AccessibleName = null;
         resources.ApplyResources(this, "$this");
         this.BackgroundImage = null;
         this.CancelButton = this.buttonCancel;
         this.Controls.Add(this.groupBox1);
         this.Controls.Add(this.buttonHelp);
         this.Controls.Add(this.buttonCancel);
         this.Controls.Add(this.buttonOK);
         this.Controls.Add(this.panel3);
         this.Controls.Add(this.groupBoxSearchOptions);
         this.Font = null;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "PackageProcessForm";
         this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
         this.groupBoxSearchOptions.ResumeLayout(false);
         this.groupBoxSearchOptions.PerformLayout();
         this.groupBox1.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion


      #region Implementation

      /// <summary>
      /// Any failure in the permission check disables Search rather than leaving it in its earlier
      /// state.
      /// </summary>
      private void UpdateControls()
      {
         try
         {
            buttonSearch.Enabled=new FolderAccessPermission(selectedFolderId).HasPermission(RepositoryFunction.Open);
         }
         catch (Exception ex)
         {
            PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
            PMLogger.Instance.DebugLog(ex);
            ExceptionUtil.Instance.ShowException(ex);
            buttonSearch.Enabled=false;
         }
      }


      private void buttonSearch_Click(object sender, System.EventArgs e)
      {
         searchItems();
      }


      private void searchItems()
      {
         // The default cursor is set again at the end, after the catch, so it comes back even when
         // the search throws.
         Cursor.Current=Cursors.WaitCursor;
         try
         {
            Document doc=new Document();
            // An empty folder box widens the search to all folders and also overwrites the stored
            // id, so a later browse starts from Int32.MaxValue.
            if (textBoxFolder.Text.Length==0)
            {
               // for searching in all folders
               selectedFolderId=Int32.MaxValue;
            }
            ArrayList documentTypes=Document.GetBpdDocumentTypes();

            // An unchecked date picker passes DateTime.MaxValue in place of its date. Both
            // revision boxes are parsed with Revision.MakeFromDisplayRevision. The last argument
            // holds the real folder ids, and it depends on the recursive check box as well.
            DocumentData[] docDatas=doc.DocumentSearch(
               textBoxName.Text,
               textBoxKeywords.Text,
               textBoxAuthor.Text,
               textBoxFilename.Text,
               textBoxVersion.Text,
               (dateTimePickerCreationDate.Checked?dateTimePickerCreationDate.Value:DateTime.MaxValue),
               (dateTimePickerModifiedDate.Checked?dateTimePickerModifiedDate.Value:DateTime.MaxValue),
               Revision.MakeFromDisplayRevision(textBoxFromRevision.Text),
               Revision.MakeFromDisplayRevision(textBoxToRevision.Text),
               checkBoxIncludeHistory.Checked,
               selectedFolderId,
               checkBoxRecursiveFolder.Checked,
               documentTypes,
               // Get the real folders for the ids (including / excluding "Trash")
               new Folder().GetFolderIdsForSearch(selectedFolderId, checkBoxRecursiveFolder.Checked)
               );

            // Each search replaces the earlier results, and the tree is cleared even when nothing
            // is found.
            treeView.Nodes.Clear();
            if (docDatas.Length==0)
            {
               MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.noSearchResults"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
               string label;
               foreach (DocumentData docData in docDatas)
               {
                  // For a document named Order with revision 1.2 the label reads "Order (1.2)".
                  label=docData.Name+" ("+docData.RevisionAsString+")";
                  // The last argument is true when the document's LockedBy is set.
                  treeView.Nodes.Add(new PackageDiagramTreeNode(label, docData, docData.LockedBy!=null));
               }
               // Reaching the configured maximum shows an extra notice. For example, with a
               // maximum of 200, a search that returns 200 documents triggers it.
               if (docDatas.Length>=Configuration.MaximumSearchResults)
               {
                  MessageBox.Show(string.Format(CoreResourceHelper.Instance.GetStringValue("pmr.error.maximumSearchResults"), Configuration.MaximumSearchResults), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
               }
            }
         }
         catch (Exception ex)
         {
            PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
            PMLogger.Instance.DebugLog(ex);
            ExceptionUtil.Instance.ShowException(ex);
         }
         Cursor.Current=Cursors.Default;
      }


      private void buttonBrowseFolder_Click(object sender, System.EventArgs e)
      {
         // The picker opens at the current folder. Its result is applied only when the user
         // confirms with OK.
         FolderSelectForm form=new FolderSelectForm(selectedFolderId, true);
         if (form.ShowDialog()==DialogResult.OK)
         {
            selectedFolderId=form.SelectedFolderId;
            textBoxFolder.Text=form.SelectedFolderFullName;
            UpdateControls();
         }
      }


      private void textBoxFolder_Leave(object sender, System.EventArgs e)
      {
         try
         {
            // The typed full path is resolved to an id, and Int32.MaxValue marks a path that was
            // not found.
            int folderId=new Folder().GetFolderIdFromFullName(textBoxFolder.Text);
            if (folderId==Int32.MaxValue)
            {
               // The box goes back to the last valid folder's name before the warning shows, so
               // the text and the stored id stay in step.
               textBoxFolder.Text=FolderData.GetFolder(selectedFolderId).FullName;
               MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
               selectedFolderId=folderId;
               UpdateControls();
            }
         }
         catch (Exception ex)
         {
            PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
            PMLogger.Instance.DebugLog(ex);
            ExceptionUtil.Instance.ShowException(ex);
         }
      }


      private void textBox_KeyDown(object sender, KeyEventArgs e)
      {
         // Enter in any text box wired to this handler runs the same search as the Search button.
         if (e.KeyCode==Keys.Enter||e.KeyData==Keys.Return)
         {
            searchItems();
         }
      }
      #endregion // Implementation


      #region Data Validation

      private void textBoxRevision_KeyPress(object sender, KeyPressEventArgs e)
      {
         char BACKSPACE=(char) 8;

         // Setting Handled drops the key. Only digits, the dot and backspace get through, so "1.2"
         // can be typed but "a" cannot.
         e.Handled=!Char.IsDigit(e.KeyChar)&&e.KeyChar!=BACKSPACE&&e.KeyChar!='.';
      }

      #endregion


      #region Tree View Event Handling

      private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
      {
         // Children are loaded only when the node is expanded, not when it is added.
         if (e.Node is PackageTreeNode)
         {
            ((PackageTreeNode)e.Node).Load();
         }
      }

      private void treeView_MouseUp(object sender, MouseEventArgs e)
      {
         if (e.Button==MouseButtons.Left)
         {
            TreeNode node=treeView.GetNodeAt(e.X, e.Y);
            if (node is PackageTreeNode)
            {
               // A left click counts as a check toggle only when it lands in the band one image
               // width left of the node's text. With Bounds.Left 40 and 16-pixel images, X from 24
               // to 40 toggles.
               if (e.X<=node.Bounds.Left)
               {
                  if (e.X>=node.Bounds.Left-imageList.ImageSize.Width)
                  {
                     ((PackageTreeNode) node).CheckChanged();
                  }
               }
            }
         }

      }

      #endregion


      #region Button clicks

      private void buttonOK_Click(object sender, System.EventArgs e)
      {
         // Setting DialogResult on a modal form closes it, and the caller then reads
         // GetProcessDatas.
         DialogResult=DialogResult.OK;
      }


      private void buttonHelp_Click(object sender, System.EventArgs e)
      {
         VisioDocumentHelper.ShowHelpTopic(25100);
      }

      #endregion




   }
}
