using System.Windows.Forms;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// This form is used to view an XML element.
	/// </summary>
	public class XmlViewerForm : System.Windows.Forms.Form, ILocalizableForm
	{
		private System.ComponentModel.IContainer components;
    private XmlViewerControl xmlViewerControl;
    /// <summary>
    /// This button is both the AcceptButton and the CancelButton with DialogResult.Cancel, so Enter
    /// and Escape both close the dialog as Cancel.
    /// </summary>
    private Button buttonOK;

    /// <summary>
    /// Constructor of XmlViewerForm
    /// </summary>
    public XmlViewerForm()
		{
			InitializeComponent();
      // Runs after InitializeComponent so that the controls exist.
      IconHelper.Instance.HandleEditionSensitivity(this);
      FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
    }

    public string ResourceManagerBaseName
    {
        get
        {
            return "PelvoLin.ProcessModeler.Addin.Util.Resources.XmlViewerForm";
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
    /// This methods should be called after the constructor is finished
    /// to initialize the form with dynamic data. 
    /// </summary>
    /// <param name="xmlElement">The XmlElement to be shown</param>
    /// <param name="caption">Caption of this form</param>
    public void Init(XmlElement xmlElement, string caption)
    {
      this.Text = caption;
      // The caption comes from the caller. The element is only displayed, never edited.
      this.xmlViewerControl.Navigate(xmlElement);
    }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container is null when the designer added no components.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlViewerForm));
            this.buttonOK = new System.Windows.Forms.Button();
            this.xmlViewerControl = new PelvoLin.ProcessModeler.Addin.Util.XmlViewerControl();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleDescription = null;
            this.buttonOK.AccessibleName = null;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackgroundImage = null;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonOK.Font = null;
            this.buttonOK.Name = "buttonOK";
            // 
            // xmlViewerControl
            // 
            this.xmlViewerControl.AccessibleDescription = null;
            this.xmlViewerControl.AccessibleName = null;
            resources.ApplyResources(this.xmlViewerControl, "xmlViewerControl");
            this.xmlViewerControl.BackgroundImage = null;
            this.xmlViewerControl.Font = null;
            this.xmlViewerControl.Name = "xmlViewerControl";
            // 
            // XmlViewerForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonOK;
            this.Controls.Add(this.xmlViewerControl);
            this.Controls.Add(this.buttonOK);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "XmlViewerForm";
            this.ResumeLayout(false);
    }
		#endregion
	}
}
