/*
 * Quits a PowerPoint application, first closing a given presentation without a save prompt, then
 * releases the COM objects and forces garbage collection so the process can exit. Both overloads
 * always return false.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Util
{
	using System;
	using PowerPoint = Interop.PowerPoint;

	/// <summary>
	/// Summary description for PowerPointHelper.
	/// </summary>
	public class PowerPointHelper
	{
		public static bool CloseApplication(PowerPoint.Application app)
		{
			return CloseApplication(app, null);
		}

		public static bool CloseApplication(PowerPoint.Application app, PowerPoint.Presentation presentation)
		{
			if (app != null)
			{
				if (presentation != null)
				{
					// Marking the presentation as saved lets Close run without asking to save
					// changes.
					presentation.Saved = Microsoft.Office.Core.MsoTriState.msoTrue;
					presentation.Close();
					ReleaseComObject(presentation);
				}

				app.Quit();
				ReleaseComObject(app);

				//Garbage collect to ensure the process is gone.
				System.GC.Collect(); 
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect(); 
			}
			return false;
		}
		
		private static void ReleaseComObject(object o)
		{
			if (o == null)
			{
				return;
			}

			try
			{
				// Drops the runtime wrapper's reference count to zero; any exception is ignored.
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(o);
			}
			catch {}
			finally
			{
				o = null;
			}
		}
	}
}
