/*
 * Tests an Executor run through a ProgressForm. Jobs added with AddJobExecutor run in that order,
 * and each is stepped through Next until it returns false. After the last job, PostProcessing runs
 * and the progress value reaches its maximum. If a job's Next throws, the run stops there and the
 * exception comes out of ShowDialog. Later jobs never start, post-processing is skipped, and
 * progress stays where the failed step left it. CountingJob counts its steps and can throw on a
 * chosen one, and TwoJobsExecutor keeps 10 progress units for the end.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Progress;
using Xunit;

namespace ProcessModeler.Tests.Common
{
	public class ProgressExecutorTests
	{
		/// <summary>
		/// Job of a fixed number of steps, with an optional step that throws.
		/// </summary>
		private class CountingJob : IJobExecutor
		{
			private readonly int steps;
			private readonly int failAt;
			public int Done;

			public CountingJob(int steps, int failAt = -1)
			{
				this.steps = steps;
				this.failAt = failAt;
			}

			/// <summary>
			/// The failAt test comes first, so with failAt 2 the third call throws while Done is
			/// still 2; the default -1 never matches, because Done starts at 0 and only rises.
			/// </summary>
			public bool Next()
			{
				if (Done == failAt)
				{
					throw new InvalidOperationException("step " + Done + " failed");
				}
				if (Done == steps)
				{
					return false;
				}
				++Done;
				return true;
			}

			public int Count { get { return steps; } }
			public string JobInfo { get { return "step " + Done; } }
			public string Statistic1 { get { return Done.ToString(); } }
			public string Statistic2 { get { return steps.ToString(); } }
			public string JobInfoCaption { get { return "Job"; } }
			public string Statistic1Caption { get { return "Done"; } }
			public string Statistic2Caption { get { return "Total"; } }
		}

		private class TwoJobsExecutor : Executor
		{
			public bool PostProcessed;

			public TwoJobsExecutor(IJobExecutor first, IJobExecutor second)
			{
				AddJobExecutor(first);
				AddJobExecutor(second);
			}

			/// <summary>
			/// The last 10 units of progress are kept for the finish; the second test shows the
			/// steps of all jobs share the 90 before them.
			/// </summary>
			protected override int FinalizeProgress { get { return 10; } }

			protected override void PostProcessing()
			{
				PostProcessed = true;
			}
		}

		[Fact]
		public void JobsRunOneAfterTheOtherToTheEnd()
		{
			CountingJob first = new CountingJob(3);
			CountingJob second = new CountingJob(2);
			TwoJobsExecutor executor = new TwoJobsExecutor(first, second);

			using (ProgressForm form = new ProgressForm(executor, true, false, "Jobs", null))
			{
				// The whole run, both jobs and the post-processing, happens inside ShowDialog,
				// which then returns OK.
				Assert.Equal(DialogResult.OK, form.ShowDialog(true));
			}

			Assert.Equal(3, first.Done);
			Assert.Equal(2, second.Done);
			Assert.True(executor.PostProcessed);
			Assert.Equal(executor.ProgressMaximum, executor.ProgressValue);
		}

		[Fact]
		public void FailingJobStopsTheRunWithItsError()
		{
			// Five steps, failing when the third Next call finds Done at 2.
			CountingJob first = new CountingJob(5, 2);
			CountingJob second = new CountingJob(2);
			TwoJobsExecutor executor = new TwoJobsExecutor(first, second);

			using (ProgressForm form = new ProgressForm(executor, true, false, "Jobs", null))
			{
				InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => form.ShowDialog(true));
				Assert.Equal("step 2 failed", error.Message);
			}

			// The second job never got a Next call and post-processing was skipped; 90 * 2 / 7 is
			// 180 / 7, which integer division makes 25.
			Assert.Equal(0, second.Done);
			Assert.False(executor.PostProcessed);
			// 2 of the 7 steps done, on the 90 that come before the 10 kept for the end.
			Assert.Equal(90 * 2 / 7, executor.ProgressValue);
		}
	}
}
