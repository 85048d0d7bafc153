/*
 * Provides the repository preferences panel: the user keeps a list of database connection
 * configurations (add, edit, remove, set default, connect) and, outside admin mode, sets the
 * client repository options. Init fills the list from the working ConnectionConfigurations and
 * copies the Configuration values into the controls while the initializing flag is set, so the
 * check box handler does not write values back. Button handlers change the working copy; when the
 * active configuration is touched, they call SetActiveConnection, which writes to the registry,
 * passes the configuration to DBAccess and refreshes its stored server version. After each change
 * the list is rebuilt, and the rebuild also re-evaluates which buttons are enabled.
 * StorePreferences writes the settings back, and ReloadConfiguration restores the backup fields
 * captured when the control was created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference {

	/// <summary>
	/// Options dialog for the repository connection
	/// </summary>
	public class RepositoryOptionsControl: UserControl, IPreferencesControl, ILocalizableForm {
		#region Constants

		/// <summary>
		/// Resource key for the marker text appended after the default configuration's name in the
		/// list.
		/// </summary>
		public const String LIST_SERVER_ISDEFAULT_TEXT = "list.isDefault.text";
		public const String CONFIRM_REMOVE_SERVER_TEXT = "confirm.remove.text";

		#endregion Constants

		#region Fields

		private System.Windows.Forms.GroupBox groupBoxEdit;
		private Button buttonChange;
		private Button buttonAdd;
		private Button buttonRemove;
		private Button buttonSetDefault;
		private ListView listViewConnectionConfigurations;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderType;
		private GroupBox groupBoxRepositorySettings;
		private CheckBox checkBoxOpenForUpdate;
		private Label labelSearchResults;
		private CheckBox checkBoxUseRepository;
		private System.ComponentModel.IContainer components;
		private ColumnHeader columnHeaderVersion;
		private ImageList imageListLogos;
		private ToolTip toolTip;
		/// <summary>
		/// Matches the column order set in InitializeComponent: Type 0, Name 1, Version 2, State 3.
		/// </summary>
		public int StateColumnIndex = 3;
		private ColumnHeader columnHeaderState;
		private Button buttonConnect;
		/// <summary>
		/// Working copy that every button handler edits. The backup fields below are captured once,
		/// when the control is constructed, and ResetConfiguration restores them.
		/// </summary>
		private ConnectionConfigurations connectionConfiguration = new ConnectionConfigurations();
		private ConnectionConfigurations connectionConfigurationBackup = new ConnectionConfigurations();
		private string activeConnectionConfigIdBackup = ConnectionConfigurations.ActiveConnectionConfigId;
		private bool useRepositoryBackup = Configuration.UseRepository;
		private FormResourceManager formResourceManager;
		private Label label1;
		private NumericUpDown numericUpDownExplorerRefreshInterval;
		private Label label2;
		private NumericUpDown numericUpDownSearchResults;
		private GroupBox groupBox1;
		private RadioButton radioButtonAskUser;
		private RadioButton radioButtonCreateNewRevision;
		private RadioButton radioButtonCreateNewDocument;
		/// <summary>
		/// True while Init runs, so programmatic changes to checkBoxUseRepository do not trigger
		/// SetActiveConnection.
		/// </summary>
		private bool initializing;
		/// <summary>
		/// Gives the State column text for the active configuration. SetActiveConnection replaces
		/// it with an instance created with true.
		/// </summary>
		private RepositoryAccessPermission repositoryAccessPermission = new RepositoryAccessPermission(false);

		#endregion Fields

		#region Construction and Destruction
		
		public RepositoryOptionsControl() {
			InitializeComponent();

			formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			listViewConnectionConfigurations.ListViewItemSorter = new ListViewItemSorter(listViewConnectionConfigurations);

			// In admin mode the settings group is hidden, and its height is moved to the edit
			// group so the connection list grows while the control shrinks.
			if(ConnectionConfigurations.IsAdmin) {
				groupBoxRepositorySettings.Visible = false;
				this.Height -= groupBoxRepositorySettings.Height;
				groupBoxEdit.Height += groupBoxRepositorySettings.Height;
			}

			// Ranges are set before Init because FormatForm assigns the Configuration values to
			// Value, and NumericUpDown throws when a value is outside Minimum..Maximum.
			numericUpDownSearchResults.Minimum = new decimal(0);
			numericUpDownSearchResults.Maximum = new decimal(9999);
			numericUpDownSearchResults.Increment = new decimal(50);
			numericUpDownExplorerRefreshInterval.Minimum = new decimal(1);
			numericUpDownExplorerRefreshInterval.Maximum = new decimal(9999);
			numericUpDownExplorerRefreshInterval.Increment = new decimal(1);

			Init();
		}


		#endregion Construction and Destruction

		#region IPreferencesControl Members

		/// <summary>
		/// The document argument is not used; the control always reloads from the static
		/// configuration.
		/// </summary>
		public void Init(VisioDocument visioDocument) {
			Init();
		}

		/// <summary>
		/// Loads the connection list and the settings into the control
		/// </summary>
		private void Init() {
			// The flag must stay set across FormatForm, since setting
			// checkBoxUseRepository.Checked raises CheckedChanged.
			initializing = true;
			LoadConnectionConfigurationList(ConnectionConfigurations.ActiveConnectionConfigId);
			FormatForm();
			initializing = false;
		}

		/// <summary>
		/// Stores the preferences 
		/// </summary>
		/// <returns>true if the preferences stored successfully, otherwise false.</returns>
		public bool StorePreferences() {
			// Always reports success; any failure in StoreConfiguration surfaces as an exception.
			StoreConfiguration();
			return true;
		}

		/// <summary>
		/// Checks the values set in the control
		/// </summary>
		/// <returns>true if all settings ok, otherwise false.</returns>
		public bool ControlSettings() {
			// No checks are done here; the NumericUpDown ranges already bound the numeric inputs.
			return true;
		}

		/// <summary>
		/// Loads preferences or defaults
		/// </summary>
		public void LoadPreferences(bool loadDefault, bool resetAll) {
			// Reloads only when a full reset is requested or the panel is showing.
			if(resetAll || Visible) {
				ReloadConfiguration();
			}
		}

		#endregion IPreferencesControl Members

		#region ILocalizableForm Members

		public string ResourceManagerBaseName {
			get {
				return "PelvoLin.ProcessModeler.Addin.Repository.Preference.Resources.RepositoryOptionsControl";
			}
		}

		public System.ComponentModel.IContainer Components {
			get {
				return components;
			}
		}

		public string GetFormResourceString(String key) {
			// Returns an empty string when localization failed to produce a manager, so callers
			// can concatenate safely.
			if(formResourceManager != null) {
				return formResourceManager.GetStringValueOrNull(key);
			} else {
				return "";
			}
		}

		#endregion ILocalizableForm Members
		#region Operations

		/// <summary>
		/// Stores configuration settings. 
		/// </summary>
		public void StoreConfiguration() {
			// The client-only settings are written only for clients, but the connection list is
			// stored to the registry in every case.
			if(ConnectionConfigurations.IsClient) {
				Configuration.UseRepository = checkBoxUseRepository.Checked;
				Configuration.OpenForUpdate = checkBoxOpenForUpdate.Checked;
				Configuration.AlwaysCreateNewRevision = radioButtonCreateNewRevision.Checked;
				Configuration.AlwaysCreateNewDocument = radioButtonCreateNewDocument.Checked;
				// Both values are bounded to 0..9999 by the control ranges, so the conversion to
				// int cannot overflow.
				Configuration.MaximumSearchResults = Convert.ToInt32(numericUpDownSearchResults.Value);
				Configuration.ExplorerRefreshInterval = Convert.ToInt32(numericUpDownExplorerRefreshInterval.Value);
			}
			connectionConfiguration.StoreToRegistry();
		}

		/// <summary>
		/// Resets configuration to the backup state (before last store)
		/// </summary>
		public void ResetConfiguration() {
			// The backed-up list goes to the registry first, then the static active id and the
			// UseRepository flag are put back.
			connectionConfigurationBackup.StoreToRegistry();
			
			ConnectionConfigurations.ActiveConnectionConfigId = activeConnectionConfigIdBackup;
			Configuration.UseRepository = useRepositoryBackup;
		}

		/// <summary>
		/// Discards the in-memory edits by replacing the working copy with a new instance, then
		/// rebuilds the list and settings.
		/// </summary>
		public void ReloadConfiguration() {
			ResetConfiguration();
			connectionConfiguration = new ConnectionConfigurations();
			Init();
		}

		#endregion Operations

		#region Implementation

		/// <summary>
		/// The components container owns imageListLogos and toolTip, so disposing it releases both.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Form Elements
		
		/// <summary>
		/// Builds the layout from the localized resources. radioButtonAskUser starts checked, and
		/// the list sorts ascending through the custom sorter set in the constructor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PelvoLin.ProcessModeler.Addin.Repository.Preference.RepositoryOptionsControl));
			this.groupBoxEdit = new System.Windows.Forms.GroupBox();
			this.buttonConnect = new System.Windows.Forms.Button();
			this.buttonChange = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonSetDefault = new System.Windows.Forms.Button();
			this.listViewConnectionConfigurations = new System.Windows.Forms.ListView();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderState = new System.Windows.Forms.ColumnHeader();
			this.imageListLogos = new System.Windows.Forms.ImageList(this.components);
			this.groupBoxRepositorySettings = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonCreateNewDocument = new System.Windows.Forms.RadioButton();
			this.radioButtonCreateNewRevision = new System.Windows.Forms.RadioButton();
			this.radioButtonAskUser = new System.Windows.Forms.RadioButton();
			this.numericUpDownSearchResults = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.numericUpDownExplorerRefreshInterval = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxOpenForUpdate = new System.Windows.Forms.CheckBox();
			this.labelSearchResults = new System.Windows.Forms.Label();
			this.checkBoxUseRepository = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxEdit.SuspendLayout();
			this.groupBoxRepositorySettings.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSearchResults)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExplorerRefreshInterval)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxEdit
			// 
			resources.ApplyResources(this.groupBoxEdit, "groupBoxEdit");
			this.groupBoxEdit.Controls.Add(this.buttonConnect);
			this.groupBoxEdit.Controls.Add(this.buttonChange);
			this.groupBoxEdit.Controls.Add(this.buttonAdd);
			this.groupBoxEdit.Controls.Add(this.buttonRemove);
			this.groupBoxEdit.Controls.Add(this.buttonSetDefault);
			this.groupBoxEdit.Controls.Add(this.listViewConnectionConfigurations);
			this.groupBoxEdit.Name = "groupBoxEdit";
			this.groupBoxEdit.TabStop = false;
			// 
			// buttonConnect
			// 
			resources.ApplyResources(this.buttonConnect, "buttonConnect");
			this.buttonConnect.Name = "buttonConnect";
			this.toolTip.SetToolTip(this.buttonConnect, resources.GetString("buttonConnect.ToolTip"));
			this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
			// 
			// buttonChange
			// 
			resources.ApplyResources(this.buttonChange, "buttonChange");
			this.buttonChange.Name = "buttonChange";
			this.toolTip.SetToolTip(this.buttonChange, resources.GetString("buttonChange.ToolTip"));
			this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.toolTip.SetToolTip(this.buttonAdd, resources.GetString("buttonAdd.ToolTip"));
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonSetDefault
			// 
			resources.ApplyResources(this.buttonSetDefault, "buttonSetDefault");
			this.buttonSetDefault.Name = "buttonSetDefault";
			this.toolTip.SetToolTip(this.buttonSetDefault, resources.GetString("buttonSetDefault.ToolTip"));
			this.buttonSetDefault.Click += new System.EventHandler(this.buttonSetDefault_Click);
			// 
			// listViewConnectionConfigurations
			// 
			resources.ApplyResources(this.listViewConnectionConfigurations, "listViewConnectionConfigurations");
			this.listViewConnectionConfigurations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderType,
            this.columnHeaderName,
            this.columnHeaderVersion,
            this.columnHeaderState});
			this.listViewConnectionConfigurations.FullRowSelect = true;
			this.listViewConnectionConfigurations.HideSelection = false;
			this.listViewConnectionConfigurations.MultiSelect = false;
			this.listViewConnectionConfigurations.Name = "listViewConnectionConfigurations";
			this.listViewConnectionConfigurations.SmallImageList = this.imageListLogos;
			this.listViewConnectionConfigurations.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewConnectionConfigurations, resources.GetString("listViewConnectionConfigurations.ToolTip"));
			this.listViewConnectionConfigurations.UseCompatibleStateImageBehavior = false;
			this.listViewConnectionConfigurations.View = System.Windows.Forms.View.Details;
			this.listViewConnectionConfigurations.DoubleClick += new System.EventHandler(this.listViewConnectionConfigurations_DoubleClick);
			this.listViewConnectionConfigurations.SelectedIndexChanged += new System.EventHandler(this.listViewConnectionConfigurations_SelectedIndexChanged);
			// 
			// columnHeaderType
			// 
			resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderVersion
			// 
			resources.ApplyResources(this.columnHeaderVersion, "columnHeaderVersion");
			// 
			// columnHeaderState
			// 
			resources.ApplyResources(this.columnHeaderState, "columnHeaderState");
			// 
			// imageListLogos
			// 
			this.imageListLogos.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLogos.ImageStream")));
			this.imageListLogos.TransparentColor = System.Drawing.Color.RosyBrown;
			this.imageListLogos.Images.SetKeyName(0, "");
			this.imageListLogos.Images.SetKeyName(1, "");
			this.imageListLogos.Images.SetKeyName(2, "");
			// 
			// groupBoxRepositorySettings
			// 
			resources.ApplyResources(this.groupBoxRepositorySettings, "groupBoxRepositorySettings");
			this.groupBoxRepositorySettings.Controls.Add(this.groupBox1);
			this.groupBoxRepositorySettings.Controls.Add(this.numericUpDownSearchResults);
			this.groupBoxRepositorySettings.Controls.Add(this.label2);
			this.groupBoxRepositorySettings.Controls.Add(this.numericUpDownExplorerRefreshInterval);
			this.groupBoxRepositorySettings.Controls.Add(this.label1);
			this.groupBoxRepositorySettings.Controls.Add(this.checkBoxOpenForUpdate);
			this.groupBoxRepositorySettings.Controls.Add(this.labelSearchResults);
			this.groupBoxRepositorySettings.Controls.Add(this.checkBoxUseRepository);
			this.groupBoxRepositorySettings.Name = "groupBoxRepositorySettings";
			this.groupBoxRepositorySettings.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioButtonCreateNewDocument);
			this.groupBox1.Controls.Add(this.radioButtonCreateNewRevision);
			this.groupBox1.Controls.Add(this.radioButtonAskUser);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// radioButtonCreateNewDocument
			// 
			resources.ApplyResources(this.radioButtonCreateNewDocument, "radioButtonCreateNewDocument");
			this.radioButtonCreateNewDocument.Name = "radioButtonCreateNewDocument";
			this.toolTip.SetToolTip(this.radioButtonCreateNewDocument, resources.GetString("radioButtonCreateNewDocument.ToolTip"));
			// 
			// radioButtonCreateNewRevision
			// 
			resources.ApplyResources(this.radioButtonCreateNewRevision, "radioButtonCreateNewRevision");
			this.radioButtonCreateNewRevision.Name = "radioButtonCreateNewRevision";
			this.toolTip.SetToolTip(this.radioButtonCreateNewRevision, resources.GetString("radioButtonCreateNewRevision.ToolTip"));
			// 
			// radioButtonAskUser
			// 
			this.radioButtonAskUser.Checked = true;
			resources.ApplyResources(this.radioButtonAskUser, "radioButtonAskUser");
			this.radioButtonAskUser.Name = "radioButtonAskUser";
			this.radioButtonAskUser.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonAskUser, resources.GetString("radioButtonAskUser.ToolTip"));
			// 
			// numericUpDownSearchResults
			// 
			resources.ApplyResources(this.numericUpDownSearchResults, "numericUpDownSearchResults");
			this.numericUpDownSearchResults.Name = "numericUpDownSearchResults";
			this.toolTip.SetToolTip(this.numericUpDownSearchResults, resources.GetString("numericUpDownSearchResults.ToolTip"));
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// numericUpDownExplorerRefreshInterval
			// 
			resources.ApplyResources(this.numericUpDownExplorerRefreshInterval, "numericUpDownExplorerRefreshInterval");
			this.numericUpDownExplorerRefreshInterval.Name = "numericUpDownExplorerRefreshInterval";
			this.toolTip.SetToolTip(this.numericUpDownExplorerRefreshInterval, resources.GetString("numericUpDownExplorerRefreshInterval.ToolTip"));
			this.numericUpDownExplorerRefreshInterval.Leave += new System.EventHandler(this.numericUpDownExplorerRefreshInterval_Leave);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// checkBoxOpenForUpdate
			// 
			resources.ApplyResources(this.checkBoxOpenForUpdate, "checkBoxOpenForUpdate");
			this.checkBoxOpenForUpdate.Name = "checkBoxOpenForUpdate";
			this.toolTip.SetToolTip(this.checkBoxOpenForUpdate, resources.GetString("checkBoxOpenForUpdate.ToolTip"));
			// 
			// labelSearchResults
			// 
			resources.ApplyResources(this.labelSearchResults, "labelSearchResults");
			this.labelSearchResults.Name = "labelSearchResults";
			this.toolTip.SetToolTip(this.labelSearchResults, resources.GetString("labelSearchResults.ToolTip"));
			// 
			// checkBoxUseRepository
			// 
			resources.ApplyResources(this.checkBoxUseRepository, "checkBoxUseRepository");
			this.checkBoxUseRepository.Name = "checkBoxUseRepository";
			this.toolTip.SetToolTip(this.checkBoxUseRepository, resources.GetString("checkBoxUseRepository.ToolTip"));
			this.checkBoxUseRepository.CheckedChanged += new System.EventHandler(this.checkBoxUseRepository_CheckedChanged);
			// 
			// toolTip
			// 
			this.toolTip.ShowAlways = true;
			// 
			// RepositoryOptionsControl
			// 
			this.Controls.Add(this.groupBoxRepositorySettings);
			this.Controls.Add(this.groupBoxEdit);
			this.Name = "RepositoryOptionsControl";
			resources.ApplyResources(this, "$this");
			this.groupBoxEdit.ResumeLayout(false);
			this.groupBoxRepositorySettings.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSearchResults)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExplorerRefreshInterval)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion Form Elements

		/// <summary>
		/// Format control
		/// </summary>
		private void FormatForm() {
			checkBoxUseRepository.Checked = Configuration.UseRepository;
			checkBoxOpenForUpdate.Checked = Configuration.OpenForUpdate;
			bool alwaysCreateNewRevision = Configuration.AlwaysCreateNewRevision;
			bool alwaysCreateNewDocument = Configuration.AlwaysCreateNewDocument;
			// Maps the two flags onto three radio buttons, with revision taking precedence.
			// Example: both true gives CreateNewRevision; both false gives AskUser.
			radioButtonAskUser.Checked = !alwaysCreateNewRevision && !alwaysCreateNewDocument;
			radioButtonCreateNewRevision.Checked = alwaysCreateNewRevision;
			radioButtonCreateNewDocument.Checked = alwaysCreateNewDocument && !alwaysCreateNewRevision;
			numericUpDownSearchResults.Value = Configuration.MaximumSearchResults;
			numericUpDownExplorerRefreshInterval.Value = Configuration.ExplorerRefreshInterval;
			UpdateControls();
		}

		/// <summary>
		/// Updates the controls (enabled/disabled)
		/// </summary>
		private void UpdateControls() {
			// Using the repository requires at least one configuration. Outside Init, the forced
			// uncheck raises checkBoxUseRepository_CheckedChanged, which writes UseRepository and
			// calls SetActiveConnection.
			checkBoxUseRepository.Enabled = listViewConnectionConfigurations.Items.Count > 0;
			if(!checkBoxUseRepository.Enabled) {
				checkBoxUseRepository.Checked = false;
			}
			// Per-item buttons need a selected row whose Tag holds a configuration id.
			if(listViewConnectionConfigurations.Items.Count > 0 &&
				listViewConnectionConfigurations.SelectedItems.Count > 0 &&
				listViewConnectionConfigurations.SelectedItems[0].Tag != null) {
				buttonChange.Enabled = true;
				buttonRemove.Enabled = true;
				buttonSetDefault.Enabled = true;
				buttonConnect.Enabled = true;
			} else {
				buttonChange.Enabled = false;
				buttonRemove.Enabled = false;
				buttonSetDefault.Enabled = false;
				buttonConnect.Enabled = false;
			}
		}

		/// <summary>
		/// Loads the list with connection configurations 
		/// </summary>
		private void LoadConnectionConfigurationList(String selectedConfigId) {
			// The list is fully rebuilt, and the selection is restored by matching
			// selectedConfigId against each id; a null id leaves nothing selected.
			listViewConnectionConfigurations.Items.Clear();

			foreach(ConnectionConfig config in connectionConfiguration.ConnectionConfigs) {
				ListViewItem item = new ListViewItem();
				item.Font = new Font("Microsoft Sans Serif", 9F);
				// Indexes follow the image order in imageListLogos. Any other type keeps no image.
				switch(config.Type) {
					case "Oracle":
						item.ImageIndex = 0;
						break;
					case "MySQL":
						item.ImageIndex = 1;
						break;
					case "MSSQL":
						item.ImageIndex = 2;
						break;
				}

				item.Text = config.Type;
				// For example, the default entry is shown as its name, a space, then the localized
				// marker text.
				item.SubItems.Add(config.Name + (config.Id == connectionConfiguration.DefaultConnectionConfigId ? " " + GetFormResourceString(LIST_SERVER_ISDEFAULT_TEXT) : ""));
				item.SubItems.Add(config.Version);
				// Only the active configuration shows a live state; all other rows show the
				// localized "none" state.
				item.SubItems.Add(config.Id == ConnectionConfigurations.ActiveConnectionConfigId ? repositoryAccessPermission.GetConnectionStateAsString() : CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.none"));
				item.Tag = config.Id;

				if(selectedConfigId == config.Id) {
					item.Selected = true;
				}
				listViewConnectionConfigurations.Items.Add(item);
			}

			UpdateControls();
		}

		/// <summary>
		/// Persists the working list, points DBAccess at the active configuration, and updates its
		/// stored version and password settings when they differ.
		/// </summary>
		private void SetActiveConnection() {
			connectionConfiguration.StoreToRegistry();

			ConnectionConfig currentConnectionConfig = connectionConfiguration.GetActiveConnectionConfig(); 
			DBAccess.Instance.SetNewConfiguration(currentConnectionConfig);
			// An empty configuration skips the server query, but the list is still reloaded below.
			if(!(currentConnectionConfig is EmptyConnectionConfig)) {
				try {
					repositoryAccessPermission = new RepositoryAccessPermission(true);
					
					// Prompt for PM user password changed
					bool promptForPasswordChanged = currentConnectionConfig.PromptForPmUserPassword != 
						new ConnectionConfigurations().GetActiveConnectionConfig().PromptForPmUserPassword;

					String testServerVersion = String.Empty;
					
					// The version is queried only when the server is reported available. Otherwise
					// it stays empty, which differs from a stored version and so takes the update
					// branch, clearing Version.
					if(DBAccess.ServerAvailability == DBAccess.ServerAvailabilityStatus.Available) {
						testServerVersion = repositoryAccessPermission.GetServerVersion();
					}
					// Example: a stored "1.0" with a server reporting "1.1" updates the entry and
					// writes it to the registry again.
					if(!testServerVersion.Equals(currentConnectionConfig.Version) || promptForPasswordChanged) {
						currentConnectionConfig.Version = testServerVersion;
						currentConnectionConfig.PromptForPmUserPassword = new ConnectionConfigurations().GetActiveConnectionConfig().PromptForPmUserPassword;
						currentConnectionConfig.PmUserPassword = new ConnectionConfigurations().GetActiveConnectionConfig().PmUserPassword;
						connectionConfiguration.InsertConnectionConfig(currentConnectionConfig);
						connectionConfiguration.StoreToRegistry();
					}
				} catch(Exception exc) {
					ExceptionUtil.Instance.ShowException(exc);
				}
			}
			LoadConnectionConfigurationList(currentConnectionConfig.Id);
		}

		#endregion Implementation

		/// <summary>
		/// Changes an entry in the connection configuration
		/// </summary>
		private void buttonChange_Click(object sender, EventArgs e) {
			// Double-click also routes here, so the selection and its string Tag are checked
			// first.
			if(listViewConnectionConfigurations.SelectedItems.Count > 0 && listViewConnectionConfigurations.SelectedItems[0].Tag is String) {
				ConnectionConfigForm frmEdit = new ConnectionConfigForm(true, true);
				frmEdit.Edit(connectionConfiguration.GetConnectionConfig((String)listViewConnectionConfigurations.SelectedItems[0].Tag));
				if(frmEdit.ShowDialog() == DialogResult.OK) {
					// Checked before the insert, which may replace the entry under this id.
					bool isActiveConfig = ((String)listViewConnectionConfigurations.SelectedItems[0].Tag).Equals(ConnectionConfigurations.ActiveConnectionConfigId);
					connectionConfiguration.InsertConnectionConfig(frmEdit.Connection);
					if(isActiveConfig) {
						SetActiveConnection();
					}
					// If SetActiveConnection ran, it already rebuilt the list with the active item
					// selected, and that item is the edited one.
					LoadConnectionConfigurationList((String)listViewConnectionConfigurations.SelectedItems[0].Tag);
				}
			}
		}

		/// <summary>
		/// Adds an entry to the connection configuration
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e) {
			ConnectionConfigForm frmEdit = new ConnectionConfigForm(true, true);
			frmEdit.New();
			if(frmEdit.ShowDialog() == DialogResult.OK) {
				// Checked before the insert; when this is the first configuration, the registry
				// and DBAccess are refreshed at once.
				bool firstConfig = connectionConfiguration.IsEmpty;
				connectionConfiguration.InsertConnectionConfig(frmEdit.Connection);
				if(firstConfig) {
					SetActiveConnection();
				}
				LoadConnectionConfigurationList(frmEdit.Connection.Id);
			}
		}

		/// <summary>
		/// Removes an entry from the configuration and registry. Asks for confirmation before removing
		/// </summary>
		private void buttonRemove_Click(object sender, EventArgs e) {
			if(listViewConnectionConfigurations.SelectedItems.Count > 0 && listViewConnectionConfigurations.SelectedItems[0].Tag is String) {

				if(MessageBox.Show(GetFormResourceString(CONFIRM_REMOVE_SERVER_TEXT), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK) {
					// Evaluated before deletion, since the id no longer exists afterwards.
					bool isActiveConfig = ((String)listViewConnectionConfigurations.SelectedItems[0].Tag).Equals(ConnectionConfigurations.ActiveConnectionConfigId);
					connectionConfiguration.DeleteConnectionConfig((String)listViewConnectionConfigurations.SelectedItems[0].Tag);
					if(isActiveConfig) {
						SetActiveConnection();
					}
					// The removed row cannot be reselected, so the selection falls back to the
					// active id.
					LoadConnectionConfigurationList(ConnectionConfigurations.ActiveConnectionConfigId);
				}
			}
		}

		/// <summary>
		/// Sets the default connection configuration
		/// </summary>
		private void buttonSetDefault_Click(object sender, EventArgs e) {
			if(listViewConnectionConfigurations.SelectedItems.Count > 0 && listViewConnectionConfigurations.SelectedItems[0].Tag is String) {
				// The default is changed only in memory; it reaches the registry with the next
				// StoreToRegistry call.
				connectionConfiguration.DefaultConnectionConfigId = (String)listViewConnectionConfigurations.SelectedItems[0].Tag;
				LoadConnectionConfigurationList((String)listViewConnectionConfigurations.SelectedItems[0].Tag);
			}
		}

		private void checkBoxUseRepository_CheckedChanged(object sender, EventArgs e) {
			// Reacts only to user changes, not to Init.
			if(!initializing) {
				Configuration.UseRepository = checkBoxUseRepository.Checked;
				SetActiveConnection();
				// The cast needs a selected row; without one, the list was already rebuilt by
				// SetActiveConnection.
				if(listViewConnectionConfigurations.SelectedItems.Count > 0) {
					LoadConnectionConfigurationList((String)listViewConnectionConfigurations.SelectedItems[0].Tag);
				}
			}
		}

		private void listViewConnectionConfigurations_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateControls();
		}

		private void listViewConnectionConfigurations_DoubleClick(object sender, EventArgs e) {
			buttonChange_Click(sender, e);
		}

		private void buttonConnect_Click(object sender, EventArgs e) {
			// Reads SelectedItems[0] without a guard; the button is enabled only while a tagged
			// row is selected (UpdateControls).
			if(!ConnectionConfigurations.ActiveConnectionConfigId.Equals((String)listViewConnectionConfigurations.SelectedItems[0].Tag)) {
				ConnectionConfigurations.ActiveConnectionConfigId = (String)listViewConnectionConfigurations.SelectedItems[0].Tag;
			} 
			// When the repository is off and the user answers Yes, checking the box raises
			// CheckedChanged, which activates and reloads. With No, or when already on, activation
			// happens directly.
			if(!checkBoxUseRepository.Checked && 
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.question.connect"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				checkBoxUseRepository.Checked = true;
			} else {
				SetActiveConnection();
				LoadConnectionConfigurationList((String)listViewConnectionConfigurations.SelectedItems[0].Tag);
			}
		}

        private void numericUpDownExplorerRefreshInterval_Leave(object sender, EventArgs e)
        {
			// Reading Value makes the control parse any typed text and clamp it to 1..9999, and
			// assigning it back commits the entry when the field loses focus.
			numericUpDownExplorerRefreshInterval.Value = numericUpDownExplorerRefreshInterval.Value;
        }
	}
}
