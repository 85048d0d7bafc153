/*
 * Keeps the MessageFlows XPDL element in step with the message flows of a BPMN model.
 * GetBpmnMessageFlows first gathers, keyed by external id, each flow whose source and target are
 * both a pool or a flow object of the given pools. Update takes that table and removes XPDL
 * message flows that are missing from it and have graphics on one of the given pages. It then
 * creates or updates one MessageFlow child for each entry in the table.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject
{
	public class XPDLMessageFlows : XPDLElement
	{
		public XPDLMessageFlows(XPDLDocument document, bool isLoading) : base("MessageFlows", document, isLoading) { }

		/// <summary>
		/// bpmnMessageFlows must map external ids to BPMNMessageFlow values, or the cast in the
		/// final loop throws. A flow missing from the table survives if none of its graphics lies
		/// on a listed page, so an update of some pages leaves flows drawn only on other pages in
		/// place.
		/// </summary>
		public void Update(Hashtable bpmnMessageFlows, List<PageInfo> pageInfoRegistry)
		{
			// remove all messageflows which have no more graphical elemnt.
			List<XPDLMessageFlow> xpdlMessageFlows = new List<XPDLMessageFlow>();
			foreach (XPDLMessageFlow xpdlMessageFlow in GetMessageFlows())
			{
				xpdlMessageFlows.Add(xpdlMessageFlow);
			}
			foreach (XPDLMessageFlow xpdlMessageFlow in xpdlMessageFlows) 
			{
				// The loop runs over a copy of the child list, so removing a child here does not
				// affect the iteration.
				if (!bpmnMessageFlows.Contains(xpdlMessageFlow.Id)) 
				{
					// remove messageflow which elements are present in actual page
					foreach (GraphicsInfo graphicsInfo in xpdlMessageFlow.PMGraphicsInfos)
					{
						// A flow with no graphics info has nothing to match and is never removed
						// here.
						if (pageInfoRegistry.Contains(graphicsInfo.PageInfo))
						{
							RemoveChild(xpdlMessageFlow);
							// Stops after the first match so the child is removed only once.
							break;
						}
					}
				}
			}

			// add or update message flows
			foreach (BPMNMessageFlow bpmnMessageFlow in bpmnMessageFlows.Values) 
			{
				// When no child has this id yet, a new MessageFlow is appended and Update receives
				// the flow.
				MakeOrGetMessageFlow(bpmnMessageFlow.GetExternalId()).Update(bpmnMessageFlow);
			}
		}

		/// <summary>
		/// Uses a Hashtable as a set with null values. Hashtable.Add throws ArgumentException if
		/// the same pool or element is added twice, for example when an element appears under two
		/// pools.
		/// </summary>
		public static Hashtable GetBpmnMessageFlows(List<BPMNPool> bpmnPools)
		{
			Hashtable bpmnMessageFlows = new Hashtable();

			Hashtable sourceAndTargetRegistry = new Hashtable();
			foreach (BPMNPool bpmnPool in bpmnPools) 
			{
				sourceAndTargetRegistry.Add(bpmnPool, null);
				foreach (BPMNElement bpmnElement in bpmnPool.GetProcess().GetGraphicalElementsIncludingChilds()) 
				{
					if (bpmnElement is BPMNFlowObject)
					{
						sourceAndTargetRegistry.Add(bpmnElement, null);
					}
				}
			}

			// A flow between two registered elements is seen twice, once as the source's outgoing
			// flow and once as the target's incoming flow.
			foreach (BPMNElement bpmnElement in sourceAndTargetRegistry.Keys)
			{
				AddBpmnMessageFlows(bpmnElement, bpmnMessageFlows, sourceAndTargetRegistry);
			}

			return bpmnMessageFlows;
		}

		private static void AddBpmnMessageFlows(BPMNElement bpmnElement, Hashtable bpmnMessageFlows, Hashtable sourceAndTargetRegistry)
		{
			AddBpmnMessageFlows(bpmnElement.GetIncomingMessageFlows(), bpmnMessageFlows, sourceAndTargetRegistry);
			AddBpmnMessageFlows(bpmnElement.GetOutgoingMessageFlows(), bpmnMessageFlows, sourceAndTargetRegistry);
		}

		private static void AddBpmnMessageFlows(ICollection bpmnMessageFlows, Hashtable bpmnMessageFlowRegistry, Hashtable sourceAndTargetRegistry)
		{
			foreach (BPMNMessageFlow bpmnMessageFlow in bpmnMessageFlows) 
			{
				// The Contains check on the id prevents the second sighting from throwing on Add.
				// A flow with a missing end, or an end outside the given pools, is left out.
				if (!bpmnMessageFlowRegistry.Contains(bpmnMessageFlow.GetExternalId()) && bpmnMessageFlow.GetSource() != null && sourceAndTargetRegistry.Contains(bpmnMessageFlow.GetSource()) && bpmnMessageFlow.GetTarget() != null && sourceAndTargetRegistry.Contains(bpmnMessageFlow.GetTarget())) 
				{
					bpmnMessageFlowRegistry.Add(bpmnMessageFlow.GetExternalId(), bpmnMessageFlow);
				}
			}
		}

		public XmlNodeList GetMessageFlows()
		{
			return GetChildElements("MessageFlow");
		}

		public XPDLMessageFlow MakeOrGetMessageFlow(string id)
		{
			if (GetChildElementById("MessageFlow", id) != null)
			{
				return (XPDLMessageFlow)GetChildElementById("MessageFlow", id);
			}
			return (XPDLMessageFlow)AppendChild(new XPDLMessageFlow(XpdlDocument, false));
		}
	}
}
