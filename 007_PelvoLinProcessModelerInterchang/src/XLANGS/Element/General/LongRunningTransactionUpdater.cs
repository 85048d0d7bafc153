using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	/// <summary>
	///  updates XLANGS element for a long running transaction.
	/// </summary>
	public class LongRunningTransactionUpdater : ElementUpdater
	{
		public LongRunningTransactionUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

		public void Update(string oid)
		{
			UpdateParentLink();
			// The transaction name is "Transaction_" followed by the oid as formatted by IdAsName.
			XlangsElement.NameProperty = "Transaction_" + XLANGSUtil.Instance.IdAsName(oid);
		}
	}
}
