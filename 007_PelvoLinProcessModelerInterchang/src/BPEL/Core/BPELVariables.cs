using System.Xml;

using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	/// <summary>
	/// Description of Variables.
	/// </summary>
	public class BPELVariables : BPELElement
	{

		public BPELVariables(BPELDocument document, bool isLoading) :
			base("variables", document, isLoading)
		{
		}

		/// <summary>
		/// Duplicate names are ignored silently; the first declaration wins.
		/// </summary>
		public void AddVariable(BPELVariable variable)
		{
			if (!ContainsVariable(variable))
			{
				AppendChild(variable);
			}
		}

		public bool ContainsVariable(BPELVariable variable)
		{
			return ContainsVariable(variable.GetAttribute("name"));
		}

		/// <summary>
		/// Lookup is by the name attribute only, so variables with the same name but different
		/// types count as equal.
		/// </summary>
		public bool ContainsVariable(string variableName)
		{
			return HasChildWithName("variable", variableName);
		}

		/// <summary>
		/// Imports a variable from a partner implementation
		/// </summary>
		/// <param name="importBpelVariable"></param>
		public void ImportVariable(BPELVariable importBpelVariable)
		{
			// A null import is ignored.
			if (importBpelVariable == null) return;
			if (!this.ContainsVariable(importBpelVariable.NameAttr))
			{
				//We cannot append the original XmlNode because it may contain
				//namespaces which where not declared in the importing document.
				//We therefore import the entire function construction and its
				//descendants into the document first.
				this.AppendChild(BpelDocument.ImportNode(importBpelVariable, true));
			}
		}
	}
}
