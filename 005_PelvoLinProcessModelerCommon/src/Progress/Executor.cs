/*
 * Drives a progress display as a step-by-step state machine, where each Next call does one unit of
 * work and returns whether more calls are needed. Subclasses add IJobExecutor instances, then
 * callers loop on Next. Next runs PreProcessing once, steps each executor in list order until it
 * reports done, and optionally runs PostProcessing. Between calls, the progress, caption, text and
 * statistic properties read the phase, executor index and job counters to describe the run.
 * Setting ProgressValue to 0 puts the machine back at its first phase.
 */
using System;
using System.Collections;
namespace PelvoLin.ProcessModeler.Common.Progress
{
	public class Executor
	{
		#region State type

		/// <summary>
		/// Phases advance only forward through Next: Initialize, then RunJobs, then Finalize when
		/// FinalizeProgress is positive.
		/// </summary>
		private enum State
		{
			Initialize,
			RunJobs,
			Finalize
		}

		#endregion

		#region Fields

		State state;

		#endregion

		#region Construction

		public Executor()
		{
		}

		public Executor(IJobExecutor jobExecutor)
		{
			AddJobExecutor(jobExecutor);
		}

		/// <summary>
		/// Executors must be added before the first Next, since the Initialize step sums their
		/// Count values into maxJobCount only once.
		/// </summary>
		protected void AddJobExecutor(IJobExecutor jobExecutor)
		{
			jobExecutors.Add(jobExecutor);
		}

		#endregion

		#region Job executors

		/// <summary>
		/// Index into jobExecutors; moving past the last entry makes CurrentJobExecutor null, which
		/// marks all jobs as done.
		/// </summary>
		private int currentJobExecutorIndex;
		private ArrayList jobExecutors = new ArrayList();

		protected IJobExecutor CurrentJobExecutor
		{
			get
			{
				// Returns null instead of throwing when the index is out of range, so callers can
				// test for the end.
				if (currentJobExecutorIndex >= 0 && currentJobExecutorIndex < jobExecutors.Count)
				{
					return (IJobExecutor)jobExecutors[currentJobExecutorIndex];
				}
				return null;
			}
		}

		#endregion

		#region Main algorithms

		protected virtual void PreProcessing()
		{
		}

		protected virtual string InitializeJobCaption
		{
			get
			{
				return null;
			}
		}

		protected virtual string InitializeJobText
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Percentage of the 0 to 100 bar reserved before job progress starts; FinalizeProgress
		/// reserves the share at the end.
		/// </summary>
		protected virtual int InitializeProgress
		{
			get
			{
				return 0;
			}
		}

		protected virtual void PostProcessing()
		{
		}

		protected virtual string FinalizeJobCaption
		{
			get
			{
				return null;
			}
		}

		protected virtual string FinalizeJobText
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// A positive value here also enables the Finalize phase, so PostProcessing runs only when
		/// this returns more than 0.
		/// </summary>
		protected virtual int FinalizeProgress
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// maxJobCount totals the executors' Count values; currentJobCount counts executor Next
		/// calls made so far and drives ProgressValue.
		/// </summary>
		private int maxJobCount = 0;
		private int currentJobCount = 0;

		public bool Next()
		{
			switch (state)
			{
				case State.Initialize:
					// Run pre-processing.
					PreProcessing();
					// Calculate job count from the job executors.
					for (int i = 0; i < jobExecutors.Count; ++i)
					{
						// Adds to whatever maxJobCount already holds.
						maxJobCount += ((IJobExecutor)jobExecutors[i]).Count;
					}
					state = State.RunJobs;
					// Returns true without doing job work, so the first Next call only prepares.
					return true;
				case State.RunJobs:
					IJobExecutor jobExecutor = CurrentJobExecutor;
					bool res = false;
					if (jobExecutor != null)
					{
						res = jobExecutor.Next();
						// When the current executor is done, the index moves on; res stays true
						// only if another executor exists, so the call that finishes one executor
						// still reports more work.
						if (!res)
						{
							++currentJobExecutorIndex;
							if (CurrentJobExecutor != null)
							{
								res = true;
							}
						}
						// Counted for every executor call, including the one that returns false.
						++currentJobCount;
					}
					if (res)
					{
						return true;
					}
					else
					{
						// With no finalize share, the run ends here and PostProcessing is skipped.
						if (FinalizeProgress > 0)
						{
							state = State.Finalize;
							return true;
						}
						else
						{
							return false;
						}
					}
				case State.Finalize:
					// Run post-processing.
					PostProcessing();
					// The state stays Finalize, so the caller must stop calling on this false.
					return false;
				default:
					return false;
			}
		}

