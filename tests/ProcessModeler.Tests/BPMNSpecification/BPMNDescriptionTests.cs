/*
 * Checks how the BPMN 1.1 specification, loaded from BPMNSpecificationDoc, resolves element types.
 * GetExtendedElementType joins a type's own attributes with those of its whole base chain, and a
 * base condition can narrow an inherited attribute. The second test adds attributes straight to
 * the type from GetTypes() and only then asks for the extended view, so that view is built from
 * the own type as it stands at that call.
 */
using PelvoLin.ProcessModeler.BPMNSpecification;
using Xunit;

namespace ProcessModeler.Tests.BPMNSpecification
{
	public class BPMNDescriptionTests
	{
		[Fact]
		public void TaskHasItsOwnAndInheritedAttributesWithDefaultsAndAllowedValues()
		{
			SpecBpmn spec = new BPMNSpecificationDoc().LoadFromBPMN11();

			SpecElementType task = spec.GetExtendedElementType(Constants.BPMN_TASK);

			SpecAttribute taskType = task.GetAttribute(Constants.BPMN_TASK_TASKTYPE);
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE_NONE, taskType.GetDefaultValue().Value);
			// The default None need not be the first allowed value: index 0 holds Service.
			Assert.Equal(9, taskType.GetAllowedValueCount());
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE_SERVICE, taskType.GetAllowedValueAt(0).GetValue().Value);

			// Inherited from Activity, fixed to Task by the base condition.
			SpecAttribute activityType = task.GetAttribute(Constants.BPMN_ACTIVITY_ACTIVITYTYPE);
			Assert.Equal(Constants.BPMN_ACTIVITY_ACTIVITYTYPE_TASK, activityType.GetDefaultValue().Value);
			// The base condition narrows the inherited list to the single value Task.
			Assert.Equal(1, activityType.GetAllowedValueCount());

			// Inherited from BPMNElement, two levels up.
			SpecAttribute id = task.GetAttribute(Constants.BPMN_BPMNELEMENT_ID);
			// A cardinality of 1..1 makes the id required exactly once on every Task.
			Assert.Equal(1, id.GetCardinality().getMin());
			Assert.Equal(1, id.GetCardinality().getMax());

			// This attribute is tied to TaskType = Service by its condition, and its type,
			// Message, is classed as a supporting type rather than an element.
			SpecAttribute inMessage = task.GetAttribute(Constants.BPMN_TASK_INMESSAGEREF_SERVICE);
			Assert.Equal(Constants.BPMN_MESSAGE, inMessage.GetTypeRefName().Value);
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE, inMessage.GetCondition().GetAttributeName().Value);
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE_SERVICE, inMessage.GetCondition().GetAttributeValue().Value);
			Assert.Equal(BPMNType.SupportingType, spec.GetBPMNType(inMessage.GetTypeRefName().Value));
		}

		[Fact]
		public void AnAttributeRedefinedByTheElementStandsOnceInPlaceOfTheBaseOne()
		{
			SpecBpmn spec = new BPMNSpecificationDoc().LoadFromBPMN11();
			SpecElementType own = spec.GetTypes().GetElementType(Constants.BPMN_TASK);
			// Task redefines Documentation of BPMNElement, and ActivityType of Activity, which
			// Task's base condition fixes to Task.
			foreach (string[] redefined in new[] { new[] { Constants.BPMN_BPMNELEMENT_DOCUMENTATION, "See the manual" }, new[] { Constants.BPMN_ACTIVITY_ACTIVITYTYPE, "Sub-Process" } })
			{
				// A bare attribute with only a name and a default is enough to count as a
				// redefinition.
				SpecAttribute attribute = new SpecAttribute();
				attribute.AddName(new SchemaString(redefined[0]));
				attribute.AddDefaultValue(new SchemaString(redefined[1]));
				own.AddAttribute(attribute);
			}

			SpecElementType task = spec.GetExtendedElementType(Constants.BPMN_TASK);

			// Counting goes by simple name, because GetName gives a qualified form such as
			// "Task.ActivityType", as asserted below.
			int documentation = 0, activityType = 0, loopCounter = 0;
			for (int i = 0; i < task.GetAttributeCount(); i++)
			{
				string name = task.GetAttributeAt(i).GetSimpleName().Value;
				documentation += name == Constants.BPMN_BPMNELEMENT_DOCUMENTATION ? 1 : 0;
				activityType += name == Constants.BPMN_ACTIVITY_ACTIVITYTYPE ? 1 : 0;
				loopCounter += name == Constants.BPMN_ACTIVITY_LOOPCOUNTER_STANDARD ? 1 : 0;
			}
			Assert.Equal(1, documentation);
			Assert.Equal("See the manual", task.GetAttribute(Constants.BPMN_BPMNELEMENT_DOCUMENTATION).GetDefaultValue().Value);
			Assert.Equal(1, activityType);
			// The redefinition keeps its own Task-qualified name, but the base condition still
			// wins over its "Sub-Process" default and narrows it to one allowed value.
			Assert.Equal("Task.ActivityType", task.GetAttribute(Constants.BPMN_ACTIVITY_ACTIVITYTYPE).GetName().Value);
			Assert.Equal(Constants.BPMN_ACTIVITY_ACTIVITYTYPE_TASK, task.GetAttribute(Constants.BPMN_ACTIVITY_ACTIVITYTYPE).GetDefaultValue().Value);
			Assert.Equal(1, task.GetAttribute(Constants.BPMN_ACTIVITY_ACTIVITYTYPE).GetAllowedValueCount());
			// Activity lists LoopCounter twice, under two conditions: both stay.
			Assert.Equal(2, loopCounter);
		}

		[Fact]
		public void EveryElementTypeWithABaseResolvesItsBaseChain()
		{
			SpecBpmn spec = new BPMNSpecificationDoc().LoadFromBPMN11();
			SpecTypes types = spec.GetTypes();

			for (int i = 0; i < types.GetElementTypeCount(); i++)
			{
				// The last entry must be BPMNElement for every listed type, so each chain needs at
				// least one name; an empty array would throw at chain.Length - 1.
				string[] chain = spec.GetAllBaseElements(types.GetElementTypeAt(i));
				Assert.Equal("BPMNElement", chain[chain.Length - 1]);
			}
		}
	}
}
