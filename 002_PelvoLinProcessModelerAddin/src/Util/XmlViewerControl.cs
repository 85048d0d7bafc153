/*
 * Shows an XML element in an embedded web browser control by saving the element as a temporary
 * .xml file and navigating to its file URI. Navigate skips the work when the element's markup
 * matches the last one shown. A null element, or any failure while saving or navigating, shows a
 * blank page instead.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// XML要素をブラウザで表示するユーザーコントロール
    /// </summary>
    public class XmlViewerControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The last element passed to Navigate, compared by OuterXml.
        /// </summary>
        private AxSHDocVw.AxWebBrowser axWebBrowser;
        private System.ComponentModel.Container components;
        private System.Xml.XmlElement xmlElement;

        public XmlViewerControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// XML要素を表示する
        /// </summary>
        public void Navigate(System.Xml.XmlElement xmlElement)
        {
            // Identical markup writes no new file; a null argument never matches here, so it
            // always blanks the browser.
            if (this.xmlElement != null && xmlElement != null &&
                this.xmlElement.OuterXml == xmlElement.OuterXml)
            {
                return;
            }
            this.xmlElement = xmlElement;
            object o = null;
            if (xmlElement != null)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // A deep import into a new document makes the element the root of the saved
                    // file.
                    doc.AppendChild(doc.ImportNode(xmlElement, true));
                    // The GUID name gives every navigation its own temporary file.
                    string path = FileManagement.GetTemporaryFile(System.Guid.NewGuid().ToString() + ".xml", true);
                    doc.Save(path);
                    // Turns the local path into a file URI; o passes null for the browser's
                    // optional arguments.
                    System.UriBuilder builder = new System.UriBuilder(Uri.UriSchemeFile, null, 0, path);
                    axWebBrowser.Navigate(builder.Uri.AbsoluteUri, ref o, ref o, ref o, ref o);
                }
                catch (System.Exception ex)
                {
                    PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                    Core.Util.ExceptionUtil.Instance.ShowException(ex);
                    // The element was stored above, so calling again with the same markup returns
                    // early and leaves the blank page.
                    axWebBrowser.Navigate("about:blank", ref o, ref o, ref o, ref o);
                }
            }
            else
            {
                axWebBrowser.Navigate("about:blank", ref o, ref o, ref o, ref o);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlViewerControl));
            this.axWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser
            // 
            this.axWebBrowser.AccessibleDescription = null;
            this.axWebBrowser.AccessibleName = null;
            resources.ApplyResources(this.axWebBrowser, "axWebBrowser");
            this.axWebBrowser.Font = null;
            this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
            // 
            // XmlViewerControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.axWebBrowser);
            this.Font = null;
            this.Name = "XmlViewerControl";
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
