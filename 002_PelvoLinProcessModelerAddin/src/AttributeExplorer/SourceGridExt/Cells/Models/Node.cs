/*
 * Cell model for tree-style nodes that reuses the Button model's settings and adds a NodeState and
 * an integer Level, both stored as plain read-write values.
 */
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models
{
	/// <summary>
	/// Model for cells that have a node
	/// </summary>
	public class Node : Button, INode
	{

		private NodeState nodeState;
		private int level;

		/// <summary>
		/// Both constructors pass false to the base, so the inherited button starts out not
		/// visible.
		/// </summary>
		public Node():base(false)
		{}

		public Node(NodeState nodeState, int level):base(false)
		{
			this.nodeState = nodeState;
			this.level = level;
		}

		public NodeState NodeState
		{
			get{return nodeState;}
			set{nodeState = value;}
		}

		public int Level
		{
			get{return level;}
			set{level = value;}
		}
	}
}
