/*
 * Tests the BPMN object model on a small diagram made through the factory. BuildDiagram creates
 * one pool with its process and a lane, and the flow start → task → exclusive gateway → two end
 * events. Add registers each element in the diagram's ElementModel and the pool's process and sets
 * the pool of flow objects, and Flow joins two flow objects by a sequence flow added the same way.
 * xUnit creates a new instance for each test, so every test calls BuildDiagram to fill the fields.
 * The tests check attributes and their events, the single default flow of a gateway, removal,
 * user-defined attributes, drawing-driven pool and gate updates, formulas, performer assignments
 * and the order of system numbers.
 */
using System;
using System.Collections;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using Xunit;

namespace ProcessModeler.Tests.Core.ObjectModel
{
	public class ObjectModelTests
	{
		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		private BPMNDiagram diagram;
		private BPMNPool pool;
		private BPMNLane lane;
		private BPMNStartEvent start;
		private BPMNTask task;
		private BPMNGateway gateway;
		private BPMNEndEvent endA, endB;

		/// <summary>
		/// Registers the element in the element model, where ids are resolved, and in the pool's
		/// process, whose graphical elements the tests read; only flow objects get a pool.
		/// </summary>
		private T Add<T>(T element) where T : BPMNElement
		{
			diagram.ElementModel.AddElement(element);
			pool.GetProcess().AddGraphicalElement(element);
			if (element is BPMNFlowObject)
				((BPMNFlowObject)(object)element).SetPool(pool);
			return element;
		}

		private BPMNSequenceFlow Flow(BPMNFlowObject from, BPMNFlowObject to)
		{
			BPMNSequenceFlow flow = Add(factory.CreateSequenceFlow());
			// Source and target are set after the flow is registered; the two flows to the end
			// events give the gateway two outgoing flows.
			flow.SetSource(from);
			flow.SetTarget(to);
			return flow;
		}

		private void BuildDiagram()
		{
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			pool = factory.CreatePool();
			// The process is attached before pool and process are added to the model, and the lane
			// is registered with both the pool and the model.
			pool.SetProcess(factory.CreateProcess());
			diagram.ElementModel.AddElement(pool);
			diagram.ElementModel.AddElement(pool.GetProcess());
			lane = factory.CreateLane();
			pool.AddLane(lane);
			diagram.ElementModel.AddElement(lane);
			start = Add(factory.CreateStartEvent());
			task = Add(factory.CreateTask());
			gateway = Add(factory.CreateExclusiveGateway());
			endA = Add(factory.CreateEndEvent());
			endB = Add(factory.CreateEndEvent());
			Flow(start, task);
			Flow(task, gateway);
			Flow(gateway, endA);
			Flow(gateway, endB);
		}

		[Fact]
		public void DiagramBuiltThroughTheFactoryHoldsItsFlow()
		{
			BuildDiagram();
			task.GetAttributeByName("Name").SetStringAttributeValue("Check order");

			Assert.Same(lane, pool.GetLanes()[0]);
			Assert.Same(pool, lane.GetParentPool());
			Assert.Contains(pool, diagram.GetPools().ToArray());
			Assert.Equal(2, gateway.CountOutgoingSequenceFlows());
			Assert.True(gateway.IsXORGateway() && gateway.IsXORDataGateway());
			Assert.Same(task, diagram.ElementModel.GetElementById(task.GetId()));
			Assert.Equal("Check order", task.DisplayText);
			// Only the first three places are asserted, since the two end events both follow the
			// gateway.
			ArrayList order = pool.GetProcess().GetGraphicalElementsSortedByControlFlow();
			Assert.Same(start, order[0]);
			Assert.Same(task, order[1]);
			Assert.Same(gateway, order[2]);
		}

