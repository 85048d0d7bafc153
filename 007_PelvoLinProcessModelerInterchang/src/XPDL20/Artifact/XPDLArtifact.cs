/*
 * Maps an XPDL 2.0 "Artifact" element to and from BPMN data objects, text annotations and groups.
 * Update writes the common BPMN object data, the id, the name and the ArtifactType. It keeps only
 * the detail that fits the concrete type (a DataObject child, a TextAnnotation attribute or a
 * Group attribute), removes the others, and ends with the node graphics. ImportTo goes the other
 * way, but only when the stored and BPMN ArtifactType strings match. ConvertInto creates a BPMN
 * artifact chosen by the ArtifactType string and then imports into it.
 */
using System;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact
{
    //=========================================================================
    //  Class        - XPDLArtifact
    //  Project      - ProcessModeler
    //  Description  - XPDLArtifact Class of ProcessModeler
    //  Date Written - 2013/07/12
    //=========================================================================
    public class XPDLArtifact : XPDLBPMNObject, IGraphicsInfos
    {
        //=====================================================================
        // Constructor
        //=====================================================================
        public XPDLArtifact(XPDLDocument document, bool isLoading) 
          : base("Artifact", document, isLoading) { }

        #region Method : Child Names / Rank Order

        //---------------------------------------------------------------------
        // childNameOrder
        protected override string[] ChildNameOrder
        {
            get { return ArtifactChildOrder; }
        }
        private static string[] ArtifactChildOrder = { "Object", "DataObject", "NodeGraphicsInfo"};
        #endregion

        //=====================================================================
        // Method : Update()
        //=====================================================================
        //---------------------------------------------------------------------
        public void Update(BPMNArtifact bpmnArtifact)
        {
            UpdateBPMNObject(bpmnArtifact);
                        
            SetIdAndName(bpmnArtifact);

            // ArtifactType is copied verbatim from the BPMN attribute. ImportTo later compares
            // this same string with the BPMN artifact to decide whether to import the details.
            SetAttribute("ArtifactType", ((BPMNObject)bpmnArtifact).GetAttributeByName("ArtifactType").GetStringAttributeValue());

            // Update depends on concreate class
            if (bpmnArtifact is BPMNDataObject)
            {
                // Each type branch below also clears the other types' data, so an element reused
                // for a different kind of artifact keeps no stale DataObject, TextAnnotation or
                // Group.
                MakeOrGetDataObject().Update((BPMNDataObject)bpmnArtifact);
            }
            else
            {
                RemoveChildElementsByName("DataObject");
            }

            if (bpmnArtifact is BPMNTextAnnotation)
            {
                // A text annotation's text is its BPMN name, stored in the TextAnnotation
                // attribute; ImportTo writes it back to Name.
                SetAttribute("TextAnnotation", bpmnArtifact.GetName());
            }
            else
            {
                RemoveAttribute("TextAnnotation");
            }

            if (bpmnArtifact is BPMNGroup)
            {
                // Groups likewise store their name in the Group attribute, which ImportTo reads
                // back into Name.
                SetAttribute("Group", bpmnArtifact.GetName());
            }
            else
            {
                RemoveAttribute("Group");
            }
            // Node graphics are written last, from the artifact's shapes.
            MakeOrGetNodeGraphicsInfos().Update(bpmnArtifact.PMShapes);
        }

        // ---------------------------------------------------------------------
        public XPDLDataObject MakeOrGetDataObject()
        {
            return (XPDLDataObject)MakeOrGet("DataObject");
        }
        // ---------------------------------------------------------------------
        public XPDLNodeGraphicsInfos MakeOrGetNodeGraphicsInfos()
        {
            return (XPDLNodeGraphicsInfos)MakeOrGet("NodeGraphicsInfos");
        }
        // ---------------------------------------------------------------------
        #region Interface : IGraphicsInfos.PMGraphicsInfos
        public List<GraphicsInfo> PMGraphicsInfos
        {
            get
            {
                List<GraphicsInfo> graphicsInfos = new List<GraphicsInfo>();
                // A new list is built on each read from the PM entries of NodeGraphicsInfos, so
                // changing the returned list leaves the element as it was.
                foreach (XPDLNodeGraphicsInfo childElement in MakeOrGetNodeGraphicsInfos().PmNodeGraphicsInfos)
                {
                    graphicsInfos.Add(new GraphicsInfo2D(childElement.PageInfo, childElement.Location, childElement.Size));
                }
                return graphicsInfos;
            }
        }
        #endregion

        #region Interface : IGraphicsInfos.OtherGraphicsInfos
        public List<GraphicsInfo> OtherGraphicsInfos
        {
            get
            {
                List<GraphicsInfo> graphicsInfos = new List<GraphicsInfo>();
                foreach (XPDLNodeGraphicsInfo childElement in MakeOrGetNodeGraphicsInfos().OtherNodeGraphicsInfos)
                {
                    // Entries from other tools also carry their ToolId, which the PM list above
                    // leaves out.
                    graphicsInfos.Add(new GraphicsInfo2D(childElement.PageInfo, childElement.Location, childElement.Size, childElement.ToolId));
                }
                return graphicsInfos;
            }
        }
        #endregion

        //=====================================================================
        // Method : ImportTo()
        //=====================================================================
        //---------------------------------------------------------------------
        public bool ImportTo(BPMNArtifact bpmnArtifact)
        {
            // The shared BPMN object data is imported before the type check, so it is applied even
            // when the method then returns false.
            bool bSuccess = ImportBPMNObjectTo(bpmnArtifact);

            string xpdlArtifactType = GetAttribute("ArtifactType");
            string bpmnArtifactType = ((BPMNObject)bpmnArtifact).GetAttributeByName("ArtifactType").GetStringAttributeValue();
            // When the types differ, nothing type-specific is imported and false is returned,
            // whatever the base import reported.
            if (xpdlArtifactType == bpmnArtifactType)
            {
                // Import Concreate ElementDetail
                if (bpmnArtifact is BPMNDataObject)
                {
                    MakeOrGetDataObject().ImportTo((BPMNDataObject)bpmnArtifact);
                }
                else if (bpmnArtifact is BPMNTextAnnotation)
                {
                    ((BPMNObject)bpmnArtifact).GetAttributeByName("Name").SetStringAttributeValue(GetAttribute("TextAnnotation"));
                }
                else if (bpmnArtifact is BPMNGroup)
                {
                    ((BPMNObject)bpmnArtifact).GetAttributeByName("Name").SetStringAttributeValue(GetAttribute("Group"));
                }
                return bSuccess;
            }

            return false;
        }

        //---------------------------------------------------------------------
        public void ConvertInto(XPDLConverter xpdlConverter)
        {
            BPMNArtifact bpmnArtifact = null;

            string xpdlArtifactType = GetAttribute("ArtifactType");
            // Only "DataObject", "Annotation" and "Group" create an artifact. Any other
            // ArtifactType, or none, leaves bpmnArtifact null, and the method does nothing.
            if (xpdlArtifactType == "DataObject")
            {
                bpmnArtifact = BPMNElementFactory.GetInstance().CreateDataObject();
            }
            else if (xpdlArtifactType == "Annotation")
            {
                bpmnArtifact = BPMNElementFactory.GetInstance().CreateTextAnnotation();
            }
            else if (xpdlArtifactType == "Group")
            {
                bpmnArtifact = BPMNElementFactory.GetInstance().CreateGroup();
            }

            // A Direct Copy
            if (bpmnArtifact != null)
            {
                // The artifact goes to the converter whatever ImportTo returns, as long as one was
                // created.
                ImportTo(bpmnArtifact);
                xpdlConverter.UpdateConvertedBpmnElement(bpmnArtifact, this);
            }
        }
    }
}
