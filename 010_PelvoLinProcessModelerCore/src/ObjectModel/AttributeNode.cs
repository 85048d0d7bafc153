using System;
using System.Collections;
using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A node of the attribute tree that the attribute explorer shows: BPMN attributes, their
	/// values, system- and user-defined attributes. Each kind of node overrides what it offers.
	/// </summary>
	public abstract class AttributeNode
	{
		public virtual string ANName
		{
			get { return string.Empty; }
			set { }
		}

		public virtual string ANDisplayName
		{
			get { return ANName; }
		}

		public virtual string ANDescription
		{
			get { return null; }
		}

		public virtual object ANValue
		{
			get { return null; }
			set { }
		}

		public virtual Type ANType
		{
			get { return typeof(string); }
		}

		public virtual bool ANVisible
		{
			get { return true; }
		}

		public virtual bool ANReadOnly
		{
			get { return false; }
		}

		public virtual bool ANUserView
		{
			get { return false; }
		}

		public virtual bool ANAllowNull
		{
			get { return true; }
		}

		public virtual object ANMinimumValue
		{
			get { return null; }
		}

		public virtual object ANMaximumValue
		{
			get { return null; }
		}

		/// <summary>The values the node may take; null when any value is allowed.</summary>
		public virtual IList ANAllowedValues
		{
			get { return null; }
		}

		public virtual IList ANLocalizedAllowedValues
		{
			get { return ANAllowedValues; }
		}

		/// <summary>The child nodes; null for a node without children.</summary>
		public virtual List<AttributeNode> ANNodes
		{
			get { return null; }
		}

		public virtual bool ANIsCollection
		{
			get { return false; }
		}

		public virtual bool ANCanAddNodes
		{
			get { return false; }
		}

		public virtual bool ANCanRemove
		{
			get { return false; }
		}

		public virtual bool ANCanRename
		{
			get { return false; }
		}

		/// <summary>Renames the node; false when it is not renamed (e.g. a sibling has the name).</summary>
		public virtual bool ANRename(string newName)
		{
			return false;
		}

		/// <summary>Whether other nodes apply or not depending on the node's value (a change shows or hides them).</summary>
		public virtual bool ANIsConditional
		{
			get { return false; }
		}

		/// <summary>Adds a child node; false when the node takes no such child.</summary>
		public virtual bool ANAddNode(AttributeNode attributeNode)
		{
			return false;
		}

		/// <summary>Removes a child node; false when it is not removed.</summary>
		public virtual bool ANRemoveNode(AttributeNode attributeNode)
		{
			return false;
		}
	}
}
