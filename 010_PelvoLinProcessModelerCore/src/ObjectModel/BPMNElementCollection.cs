using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>An ordered collection of elements, each held once.</summary>
	public class BPMNElementCollection : CollectionBase
	{
		public BPMNElement this[int index]
		{
			get { return (BPMNElement)List[index]; }
		}

		/// <summary>Adds the element at the end unless it is in the collection already.</summary>
		public void Add(BPMNElement element)
		{
			if (element != null && !List.Contains(element))
				List.Add(element);
		}

		public bool Contains(BPMNElement element)
		{
			return List.Contains(element);
		}
	}
}
