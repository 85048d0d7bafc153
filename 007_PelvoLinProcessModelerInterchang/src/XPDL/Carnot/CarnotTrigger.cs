/*
 * Writes Carnot trigger elements into an XPDL document and decides whether a BPMN start event can
 * be imported as a trigger. Each update sets id and name first and then the Type attribute. Manual
 * triggers also store their participant in a nested Attributes child, which is created the first
 * time it is needed.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
  public class CarnotTrigger : CarnotElement
  {
    public CarnotTrigger(XPDLDocument document, bool isLoading)
      : base("Trigger", document, isLoading)
    {}

    public void UpdateManualTrigger(string id, string name, string participant)
    {
      SetIdAndName(id, name);
      SetAttribute("Type", "manual");
      GetOrMakeCarnotAttributes().SetChildAttribute("carnot:engine:participant", 
        new CarnotAttribute("carnot:engine:participant", participant, XpdlDocument));
    }

    public void UpdateMessageTrigger(string id, string name)
    {
      SetIdAndName(id, name);
      // An existing Type is kept, so a loaded trigger of another message type is not reset; jms is
      // only the default when Type is missing.
      if (!HasAttribute("Type"))
      {
        SetAttribute("Type", "jms");
      }
    }

    public void UpdateTimerTrigger(string id, string name)
    {
      SetIdAndName(id, name);
      SetAttribute("Type", "timer");
    }

    /// <summary>
    /// Reuses the Attributes child when it exists, so repeated manual updates write into one
    /// Attributes element instead of appending another.
    /// </summary>
    private CarnotAttributes GetOrMakeCarnotAttributes()
    {
      if (HasChildElement("Attributes"))
      {
        return (CarnotAttributes)GetChildElement("Attributes");
      }
      else
      {
        return (CarnotAttributes)AppendChild(new CarnotAttributes(XpdlDocument, false));
      }
    }

    
    public bool Import(BPMNStartEvent bpmnStartEvent)
    {
      // Only a Multiple start event is rejected; every other event type gives true.
      if (bpmnStartEvent.IsEventTypeMultiple)
      {
        return false;
      }
      return true;
    }

    public bool Import(BPMNStartEvent bpmnStartEvent, int index)
    {
      // The indexed overload gives true only for Multiple or None start events; a Message start
      // event, for example, gives false.
      if (!bpmnStartEvent.IsEventTypeMultiple && !bpmnStartEvent.IsEventTypeNone)
      {
        return false;
      }
      return true;
    }

  }
}
