/*
 * Shows a window with two tabs, one that browses the repository and one that searches it, plus a
 * status bar naming the current user. The constructor builds the designer controls and localizes
 * them, keeping the resource manager that later supplies the status labels. It then subscribes to
 * the explorer control's status event and fills the status bar once. Each time the window is
 * activated it registers itself as the factory's default and reloads both tabs if the current
 * repository id differs from the one the explorer control holds. Closing the window removes it
 * from the factory, and F1 on the tabs opens the help topic for the selected tab.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
    /// <summary>
    /// Summary description for FrmRepository.
    /// </summary>
    public class RepositoryExplorerForm : Form, ILocalizableForm
    {
        /// <summary>
        /// Resource keys for the three status panel labels; UpdateStatusBar appends ": " and the
        /// user's value to each label.
        /// </summary>
        private const string STATUS_LOGIN_TEXT = "status.login.text";
        private const string STATUS_PRIVILEGES_TEXT = "status.privileges.text";
        private const string STATUS_GROUPS_TEXT = "status.groups.text";
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageExplorer;
        private System.Windows.Forms.TabPage tabPageSearch;
        private RepositoryExplorerControl repositoryExplorerControl;
        private RepositorySearchControl repositorySearchControl;
        private StatusBar statusBar;
        private StatusBarPanel statusBarPanelUserPrivilege;
        private StatusBarPanel statusBarPanelUserGroups;
        private System.ComponentModel.IContainer components;
        private StatusBarPanel statusBarPanelUserLogin;
        /// <summary>
        /// Set by LocalizeResources in the constructor and read by GetResourceString, so it must be
        /// assigned before UpdateStatusBar first runs.
        /// </summary>
        private FormResourceManager formResourceManager;

        public RepositoryExplorerForm()
        {
            InitializeComponent();
            IconHelper.Instance.HandleEditionSensitivity(this);

            // Has to run before the UpdateStatusBar call at the end of the constructor, because
            // the status labels are looked up through the manager stored here.
            formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.
                LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

            // Lets the explorer control ask this form to rebuild the status bar, in addition to
            // the initial fill just below.
            repositoryExplorerControl.UpdateStatusBar += new UpdateStatusBarEventHandler(UpdateStatusBar);
            UpdateStatusBar();

        }

        #region Localization

        /// <summary>
        /// Returns the base name of the resource manager that is responsible for the form. 
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Repository.Explorer.Resources.RepositoryExplorerForm";
            }
        }

        /// <summary>
        /// Returns all components that are created by the designer.
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get
            {
                return components;
            }
        }

        /// <summary>
        /// Returns the string associated with the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetResourceString(string key)
        {
            // Looks up the key in the manager kept from localization, so it only works after the
            // constructor has stored that manager.
            return FormResourceManager.GetString(formResourceManager, key);
        }


        /// <summary>
        /// Refreshes the repository explorer.
        /// </summary>
        /// <param name="waitCursor"></param>
        public void RefreshExplorer(bool waitCursor)
        {
            repositoryExplorerControl.RefreshExplorer(waitCursor);
        }

        #endregion Localization

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The container owns the tooltip and image list, which were created with it in
                // InitializeComponent.
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer stuff
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryExplorerForm));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.repositoryExplorerControl = new PelvoLin.ProcessModeler.Addin.Repository.Explorer.RepositoryExplorerControl();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageExplorer = new System.Windows.Forms.TabPage();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statusBarPanelUserLogin = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelUserPrivilege = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelUserGroups = new System.Windows.Forms.StatusBarPanel();
            this.tabPageSearch = new System.Windows.Forms.TabPage();
            this.repositorySearchControl = new PelvoLin.ProcessModeler.Addin.Repository.Explorer.RepositorySearchControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.tabControl.SuspendLayout();
            this.tabPageExplorer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUserLogin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUserPrivilege)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUserGroups)).BeginInit();
            this.tabPageSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // repositoryExplorerControl
            // 
            this.repositoryExplorerControl.AccessibleDescription = null;
            this.repositoryExplorerControl.AccessibleName = null;
            resources.ApplyResources(this.repositoryExplorerControl, "repositoryExplorerControl");
            this.repositoryExplorerControl.BackgroundImage = null;
            this.repositoryExplorerControl.Font = null;
            this.repositoryExplorerControl.Name = "repositoryExplorerControl";
            this.toolTip.SetToolTip(this.repositoryExplorerControl, resources.GetString("repositoryExplorerControl.ToolTip"));
            // 
            // tabControl
            // 
            this.tabControl.AccessibleDescription = null;
            this.tabControl.AccessibleName = null;
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.BackgroundImage = null;
            this.tabControl.Controls.Add(this.tabPageExplorer);
            this.tabControl.Controls.Add(this.tabPageSearch);
            this.tabControl.Font = null;
            this.tabControl.ImageList = this.imageList;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.toolTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
            this.tabControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tabControl_KeyUp);
            // 
            // tabPageExplorer
            // 
            this.tabPageExplorer.AccessibleDescription = null;
            this.tabPageExplorer.AccessibleName = null;
            resources.ApplyResources(this.tabPageExplorer, "tabPageExplorer");
            this.tabPageExplorer.BackgroundImage = null;
            this.tabPageExplorer.Controls.Add(this.statusBar);
            this.tabPageExplorer.Controls.Add(this.repositoryExplorerControl);
            this.tabPageExplorer.Font = null;
            this.tabPageExplorer.Name = "tabPageExplorer";
            this.toolTip.SetToolTip(this.tabPageExplorer, resources.GetString("tabPageExplorer.ToolTip"));
            // 
            // statusBar
            // 
            this.statusBar.AccessibleDescription = null;
            this.statusBar.AccessibleName = null;
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.BackgroundImage = null;
            this.statusBar.Font = null;
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelUserLogin,
            this.statusBarPanelUserPrivilege,
            this.statusBarPanelUserGroups});
            this.statusBar.ShowPanels = true;
            this.statusBar.SizingGrip = false;
            this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
            // 
            // statusBarPanelUserLogin
            // 
            resources.ApplyResources(this.statusBarPanelUserLogin, "statusBarPanelUserLogin");
            this.statusBarPanelUserLogin.Icon = null;
            // 
            // statusBarPanelUserPrivilege
            // 
            resources.ApplyResources(this.statusBarPanelUserPrivilege, "statusBarPanelUserPrivilege");
            this.statusBarPanelUserPrivilege.Icon = null;
            // 
            // statusBarPanelUserGroups
            // 
            resources.ApplyResources(this.statusBarPanelUserGroups, "statusBarPanelUserGroups");
            this.statusBarPanelUserGroups.Icon = null;
            // 
            // tabPageSearch
            // 
            this.tabPageSearch.AccessibleDescription = null;
            this.tabPageSearch.AccessibleName = null;
            resources.ApplyResources(this.tabPageSearch, "tabPageSearch");
            this.tabPageSearch.BackgroundImage = null;
            this.tabPageSearch.Controls.Add(this.repositorySearchControl);
            this.tabPageSearch.Font = null;
            this.tabPageSearch.Name = "tabPageSearch";
            this.toolTip.SetToolTip(this.tabPageSearch, resources.GetString("tabPageSearch.ToolTip"));
            // 
            // repositorySearchControl
            // 
            this.repositorySearchControl.AccessibleDescription = null;
            this.repositorySearchControl.AccessibleName = null;
            resources.ApplyResources(this.repositorySearchControl, "repositorySearchControl");
            this.repositorySearchControl.BackgroundImage = null;
            this.repositorySearchControl.DisableBpdOnly = true;
            this.repositorySearchControl.DisableOpenForUpdate = true;
            this.repositorySearchControl.FolderDocumentData = null;
            this.repositorySearchControl.Font = null;
            this.repositorySearchControl.Name = "repositorySearchControl";
            this.repositorySearchControl.OpenForUpdate = false;
            this.repositorySearchControl.OpenSelectedDocumentImmediately = true;
            this.toolTip.SetToolTip(this.repositorySearchControl, resources.GetString("repositorySearchControl.ToolTip"));
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // RepositoryExplorerForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.tabControl);
            this.Font = null;
            this.Name = "RepositoryExplorerForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Closed += new System.EventHandler(this.RepositoryExplorerForm_Closed);
            this.Activated += new System.EventHandler(this.RepositoryExplorerForm_Activated);
            this.tabControl.ResumeLayout(false);
            this.tabPageExplorer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUserLogin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUserPrivilege)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUserGroups)).EndInit();
            this.tabPageSearch.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Updates the status bar with the own login, privileges and groups.
        /// </summary>
        private void UpdateStatusBar()
        {
            // Each call first resets every panel to its bare label, so calling again replaces the
            // user suffix instead of adding a second one.
            statusBarPanelUserLogin.Text = GetResourceString(STATUS_LOGIN_TEXT);
            statusBarPanelUserPrivilege.Text = GetResourceString(STATUS_PRIVILEGES_TEXT);
            statusBarPanelUserGroups.Text = GetResourceString(STATUS_GROUPS_TEXT);
            try
            {
                User user = new User();
                UserData userData = user.GetCurrentUserData();
                // With no current user data the panels keep only their labels.
                if (userData != null)
                {
                    statusBarPanelUserLogin.Text += ": " + userData.Login;
                    statusBarPanelUserPrivilege.Text += ": " + userData.Privilege;
                    Group group = new Group();
                    // The groups panel shows all of the user's groups as one string, looked up by
                    // user id.
                    statusBarPanelUserGroups.Text += ": " + group.GetGroupsOfUserAsString(userData.UserId);
                }
            }
            catch (Exception e)
            {
                // A failure is logged at error and debug level and shown to the user; the panels
                // keep the labels and any suffixes set before the exception.
                PMLogger.Instance.ErrorLog(this.GetType() + " - " + e.Message);
                PMLogger.Instance.DebugLog(e);
                ExceptionUtil.Instance.ShowException(e);
            }
        }

        /// <summary>
        /// The form has been activated.
        /// Inform the factory.
        /// Refresh the explorer if the repository has been changed meanwhile.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RepositoryExplorerForm_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, so the window most recently brought to the front becomes
            // the factory's default.
            PelvoLin.ProcessModeler.Addin.Repository.Explorer.RepositoryExplorerFactory.Instance.SetDefault(this);
            // A different repository id means the repository was switched since the explorer was
            // last loaded, so the tree is reloaded with a wait cursor and the search tab is reset.
            if (RepositoryAccessPermission.RepositoryId != repositoryExplorerControl.RepositoryId)
            {
                repositoryExplorerControl.RefreshExplorer(true);
                repositorySearchControl.Reset();
            }

            // Runs on every activation, whether or not a reload happened.
            repositoryExplorerControl.UpdateCutToolBarButton();
        }

        /// <summary>
        /// The form has been closed.
        /// Inform the factory.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RepositoryExplorerForm_Closed(object sender, EventArgs e)
        {
            PelvoLin.ProcessModeler.Addin.Repository.Explorer.RepositoryExplorerFactory.Instance.Remove(this);
        }

        private void tabControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Compares KeyData exactly, so F1 pressed with Shift, Ctrl or Alt does not open help.
            if (e.KeyData == Keys.F1)
            {
                // Explorer tab
                if (tabControl.SelectedTab == tabPageExplorer)
                {
                    VisioDocumentHelper.ShowHelpTopic(25400);
                }
                // Search tab
                else if (tabControl.SelectedTab == tabPageSearch)
                {
                    VisioDocumentHelper.ShowHelpTopic(25300);
                }
            }
        }
    }             
}
