/*
 * Models a BPEL switch that can be built from a flow-analysis branch, created directly, or loaded,
 * and that can be turned back into BPMN. When built from a branch, each outgoing sequence flow of
 * the branch's flow object is paired by position with a branch child and becomes a case
 * (expression condition) or an otherwise (default condition) wrapping one activity. Conversion
 * into BPMN builds an exclusive split gateway and an exclusive join gateway, converts each case
 * and otherwise child, and wires split to child and child to join. The caller then continues from
 * the join gateway's outgoing flow.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity {

  public class BPELSwitch : BPELBranch {

    /// <summary>
    /// Supplies the base class with the element order for switch children; AddCase and AddOtherwise
    /// go through InsertChildOrdered, so cases come before otherwise.
    /// </summary>
    protected override string[] ChildNameOrder { get { return SwitchChildNameOrder; } }

    private static string[] SwitchChildNameOrder = new string[] {
      "target",
      "source",
      "case",
      "otherwise"
    };

    public BPELSwitch(BPELDocument document, bool isLoading)
        : base("switch", document, isLoading) {
    }

    public BPELSwitch(string pmId, string name, BPELDocument document)
        : base("switch", pmId, name, document) {
    }

    public BPELSwitch(FABranch faBranch, BPELDocument document) :
        base("switch", faBranch.ExportName(true), faBranch, document) {
      // Runs after the base constructor, so the faBranch and flowObject fields it reads are
      // already available.
      CreateChildren();
    }

    public void AddCase(string pmId, FAObject faObject, string condition) {
      InsertChildOrdered(new BPELCase(pmId, faObject, condition, this.BpelDocument));
    }

    public void AddCase(string pmId, BPELActivity activity, string condition) {
      InsertChildOrdered(new BPELCase(pmId, activity, condition, this.BpelDocument));
    }

    public void AddOtherwise(string pmId, BPELActivity activity) {
      InsertChildOrdered(new BPELOtherwise(pmId, activity, this.BpelDocument));
    }

    private void CreateChildren() {
      ArrayList children = faBranch.GetChildren();

      // The n-th outgoing edge is paired with the n-th branch child by index, so children are
      // built only when both counts match; otherwise the switch gets no case or otherwise children
      // at all.
      if (flowObject != null && flowObject.CountOutgoingSequenceFlows() == children.Count) {

        // Lets loop through the exclusive out going edges.
        int i = 0;
        BPELActivity newActivity;

        foreach (BPMNSequenceFlow outgoingEdge in flowObject.GetOutgoingSequenceFlows()) {
          newActivity = null;

          // If the child at this index counts as an empty flow, or the factory returns null, a
          // BPELEmpty whose id is derived from the edge is used instead, so every branch still
          // carries an activity.
          if (!IsEmptyFlow(children, i)) {
            newActivity = ActivityFactory.Instance.Make(
                                this,
                                (FAObject)children[i],
                                BpelDocument);
          }

          if (newActivity == null) {
            newActivity = new BPELEmpty(this.BpelDocument.GetDerivedGuid(outgoingEdge), BpelDocument);
          }

          // Passed by reference because the gate assignment handling may replace the activity
          // before it is wrapped.
          GateAssignmentsHandling(ref newActivity, this.flowObject, outgoingEdge);

          // An edge that is neither an expression nor a default condition adds nothing, but i
          // still advances to keep edges and children aligned. For example, edges typed
          // expression, none and default give one case from child 0 and one otherwise from child
          // 2.
          if (outgoingEdge.IsConditionTypeExpression()) {
            this.AddCase(outgoingEdge.GetExternalId(),
                         newActivity,
                         BPELUtil.Instance.GetExpressionOrTrue(outgoingEdge));
          }
          else if (outgoingEdge.IsConditionTypeDefault()) {
            this.AddOtherwise(outgoingEdge.GetExternalId(), newActivity);
          }
          i++;
        }
      }
    }

    public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow) {

      //Create an exclusive gateway
      startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
      // Only the split gateway is tied to this switch; the join gateway below is registered
      // without a BPEL source element.
      BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this);
      startFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");

      //Create an exclusive gateway as the target of all the cases
      BPMNFlowObject connectingGateway = BPMNElementFactory.GetInstance().CreateGateway();
      BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, connectingGateway);
      connectingGateway.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");

      BPMNFlowObject newStartFlowObject;
      BPMNSequenceFlow newOutgoingSequenceFlow;
      BPMNSequenceFlow sequenceFlow;

      // Each child's converted start object is linked from the split gateway. When a child yields
      // no start object, the split is wired straight to the join.
      foreach (XmlNode node in this.ChildNodes) {
        newStartFlowObject = null;
        newOutgoingSequenceFlow = null;

        if (node is BPELCase) {
          ((BPELCase)node).ConvertInto(containingPool, containingSubProcess, out newStartFlowObject, out newOutgoingSequenceFlow);
        }
        else if (node is BPELOtherwise) {
          ((BPELOtherwise)node).ConvertInto(containingPool, containingSubProcess, out newStartFlowObject, out newOutgoingSequenceFlow);
        }

        //Create a sequence flow from the source to the target (special gateway)
        sequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();

        if (newStartFlowObject != null) {
          BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, sequenceFlow, startFlowObject, newStartFlowObject);
        }
        else {
          BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, sequenceFlow, startFlowObject, connectingGateway);
        }

        if (node is BPELCase) {
          // The case condition becomes the expression body of the split's flow, while an otherwise
          // marks its flow as the Default branch.
          SupportingTypeUtil.Instance.SetExpressionBody(sequenceFlow, ((BPELCase)node).ConditionAttr);
        }
        else if (node is BPELOtherwise) {
          sequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
        }

        if (newOutgoingSequenceFlow != null) {
          // The child's last outgoing flow is redirected to the join gateway so all branches merge
          // there.
          newOutgoingSequenceFlow.SetTarget(connectingGateway);
        }

      }

      // Returned as the switch's outgoing flow so the enclosing conversion can chain the next
      // activity after the join.
      outgoingSequenceFlow = AddOutgoingSequenceFlow(connectingGateway);
    }

    #region "Case"
    /// <summary>
    /// A conditional branch of the switch: a condition attribute plus one activity child.
    /// </summary>
    public class BPELCase : BPELElement {
      public BPELCase(BPELDocument document, bool isLoading)
          : base("case", document, isLoading) {
      }

      public BPELCase(string pmId, FAObject faObject, string condition, BPELDocument document)
          : base("case", pmId, document) {
        this.ConditionAttr = condition;
        AppendChild(ActivityFactory.Instance.Make(this, faObject, document));
      }

      public BPELCase(string pmId, BPELActivity activity, string condition, BPELDocument document)
          : base("case", pmId, document) {
        this.ConditionAttr = condition;
        AppendChild(activity);

      }

      /// <summary>
      /// Reads as null when the attribute is absent. Setting null or an empty string removes the
      /// attribute instead of writing an empty condition.
      /// </summary>
      public string ConditionAttr {
        get {
          if (HasAttribute("condition")) {
            return GetAttribute("condition");
          }
          return null;
        }
        set {
          if (value != null && value != string.Empty) {
            SetAttribute("condition", value);
          }
          else if (HasAttribute("condition")) {
            RemoveAttribute("condition");
          }
        }
      }

      /// <summary>
      /// Both outputs stay null when the case holds no activity, which makes the switch connect its
      /// split gateway directly to the join.
      /// </summary>
      public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow) {
        startFlowObject = null;
        outgoingSequenceFlow = null;
        BPELActivity activity = GetActivity();
        if (activity != null) {
          activity.ConvertInto(containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow);
        }
      }
    }
    #endregion

    #region "Otherwise"
    /// <summary>
    /// A default case for a BPEL Switch. It specifies no condition and holds only an activity.
    /// </summary>
    public class BPELOtherwise : BPELElement {
      public BPELOtherwise(BPELDocument document, bool isLoading)
          : base("otherwise", document, isLoading) {
      }

      public BPELOtherwise(string pmId, FAObject faObject, BPELDocument document)
          : base("otherwise", pmId, document) {
        AppendChild(ActivityFactory.Instance.Make(this, faObject, document));
      }

      public BPELOtherwise(string pmId, BPELActivity activity, BPELDocument document)
          : base("otherwise", pmId, document) {
        AppendChild(activity);
      }

      /// <summary>
      /// Same as the case conversion: null outputs when no activity is present, so the default
      /// branch then goes straight from split to join.
      /// </summary>
      public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow) {
        startFlowObject = null;
        outgoingSequenceFlow = null;
        BPELActivity activity = GetActivity();
        if (activity != null) {
          activity.ConvertInto(containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow);
        }
      }
    }
    #endregion
  }
}
