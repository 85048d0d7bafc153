using System;
using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// A step of a run that is due at a simulated time.
	/// </summary>
	internal class SimEvent
	{
		public DateTime Time;
		public long Sequence;
		public Action Action;
	}

	/// <summary>
	/// The steps of a run in the order they are due; steps due at the same time in the order
	/// they were added.
	/// </summary>
	internal class EventQueue
	{
		private List<SimEvent> heap = new List<SimEvent>();
		private long sequence = 0;

		public int Count
		{
			get { return heap.Count; }
		}

		public void Add(DateTime time, Action action)
		{
			SimEvent simEvent = new SimEvent();
			simEvent.Time = time;
			simEvent.Sequence = sequence++;
			simEvent.Action = action;
			heap.Add(simEvent);
			int i = heap.Count - 1;
			while (i > 0)
			{
				int parent = (i - 1) / 2;
				if (Less(heap[parent], heap[i]))
				{
					break;
				}
				Swap(i, parent);
				i = parent;
			}
		}

		public SimEvent Peek()
		{
			return heap[0];
		}

		public SimEvent Pop()
		{
			SimEvent first = heap[0];
			int last = heap.Count - 1;
			heap[0] = heap[last];
			heap.RemoveAt(last);
			int i = 0;
			while (true)
			{
				int left = 2 * i + 1;
				int right = left + 1;
				int smallest = i;
				if (left < heap.Count && Less(heap[left], heap[smallest]))
				{
					smallest = left;
				}
				if (right < heap.Count && Less(heap[right], heap[smallest]))
				{
					smallest = right;
				}
				if (smallest == i)
				{
					break;
				}
				Swap(i, smallest);
				i = smallest;
			}
			return first;
		}

		private static bool Less(SimEvent a, SimEvent b)
		{
			return a.Time < b.Time || (a.Time == b.Time && a.Sequence < b.Sequence);
		}

		private void Swap(int i, int j)
		{
			SimEvent t = heap[i];
			heap[i] = heap[j];
			heap[j] = t;
		}
	}
}
