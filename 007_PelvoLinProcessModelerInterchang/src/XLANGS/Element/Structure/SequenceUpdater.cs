/*
 * Builds an XLANGS sequence from analysed flow children in order and converts it back into a chain
 * of BPMN flow objects.
 */
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
    public class SequenceUpdater : StructureUpdater
    {
        public SequenceUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
        {
        }

        public void Update(FASequence faSequence)
        {
            // One child element is created per analysed child, in the order GetChildren returns
            // them.
            foreach(FAObject faChild in faSequence.GetChildren())
            {
                XlangsElement.CreateChild(faChild);
            }
        }


        public void ConvertInto(BPMNPool containingPool,
                                      BPMNSubProcess containingSubProcess,
                                      out BPMNFlowObject startFlowObject,
                                      out BPMNSequenceFlow outgoingSequenceFlow)
        {
            startFlowObject = null;
            BPMNSequenceFlow sequenceFlow = null;

            BPMNFlowObject flowObject;
            BPMNSequenceFlow outgoingConnectingObject;


            // Chaining example: children A, B and C returning flow objects fA, fB and fC and
            // outgoing flows sA, sB and sC give start fA, sA targeting fB, sB targeting fC, and
            // outgoing sC.
            foreach(XLANGSElement childElement in XlangsElement.GetChildElements())
            {
                childElement.ConvertInto(containingPool, containingSubProcess, out flowObject, out outgoingConnectingObject);

                // A child that yields no flow object is skipped and the pending flow is kept, so
                // the next converted child is linked to it; with no children both outputs are
                // null.
                if(flowObject != null)
                {
                    if(startFlowObject == null)
                    {
                        startFlowObject = flowObject;
                    }
                    else
                    {
                        if(sequenceFlow != null)
                        {
                            sequenceFlow.SetTarget(flowObject);
                        }
                    }
                    sequenceFlow = outgoingConnectingObject;
                }
            }

            outgoingSequenceFlow = sequenceFlow;
        }
    }
}
