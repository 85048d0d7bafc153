/*
 * Provides a preferences page for choosing the icon shown for each task type on process shapes,
 * and the theme colors and effects. The constructor builds the controls, localizes them, lists
 * icon families from the install folder and fills the theme lists. LoadPreferences builds the
 * shapeIcons table (task-type name to icon path) from Preferences. Choosing a family and size,
 * browsing, and the default button then edit that table, and UpdateCurrentlySelectedItem and
 * UpdatePreview show the entry for the selected type. StorePreferences writes the table back only
 * when something differs and then redraws icons in the document passed to Init. LoadPreferences
 * must run before StorePreferences because the table is null until then, and Init must run before
 * a store that finds changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Implements IPreferencesControl for the load, check and store cycle of the preferences
	/// dialog, and ILocalizableForm so FormHelper can localize it through ResourceManagerBaseName
	/// and Components.
	/// </summary>
	public class AppearancePrefControl : UserControl, IPreferencesControl, ILocalizableForm
	{
		// cannot return plain strings for form independency (Localization)
		private const string KEYS_LOADINGIMAGE_ERROR_TITLE = "loadingimage.error.title";
		private const string KEYS_LOADINGIMAGE_ERROR = "loadingimage.error";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.GroupBox groupBoxShapeIcon;
		private System.Windows.Forms.PictureBox pictureBoxPreview;
		private System.Windows.Forms.Label labelTaskType;
		private System.Windows.Forms.ComboBox comboBoxTaskType;
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.Label labelPreview;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonDefault;
		private System.Windows.Forms.TextBox textBoxFilename;
		public bool SettingsOk = true;
		private System.Windows.Forms.CheckBox checkBoxShapeIcon;
		private System.Windows.Forms.ComboBox comboBoxFamily;
		private System.Windows.Forms.Label labelFamily;
		private System.Windows.Forms.ComboBox comboBoxSize;
		private System.Windows.Forms.Label labelSize;
		/// <summary>
		/// Absolute path of the task-type image folder, always ending in a backslash; set by
		/// InitShapeIconFamily, and family and size folder names are appended to it.
		/// </summary>
		private string taskTypePath;
		/// <summary>
		/// Working copy of the icon path for each of the eight task-type names from Service to
		/// None, rebuilt by LoadPreferences, then compared with and written to Preferences; null
		/// until LoadPreferences runs.
		/// </summary>
		private Hashtable shapeIcons;
		private System.Windows.Forms.GroupBox groupBoxThemes;
		private System.Windows.Forms.ComboBox comboBoxThemeEffect;
		private System.Windows.Forms.Label labelThemeEffect;
		private System.Windows.Forms.ComboBox comboBoxThemeColor;
		private System.Windows.Forms.Label labelThemeColor;
		/// <summary>
		/// Set by Init; StorePreferences uses it to redraw task-type icons after the icon settings
		/// change.
		/// </summary>
		private VisioDocument visioDocument;

		/// <summary>
		/// Set in the constructor; it serves GetFormResourceString and the image error message box.
		/// </summary>
		private FormResourceManager formResourceManager;
    
		/// <summary>Constructor</summary>
		public AppearancePrefControl()
		{
			InitializeComponent();
			// When this version check fails the theme group is hidden, and InitThemes makes the
			// same check and leaves both theme lists empty.
			if (!VisioApplication.IsVisio2007OrHigher())
			{
				groupBoxThemes.Visible = false;
			}
			// Runs after InitializeComponent so that the controls and the components container
			// returned by Components already exist when this control is handed over.
			formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
			// The family list must be filled before LoadPreferences, so that the saved family name
			// can be found among its items.
			this.InitShapeIconFamily();
			this.InitThemes();
		}

		#region ILocalizableForm
		/// <summary>
		/// Base name of the resource bundle used to localize this control.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Preference.Resources.AppearancePrefControl";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}
		
		/// <summary>
		/// Returns null for a key the resource manager lacks, and an empty string when no resource
		/// manager was created.
		/// </summary>
		public String GetFormResourceString(string key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			else
			{
				return "";
			}
		}
		#endregion

		/// <summary>
		/// The components container holds the tooltip, so disposing it releases the tooltip;
		/// base.Dispose disposes the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>Indicates whether the user control settings have changed</summary>
		/// <returns>true if settings have changes, otherwise false</returns>
		private bool HasShapeIconSettingsChanged()
		{
			// Reports a change when any of eleven values differs: the show flag, family, size and
			// the eight icon paths. The string comparisons are by value, and a key missing from
			// the table reads as null, which differs from any stored non-null string.
			return 
				Preferences.Instance.GetBool(Preferences.EntryId.ShowTaskTypeIcon) != this.checkBoxShapeIcon.Checked ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconFamily) != this.comboBoxFamily.SelectedText ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconSize) != this.comboBoxSize.SelectedText ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconService) != (string)shapeIcons["Service"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconReceive) != (string)shapeIcons["Receive"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconSend) != (string)shapeIcons["Send"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconManual) != (string)shapeIcons["Manual"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconReference) != (string)shapeIcons["Reference"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconUser) != (string)shapeIcons["User"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconScript) != (string)shapeIcons["Script"] ||
				Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconNone) != (string)shapeIcons["None"];
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Each control's text, size and position come from the resource file through
		/// ApplyResources under the control's name, so renaming a control requires renaming its
		/// resource keys too. The event handlers are also wired here, and the show-icon checkbox
		/// starts checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppearancePrefControl));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.comboBoxSize = new System.Windows.Forms.ComboBox();
			this.comboBoxFamily = new System.Windows.Forms.ComboBox();
			this.buttonDefault = new System.Windows.Forms.Button();
			this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxFilename = new System.Windows.Forms.TextBox();
			this.comboBoxTaskType = new System.Windows.Forms.ComboBox();
			this.checkBoxShapeIcon = new System.Windows.Forms.CheckBox();
			this.groupBoxShapeIcon = new System.Windows.Forms.GroupBox();
			this.labelSize = new System.Windows.Forms.Label();
			this.labelFamily = new System.Windows.Forms.Label();
			this.labelPreview = new System.Windows.Forms.Label();
			this.labelPath = new System.Windows.Forms.Label();
			this.labelTaskType = new System.Windows.Forms.Label();
			this.groupBoxThemes = new System.Windows.Forms.GroupBox();
			this.comboBoxThemeColor = new System.Windows.Forms.ComboBox();
			this.labelThemeColor = new System.Windows.Forms.Label();
			this.comboBoxThemeEffect = new System.Windows.Forms.ComboBox();
			this.labelThemeEffect = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
			this.groupBoxShapeIcon.SuspendLayout();
			this.groupBoxThemes.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxSize
			// 
			this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
			this.comboBoxSize.Name = "comboBoxSize";
                        this.toolTip.SetToolTip(this.comboBoxSize, resources.GetString("comboBoxSize.ToolTip"));
			this.comboBoxSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSize_SelectedIndexChanged);
			// 
			// comboBoxFamily
			// 
			this.comboBoxFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxFamily, "comboBoxFamily");
			this.comboBoxFamily.Name = "comboBoxFamily";
                        this.toolTip.SetToolTip(this.comboBoxFamily, resources.GetString("comboBoxFamily.ToolTip"));
			this.comboBoxFamily.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamily_SelectedIndexChanged);
			// 
			// buttonDefault
			// 
			resources.ApplyResources(this.buttonDefault, "buttonDefault");
			this.buttonDefault.Name = "buttonDefault";
                        this.toolTip.SetToolTip(this.buttonDefault, resources.GetString("buttonDefault.ToolTip"));
			this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
			// 
			// pictureBoxPreview
			// 
			this.pictureBoxPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pictureBoxPreview, "pictureBoxPreview");
			this.pictureBoxPreview.Name = "pictureBoxPreview";
			this.pictureBoxPreview.TabStop = false;
                        this.toolTip.SetToolTip(this.pictureBoxPreview, resources.GetString("pictureBoxPreview.ToolTip"));
			// 
			// buttonBrowse
			// 
			resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
			this.buttonBrowse.Name = "buttonBrowse";
                        this.toolTip.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip"));
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxFilename
			// 
			resources.ApplyResources(this.textBoxFilename, "textBoxFilename");
			this.textBoxFilename.Name = "textBoxFilename";
			this.textBoxFilename.ReadOnly = true;
                        this.toolTip.SetToolTip(this.textBoxFilename, resources.GetString("textBoxFilename.ToolTip"));
			// 
			// comboBoxTaskType
			// 
			this.comboBoxTaskType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxTaskType, "comboBoxTaskType");
			this.comboBoxTaskType.Name = "comboBoxTaskType";
                        this.toolTip.SetToolTip(this.comboBoxTaskType, resources.GetString("comboBoxTaskType.ToolTip"));
			this.comboBoxTaskType.SelectedIndexChanged += new System.EventHandler(this.comboBoxTaskType_SelectedIndexChanged);
			// 
			// checkBoxShapeIcon
			// 
			this.checkBoxShapeIcon.Checked = true;
			this.checkBoxShapeIcon.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxShapeIcon, "checkBoxShapeIcon");
			this.checkBoxShapeIcon.Name = "checkBoxShapeIcon";
                        this.toolTip.SetToolTip(this.checkBoxShapeIcon, resources.GetString("checkBoxShapeIcon.ToolTip"));
			this.checkBoxShapeIcon.CheckedChanged += new System.EventHandler(this.checkBoxShapeIcon_CheckedChanged);
			// 
			// groupBoxShapeIcon
			// 
			resources.ApplyResources(this.groupBoxShapeIcon, "groupBoxShapeIcon");
			this.groupBoxShapeIcon.Controls.Add(this.comboBoxSize);
			this.groupBoxShapeIcon.Controls.Add(this.labelSize);
			this.groupBoxShapeIcon.Controls.Add(this.comboBoxFamily);
			this.groupBoxShapeIcon.Controls.Add(this.labelFamily);
			this.groupBoxShapeIcon.Controls.Add(this.labelPreview);
			this.groupBoxShapeIcon.Controls.Add(this.buttonDefault);
			this.groupBoxShapeIcon.Controls.Add(this.pictureBoxPreview);
			this.groupBoxShapeIcon.Controls.Add(this.buttonBrowse);
			this.groupBoxShapeIcon.Controls.Add(this.textBoxFilename);
			this.groupBoxShapeIcon.Controls.Add(this.labelPath);
			this.groupBoxShapeIcon.Controls.Add(this.comboBoxTaskType);
			this.groupBoxShapeIcon.Controls.Add(this.labelTaskType);
			this.groupBoxShapeIcon.Name = "groupBoxShapeIcon";
			this.groupBoxShapeIcon.TabStop = false;
			// 
			// labelSize
			// 
			resources.ApplyResources(this.labelSize, "labelSize");
			this.labelSize.Name = "labelSize";
			// 
			// labelFamily
			// 
			resources.ApplyResources(this.labelFamily, "labelFamily");
			this.labelFamily.Name = "labelFamily";
			// 
			// labelPreview
			// 
			resources.ApplyResources(this.labelPreview, "labelPreview");
			this.labelPreview.Name = "labelPreview";
			// 
			// labelPath
			// 
			resources.ApplyResources(this.labelPath, "labelPath");
			this.labelPath.Name = "labelPath";
			// 
			// labelTaskType
			// 
			resources.ApplyResources(this.labelTaskType, "labelTaskType");
			this.labelTaskType.Name = "labelTaskType";
			// 
			// groupBoxThemes
			// 
			resources.ApplyResources(this.groupBoxThemes, "groupBoxThemes");
			this.groupBoxThemes.Controls.Add(this.comboBoxThemeEffect);
			this.groupBoxThemes.Controls.Add(this.labelThemeEffect);
			this.groupBoxThemes.Controls.Add(this.comboBoxThemeColor);
			this.groupBoxThemes.Controls.Add(this.labelThemeColor);
			this.groupBoxThemes.Name = "groupBoxThemes";
			this.groupBoxThemes.TabStop = false;
			// 
			// comboBoxThemeColor
			// 
			this.comboBoxThemeColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxThemeColor, "comboBoxThemeColor");
			this.comboBoxThemeColor.Name = "comboBoxThemeColor";
                        this.toolTip.SetToolTip(this.comboBoxThemeColor, resources.GetString("comboBoxThemeColor.ToolTip"));
			// 
			// labelThemeColor
			// 
			resources.ApplyResources(this.labelThemeColor, "labelThemeColor");
			this.labelThemeColor.Name = "labelThemeColor";
			// 
			// comboBoxThemeEffect
			// 
			this.comboBoxThemeEffect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxThemeEffect, "comboBoxThemeEffect");
			this.comboBoxThemeEffect.Name = "comboBoxThemeEffect";
                        this.toolTip.SetToolTip(this.comboBoxThemeEffect, resources.GetString("comboBoxThemeEffect.ToolTip"));
			// 
			// labelThemeEffect
			// 
			resources.ApplyResources(this.labelThemeEffect, "labelThemeEffect");
			this.labelThemeEffect.Name = "labelThemeEffect";
			// 
			// AppearancePrefControl
			// 
			this.Controls.Add(this.groupBoxThemes);
			this.Controls.Add(this.checkBoxShapeIcon);
			this.Controls.Add(this.groupBoxShapeIcon);
			this.Name = "AppearancePrefControl";
                        resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
			this.groupBoxShapeIcon.ResumeLayout(false);
			this.groupBoxShapeIcon.PerformLayout();
			this.groupBoxThemes.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region IPreferencesControl
		/// <summary>Initializes the control for preferences editing</summary>
		/// <param name="visioDocument">the visio document</param>
		public void Init(VisioDocument visioDocument)
		{
			// Only stores the document; nothing is read from it until StorePreferences finds
			// changed icon settings.
			this.visioDocument = visioDocument;
		}

		/// <summary>Saves iPreferences</summary>
		/// <returns>true if preferences could be stored, otherwise false</returns>
		public bool StorePreferences()
		{
			// Icon
			if (this.HasShapeIconSettingsChanged())
			{
				// Writes happen only when something differs, so an unchanged page neither rewrites
				// the icon entries nor redraws the drawing.
				Preferences.Instance.SetBool(Preferences.EntryId.ShowTaskTypeIcon, checkBoxShapeIcon.Checked);
				// With no family or size selected, the stored value is kept rather than
				// overwritten.
				if (comboBoxFamily.SelectedItem != null)
				{
					Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconFamily, comboBoxFamily.SelectedItem.ToString());
				}
				if (comboBoxSize.SelectedItem != null)
				{
					Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconSize, comboBoxSize.SelectedItem.ToString());
				}
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconService, (string)shapeIcons["Service"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconReceive, (string)shapeIcons["Receive"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconSend, (string)shapeIcons["Send"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconUser, (string)shapeIcons["User"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconScript, (string)shapeIcons["Script"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconManual, (string)shapeIcons["Manual"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconReference, (string)shapeIcons["Reference"]);
				Preferences.Instance.SetString(Preferences.EntryId.TaskTypeIconNone, (string)shapeIcons["None"]);
				// Called only after every icon entry above has been written.
				this.visioDocument.ShapeIconHelper.UpdateTaskTypeShapeIcon(this.visioDocument.PMDrawing, true, false);
			}

			// Themes
			string themeColors = string.Empty;
			// The index-to-constant mapping depends on the order in which InitThemes adds items: 0
			// None, 1 Orange, 2 BlackWhite, 3 Green, 4 Blue. With no selection, for example when
			// the lists were left empty, the index is -1 and an empty string is stored.
			if (comboBoxThemeColor.SelectedIndex == 0)
			{
				themeColors = "itpThemeColorsNone";
			}
			else if (comboBoxThemeColor.SelectedIndex == 1)
			{
				themeColors = "itpThemeColorsOrange";
			}
			else if (comboBoxThemeColor.SelectedIndex == 2)
			{
				themeColors = "itpThemeColorsBlackWhite";
			}
			else if (comboBoxThemeColor.SelectedIndex == 3)
			{
				themeColors = "itpThemeColorsGreen";
			}
			else if (comboBoxThemeColor.SelectedIndex == 4)
			{
				themeColors = "itpThemeColorsBlue";
			}
			Preferences.Instance.SetString(Preferences.EntryId.ThemeColors, themeColors);

			string themeEffects = string.Empty;
			// Same scheme as the colors: index 0 None, 1 Facelift, and anything else stores an
			// empty string.
			if (comboBoxThemeEffect.SelectedIndex == 0)
			{
				themeEffects = "itpThemeEffectsNone";
			}
			else if (comboBoxThemeEffect.SelectedIndex == 1)
			{
				themeEffects = "itpThemeEffectsFacelift";
			}
			Preferences.Instance.SetString(Preferences.EntryId.ThemeEffects, themeEffects);

			// The method reports success unconditionally; nothing above returns false.
			return true;
		}

		/// <summary>Checks the user control settings</summary>
		/// <returns>true if the user control settings are OK, otherwise false</returns>
		public bool ControlSettings()
		{
			// Performs no validation and always accepts the page.
			return true;
		}

		/// <summary>Controls reset/load behaviour upon showing the user control</summary>
		/// <param name="loadDefault">true if default entries shall be loaded, false if the section's selected choices shall be loaded</param>
		/// <param name="resetAll">indicates whether all user controls within the tab shall be reset. otherwise only the visible will be reset</param>
		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			// reset only, if all shall be reset (initial loading) or if the user control is visible at the moment
			if (resetAll || this.Visible)
			{
				// The family is set first because its change handler refills the size list, which
				// lets the saved size be found. The size handler is detached meanwhile so that it
				// does not rewrite shapeIcons from folder contents before the table is rebuilt
				// below. Unlike the other entries, family and size are read without the
				// loadDefault flag.
				comboBoxFamily.SelectedItem = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconFamily);
				comboBoxSize.SelectedIndexChanged -= new EventHandler(comboBoxSize_SelectedIndexChanged);
				comboBoxSize.SelectedItem = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconSize);
				comboBoxSize.SelectedIndexChanged += new EventHandler(comboBoxSize_SelectedIndexChanged);

				// Every name added to the task-type list also becomes a key in the fresh table, so
				// UpdateCurrentlySelectedItem finds an entry for any selection. Service sits at
				// index 0, the item that the checkbox handler selects.
				comboBoxTaskType.Items.Clear();
				this.shapeIcons = new Hashtable();
				string taskTypeIconKey = "Service";
				string taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconService, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;
        
				taskTypeIconKey = "Receive";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconReceive, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				taskTypeIconKey = "Send";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconSend, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				taskTypeIconKey = "User";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconUser, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				taskTypeIconKey = "Script";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconScript, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				taskTypeIconKey = "Manual";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconManual, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				taskTypeIconKey = "Reference";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconReference, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				taskTypeIconKey = "None";
				taskTypeIconValue = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconNone, loadDefault);
				comboBoxTaskType.Items.Add(taskTypeIconKey);
				this.shapeIcons[taskTypeIconKey] = taskTypeIconValue;

				// The handler is called directly because assigning an unchanged Checked value
				// raises no event. The task-type list has just been cleared, so selecting index 0
				// is a real change that fires its handler and shows the path and preview for
				// Service.
				checkBoxShapeIcon.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowTaskTypeIcon, loadDefault);
				this.checkBoxShapeIcon_CheckedChanged(null, null);

				// Themes
				comboBoxThemeColor.SelectedItem = PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant(Preferences.Instance.GetString(Preferences.EntryId.ThemeColors, loadDefault));
				// The stored theme constants are turned back into the same localized strings that
				// InitThemes put in the lists, so both selections are matched by display text.
				comboBoxThemeEffect.SelectedItem = PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant(Preferences.Instance.GetString(Preferences.EntryId.ThemeEffects, loadDefault));
			}
		}
		#endregion



		/// <summary>
		/// Fills the family list with a leading empty entry, which stands for no family, followed
		/// by the name of each subfolder of the task-type image folder.
		/// </summary>
		private void InitShapeIconFamily()
		{
			this.comboBoxFamily.Items.Clear();
			this.comboBoxFamily.Items.Add(string.Empty);

			// TrimEnd removes trailing backslashes so the path has exactly one separator: an
			// install path of X:\Inst\ or X:\Inst both give X:\Inst\Images\TaskType\.
			taskTypePath = VisioDocumentHelper.GetInstallPath().TrimEnd("\\".ToCharArray()) + "\\Images\\TaskType\\";
			if (!Directory.Exists(taskTypePath))
			{
				// directory does not exist
				return;
			}

			// Only the folder names are listed; the files inside are checked later, when a size is
			// chosen.
			string[] familyPaths = Directory.GetDirectories(taskTypePath);
			foreach(string familyPath in familyPaths)
			{
				DirectoryInfo di = new DirectoryInfo(familyPath);
				this.comboBoxFamily.Items.Add(di.Name);
			}
		}

		private void comboBoxFamily_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The size list is rebuilt on every family change with its own leading empty entry,
			// and an empty family leaves only that entry.
			this.comboBoxSize.Items.Clear();
			this.comboBoxSize.Items.Add(string.Empty);

			if (this.comboBoxFamily.SelectedItem.ToString() != string.Empty)
			{
				string sizePath = taskTypePath + this.comboBoxFamily.SelectedItem;
				if (!Directory.Exists(sizePath))
				{
					// directory does not exist
					return;
				}

				string[] sizes = Directory.GetDirectories(sizePath);
				foreach(string sizeEntry in sizes)
				{
					DirectoryInfo di = new DirectoryInfo(sizeEntry);
					this.comboBoxSize.Items.Add(di.Name);
				}
			}
		}

		private void comboBoxSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// If either list shows its empty entry, the icon table is left unchanged.
			if (((string)(this.comboBoxFamily.SelectedItem) == string.Empty) ||
				((string)(this.comboBoxSize.SelectedItem) == string.Empty))
			{
				return;
			}

			// Two paths are built: imagePath, relative to the install folder, goes into the table
			// and preferences, while filePath is absolute and is used only to test that the file
			// exists. For family Flat and size 16 the Send entry becomes
			// Images\TaskType\Flat\16\tasktype_send.png.
			string imagePath = "Images\\TaskType\\" + this.comboBoxFamily.SelectedItem +"\\"+ this.comboBoxSize.SelectedItem +"\\";
			string filePath =  taskTypePath + this.comboBoxFamily.SelectedItem +"\\"+ this.comboBoxSize.SelectedItem +"\\";

			// Only types whose file exists in the chosen folder are replaced; the other types keep
			// their current path.
			if (File.Exists(filePath + "tasktype_manual.png"))
			{
				this.shapeIcons["Manual"]    = imagePath + "tasktype_manual.png";
			}
			if (File.Exists(filePath + "tasktype_none.png"))
			{
				this.shapeIcons["None"]      = imagePath + "tasktype_none.png";
			}
			if (File.Exists(filePath + "tasktype_receive.png"))
			{
				this.shapeIcons["Receive"]   = imagePath + "tasktype_receive.png";
			}
			if (File.Exists(filePath + "tasktype_reference.png"))
			{
				this.shapeIcons["Reference"] = imagePath + "tasktype_reference.png";
			}
			if (File.Exists(filePath + "tasktype_script.png"))
			{
				this.shapeIcons["Script"]    = imagePath + "tasktype_script.png";
			}
			if (File.Exists(filePath + "tasktype_send.png"))
			{
				this.shapeIcons["Send"]      = imagePath + "tasktype_send.png";
			}
			if (File.Exists(filePath + "tasktype_service.png"))
			{
				this.shapeIcons["Service"]   = imagePath + "tasktype_service.png";
			}
			if (File.Exists(filePath + "tasktype_user.png"))
			{
				this.shapeIcons["User"]      = imagePath + "tasktype_user.png";
			}

			// Refreshes the path box and preview for the currently selected type, since its path
			// may have just changed.
			this.UpdateCurrentlySelectedItem();
		}

		private void comboBoxTaskType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateCurrentlySelectedItem();
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			// The dialog filter joins the localized description and the extension pattern with the
			// pipe character.
			openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.images") + "|*.bmp;*.png;*.gif;*.jpg;*.wmf;*.emf";

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// The chosen file is converted with GetFilePathToStoreInRegistry before it goes
				// into the table; UpdatePreview turns it back into a loadable path with
				// GetFilePath.
				string filename = Preferences.Instance.GetFilePathToStoreInRegistry(openFileDialog.FileName);
				this.shapeIcons[(string) comboBoxTaskType.SelectedItem] = filename;
				this.UpdateCurrentlySelectedItem();
			}
		}

		private void buttonDefault_Click(object sender, System.EventArgs e)
		{
			// With no task type selected there is no entry to reset.
			if (comboBoxTaskType.SelectedItem == null)
			{
				return;
			}
			// Each branch passes true as the second argument, the same flag LoadPreferences uses
			// for loadDefault, to read the default path for that type. A name that matches no
			// branch keeps the current text, which is then written back unchanged.
			if (comboBoxTaskType.SelectedItem.ToString() == "Service")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconService, true);
			}
			else if (comboBoxTaskType.SelectedItem.ToString() == "Receive")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconReceive, true);
			}
			else if (comboBoxTaskType.SelectedItem.ToString() == "Send")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconSend, true);
			}
			else if (comboBoxTaskType.SelectedItem.ToString() == "User")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconUser, true);
			}
			else if (comboBoxTaskType.SelectedItem.ToString() == "Manual")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconManual, true);
			}
			else if (comboBoxTaskType.SelectedItem.ToString() == "Reference")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconReference, true);
			}
			else if (comboBoxTaskType.SelectedItem.ToString() == "Script")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconScript, true);
			}
			else if (this.comboBoxTaskType.SelectedItem.ToString() == "None")
			{
				textBoxFilename.Text = Preferences.Instance.GetString(Preferences.EntryId.TaskTypeIconNone, true);
			}
			// The default is written straight into the table and previewed without going through
			// UpdateCurrentlySelectedItem.
			this.shapeIcons[comboBoxTaskType.SelectedItem.ToString()] =  textBoxFilename.Text;
			UpdatePreview(textBoxFilename.Text);
		}

		private void UpdateCurrentlySelectedItem()
		{
			if (comboBoxTaskType.SelectedItem != null)
			{
				// A key missing from the table yields null, which a TextBox shows as empty text.
				textBoxFilename.Text = (string) this.shapeIcons[(string) comboBoxTaskType.SelectedItem];
			}
			else
			{
				textBoxFilename.Text = string.Empty;
			}
			this.UpdatePreview(textBoxFilename.Text);
		}

		private void checkBoxShapeIcon_CheckedChanged(object sender, System.EventArgs e)
		{
			// The icon group is visible only while icons are enabled; enabling selects the first
			// task type, whose change handler fills in the path and preview.
			this.groupBoxShapeIcon.Visible = this.checkBoxShapeIcon.Checked;
			if (checkBoxShapeIcon.Checked==true)
			{
				comboBoxTaskType.SelectedIndex = 0;
			}
			else
			{
				comboBoxTaskType.SelectedItem = -1;
			}
		}

		/// <summary>
		/// Shows the image for a stored path, or clears the preview when the path is null or empty.
		/// On any failure, such as a missing file or one that is not an image, it logs the error,
		/// clears the selected type's entry and shows a localized error box.
		/// </summary>
		private void UpdatePreview(string filename)
		{
			try
			{
				if (filename == null || filename == string.Empty)
				{
					pictureBoxPreview.Image = null;
					return;
				}
				filename = Preferences.Instance.GetFilePath(filename);
				pictureBoxPreview.Image = Image.FromFile(filename);
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				// Clearing the entry makes the nested UpdateCurrentlySelectedItem call
				// UpdatePreview with an empty path, which takes the early return, so the catch is
				// not entered again.
				this.shapeIcons[comboBoxTaskType.SelectedItem] = string.Empty;
				UpdateCurrentlySelectedItem();
				MessageBox.Show(formResourceManager.GetStringValueOrEmpty(KEYS_LOADINGIMAGE_ERROR), formResourceManager.GetStringValueOrEmpty(KEYS_LOADINGIMAGE_ERROR_TITLE),MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>Loads all theme strings</summary>
		private void InitThemes()
		{
			// Same version check as in the constructor; when it fails, both lists stay empty and
			// StorePreferences stores empty theme strings.
			if (!VisioApplication.IsVisio2007OrHigher())
			{
				return;
			}

			// The order of these items defines the indexes that StorePreferences maps back to
			// theme constants, so both places must change together.
			this.comboBoxThemeColor.Items.Clear();
			this.comboBoxThemeColor.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeColorsNone"));
			this.comboBoxThemeColor.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeColorsOrange"));
			this.comboBoxThemeColor.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeColorsBlackWhite"));
			this.comboBoxThemeColor.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeColorsGreen"));
			this.comboBoxThemeColor.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeColorsBlue"));

			this.comboBoxThemeEffect.Items.Clear();
			this.comboBoxThemeEffect.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeEffectsNone"));
			this.comboBoxThemeEffect.Items.Add(PelvoLin.ProcessModeler.Addin.Util.ThemeHelper.GetLocalizedStringByThemeConstant("itpThemeEffectsFacelift"));
		}
	}
}
