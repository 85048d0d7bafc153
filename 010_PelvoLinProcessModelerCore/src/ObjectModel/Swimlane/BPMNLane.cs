/*
 * Keeps a lane under either a pool or another lane, never both: setting one parent first unhooks
 * the lane from its current pool and parent lane, then hooks it into the new one, so the parents'
 * lane lists stay in step. A nested lane finds its pool through its parent lanes.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane
{
	/// <summary>A lane of a pool, or a lane nested in a lane.</summary>
	public class BPMNLane : BPMNSwimlane
	{
		private BPMNPool parentPool;
		private BPMNLane parentLane;
		private ArrayList lanes = new ArrayList();

		public BPMNLane() : base("Lane")
		{
		}

		public BPMNPool GetParentPool()
		{
			// A nested lane has no pool of its own; e.g. lane C in lane B in pool P returns P
			// through B.
			if (parentPool == null && parentLane != null)
				return parentLane.GetParentPool();
			return parentPool;
		}

		public bool HasParentPool()
		{
			return GetParentPool() != null;
		}

		public void SetParentPool(BPMNPool pool)
		{
			if (parentPool != null)
				parentPool.Detach(this);
			if (parentLane != null)
			{
				parentLane.lanes.Remove(this);
				parentLane = null;
			}
			parentPool = pool;
			if (pool != null)
				pool.Attach(this);
		}

		public BPMNLane GetParentLane()
		{
			return parentLane;
		}

		public bool HasParentLane()
		{
			return parentLane != null;
		}

		/// <summary>Nests the lane in another lane; refused (ArgumentException) when that would make a cycle.</summary>
		public void SetParentLane(BPMNLane lane)
		{
			// Walks up from the new parent; reaching this lane means the nesting would form a
			// cycle.
			for (BPMNLane l = lane; l != null; l = l.parentLane)
				if (l == this)
					throw new ArgumentException("A lane can not be nested in itself.");
			if (parentLane != null)
				parentLane.lanes.Remove(this);
			if (parentPool != null)
			{
				parentPool.Detach(this);
				parentPool = null;
			}
			parentLane = lane;
			if (lane != null && !lane.lanes.Contains(this))
				lane.lanes.Add(this);
		}

		/// <summary>The lanes nested directly in this lane.</summary>
		public ArrayList GetLanes()
		{
			return lanes;
		}

		internal override ArrayList GetDependentElements()
		{
			ArrayList result = base.GetDependentElements();
			result.AddRange(lanes);
			return result;
		}

		internal override void Detach()
		{
			base.Detach();
			if (parentPool != null)
				parentPool.Detach(this);
			if (parentLane != null)
				parentLane.lanes.Remove(this);
		}
	}
}
