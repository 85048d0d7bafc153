/*
 * Builds a BAM activity view that mirrors one activity. Update clears the element, gives it a
 * fresh id, names it after the activity, links it by the activity's id, and adds one alias per
 * checkpoint.
 */
using System;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	public class BAMActivityView: BAMElement
	{
	    public BAMActivityView(BAMDocument document, bool loading) : base("ActivityView", document, loading)
		{
		}

        public void Update(BAMActivity bamActivity)
        {
            // Clearing first lets Update be called again without stacking up old aliases.
            RemoveAll();
            SetIdFromGuid(Guid.NewGuid().ToString());  //just give a id unique in this document
            NameAttr = "View" + bamActivity.NameAttr;
            ActivityRefAttr = bamActivity.IdAttr;
            foreach (BAMCheckpoint bamCheckpoint in bamActivity.GetChildElements("Checkpoint"))
            {
                AppendChild(new BAMAlias(BamDocument, bamCheckpoint));
            }
            EnsureUniqueChildNames("Alias");
        }

		public string ActivityRefAttr
		{
			get
			{
				return GetAttribute("ActivityRef");
			}
			set
			{
				SetAttribute("ActivityRef", value);
			}
		}
	 }
}
