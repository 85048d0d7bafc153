using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A node of the analysed flow: a flow object, a split or merge of the flow, its start or end,
	/// or a structure (sequence, branch, loop) that the structure analysis made of such nodes.
	/// </summary>
	public abstract class FAObject
	{
		private FARegistry registry;

		/// <summary>
		/// The registry of the analysis that made this object.
		/// </summary>
		public FARegistry Registry
		{
			get { return registry; }
		}

		internal void SetRegistry(FARegistry registry)
		{
			this.registry = registry;
		}

		/// <summary>
		/// The first object that the flow enters in this object: itself, or the first object of a
		/// structure.
		/// </summary>
		public virtual FAObject GetStartObject()
		{
			return this;
		}

		/// <summary>
		/// The last object that the flow passes in this object: itself, or the last object of a
		/// structure.
		/// </summary>
		public virtual FAObject GetEndObject()
		{
			return this;
		}

		/// <summary>
		/// The name under which this object is exported (an identifier); empty for objects
		/// without a name. With unique, the name differs from those of all other elements of the
		/// analysis.
		/// </summary>
		public virtual string ExportName(bool unique)
		{
			return string.Empty;
		}

		/// <summary>
		/// The last flow object that the flow passes in this object, or null.
		/// </summary>
		internal virtual BPMNFlowObject LastFlowObject
		{
			get { return null; }
		}

		internal abstract ICollection Successors { get; }

		internal abstract ICollection Predecessors { get; }

		internal abstract void ReplaceSuccessor(FAObject oldObject, FAObject newObject);

		internal abstract void ReplacePredecessor(FAObject oldObject, FAObject newObject);

		/// <summary>
		/// True for the objects that the structure analysis joins into sequences: the ones with
		/// one way in and one way out.
		/// </summary>
		internal bool IsUnit
		{
			get { return this is IFASingleInput && this is IFASingleOutput; }
		}

		internal static void Replace(IList list, FAObject oldObject, FAObject newObject)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] == oldObject)
				{
					list[i] = newObject;
				}
			}
		}
	}
}
