/*
 * Types shared by the simulation add-in: log callbacks, log actions, input and output formats, and
 * run states.
 */
using PelvoLin.ProcessModeler.Core.Simulation;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public delegate void AddLogEventHandler(SimulationToken token, LogAction action);

	public delegate void ClearLogEventHanlder();

	public delegate void ControllerEventHandler();

	public enum LogAction
	{
		Enter = 0,
		Leave = 1,
		Execute = 2,
		Operation = 3
	}

	public enum SimulationInputFormat
	{
		Excel = 0,
		Access = 1,
		Odbc = 2
	}

	public enum SimulationOutputFormat
	{
		Excel = 0,
		CSV = 1
	}

	/// <summary>
	/// Trace and analysis each have starting and pause states, replay has a pause state, and
	/// Stopped stands alone.
	/// </summary>
	public enum SimulationState
	{
		TraceStarting = 0,
		Trace = 1,
		TracePause = 2,
		AnalysisStarting = 3,
		Analysis = 4,
		AnalysisPause = 5,
		Stopped = 6,
		AnalysisOutput = 7,
		AnalysisCreateHistogram = 8,
		TraceManualDecision = 9,
		Replay = 10,
		ReplayPause = 11
	}
}
