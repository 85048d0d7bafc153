using System.Collections;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Chooses one of several differing versions of an XML element while documents are merged:
	/// returns the index of the chosen XmlMergeItem.
	/// </summary>
	public delegate int ManualXmlMergeEventHandler(ICollection xmlMergeItems, string element);

	/// <summary>
	/// Asked by a merge when the versions of an element differ; returns the index of the version
	/// (an XmlMergeItem of xmlMergeItems) to keep.
	/// </summary>
	public interface IManualXmlMergeHandler
	{
		int OnManualMerge(ICollection xmlMergeItems, string element);
	}
}
