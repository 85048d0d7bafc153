/*
 * Wraps a Carnot "Diagram" element, either loaded from a document or newly created with a Name
 * attribute; Update passes a workflow process on to the container's symbols element.
 */
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot {
  public class CarnotDiagram : CarnotSymbolsContainer {
    public CarnotDiagram(XPDLDocument document, bool isLoading) : base("Diagram", document, isLoading) {}

    public CarnotDiagram(string name, XPDLDocument document) : base("Diagram", document, false) {
      SetAttribute("Name", name);
    }

    public void Update(XPDLWorkflowProcess xpdlWorkflowProcess) {
      MakOrGetSymbols().Update(xpdlWorkflowProcess);
    }
  }
}
