/*
 * Contract for stepping through a counted series of jobs with Next, exposing the current job text,
 * two statistics and their captions.
 */
using System;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Common.Progress
{
	public interface IJobExecutor
	{
		#region Methods
		bool Next();
		#endregion

		#region Properties
		int Count
		{
			get;
		}

		string JobInfo
		{
			get;
		}
		string Statistic1
		{
			get;
		}
		string Statistic2
		{
			get;
		}

		string JobInfoCaption
		{
			get;
		}
		string Statistic1Caption
		{
			get;
		}
		string Statistic2Caption
		{
			get;
		}
		#endregion
	}
}
