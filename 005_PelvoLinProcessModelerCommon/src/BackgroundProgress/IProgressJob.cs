/*
 * Contract for a job that runs against an AdvancedProgessForm and reports whether it reports
 * progress and whether it succeeded.
 */
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
namespace PelvoLin.ProcessModeler.Common.BackgroundProgress
{
	public interface IProgressJob
	{
		#region Methods
		void RunJob(AdvancedProgessForm progressForm);
		#endregion

		#region Properties
		bool ReportsProgress
		{
			get;
		}
		
		bool Successful
		{ 
			get;
		}
		#endregion

	}
}
