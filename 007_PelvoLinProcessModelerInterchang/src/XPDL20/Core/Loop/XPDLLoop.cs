/*
 * Maps a BPMN activity's LoopType to the XPDL Loop element, which keeps its children in the order
 * LoopStandard, then LoopMultiInstance. Export keeps at most one of the two children. Import
 * infers the loop type from whichever child it finds.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Loop
{
	/// <summary>
	///  represent a element <Loop>.
	/// </summary>
	public class XPDLLoop : XPDLElement
	{
		public XPDLLoop(XPDLDocument document, bool isLoading) : base("Loop", document, isLoading)
		{
		}
		private static string[] LoopChildNameOrder = new string[] {"LoopStandard","LoopMultiInstance"};

		protected override string[] ChildNameOrder
		{
			get { return LoopChildNameOrder; }
		}

		/// <summary>
		///  update an object from existing ObjectModel object.
		/// </summary>
		public void Update(BPMNActivity bpmnActivity)
		{
			string loopType = bpmnActivity.GetAttributeByName("LoopType").GetStringAttributeValue();
			// The type is copied unchanged; any value other than "Standard" or "MultiInstance",
			// such as "None", removes both children.
			SetAttribute("LoopType", loopType);

			if (loopType == "Standard")
			{
				MakeOrGetLoopStandard().Update(bpmnActivity);
			}
			else
			{
				// Removing the child that does not match means a type change leaves no outdated
				// loop child behind.
				RemoveChildElement("LoopStandard");
			}

			if (loopType == "MultiInstance")
			{
				MakeOrGetLoopMultiInstance().Update(bpmnActivity);
			}
			else
			{
				RemoveChildElement("LoopMultiInstance");
			}
		}

		public XPDLLoopStandard MakeOrGetLoopStandard()
		{
			return (XPDLLoopStandard)this.MakeOrGet("LoopStandard");
		}

		public XPDLLoopMultiInstance MakeOrGetLoopMultiInstance()
		{
			return (XPDLLoopMultiInstance)this.MakeOrGet("LoopMultiInstance");
		}

		/// <summary>
		/// tries to import all existing information to the given {@link BPMNActivity}.
		/// </summary>
		public bool ImportTo(BPMNActivity bpmnActivity)
		{
			XPDLLoopStandard loopStandard = ((XPDLLoopStandard)GetChildElement("LoopStandard"));
			if (loopStandard != null)
			{
				// The type is set before the child imports its details into the activity.
				bpmnActivity.GetAttributeByName("LoopType").SetStringAttributeValue("Standard");
				loopStandard.ImportTo(bpmnActivity);
				return true;
			}

			XPDLLoopMultiInstance loopMultiInstance = ((XPDLLoopMultiInstance)GetChildElement("LoopMultiInstance"));
			if (loopMultiInstance != null)
			{
				bpmnActivity.GetAttributeByName("LoopType").SetStringAttributeValue("MultiInstance");
				loopMultiInstance.ImportTo(bpmnActivity);
				return true;
			}
			
			return false;
		}
	}
}
