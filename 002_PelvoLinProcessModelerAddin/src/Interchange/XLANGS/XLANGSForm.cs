using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange.XLANGS
{
	/// <summary>
	/// The XLANG/s implementations of the document and their mapping onto the diagram.
	/// </summary>
	public class XLANGSForm : ImplementationForm
	{
		public XLANGSForm(VisioDocument visioDocument)
			: base(visioDocument, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.xlangs"),
				ImplementationTechnologie.XLANGS)
		{
		}
	}
}
