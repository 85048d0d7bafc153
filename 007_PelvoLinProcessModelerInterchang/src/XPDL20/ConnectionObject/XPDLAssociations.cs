/*
 * Keeps an XPDL Associations element in step with the BPMN associations being exported, keyed by
 * external id. GetBpmnAssociations gathers associations from each pool, from each flow object in
 * the pool's process including nested children, from those elements' sequence flows, and from
 * message flows. Only the first association per external id is kept. Update then removes XPDL
 * associations that are not in that table but are drawn on one of the exported pages. After that
 * it creates or updates one Association child for each BPMN association.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using System.Collections;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject
{
    public class XPDLAssociations : XPDLElement
    {
        public XPDLAssociations(XPDLDocument document, Boolean isLoading)
            : base("Associations", document, isLoading)
        {
        }

        public void Update(Hashtable bpmnAssociations, List<PageInfo> pageInfoRegistry)
        {
            // remove all xpdl associations where one of their graphic infos belong to one of the page infos
            // and where their bpmnId is not contained in the list of associations to be exported
            XmlNodeList xpdlAssociations = GetAssociations();
            foreach (XPDLAssociation xpdlAssociation in xpdlAssociations)
            {
                // An XPDL association survives if its id is in the export table, or if none of its
                // graphics infos lies on an exported page. Associations drawn only on other pages
                // are left alone.
                if (!bpmnAssociations.Contains(xpdlAssociation.Id))
                {
                    foreach (GraphicsInfo graphicInfo in xpdlAssociation.PMGraphicsInfos)
                    {
                        if (pageInfoRegistry.Contains(graphicInfo.PageInfo))
                        {
                            RemoveChild(xpdlAssociation);
                            // Stops after the first matching page, so each association is removed
                            // at most once.
                            break;
                        }
                    }
                }
            }

            // update all bpmn associations to xpdl
            foreach (BPMNAssociation bpmnAssociation in bpmnAssociations.Values)
            {
                // The table key and the Association child id are both the BPMN external id, so an
                // existing element is reused and updated in place.
                MakeOrGetAssociation(bpmnAssociation.GetExternalId()).Update(bpmnAssociation);
            }
        }

        /// <summary>
        /// Duplicates are dropped by external id. An association reachable from both a flow object
        /// and its sequence flow is added only once.
        /// </summary>
        public static Hashtable GetBpmnAssociations(List<BPMNPool> bpmnPools, ICollection bpmnMessageFlows)
        {
            Hashtable bpmnAssociations = new Hashtable();

            foreach (BPMNPool bpmnPool in bpmnPools)
            {

                // add bpmn associations from pool, process and its child elements
                AddBpmnAssociations(bpmnPool, bpmnAssociations);
                foreach (BPMNElement bpmnElement in bpmnPool.GetProcess().GetGraphicalElementsIncludingChilds())
                {
                    if (bpmnElement is BPMNFlowObject)
                    {
                        AddBpmnAssociations(bpmnElement, bpmnAssociations);
                    }
                }
            }

            // add bpmn associations from message flows
            foreach (BPMNMessageFlow bpmnMessageFlow in bpmnMessageFlows)
            {
                AddBpmnAssociations(bpmnMessageFlow, bpmnAssociations);
            }

            return bpmnAssociations;
        }

        /// <summary>
        /// Adds the element's own associations, then the associations of each non-null sequence
        /// flow of the element. Existing keys are never overwritten, so the first association found
        /// for an id wins.
        /// </summary>
        private static void AddBpmnAssociations(BPMNElement bpmnElement, Hashtable bpmnAssociations)
        {
            foreach (BPMNAssociation bpmnAssociation in bpmnElement.GetAllAssociations())
            {
                if (!bpmnAssociations.Contains(bpmnAssociation.GetExternalId()))
                {
                    bpmnAssociations.Add(bpmnAssociation.GetExternalId(), bpmnAssociation);
                }
            }
            foreach (BPMNSequenceFlow bpmnSequenceFlow in bpmnElement.GetAllSequenceFlows())
            {
                if (bpmnSequenceFlow != null)
                {
                    foreach (BPMNAssociation bpmnAssociation in bpmnSequenceFlow.GetAllAssociations())
                    {
                        if (!bpmnAssociations.Contains(bpmnAssociation.GetExternalId()))
                        {
                            bpmnAssociations.Add(bpmnAssociation.GetExternalId(), bpmnAssociation);
                        }
                    }
                }
            }
        }

        public XmlNodeList GetAssociations()
        {
            return GetChildElements("Association");
        }

        /// <summary>
        /// If no Association child has this id, a new one is appended and returned.
        /// </summary>
        public XPDLAssociation MakeOrGetAssociation(String id)
        {
            if (GetChildElementById("Association", id) != null)
            {
                return (XPDLAssociation)GetChildElementById("Association", id);
            }
            else
            {
                return (XPDLAssociation)AppendChild(new XPDLAssociation(XpdlDocument, false));
            }
        }
    }
}
