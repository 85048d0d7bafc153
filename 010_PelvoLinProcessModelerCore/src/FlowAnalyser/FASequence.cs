using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Objects that follow each other, in the order of the flow. A sequence holds no sequence.
	/// </summary>
	public class FASequence : FAStructure
	{
		private readonly ArrayList children = new ArrayList();

		internal FASequence()
		{
		}

		/// <summary>
		/// A copy of the objects in the order of the flow.
		/// </summary>
		public ArrayList GetChildren()
		{
			return new ArrayList(children);
		}

		internal void Append(FAObject faObject)
		{
			if (faObject is FASequence)
			{
				children.AddRange(((FASequence)faObject).children);
			}
			else
			{
				children.Add(faObject);
			}
		}

		public override FAObject GetStartObject()
		{
			return children.Count == 0 ? this : ((FAObject)children[0]).GetStartObject();
		}

		public override FAObject GetEndObject()
		{
			return children.Count == 0 ? this : ((FAObject)children[children.Count - 1]).GetEndObject();
		}

		internal override BPMNFlowObject LastFlowObject
		{
			get { return children.Count == 0 ? null : ((FAObject)children[children.Count - 1]).LastFlowObject; }
		}
	}
}
