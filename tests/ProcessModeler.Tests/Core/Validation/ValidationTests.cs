/*
 * Builds small BPMN diagrams with one pool and checks which violations the validators attach to
 * their elements. BuildProcess sets the diagram, pool, start, gateway and end fields, and Add and
 * Flow depend on the diagram and pool it created, so BuildProcess must run first in each test.
 * ValidateAll runs every element through the error, warning and syntax validators. It then reads
 * the violations each element holds as "code@id" strings, which the tests compare with the
 * expected set.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using Xunit;

namespace ProcessModeler.Tests.Core.Validation
{
	public class ValidationTests
	{
		/// <summary>
		/// The fields below are reassigned by BuildProcess; xUnit creates a new instance of the
		/// class for each test, so nothing carries over between tests.
		/// </summary>
		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		private BPMNDiagram diagram;
		private BPMNPool pool;
		private BPMNStartEvent start;
		private BPMNGateway gateway;
		private BPMNEndEvent end;

		private T Add<T>(T element) where T : BPMNElement
		{
			// The element goes into the diagram's element model, which ValidateAll walks, and into
			// the pool's process; flow objects also get the pool set on them.
			diagram.ElementModel.AddElement(element);
			pool.GetProcess().AddGraphicalElement(element);
			if (element is BPMNFlowObject)
				((BPMNFlowObject)(object)element).SetPool(pool);
			return element;
		}

		private void Flow(BPMNFlowObject from, BPMNFlowObject to)
		{
			// The flow is passed through Add, so it is in the element model and gets validated
			// like any other element; its source and target are set after that.
			BPMNSequenceFlow flow = Add(factory.CreateSequenceFlow());
			flow.SetSource(from);
			flow.SetTarget(to);
		}

		/// <summary>
		/// start -> task -> gateway -> end, and with a split also gateway -> second end.
		/// </summary>
		private void BuildProcess(bool split)
		{
			// The pool and its process are added to the model directly rather than through Add,
			// because Add already needs the pool field; being in the model, both are validated
			// too.
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			pool = factory.CreatePool();
			pool.SetProcess(factory.CreateProcess());
			diagram.ElementModel.AddElement(pool);
			diagram.ElementModel.AddElement(pool.GetProcess());
			start = Add(factory.CreateStartEvent());
			BPMNTask task = Add(factory.CreateTask());
			gateway = Add(factory.CreateExclusiveGateway());
			end = Add(factory.CreateEndEvent());
			Flow(start, task);
			Flow(task, gateway);
			Flow(gateway, end);
			// Without the split, the gateway has one incoming and one outgoing flow, which the
			// second test expects to be reported as neither a split nor a merge.
			if (split)
				Flow(gateway, Add(factory.CreateEndEvent()));
		}

		/// <summary>
		/// Runs the BPMN validators of every kind over the diagram's elements and the process, as
		/// a validation of the whole diagram does, and returns "code@element id" of each violation.
		/// </summary>
		private ArrayList ValidateAll()
		{
			// One copy of the model's elements is taken, and both loops below walk that same list.
			ArrayList validatables = new ArrayList(diagram.ElementModel.Elements);
			ArrayList found = new ArrayList();
			// Each validation type gets its own validator, and every element is visited once per
			// type; violations build up on the elements and are read only after all three passes.
			foreach (ValidationType type in new ValidationType[] { ValidationType.Error, ValidationType.Warning, ValidationType.Syntax })
			{
				IValidator validator = ValidatorFactory.Instance.CreateValidator(type);
				foreach (BPMNObject validatable in validatables)
					validatable.Validate(validator);
			}
			foreach (BPMNObject validatable in validatables)
				foreach (SyntaxViolation violation in validatable.GetViolationsCollection())
				{
					// Each violation must point back to the element holding it; the id suffix
					// makes the same code on two elements count as two entries.
					Assert.Same(validatable, violation.Owner);
					found.Add(violation.Code + "@" + validatable.GetId());
				}
			return found;
		}

		[Fact]
		public void ValidProcessHasNoViolations()
		{
			BuildProcess(true);
			// With the split, every flow object has the flows it needs and the gateway branches to
			// two ends, so nothing is reported.
			Assert.Empty(ValidateAll());
		}

		[Fact]
		public void UnconnectedTaskAndGatewayWithOneOutgoingFlowAreReported()
		{
			BuildProcess(false);
			BPMNTask unconnected = Add(factory.CreateTask());

			ArrayList found = ValidateAll();

			// Exactly three: the lone task lacks both an incoming and an outgoing flow, and the
			// one-in, one-out gateway is the third, so nothing else in the process may be
			// reported.
			Assert.Equal(3, found.Count);
			Assert.Contains(TViolationCode.BPMN_FLOW_OBJECT_NO_INCOMING_FLOW + "@" + unconnected.GetId(), found.ToArray());
			Assert.Contains(TViolationCode.BPMN_FLOW_OBJECT_NO_OUTGOING_FLOW + "@" + unconnected.GetId(), found.ToArray());
			Assert.Contains(TViolationCode.BPMN_GATEWAY_NO_SPLIT_OR_MERGE + "@" + gateway.GetId(), found.ToArray());

			// Of the three violations, two belong to the lone task, so the gateway holds exactly
			// one, and element 0 of its collection is the split-or-merge violation.
			SyntaxViolation violation = (SyntaxViolation)new ArrayList(gateway.GetViolationsCollection())[0];
			Assert.Equal(SyntaxViolation.TSeverity.Warning, violation.Severity);
			Assert.Equal(ValidationGroup.BPMN, violation.ValidationGroup);
			Assert.False(string.IsNullOrEmpty(violation.Message));
		}
	}
}
