/*
 * Shows a small fixed dialog while a WSDLLoader fetches one or more WSDL documents through the
 * proxy set in the preferences. Init must run before the form is shown, because the Load handler
 * starts loading only when a loader exists. The loader reports back through three events. The run
 * state switches between the running and stopped icons, each new document's location fills the
 * read-only text box, and the end of loading closes the form. Closing detaches those handlers and
 * then stops the loader.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Interchange.WSDL;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
	public class WSDLLoaderForm : System.Windows.Forms.Form, ILocalizableForm
	{
		private System.Windows.Forms.Button buttonAbort;
		private System.Windows.Forms.TextBox textBoxUri;
		private System.Windows.Forms.PictureBox pictureBoxRun;
		private System.Windows.Forms.PictureBox pictureBoxStop;
		private System.ComponentModel.IContainer components;

		private WSDLLoader wsdlLoader;

		/// <summary>
		/// These handler delegates are built once in the constructor, so Init adds and Closing
		/// removes the same instances.
		/// </summary>
		private RunStateChangedEventHandler runStateChangedEventHandler;
		private StartLoadingDocumentEventHandler startLoadingDocumentEventHandler;
		private LoadingStoppedEventHandler loadingStoppedEventHandler;

		public WSDLLoaderForm()
		{
			InitializeComponent();

			PelvoLin.ProcessModeler.Addin.IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			runStateChangedEventHandler         = new RunStateChangedEventHandler(RunStateChanged);
			startLoadingDocumentEventHandler    = new StartLoadingDocumentEventHandler(StartLoadingDocument);
			loadingStoppedEventHandler          = new LoadingStoppedEventHandler(LoadingStopped);
		}

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Interchange.BPEL.Resources.WSDLLoaderForm";
			}
		}

		public IContainer Components
		{
			get
			{
				return components;
			}
		}
    
		/// <summary>
		/// Wraps the single document in a list and hands it to the collection overload.
		/// </summary>
		public void Init(WSDLDocument wsdlDocument, string basePath)
		{
			ArrayList wsdlDocuments = new ArrayList();
			wsdlDocuments.Add(wsdlDocument);
			Init(wsdlDocuments, basePath);
		}

		/// <summary>
		/// Subscriptions are made here rather than in the constructor because the loader exists
		/// only after this call.
		/// </summary>
		public void Init(ICollection wsdlDocuments, string basePath)
		{
			this.wsdlLoader = new WSDLLoader(wsdlDocuments, Preferences.Instance.GetString(Preferences.EntryId.Proxy), basePath);
			this.wsdlLoader.RunStateChanged += this.runStateChangedEventHandler;
			this.wsdlLoader.StartLoadingDocument += this.startLoadingDocumentEventHandler;
			this.wsdlLoader.LoadingStopped += this.loadingStoppedEventHandler;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WSDLLoaderForm));
			this.buttonAbort = new System.Windows.Forms.Button();
			this.textBoxUri = new System.Windows.Forms.TextBox();
			this.pictureBoxRun = new System.Windows.Forms.PictureBox();
			this.pictureBoxStop = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxRun)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxStop)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonAbort
			// 
			this.buttonAbort.AccessibleDescription = null;
			this.buttonAbort.AccessibleName = null;
			resources.ApplyResources(this.buttonAbort, "buttonAbort");
			this.buttonAbort.BackgroundImage = null;
			this.buttonAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.buttonAbort.Font = null;
			this.buttonAbort.Name = "buttonAbort";
			this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
			// 
			// textBoxUri
			// 
			this.textBoxUri.AccessibleDescription = null;
			this.textBoxUri.AccessibleName = null;
			resources.ApplyResources(this.textBoxUri, "textBoxUri");
			this.textBoxUri.BackgroundImage = null;
			this.textBoxUri.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxUri.Font = null;
			this.textBoxUri.Name = "textBoxUri";
			this.textBoxUri.ReadOnly = true;
			// 
			// pictureBoxRun
			// 
			this.pictureBoxRun.AccessibleDescription = null;
			this.pictureBoxRun.AccessibleName = null;
			resources.ApplyResources(this.pictureBoxRun, "pictureBoxRun");
			this.pictureBoxRun.BackgroundImage = null;
			this.pictureBoxRun.Font = null;
			this.pictureBoxRun.ImageLocation = null;
			this.pictureBoxRun.Name = "pictureBoxRun";
			this.pictureBoxRun.TabStop = false;
			// 
			// pictureBoxStop
			// 
			this.pictureBoxStop.AccessibleDescription = null;
			this.pictureBoxStop.AccessibleName = null;
			resources.ApplyResources(this.pictureBoxStop, "pictureBoxStop");
			this.pictureBoxStop.BackgroundImage = null;
			this.pictureBoxStop.Font = null;
			this.pictureBoxStop.ImageLocation = null;
			this.pictureBoxStop.Name = "pictureBoxStop";
			this.pictureBoxStop.TabStop = false;
			// 
			// WSDLLoaderForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.pictureBoxStop);
			this.Controls.Add(this.pictureBoxRun);
			this.Controls.Add(this.textBoxUri);
			this.Controls.Add(this.buttonAbort);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WSDLLoaderForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.WSDLLoaderForm_Closing);
			this.Load += new System.EventHandler(this.WSDLLoaderForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxRun)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxStop)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Without Init nothing is loading, so the click does nothing beyond the button's Abort
		/// dialog result.
		/// </summary>
		private void buttonAbort_Click(object sender, System.EventArgs e)
		{
			if(this.wsdlLoader != null)
			{
				this.wsdlLoader.Abort();
			}
		}

		private void WSDLLoaderForm_Load(object sender, System.EventArgs e)
		{
			if(this.wsdlLoader != null)
			{
				this.wsdlLoader.StartLoading();
			}
		}

		/// <summary>
		/// Handlers are detached before StopLoading, so events raised while stopping no longer
		/// update or close this form.
		/// </summary>
		private void WSDLLoaderForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.wsdlLoader != null)
			{
				this.wsdlLoader.RunStateChanged -= this.runStateChangedEventHandler;
				this.wsdlLoader.StartLoadingDocument -= this.startLoadingDocumentEventHandler;
				this.wsdlLoader.LoadingStopped -= this.loadingStoppedEventHandler;

				this.wsdlLoader.StopLoading();
			}
		}

		/// <summary>
		/// Exactly one of the two icons is visible at any time.
		/// </summary>
		private void RunStateChanged(bool running)
		{
			this.pictureBoxRun.Visible = running;
			this.pictureBoxStop.Visible = !running;
		}

		private void StartLoadingDocument(string location)
		{
			this.textBoxUri.Text = location;
		}

		/// <summary>
		/// Ends the dialog once the loader reports it has stopped, which also runs the Closing
		/// handler above.
		/// </summary>
		private void LoadingStopped()
		{
			this.Close();
		}
	}
}
