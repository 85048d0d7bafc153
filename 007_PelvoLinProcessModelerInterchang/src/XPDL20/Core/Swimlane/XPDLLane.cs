using System;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane
{
    /// <summary>
    /// The XPDL dom imlementation of the Lane element 
    /// </summary>	
    public class XPDLLane : XPDLBPMNObject, IGraphicsInfos
    {
        /// <summary>
        /// Prevent instantiation without specifying the XPDLDocument.
        /// </summary>
        /// <param name="document">XPDLDocument node</param>
        /// <param name="isLoading">True if loading from a file, false if instanciating a new element</param>
        public XPDLLane(XPDLDocument document, bool isLoading) : base(XPDLConstants.ELEMENT_LANE, document, isLoading) { }

        /// <summary>
        /// Child elements are written in this order: the Object element first, then
        /// NodeGraphicsInfos.
        /// </summary>
        private static string[] LaneChildNameOrder = new string[] { XPDLConstants.ELEMENT_OBJECT, IGraphicsInfos_Fields.NodeGraphicsInfos };

        /// <summary>
        /// The base class reads this order when it places child elements, so a new child name has
        /// to be added to LaneChildNameOrder.
        /// </summary>
        protected override string[] ChildNameOrder
        {
            get { return LaneChildNameOrder; }
        }

        /// <summary>
        /// Update this XPDLLane element
        /// </summary>
        /// <param name="bpmnLane">BPMNLane</param>
        public void Update(BPMNLane bpmnLane)
        {
            // The common BPMN object attributes are written first, and the lane-specific
            // attributes are added on top of them.
            base.UpdateBPMNObject(bpmnLane);

            //Lane Attributes
            if (bpmnLane.GetParentLane() != null)
            {
                // The parent lane is referenced by its external id, not held as a nested element,
                // so that lane has to be written under the same id.
                this.SetAttribute(XPDLConstants.ATTRIBUTE_PARENT_LANE, bpmnLane.GetParentLane().GetExternalId());
            }
            else
            {
                // The attribute is removed when there is no parent lane, so a value left from an
                // earlier update does not stay in the file.
                this.RemoveAttribute(XPDLConstants.ATTRIBUTE_PARENT_LANE);
            }
            if (bpmnLane.GetParentPool() != null)
            {
                // The parent pool is also referenced by external id, and it is removed below when
                // there is none.
                this.SetAttribute(XPDLConstants.ATTRIBUTE_PARENT_POOL, bpmnLane.GetParentPool().GetExternalId());
            }
            else
            {
                this.RemoveAttribute(XPDLConstants.ATTRIBUTE_PARENT_POOL);
            }

            //Graphic Information						
            this.MakeOrGetNodeGraphicsInfos().Update(bpmnLane.PMShapes);
        }		

        /// <summary>
        /// Gets the graphics information if exists
        /// </summary>
        /// <returns>XPDLNodeGraphicsInfos</returns>
        public XPDLNodeGraphicsInfos MakeOrGetNodeGraphicsInfos()
        {
            // MakeOrGet creates the NodeGraphicsInfos child when it is missing, so calling this
            // getter can add an element to the document.
            return (XPDLNodeGraphicsInfos)this.MakeOrGet(IGraphicsInfos_Fields.NodeGraphicsInfos);
        }

        /// <summary>
        /// Gets the graphics information
        /// </summary>
        /// <returns>GraphicsInfo array</returns>
        public List<GraphicsInfo> PMGraphicsInfos
        {
            get
            {
                // The default is horizontal when the lane does not sit under a Lanes element
                // inside a Pool, for example a lane that has not been attached yet.
                bool horizontalDescription = true;
                if (ParentNode is XPDLLanes && ParentNode.ParentNode is XPDLPool)
                {
                    horizontalDescription = ((XPDLPool)ParentNode.ParentNode).HorizontalDescription;
                }

                List<GraphicsInfo> retVal = new List<GraphicsInfo>();
                // This returns one swimlane graphics info for each node graphics info entry of
                // this modeler, and an empty list when there is none.
                foreach (XPDLNodeGraphicsInfo graphicsInfo in MakeOrGetNodeGraphicsInfos().PmNodeGraphicsInfos)
                {
                    retVal.Add(new GraphicsInfoSwimlane(graphicsInfo.PageInfo, graphicsInfo.Location,
                        graphicsInfo.Size, horizontalDescription));
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets the graphics information
        /// </summary>
        /// <returns>GraphicsInfo array</returns>
        public List<GraphicsInfo> OtherGraphicsInfos
        {
            get
            {
                // The orientation rule is the same as in PMGraphicsInfos: it comes from the owning
                // pool and falls back to horizontal.
                bool horizontalDescription = true;
                if (ParentNode is XPDLLanes && ParentNode.ParentNode is XPDLPool)
                {
                    horizontalDescription = ((XPDLPool)ParentNode.ParentNode).HorizontalDescription;
                }

                List<GraphicsInfo> retVal = new List<GraphicsInfo>();
                // Entries written by other tools keep their ToolId, so they can be told apart from
                // this modeler's own geometry.
                foreach (XPDLNodeGraphicsInfo graphicsInfo in MakeOrGetNodeGraphicsInfos().OtherNodeGraphicsInfos)
                {
                    retVal.Add(new GraphicsInfoSwimlane(graphicsInfo.PageInfo, graphicsInfo.Location,
                        graphicsInfo.Size, horizontalDescription, graphicsInfo.ToolId));
                }
                return retVal;
            }
        }

        /// <summary>
        /// Imports the lane element info into the BPMNLane object
        /// </summary>
        /// <param name="bpmnLane">BPMNLane</param>
        /// <returns>True if imports was ok</returns>
        public bool ImportTo(BPMNLane bpmnLane)
        {
            // Only the common BPMN object data is imported here. Parent links are set later by
            // ConvertInto and ConvertParentLaneAttribute.
            bool retVal = base.ImportBPMNObjectTo(bpmnLane);

            return retVal;
        }

        /// <summary>
        /// Convert XPDLLane into BPMNLane
        /// </summary>
        /// <param name="converter">Converter</param>
        /// <param name="bpmnPool">BPMNPool</param>
        public void ConvertInto(XPDLConverter converter, BPMNPool bpmnPool)
        {
            BPMNLane bpmnLane = BPMNElementFactory.GetInstance().CreateLane();
            // The converter records the mapping between the XPDL and BPMN objects before anything
            // else, because ConvertParentLaneAttribute looks lanes up through
            // converter.GetBPMNObject.
            converter.UpdateConvertedBpmnObject(bpmnLane, this);
            this.ImportTo(bpmnLane);

            // The lane is added to the pool and then given its back-reference, so both directions
            // of the link are set.
            bpmnPool.AddLane(bpmnLane);
            bpmnLane.SetParentPool(bpmnPool);
        }

        /// <summary>
        /// Converts all document model the ParentLane XPDL attribute of this XPDL lane into a BPMNLane
        /// </summary>
        /// <param name="converter">The converter</param>
        public void ConvertParentLaneAttribute(XPDLConverter converter)
        {
            //Lane Attributes
            if (this.HasAttribute(XPDLConstants.ATTRIBUTE_PARENT_LANE))
            {
                // The parent is looked up among the lanes of the same pool (the Lanes element
                // that holds this lane). In every other position the ParentLane attribute is
                // ignored.
                if (this.ParentNode is XPDLLanes)
                {
                    XPDLLane parentLane = (XPDLLane)((XPDLLanes) this.ParentNode).GetChildElementById(XPDLConstants.ELEMENT_LANE, 
                        GetAttribute(XPDLConstants.ATTRIBUTE_PARENT_LANE));                    
                    // This call must run after every lane has been converted. If the referenced
                    // lane is missing or was not mapped to a BPMNLane, nothing is set.
                    if (parentLane != null && 
                            converter.GetBPMNObject(this) is BPMNLane && converter.GetBPMNObject(parentLane) is BPMNLane)
                    {
                        ((BPMNLane)converter.GetBPMNObject(this)).SetParentLane(
                            ((BPMNLane)converter.GetBPMNObject(parentLane)));
                    }
                }
            }
        }
    }
}
