using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange.XPDL
{
	/// <summary>
	/// The XPDL (1.0 and 2.0) implementations of the document and their mapping onto the diagram.
	/// </summary>
	public class XPDLForm : ImplementationForm
	{
		public XPDLForm(VisioDocument visioDocument)
			: base(visioDocument, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.xpdl"),
				ImplementationTechnologie.XPDL10, ImplementationTechnologie.XPDL20)
		{
		}
	}
}
