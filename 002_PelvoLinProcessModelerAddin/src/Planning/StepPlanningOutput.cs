/*
 * Collects planning tasks and processes one per Next call, either appending a semicolon-separated
 * line to a temporary Unicode CSV file or copying outline level, predecessors and responsibility
 * onto an MS Project task. AddTask and AddProjectTask fill two parallel lists that Next walks in
 * step, so the nth project task receives the nth planning task's data. Next returns false once the
 * planning list is exhausted and closes the CSV writer on that call. The counters and captions
 * serve the IJobExecutor members.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Interop.MSProject;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Util;

namespace PelvoLin.ProcessModeler.Addin.Planning
{
	/// <summary>
	/// Outputsystem for planning results (step checking)
	/// </summary>
	public class StepPlanningOutput : IJobExecutor
	{
		// job type enumeration
		public enum JobType {CSVOutput, ProjectUpdate};

		/// <summary>
		/// Only this list sets jobsTotal and ends iteration; projectTasks is used only in
		/// ProjectUpdate mode.
		/// </summary>
		private ArrayList tasks = new ArrayList();
		private ArrayList projectTasks = new ArrayList();
		private const string ENTRY_SEPARATOR = ";";
		private FileStream file = null;
		private StreamWriter writer = null;
		private string fileName = null;
		private IEnumerator enumerator = null;
		private IEnumerator projectEnumerator = null;

		private int jobsTotal = 0;
		private int jobsExecuted = 0;
		private JobType jobType;

		public StepPlanningOutput(JobType jobType)
		{
			// Each Add call replaces the enumerator with a fresh one at the start, so all tasks
			// must be added before the first Next.
			enumerator = tasks.GetEnumerator();
			projectEnumerator = projectTasks.GetEnumerator();
			this.jobType = jobType;
			if (jobType == JobType.CSVOutput)
			{

				// The GUID name gives each instance its own file, created and opened at
				// construction.
				fileName = FileManagement.GetTemporaryFile(Guid.NewGuid().ToString()+".csv", true);
				FileManagement.AddFileToRemove(fileName);
				file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				writer = new StreamWriter(file, Encoding.Unicode);
			}

		}

		public void AddProjectTask(Task task)
		{
			projectTasks.Add(task);
			projectEnumerator = projectTasks.GetEnumerator();
		}

		/// <summary>
		/// Add task, that should be planned
		/// </summary>
		/// <param name="task">task that should be added</param>
		public void AddTask(PlanningTask task)
		{
			tasks.Add(task);
			enumerator = tasks.GetEnumerator();
			jobsTotal++;
		}

		/// <summary>
		/// Do the output (should be executed for each task that should be planned)
		/// </summary>
		/// <returns>true, if the next task should be planned, false if all tasks are planned</returns>
		public bool Next()
		{
			bool retValue = false;
			if (enumerator.MoveNext())
			{
				// Advanced in lockstep with the planning list; with fewer project tasks, Current
				// throws inside the ProjectUpdate try block and that task is only logged.
				projectEnumerator.MoveNext();
				PlanningTask task = (PlanningTask)enumerator.Current;

				int jobNumber = jobsExecuted + 1;

				switch (jobType)
				{
					case JobType.CSVOutput:
						// For job 3 named Weld this yields "3;Weld;" followed by duration, start
						// and finish, each ending with a separator, so every line ends with one.
						string line = jobNumber + ENTRY_SEPARATOR
									+ task.Name + ENTRY_SEPARATOR
									+ task.Duration + ENTRY_SEPARATOR
									+ task.Start + ENTRY_SEPARATOR
									+ task.Finish + ENTRY_SEPARATOR;
						// With jobsTotal 3, jobs 1 and 2 end with a newline and job 3 does not, so
						// the file has no trailing empty line.
						if (jobNumber < jobsTotal)
						{
							writer.WriteLine(line);
						}
						else
						{
							writer.Write(line);
						}
						break;
					case JobType.ProjectUpdate:
						// A failure on one task is logged and the loop continues, so the remaining
						// tasks still get updated.
						try
						{
							Task projectTask = (Task)projectEnumerator.Current;
							SetOutlineLevel(projectTask, task.OutlineLevel);
							projectTask.UniqueIDPredecessors = task.Predecessors;
							projectTask.Text1 = task.Responsibility;
						}
						catch (Exception e)
						{
							PMLogger.Instance.DevelopLog(e.Message);
							PMLogger.Instance.DevelopLog("Task name: " + task.Name);
							PMLogger.Instance.DevelopLog("Task duration: " + task.Duration);
							PMLogger.Instance.DevelopLog("Task outline level: " + task.OutlineLevel);
						}
						break;
				}
				jobsExecuted += 1;
				retValue = true;
			}
			else
			{
				// The file is complete and closed only after Next has returned false.
				if (jobType == JobType.CSVOutput)
				{
					writer.Close();
					file.Close();
				}
			}
			return retValue;
		}

		/// <summary>
		/// Moves one level per call until the levels match, e.g. from 4 to 2 takes two outdents;
		/// only one loop runs.
		/// </summary>
		private void SetOutlineLevel(Task task, int outlineLevel)
		{
			while (task.OutlineLevel > outlineLevel)
			{
				task.OutlineOutdent();
			}
			while (task.OutlineLevel < outlineLevel)
			{
				task.OutlineIndent();
			}
		}

		#region IJobExecuter Member

		public int Count
		{
			get 
			{ 
				return jobsTotal;
			}
		}

		public string JobInfo
		{
			get 
			{ 
				try
				{
					// Before the first Next or after the last, Current throws and the empty string
					// is returned instead.
					PlanningTask task = (PlanningTask)enumerator.Current;
					return task.Name;
				}
				catch
				{
				}
				return string.Empty;
			}
		}

		public string Statistic1
		{
			get 
			{ 
				return jobsExecuted.ToString(); 
			}
		}

		public string Statistic2
		{
			get
			{
				return jobsTotal.ToString();
			}
		}

		/// <summary>
		/// caption for jobinfo
		/// </summary>
		public string JobInfoCaption
		{
			get 
			{ 
				if (jobType == JobType.CSVOutput)
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.planningcsvoutput.progress.form.label.currentjob");
				}
				else
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.planningtaskupdate.progress.form.label.currentjob");
				}
			}
		}

		/// <summary>
		/// caption for statistic 1
		/// </summary>
		public string Statistic1Caption
		{
			get 
			{ 
				if (jobType == JobType.CSVOutput)
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.planningcsvoutput.progress.form.label.statistic1"); 
				}
				else
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.planningtaskupdate.progress.form.label.statistic1");
				}
			}
		}

		/// <summary>
		/// caption for statistic 2
		/// </summary>
		public string Statistic2Caption
		{
			get 
			{ 
				if (jobType == JobType.CSVOutput)
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.planningcsvoutput.progress.form.label.statistic2");
				}
				else
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.planningtaskupdate.progress.form.label.statistic2");
				}
			}
		}

		public string GetCSVTempFilePath()
		{
			if (fileName != null)
			{
				return fileName;
			}
			else
			{
				// In ProjectUpdate mode no file is created, so the empty string is returned.
				return string.Empty;
			}
		}

		#endregion
	}
}
