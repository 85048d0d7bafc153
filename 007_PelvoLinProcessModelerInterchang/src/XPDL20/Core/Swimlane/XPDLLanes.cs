using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane
{
	/// <summary>
	/// The Lanes element of a Pool: one Lane for every lane of the BPMN pool, nested lanes
	/// included (they name their parent lane), matched by external id.
	/// </summary>
	public class XPDLLanes : XPDLElement
	{
		public XPDLLanes(XPDLDocument document, bool isLoading)
			: base(XPDLConstants.ELEMENT_LANES, document, isLoading)
		{
		}

		/// <summary>
		/// Lanes are only added or updated here, never removed, as the pools of XPDLPools are.
		/// </summary>
		public void Update(BPMNPool bpmnPool)
		{
			foreach (BPMNLane bpmnLane in bpmnPool.GetLanes())
			{
				Update(bpmnLane);
			}
		}

		private void Update(BPMNLane bpmnLane)
		{
			GetOrMakeLane(bpmnLane.GetExternalId()).Update(bpmnLane);
			foreach (BPMNLane childLane in bpmnLane.GetLanes())
			{
				Update(childLane);
			}
		}

		private XPDLLane GetOrMakeLane(string id)
		{
			// A new lane gets its id from its Update call.
			XPDLLane lane = (XPDLLane)GetChildElementById(XPDLConstants.ELEMENT_LANE, id);
			if (lane == null)
			{
				lane = (XPDLLane)AppendChild(new XPDLLane(XpdlDocument, false));
			}
			return lane;
		}

		public XmlNodeList GetLanes()
		{
			return GetChildElements(XPDLConstants.ELEMENT_LANE);
		}

		/// <summary>
		/// Converts every lane into a lane of the pool, then links each to its parent lane (which
		/// must exist by then).
		/// </summary>
		public void ConvertInto(XPDLConverter converter, BPMNPool bpmnPool)
		{
			foreach (XPDLLane xpdlLane in GetLanes())
			{
				xpdlLane.ConvertInto(converter, bpmnPool);
			}
			foreach (XPDLLane xpdlLane in GetLanes())
			{
				xpdlLane.ConvertParentLaneAttribute(converter);
			}
		}
	}
}
