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

			// The extended type includes the attributes of its base types, as the inherited
			// attributes below show.
			SpecElementType task = spec.GetExtendedElementType(Constants.BPMN_TASK);

			SpecAttribute taskType = task.GetAttribute(Constants.BPMN_TASK_TASKTYPE);
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE_NONE, taskType.GetDefaultValue().Value);
			// The attribute has nine allowed values, and they keep the spec's order: Service comes
			// first, not the default None.
			Assert.Equal(9, taskType.GetAllowedValueCount());
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE_SERVICE, taskType.GetAllowedValueAt(0).GetValue().Value);

			// Inherited from Activity, fixed to Task by the base condition.
			SpecAttribute activityType = task.GetAttribute(Constants.BPMN_ACTIVITY_ACTIVITYTYPE);
			Assert.Equal(Constants.BPMN_ACTIVITY_ACTIVITYTYPE_TASK, activityType.GetDefaultValue().Value);
			Assert.Equal(1, activityType.GetAllowedValueCount());

			// Inherited from BPMNElement, two levels up.
			SpecAttribute id = task.GetAttribute(Constants.BPMN_BPMNELEMENT_ID);
			Assert.Equal(1, id.GetCardinality().getMin());
			Assert.Equal(1, id.GetCardinality().getMax());

			// This message reference applies only while the task type is Service, as its condition
			// states.
			SpecAttribute inMessage = task.GetAttribute(Constants.BPMN_TASK_INMESSAGEREF_SERVICE);
			Assert.Equal(Constants.BPMN_MESSAGE, inMessage.GetTypeRefName().Value);
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE, inMessage.GetCondition().GetAttributeName().Value);
			Assert.Equal(Constants.BPMN_TASK_TASKTYPE_SERVICE, inMessage.GetCondition().GetAttributeValue().Value);
			Assert.Equal(BPMNType.SupportingType, spec.GetBPMNType(inMessage.GetTypeRefName().Value));
		}

		[Fact]
		public void EveryElementTypeWithABaseResolvesItsBaseChain()
		{
			SpecBpmn spec = new BPMNSpecificationDoc().LoadFromBPMN11();
			SpecTypes types = spec.GetTypes();

			for (int i = 0; i < types.GetElementTypeCount(); i++)
			{
				string[] chain = spec.GetAllBaseElements(types.GetElementTypeAt(i));
				// Every chain must end at BPMNElement; an empty chain would throw
				// IndexOutOfRangeException here.
				Assert.Equal("BPMNElement", chain[chain.Length - 1]);
			}
		}
	}
}
