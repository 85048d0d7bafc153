using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.License
{
	/// <summary>Tells how to order a licence.</summary>
	public class HowToOrderForm : Form
	{
		public HowToOrderForm()
		{
			LicenseInfoForms.Build(this, "pm.license.howtoorder.title", "pm.license.howtoorder.text");
		}
	}
}
