/*
 * A tree node that carries an integer option id and a tooltip, with recursive lookup and
 * check-state copying over its subtree. Every child node must be an OptionItemNode, because the
 * loops cast each child to that type.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// OptionItemNode.
	/// </summary>
	public class OptionItemNode : TreeNode
	{
		private int optionId;
		private string tooltip;

		public OptionItemNode(int optionId, string text, string tooltip, bool initiallyChecked) : base(text)
		{
			this.optionId = optionId;
			this.tooltip = tooltip;
			this.Checked = initiallyChecked;
			if (initiallyChecked)
			{
				// Nodes that start checked are shown expanded.
				this.Expand();
			}
		}

		public int Id
		{
			get{ return optionId; }
		}

		public string Tooltip
		{
			get{ return tooltip; }
		}

		/// <summary>
		/// A depth-first, pre-order search, so with duplicate ids the first match found wins.
		/// </summary>
		public OptionItemNode GetOption(int optionId)
		{
			if (optionId == this.optionId)
			{
				return this;
			}
			foreach(OptionItemNode node in this.Nodes)
			{
				OptionItemNode option = node.GetOption(optionId);
				if (option != null)
				{
					return option;
				}
			}
			return null;
		}

		public void GetOptionCheckStates(ref Hashtable optionCheckStates)
		{
			// When ids repeat, a later node overwrites an earlier entry for the same id.
			optionCheckStates[optionId] = this.Checked;
			foreach(OptionItemNode node in this.Nodes)
			{
				node.GetOptionCheckStates(ref optionCheckStates);
			}
		}

		public void SetOptionCheckStates(Hashtable optionCheckStates)
		{
			// Ids missing from the table leave the node unchanged; entries that are present must
			// be bool values.
			if (optionCheckStates.Contains(optionId))
			{
				this.Checked = (bool) optionCheckStates[optionId];
			}
			foreach(OptionItemNode node in this.Nodes)
			{
				node.SetOptionCheckStates(optionCheckStates);
			}
		}
	}
}
