/*
 * Builds an XPDL Application that carries the BPMN element's id and name plus a Carnot application
 * stored in its Carnot extension.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;

    public class XPDLApplication : XPDLElement
    {
        public XPDLApplication(XPDLDocument document, bool isLoading)
            : base("Application", document, isLoading)
        {
        }

        public void Update(BPMNElement element)
        {
            this.SetIdAndName(element);
        }

        public static XPDLApplication MakeApplication(BPMNElement bpmnElement, XPDLDocument document)
        {
            // Returns null unless the document has Carnot support and a Carnot application could
            // be made for the element, so callers must check the result.
            if (document.CarnotSupport)
            {
                CarnotApplication carnotApplication = CarnotApplication.MakeCarnotApplication(bpmnElement, document);
                if (carnotApplication != null)
                {
                    XPDLApplication application = new XPDLApplication(document, false);
                    application.Update(bpmnElement);
                    application.MakeOrGetExtendedAttributes().CarnotExt.AppendChild(carnotApplication);
                    return application;
                }
            }
            return null;
        }
    }
}