		#endregion

		#region Progress information

		public int ProgressMinimum
		{
			get
			{
				return 0;
			}
		}

		public int ProgressMaximum
		{
			get
			{
				return 100;
			}
		}

		public int ProgressValue
		{
			get
			{
				int returnValue = 0;
				switch (state)
				{
					case State.Initialize:
						returnValue = 0;
						break;
					case State.RunJobs:
						returnValue = InitializeProgress;
						if (maxJobCount > 0)
						{
							// Job progress fills the span between the two reserved shares; for
							// example, InitializeProgress 10, FinalizeProgress 10 and 20 of 40
							// jobs give 10 + 80 * 20 / 40 = 50, with integer division truncating.
							returnValue += (ProgressMaximum - InitializeProgress - FinalizeProgress) * currentJobCount / maxJobCount;
						}
						break;
					case State.Finalize:
						returnValue = ProgressMaximum;
						break;
				}
				// Clamps to the range 0 to 100 in case the counters or the overridden shares push
				// outside it.
				if (returnValue > ProgressMaximum)
				{
					returnValue = ProgressMaximum;
				}
				if (returnValue < 0)
				{
					returnValue = 0;
				}
				return returnValue;
			}
			set
			{
				// Only a value of 0 has an effect, and it changes only the phase; the index and
				// counters keep their values.
				if (value == 0)
				{
					state = State.Initialize;
				}
			}
		}

		public string JobInfo
		{
			get
			{
				// Text comes from the subclass hooks outside RunJobs and from the current executor
				// during it; it is null when none applies.
				string returnString = null;
				switch (state)
				{
					case State.Initialize:
						returnString = InitializeJobText;
						break;
					case State.RunJobs:
						IJobExecutor jobExecutor = CurrentJobExecutor;
						if (jobExecutor != null)
						{
							returnString = jobExecutor.JobInfo;
						}
						break;
					case State.Finalize:
						returnString = FinalizeJobText;
						break;
				}
				return returnString;
			}
		}

		public string Statistic1
		{
			get
			{
				if (state == State.RunJobs)
				{
					IJobExecutor jobExecutor = CurrentJobExecutor;
					if (jobExecutor != null)
					{
						// With one executor, its own statistics are shown; with several,
						// Statistic1 and Statistic2 show the overall done and total call counts
						// instead.
						if (jobExecutors.Count == 1)
						{
							return jobExecutor.Statistic1;
						}
						return currentJobCount.ToString();
					}
				}
				return null;
			}
		}

		public string Statistic2
		{
			get
			{
				if (state == State.RunJobs)
				{
					IJobExecutor jobExecutor = CurrentJobExecutor;
					if (jobExecutor != null)
					{
						if (jobExecutors.Count == 1)
						{
							return jobExecutor.Statistic2;
						}
						return maxJobCount.ToString();
					}
				}
				return null;
			}
		}

		public string JobInfoCaption
		{
			get
			{
				string returnString = null;
				switch (state)
				{
					case State.Initialize:
						returnString = InitializeJobCaption;
						break;
					case State.RunJobs:
						IJobExecutor jobExecutor = CurrentJobExecutor;
						if (jobExecutor != null)
						{
							returnString = jobExecutor.JobInfoCaption;
						}
						break;
					case State.Finalize:
						returnString = FinalizeJobCaption;
						break;
				}
				return returnString;
			}
		}

		public string Statistic1Caption
		{
			get
			{
				if (state == State.RunJobs)
				{
					IJobExecutor jobExecutor = CurrentJobExecutor;
					if (jobExecutor != null)
					{
						// The caption still comes from the current executor even when Statistic1
						// shows overall counts.
						return jobExecutor.Statistic1Caption;
					}
				}
				return null;
			}
		}

		public string Statistic2Caption
		{
			get
			{
				if (state == State.RunJobs)
				{
					IJobExecutor jobExecutor = CurrentJobExecutor;
					if (jobExecutor != null)
					{
						return jobExecutor.Statistic2Caption;
					}
				}
				return null;
			}
		}
		#endregion
	}
}
