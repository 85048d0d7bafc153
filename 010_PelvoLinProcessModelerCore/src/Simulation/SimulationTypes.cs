using System.Collections;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// The unit of the periodic arrival of process instances.
	/// </summary>
	public enum SimulationPeriod
	{
		Year = 0,
		Month = 1,
		Day = 2,
		Hour = 3,
		Minute = 4,
		Second = 5
	}

	/// <summary>
	/// How process instances are created: in periods (a number of instances each period) or
	/// continuously (the next instance as soon as the one before has ended).
	/// </summary>
	public enum SimulationPICreationMode
	{
		Periodic = 0,
		Continous = 1
	}

	/// <summary>
	/// Which waiting activity a free performer takes first (after priority): the one that has
	/// waited longest (FIFO), or the one of the oldest process instance, so that instances
	/// already under way are completed first (ProcessCompletion; ProcessionCompletion is the
	/// same mode).
	/// </summary>
	public enum SimulationProcessingMode
	{
		FIFO = 0,
		ProcessCompletion = 1,
		ProcessionCompletion = ProcessCompletion
	}

	/// <summary>
	/// What the simulator runs: a shown walk of one instance through the process, or an
	/// analysis of many instances in simulated time.
	/// </summary>
	public enum SimulationMode
	{
		None = 0,
		Trace = 1,
		Analysis = 2
	}

	/// <summary>
	/// A simulation started or finished.
	/// </summary>
	public delegate void SimulationEventHandler();

	/// <summary>
	/// A token entered or left a flow object.
	/// </summary>
	public delegate void TokenEventHandler(SimulationToken token);

	/// <summary>
	/// Asks which way a token leaves an activity that has boundary (border) intermediate events:
	/// the indices of the chosen entries of the outgoing sequence flows followed by the border
	/// events (an index of Count of the flows or more chooses a border event). Null lets the
	/// simulator decide.
	/// </summary>
	public delegate ArrayList ManualAndDecisionEventHandler(ArrayList sequenceFlows, ArrayList borderIntermediateEvents);

	/// <summary>
	/// Asks which outgoing sequence flow of an exclusive split a token takes: its index, or
	/// int.MinValue to let the simulator decide.
	/// </summary>
	public delegate int ManualXorDecisionEventHandler(ArrayList sequenceFlows);

	/// <summary>
	/// Asks which outgoing sequence flows of an inclusive split a token takes, as in
	/// ManualAndDecisionEventHandler. Null lets the simulator decide.
	/// </summary>
	public delegate ArrayList ManualOrDecisionEventHandler(ArrayList sequenceFlows, ArrayList borderIntermediateEvents);
}
