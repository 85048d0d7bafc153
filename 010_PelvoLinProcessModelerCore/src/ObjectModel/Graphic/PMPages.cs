/*
 * Keeps a drawing's pages in order on a CollectionBase list, typed as PMPage for indexing, adding,
 * removing and lookups.
 */
using System.Collections;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// A list of pages.
	/// </summary>
	public class PMPages : CollectionBase
	{
		public PMPage this[int index]
		{
			get { return (PMPage) List[index]; }
		}

		public int Add(PMPage pmPage)
		{
			return List.Add(pmPage);
		}

		public void Remove(PMPage pmPage)
		{
			// A page not in the list is skipped rather than passed to List.Remove.
			if (List.Contains(pmPage))
			{
				List.Remove(pmPage);
			}
		}

		public bool Contains(PMPage pmPage)
		{
			return List.Contains(pmPage);
		}

		public int IndexOf(PMPage pmPage)
		{
			return List.IndexOf(pmPage);
		}
	}
}
