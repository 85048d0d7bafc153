/*
 * Runs the process simulator on small processes in the invisible pool of a new diagram. Analyse
 * lets instances arrive every hour in a given quantity from the fixed Start until the number of
 * iterations has started, starts the analysis, and polls its thread every 20 ms for at most 20
 * seconds before asserting that it has stopped. DataOf builds the per-activity data from the
 * analyser's registry and returns the entry for a given element. The tests check fixed task times,
 * a probabilistic exclusive split, and instances queueing for a single performer.
 */
using System;
using System.Collections;
using System.Threading;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Simulation.Output;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Util;
using Xunit;

namespace ProcessModeler.Tests.Core.Simulation
{
	public class SimulatorTests
	{
		// Monday, the start of the default shifts.
		private static readonly DateTime Start = new DateTime(2024, 1, 1, 8, 0, 0);

		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		private BPMNDiagram diagram;
		private BPMNProcess process;

		private T Add<T>(T element) where T : BPMNElement
		{
			diagram.ElementModel.AddElement(element);
			process.AddGraphicalElement(element);
			return element;
		}

		private BPMNSequenceFlow Flow(BPMNFlowObject from, BPMNFlowObject to)
		{
			BPMNSequenceFlow flow = Add(factory.CreateSequenceFlow());
			flow.SetSource(from);
			flow.SetTarget(to);
			return flow;
		}

