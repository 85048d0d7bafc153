using System.Collections;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A part of the flow with one way in and one way out that the structure analysis made of
	/// other objects: a sequence, a branch or a loop. The objects inside keep their links.
	/// </summary>
	public abstract class FAStructure : FAObject, IFASingleInput, IFASingleOutput
	{
		private FAObject prev;
		private FAObject next;

		public FAObject Prev
		{
			get { return prev; }
			internal set { prev = value; }
		}

		public FAObject Next
		{
			get { return next; }
			internal set { next = value; }
		}

		internal override ICollection Successors
		{
			get { return next == null ? new FAObject[0] : new FAObject[] { next }; }
		}

		internal override ICollection Predecessors
		{
			get { return prev == null ? new FAObject[0] : new FAObject[] { prev }; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
			if (next == oldObject) next = newObject;
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
			if (prev == oldObject) prev = newObject;
		}
	}
}
