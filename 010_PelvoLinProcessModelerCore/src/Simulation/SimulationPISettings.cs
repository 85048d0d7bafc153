using System;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// How process instances arrive and are processed. Periodically, every PeriodicArrival
	/// periods (plus or minus up to PeriodicArrivalDeviation) PeriodicQuantity instances (plus or
	/// minus up to PeriodicQuantityDeviation) start; continuously, each instance starts when the
	/// one before has ended.
	/// </summary>
	public class SimulationPISettings
	{
		protected SimulationPICreationMode creationMode = SimulationPICreationMode.Periodic;
		protected SimulationProcessingMode processingMode = SimulationProcessingMode.ProcessCompletion;
		protected int periodicArrival = 1;
		protected int periodicArrivalDeviation = 0;
		protected SimulationPeriod periodicPeriod = SimulationPeriod.Hour;
		protected int periodicQuantity = 1;
		protected int periodicQuantityDeviation = 0;

		public SimulationPICreationMode CreationMode
		{
			get { return creationMode; }
			set { creationMode = value; }
		}

		public SimulationProcessingMode ProcessingMode
		{
			get { return processingMode; }
			set { processingMode = value; }
		}

		public int PeriodicArrival
		{
			get { return periodicArrival; }
			set { periodicArrival = value; }
		}

		public int PeriodicArrivalDeviation
		{
			get { return periodicArrivalDeviation; }
			set { periodicArrivalDeviation = value; }
		}

		public SimulationPeriod PeriodicPeriod
		{
			get { return periodicPeriod; }
			set { periodicPeriod = value; }
		}

		public int PeriodicQuantity
		{
			get { return periodicQuantity; }
			set { periodicQuantity = value; }
		}

		public int PeriodicQuantityDeviation
		{
			get { return periodicQuantityDeviation; }
			set { periodicQuantityDeviation = value; }
		}

		/// <summary>
		/// The moment a number of periods after the given one (months and years by the calendar).
		/// </summary>
		public static DateTime AddPeriods(DateTime dateTime, SimulationPeriod period, int count)
		{
			switch (period)
			{
				case SimulationPeriod.Year:
					return dateTime.AddYears(count);
				case SimulationPeriod.Month:
					return dateTime.AddMonths(count);
				case SimulationPeriod.Day:
					return dateTime.AddDays(count);
				case SimulationPeriod.Hour:
					return dateTime.AddHours(count);
				case SimulationPeriod.Minute:
					return dateTime.AddMinutes(count);
				default:
					return dateTime.AddSeconds(count);
			}
		}
	}
}