		[Fact]
		public void AttributesFollowTheDescriptionAndRefuseWhatItForbids()
		{
			BuildDiagram();
			BPMNAttribute taskType = task.GetAttributeByName("TaskType");
			Assert.Contains("User", taskType.GetAllowedValues());
			string changes = "";
			// The handler appends each changed attribute name, so one change gives "TaskType" and
			// a second would give "TaskTypeTaskType".
			diagram.ElementModel.EventProvider.BpmnAttributeChanged += a => changes += a.Name;

			taskType.SetStringAttributeValue("User");
			Assert.True(task.IsUserTask(false));
			Assert.Equal("TaskType", changes);
			// A value outside GetAllowedValues throws and leaves the earlier value in place.
			Assert.Throws<ArgumentException>(() => taskType.SetStringAttributeValue("Sleeping"));
			Assert.Equal("User", task.GetTaskType());
			// An attribute that only applies to some task types is hidden for the others.
			Assert.NotNull(task.GetAttributeByNameIfConditionsFulfilled("Implementation"));
			taskType.SetStringAttributeValue("Manual");
			Assert.Null(task.GetAttributeByNameIfConditionsFulfilled("Implementation"));

			// An end event refuses the Timer type; the Error type is set through its own method.
			Assert.Throws<ArgumentException>(() => endA.SetEventType("Timer"));
			endA.SetEventTypeError();
			Assert.True(endA.IsEventTypeError);
		}

		[Fact]
		public void DefaultConditionStaysWithOneFlowOfTheGateway()
		{
			BuildDiagram();
			BPMNSequenceFlow toA = (BPMNSequenceFlow)gateway.GetOutgoingSequenceFlows()[0];
			BPMNSequenceFlow toB = (BPMNSequenceFlow)gateway.GetOutgoingSequenceFlows()[1];
			toA.SetConditionTypeDefault();
			// Making the second flow the default turns the first back into an expression, so a
			// gateway keeps a single default flow.
			toB.SetConditionTypeDefault();
			Assert.True(toB.IsConditionTypeDefault());
			Assert.True(toA.IsConditionTypeExpression());
			// A lane is refused as the target of a sequence flow.
			Assert.Throws<ArgumentException>(() => toA.SetTarget(lane));
		}

		[Fact]
		public void RemovingAnElementLeavesItsFlowsWithoutThatEndAndThePoolTakesItsContent()
		{
			BuildDiagram();
			int before = diagram.ElementModel.Elements.Count;
			string gatewayId = gateway.GetId();

			diagram.ElementModel.RemoveElement(gateway);

			// Only the gateway leaves the model; the three flows that touched it stay, with the
			// gateway end cleared.
			Assert.Equal(before - 1, diagram.ElementModel.Elements.Count);
			Assert.Null(((BPMNSequenceFlow)task.GetOutgoingSequenceFlows()[0]).GetTarget());
			Assert.Null(((BPMNSequenceFlow)endA.GetIncomingSequenceFlows()[0]).GetSource());
			Assert.DoesNotContain(gateway, pool.GetProcess().GetGraphicalElements().ToArray());
			// The removed element is kept and can still be found by its id among the deleted
			// elements.
			Assert.Same(gateway, diagram.ElementModel.GetDeletedElementById(gatewayId));

			// Removing the pool removes everything left, including its process, lane, flow objects
			// and flows.
			diagram.ElementModel.RemoveElement(pool);
			Assert.Empty(diagram.ElementModel.Elements);
		}

		[Fact]
		public void UserDefinedAttributesAreAddedOnceAndCopiedDeep()
		{
			BuildDiagram();
			// "12" with type Integer is stored as the number 12, as the checks below show.
			UserDefinedAttribute cost = new UserDefinedAttribute("Cost", "12", "Integer", null, "unit cost");
			Assert.True(task.AddUserDefinedAttribute(cost));
			Assert.True(cost.AddChild(new UserDefinedAttribute("Share", 0.5, "Float", null, null)));
			// A second attribute named Cost on the same holder is refused with false.
			Assert.False(task.AddUserDefinedAttribute(new UserDefinedAttribute("Cost", null, "String", null, null)));
			Assert.Equal(12, cost.Value);
			// Text that is not an integer cannot be stored in an Integer attribute.
			Assert.Throws<FormatException>(() => cost.ChangeValue("twelve"));

			// Each top-level attribute is cloned together with its children before it goes to the
			// gateway.
			foreach (UserDefinedAttribute uda in task.GetUserDefinedAttributesCollection())
				gateway.AddUserDefinedAttribute(uda.Clone(), true);

			// Children are found by the dotted full name, parent first.
			UserDefinedAttribute copy = gateway.GetUserDefinedAttributeByFullname("Cost.Share");
			Assert.NotNull(copy);
			Assert.Same(gateway, copy.AttributeHolder);
			copy.ChangeValue(0.25);
			// Changing the copy to 0.25 leaves the task's child at 0.5, so the clone is deep.
			Assert.Equal(0.5, task.GetUserDefinedAttributeByFullname("Cost.Share").Value);
			cost.ChangeType("String");
			// Changing the type to String turns the value 12 into the text "12".
			Assert.Equal("12", cost.Value);
		}

