/*
 * Maps a BPMN activity's standard-loop attributes to and from an XPDL LoopStandard element. The
 * four attributes are LoopCondition, LoopCounter, LoopMaximum and TestTime. Update writes them as
 * XML attributes and ImportTo reads them back, so the two methods must handle the same four names.
 * An unset LoopMaximum is written as a missing XML attribute, and a missing XML attribute clears
 * the value on import.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Loop
{
	public class XPDLLoopStandard : XPDLElement
	{
		// constructor ===========================================
		
		public XPDLLoopStandard(XPDLDocument document, bool isLoading) : base("LoopStandard", document, isLoading) {}
	
		// services ==============================================

		public void Update(BPMNActivity bpmnActivity)
		{
			// Only the expression body of LoopCondition is written to the XML attribute.
			SetAttribute("LoopCondition", SupportingTypeUtil.Instance.GetExpressionBody(bpmnActivity.GetAttributeByName("LoopCondition")));
			SetAttribute("LoopCounter",   bpmnActivity.GetAttributeByNameIfConditionsFulfilled("LoopCounter").GetIntAttributeValue().ToString());
			// Removing the XML attribute when there is no value means a maximum left over from an
			// earlier update does not stay behind.
			if (bpmnActivity.GetAttributeByName("LoopMaximum").GetAttributeValue() != null)
			{
				SetAttribute("LoopMaximum", bpmnActivity.GetAttributeByName("LoopMaximum").GetIntAttributeValue().ToString());
			}
			else
			{
				RemoveAttribute("LoopMaximum");
			}
			SetAttribute("TestTime",    bpmnActivity.GetAttributeByName("TestTime").GetStringAttributeValue());			
		}
		
		/// <summary>
		/// Always returns true, whatever values are read.
		/// </summary>
		public bool ImportTo(BPMNActivity bpmnActivity)
		{		
			SupportingTypeUtil.Instance.SetExpressionBody(
				bpmnActivity.GetAttributeByName("LoopCondition"),
				GetAttribute("LoopCondition"));
			bpmnActivity.GetAttributeByNameIfConditionsFulfilled("LoopCounter")
				.SetBasicTypeAttributeValue(GetAttribute("LoopCounter"));
			if (HasAttribute("LoopMaximum"))
			{
				bpmnActivity.GetAttributeByName("LoopMaximum")
					.SetBasicTypeAttributeValue(GetAttribute("LoopMaximum"));
			}
			else
			{
				// Clearing the value here is the reverse of RemoveAttribute in Update, so an
				// absent maximum stays absent across a round trip.
				bpmnActivity.GetAttributeByName("LoopMaximum").ClearAttributeValues();
			}
			bpmnActivity.GetAttributeByName("TestTime")
				.SetStringAttributeValue(GetAttribute("TestTime"));
			return true;
		}
	}
}
