using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange
{
	/// <summary>
	/// A process of the diagram and its implementation, as the implementation dialogs edit it: the
	/// implementation is a copy, which SaveChanges of the ImplementationsControl writes back. A
	/// process without implementation has none; an implementation whose process is no longer in
	/// the diagram has no process.
	/// </summary>
	public class ImplementationItem
	{
		private BPMNProcess process;
		private Implementation implementation;
		private bool changed;
		private bool deleted;

		public ImplementationItem(BPMNProcess process, Implementation implementation)
		{
			this.process = process;
			this.implementation = implementation != null ? implementation.Clone() : null;
		}

		public BPMNProcess Process
		{
			get { return process; }
		}

		public Implementation Implementation
		{
			get { return implementation; }
		}

		public bool HasImplementation
		{
			get { return implementation != null && !deleted; }
		}

		/// <summary>
		/// The copy differs from the implementation of the document.
		/// </summary>
		public bool Changed
		{
			get { return changed; }
			set { changed = value; }
		}

		/// <summary>
		/// The implementation is to be deleted from the document.
		/// </summary>
		public bool Deleted
		{
			get { return deleted; }
		}

		public void Delete()
		{
			if (implementation != null)
			{
				deleted = true;
				changed = true;
			}
		}

		public void Unlock()
		{
			if (HasImplementation)
			{
				implementation.Unlock();
				changed = true;
			}
		}

		public string ProcessName
		{
			get
			{
				if (process != null)
				{
					return process.DisplayText;
				}
				return implementation != null ? implementation.Name : string.Empty;
			}
		}

		public override string ToString()
		{
			return HasImplementation ? ProcessName + " (" + implementation.Technologie + ")" : ProcessName;
		}
	}
}
