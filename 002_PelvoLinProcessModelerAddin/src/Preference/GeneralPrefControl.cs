/*
 * Provides the general preferences page: check boxes for moving shapes, hyperlink creation, the
 * XOR data marker and save prompts, a default diagram implementation list, and a title block image
 * picker. Init must run first, because it hides controls whose licensed features are missing and
 * fills the implementation list that LoadPreferences later selects from. LoadPreferences copies
 * stored or default values into the controls. StorePreferences writes the control states back to
 * the shared Preferences store and skips entries whose feature is unlicensed.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.License;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.License;
using static PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	public class GeneralPrefControl : UserControl, IPreferencesControl, ILocalizableForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox checkBoxMoveBorderlineShapes;
		private System.Windows.Forms.Label labelDefaultDiagramImpl;
		private System.Windows.Forms.ComboBox comboBoxDefaultDiagramImpl;
		private System.Windows.Forms.CheckBox checkBoxMoveShapes;
		private System.Windows.Forms.CheckBox checkBoxHyperlinks2;
		private System.Windows.Forms.CheckBox checkBoxXORDataMarkerVisible;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBoxTitleBlock;
		private System.Windows.Forms.Label labelTitleBlockBitmap;
		private System.Windows.Forms.Button buttonTitleBlockBitmap;
		private System.Windows.Forms.TextBox txtTitleBlockBitmap;
		private System.Windows.Forms.CheckBox checkBoxHyperlinks;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox checkBoxAskToSaveUniqueCopy;

		private VisioDocument visioDocument;
		private FormResourceManager formResourceManager;

		public GeneralPrefControl()
		{
			// Localization runs after InitializeComponent because it works on the controls that
			// call creates.
			InitializeComponent();

			// Localize the control
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
		}

		#region ILocalizableForm members

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Preference.Resources.GeneralPrefControl";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return this.components;
			}
		}

		/// <summary>
		/// Returns whatever the manager gives for a missing key, and an empty string only when no
		/// manager was created.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			if (this.formResourceManager != null)
			{
				return this.formResourceManager.GetStringValueOrNull(key);
			}

			return "";
		}
		#endregion

		#region accessors

		/// <summary>
		/// Reflects the check box as currently edited, which may differ from the stored preference
		/// until StorePreferences runs.
		/// </summary>
		public bool MoveShapes
		{
			get
			{
				return this.checkBoxMoveShapes.Checked;
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPrefControl));
			this.checkBoxMoveBorderlineShapes = new System.Windows.Forms.CheckBox();
			this.labelDefaultDiagramImpl = new System.Windows.Forms.Label();
			this.comboBoxDefaultDiagramImpl = new System.Windows.Forms.ComboBox();
			this.checkBoxMoveShapes = new System.Windows.Forms.CheckBox();
			this.checkBoxHyperlinks2 = new System.Windows.Forms.CheckBox();
			this.checkBoxXORDataMarkerVisible = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBoxTitleBlock = new System.Windows.Forms.PictureBox();
			this.labelTitleBlockBitmap = new System.Windows.Forms.Label();
			this.buttonTitleBlockBitmap = new System.Windows.Forms.Button();
			this.txtTitleBlockBitmap = new System.Windows.Forms.TextBox();
			this.checkBoxHyperlinks = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.checkBoxAskToSaveUniqueCopy = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTitleBlock)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoxMoveBorderlineShapes
			// 
			resources.ApplyResources(this.checkBoxMoveBorderlineShapes, "checkBoxMoveBorderlineShapes");
			this.checkBoxMoveBorderlineShapes.Name = "checkBoxMoveBorderlineShapes";
			this.toolTip.SetToolTip(this.checkBoxMoveBorderlineShapes, resources.GetString("checkBoxMoveBorderlineShapes.ToolTip"));
			// 
			// labelDefaultDiagramImpl
			// 
			resources.ApplyResources(this.labelDefaultDiagramImpl, "labelDefaultDiagramImpl");
			this.labelDefaultDiagramImpl.Name = "labelDefaultDiagramImpl";
			// 
			// comboBoxDefaultDiagramImpl
			// 
			this.comboBoxDefaultDiagramImpl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxDefaultDiagramImpl, "comboBoxDefaultDiagramImpl");
			this.comboBoxDefaultDiagramImpl.Name = "comboBoxDefaultDiagramImpl";
			this.toolTip.SetToolTip(this.comboBoxDefaultDiagramImpl, resources.GetString("comboBoxDefaultDiagramImpl.ToolTip"));
			// 
			// checkBoxMoveShapes
			// 
			resources.ApplyResources(this.checkBoxMoveShapes, "checkBoxMoveShapes");
			this.checkBoxMoveShapes.Name = "checkBoxMoveShapes";
			this.toolTip.SetToolTip(this.checkBoxMoveShapes, resources.GetString("checkBoxMoveShapes.ToolTip"));
			// 
			// checkBoxHyperlinks2
			// 
			resources.ApplyResources(this.checkBoxHyperlinks2, "checkBoxHyperlinks2");
			this.checkBoxHyperlinks2.Name = "checkBoxHyperlinks2";
			this.toolTip.SetToolTip(this.checkBoxHyperlinks2, resources.GetString("checkBoxHyperlinks2.ToolTip"));
			// 
			// checkBoxXORDataMarkerVisible
			// 
			resources.ApplyResources(this.checkBoxXORDataMarkerVisible, "checkBoxXORDataMarkerVisible");
			this.checkBoxXORDataMarkerVisible.Name = "checkBoxXORDataMarkerVisible";
			this.toolTip.SetToolTip(this.checkBoxXORDataMarkerVisible, resources.GetString("checkBoxXORDataMarkerVisible.ToolTip"));
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.pictureBoxTitleBlock);
			this.groupBox1.Controls.Add(this.labelTitleBlockBitmap);
			this.groupBox1.Controls.Add(this.buttonTitleBlockBitmap);
			this.groupBox1.Controls.Add(this.txtTitleBlockBitmap);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// pictureBoxTitleBlock
			// 
			resources.ApplyResources(this.pictureBoxTitleBlock, "pictureBoxTitleBlock");
			this.pictureBoxTitleBlock.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxTitleBlock.Name = "pictureBoxTitleBlock";
			this.pictureBoxTitleBlock.TabStop = false;
			// 
			// labelTitleBlockBitmap
			// 
			resources.ApplyResources(this.labelTitleBlockBitmap, "labelTitleBlockBitmap");
			this.labelTitleBlockBitmap.Name = "labelTitleBlockBitmap";
			// 
			// buttonTitleBlockBitmap
			// 
			resources.ApplyResources(this.buttonTitleBlockBitmap, "buttonTitleBlockBitmap");
			this.buttonTitleBlockBitmap.Name = "buttonTitleBlockBitmap";
			this.toolTip.SetToolTip(this.buttonTitleBlockBitmap, resources.GetString("buttonTitleBlockBitmap.ToolTip"));
			this.buttonTitleBlockBitmap.Click += new System.EventHandler(this.buttonTitleBlockBitmap_Click);
			// 
			// txtTitleBlockBitmap
			// 
			resources.ApplyResources(this.txtTitleBlockBitmap, "txtTitleBlockBitmap");
			this.txtTitleBlockBitmap.Name = "txtTitleBlockBitmap";
			this.txtTitleBlockBitmap.ReadOnly = true;
			// 
			// checkBoxHyperlinks
			// 
			resources.ApplyResources(this.checkBoxHyperlinks, "checkBoxHyperlinks");
			this.checkBoxHyperlinks.Name = "checkBoxHyperlinks";
			this.toolTip.SetToolTip(this.checkBoxHyperlinks, resources.GetString("checkBoxHyperlinks.ToolTip"));
			// 
			// checkBoxAskToSaveUniqueCopy
			// 
			resources.ApplyResources(this.checkBoxAskToSaveUniqueCopy, "checkBoxAskToSaveUniqueCopy");
			this.checkBoxAskToSaveUniqueCopy.Name = "checkBoxAskToSaveUniqueCopy";
			this.toolTip.SetToolTip(this.checkBoxAskToSaveUniqueCopy, resources.GetString("checkBoxAskToSaveUniqueCopy.ToolTip"));
			// 
			// GeneralPrefControl
			// 
			this.Controls.Add(this.checkBoxAskToSaveUniqueCopy);
			this.Controls.Add(this.checkBoxMoveBorderlineShapes);
			this.Controls.Add(this.labelDefaultDiagramImpl);
			this.Controls.Add(this.comboBoxDefaultDiagramImpl);
			this.Controls.Add(this.checkBoxMoveShapes);
			this.Controls.Add(this.checkBoxHyperlinks2);
			this.Controls.Add(this.checkBoxXORDataMarkerVisible);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkBoxHyperlinks);
			this.Name = "GeneralPrefControl";
			resources.ApplyResources(this, "$this");
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTitleBlock)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region IPreferencesControl
		public void Init(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;

			// When the export feature is unlicensed, the list stays empty and hidden, so neither
			// LoadPreferences nor StorePreferences touches the default implementation.
			if (LicenseHelper.Instance.IsImplementationExportExecutable())
			{
				// fill combobox
				foreach (string localImp in new Implementation().LocalizedAllowedValues)
				{
					comboBoxDefaultDiagramImpl.Items.Add(localImp);
				}
			}
			else
			{
				this.labelDefaultDiagramImpl.Visible = false;
				this.comboBoxDefaultDiagramImpl.Visible = false;
			}

			// The title block group box is tied to the AttributeExplorer feature here, and
			// StorePreferences uses the same check for the bitmap path.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
			{
				this.groupBox1.Visible = false;
			}

			if (!LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks))
			{
				this.checkBoxHyperlinks.Visible = false;
				this.checkBoxHyperlinks2.Visible = false;
			}
		}

		public bool StorePreferences()
		{
			// Entries for unlicensed features keep their stored values instead of being
			// overwritten with the hidden controls' states.
			if (LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks))
			{
				Preferences.Instance.SetBool(Preferences.EntryId.CreateHyperlinkForSubProcess, this.checkBoxHyperlinks.Checked);
				Preferences.Instance.SetBool(Preferences.EntryId.CreateHyperlinkForLinkEvents, this.checkBoxHyperlinks2.Checked);
			}

			if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
			{
				Preferences.Instance.SetString(Preferences.EntryId.TitleBlockBitmap, this.txtTitleBlockBitmap.Text);
			}

			Preferences.Instance.SetBool(Preferences.EntryId.XORDataMarkerVisible, this.checkBoxXORDataMarkerVisible.Checked);
			Preferences.Instance.SetBool(Preferences.EntryId.MoveShapesWithContainer, this.checkBoxMoveShapes.Checked);
			Preferences.Instance.SetBool(Preferences.EntryId.MoveBorderlineShapesWithActivity, this.checkBoxMoveBorderlineShapes.Checked);

			// store constant implementation value, not localized one
			if (this.comboBoxDefaultDiagramImpl.SelectedItem is string)
			{
				Implementation imp = new Implementation((string)this.comboBoxDefaultDiagramImpl.SelectedItem);
				Preferences.Instance.SetString(Preferences.EntryId.DefaultDiagramImplementation, imp.ToString());
			}

			Preferences.Instance.SetBool(Preferences.EntryId.AlwaysAskToSaveUniqueCopy, this.checkBoxAskToSaveUniqueCopy.Checked);
			// Always returns true; no value is validated before storing.
			return true;
		}

		/// <summary>
		/// Performs no validation and always accepts the settings.
		/// </summary>
		public bool ControlSettings()
		{
			return true;
		}

		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			// Skipped while the page is hidden unless resetAll is set; loadDefault is passed
			// through to every Preferences getter.
			if (resetAll || this.Visible)
			{
				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					string filename = Preferences.Instance.GetString(Preferences.EntryId.TitleBlockBitmap, loadDefault);
					UpdateTitleBlockImage(filename);
				}

				if (LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks))
				{
					this.checkBoxHyperlinks.Checked = Preferences.Instance.GetBool(Preferences.EntryId.CreateHyperlinkForSubProcess, loadDefault);
					this.checkBoxHyperlinks2.Checked = Preferences.Instance.GetBool(Preferences.EntryId.CreateHyperlinkForLinkEvents, loadDefault);
				}

				if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
				{
					this.checkBoxXORDataMarkerVisible.Checked = Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible, loadDefault);
					this.checkBoxMoveShapes.Checked = Preferences.Instance.GetBool(Preferences.EntryId.MoveShapesWithContainer, loadDefault);
					this.checkBoxMoveBorderlineShapes.Checked = Preferences.Instance.GetBool(Preferences.EntryId.MoveBorderlineShapesWithActivity, loadDefault);
					this.checkBoxAskToSaveUniqueCopy.Checked = Preferences.Instance.GetBool(Preferences.EntryId.AlwaysAskToSaveUniqueCopy, loadDefault);
				}

				if (LicenseHelper.Instance.IsImplementationExportExecutable())
				{
					// Turns the stored constant value into its localized text, which is the form
					// in which Init added the list items.
					Implementation imp = new Implementation(Preferences.Instance.GetString(Preferences.EntryId.DefaultDiagramImplementation, loadDefault));
					this.comboBoxDefaultDiagramImpl.SelectedItem = imp.LocalizedValue;
				}
			}
		}

		/// <summary>
		/// Loads the image through the path resolved by Preferences.GetFilePath and only then
		/// updates the text box, so a failed load keeps the previous path text. A null name is
		/// thrown into the same catch, so it gets the same logging and error box.
		/// </summary>
		private void UpdateTitleBlockImage(string filename)
		{
			try
			{
				if (filename == null)
				{
					PMLogger.Instance.ErrorLog("File name is null\nUpdateTitleBlockImage()");
					throw new Exception();
				}

				this.pictureBoxTitleBlock.SizeMode = PictureBoxSizeMode.StretchImage;
				this.pictureBoxTitleBlock.Image = Image.FromFile(Preferences.Instance.GetFilePath(filename));
				this.txtTitleBlockBitmap.Text = filename;
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.preferences.error.imagenotloadable.title"));

				// The Stop message box is modal, so the caller waits until the user dismisses it.
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.preferences.error.imagenotloadable"),
								CoreResourceHelper.Instance.GetStringValue("pm.preferences.error.imagenotloadable.title"),
								MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
		#endregion

		#region Eventhandler
		/// <summary>
		/// Does nothing when the TitleBlock feature is unlicensed. The chosen path is converted to
		/// its registry form first, and UpdateTitleBlockImage resolves it back for loading, so the
		/// text box and a later StorePreferences hold the converted form.
		/// </summary>
		private void buttonTitleBlockBitmap_Click(object sender, EventArgs e)
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock)) 
			{
				OpenFileDialog dlg = new OpenFileDialog();
				// The localized label is joined to a fixed extension list with the pipe that
				// separates a filter's label from its patterns.
				dlg.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.images") + "|*.bmp;*.png;*.gif;*.jpg;*.wmf;*.emf";
				if (dlg.ShowDialog() == DialogResult.OK)
					UpdateTitleBlockImage(Preferences.Instance.GetFilePathToStoreInRegistry(dlg.FileName));
			}
		}
		#endregion
	}
}
