/*
 * Defers reference resolution during XPDL import. Elements register the BPMN value they fill, and
 * a single later call resolves every registered element against the completed element model.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
  public class XPDLRelationUpdater
  {
    private Hashtable updateRelationsRegistry = new Hashtable();

    public XPDLRelationUpdater()
    { }

    public void RegisterForRelationUpdate(IRelationUpdatable relationUpdatable, IBPMNAttributeValue bpmnAttrValue)
    {
      // Keyed by the updatable element, so registering the same element again replaces its earlier
      // value.
      updateRelationsRegistry[relationUpdatable] = bpmnAttrValue;
    }

    public void UpdateRelations(BPMNElementModel bpmnElementModel)
    {
      // Hashtable order is not the registration order, so each update must not depend on another
      // having run.
      foreach (DictionaryEntry pair in updateRelationsRegistry)
      {
        ((IRelationUpdatable)pair.Key).UpdateRelations((IBPMNAttributeValue)pair.Value, bpmnElementModel);
      }
    }
  }
}
