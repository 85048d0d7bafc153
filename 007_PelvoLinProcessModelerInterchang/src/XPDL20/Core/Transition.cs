/*
 * Maps between a BPMN sequence flow and an XPDL Transition in both directions. On export, Update
 * writes From, To, the condition, connector graphics and extended attributes. On import, ImportTo
 * copies the condition into the flow and registers the transition, so that UpdateRelations can
 * later resolve From and To against the element model by external id. ConvertInto instead turns
 * exception conditions into a border intermediate event, whose wiring is deferred the same way
 * through BorderIntermediateEventRelationUpdatable.
 */
using System;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core {
  public class XPDLTransition : XPDLBPMNObject, IGraphicsInfos, IRelationUpdatable {
    private static string[] TransitionChildNameOrder = new String[] {
      "Condition", "Description", "ExtendedAttributes", "Assignments", "Object", "ConnectorGraphicsInfo"};

    public XPDLTransition(XPDLDocument document, bool isLoading)
      : base("Transition", document, isLoading) {
    }

    public XPDLTransition(string id, XPDLDocument document)
      : base("Transition", document, false) {
      SetId(id);
    }

    protected override string[] ChildNameOrder {
      get { return TransitionChildNameOrder; }
    }

    public void Update(BPMNSequenceFlow bpmnSequenceFlow,
                       XPDLWorkflowElement importWorkflowElement) {
      UpdateBPMNObject(bpmnSequenceFlow);
      BPMNElement bpmnElementSource = bpmnSequenceFlow.GetSource();
      BPMNElement bpmnElementTarget = bpmnSequenceFlow.GetTarget();
      // From and To are only replaced when they do not already name one of the XPDL activities
      // implementing the BPMN endpoint. For example, if source external id "g1" is implemented by
      // activities "a5" and "a6", and From is "a5", From stays "a5"; otherwise From becomes "g1".
      bool update_from = true;
      bool update_to = true;
      List<XPDLActivity> activities;
      List<XPDLTransition> transitions;
      importWorkflowElement.GetImplementationElements(bpmnElementSource.GetExternalId(), out activities, out transitions);
      foreach (XPDLActivity activity in activities) {
        if (activity.Id == From) update_from = false;
      }
      importWorkflowElement.GetImplementationElements(bpmnElementTarget.GetExternalId(), out activities, out transitions);
      foreach (XPDLActivity activity in activities) {
        if (activity.Id == To) update_to = false;
      }
      if (update_from) From = bpmnElementSource.GetExternalId();
      if (update_to) To = bpmnElementTarget.GetExternalId();
      // An expression condition writes its body as a CONDITION, a default flow writes OTHERWISE
      // without text, and any other condition type removes the Condition child.
      if (bpmnSequenceFlow.IsConditionTypeExpression()) {
        MakeOrGetCondition().Update(XPDLCondition.ConditionType.CONDITION,
                                    SupportingTypeUtil.Instance.GetExpressionBody(
                                      bpmnSequenceFlow.GetAttributeByName("ConditionExpression")));
      }
      else if (bpmnSequenceFlow.IsConditionTypeDefault()) {
        MakeOrGetCondition().Update(XPDLCondition.ConditionType.OTHERWISE, null);
      }
      else {
        RemoveChildElement("Condition");
      }
      MakeOrGetConnectorGraphicsInfos().Update(bpmnSequenceFlow.PMShapes);
      ImplementationId = bpmnSequenceFlow.GetExternalId();
      MakeOrGetExtendedAttributes().CreatePmAttributes(bpmnSequenceFlow, XpdlDocument.ExtAttrBPMN, XpdlDocument.ExtAttrSDA, XpdlDocument.ExtAttrUDA);
    }

    public void Update(string fromId, string toId) {
      From = fromId;
      To = toId;
    }

    public bool ImportTo(BPMNSequenceFlow bpmnSequenceFlow, XPDLRelationUpdater xpdlRelationUpdater) {
      // Registration comes first, so the flow's source and target are set later by
      // UpdateRelations, once every element of the model exists.
      xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnSequenceFlow);
      bool result = ImportBPMNObjectTo(bpmnSequenceFlow);
      XPDLCondition condition = Condition;
      if (condition != null) {
        // The condition type is switched only when the flow has no element model yet or currently
        // holds the opposite kind, so a flow that already has the matching type keeps its
        // settings.
        if (condition.IsConditionTypeOtherwise) {
          if (bpmnSequenceFlow.ElementModel == null || bpmnSequenceFlow.IsConditionTypeExpression()) {
            bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
          }
        }
        // A CONDITION with empty text does not turn the flow into an expression flow.
        if (condition.IsConditionTypeCondition && condition.InnerText != string.Empty) {
          if (bpmnSequenceFlow.ElementModel == null || bpmnSequenceFlow.IsConditionTypeDefault()) {
            bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Expression");
          }
        }
      }
      // This runs after the type switch above, so a flow just set to Expression also receives the
      // condition text as its expression body.
      if (condition != null && bpmnSequenceFlow.IsConditionTypeExpression()) {
        SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"),
                                                      condition.InnerText);
      }
      return result;
    }

    /// <summary>
    /// Only flow objects are matched. If several share the id, the last one in Elements wins; if
    /// none matches, the source or target is left unchanged.
    /// </summary>
    public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue,
                                BPMNElementModel bpmnElementModel) {
      if (bpmnAttrValue is BPMNSequenceFlow) {
        BPMNSequenceFlow bpmnSequenceFlow = (BPMNSequenceFlow)bpmnAttrValue;
        foreach (BPMNElement element in bpmnElementModel.Elements) {
          if (element is BPMNFlowObject && element.GetExternalId() == From) {
            bpmnSequenceFlow.SetSource(element);
          }
          if (element is BPMNFlowObject && element.GetExternalId() == To) {
            bpmnSequenceFlow.SetTarget(element);
          }
        }
      }
    }

    public string From {
      get {
        // Absence is reported as null, which keeps a missing attribute distinct from an empty one.
        if (HasAttribute("From")) return GetAttribute("From");
        else return null;
      }
      set { SetAttribute("From", value); }
    }

    public string To {
      get {
        if (HasAttribute("To")) return GetAttribute("To");
        else return null;
      }
      set { SetAttribute("To", value); }
    }

    public XPDLCondition Condition {
      get { return (XPDLCondition)GetChildElement("Condition"); }
    }

    public XPDLCondition MakeOrGetCondition() {
      if (HasChildElement("Condition")) return (XPDLCondition)GetChildElement("Condition");
      else return (XPDLCondition)InsertChildOrdered(new XPDLCondition(XpdlDocument, false));
    }

    public XPDLConnectorGraphicsInfos MakeOrGetConnectorGraphicsInfos() {
      return (XPDLConnectorGraphicsInfos)MakeOrGet("ConnectorGraphicsInfos");
    }

    /// <summary>
    /// Searches every descendant of the node two levels up for an Activity whose Id equals From; a
    /// transition not yet attached that deep gives null.
    /// </summary>
    public XPDLActivity GetSourceActivity() {
      if (ParentNode != null && ParentNode.ParentNode != null) {
        string xpath = @"descendant::" + XmlNameUtil.Instance.Name("Activity", "xpdl") + @"[@Id='" + From + @"']";
        return (XPDLActivity)ParentNode.ParentNode.SelectSingleNode(xpath, XpdlDocument.XpdlNamespaceManager);
      }
      return null;
    }

    public XPDLActivity GetTargetActivity() {
      if (ParentNode != null && ParentNode.ParentNode != null) {
        string xpath = @"descendant::" + XmlNameUtil.Instance.Name("Activity", "xpdl") + @"[@Id='" + To + @"']";
        return (XPDLActivity)ParentNode.ParentNode.SelectSingleNode(xpath, XpdlDocument.XpdlNamespaceManager);
      }
      return null;
    }

    public List<GraphicsInfo> PMGraphicsInfos {
      get {
        List<GraphicsInfo> result = new List<GraphicsInfo>();
        foreach (XPDLConnectorGraphicsInfo xpdlConnectorGraphicsInfo in MakeOrGetConnectorGraphicsInfos().PmConnectorGraphicsInfos) {
          result.Add(new GraphicsInfo1D(xpdlConnectorGraphicsInfo.PageInfo,
                                        xpdlConnectorGraphicsInfo.Start,
                                        xpdlConnectorGraphicsInfo.End));
        }
        return result;
      }
    }

    public List<GraphicsInfo> OtherGraphicsInfos {
      get {
        List<GraphicsInfo> result = new List<GraphicsInfo>();
        // Unlike PMGraphicsInfos, these entries keep the ToolId of the connector graphics info
        // they come from.
        foreach (XPDLConnectorGraphicsInfo xpdlConnectorGraphicsInfo in MakeOrGetConnectorGraphicsInfos().OtherConnectorGraphicsInfos) {
          result.Add(new GraphicsInfo1D(xpdlConnectorGraphicsInfo.PageInfo,
                                        xpdlConnectorGraphicsInfo.Start,
                                        xpdlConnectorGraphicsInfo.End,
                                        xpdlConnectorGraphicsInfo.ToolId));
        }
        return result;
      }
    }

    public void ConvertInto(BPMNPool containingPool,
                            BPMNSubProcess containingSubProcess,
                            XPDLProcessConvertInfo processConvertInfo) {
      BPMNSequenceFlow bpmnSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
      XPDLCondition condition = Condition;
      if (condition != null) {
        // Both exception kinds become a border event, and the early return below means ImportTo
        // never runs for such a transition, so its condition is not copied into the sequence flow.
        if (condition.IsException || condition.IsDefaultException) {
          BPMNIntermediateEvent bpmnBorderEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
          XPDLActivity source = GetSourceActivity();
          // The event becomes a timer only when the source activity has a Deadline whose
          // ExceptionName text equals the condition text; any other exception becomes an error
          // event.
          if (source != null && source.HasChildElement("Deadline") &&
              source.GetChildElement("Deadline").HasChildElement("ExceptionName") &&
              source.GetChildElement("Deadline").GetChildElement("ExceptionName").InnerText == condition.InnerText) {
            bpmnBorderEvent.SetEventTypeTimer();
            if (source.GetChildElement("Deadline").HasChildElement("DeadlineDuration")) {
              string deadlineDuration = source.GetChildElement("Deadline").GetChildElement("DeadlineDuration").
                                          InnerText;
              // A duration that parses as a date is stored as TimeDate. Any text that fails to
              // parse lands in TimeCycle instead.
              try {
                Convert.ToDateTime(deadlineDuration);
                bpmnBorderEvent.GetEventDetail().GetAttributeByName("TimeDate").SetStringAttributeValue(deadlineDuration);
              } catch {
                bpmnBorderEvent.GetEventDetail().GetAttributeByName("TimeCycle").SetStringAttributeValue(deadlineDuration);
              }
            }
          } else {
            bpmnBorderEvent.SetEventTypeError();
            // Only a named exception carries an error code; a default exception leaves ErrorCode
            // unset.
            if (condition.IsException) {
              bpmnBorderEvent.GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(
                condition.InnerText);
            }
          }
          // The border event is registered with no XPDL element, while the flow is registered with
          // this transition.
          processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement(containingPool,
                                                                      containingSubProcess, bpmnBorderEvent, null);
          processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement(containingPool,
                                                                      containingSubProcess, bpmnSequenceFlow, this);
          processConvertInfo.XpdlConverter.XpdlRelationUpdater.RegisterForRelationUpdate(
            new BorderIntermediateEventRelationUpdatable(this, bpmnBorderEvent),
            bpmnSequenceFlow);
          return;
        }
      }
      ImportTo(bpmnSequenceFlow, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
      processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement(containingPool,
                                                                  containingSubProcess, bpmnSequenceFlow, this);
    }
  }

  /// <summary>
  /// Wires the flow created for an exception transition once the element model exists: the flow
  /// starts at the border event, the event attaches to the activity named by From, and the flow
  /// ends at the flow object named by To.
  /// </summary>
  public class BorderIntermediateEventRelationUpdatable : IRelationUpdatable {
    private XPDLTransition xpdlTransition;
    private BPMNIntermediateEvent bpmnBorderEvent;

    public BorderIntermediateEventRelationUpdatable(XPDLTransition xpdlTransition,
                                                    BPMNIntermediateEvent bpmnBorderEvent) {
      this.xpdlTransition = xpdlTransition;
      this.bpmnBorderEvent = bpmnBorderEvent;
    }

    public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue,
                                BPMNElementModel bpmnElementModel) {
      if (bpmnAttrValue is BPMNSequenceFlow) {
        BPMNSequenceFlow bpmnSequenceFlow = (BPMNSequenceFlow)bpmnAttrValue;
        bpmnSequenceFlow.SetSource(bpmnBorderEvent);
        foreach (BPMNElement element in bpmnElementModel.Elements) {
          // Only an activity can host the border event, whereas the flow's target may be any flow
          // object.
          if (element is BPMNActivity && element.GetExternalId() == xpdlTransition.From) {
            bpmnBorderEvent.SetTarget(element);
          }
          if (element is BPMNFlowObject && element.GetExternalId() == xpdlTransition.To) {
            bpmnSequenceFlow.SetTarget(element);
          }
        }
      }
    }
  }
}
