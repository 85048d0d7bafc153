/*
 * Holds one plan built by PlanningHelper: its name, start date, ordered PlanningTask rows and,
 * once its CSV is imported, the Microsoft Project file it lives in.
 */
using System;
using System.Collections;
using Interop.MSProject;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Planning
{
	public class PlanningProject
	{
		#region Constructor

		public PlanningProject()
		{
		}
		#endregion

		#region Attributes
		/// <summary>
		/// Stays null until the CSV import succeeds; saving skips plans without it.
		/// </summary>
		private Interop.MSProject.Project project = null;
		private string processName = string.Empty;
		private string projectName = string.Empty;
		/// <summary>
		/// Order matters: predecessors use one-based positions in this list, and Project tasks are
		/// paired with it by position.
		/// </summary>
		private ArrayList taskContainers = new ArrayList();
		private DateTime projectStart;
		#endregion

		#region Properties
		public Interop.MSProject.Project Project
		{
			get { return project; }
			set { project = value; }
		}

		public string ProcessName
		{
			get { return processName; }
			set { processName = value; }
		}

		public string ProjectName
		{
			get { return projectName; }
			set { projectName = value; }
		}

		public ArrayList TaskContainers
		{
			get { return taskContainers; }
			set { taskContainers = value; }
		}

		public DateTime ProjectStart
		{
			get { return projectStart; }
			set { projectStart = value; }
		}
		#endregion


	}
}
