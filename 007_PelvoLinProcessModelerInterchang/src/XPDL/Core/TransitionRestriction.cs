/*
 * Builds XPDL flow-control elements from analysed BPMN models. A TransitionRestriction holds an
 * optional Join and Split; a Split records its type and the ids of the outgoing transitions it
 * chooses among; a Join records only its type; and a Participant describes a lane or performer as
 * a role. Split and Join derive their AND or XOR type from the BPMN object behind a flow-analysis
 * node. The MakeOrGet methods return an existing child before creating one, so repeated updates do
 * not add duplicate children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core {
  public class XPDLTransitionRestriction : XPDLElement {
    /// <summary>
    /// Child element names in the sequence this element reports through ChildNameOrder, with Join
    /// ahead of Split.
    /// </summary>
    private static string[] TransitionRestrictionChildNameOrder = new String[] { "Join", "Split" };

    public XPDLTransitionRestriction(XPDLDocument document, bool isLoading) : base("TransitionRestriction", document, isLoading) {}

    public XPDLSplit Split {
      get { return (XPDLSplit) GetChildElement("Split"); }
    }

    public XPDLJoin Join {
      get { return (XPDLJoin) GetChildElement("Join"); }
    }

    public bool HasSplit() {
      return HasChildElement("Split");
    }

    public bool HasJoin() {
      return HasChildElement("Join");
    }

    public XPDLSplit MakeOrGetSplit() {
      if (HasChildElement("Split")) return (XPDLSplit) GetChildElement("Split");
      else return (XPDLSplit) InsertChildOrdered(new XPDLSplit(XpdlDocument, false));
    }

    public XPDLJoin MakeOrGetJoin() {
      if (HasChildElement("Join")) return (XPDLJoin) GetChildElement("Join");
      else return (XPDLJoin) InsertChildOrdered(new XPDLJoin(XpdlDocument, false));
    }

    protected override string[] ChildNameOrder {
      get { return TransitionRestrictionChildNameOrder; }
    }
  }



  public class XPDLSplit : XPDLElement {
    public XPDLSplit(XPDLDocument document, bool isLoading) : base("Split", document, isLoading) {}

    /// <summary>
    /// Does nothing when the split has no BPMN flow object; otherwise the Type attribute and the
    /// transition reference list are both rewritten.
    /// </summary>
    public void Update(FASplit faSplit) {
      BPMNFlowObject bpmnFlowObject = faSplit.GetBPMNFlowObject();
      if (bpmnFlowObject != null) {
        ArrayList bpmnSequenceFlows = new ArrayList();
        // An activity with error successors also splits along the flows leaving its border
        // intermediate events, and those ids are collected ahead of the activity's own outgoing
        // flows.
        if (bpmnFlowObject is BPMNActivity && faSplit.NextError.Count > 0) {
          foreach (BPMNIntermediateEvent bpmnIntermediateEvent in ((BPMNActivity) bpmnFlowObject).GetBorderIntermediateEvents(true)) {
            bpmnSequenceFlows.AddRange(bpmnIntermediateEvent.GetOutgoingSequenceFlows());
          }
        }
        bpmnSequenceFlows.AddRange(bpmnFlowObject.GetOutgoingSequenceFlows());
        {
          ArrayList ids = new ArrayList();
          foreach (BPMNSequenceFlow bpmnSequenceFlow in bpmnSequenceFlows) {
            ids.Add(bpmnSequenceFlow.GetExternalId());
          }
          // The ids keep collection order; for example, border-event flow "f9" followed by normal
          // flow "f2" gives the list f9, f2.
          Update(GetSplitType(faSplit), ids);
        }
      }
    }

    public void Update(string splitType) {
      SetAttribute("Type", splitType);
    }

    /// <summary>
    /// Setting Type alone, through the one-argument overload, leaves any existing TransitionRefs
    /// untouched.
    /// </summary>
    public void Update(string splitType, ICollection ids) {
      SetAttribute("Type", splitType);
      MakeOrGetTransitionRefs().Update(ids);
    }

    public void AddId(string id) {
      MakeOrGetTransitionRefs().AddTransitionRef(id);
    }

    /// <summary>
    /// The new id is appended after removal rather than placed at the old id's position.
    /// </summary>
    public void ReplaceId(string oldId, string newId) {
      MakeOrGetTransitionRefs().RemoveTransitionRef(oldId);
      MakeOrGetTransitionRefs().AddTransitionRef(newId);
    }

    public XPDLTransitionRefs MakeOrGetTransitionRefs() {
      if (HasChildElement("TransitionRefs")) return (XPDLTransitionRefs) GetChildElement("TransitionRefs");
      else return (XPDLTransitionRefs) InsertChildOrdered(new XPDLTransitionRefs(XpdlDocument, false));
    }

    /// <summary>
    /// A start event splits in parallel, and an activity splits exclusively only when it has error
    /// paths. A null object or any other flow object falls back to XOR.
    /// </summary>
    private string GetSplitType(FASplit faSplit) {
      BPMNFlowObject bpmnFlowObject = faSplit.GetBPMNFlowObject();
      if (bpmnFlowObject != null) {
        if (bpmnFlowObject is BPMNGateway) {
          return GetSplitType((BPMNGateway) bpmnFlowObject);
        } else if (bpmnFlowObject is BPMNStartEvent) {
          return "AND";
        } else if (bpmnFlowObject is BPMNActivity) {
          if (faSplit.NextError.Count > 0) return "XOR";
          else return "AND";
        }
      }
      return "XOR";
    }

    /// <summary>
    /// OR gateways are written as AND splits, and any gateway kind not tested here becomes XOR.
    /// </summary>
    private string GetSplitType(BPMNGateway bpmnGateway) {
      if (bpmnGateway.IsXORDataGateway()) return "XOR";
      else if (bpmnGateway.IsANDGateway()) return "AND";
      else if (bpmnGateway.IsORGateway()) return "AND";
      else return "XOR";
    }
  }



  public class XPDLParticipant : XPDLElement {
    private static string[] ParticipantChildNameOrder = new String[] { "ParticipantType", "Description", "ExternalReference", "ExtendedAttributes" };

    public XPDLParticipant(XPDLDocument document, bool isLoading) : base("Participant", document, isLoading) {}

    /// <summary>
    /// An existing ParticipantType child is left as it is; ROLE is only added when none is present.
    /// </summary>
    public void Update(BPMNLane lane) {
      SetIdAndName(lane);
      SetDescription(lane);
      if (!HasChildElement("ParticipantType")) {
        InsertChildOrdered(new XPDLParticipantType(XPDLParticipantType.ParticipantType.ROLE, XpdlDocument));
      }
      }
    
    /// <summary>
    /// The performer string becomes the participant's Name, and the Carnot conditional-performer
    /// extension is only added when the document has Carnot support.
    /// </summary>
    public void Update(string id, string performer) {
      SetId(id);
      SetName(performer);
      if (!HasChildElement("ParticipantType")) {
        InsertChildOrdered(new XPDLParticipantType(XPDLParticipantType.ParticipantType.ROLE, XpdlDocument));
      }
      if  (XpdlDocument.CarnotSupport) {
        MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotConditionalPerformer();
      }
    }

    /// <summary>
    /// Uses the fixed id and name "Administrator" and, with Carnot support, attaches a Carnot role
    /// extension instead of a conditional performer.
    /// </summary>
    public void UpdateCarnotAdministrator() {
      SetIdAndName("Administrator", "Administrator");
      if (!HasChildElement("ParticipantType")) {
        InsertChildOrdered(new XPDLParticipantType(XPDLParticipantType.ParticipantType.ROLE, XpdlDocument));
      }
      if (XpdlDocument.CarnotSupport) {
        MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotRole();
      }
    }

    protected override string[] ChildNameOrder {
      get { return ParticipantChildNameOrder; }
    }
  }



  public class XPDLJoin : XPDLElement {
    public XPDLJoin(XPDLDocument document, bool isLoading) : base("Join", document, isLoading) {}

    public void Update(FAMerge faMerge) {
      Update(GetJoinType(faMerge));
    }

    public void Update(string joinType) {
      SetAttribute("Type", joinType);
    }

    /// <summary>
    /// The `is` test is false for a null BPMN object, so a merge without one yields XOR.
    /// </summary>
    private string GetJoinType(FAMerge faMerge) {
      BPMNFlowObject bpmnFlowObject = faMerge.GetBPMNFlowObject();
      if (bpmnFlowObject is BPMNGateway) {
        return GetJoinType((BPMNGateway) bpmnFlowObject);
      }
      return "XOR";
    }

    private string GetJoinType(BPMNGateway bpmnGateway) {
      // An AND or OR gateway is only written as an AND join when the flow analyser registry for
      // that gateway shows a matching synchronizing split upstream; otherwise it is treated as
      // XOR.
      if (bpmnGateway.IsXORDataGateway()) return "XOR";
      else if (bpmnGateway.IsANDGateway()) {
        if (ValidationUtil.HasSynchronizingANDSplit(bpmnGateway, XpdlDocument.GetFlowAnalyserRegistry(bpmnGateway)))
          return "AND";
        else return "XOR";
      } else if (bpmnGateway.IsORGateway()) {
        if (ValidationUtil.HasSynchronizingORSplit(bpmnGateway, XpdlDocument.GetFlowAnalyserRegistry(bpmnGateway)))
          return "AND";
        else return "XOR";
      } else return "XOR";
    }
  }
}
