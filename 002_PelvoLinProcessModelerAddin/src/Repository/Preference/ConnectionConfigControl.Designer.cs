using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference
{
	/// <summary>
	/// Control used to set-up a database connection
	/// </summary>
	public class ConnectionConfigControl : System.Windows.Forms.UserControl, ILocalizableForm
	{

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TabControl tabControlTypes;
		private System.Windows.Forms.TabPage tabPageMsSql;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label labelLogin;
		private System.Windows.Forms.TextBox textBoxMsSqlLogin;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxMsSqlPassword;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxMsSqlServer;
		private System.Windows.Forms.TextBox textBoxMsSqlDatabase;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabPage tabPageOracle;
		private System.Windows.Forms.GroupBox groupBoxDriver;
		private System.Windows.Forms.RadioButton radioButtonDriverADO;
		private System.Windows.Forms.RadioButton radioButtonDriverOleDB;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxOracleUser;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxOraclePassword;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TabControl tabControlOracleConnection;
		private System.Windows.Forms.TabPage tabPageTNS;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxOracleNetService;
		private System.Windows.Forms.TabPage tabPageTCPIP;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox textBoxOracleSID;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox textBoxOraclePort;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox textBoxOracleHost;
		private System.Windows.Forms.TabPage tabPageMySql;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.TextBox textBoxMySqlPassword;
		private System.Windows.Forms.TextBox textBoxMySqlLogin;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.TextBox textBoxMySqlPort;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox textBoxMySqlDatabase;
		private System.Windows.Forms.TextBox textBoxMySqlServer;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private FormResourceManager formResourceManager;
		private System.Windows.Forms.Button buttonTest;
		private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.GroupBox groupBox7;
        private string id;
		private System.Windows.Forms.TextBox textBoxSchemaOracle;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox8;

        #region Localization

        public ConnectionConfigControl()
		{
			this.InitializeComponent();
            this.textBoxSchemaOracle.Text = "pmrep";

            this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}
		
		public string ResourceManagerBaseName
		{
			get
			{
                return "PelvoLin.ProcessModeler.Addin.Repository.Preference.Resources.ConnectionConfigControl";
			}
		}

		public System.ComponentModel.IContainer Components { get { return this.components; } }

		public string GetFormResourceString(string key)
		{
			if(this.formResourceManager != null)
				return this.formResourceManager.GetStringValueOrNull(key);
			else
				return "";
		}

        #endregion

        protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionConfigControl));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.textBoxMsSqlLogin = new System.Windows.Forms.TextBox();
            this.textBoxMsSqlPassword = new System.Windows.Forms.TextBox();
            this.textBoxMsSqlServer = new System.Windows.Forms.TextBox();
            this.textBoxMsSqlDatabase = new System.Windows.Forms.TextBox();
            this.textBoxMySqlPassword = new System.Windows.Forms.TextBox();
            this.textBoxMySqlLogin = new System.Windows.Forms.TextBox();
            this.textBoxMySqlPort = new System.Windows.Forms.TextBox();
            this.textBoxMySqlDatabase = new System.Windows.Forms.TextBox();
            this.textBoxMySqlServer = new System.Windows.Forms.TextBox();
            this.textBoxSchemaOracle = new System.Windows.Forms.TextBox();
            this.radioButtonDriverADO = new System.Windows.Forms.RadioButton();
            this.radioButtonDriverOleDB = new System.Windows.Forms.RadioButton();
            this.textBoxOracleUser = new System.Windows.Forms.TextBox();
            this.textBoxOraclePassword = new System.Windows.Forms.TextBox();
            this.tabPageTNS = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxOracleNetService = new System.Windows.Forms.TextBox();
            this.tabPageTCPIP = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxOracleSID = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxOraclePort = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxOracleHost = new System.Windows.Forms.TextBox();
            this.buttonTest = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.tabControlTypes = new System.Windows.Forms.TabControl();
            this.tabPageMsSql = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelLogin = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPageMySql = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.tabPageOracle = new System.Windows.Forms.TabPage();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBoxDriver = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tabControlOracleConnection = new System.Windows.Forms.TabControl();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.tabPageTNS.SuspendLayout();
            this.tabPageTCPIP.SuspendLayout();
            this.tabControlTypes.SuspendLayout();
            this.tabPageMsSql.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageMySql.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPageOracle.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBoxDriver.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabControlOracleConnection.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxMsSqlLogin
            // 
            resources.ApplyResources(this.textBoxMsSqlLogin, "textBoxMsSqlLogin");
            this.textBoxMsSqlLogin.Name = "textBoxMsSqlLogin";
            this.toolTip.SetToolTip(this.textBoxMsSqlLogin, resources.GetString("textBoxMsSqlLogin.ToolTip"));
            this.textBoxMsSqlLogin.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMsSqlPassword
            // 
            resources.ApplyResources(this.textBoxMsSqlPassword, "textBoxMsSqlPassword");
            this.textBoxMsSqlPassword.Name = "textBoxMsSqlPassword";
            this.toolTip.SetToolTip(this.textBoxMsSqlPassword, resources.GetString("textBoxMsSqlPassword.ToolTip"));
            this.textBoxMsSqlPassword.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMsSqlServer
            // 
            resources.ApplyResources(this.textBoxMsSqlServer, "textBoxMsSqlServer");
            this.textBoxMsSqlServer.Name = "textBoxMsSqlServer";
            this.toolTip.SetToolTip(this.textBoxMsSqlServer, resources.GetString("textBoxMsSqlServer.ToolTip"));
            this.textBoxMsSqlServer.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMsSqlDatabase
            // 
            resources.ApplyResources(this.textBoxMsSqlDatabase, "textBoxMsSqlDatabase");
            this.textBoxMsSqlDatabase.Name = "textBoxMsSqlDatabase";
            this.toolTip.SetToolTip(this.textBoxMsSqlDatabase, resources.GetString("textBoxMsSqlDatabase.ToolTip"));
            this.textBoxMsSqlDatabase.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMySqlPassword
            // 
            resources.ApplyResources(this.textBoxMySqlPassword, "textBoxMySqlPassword");
            this.textBoxMySqlPassword.Name = "textBoxMySqlPassword";
            this.toolTip.SetToolTip(this.textBoxMySqlPassword, resources.GetString("textBoxMySqlPassword.ToolTip"));
            this.textBoxMySqlPassword.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMySqlLogin
            // 
            resources.ApplyResources(this.textBoxMySqlLogin, "textBoxMySqlLogin");
            this.textBoxMySqlLogin.Name = "textBoxMySqlLogin";
            this.toolTip.SetToolTip(this.textBoxMySqlLogin, resources.GetString("textBoxMySqlLogin.ToolTip"));
            this.textBoxMySqlLogin.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMySqlPort
            // 
            resources.ApplyResources(this.textBoxMySqlPort, "textBoxMySqlPort");
            this.textBoxMySqlPort.Name = "textBoxMySqlPort";
            this.toolTip.SetToolTip(this.textBoxMySqlPort, resources.GetString("textBoxMySqlPort.ToolTip"));
            this.textBoxMySqlPort.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMySqlDatabase
            // 
            resources.ApplyResources(this.textBoxMySqlDatabase, "textBoxMySqlDatabase");
            this.textBoxMySqlDatabase.Name = "textBoxMySqlDatabase";
            this.toolTip.SetToolTip(this.textBoxMySqlDatabase, resources.GetString("textBoxMySqlDatabase.ToolTip"));
            this.textBoxMySqlDatabase.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxMySqlServer
            // 
            resources.ApplyResources(this.textBoxMySqlServer, "textBoxMySqlServer");
            this.textBoxMySqlServer.Name = "textBoxMySqlServer";
            this.toolTip.SetToolTip(this.textBoxMySqlServer, resources.GetString("textBoxMySqlServer.ToolTip"));
            this.textBoxMySqlServer.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxSchemaOracle
            // 
            resources.ApplyResources(this.textBoxSchemaOracle, "textBoxSchemaOracle");
            this.textBoxSchemaOracle.Name = "textBoxSchemaOracle";
            this.toolTip.SetToolTip(this.textBoxSchemaOracle, resources.GetString("textBoxSchemaOracle.ToolTip"));
            // 
            // radioButtonDriverADO
            // 
            resources.ApplyResources(this.radioButtonDriverADO, "radioButtonDriverADO");
            this.radioButtonDriverADO.Checked = true;
            this.radioButtonDriverADO.Name = "radioButtonDriverADO";
            this.radioButtonDriverADO.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonDriverADO, resources.GetString("radioButtonDriverADO.ToolTip"));
            this.radioButtonDriverADO.CheckedChanged += new System.EventHandler(this.something_Changed);
            // 
            // radioButtonDriverOleDB
            // 
            resources.ApplyResources(this.radioButtonDriverOleDB, "radioButtonDriverOleDB");
            this.radioButtonDriverOleDB.Name = "radioButtonDriverOleDB";
            this.toolTip.SetToolTip(this.radioButtonDriverOleDB, resources.GetString("radioButtonDriverOleDB.ToolTip"));
            this.radioButtonDriverOleDB.CheckedChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxOracleUser
            // 
            resources.ApplyResources(this.textBoxOracleUser, "textBoxOracleUser");
            this.textBoxOracleUser.Name = "textBoxOracleUser";
            this.toolTip.SetToolTip(this.textBoxOracleUser, resources.GetString("textBoxOracleUser.ToolTip"));
            this.textBoxOracleUser.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // textBoxOraclePassword
            // 
            resources.ApplyResources(this.textBoxOraclePassword, "textBoxOraclePassword");
            this.textBoxOraclePassword.Name = "textBoxOraclePassword";
            this.toolTip.SetToolTip(this.textBoxOraclePassword, resources.GetString("textBoxOraclePassword.ToolTip"));
            this.textBoxOraclePassword.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // tabPageTNS
            // 
            this.tabPageTNS.Controls.Add(this.label7);
            this.tabPageTNS.Controls.Add(this.textBoxOracleNetService);
            resources.ApplyResources(this.tabPageTNS, "tabPageTNS");
            this.tabPageTNS.Name = "tabPageTNS";
            this.toolTip.SetToolTip(this.tabPageTNS, resources.GetString("tabPageTNS.ToolTip"));
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxOracleNetService
            // 
            resources.ApplyResources(this.textBoxOracleNetService, "textBoxOracleNetService");
            this.textBoxOracleNetService.Name = "textBoxOracleNetService";
            this.toolTip.SetToolTip(this.textBoxOracleNetService, resources.GetString("textBoxOracleNetService.ToolTip"));
            this.textBoxOracleNetService.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // tabPageTCPIP
            // 
            this.tabPageTCPIP.Controls.Add(this.label10);
            this.tabPageTCPIP.Controls.Add(this.textBoxOracleSID);
            this.tabPageTCPIP.Controls.Add(this.label9);
            this.tabPageTCPIP.Controls.Add(this.textBoxOraclePort);
            this.tabPageTCPIP.Controls.Add(this.label8);
            this.tabPageTCPIP.Controls.Add(this.textBoxOracleHost);
            resources.ApplyResources(this.tabPageTCPIP, "tabPageTCPIP");
            this.tabPageTCPIP.Name = "tabPageTCPIP";
            this.toolTip.SetToolTip(this.tabPageTCPIP, resources.GetString("tabPageTCPIP.ToolTip"));
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // textBoxOracleSID
            // 
            resources.ApplyResources(this.textBoxOracleSID, "textBoxOracleSID");
            this.textBoxOracleSID.Name = "textBoxOracleSID";
            this.toolTip.SetToolTip(this.textBoxOracleSID, resources.GetString("textBoxOracleSID.ToolTip"));
            this.textBoxOracleSID.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // textBoxOraclePort
            // 
            resources.ApplyResources(this.textBoxOraclePort, "textBoxOraclePort");
            this.textBoxOraclePort.Name = "textBoxOraclePort";
            this.toolTip.SetToolTip(this.textBoxOraclePort, resources.GetString("textBoxOraclePort.ToolTip"));
            this.textBoxOraclePort.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBoxOracleHost
            // 
            resources.ApplyResources(this.textBoxOracleHost, "textBoxOracleHost");
            this.textBoxOracleHost.Name = "textBoxOracleHost";
            this.toolTip.SetToolTip(this.textBoxOracleHost, resources.GetString("textBoxOracleHost.ToolTip"));
            this.textBoxOracleHost.TextChanged += new System.EventHandler(this.something_Changed);
            // 
            // buttonTest
            // 
            resources.ApplyResources(this.buttonTest, "buttonTest");
            this.buttonTest.ImageList = this.imageList;
            this.buttonTest.Name = "buttonTest";
            this.toolTip.SetToolTip(this.buttonTest, resources.GetString("buttonTest.ToolTip"));
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // tabControlTypes
            // 
            resources.ApplyResources(this.tabControlTypes, "tabControlTypes");
            this.tabControlTypes.Controls.Add(this.tabPageMsSql);
            this.tabControlTypes.Controls.Add(this.tabPageMySql);
            this.tabControlTypes.Controls.Add(this.tabPageOracle);
            this.tabControlTypes.Name = "tabControlTypes";
            this.tabControlTypes.SelectedIndex = 0;
            this.tabControlTypes.SelectedIndexChanged += new System.EventHandler(this.something_Changed);
            // 
            // tabPageMsSql
            // 
            this.tabPageMsSql.Controls.Add(this.groupBox2);
            this.tabPageMsSql.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tabPageMsSql, "tabPageMsSql");
            this.tabPageMsSql.Name = "tabPageMsSql";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.labelLogin);
            this.groupBox2.Controls.Add(this.textBoxMsSqlLogin);
            this.groupBox2.Controls.Add(this.labelPassword);
            this.groupBox2.Controls.Add(this.textBoxMsSqlPassword);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // labelLogin
            // 
            resources.ApplyResources(this.labelLogin, "labelLogin");
            this.labelLogin.Name = "labelLogin";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.Name = "labelPassword";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textBoxMsSqlServer);
            this.groupBox1.Controls.Add(this.textBoxMsSqlDatabase);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tabPageMySql
            // 
            this.tabPageMySql.Controls.Add(this.groupBox6);
            this.tabPageMySql.Controls.Add(this.groupBox5);
            resources.ApplyResources(this.tabPageMySql, "tabPageMySql");
            this.tabPageMySql.Name = "tabPageMySql";
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.textBoxMySqlPassword);
            this.groupBox6.Controls.Add(this.textBoxMySqlLogin);
            this.groupBox6.Controls.Add(this.label14);
            this.groupBox6.Controls.Add(this.label13);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.textBoxMySqlPort);
            this.groupBox5.Controls.Add(this.label15);
            this.groupBox5.Controls.Add(this.textBoxMySqlDatabase);
            this.groupBox5.Controls.Add(this.textBoxMySqlServer);
            this.groupBox5.Controls.Add(this.label12);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // tabPageOracle
            // 
            this.tabPageOracle.Controls.Add(this.groupBox8);
            this.tabPageOracle.Controls.Add(this.groupBoxDriver);
            this.tabPageOracle.Controls.Add(this.groupBox3);
            this.tabPageOracle.Controls.Add(this.groupBox4);
            resources.ApplyResources(this.tabPageOracle, "tabPageOracle");
            this.tabPageOracle.Name = "tabPageOracle";
            // 
            // groupBox8
            // 
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Controls.Add(this.label5);
            this.groupBox8.Controls.Add(this.textBoxSchemaOracle);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBoxDriver
            // 
            resources.ApplyResources(this.groupBoxDriver, "groupBoxDriver");
            this.groupBoxDriver.Controls.Add(this.radioButtonDriverADO);
            this.groupBoxDriver.Controls.Add(this.radioButtonDriverOleDB);
            this.groupBoxDriver.Name = "groupBoxDriver";
            this.groupBoxDriver.TabStop = false;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.textBoxOracleUser);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.textBoxOraclePassword);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.tabControlOracleConnection);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // tabControlOracleConnection
            // 
            resources.ApplyResources(this.tabControlOracleConnection, "tabControlOracleConnection");
            this.tabControlOracleConnection.Controls.Add(this.tabPageTNS);
            this.tabControlOracleConnection.Controls.Add(this.tabPageTCPIP);
            this.tabControlOracleConnection.Name = "tabControlOracleConnection";
            this.tabControlOracleConnection.SelectedIndex = 0;
            this.tabControlOracleConnection.SelectedIndexChanged += new System.EventHandler(this.tabControlOracleConnection_SelectedIndexChanged);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.buttonTest);
            this.groupBox7.Controls.Add(this.tabControlTypes);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // ConnectionConfigControl
            // 
            this.Controls.Add(this.groupBox7);
            this.Name = "ConnectionConfigControl";
            resources.ApplyResources(this, "$this");
            this.tabPageTNS.ResumeLayout(false);
            this.tabPageTNS.PerformLayout();
            this.tabPageTCPIP.ResumeLayout(false);
            this.tabPageTCPIP.PerformLayout();
            this.tabControlTypes.ResumeLayout(false);
            this.tabPageMsSql.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageMySql.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabPageOracle.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBoxDriver.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.tabControlOracleConnection.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


        public void Edit(ConnectionConfig connection)
		{
            this.id = connection.Id;

            if(connection is MsSqlConnectionConfig)
            {
                InitMsSqlConnection((MsSqlConnectionConfig)connection);
                return;
            }

			if(connection is OracleConnectionConfig)
            {
                InitOracleConnection((OracleConnectionConfig)connection);
                return;
            }

			if (connection is MySqlConnectionConfig)
            {
                InitMySqlConnection((MySqlConnectionConfig)connection);
                return;
            }
        }

        /// <summary>
        /// Factory method to create a new database connection coresponding to the selected 
        /// type in the user interface. This can be either a MSSql, MySql or Oracle type
        /// connection.
        /// </summary>
        public ConnectionConfig MakeConnection(string name, string pmUserPassword, bool promptForPmUserPassword)
		{
			ConnectionConfig newConnection = null;

            if(this.tabControlTypes.SelectedTab == this.tabPageMsSql)
            {
                newConnection = MakeMsSqlConnection(name, pmUserPassword, promptForPmUserPassword);
				newConnection.SchemaName = this.textBoxMsSqlDatabase.Text;
				return newConnection;
            }
            
			if(this.tabControlTypes.SelectedTab == this.tabPageOracle)
            {
                newConnection = MakeOracleConnection(name, pmUserPassword, promptForPmUserPassword);
				newConnection.SchemaName = this.textBoxSchemaOracle.Text;
				return newConnection;
            }

            if (this.tabControlTypes.SelectedTab == this.tabPageMySql)
            {
                newConnection = MakeMySqlConnection(name, pmUserPassword, promptForPmUserPassword);
				newConnection.SchemaName = this.textBoxMySqlDatabase.Text;
				return newConnection;
			}

            return null;
        }
        
        private void InitMsSqlConnection(MsSqlConnectionConfig msSqlConnectionConfig)
        {
            this.tabControlTypes.SelectedTab = this.tabPageMsSql;

            this.textBoxMsSqlServer.Text = msSqlConnectionConfig.Server;
            this.textBoxMsSqlDatabase.Text = msSqlConnectionConfig.Database;
            this.textBoxMsSqlLogin.Text = msSqlConnectionConfig.Login;
            this.textBoxMsSqlPassword.Text = msSqlConnectionConfig.Password;
        }

        private MsSqlConnectionConfig MakeMsSqlConnection(string name, string pmUserPassword, bool promptForPmUserPassword)
        {
            return new MsSqlConnectionConfig(id, name, pmUserPassword, promptForPmUserPassword, this.textBoxMsSqlServer.Text, this.textBoxMsSqlDatabase.Text, this.textBoxMsSqlLogin.Text, this.textBoxMsSqlPassword.Text);
        }

        private void InitMySqlConnection(MySqlConnectionConfig mySqlConnectionConfig)
        {
            this.tabControlTypes.SelectedTab = this.tabPageMySql;

            this.textBoxMySqlServer.Text = mySqlConnectionConfig.Server;
            this.textBoxMySqlDatabase.Text = mySqlConnectionConfig.Database;
            this.textBoxMySqlPort.Text = mySqlConnectionConfig.Port;
            this.textBoxMySqlLogin.Text = mySqlConnectionConfig.Login;
            this.textBoxMySqlPassword.Text = mySqlConnectionConfig.Password;
        }

        private MySqlConnectionConfig MakeMySqlConnection(string name, string pmUserPassword, bool promptForPmUserPassword)
        {
            return new MySqlConnectionConfig(id, name, pmUserPassword, promptForPmUserPassword, this.textBoxMySqlServer.Text, this.textBoxMySqlDatabase.Text, this.textBoxMySqlLogin.Text, this.textBoxMySqlPassword.Text, this.textBoxMySqlPort.Text);
        }

        private void InitOracleConnection(OracleConnectionConfig oracleConnectionConfig)
        {
            this.tabControlTypes.SelectedTab = this.tabPageOracle;

            if(oracleConnectionConfig.NetService != string.Empty)
            {
                this.tabControlOracleConnection.SelectedTab = this.tabPageTNS;
                this.textBoxOracleNetService.Text = oracleConnectionConfig.NetService;
            }
            else   
            {
                this.tabControlOracleConnection.SelectedTab = this.tabPageTCPIP;
                this.textBoxOracleHost.Text = oracleConnectionConfig.Host;
                this.textBoxOraclePort.Text = oracleConnectionConfig.Port;
                this.textBoxOracleSID.Text = oracleConnectionConfig.SID;
            }

            this.radioButtonDriverADO.Checked = oracleConnectionConfig.UseAdo;
            this.radioButtonDriverOleDB.Checked = !oracleConnectionConfig.UseAdo;
            UpdateOracleControls();

            this.textBoxOracleUser.Text = oracleConnectionConfig.User;
            this.textBoxOraclePassword.Text = oracleConnectionConfig.Password;
            this.textBoxSchemaOracle.Text = oracleConnectionConfig.SchemaName;
        }

        private OracleConnectionConfig MakeOracleConnection(string name, string pmUserPassword, bool promptForPmUserPassword)
        {
            if(this.tabControlOracleConnection.SelectedTab == this.tabPageTCPIP)
            {
                return new OracleConnectionConfig(id, name, pmUserPassword, promptForPmUserPassword, this.textBoxOracleHost.Text, this.textBoxOraclePort.Text, this.textBoxOracleSID.Text, this.textBoxOracleUser.Text, this.textBoxOraclePassword.Text, this.radioButtonDriverADO.Checked);
            }
            else
            {
                return new OracleConnectionConfig(id, name, pmUserPassword, promptForPmUserPassword, this.textBoxOracleNetService.Text, this.textBoxOracleUser.Text, this.textBoxOraclePassword.Text, this.radioButtonDriverADO.Checked);
            }
        }

        private void tabControlOracleConnection_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateOracleControls();
            this.something_Changed(sender, e);
        }

        private void UpdateOracleControls()
        {
		}

        private void buttonTest_Click(object sender, System.EventArgs e)
        {
            var result = false;

            try
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                var connection = this.MakeConnection(null, null, false);

				if (connection!=null)
				{
					var exception = DBAccess.TestConnection(connection);
					if (exception == null)
						result = true;
				}
			}
            catch (System.Exception ex)
            {
                ExceptionUtil.Instance.ShowException(ex);
            }
			finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;

                if (result == true)
                    this.buttonTest.ImageIndex = 0;
                else
                    this.buttonTest.ImageIndex = 1;
			}
        }

        private void something_Changed(object sender, System.EventArgs e)
        {
            this.buttonTest.ImageIndex = -1;
        }
    }
}
