/*
 * Rebuilds a service declaration from the current process and converts one back into a BPMN
 * diagram. Update renames the element and relinks its parent. It then discards any existing
 * ServiceBody and builds a fresh one. ConvertInto copies the name and oid onto the diagram's
 * invisible pool and its process, converts the body, and optionally turns on XOR markers. It then
 * links compensation events to their target activities. That linking must run last, because it
 * scans the BPMN elements the body conversion created.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using System.Xml;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Elements
{
    /// <summary>
    /// Updater of the ServiceDeclaration element
    /// </summary>
    public class ServiceDeclarationUpdater : ElementUpdater
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xlangsElement">The xlangs element</param>
        public ServiceDeclarationUpdater(XLANGSElement xlangsElement) : base(xlangsElement) { }

        /// <summary>
        /// Updates this element
        /// </summary>
        public void Update() 
        {
            // The name always comes from the document's process name, so any earlier name is
            // overwritten.
            this.XlangsElement.NameProperty = XlangsDocument.ProcessName;

            this.UpdateParentLink();

            // The old body is removed before a new one is appended, so repeated updates never
            // leave two ServiceBody children.
            XlangsElement.RemoveChild("ServiceBody");                        
            
            // The body's GUID is derived from the process oid. The ServiceBodyUpdater then fills
            // the new body.
            new ServiceBodyUpdater((XLANGSElement)XlangsElement.AppendChild(
                new XLANGSElement("ServiceBody", this.XlangsDocument.GetDerivedGuid(this.XlangsDocument.ProcessOid),
                XlangsDocument))).Update();            
        }

        /// <summary>
        /// Converts this element into a BPMN diagram
        /// </summary>
        /// <param name="bpmnDiagram">The BPMN diagram</param>
        /// <param name="xorMarkerVisible">True if the XOR Marker is visible, false otherwise</param>
        public void ConvertInto(BPMNDiagram bpmnDiagram, bool xorMarkerVisible)
        {
            // Update pool's name, ID and process's name, ID
            bpmnDiagram.GetInvisiblePool().GetAttributeByName("Name").SetStringAttributeValue(
                this.XlangsElement.NameProperty);
            // The declaration's oid becomes the BPMN process id, while its name goes to both the
            // pool and the process.
            bpmnDiagram.GetInvisiblePool().GetProcess().GetAttributeByName("Id").SetStringAttributeValue(
                this.XlangsElement.OidAttr);
            bpmnDiagram.GetInvisiblePool().GetProcess().GetAttributeByName("Name").SetStringAttributeValue(
                this.XlangsElement.NameProperty);
            
            XLANGSElement serviceBody = this.XlangsElement.GetChildElement("ServiceBody");
            // A declaration without a body still yields a named pool and process with no content.
            if (serviceBody != null)
            {
                new ServiceBodyUpdater(serviceBody).ConvertInto(bpmnDiagram);
            }

            // XOR markers are switched on across the diagram only when the caller asks for them.
            if (xorMarkerVisible == true)
            {
                ImplementationUtil.Instance.SetXORMarkerVisibility(bpmnDiagram);   
            }

            // This runs after the body conversion, because it resolves references among the BPMN
            // elements that conversion produced.
            this.UpdateCompensationActivities(bpmnDiagram);
        }

        /// <summary>
        /// Sets the target activity of compensation events. The event's XLANGS counterpart names a
        /// transaction in its Invokee property. The transaction's enclosing Scope oid is then used
        /// to find the BPMN activity.
        /// </summary>
        private void UpdateCompensationActivities(BPMNDiagram bpmnDiagram)
        {
            // Every long-running-transaction element under this declaration is collected once and
            // searched for each event.
            XmlNodeList scopes = this.XlangsElement.SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Element", "om") +
                        "[@Type='LongRunningTransaction']", this.XlangsElement.XlangsDocument.XlangsNamespaceManager);

            // find end event bpmn with missing activity attributes.
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
                // The candidates are compensation intermediate events that have no target yet, and
                // every compensation end event.
                if ((bpmnElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnElement).IsEventTypeCompensation &&
                    ((BPMNIntermediateEvent)bpmnElement).HasTarget() == false) ||
                    (bpmnElement is BPMNEndEvent && ((BPMNEvent)bpmnElement).IsEventTypeCompensation))
                {
                    // The XLANGS element is found by the BPMN event's external id, which links the
                    // two models.
                    XLANGSElement thrownEvent = this.XlangsDocument.GetElementByOid(bpmnElement.GetExternalId());

                    if (thrownEvent.HasProperty("Invokee"))
                    {
                        string invokeeRef = thrownEvent.GetProperty("Invokee").ValueAttr;
                        // An empty or null Invokee means no transaction is named, so the event is
                        // left unchanged.
                        if (invokeeRef != null && invokeeRef != string.Empty)
                        {
                            foreach (XmlNode node in scopes)
                            {
                                // A transaction matches only if its name equals the Invokee value
                                // and its parent is a Scope element. The loop does not stop at a
                                // match, so the last matching transaction wins.
                                if (node is XLANGSElement && ((XLANGSElement)node).NameProperty == invokeeRef && 
                                     node.ParentNode is XLANGSElement && ((XLANGSElement)node.ParentNode).TypeAttr == 
                                        "Scope")
                                {
                                    // The scope's oid is used as the BPMN id, so the activity
                                    // converted from that scope becomes the target. For example,
                                    // Invokee "TxA" finds transaction TxA, then its parent Scope's
                                    // oid, then that activity.
                                    BPMNElement bpmnTargetElement = bpmnDiagram.ElementModel.GetElementById(
                                            ((XLANGSElement)node.ParentNode).OidAttr);
                                    // A target that is not an activity is ignored. The cast
                                    // depends on which event kind matched.
                                    if (bpmnTargetElement is BPMNActivity && bpmnElement is BPMNIntermediateEvent)
                                    {
                                        ((BPMNIntermediateEvent)bpmnElement).SetActivity((BPMNActivity)bpmnTargetElement);
                                    }
                                    else if (bpmnTargetElement is BPMNActivity && bpmnElement is BPMNEndEvent)
                                    {
                                        ((BPMNEndEvent)bpmnElement).SetActivity((BPMNActivity)bpmnTargetElement);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
