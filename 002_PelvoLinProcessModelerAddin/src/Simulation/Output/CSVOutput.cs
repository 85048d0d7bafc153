namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
	using System;
	using System.IO;
	using PelvoLin.ProcessModeler.Common;
	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Common.Logger;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
	using PelvoLin.ProcessModeler.Core.Util;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

	/// <summary>
	/// Simulation output class for writing the statistical results to a CSV file.
	/// </summary>
	public class CSVOutput : SimulationOutput
	{
		
		#region Constructor

		public CSVOutput(SimulationForm sf) : base (sf)
		{
		}

		#endregion

		#region Implementation of abstract methods

		/// <summary>
		/// Returns the number of jobs specific for this simulation output.
		/// </summary>
		/// <returns>Number of simulation output specific jobs.</returns>
		protected override int NrOfSpecificJobs()
		{
			// This matches the single OnJobExecute call in UseData.
			return 1;
		}

		/// <summary>
		/// Implementation of abstract method UseData.
		/// </summary>
		protected override void UseData()
		{
			//Move csv file
			OnJobExecute(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.movingcsv.text"));

			string newFileDir = sf.UserDefinedCsvPath;

			try
			{
				DateTime simTime = DateTime.Now;
				// ToLongTimeString follows the current culture, so the stamp may include spaces or
				// an AM/PM designator; only colons are removed here.
				string time = simTime.ToLongTimeString().Replace(@":","");

				// Builds yyyyMMdd followed by the time with colons removed; for 5 March 2024 at
				// 14:07:09 this gives "20240305140709" when the culture's long time format is
				// HH:mm:ss.
				string nowDate = simTime.Year.ToString() + ((simTime.Month < 10) ? "0" +  simTime.Month : simTime.Month.ToString()) +
					((simTime.Day < 10) ? "0" + simTime.Day : simTime.Day.ToString()) + time;

				foreach (string pathInDir in this.filePaths.Values)
				{//Copy each statistic to the new location; if file doesn't exist don't copy
					// Each file has its own try block, so a file that fails to copy is written to
					// the console and skipped while the remaining files are still copied.
					try
					{
						if (File.Exists(pathInDir))
						{
							// The stamp is put in square brackets before the base name, for
							// example "[20240305140709]Queue.csv". One stamp is shared by every
							// file in this run.
							string newFilePath = @newFileDir + @"\[" + nowDate + @"]" + Path.GetFileNameWithoutExtension(pathInDir) + @".csv";

							CreateNewCSVFile(pathInDir, newFilePath);
						}
					}
					catch (Exception generalException)
					{
						Console.WriteLine(generalException.Message);
					}
				}
			}
			catch (Exception exception)
			{
				// Only a failure outside the per-file loop reaches this handler.
				// OnOutputFinished(true) is raised only on that path.
				PMLogger.Instance.ErrorLog(exception.Message);
				PMLogger.Instance.ErrorLog(exception);
				this.OnOutputFinished(true);
			}
		}

		private static void CreateNewCSVFile(string existingFile, string newFile)
		{
			// CreateText overwrites a file that already exists at the target. The writer is closed
			// only on the normal path, so if reading throws, the target file stays open.
			StreamWriter sWriter = new FileInfo(newFile).CreateText();
			// The first line of the copy is the source file's base name, with the original lines
			// following it unchanged.
			sWriter.WriteLine(Path.GetFileNameWithoutExtension(existingFile));

			using(StreamReader sReader = File.OpenText(existingFile))
			{
				string s = string.Empty;

				while ((s = sReader.ReadLine()) != null)
				{
					sWriter.WriteLine(s);
				}
			}

			sWriter.Close();
		}

		/// <summary>
		/// Implementation of abstract method PostExport.
		/// </summary>
		protected override void PostExport()
		{
		}

		/// <summary>
		/// Override of standard method Kill.
		/// </summary>
		public override void Kill()
        {
        }

		#endregion

	}
}
