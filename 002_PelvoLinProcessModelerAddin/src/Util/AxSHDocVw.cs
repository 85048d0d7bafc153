// Stands in for AxSHDocVw (the ActiveX wrapper of the Internet Explorer web browser control that
// the forms designer generates as AxInterop.SHDocVw): the WinForms WebBrowser with the wrapper's
// members that the add-in calls.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxSHDocVw
{
	/// <summary>The web browser control: shows the page at a URL.</summary>
	public class AxWebBrowser : WebBrowser, ISupportInitialize
	{
		/// <summary>The saved state of the ActiveX control; the WinForms control keeps none.</summary>
		public AxHost.State OcxState { get; set; }

		/// <summary>Shows the page at the URL; the flags, target frame, post data and headers are not used.</summary>
		public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			Navigate(url);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