		private BPMNTask Task(string name, double activeSeconds, double waitSeconds)
		{
			BPMNTask task = Add(factory.CreateTask());
			task.GetAttributeByName("Name").SetStringAttributeValue(name);
			// The duration attribute is created with the task as its holder; its active and wait
			// children are set in seconds.
			SystemDefinedAttribute duration = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.KPIDuration, task);
			duration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationActiveTime).Value = activeSeconds;
			duration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationWaitTime).Value = waitSeconds;
			return task;
		}

		private void NewDiagram()
		{
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			// Elements go into the invisible pool's process, so no pool is set on them.
			process = diagram.GetInvisiblePool().GetProcess();
		}

		// Instances arrive every hour, quantity at once, until iterations have started.
		private static Simulator Analyse(BPMNDiagram diagram, BPMNProcess process, int iterations, int quantity, SimulationScenario scenario)
		{
			SimulationPISettings pi = new SimulationPISettings();
			pi.CreationMode = SimulationPICreationMode.Periodic;
			pi.PeriodicArrival = 1;
			pi.PeriodicPeriod = SimulationPeriod.Hour;
			pi.PeriodicQuantity = quantity;
			SimulationDurationSettings duration = new SimulationDurationSettings();
			duration.StartNow = false;
			duration.StartDateTime = new PMDateTime(Start);
			duration.EndCheckIterations = true;
			duration.EndIterations = iterations;
			Simulator simulator = new Simulator();
			// The scenario flag is true only when a scenario is passed.
			simulator.StartAnalysis(new SimulationProcess(diagram, process.GetId()), true, scenario != null, pi, duration, scenario);
			// At most 1000 sleeps of 20 ms; a thread still alive after that fails the assertion
			// below instead of hanging the run.
			for (int waited = 0; simulator.IsThreadStillAlive && waited < 20000; waited += 20)
			{
				Thread.Sleep(20);
			}
			Assert.True(simulator.NotRunningAndNotSuspended);
			return simulator;
		}

		private static FlowObjectData DataOf(Simulator simulator, BPMNElement original)
		{
			ProcessData data = new ProcessData(simulator.FlowAnalyser.Registry.FAObjects, false);
			data.Create();
			foreach (FlowObjectData flowObjectData in data.Data)
			{
				if (flowObjectData.ActivityId == original.GetId())
				{
					return flowObjectData;
				}
			}
			// Null when no entry has the element's id.
			return null;
		}

		[Fact]
		public void ThreeInstancesThroughOneTaskTakeItsFixedTimes()
		{
			NewDiagram();
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			BPMNTask task = Task("Check", 60, 30);
			BPMNEndEvent end = Add(factory.CreateEndEvent());
			Flow(start, task);
			Flow(task, end);

			Simulator simulator = Analyse(diagram, process, 3, 1, null);

			Assert.Equal(3, simulator.PIFactory.NumberOfStartedPIs);
			Assert.Equal(3, simulator.FinishedPIs.Count);
			Assert.Empty(simulator.AbortedPIs);
			for (int i = 0; i < 3; i++)
			{
				SimulationPI pi = (SimulationPI) simulator.FinishedPIs[i];
				// One instance an hour: the starts are Start, Start + 1 h and Start + 2 h.
				Assert.Equal(Start.AddHours(i), pi.StartTime);
				// 60 s active plus 30 s wait gives 90 s, with nothing to queue for.
				Assert.Equal(TimeSpan.FromSeconds(90), pi.CycleTime);
				Assert.Equal(SimulationPI.State.Finished, pi.PIState);
			}
			// The clock stops when the last instance, started at Start + 2 h, finishes 90 s later.
			Assert.Equal(Start.AddHours(2).AddSeconds(90), simulator.Clock.ActualDateTime);
			FlowObjectData taskData = DataOf(simulator, task);
			Assert.Equal(3, taskData.NumberOfFootPrints);
			Assert.Equal(3, taskData.NumberOfFinishedFootPrints);
			// Over three instances: 3 × 60 = 180 s active and 3 × 90 = 270 s in total.
			Assert.Equal(TimeSpan.FromSeconds(180), taskData.KPIActiveTime);
			Assert.Equal(TimeSpan.FromSeconds(270), taskData.TotalTime);
		}

		[Fact]
		public void ExclusiveSplitSharesInstancesByProbabilityAndAllReachTheEnd()
		{
			NewDiagram();
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			BPMNGateway split = Add(factory.CreateExclusiveGateway());
			BPMNTask a = Task("A", 10, 0);
			BPMNTask b = Task("B", 20, 0);
			BPMNGateway merge = Add(factory.CreateExclusiveGateway());
			BPMNEndEvent end = Add(factory.CreateEndEvent());
			Flow(start, split);
			// The split's two flows carry 70 and 30 as probabilities.
			SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Simulation_Probability, Flow(split, a), 70.0);
			SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Simulation_Probability, Flow(split, b), 30.0);
			Flow(a, merge);
			Flow(b, merge);
			Flow(merge, end);

			Simulator simulator = Analyse(diagram, process, 40, 1, null);

			Assert.Equal(40, simulator.FinishedPIs.Count);
			int viaA = 0, viaB = 0;
			foreach (SimulationPI pi in simulator.FinishedPIs)
			{
				ArrayList footPrints = pi.FootPrints;
				Assert.Equal(end.GetId(), ((SimulationTokenData) footPrints[footPrints.Count - 1]).FlowObject.GetId());
				// The third footprint, after the start event and the split, is the task taken.
				string task = ((SimulationTokenData) footPrints[2]).FlowObject.GetId();
				viaA += task == a.GetId() ? 1 : 0;
				viaB += task == b.GetId() ? 1 : 0;
			}
			Assert.Equal(40, viaA + viaB);
			// The split is random, so only loose checks are made: both branches are used and A
			// more often.
			Assert.True(viaA > 0 && viaB > 0);
			Assert.True(viaA > viaB);
			Assert.Equal(viaA, DataOf(simulator, a).NumberOfFootPrints);
		}

		[Fact]
		public void InstancesWaitForTheOnePerformerAndPayItsHours()
		{
			NewDiagram();
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			BPMNTask task = Task("Weld", 60, 0);
			BPMNEndEvent end = Add(factory.CreateEndEvent());
			Flow(start, task);
			Flow(task, end);
			SimulationScenario scenario = new SimulationScenario("Plant");
			SinglePerformer machine = new SinglePerformer("Machine");
			// The machine is the default performer at 60 per hour, added to the scenario with a
			// count of 1.
			machine.IsDefaultPerformer = true;
			machine.CostPerHour = 60;
			scenario.AddPerformer(machine, 1);

			// Quantity 3 with 3 iterations lets all three instances arrive together.
			Simulator simulator = Analyse(diagram, process, 3, 3, scenario);

			Assert.Equal(3, simulator.FinishedPIs.Count);
			double[] waits = new double[3];
			foreach (SimulationPI pi in simulator.FinishedPIs)
			{
				// Ids start at 1, hence the minus one.
				waits[pi.Id - 1] = pi.ResourceWaitTime.TotalSeconds;
			}
			// One machine, 60 s per instance: the first starts at once, the second waits 60 s and
			// the third 120 s.
			Assert.Equal(new double[] { 0, 60, 120 }, waits);
			Performer worked = simulator.Scenario.GetPerformerById(machine.Id);
			Assert.Equal(3, worked.FootPrints.Count);
			// Three minutes of work are 3/60 = 0.05 hours, which at 60 per hour costs 3.0.
			Assert.Equal(3.0 / 60, worked.GetEffectiveWorkingDuration(), 6);
			Assert.Equal(3.0, worked.TimeBasedCost, 6);
			// The run's performer is a different object from the one passed in, which gets no
			// footprints.
			Assert.Empty(machine.FootPrints);
		}
	}
}