		/// <summary>
		/// Builds a 2D shape of the given type with a new Guid as id, places and sizes it, and
		/// links it to both the page and the element.
		/// </summary>
		private static PMShape2D Shape(PMPage page, BPMNElement element, SHAPE_TYPES type, float x, float y, float w, float h)
		{
			PMShape2D shape = (PMShape2D)PMShape.MakePmShape((int)type);
			shape.ShapeId = Guid.NewGuid().ToString();
			shape.Location = new PointF(x, y);
			shape.Size = new SizeF(w, h);
			page.AddPMShape(shape);
			element.AddPMShape(shape);
			return shape;
		}

		[Fact]
		public void TheDrawingDecidesThePoolOfAFlowObjectAndAGatewayGetsAGateForEachFlow()
		{
			BuildDiagram();
			PMPage page = new PMPage();
			page.LogicalId = "L1";
			diagram.PMDrawing.AddPMPage(page);
			// The test expects the task placed at (100,100) to lie inside this pool shape and the
			// point (400,400) to lie outside it.
			Shape(page, pool, SHAPE_TYPES.pool, 150, 100, 280, 150);
			PMShape2D taskShape = Shape(page, task, SHAPE_TYPES.task, 100, 100, 30, 20);
			Shape(page, gateway, SHAPE_TYPES.gateway, 160, 100, 10, 10);
			// The pool is cleared so that only the drawing can set it again.
			task.SetPool(null);

			AttributeUpdater.Instance.UpdateDiagram(diagram.PMDrawing, true);

			Assert.Same(pool, task.GetPool());
			// One gate for each outgoing flow: two, then one once a flow is removed and the
			// gateway's shape is updated again.
			Assert.Equal(2, gateway.GetGates().Count);
			diagram.ElementModel.RemoveElement((BPMNElement)gateway.GetOutgoingSequenceFlows()[0]);
			AttributeUpdater.Instance.UpdateElement((PMShape)gateway.PMShapes[0], true);
			Assert.Single(gateway.GetGates());

			// moved out of the pool, the task falls to the diagram's invisible main pool
			taskShape.Location = new PointF(400, 400);
			// Updating only the moved shape is enough to move the task to the invisible pool and
			// its process.
			AttributeUpdater.Instance.UpdateElement(taskShape, true);
			Assert.Same(diagram.GetInvisiblePool(), task.GetPool());
			Assert.Contains(task, diagram.GetInvisiblePool().GetProcess().GetGraphicalElements().ToArray());
		}

