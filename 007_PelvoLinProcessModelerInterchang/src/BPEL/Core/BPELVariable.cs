/*
 * Wraps a BPEL variable element, either as parsed content or built from a name plus optional
 * messageType, type and element values.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	/// <summary>
	/// Description of Variable.
	/// </summary>
	public class BPELVariable : BPELElement
	{
		public BPELVariable(BPELDocument document, bool isLoading) :
			base("variable", document, isLoading)
		{
		}

		/// <summary>
		/// The name attribute is always written; each of the other three is written only when it is
		/// neither null nor empty.
		/// </summary>
		public BPELVariable(string name, string messageType, string type,
			string element, BPELDocument document) :
			base("variable", document, false)
		{
			SetAttribute("name", name);
			if (messageType != null && messageType != "") {
				SetAttribute("messageType", messageType);
			}
			if (type != null && type != "") {
				SetAttribute("type", type);
			}
			if (element != null && element != "") {
				SetAttribute("element", element);
			}
		}
	}
}
