/*
 * Builds a BAM Alias element. When it is made from a checkpoint, it copies the checkpoint's name
 * and adds a CheckpointRef child carrying the checkpoint's id; the loading constructor only wraps
 * existing content.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	public class BAMAlias : BAMElement
	{
		public BAMAlias(BAMDocument document, bool loading) : base("Alias", document, loading)
		{
		}

		public BAMAlias(BAMDocument document, BAMCheckpoint bamCheckpoint) : base("Alias", document, false)
		{
			this.NameAttr = bamCheckpoint.NameAttr;
			this.AppendChild(new BAMXmlElement("CheckpointRef", bamCheckpoint.IdAttr, this.BamDocument));
		}
	}
}
