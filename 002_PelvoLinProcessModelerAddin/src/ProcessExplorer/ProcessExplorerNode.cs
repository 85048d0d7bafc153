/*
 * Base TreeNode for the process explorer, holding the owning form and reaching its Visio document
 * and image list. Subclasses supply UpdateText and GoTo, and CompareTo compares OrderText by
 * default. The static helpers style element labels and insert nodes so sibling collections stay
 * sorted.
 */
using System;
using System.Windows.Forms;


using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public abstract class ProcessExplorerNode : TreeNode, IComparable
	{
		private ProcessExplorerForm processExplorerForm;

		public ProcessExplorerNode(string text, int imageIndex, ProcessExplorerForm processExplorerForm) : 
			base(text, imageIndex, imageIndex)
		{
			this.processExplorerForm = processExplorerForm;
		}

		/// <summary>
		/// Refreshes this node and, if recursive, every ProcessExplorerNode below it; any other
		/// TreeNode is skipped along with its subtree.
		/// </summary>
		public void UpdateText(bool recursive)
		{
			UpdateText();
			if (recursive)
			{
				foreach (TreeNode node in Nodes)
				{
					if (node is ProcessExplorerNode)
					{
						((ProcessExplorerNode)node).UpdateText(recursive);
					}
				}
			}
		}

		public abstract void UpdateText();

		public virtual string OrderText
		{
			get
			{
				return Text;
			}
		}

		public abstract void GoTo();

		public virtual int CompareTo(object obj)
		{
			if (obj is ProcessExplorerNode)
			{
				return (this.OrderText.CompareTo(((ProcessExplorerNode)obj).OrderText));
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Colour and font come from the TreeView, so styling applies only once the node is in a
		/// tree; unnamed elements show gray italic.
		/// </summary>
		public static void UpdateElementNodeName(BPMNElement element, TreeNode node)
		{
			node.Text = element.DisplayText;
			if (node.TreeView != null)
			{
				if (element.IsUnnamed()) 
				{
					node.ForeColor = System.Drawing.Color.Gray;
					node.NodeFont = new System.Drawing.Font(node.TreeView.Font, System.Drawing.FontStyle.Italic);
				}
				else
				{
					node.ForeColor = node.TreeView.ForeColor;
					node.NodeFont = node.TreeView.Font;
				}
			}
		}

		public static void AddProcessExplorerNode(TreeNodeCollection nodes, ProcessExplorerNode node)
		{
			// A single child that is not a ProcessExplorerNode is removed before the new node is
			// added.
			if (nodes.Count == 1 && !(nodes[0] is ProcessExplorerNode))
			{
				nodes.Clear();
			}
			nodes.Insert(nodes.Count, node);
			node.UpdateText();
			int i = 0;
			// The node is first appended and its text refreshed so the comparison sees its current
			// label. For siblings A and C with B appended, the scan stops at 1 and B moves there.
			while (i < nodes.Count-1 && node.CompareTo(nodes[i]) > 0)
			{
				i++;
			}
			if (i != nodes.Count - 1)
			{
				nodes.RemoveAt(nodes.Count - 1);
				nodes.Insert(i, node);
			}
		}

		public ProcessExplorerForm ProcessExplorerForm
		{
			get
			{
				return processExplorerForm;
			}
		}

		protected VisibleVisioDocument VisibleVisioDocument
		{
			get
			{
				return processExplorerForm.VisibleVisioDocument;
			}
		}

		protected BPMNElementImageList BpmnElementImageList
		{
			get
			{
				return processExplorerForm.BpmnElementImageList;
			}
		}
	}
}
