using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane
{
	/// <summary>A pool: a participant with the process it holds and its lanes.</summary>
	public class BPMNPool : BPMNSwimlane
	{
		private BPMNProcess process;
		private ArrayList lanes = new ArrayList();

		public BPMNPool() : base("Pool")
		{
		}

		/// <summary>Whether this is the diagram's invisible main pool.</summary>
		public bool MainPool
		{
			get { BPMNAttribute a = GetAttributeByName("MainPool"); return a != null && a.GetBoolAttributeValue(); }
			set { SetAttributeText("MainPool", value ? "true" : "false"); }
		}

		public BPMNProcess GetProcess()
		{
			return process;
		}

		public bool HasProcess()
		{
			return process != null;
		}

		/// <summary>
		/// Gives the pool its process; a process belongs to one pool. The pool's PROCESS_REF
		/// attribute holds the id of its process (none while it has no process).
		/// </summary>
		public void SetProcess(BPMNProcess process)
		{
			if (this.process != null && this.process != process)
				this.process.SetPool(null);
			this.process = process;
			if (process != null)
			{
				if (process.Pool != null && process.Pool != this)
				{
					process.Pool.process = null;
					process.Pool.UpdateProcessRef();
				}
				process.SetPool(this);
			}
			UpdateProcessRef();
		}

		private void UpdateProcessRef()
		{
			SystemDefinedAttribute processRef = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.PROCESS_REF);
			if (process == null)
			{
				if (processRef != null)
					RemoveSystemDefinedAttribute(processRef);
			}
			else if (processRef == null)
				SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.PROCESS_REF, this, process.GetId());
			else
				processRef.Value = process.GetId();
		}

		internal void RemoveProcess()
		{
			SetProcess(null);
		}

		/// <summary>The lanes directly in the pool.</summary>
		public ArrayList GetLanes()
		{
			return lanes;
		}

		public void AddLane(BPMNLane lane)
		{
			lane.SetParentPool(this);
		}

		internal void Attach(BPMNLane lane)
		{
			if (!lanes.Contains(lane))
				lanes.Add(lane);
		}

		internal void Detach(BPMNLane lane)
		{
			lanes.Remove(lane);
		}

		/// <summary>The elements the pool stands for: its lanes, its process and what the process holds (all elements of the diagram for the main pool).</summary>
		private ArrayList GetContent()
		{
			ArrayList content = new ArrayList();
			if (MainPool && ElementModel != null)
			{
				foreach (BPMNElement element in ElementModel.Elements)
					if (element != this)
						content.Add(element);
				return content;
			}
			AddLanes(lanes, content);
			if (process != null)
			{
				content.Add(process);
				content.AddRange(process.GetGraphicalElementsIncludingChilds());
			}
			return content;
		}

		private static void AddLanes(ArrayList lanes, ArrayList content)
		{
			foreach (BPMNLane lane in lanes)
			{
				content.Add(lane);
				AddLanes(lane.GetLanes(), content);
			}
		}

		/// <summary>The pool and all elements it stands for get their KPI attributes brought in line (see BPMNElement.UpdateKPIs).</summary>
		public override void UpdateKPIs()
		{
			base.UpdateKPIs();
			foreach (BPMNElement element in GetContent())
				element.UpdateKPIs();
		}

		/// <summary>The pool and all elements it stands for get an external id when they have none.</summary>
		public override void AddExternalId()
		{
			base.AddExternalId();
			foreach (BPMNElement element in GetContent())
				element.AddExternalId();
		}

		internal override ArrayList GetDependentElements()
		{
			ArrayList result = base.GetDependentElements();
			foreach (BPMNLane lane in lanes)
				result.Add(lane);
			if (process != null)
				result.Add(process);
			return result;
		}
	}
}