		[Fact]
		public void AFormulaComputesItsValueFromTheAttributesItRefersTo()
		{
			BuildDiagram();
			PMPage page = new PMPage();
			diagram.PMDrawing.AddPMPage(page);
			PMShape2D taskShape = Shape(page, task, SHAPE_TYPES.task, 100, 100, 30, 20);
			UserDefinedAttribute cost = new UserDefinedAttribute("Cost", 10.0, "Float", null, null);
			task.AddUserDefinedAttribute(cost);
			UserDefinedAttribute total = new UserDefinedAttribute("Total", null, "Float", new AttributeFormat(null, AttributeFormat.FormatType.Currency), null);
			gateway.AddUserDefinedAttribute(total);

			// the user writes "{Check.Cost}*2 + 1" and binds the variable to the task's Cost
			total.Format.Formula = new AttributeFormula("({Check.Cost}@" + cost.ReferenceAsString + ") * 2 + 1");
			Hashtable refs;
			// The formula text binds {Check.Cost} to the attribute reference after the @ sign;
			// Init strips each @reference, returns the formula as the user sees it and fills refs
			// with variable → reference string.
			Assert.Equal("({Check.Cost}) * 2 + 1", AttributeFormula.Init(total.Format.Formula.ToString(), out refs));
			Assert.Same(cost, AttributeFormula.GetAttributeByRef((string)refs["{Check.Cost}"], diagram.ElementModel));
			// With Cost at 10: (10) * 2 + 1 = 21.
			Assert.Equal(21.0, total.Format.Formula.Parse());

			AttributeUpdater.Instance.UpdateElement(taskShape, true);
			// After the task's shape has been updated, changing Cost recomputes Total: 4.5 * 2 + 1
			// = 10.
			cost.ChangeValue(4.5);
			Assert.Equal(10.0, total.Value);
			// A variable with no bound reference cannot be evaluated.
			Assert.Throws<FormatException>(() => new AttributeFormula("{Check.Cost} * 2").Parse());
		}

		[Fact]
		public void PerformerAssignmentsAreKeptInTheResourceAttributeAndReadBack()
		{
			BuildDiagram();
			SimulationScenario scenario = new SimulationScenario("Normal week");
			SinglePerformer clerk = new SinglePerformer("Clerk");
			scenario.AddPerformer(clerk, 2);
			diagram.PMDrawing.AddSimulationScenario(scenario);
			// The Resource system-defined attribute is added first; the assignment for the
			// scenario is kept in it.
			task.AddResourceSDA();
			PerformerAssignment assignment = new PerformerAssignment(scenario);
			assignment.Performer = clerk;
			assignment.MaxCapacity = 50;
			task.UpdatePerformerAssignmentByScenario(assignment);

			// a copy of the task (as a reloaded document has it) gets the assignment from the attribute
			BPMNTask copy = Add(factory.CreateTask());
			// Only the cloned Resource attribute is given to the copy; the next call reads the
			// assignments from its value.
			copy.AddSystemDefinedAttribute(task.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Resource).Clone());
			copy.GetPerformerAssignmentsFromResourceSdaValue();

			PerformerAssignment read = copy.GetPerformerAssignmentByScenario(scenario);
			// The stored value resolves to the very performer object of the scenario, and the
			// capacity is read back as set.
			Assert.Same(clerk, read.Performer);
			Assert.Equal(50, read.MaxCapacity);
			task.RemovePerformerAssignmentByScenario(scenario);
			Assert.Empty(task.GetPerformerAssignments());
		}

		[Fact]
		public void SystemNumbersSortByTheNumbersTheirPartsStandFor()
		{
			SystemDefinedAttribute[] numbers = new SystemDefinedAttribute[3];
			string[] values = { "1.10", "1.2", "1" };
			for (int i = 0; i < 3; i++)
				numbers[i] = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.NUMBER, null, values[i]);
			// Parts compare as numbers: "1.2" comes before "1.10" because 2 < 10, and "1" before
			// "1.2".
			Assert.True(new ComparableSystemNumber(numbers[1]).CompareTo(new ComparableSystemNumber(numbers[0])) < 0);
			Assert.True(new ComparableSystemNumber(numbers[2]).CompareTo(new ComparableSystemNumber(numbers[1])) < 0);
			// in Roman numbering "ix" (9) comes before "x" (10)
			SystemDefinedAttribute nine = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.SystemNumber, null, "ix");
			// The two attributes are created with different types, SystemNumber and NUMBER, and
			// compare by value once both use the format "i".
			nine.ChangeFormat("i");
			SystemDefinedAttribute ten = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.NUMBER, null, "x");
			ten.ChangeFormat("i");
			Assert.True(new ComparableSystemNumber(nine).CompareTo(new ComparableSystemNumber(ten)) < 0);
		}
	}
}
