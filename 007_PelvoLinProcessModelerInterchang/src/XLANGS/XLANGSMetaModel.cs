/*
 * Represents the root MetaModel element of an XLANGS document. Update writes fixed attributes,
 * makes sure a Module child exists and hands it to ModuleUpdater. The ServiceDeclaration and
 * ServiceBody properties walk from Module down to those children, and ConvertInto passes Module to
 * ModuleUpdater for conversion into a BPMN diagram.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
    public class XLANGSMetaModel : XLANGSXmlElement
    {
        #region Methods

        public static XLANGSMetaModel CreateElement(XLANGSDocument xlangsDocument, bool isLoading)
        {
            return new XLANGSMetaModel(xlangsDocument, isLoading);
        }


        public XLANGSMetaModel(XLANGSDocument document, bool isLoading)
            : base("MetaModel", document, isLoading)
        {
        }


        public void Update()
        {
            // The version attributes are overwritten on every call. Core and ScheduleModel, below,
            // are set only when absent, so values from a loaded file stay.
            SetAttribute("MajorVersion", "1");
            SetAttribute("MinorVersion", "3");

            if(!HasAttribute("Core"))
            {
                SetAttribute("Core", "2b131234-7959-458d-834f-2dc0769ce683");
            }

            if(!HasAttribute("ScheduleModel"))
            {
                SetAttribute("ScheduleModel", "66366196-361d-448d-976f-cab5e87496d2");
            }

            SetAttribute("xmlns:om", "http://schemas.microsoft.com/BizTalk/2003/DesignerData");

            XLANGSElement module = GetChildElement("Module");
            if(module == null)
            {
                // A new Module takes the document's DiagramOid and is appended before
                // ModuleUpdater runs, so the updater always receives a Module.
                module = (XLANGSElement)AppendChild(new XLANGSElement("Module", XlangsDocument.DiagramOid, XlangsDocument));
            }
            new ModuleUpdater(module).Update();
        }


        public XLANGSElement ServiceDeclaration
        {
            get
            {
                XLANGSElement module = GetChildElement("Module");
                // Returns null when Module is missing; ServiceBody likewise returns null when any
                // level from Module down to ServiceBody is missing.
                if(module != null)
                {
                    return module.GetChildElement("ServiceDeclaration");
                }
                return null;
            }
        }


        public XLANGSElement ServiceBody
        {
            get
            {
                XLANGSElement serviceDeclaration = ServiceDeclaration;
                if(serviceDeclaration != null)
                {
                    return serviceDeclaration.GetChildElement("ServiceBody");
                }
                return null;
            }
        }


        public void ConvertInto(BPMNDiagram bpmnDiagram,bool xorMarkerVisible)
        {
            XLANGSElement module = GetChildElement("Module");

            // Without a Module nothing is converted and the diagram is left as it was.
            if(module != null)
            {
                new ModuleUpdater(module).ConvertInto(bpmnDiagram,xorMarkerVisible);
            }
        }

        #endregion Methods
    }
}
