/*
 * Holds one ActivityView for each BAM activity, found through an ActivityRef that equals the
 * activity's ID. A missing view is created, and either way the view is updated from the activity.
 */
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Interchange.XLANGS.BAM;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	public class BAMView : BAMElement
	{
		public BAMView (BAMDocument document, bool loading) : base ("View" , document, loading)
		{
		}

		public void Update (BAMActivity bamActivity)
		{
			MakeOrGetActivityView (bamActivity).Update (bamActivity);
		}
		/// <summary>
		/// Only the first match is used. A new view is appended at the end and is then filled by
		/// Update.
		/// </summary>
		private BAMActivityView MakeOrGetActivityView (BAMActivity bamActivity)
		{
			XmlNodeList nodeList = this.SelectNodes ("child::" + XmlNameUtil.Instance.Name("ActivityView","bam") + "[@ActivityRef='" + bamActivity.IdAttr + "']",BamDocument.BamNamespaceManager);
			
			if (nodeList.Count > 0 && nodeList[0] is BAMActivityView)
				return (BAMActivityView)nodeList[0];
			else
				return (BAMActivityView)AppendChild (new BAMActivityView (BamDocument, false));
		}
	}

}
