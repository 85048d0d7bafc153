using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Elements
{
    /// <summary>
    /// This class will handle all module updates of the m document.
    /// </summary>
    public class ModuleUpdater : ElementUpdater
    {
        public ModuleUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
        {            
        }

        /// <summary>
        /// Ensures conversion from BPMN-DiagrmObject to the module element.
        /// </summary>
        public void Update()
        {
            // The module name always follows the diagram name, so renaming the diagram renames the
            // module.
            XlangsElement.NameProperty = XlangsDocument.DiagramName;
            UpdateParentLink();

            // The service declaration is reused if present and created under the process oid
            // otherwise, so repeated updates never duplicate it.
            XLANGSElement serviceDeclaration = XlangsElement.GetChildElement("ServiceDeclaration");

            if (serviceDeclaration == null)
            {
                serviceDeclaration = (XLANGSElement)XlangsElement.AppendChild(
                    new XLANGSElement("ServiceDeclaration", XlangsDocument.ProcessOid, XlangsDocument));
            }
            
            new ServiceDeclarationUpdater(serviceDeclaration).Update();
        }

        /// <summary>
        /// Ensures conversion from module element to its BPMN-DiagramObject.
        /// </summary>
        /// <param name="bpmnDiagram">The diagram to be changed.</param>
        /// <param name="xorMarkerVisible"></param>
        public void ConvertInto(BPMNDiagram bpmnDiagram, bool xorMarkerVisible)
        {
            // Id and name come from the module element. A missing service declaration leaves the
            // rest of the diagram unchanged.
            bpmnDiagram.GetAttributeByName("Id").SetStringAttributeValue(XlangsElement.OidAttr);
            bpmnDiagram.GetAttributeByName("Name").SetStringAttributeValue(XlangsElement.NameProperty);
           
            XLANGSElement serviceDeclaration = XlangsElement.GetChildElement("ServiceDeclaration");
            if (serviceDeclaration != null)
                new ServiceDeclarationUpdater(serviceDeclaration).ConvertInto(bpmnDiagram, xorMarkerVisible);
        }
    }
}
