using System;
using System.Collections;
using System.Threading;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation.Replay;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Simulation.Util;
using FA = PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// Runs a process as a discrete-event simulation in a thread of its own. Process instances
	/// are created as the settings say; each starts a token at every start event, tokens move
	/// along the sequence flows, stay at each flow object for its KPI active and wait time (drawn
	/// around them when their format gives a standard deviation; after
	/// waiting for its performer when resources are used), split at gateways (exclusive by the
	/// probabilities of the outgoing flows, inclusive each flow by its probability, parallel all)
	/// or leave an activity by a border event by that event's probability, and wait at merging
	/// gateways for the tokens that can still come. A trace runs one instance and shows each
	/// step (TokenEnter/TokenLeave) for DisplayTime milliseconds or until StepInc; its decisions
	/// may be asked through the manual decision events. An analysis runs many instances in
	/// simulated time until the end set in the duration settings.
	/// </summary>
	public class Simulator
	{
		private const int DefaultSeed = 1;

		public event SimulationEventHandler SimulationStarted;
		public event SimulationEventHandler SimulationFinished;
		public event TokenEventHandler TokenEnter;
		public event TokenEventHandler TokenLeave;
		public event ManualAndDecisionEventHandler ManualAndDecision;
		public event ManualXorDecisionEventHandler ManualXorDecision;
		public event ManualOrDecisionEventHandler ManualOrDecision;

		private readonly Mutex mutex = new Mutex();
		private RealTimeClock clock = new RealTimeClock();
		private PIFactory piFactory = new PIFactory();
		private ArrayList finishedPIs = new ArrayList();
		private ArrayList abortedPIs = new ArrayList();
		private ArrayList replaySteps = new ArrayList();
		private SimulationProcess simulationProcess;
		private SimulationScenario originalScenario;
		private SimulationScenario scenario;
		private bool useResources;
		private bool recursive = true;
		private SimulationPISettings piSettings;
		private SimulationDurationSettings durationSettings;
		private SimulationMode mode = SimulationMode.None;
		private FA.FlowAnalyser flowAnalyser;
		private Hashtable faObjects = new Hashtable();

		private Thread thread;
		// The thread that started the run (the dialog's): its context gets the run's events.
		private SynchronizationContext startContext;
		private volatile bool running;
		private volatile bool suspended;
		private volatile bool stopRequested;
		private ManualResetEvent resumeEvent = new ManualResetEvent(true);
		private AutoResetEvent stepEvent = new AutoResetEvent(false);
		private volatile bool traceSingleStep;
		private volatile int displayTime;

		private Random random;
		private EventQueue queue;
		private ArrayList livePIs;
		private Hashtable topRuns;
		private Hashtable reachability;
		private ResourcePool resources;
		private bool creationStopped;

		#region Properties

		public SimulationProcess SimulationProcess
		{
			get { return simulationProcess; }
			set { simulationProcess = value; }
		}

		/// <summary>
		/// The scenario of the last analysis: a copy of the chosen scenario that holds the
		/// performers' results. Null for a trace or when resources were not used.
		/// </summary>
		public SimulationScenario Scenario
		{
			get { return scenario; }
		}

		public bool UseResources
		{
			get { return useResources; }
		}

		/// <summary>
		/// The simulated time (a RealTimeClock, that also measures the real time of the run).
		/// </summary>
		public SimulationClock Clock
		{
			get { return clock; }
		}

		public PIFactory PIFactory
		{
			get { return piFactory; }
		}

		/// <summary>
		/// The instances of the last run that ended (finished or terminated).
		/// </summary>
		public ArrayList FinishedPIs
		{
			get { return finishedPIs; }
		}

		/// <summary>
		/// The instances of the last run that had not ended when it stopped.
		/// </summary>
		public ArrayList AbortedPIs
		{
			get { return abortedPIs; }
		}

		/// <summary>
		/// The flow analysis of the simulated process of the last run.
		/// </summary>
		public FA.FlowAnalyser FlowAnalyser
		{
			get { return flowAnalyser; }
		}

		/// <summary>
		/// Held by the simulation thread while it changes the run's state; a reader in another
		/// thread takes it to see a consistent state.
		/// </summary>
		public Mutex Mutex
		{
			get { return mutex; }
		}

		public SimulationMode Mode
		{
			get { return mode; }
		}

		/// <summary>
		/// A run is under way (also while it is suspended).
		/// </summary>
		public bool IsRunning
		{
			get { return running; }
		}

		public bool IsSuspended
		{
			get { return suspended; }
		}

		public bool IsThreadStillAlive
		{
			get { return thread != null && thread.IsAlive; }
		}

		public bool NotRunningAndNotSuspended
		{
			get { return !running && !suspended; }
		}

		/// <summary>
		/// In a trace, wait for StepInc after each step instead of DisplayTime.
		/// </summary>
		public bool TraceSingleStep
		{
			get { return traceSingleStep; }
			set
			{
				traceSingleStep = value;
				if (!value)
				{
					stepEvent.Set();
				}
			}
		}

		/// <summary>
		/// In a trace, how long (milliseconds) each step is shown.
		/// </summary>
		public int DisplayTime
		{
			get { return displayTime; }
			set { displayTime = value; }
		}

		/// <summary>
		/// The steps of the last run (ReplayStep), in order.
		/// </summary>
		internal ArrayList ReplaySteps
		{
			get { return replaySteps; }
		}

		#endregion

		#region Control

		/// <summary>
		/// Starts a trace of one instance of SimulationProcess, without resources.
		/// </summary>
		public void StartTrace(bool recursive, int displayTime, bool singleStep)
		{
			if (IsThreadStillAlive)
			{
				return;
			}
			this.recursive = recursive;
			this.displayTime = displayTime;
			this.traceSingleStep = singleStep;
			this.useResources = false;
			this.originalScenario = null;
			this.scenario = null;
			this.piSettings = null;
			this.durationSettings = null;
			Start(SimulationMode.Trace);
		}

		/// <summary>
		/// Starts an analysis of the process under the scenario (its performers do the work when
		/// useResources is set).
		/// </summary>
		public void StartAnalysis(SimulationProcess simulationProcess, bool recursive, bool useResources,
			SimulationPISettings piSettings, SimulationDurationSettings durationSettings, SimulationScenario scenario)
		{
			if (IsThreadStillAlive)
			{
				return;
			}
			this.simulationProcess = simulationProcess;
			this.recursive = recursive;
			this.piSettings = piSettings == null ? new SimulationPISettings() : piSettings;
			this.durationSettings = durationSettings == null ? new SimulationDurationSettings() : durationSettings;
			this.originalScenario = scenario;
			this.useResources = useResources && scenario != null;
			this.scenario = scenario == null ? null : scenario.Clone(true, false);
			if (this.scenario != null)
			{
				this.scenario.ResetStatistics();
			}
			Start(SimulationMode.Analysis);
		}

		private void Start(SimulationMode newMode)
		{
			mode = newMode;
			stopRequested = false;
			suspended = false;
			resumeEvent.Set();
			stepEvent.Reset();
			running = true;
			startContext = SynchronizationContext.Current;
			thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Name = "Simulation";
			thread.Start();
		}

		/// <summary>
		/// Pauses the run at its next step.
		/// </summary>
		public void Suspend()
		{
			if (running)
			{
				suspended = true;
				resumeEvent.Reset();
			}
		}

		public void Resume()
		{
			suspended = false;
			resumeEvent.Set();
		}

		/// <summary>
		/// Ends the run at its next step; the instances that have not ended are aborted.
		/// </summary>
		public void Stop()
		{
			stopRequested = true;
			suspended = false;
			resumeEvent.Set();
			stepEvent.Set();
		}

		/// <summary>
		/// In a single-step trace, goes on by one step.
		/// </summary>
		public void StepInc()
		{
			stepEvent.Set();
		}

		/// <summary>
		/// Runs the simulation in the calling thread (the simulation thread calls it).
		/// </summary>
		private void Run()
		{
			bool held = false;
			try
			{
				mutex.WaitOne();
				held = true;
				Initialize();
				clock.StartMeasuring();
				RaiseSimulationStarted();
				while (!stopRequested && queue.Count > 0)
				{
					CheckPause();
					if (stopRequested)
					{
						break;
					}
					SimEvent next = queue.Peek();
					if (next.Time > clock.CalculatedEndDateTime)
					{
						clock.AdvanceTo(clock.CalculatedEndDateTime);
						break;
					}
					queue.Pop();
					clock.AdvanceTo(next.Time);
					next.Action();
					if (IterationsReached())
					{
						break;
					}
				}
				AbortLiveInstances();
			}
			catch (System.Exception ex)
			{
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				try
				{
					AbortLiveInstances();
				}
				catch
				{
				}
			}
			finally
			{
				clock.StopMeasuring();
				running = false;
				suspended = false;
				if (held)
				{
					mutex.ReleaseMutex();
				}
			}
			// Handed to the starting thread, the event fails once that thread's windows are gone.
			try
			{
				RaiseSimulationFinished();
			}
			catch (System.Exception ex)
			{
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
			}
		}

		// Waits while suspended; the mutex is free meanwhile.
		private void CheckPause()
		{
			if (!suspended)
			{
				return;
			}
			clock.StopMeasuring();
			mutex.ReleaseMutex();
			try
			{
				resumeEvent.WaitOne();
			}
			finally
			{
				mutex.WaitOne();
				clock.StartMeasuring();
			}
		}

		// In a trace, shows the step for the display time or until the next StepInc.
		private void ShowStep()
		{
			if (mode != SimulationMode.Trace || stopRequested)
			{
				return;
			}
			mutex.ReleaseMutex();
			try
			{
				if (traceSingleStep)
				{
					stepEvent.WaitOne();
				}
				else
				{
					int waited = 0;
					while (waited < displayTime && !stopRequested && !traceSingleStep)
					{
						Thread.Sleep(Math.Min(20, displayTime - waited));
						waited += 20;
					}
				}
			}
			finally
			{
				mutex.WaitOne();
			}
			CheckPause();
		}

		#endregion

		#region Run set-up and end

		private void Initialize()
		{
			random = new Random(DefaultSeed);
			queue = new EventQueue();
			livePIs = new ArrayList();
			topRuns = new Hashtable();
			reachability = new Hashtable();
			finishedPIs = new ArrayList();
			abortedPIs = new ArrayList();
			replaySteps = new ArrayList();
			piFactory.Reset();
			creationStopped = false;
			resources = new ResourcePool(this);

			DateTime start = DateTime.Now;
			DateTime end = DateTime.MaxValue;
			if (mode == SimulationMode.Analysis)
			{
				durationSettings.CalculateEffectiveDateTime();
				start = durationSettings.EffectiveStart;
				end = durationSettings.CalculatedEffectiveEnd;
			}
			clock.Reset(start, end);

			AnalyseFlow();

			if (mode == SimulationMode.Trace)
			{
				queue.Add(start, new Action(delegate { CreateInstance(); creationStopped = true; }));
			}
			else if (piSettings.CreationMode == SimulationPICreationMode.Continous)
			{
				queue.Add(start, new Action(delegate { CreateInstance(); }));
			}
			else
			{
				queue.Add(start, new Action(PeriodicArrival));
			}
		}

		// The flow analysis of the simulated process (and its sub-processes), and from it the
		// flow-analysis object of each flow object.
		private void AnalyseFlow()
		{
			faObjects = new Hashtable();
			flowAnalyser = new FA.FlowAnalyser();
			if (simulationProcess == null || simulationProcess.CloneProcess == null)
			{
				return;
			}
			FootPrintTable.Clear(simulationProcess.GetCloneSimulationElements(true));
			try
			{
				flowAnalyser.CreateFAFlow(simulationProcess.CloneProcess);
				if (recursive)
				{
					foreach (object element in simulationProcess.GetCloneSimulationElements(true))
					{
						if (element is BPMNSubProcess && HasContent((BPMNSubProcess) element))
						{
							flowAnalyser.CreateFAFlow((BPMNSubProcess) element);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// A process the analysis cannot structure is still simulated; its tokens then
				// carry no flow-analysis objects.
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
			}
			foreach (object element in simulationProcess.GetCloneSimulationElements(true))
			{
				if (element is BPMNFlowObject)
				{
					FAObject faObject = flowAnalyser.Registry.GetFAObject((BPMNFlowObject) element);
					if (faObject != null)
					{
						faObjects[element] = faObject;
					}
				}
			}
		}

		private bool IterationsReached()
		{
			return mode == SimulationMode.Analysis && durationSettings.EndCheckIterations
				&& piFactory.NumberOfFinishedPIs >= durationSettings.EndIterations && livePIs.Count == 0;
		}

		// At the end of a run every instance that has not ended is aborted.
		private void AbortLiveInstances()
		{
			if (livePIs == null)
			{
				return;
			}
			foreach (SimulationPI pi in new ArrayList(livePIs))
			{
				foreach (SimulationTokenData footPrint in pi.AllFootPrints)
				{
					if (footPrint.EndTime == DateTime.MaxValue)
					{
						footPrint.EndTime = clock.ActualDateTime;
						footPrint.TokenState = SimulationToken.State.Aborted;
					}
				}
				foreach (SimulationToken token in pi.LiveTokens)
				{
					token.TokenState = SimulationToken.State.Aborted;
				}
				pi.LiveTokens.Clear();
				pi.End(DateTime.MaxValue, SimulationPI.State.Aborted);
				abortedPIs.Add(pi);
			}
			livePIs.Clear();
		}

		#endregion

		#region Instances

		private void PeriodicArrival()
		{
			if (creationStopped)
			{
				return;
			}
			int quantity = piSettings.PeriodicQuantity + Deviation(piSettings.PeriodicQuantityDeviation);
			for (int i = 0; i < quantity && !creationStopped; i++)
			{
				CreateInstance();
			}
			if (creationStopped)
			{
				return;
			}
			int periods = Math.Max(1, piSettings.PeriodicArrival + Deviation(piSettings.PeriodicArrivalDeviation));
			DateTime next = SimulationPISettings.AddPeriods(clock.ActualDateTime, piSettings.PeriodicPeriod, periods);
			queue.Add(next, new Action(PeriodicArrival));
		}

		// A whole random number from -deviation to +deviation.
		private int Deviation(int deviation)
		{
			if (deviation <= 0)
			{
				return 0;
			}
			return random.Next(-deviation, deviation + 1);
		}

		private void CreateInstance()
		{
			if (creationStopped || simulationProcess == null || simulationProcess.CloneProcess == null)
			{
				return;
			}
			SimulationPI pi = piFactory.CreatePI(clock.ActualDateTime);
			livePIs.Add(pi);
			if (mode == SimulationMode.Analysis)
			{
				bool limitByIterations = durationSettings.EndCheckIterations;
				bool limitByTime = durationSettings.EndCheckDateTime || durationSettings.EndCheckPeriod;
				if ((limitByIterations && piFactory.NumberOfStartedPIs >= durationSettings.EndIterations) || (!limitByIterations && !limitByTime))
				{
					creationStopped = true;
				}
			}
			SubProcessRun run = new SubProcessRun(pi, null, null, null);
			topRuns[pi] = run;
			ArrayList starts = StartObjects(simulationProcess.CloneProcess.GetGraphicalElements());
			if (starts.Count == 0)
			{
				CompleteRun(run);
				return;
			}
			foreach (BPMNFlowObject start in starts)
			{
				SimulationToken token = NewToken(run, starts.IndexOf(start) > 0);
				ScheduleEnter(token, start, null);
			}
		}

		// The flow objects a level starts at: its start events, else its flow objects without
		// incoming sequence flow (border events and compensation targets aside).
		private static ArrayList StartObjects(ICollection elements)
		{
			ArrayList starts = new ArrayList();
			foreach (object element in elements)
			{
				if (element is BPMNStartEvent)
				{
					starts.Add(element);
				}
			}
			if (starts.Count > 0)
			{
				return starts;
			}
			foreach (object element in elements)
			{
				if (element is BPMNFlowObject && ((BPMNFlowObject) element).GetIncomingSequenceFlows().Count == 0
					&& !IsBorderEvent((BPMNFlowObject) element))
				{
					starts.Add(element);
				}
			}
			return starts;
		}

		private static bool IsBorderEvent(BPMNFlowObject flowObject)
		{
			return flowObject is BPMNIntermediateEvent && ((BPMNIntermediateEvent) flowObject).GetTarget() != null;
		}

		private SimulationToken NewToken(SubProcessRun run, bool splitted)
		{
			string label = run.PI.Id.ToString();
			if (splitted)
			{
				label += "." + run.PI.NextSplitNumber();
			}
			return NewToken(run, label, splitted);
		}

		private SimulationToken NewToken(SubProcessRun run, string label, bool splitted)
		{
			SimulationToken token = new SimulationToken(run.PI, label, splitted, run);
			run.LiveTokens.Add(token);
			run.PI.LiveTokens.Add(token);
			return token;
		}

		// The token leaves the run (it ended or was merged into another).
		private void RemoveToken(SimulationToken token, SimulationToken.State state)
		{
			token.TokenState = state;
			token.SubProcessRun.LiveTokens.Remove(token);
			token.PI.LiveTokens.Remove(token);
		}

		// A run without live tokens is complete: an instance's process ends the instance, a
		// sub-process run lets its parent token go on.
		private void CheckRunComplete(SubProcessRun run)
		{
			if (run.LiveTokens.Count == 0)
			{
				CompleteRun(run);
			}
			else
			{
				CheckJoins(run);
			}
		}

		private void CompleteRun(SubProcessRun run)
		{
			if (run.ParentToken == null)
			{
				SimulationPI pi = run.PI;
				if (!livePIs.Contains(pi))
				{
					return;
				}
				livePIs.Remove(pi);
				topRuns.Remove(pi);
				pi.End(clock.ActualDateTime, run.Terminated ? SimulationPI.State.Terminated : SimulationPI.State.Finished);
				finishedPIs.Add(pi);
				piFactory.PIFinished();
				if (mode == SimulationMode.Analysis && piSettings.CreationMode == SimulationPICreationMode.Continous)
				{
					queue.Add(clock.ActualDateTime, new Action(delegate { CreateInstance(); }));
				}
			}
			else
			{
				SimulationToken parentToken = run.ParentToken;
				if (parentToken.TokenState != SimulationToken.State.Active)
				{
					return;
				}
				SimulationTokenData footPrint = run.ParentFootPrint;
				queue.Add(clock.ActualDateTime, new Action(delegate { Leave(parentToken, footPrint); }));
			}
		}

		// Ends every token of the run and of the runs inside it (terminate end event).
		private void TerminateRun(SubProcessRun run)
		{
			run.Terminated = true;
			foreach (SimulationToken token in new ArrayList(run.PI.LiveTokens))
			{
				if (IsInside(token.SubProcessRun, run))
				{
					resources.Cancel(token);
					foreach (SimulationTokenData footPrint in run.PI.AllFootPrints)
					{
						if (footPrint.Token == token && footPrint.EndTime == DateTime.MaxValue)
						{
							footPrint.EndTime = clock.ActualDateTime;
							footPrint.TokenState = SimulationToken.State.Terminated;
						}
					}
					RemoveToken(token, SimulationToken.State.Terminated);
				}
			}
			foreach (SubProcessRun inner in InnerRuns(run))
			{
				inner.Joins.Clear();
			}
			run.Joins.Clear();
		}

		private ArrayList InnerRuns(SubProcessRun run)
		{
			ArrayList runs = new ArrayList();
			foreach (SimulationToken token in run.PI.LiveTokens)
			{
				if (token.SubProcessRun != run && IsInside(token.SubProcessRun, run) && !runs.Contains(token.SubProcessRun))
				{
					runs.Add(token.SubProcessRun);
				}
			}
			return runs;
		}

		private static bool IsInside(SubProcessRun inner, SubProcessRun outer)
		{
			for (SubProcessRun run = inner; run != null; run = run.Parent)
			{
				if (run == outer)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Token moves

		private void ScheduleEnter(SimulationToken token, BPMNFlowObject flowObject, BPMNSequenceFlow via)
		{
			queue.Add(clock.ActualDateTime, new Action(delegate { Enter(token, flowObject, via); }));
		}

		private void Enter(SimulationToken token, BPMNFlowObject flowObject, BPMNSequenceFlow via)
		{
			if (token.TokenState != SimulationToken.State.Active)
			{
				return;
			}
			token.MoveTo(flowObject, (FAObject) faObjects[flowObject]);
			SubProcessRun run = token.SubProcessRun;

			if (flowObject is BPMNGateway && flowObject.GetIncomingSequenceFlows().Count > 1 && !IsExclusive((BPMNGateway) flowObject))
			{
				ArrayList arrivals = (ArrayList) run.Joins[flowObject];
				if (arrivals == null)
				{
					arrivals = new ArrayList();
					run.Joins[flowObject] = arrivals;
				}
				arrivals.Add(new JoinArrival(token, via));
				CheckJoins(run);
				return;
			}
			Arrive(token, flowObject);
		}

		// The token is at the flow object: a footprint starts and the stay is worked out.
		private void Arrive(SimulationToken token, BPMNFlowObject flowObject)
		{
			SimulationTokenData footPrint = new SimulationTokenData(token, flowObject, faObjects[flowObject] as FAFlowObject, clock.ActualDateTime);
			token.PI.AllFootPrints.Add(footPrint);
			FootPrintTable.Add(footPrint);
			replaySteps.Add(new ReplayStep(clock.ActualDateTime, token, flowObject, true));
			RaiseTokenEnter(token);
			ShowStep();
			if (token.TokenState != SimulationToken.State.Active)
			{
				return;
			}

			footPrint.KPICost = KPIValue(flowObject, SystemDefinedAttribute.AttributeType.KPICost);
			TimeSpan active = TimeSpan.FromSeconds(Sample(KPIDuration(flowObject, SystemDefinedAttribute.AttributeType.KPIDurationActiveTime, SystemDefinedAttribute.AttributeType.KPIActiveTime)));
			TimeSpan wait = TimeSpan.FromSeconds(Sample(KPIDuration(flowObject, SystemDefinedAttribute.AttributeType.KPIDurationWaitTime, SystemDefinedAttribute.AttributeType.KPIWaitTime)));

			if (recursive && flowObject is BPMNSubProcess && HasContent((BPMNSubProcess) flowObject))
			{
				ArrayList starts = StartObjects(((BPMNSubProcess) flowObject).GetGraphicalElements());
				if (starts.Count > 0)
				{
					SubProcessRun inner = new SubProcessRun(token.PI, token.SubProcessRun, token, footPrint);
					foreach (BPMNFlowObject start in starts)
					{
						ScheduleEnter(NewToken(inner, token.Label, token.IsSplittedToken), start, null);
					}
					return;
				}
			}

			Performer performer = null;
			PerformerAssignment assignment = null;
			if (useResources && flowObject is BPMNActivity)
			{
				performer = ResolvePerformer(flowObject, out assignment);
			}
			if (performer != null)
			{
				resources.Request(token, footPrint, performer, assignment, active, wait);
				return;
			}
			footPrint.KPIActiveTime = active;
			footPrint.KPIWaitTime = wait;
			queue.Add(clock.ActualDateTime + active + wait, new Action(delegate { Leave(token, footPrint); }));
		}

		// The stay is over: the footprint ends and the token goes on.
		private void Leave(SimulationToken token, SimulationTokenData footPrint)
		{
			if (token.TokenState != SimulationToken.State.Active)
			{
				return;
			}
			footPrint.EndTime = clock.ActualDateTime;
			footPrint.TokenState = SimulationToken.State.Finished;
			replaySteps.Add(new ReplayStep(clock.ActualDateTime, token, token.FlowObject, false));
			RaiseTokenLeave(token);
			Route(token, footPrint);
		}

		private void Route(SimulationToken token, SimulationTokenData footPrint)
		{
			BPMNFlowObject flowObject = token.FlowObject;
			SubProcessRun run = token.SubProcessRun;

			if (flowObject is BPMNEndEvent && ((BPMNEvent) flowObject).IsEventTypeTerminate)
			{
				RemoveToken(token, SimulationToken.State.Finished);
				TerminateRun(run);
				CompleteRun(run);
				return;
			}

			ArrayList flows = OutgoingFlows(flowObject);
			ArrayList borderEvents = flowObject is BPMNActivity ? BorderEvents((BPMNActivity) flowObject) : new ArrayList();

			if (borderEvents.Count > 0)
			{
				BPMNIntermediateEvent exception = ChooseBorderEvent(flows, borderEvents);
				if (exception != null)
				{
					footPrint.TokenState = SimulationToken.State.Exception;
					ScheduleEnter(token, exception, null);
					return;
				}
			}

			ArrayList chosen;
			if (flowObject is BPMNGateway && IsExclusive((BPMNGateway) flowObject))
			{
				chosen = new ArrayList();
				BPMNSequenceFlow flow = ChooseExclusive(flows);
				if (flow != null)
				{
					chosen.Add(flow);
				}
			}
			else if (flowObject is BPMNGateway && IsInclusive((BPMNGateway) flowObject))
			{
				chosen = ChooseInclusive(flows);
			}
			else
			{
				chosen = flows;
			}

			if (chosen.Count == 0)
			{
				RemoveToken(token, SimulationToken.State.Finished);
				CheckRunComplete(run);
				return;
			}
			for (int i = 0; i < chosen.Count; i++)
			{
				BPMNSequenceFlow flow = (BPMNSequenceFlow) chosen[i];
				SimulationToken next = i == 0 ? token : NewToken(run, true);
				ScheduleEnter(next, (BPMNFlowObject) flow.GetTarget(), flow);
			}
			// Tokens that can no longer reach a merging gateway may let it fire.
			queue.Add(clock.ActualDateTime, new Action(delegate { CheckJoins(run); }));
		}

		private static ArrayList OutgoingFlows(BPMNFlowObject flowObject)
		{
			ArrayList flows = new ArrayList();
			foreach (BPMNSequenceFlow flow in flowObject.GetOutgoingSequenceFlows())
			{
				if (flow.GetTarget() is BPMNFlowObject)
				{
					flows.Add(flow);
				}
			}
			return flows;
		}

		private static ArrayList BorderEvents(BPMNActivity activity)
		{
			ArrayList events = new ArrayList();
			foreach (BPMNIntermediateEvent borderEvent in activity.GetBorderIntermediateEvents(false))
			{
				events.Add(borderEvent);
			}
			return events;
		}

		private static bool HasContent(BPMNSubProcess subProcess)
		{
			foreach (object element in subProcess.GetGraphicalElements())
			{
				if (element is BPMNFlowObject)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Merging gateways

		// Lets the merging gateways of the run fire that have what they wait for: a parallel
		// merge one token on each incoming flow, an inclusive or complex merge the tokens that
		// came; either as soon as no other live token of the run can still reach it.
		private void CheckJoins(SubProcessRun run)
		{
			bool fired = true;
			while (fired)
			{
				fired = false;
				foreach (BPMNGateway gateway in new ArrayList(run.Joins.Keys))
				{
					ArrayList arrivals = (ArrayList) run.Joins[gateway];
					if (arrivals == null || arrivals.Count == 0)
					{
						continue;
					}
					if (JoinReady(run, gateway, arrivals))
					{
						FireJoin(run, gateway, arrivals);
						fired = true;
						break;
					}
				}
			}
		}

		private bool JoinReady(SubProcessRun run, BPMNGateway gateway, ArrayList arrivals)
		{
			if (IsParallel(gateway))
			{
				bool all = true;
				foreach (BPMNSequenceFlow flow in gateway.GetIncomingSequenceFlows())
				{
					if (!HasArrivalBy(arrivals, flow))
					{
						all = false;
						break;
					}
				}
				if (all)
				{
					return true;
				}
			}
			Hashtable reaching = Reaching(gateway);
			foreach (SimulationToken token in run.LiveTokens)
			{
				if (IsWaitingAt(arrivals, token))
				{
					continue;
				}
				if (token.FlowObject == null || reaching.Contains(token.FlowObject))
				{
					return false;
				}
			}
			return true;
		}

		private static bool HasArrivalBy(ArrayList arrivals, BPMNSequenceFlow flow)
		{
			foreach (JoinArrival arrival in arrivals)
			{
				if (arrival.Flow == flow)
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsWaitingAt(ArrayList arrivals, SimulationToken token)
		{
			foreach (JoinArrival arrival in arrivals)
			{
				if (arrival.Token == token)
				{
					return true;
				}
			}
			return false;
		}

		// One token goes on from the gateway; the others it merges end there. A parallel merge
		// takes one token per incoming flow, an inclusive merge all that came.
		private void FireJoin(SubProcessRun run, BPMNGateway gateway, ArrayList arrivals)
		{
			ArrayList taken = new ArrayList();
			if (IsParallel(gateway))
			{
				foreach (BPMNSequenceFlow flow in gateway.GetIncomingSequenceFlows())
				{
					foreach (JoinArrival arrival in arrivals)
					{
						if (arrival.Flow == flow && !taken.Contains(arrival))
						{
							taken.Add(arrival);
							break;
						}
					}
				}
				foreach (JoinArrival arrival in arrivals)
				{
					if (arrival.Flow == null && !taken.Contains(arrival))
					{
						taken.Add(arrival);
					}
				}
				if (taken.Count == 0)
				{
					taken.Add(arrivals[0]);
				}
			}
			else
			{
				taken.AddRange(arrivals);
			}
			foreach (JoinArrival arrival in taken)
			{
				arrivals.Remove(arrival);
			}
			if (arrivals.Count == 0)
			{
				run.Joins.Remove(gateway);
			}
			// The first token that came goes on; it is splitted only if all merged ones were.
			SimulationToken survivor = ((JoinArrival) taken[0]).Token;
			foreach (JoinArrival arrival in taken)
			{
				if (arrival.Token != survivor)
				{
					RemoveToken(arrival.Token, SimulationToken.State.Finished);
				}
			}
			Arrive(survivor, gateway);
		}

		// The flow objects of the level from which a token can reach the gateway.
		private Hashtable Reaching(BPMNGateway gateway)
		{
			Hashtable reaching = (Hashtable) reachability[gateway];
			if (reaching != null)
			{
				return reaching;
			}
			reaching = new Hashtable();
			Queue todo = new Queue();
			todo.Enqueue(gateway);
			while (todo.Count > 0)
			{
				BPMNFlowObject current = (BPMNFlowObject) todo.Dequeue();
				ArrayList sources = new ArrayList();
				foreach (BPMNSequenceFlow flow in current.GetIncomingSequenceFlows())
				{
					if (flow.GetSource() is BPMNFlowObject)
					{
						sources.Add(flow.GetSource());
					}
				}
				// A token in an activity can leave by its border events.
				if (current is BPMNIntermediateEvent && ((BPMNIntermediateEvent) current).GetTarget() is BPMNFlowObject)
				{
					sources.Add(((BPMNIntermediateEvent) current).GetTarget());
				}
				foreach (BPMNFlowObject source in sources)
				{
					if (!reaching.Contains(source))
					{
						reaching[source] = source;
						todo.Enqueue(source);
					}
				}
			}
			reaching.Remove(gateway);
			reachability[gateway] = reaching;
			return reaching;
		}

		#endregion

		#region Decisions

		private static string GatewayType(BPMNGateway gateway)
		{
			BPMNAttribute attribute = gateway.GetAttributeByName("GatewayType");
			return attribute == null ? "Exclusive" : attribute.GetStringAttributeValue();
		}

		private static bool IsExclusive(BPMNGateway gateway)
		{
			string type = GatewayType(gateway);
			return type == "Exclusive" || type == "XOR" || type == string.Empty;
		}

		private static bool IsInclusive(BPMNGateway gateway)
		{
			string type = GatewayType(gateway);
			return type == "Inclusive" || type == "OR" || type == "Complex";
		}

		private static bool IsParallel(BPMNGateway gateway)
		{
			string type = GatewayType(gateway);
			return type == "Parallel" || type == "AND";
		}

		/// <summary>
		/// The probability (percent) set on a sequence flow or border event; negative when none is.
		/// </summary>
		private static double Probability(BPMNObject element)
		{
			SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);
			if (sda == null || sda.Value == null)
			{
				return -1;
			}
			try
			{
				return Math.Max(0, Math.Min(100, Convert.ToDouble(sda.Value, System.Globalization.CultureInfo.InvariantCulture)));
			}
			catch (FormatException)
			{
				return -1;
			}
			catch (InvalidCastException)
			{
				return -1;
			}
		}

		// The weights of the flows: set probabilities as they are; the rest of 100 % shared
		// equally by the flows without one.
		private static double[] Weights(ArrayList elements)
		{
			double[] weights = new double[elements.Count];
			double set = 0;
			int unset = 0;
			for (int i = 0; i < elements.Count; i++)
			{
				weights[i] = Probability((BPMNObject) elements[i]);
				if (weights[i] < 0)
				{
					unset++;
				}
				else
				{
					set += weights[i];
				}
			}
			double share = unset == 0 ? 0 : Math.Max(0, 100 - set) / unset;
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] < 0)
				{
					weights[i] = share;
				}
			}
			return weights;
		}

		private BPMNSequenceFlow ChooseExclusive(ArrayList flows)
		{
			if (flows.Count == 0)
			{
				return null;
			}
			if (mode == SimulationMode.Trace && ManualXorDecision != null && flows.Count > 1)
			{
				int index = RaiseManualXorDecision(flows);
				if (index >= 0 && index < flows.Count)
				{
					return (BPMNSequenceFlow) flows[index];
				}
			}
			return (BPMNSequenceFlow) flows[Pick(Weights(flows))];
		}

		private ArrayList ChooseInclusive(ArrayList flows)
		{
			if (mode == SimulationMode.Trace && ManualOrDecision != null && flows.Count > 1)
			{
				ArrayList indices = RaiseManualOrDecision(flows, new ArrayList());
				if (indices != null && indices.Count > 0)
				{
					ArrayList manual = new ArrayList();
					foreach (object index in indices)
					{
						int i = Convert.ToInt32(index);
						if (i >= 0 && i < flows.Count && !manual.Contains(flows[i]))
						{
							manual.Add(flows[i]);
						}
					}
					if (manual.Count > 0)
					{
						return manual;
					}
				}
			}
			// Each flow by its own probability (without one: 50 %); at least one is taken.
			ArrayList chosen = new ArrayList();
			double[] weights = new double[flows.Count];
			for (int i = 0; i < flows.Count; i++)
			{
				double p = Probability((BPMNObject) flows[i]);
				weights[i] = p < 0 ? 50 : p;
				if (random.NextDouble() * 100 < weights[i])
				{
					chosen.Add(flows[i]);
				}
			}
			if (chosen.Count == 0 && flows.Count > 0)
			{
				chosen.Add(flows[Pick(weights)]);
			}
			return chosen;
		}

		// A border event the token leaves by, or null for the normal flow. Each border event
		// occurs by its probability (without one: never); of those that occur the first counts.
		private BPMNIntermediateEvent ChooseBorderEvent(ArrayList flows, ArrayList borderEvents)
		{
			if (mode == SimulationMode.Trace && ManualAndDecision != null)
			{
				ArrayList indices = RaiseManualAndDecision(flows, borderEvents);
				if (indices != null)
				{
					foreach (object index in indices)
					{
						int i = Convert.ToInt32(index);
						if (i >= flows.Count && i < flows.Count + borderEvents.Count)
						{
							return (BPMNIntermediateEvent) borderEvents[i - flows.Count];
						}
					}
					return null;
				}
			}
			foreach (BPMNIntermediateEvent borderEvent in borderEvents)
			{
				double p = Probability(borderEvent);
				if (p > 0 && random.NextDouble() * 100 < p)
				{
					return borderEvent;
				}
			}
			return null;
		}

		// An index drawn by the weights (equal chances when all are zero).
		private int Pick(double[] weights)
		{
			double total = 0;
			foreach (double weight in weights)
			{
				total += weight;
			}
			if (total <= 0)
			{
				return random.Next(weights.Length);
			}
			double r = random.NextDouble() * total;
			for (int i = 0; i < weights.Length; i++)
			{
				r -= weights[i];
				if (r < 0)
				{
					return i;
				}
			}
			return weights.Length - 1;
		}

		#endregion

		#region KPIs and performers

		private static double KPIValue(BPMNObject element, SystemDefinedAttribute.AttributeType type)
		{
			SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(type);
			return ToDouble(sda);
		}

		// The attribute of a duration (seconds): the KPI duration's child, else the attribute of
		// its own; null when the element has neither.
		private static SystemDefinedAttribute KPIDuration(BPMNObject element, SystemDefinedAttribute.AttributeType childType, SystemDefinedAttribute.AttributeType ownType)
		{
			SystemDefinedAttribute duration = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
			if (duration != null && duration.GetChildByName(childType) != null)
			{
				return duration.GetChildByName(childType);
			}
			return element.GetSystemDefinedAttributeByType(ownType);
		}

		// A duration for one stay: the attribute's value, or, when its format gives a standard
		// deviation (a fraction of the value), a normally distributed value around it; never
		// below zero.
		private double Sample(SystemDefinedAttribute duration)
		{
			double mean = ToDouble(duration);
			double deviation = duration != null && duration.Format != null ? duration.Format.StandardDeviationInPercent * mean : 0;
			if (deviation <= 0)
			{
				return Math.Max(0, mean);
			}
			double u1 = 1.0 - random.NextDouble();
			double u2 = random.NextDouble();
			double normal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
			return Math.Max(0, mean + deviation * normal);
		}

		private static double ToDouble(SystemDefinedAttribute sda)
		{
			if (sda == null || sda.Value == null)
			{
				return 0;
			}
			try
			{
				return Convert.ToDouble(sda.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return 0;
			}
			catch (InvalidCastException)
			{
				return 0;
			}
		}

		// The performer of the run's scenario that works on the activity: the assigned one of
		// the drawing's activity, else the default human performer for a user task and the
		// default non-human performer for other activities (the other default if that is
		// missing).
		private Performer ResolvePerformer(BPMNFlowObject flowObject, out PerformerAssignment assignment)
		{
			assignment = null;
			BPMNFlowObject original = simulationProcess.GetOriginalElementOfClone(flowObject) as BPMNFlowObject;
			if (original != null && originalScenario != null)
			{
				assignment = original.GetPerformerAssignmentByScenario(originalScenario);
			}
			Performer performer = null;
			if (assignment != null && assignment.Performer != null)
			{
				performer = scenario.GetPerformerById(assignment.Performer.Id);
			}
			if (performer == null)
			{
				bool human = flowObject is BPMNTask && ((BPMNTask) flowObject).IsUserTask(true);
				performer = human ? scenario.DefaultHumanPerformer : scenario.DefaultNonHumanPerformer;
				if (performer == null)
				{
					performer = human ? scenario.DefaultNonHumanPerformer : scenario.DefaultHumanPerformer;
				}
			}
			return performer;
		}

		// Work granted by the resource pool: it ends at workEnd; the footprint ends after the
		// wait time that follows.
		internal void WorkGranted(SimulationToken token, SimulationTokenData footPrint, DateTime requestTime, DateTime workEnd, TimeSpan active, TimeSpan wait)
		{
			footPrint.KPIActiveTime = active;
			footPrint.KPIWaitTime = wait;
			TimeSpan elapsed = workEnd - requestTime;
			footPrint.ResourceWaitTime = elapsed > active ? elapsed - active : TimeSpan.Zero;
			queue.Add(workEnd + wait, new Action(delegate { Leave(token, footPrint); }));
		}

		internal void Schedule(DateTime time, Action action)
		{
			queue.Add(time, action);
		}

		internal DateTime Now
		{
			get { return clock.ActualDateTime; }
		}

		internal SimulationProcessingMode ProcessingMode
		{
			get { return piSettings == null ? SimulationProcessingMode.FIFO : piSettings.ProcessingMode; }
		}

		#endregion

		#region Raising events

		// The dialog's handlers change its controls and the diagram's shapes, which belong to the
		// thread that started the run: the events go to that thread's context (the UI thread's)
		// and the simulation waits until they are handled. The mutex is free meanwhile, so the
		// handlers can take it to read the run's state; nothing changes it while the simulation
		// waits. Without such a context (no UI) the handlers run in the simulation thread.
		private void OnStartThread(bool mutexHeld, SendOrPostCallback handler)
		{
			SynchronizationContext context = startContext;
			if (context == null)
			{
				handler(null);
				return;
			}
			if (mutexHeld)
			{
				mutex.ReleaseMutex();
			}
			try
			{
				context.Send(handler, null);
			}
			finally
			{
				if (mutexHeld)
				{
					mutex.WaitOne();
				}
			}
		}

		private void RaiseSimulationStarted()
		{
			SimulationEventHandler handler = SimulationStarted;
			if (handler != null)
			{
				OnStartThread(true, delegate { handler(); });
			}
		}

		private void RaiseSimulationFinished()
		{
			SimulationEventHandler handler = SimulationFinished;
			if (handler != null)
			{
				OnStartThread(false, delegate { handler(); });
			}
		}

		private void RaiseTokenEnter(SimulationToken token)
		{
			TokenEventHandler handler = TokenEnter;
			if (handler != null)
			{
				OnStartThread(true, delegate { handler(token); });
			}
		}

		private void RaiseTokenLeave(SimulationToken token)
		{
			TokenEventHandler handler = TokenLeave;
			if (handler != null)
			{
				OnStartThread(true, delegate { handler(token); });
			}
		}

		// The handlers wait for the user: the mutex is free meanwhile.
		private int RaiseManualXorDecision(ArrayList flows)
		{
			mutex.ReleaseMutex();
			try
			{
				return ManualXorDecision(flows);
			}
			finally
			{
				mutex.WaitOne();
			}
		}

		private ArrayList RaiseManualOrDecision(ArrayList flows, ArrayList borderEvents)
		{
			mutex.ReleaseMutex();
			try
			{
				return ManualOrDecision(flows, borderEvents);
			}
			finally
			{
				mutex.WaitOne();
			}
		}

		private ArrayList RaiseManualAndDecision(ArrayList flows, ArrayList borderEvents)
		{
			mutex.ReleaseMutex();
			try
			{
				return ManualAndDecision(flows, borderEvents);
			}
			finally
			{
				mutex.WaitOne();
			}
		}

		#endregion
	}
}
