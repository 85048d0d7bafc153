namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// Which performer of a scenario carries out an activity (null: the scenario's default
	/// performer), with the activity's priority, the share of the performer's units it may take at
	/// most (MaxCapacity, percent) and the share above which the performer only serves it at
	/// normal priority or higher (CriticalCapacity, percent).
	/// </summary>
	public class PerformerAssignment
	{
		private SimulationScenario scenario;
		private Performer performer;
		private int maxCapacity = 100;
		private int criticalCapacity = 80;
		private SimulationPriority priority = SimulationPriority.Normal;

		public PerformerAssignment(SimulationScenario scenario)
		{
			this.scenario = scenario;
		}

		public SimulationScenario Scenario
		{
			get { return scenario; }
		}

		public Performer Performer
		{
			get { return performer; }
			set { performer = value; }
		}

		public int MaxCapacity
		{
			get { return maxCapacity; }
			set { maxCapacity = value; }
		}

		public int CriticalCapacity
		{
			get { return criticalCapacity; }
			set { criticalCapacity = value; }
		}

		public SimulationPriority Priority
		{
			get { return priority; }
			set { priority = value == null ? SimulationPriority.Normal : value; }
		}
	}
}
