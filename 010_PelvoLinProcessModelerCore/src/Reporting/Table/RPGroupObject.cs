using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// What the lines of a report are grouped by: a pool, a lane, a process level, the diagram,
	/// or a named group for the elements that fall in none. Two group objects with the same id
	/// are the same group.
	/// </summary>
	public class RPGroupObject : IComparable
	{
		private string text;
		private string id;
		private bool isUncontained;

		/// <summary>
		/// The group of an element (pool, lane or diagram): its name and id.
		/// </summary>
		public RPGroupObject(BPMNObject bpmnObject)
			: this(bpmnObject.GetName(), bpmnObject.GetId(), false)
		{
		}

		public RPGroupObject(string text, string id)
			: this(text, id, false)
		{
		}

		/// <summary>
		/// isUncontained marks the group of the elements that lie in no group object; such
		/// groups come after the others.
		/// </summary>
		public RPGroupObject(string text, string id, bool isUncontained)
		{
			this.text = text == null ? string.Empty : text;
			this.id = id == null ? string.Empty : id;
			this.isUncontained = isUncontained;
		}

		public string Id
		{
			get { return id; }
		}

		public string Text
		{
			get { return text; }
		}

		public bool IsUncontained
		{
			get { return isUncontained; }
		}

		public override bool Equals(object obj)
		{
			RPGroupObject other = obj as RPGroupObject;
			return other != null && other.id == id && other.isUncontained == isUncontained;
		}

		public override int GetHashCode()
		{
			return id.GetHashCode() ^ isUncontained.GetHashCode();
		}

		public override string ToString()
		{
			return text;
		}

		/// <summary>
		/// Groups sort by their text, the uncontained groups last.
		/// </summary>
		public int CompareTo(object obj)
		{
			RPGroupObject other = (RPGroupObject) obj;
			if (isUncontained != other.isUncontained)
			{
				return isUncontained ? 1 : -1;
			}
			int result = String.Compare(text, other.text, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : String.CompareOrdinal(id, other.id);
		}
	}
}
