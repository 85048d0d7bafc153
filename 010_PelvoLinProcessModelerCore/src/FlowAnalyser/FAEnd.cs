using System.Collections;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Where the flow of a process or sub-process ends: every end event and every flow object
	/// without outgoing sequence flows leads to it.
	/// </summary>
	public class FAEnd : FAObject
	{
		private readonly ArrayList prev = new ArrayList();

		internal FAEnd()
		{
		}

		public ArrayList Prev
		{
			get { return prev; }
		}

		internal override ICollection Successors
		{
			get { return new FAObject[0]; }
		}

		internal override ICollection Predecessors
		{
			get { return prev; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
			Replace(prev, oldObject, newObject);
		}
	}
}
