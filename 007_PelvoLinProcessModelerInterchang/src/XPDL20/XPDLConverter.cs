using System;
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;
using System.Collections;
using System.Linq;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
    /// <summary>
    /// Class contains all information, needed to convert a XPDL 2.0 process into a BPMN process.
    /// </summary>
    public class XPDLConverter : IGraphicsHints
    {
        /// <summary>
        /// The XPDL package.
        /// </summary>
        XPDLPackage xpdlPackage;

        /// <summary>
        /// The BPMN diagram.
        /// </summary>
        BPMNDiagram bpmnDiagram;

        /// <summary>
        /// The relation updater.
        /// </summary>
        XPDLRelationUpdater xpdlRelationUpdater;

        /// <summary>
        /// Indicates whether the XOR marker needs to be rendered visible..
        /// </summary>
        bool xorMarkerVisible;
                
        /// <summary>
        /// Process convert infos.
        /// </summary>
        Hashtable processConvertInfos = new Hashtable();

        /// <summary>
        /// XPDL to BPMN registry.
        /// </summary>
        Hashtable xpdlToBpmnRegistry = new Hashtable();

        /// <summary>
        /// BPMN to XPDL registry.
        /// </summary>
        Hashtable bpmnToXpdlRegistry = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the <see cref="XPDLConverter"/> class.
        /// </summary>
        /// <param name="xpdlPackage">XPDL package.</param>
        /// <param name="bpmnDiagram">BPMN diagram.</param>
        /// <param name="xorMarkerVisible">True, if BPMN xor markers are visible.</param>
        public XPDLConverter(XPDLPackage xpdlPackage, BPMNDiagram bpmnDiagram, bool xorMarkerVisible)
        {
            this.xpdlPackage = xpdlPackage;
            this.bpmnDiagram = bpmnDiagram;
            this.xpdlRelationUpdater = new XPDLRelationUpdater();
            this.xorMarkerVisible = xorMarkerVisible;
        }

        /// <summary>
        /// Gets the XPDL package.
        /// </summary>
        public XPDLPackage XpdlPackage
        {
            get { return this.xpdlPackage; }
        }

        /// <summary>
        /// Gets the BPMN diagram.
        /// </summary>
        /// <value>The BPMN diagram.</value>
        public BPMNDiagram BpmnDiagram
        {
            get { return this.bpmnDiagram; }
        }

        /// <summary>
        /// Gets the XPDL relation updater.
        /// </summary>
        public XPDLRelationUpdater XpdlRelationUpdater
        {
            get { return this.xpdlRelationUpdater; }
        }

        /// <summary>
        /// Gets a value indicating whether the XOR marker needs to be rendered visible.
        /// </summary>
        /// <value>True, if XOR marker is visible, otherwise false.</value>
        public bool XorMarkerVisible
        {
            get { return this.xorMarkerVisible; }
        }
        
        /// <summary>
        /// Triggers the BPMN elements to update the relations from attributes.
        /// </summary>
        public void UpdateRelations()
        {
            xpdlRelationUpdater.UpdateRelations(bpmnDiagram.ElementModel);
        }

        /// <summary>
        /// Determines whether the specified XPDL element is converted.
        /// </summary>
        /// <param name="xpdlElement">XPDL element.</param>
        /// <returns>True, if XPDL element is converted, otherwise false.</returns>
        public bool IsConverted(XPDLElement xpdlElement)
        {
            return GetBPMNObject(xpdlElement) != null;
        }

        /// <summary>
        /// Gets the BPMN object.
        /// </summary>
        /// <param name="xpdlElement">XPDL element.</param>
        /// <returns>BPMN object.</returns>
        public BPMNObject GetBPMNObject(XPDLElement xpdlElement)
        {
            if (xpdlToBpmnRegistry.Contains(xpdlElement))
            {
                return (BPMNObject)xpdlToBpmnRegistry[xpdlElement];
            }

            return null;
        }

        /// <summary>
        /// Gets the XPDL element.
        /// </summary>
        /// <param name="bpmnObject">BPMN object.</param>
        /// <returns>XPDL element.</returns>
        public XPDLElement GetXPDLElement(BPMNObject bpmnObject)
        {
            if (bpmnToXpdlRegistry.Contains(bpmnObject))
            {
                return (XPDLElement)bpmnToXpdlRegistry[bpmnObject];
            }

            return null;
        }

        /// <summary>
        /// Gets the process convert info for a given XPDL workflow process.
        /// </summary>
        /// <param name="xpdlWorkflowProcess">XPDL workflow process.</param>
        /// <returns>XPDL process convert info.</returns>
        public XPDLProcessConvertInfo GetProcessConvertInfo(XPDLWorkflowProcess xpdlWorkflowProcess)
        {
            if (processConvertInfos.Contains(xpdlWorkflowProcess))
            {
                return (XPDLProcessConvertInfo)processConvertInfos[xpdlWorkflowProcess];
            }

            return null;
        }

        /// <summary>
        /// Gets the BPMN process of a XPDL workflow process, with the specified XPDL id.
        /// </summary>
        /// <param name="xpdlWorkflowProcessId">Id of a XPDL workflow process.</param>
        /// <returns>BPMN process.</returns>
        public BPMNProcess GetProcess(string xpdlWorkflowProcessId)
        {
            foreach (XPDLWorkflowProcess xpdlWorkflowProcess in processConvertInfos.Keys)
            {
                if (xpdlWorkflowProcess.Id == xpdlWorkflowProcessId)
                {
                    return ((XPDLProcessConvertInfo)processConvertInfos[xpdlWorkflowProcess]).BpmnPool.GetProcess();
                }
            }

            return null;
        }
        
        /// <summary>
        /// Updates all ids.
        /// </summary>
        /// <param name="bpmnObject">BPMN object.</param>
        /// <param name="xpdlId">XPDL id.</param>
        private void UpdateId(BPMNObject bpmnObject, string xpdlId)
        {
            try
            {
                // The Guid constructor throws on an id that is not in a GUID format; the empty
                // catch then keeps the generated Id. Whether or not that succeeds, the external id
                // below is still set.
                Guid bpmnGuid = new Guid(xpdlId);
                // The XPDL guid is taken over as the diagram Id only when no element has it yet,
                // so diagram ids stay unique.
                if (bpmnDiagram.ElementModel.GetElementById(bpmnGuid.ToString()) == null)
                {
                    bpmnObject.GetAttributeByName("Id").SetStringAttributeValue(bpmnGuid.ToString());
                }
            }
            catch
            { }
            // If another element already owns this external id, the new object keeps none, so only
            // the first converted element is found by that id.
            if (bpmnDiagram.ElementModel.GetElementByExternalId(xpdlId) == null)
            {
                bpmnObject.SetExternalId(xpdlId);
            }
        }

        /// <summary>
        /// Updates the generically converted BPMN object.
        /// </summary>
        /// <param name="bpmnObject">BPMN object.</param>
        /// <param name="xpdlElement">XPDL element.</param>
        public void UpdateConvertedBpmnObject(BPMNObject bpmnObject, XPDLElement xpdlElement)
        {
            if (xpdlElement != null)
            {
                // For BPMN-typed XPDL elements the id of the nested Object child is used instead
                // of the element's own id.
                if (xpdlElement is XPDLBPMNObject && xpdlElement.HasChildElement("Object"))
                {
                    UpdateId(bpmnObject, xpdlElement.GetChildElement("Object").Id);
                }
                else
                {
                    UpdateId(bpmnObject, xpdlElement.Id);
                }
                
                // Both registries are written together so GetBPMNObject and GetXPDLElement stay
                // inverse lookups. A repeated conversion of the same element overwrites the
                // earlier mapping.
                xpdlToBpmnRegistry[xpdlElement] = bpmnObject;
                bpmnToXpdlRegistry[bpmnObject] = xpdlElement;
            }

            // Only elements join the element model. Other BPMN objects are registered in the
            // lookup tables but are not added to the diagram.
            if (bpmnObject is BPMNElement)
            {
                bpmnDiagram.ElementModel.AddElement((BPMNElement)bpmnObject);
            }
        }

        /// <summary>
        /// Updates the generically converted BPMN element.
        /// </summary>
        /// <param name="bpmnElement">BPMN element.</param>
        /// <param name="xpdlElement">XPDL element.</param>
        public void UpdateConvertedBpmnElement(BPMNElement bpmnElement, XPDLElement xpdlElement)
        {
            UpdateConvertedBpmnObject(bpmnElement, xpdlElement);
        }

        /// <summary>
        /// Updates the generically converted BPMN element of a XPDL element.
        /// </summary>
        /// <param name="bpmnPool">BPMN pool.</param>
        /// <param name="bpmnSubProcess">BPMN sub process.</param>
        /// <param name="bpmnElement">BPMN element.</param>
        /// <param name="xpdlElement">XPDL element.</param>
        public void UpdateConvertedBpmnElement(BPMNPool bpmnPool, BPMNSubProcess bpmnSubProcess, BPMNElement bpmnElement, XPDLElement xpdlElement)
        {
            this.UpdateConvertedBpmnElement(bpmnElement, xpdlElement);
            
            // An element inside a subprocess is attached there; otherwise it goes to the pool's
            // process. Flow objects always record the pool, even inside a subprocess.
            if (bpmnSubProcess != null)
            {
                bpmnSubProcess.AddGraphicalElement(bpmnElement);
            }
            else
            {
                bpmnPool.GetProcess().AddGraphicalElement(bpmnElement);
            }

            if (bpmnElement is BPMNFlowObject)
            {
                ((BPMNFlowObject)bpmnElement).SetPool(bpmnPool);
            }
        }

        #region IGraphicsHints Members

        /// <summary>
        /// Gets the graphics infos of an object.
        /// </summary>
        /// <param name="bpmnElement">BPMN element.</param>
        /// <returns>List of graphics infos.</returns>
        public List<GraphicsInfo> GetPMGraphicsInfos(BPMNElement bpmnElement)
        {

            XmlNode xpdlElement = GetXPDLElement(bpmnElement);
            // Walks up the XML ancestors to the nearest node that carries graphics infos, so an
            // element without its own layout inherits that of its container.
            while (xpdlElement != null)
            {
                if (xpdlElement is IGraphicsInfos)
                {
                    return ((IGraphicsInfos)xpdlElement).PMGraphicsInfos;
                }
                xpdlElement = xpdlElement.ParentNode;
            }

            // An element with no mapping or no layout ancestor gets a new empty list, never null.
            return new List<GraphicsInfo>();
        }

        /// <summary>
        /// Gets the other graphics infos.
        /// </summary>
        /// <param name="bpmnElement">BPMN element.</param>
        /// <returns>List of graphics infos.</returns>
        public List<GraphicsInfo> GetOtherGraphicsInfos(BPMNElement bpmnElement)
        {

            XmlNode xpdlElement = GetXPDLElement(bpmnElement);
            while (xpdlElement != null)
            {
                if (xpdlElement is IGraphicsInfos)
                {
                    return ((IGraphicsInfos)xpdlElement).OtherGraphicsInfos;
                }
                xpdlElement = xpdlElement.ParentNode;
            }

            return new List<GraphicsInfo>();
        }

        #endregion
    }
}
