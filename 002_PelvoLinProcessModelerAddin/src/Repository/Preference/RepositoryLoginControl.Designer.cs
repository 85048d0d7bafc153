namespace PelvoLin.ProcessModeler.Addin.Repository.Preference
{
  partial class RepositoryLoginControl
  {
    private System.Windows.Forms.Label label17;
    private System.Windows.Forms.TextBox textBoxPassword;
    private System.Windows.Forms.CheckBox checkBoxPromptForPassword;
    private System.Windows.Forms.ToolTip toolTip;
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.GroupBox groupBoxLogin;

    // NOTE: The following procedure is required by the Windows Forms Designer
    // It can be modified using the Windows Forms Designer.  
    // Do not modify it using the code editor.
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryLoginControl));
        this.groupBoxLogin = new System.Windows.Forms.GroupBox();
        this.checkBoxPromptForPassword = new System.Windows.Forms.CheckBox();
        this.label17 = new System.Windows.Forms.Label();
        this.textBoxPassword = new System.Windows.Forms.TextBox();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.groupBoxLogin.SuspendLayout();
        this.SuspendLayout();
        // 
        // groupBoxLogin
        // 
        this.groupBoxLogin.AccessibleDescription = null;
        this.groupBoxLogin.AccessibleName = null;
        resources.ApplyResources(this.groupBoxLogin, "groupBoxLogin");
        this.groupBoxLogin.BackgroundImage = null;
        this.groupBoxLogin.Controls.Add(this.checkBoxPromptForPassword);
        this.groupBoxLogin.Controls.Add(this.label17);
        this.groupBoxLogin.Controls.Add(this.textBoxPassword);
        this.groupBoxLogin.Font = null;
        this.groupBoxLogin.Name = "groupBoxLogin";
        this.groupBoxLogin.TabStop = false;
        this.toolTip.SetToolTip(this.groupBoxLogin, resources.GetString("groupBoxLogin.ToolTip"));
        // 
        // checkBoxPromptForPassword
        // 
        this.checkBoxPromptForPassword.AccessibleDescription = null;
        this.checkBoxPromptForPassword.AccessibleName = null;
        resources.ApplyResources(this.checkBoxPromptForPassword, "checkBoxPromptForPassword");
        this.checkBoxPromptForPassword.BackgroundImage = null;
        this.checkBoxPromptForPassword.Font = null;
        this.checkBoxPromptForPassword.Name = "checkBoxPromptForPassword";
        this.toolTip.SetToolTip(this.checkBoxPromptForPassword, resources.GetString("checkBoxPromptForPassword.ToolTip"));
        this.checkBoxPromptForPassword.CheckedChanged += new System.EventHandler(this.checkBoxPromptForPassword_CheckedChanged);
        // 
        // label17
        // 
        this.label17.AccessibleDescription = null;
        this.label17.AccessibleName = null;
        resources.ApplyResources(this.label17, "label17");
        this.label17.Font = null;
        this.label17.Name = "label17";
        this.toolTip.SetToolTip(this.label17, resources.GetString("label17.ToolTip"));
        // 
        // textBoxPassword
        // 
        this.textBoxPassword.AccessibleDescription = null;
        this.textBoxPassword.AccessibleName = null;
        resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
        this.textBoxPassword.BackgroundImage = null;
        this.textBoxPassword.Font = null;
        this.textBoxPassword.Name = "textBoxPassword";
        this.toolTip.SetToolTip(this.textBoxPassword, resources.GetString("textBoxPassword.ToolTip"));
        this.textBoxPassword.Enter += new System.EventHandler(this.textBoxPassword_Enter);
        this.textBoxPassword.Leave += new System.EventHandler(this.textBoxPassword_Leave);
        this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
        // 
        // RepositoryLoginControl
        // 
        this.AccessibleDescription = null;
        this.AccessibleName = null;
        resources.ApplyResources(this, "$this");
        this.BackgroundImage = null;
        this.Controls.Add(this.groupBoxLogin);
        this.Font = null;
        this.Name = "RepositoryLoginControl";
        this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
        this.groupBoxLogin.ResumeLayout(false);
        this.groupBoxLogin.PerformLayout();
        this.ResumeLayout(false);

    }
  } //RepositoryLoginControl
} //PelvoLin.ProcessModeler.Addin.Repository.Preference
