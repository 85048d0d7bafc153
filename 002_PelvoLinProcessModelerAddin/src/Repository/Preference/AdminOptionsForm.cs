/*
 * Shows an administrator options dialog with two tabs, one for repository settings and one for
 * logging preferences. Both tab controls are kept in one list, initialized and loaded together in
 * the constructor, and stored together on OK. The repository configuration is stored on OK and
 * reset when the dialog closes any other way.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference {
  #region class definition

  public class AdminOptionsForm : Form, Common.Localization.ILocalizableForm {

    private const int HLP_ADMIN_OPTIONS_TOPIC = 23800;

    /// <summary>
    /// Holds the preference controls treated alike by the constructor and the OK handler; each must
    /// implement IPreferencesControl.
    /// </summary>
    private ArrayList controls = new ArrayList();
    private Button buttonHelp;
    private Button buttonCancel;
    private Button buttonOK;
    private ToolTip toolTip;
    private RepositoryOptionsControl repositoryOptionsControl;
    private LoggingPrefControl loggingPrefControl;
    private TabControl tabControl;
    private TabPage tabPageConnection;
    private TabPage tabPageLogging;
    private IContainer components;
    private ImageList imageList1;

    #region constructor

    public AdminOptionsForm() {
      InitializeComponent();
      
			this.controls.Add(this.repositoryOptionsControl);
      this.controls.Add(this.loggingPrefControl);
      
      // Every control is initialized before any of them loads its preferences.
      foreach (IPreferencesControl control in this.controls) {
        control.Init(null);
      }

			foreach (IPreferencesControl control in this.controls) {
        control.LoadPreferences(false, true);
      }
      IconHelper.Instance.HandleEditionSensitivity(this);
      Common.Localization.FormHelper.Instance.LocalizeResources(this, 
        System.Reflection.Assembly.GetExecutingAssembly());
    }

    #endregion

    #region property accessors

    public string ResourceManagerBaseName {
      get {
        return "PelvoLin.ProcessModeler.Addin.Repository.Preference.Resources.AdminOptionsForm";
      }
    }

    #endregion
    public IContainer Components{
      get { return components; }
    }
    #region methods inherited

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region event-handler

    /// <summary>
    /// Stores every control's preferences first and then the repository configuration.
    /// </summary>
    void buttonOK_Click(object sender, EventArgs e) {
      foreach (IPreferencesControl control in this.controls) {
        control.StorePreferences();
      }
      repositoryOptionsControl.StoreConfiguration();
      this.DialogResult = DialogResult.OK;
    }

    void buttonHelp_Click(object sender, EventArgs e) {
      VisioDocumentHelper.ShowHelpTopic(HLP_ADMIN_OPTIONS_TOPIC);
    }

    /// <summary>
    /// Runs on any close that is not OK, including Cancel and the window's close box, and discards
    /// the repository configuration changes.
    /// </summary>
    void AdminOptionsForm_Closed(object sender, EventArgs e) {
      if (this.DialogResult != DialogResult.OK) {
        repositoryOptionsControl.ResetConfiguration();
      }
    }

    #endregion

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminOptionsForm));
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPageConnection = new System.Windows.Forms.TabPage();
      this.repositoryOptionsControl = new PelvoLin.ProcessModeler.Addin.Repository.Preference.RepositoryOptionsControl();
      this.tabPageLogging = new System.Windows.Forms.TabPage();
      this.loggingPrefControl = new PelvoLin.ProcessModeler.Addin.Preference.LoggingPrefControl();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.tabControl.SuspendLayout();
      this.tabPageConnection.SuspendLayout();
      this.tabPageLogging.SuspendLayout();
      this.SuspendLayout();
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
      // buttonOK
      // 
      this.buttonOK.AccessibleDescription = null;
      this.buttonOK.AccessibleName = null;
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.BackgroundImage = null;
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Font = null;
      this.buttonOK.Name = "buttonOK";
      this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // tabControl
      // 
      this.tabControl.AccessibleDescription = null;
      this.tabControl.AccessibleName = null;
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.BackgroundImage = null;
      this.tabControl.Controls.Add(this.tabPageConnection);
      this.tabControl.Controls.Add(this.tabPageLogging);
      this.tabControl.Font = null;
      this.tabControl.ImageList = this.imageList1;
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.toolTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
      // 
      // tabPageConnection
      // 
      this.tabPageConnection.AccessibleDescription = null;
      this.tabPageConnection.AccessibleName = null;
      resources.ApplyResources(this.tabPageConnection, "tabPageConnection");
      this.tabPageConnection.BackgroundImage = null;
      this.tabPageConnection.Controls.Add(this.repositoryOptionsControl);
      this.tabPageConnection.Font = null;
      this.tabPageConnection.Name = "tabPageConnection";
      this.toolTip.SetToolTip(this.tabPageConnection, resources.GetString("tabPageConnection.ToolTip"));
      // 
      // repositoryOptionsControl
      // 
      this.repositoryOptionsControl.AccessibleDescription = null;
      this.repositoryOptionsControl.AccessibleName = null;
      resources.ApplyResources(this.repositoryOptionsControl, "repositoryOptionsControl");
      this.repositoryOptionsControl.BackgroundImage = null;
      this.repositoryOptionsControl.Font = null;
      this.repositoryOptionsControl.Name = "repositoryOptionsControl";
      this.toolTip.SetToolTip(this.repositoryOptionsControl, resources.GetString("repositoryOptionsControl.ToolTip"));
      // 
      // tabPageLogging
      // 
      this.tabPageLogging.AccessibleDescription = null;
      this.tabPageLogging.AccessibleName = null;
      resources.ApplyResources(this.tabPageLogging, "tabPageLogging");
      this.tabPageLogging.BackgroundImage = null;
      this.tabPageLogging.Controls.Add(this.loggingPrefControl);
      this.tabPageLogging.Font = null;
      this.tabPageLogging.Name = "tabPageLogging";
      this.toolTip.SetToolTip(this.tabPageLogging, resources.GetString("tabPageLogging.ToolTip"));
      // 
      // loggingPrefControl
      // 
      this.loggingPrefControl.AccessibleDescription = null;
      this.loggingPrefControl.AccessibleName = null;
      resources.ApplyResources(this.loggingPrefControl, "loggingPrefControl");
      this.loggingPrefControl.BackgroundImage = null;
      this.loggingPrefControl.Font = null;
      this.loggingPrefControl.Name = "loggingPrefControl";
      this.toolTip.SetToolTip(this.loggingPrefControl, resources.GetString("loggingPrefControl.ToolTip"));
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "");
      this.imageList1.Images.SetKeyName(1, "");
      // 
      // AdminOptionsForm
      // 
      this.AcceptButton = this.buttonOK;
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Font = null;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AdminOptionsForm";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.Closed += new System.EventHandler(this.AdminOptionsForm_Closed);
      this.tabControl.ResumeLayout(false);
      this.tabPageConnection.ResumeLayout(false);
      this.tabPageLogging.ResumeLayout(false);
      this.ResumeLayout(false);

    }
 
  }

  #endregion

}
