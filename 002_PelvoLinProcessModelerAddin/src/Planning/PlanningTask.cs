/*
 * Holds one planning task's schedule fields and builds semicolon-joined lists of predecessor
 * numbers and lane names from repeated add calls; Duration is set and read on different scales.
 */
namespace PelvoLin.ProcessModeler.Addin.Planning
{
	using System;
	using PelvoLin.ProcessModeler.Common.Logger;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

	/// <summary>
	/// Summary description for PlanningTask.
	/// </summary>
	public class PlanningTask
	{
		/// <summary>
		/// The default of 480 makes Duration read back as 1.
		/// </summary>
		private double duration = 480;
		private string name = string.Empty;
		private string start = string.Empty;
		private string finish = string.Empty;
		private string responsibility = string.Empty;
		private int outlineLevel;

		public double Duration
		{
			// The stored value is divided by 480 on read but stored unscaled on write, so setting
			// 960 reads back as 2.
			get { return duration/480.0; }
			set { duration = value; }
		}

		public string Responsibility
		{
			get { return responsibility; }
			set { responsibility = value; }
		}

		/// <summary>
		/// Null until an Add method runs.
		/// </summary>
		private string predecessors;

		public string Start
		{
			get { return start; }
			set { start = value; }
		}

		public string Finish
		{
			get { return finish; }
			set { finish = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}


		public int OutlineLevel
		{
			get { return outlineLevel; }
			set { outlineLevel = value; }
		}

		public string Predecessors
		{
			get { return predecessors; }
		}

		public void AddPredecessor(int i)
		{
			// E.g. "3" plus 5 gives "3;5", while null, or an equal number, sets it to i alone.
			if(predecessors != null && Convert.ToInt32(predecessors) != i ) //remove clones
				predecessors = predecessors + ";" +i;
			else
				predecessors = i.ToString();
		}

		public void AddSafePredecessor(int i)
		{
			// Appends only if no semicolon-separated entry matches, so "3;5" plus 5 stays
			// unchanged.
			if ( Array.IndexOf(predecessors.Split(';'), i.ToString()) == - 1 )
			{
				predecessors = predecessors + ";" +i;
			}
		}

		public void AddResponsibilities(BPMNLane[] bpmnLanes)
		{
			PMLogger.Instance.DebugLog("Task: " + Name + " Lanes count:" + bpmnLanes.Length);
			foreach (BPMNLane bpmnLane in bpmnLanes)
			{
				PMLogger.Instance.DebugLog("\tLane name" + bpmnLane.DisplayText);

				// Only the first lane text gets no leading semicolon, giving e.g. "Sales;Finance".
				if(responsibility == string.Empty)
				{
					Responsibility+=bpmnLane.DisplayText;
				}else
				{
					responsibility += ";" + bpmnLane.DisplayText;
				}
			}
		}
	}
}
