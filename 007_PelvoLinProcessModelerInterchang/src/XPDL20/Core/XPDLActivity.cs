/*
 * Wraps an XPDL Activity XML element and maps it both ways to BPMN flow objects. Update writes a
 * BPMN task, subprocess, gateway or event into the element, makes the child elements that kind
 * needs, and removes the children of the other kinds. ConvertInto goes the other way. It picks the
 * BPMN kind from whichever of BlockActivity, Route, Implementation or Event is present, in that
 * priority, creates the object, fills it through the ImportTo overloads, and registers it with the
 * process convert info. Transition lookups run XPath over the grandparent element, matching From
 * or To against this activity's Id.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
  #region Using Directives

  using System.Collections.Generic;
  using System.Xml;

  using PelvoLin.ProcessModeler.Core.ObjectModel;
  using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
  using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
  using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
  using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

  using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event;
  using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;
  using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Loop;

  #endregion // Using Directives

  /// <summary>
  /// PMGraphicsInfos and OtherGraphicsInfos below expose the NodeGraphicsInfos children as fresh
  /// GraphicsInfo lists.
  /// </summary>
  public class XPDLActivity : XPDLBPMNObject, IGraphicsInfos
  {
    #region Constructors

    /// <summary>
    /// Used while loading. It sets no id, name or children, so the element's content comes from the
    /// parsed XML.
    /// </summary>
    public XPDLActivity (XPDLDocument document, bool isLoading) : base("Activity", document, isLoading)
    { }

    /// <summary>
    /// A new activity made this way starts with a Route child, so it reads as a gateway until
    /// Update is called with another flow object.
    /// </summary>
    public XPDLActivity (string id, string name, XPDLDocument document) : base("Activity", document, false)
    {
      SetIdAndName (id, name);
      MakeOrGetRoute().Update();
    }

    public XPDLActivity (BPMNFlowObject bpmnFlowObject, XPDLDocument document) : base("Activity", document, false)
    {
      Update (bpmnFlowObject);
    }

    #endregion // Constructors

    #region Update Methods

    /// <summary>
    /// Applies the common object data first, then the type-specific child, then Transaction, Loop,
    /// graphics, external id and extended attributes, in that order.
    /// </summary>
    public void Update (BPMNFlowObject bpmnFlowObject)
    {
      UpdateBPMNObject (bpmnFlowObject);

      // Each local stays null unless this call produced that child. The removals below use these
      // locals, so switching a task to a gateway leaves a Route and drops the stale Implementation
      // and performers.
      XPDLRoute xpdlRoute = null;
      XPDLImplementation xpdlImplementation = null;
      XPDLEvent xpdlEvent = null;
      XPDLBlockActivity xpdlBlockActivity = null;
      XPDLPerformers xpdlPerformers = null;
      XPDLElement xpdlSinglePerformer = null;

      if (bpmnFlowObject is BPMNTask)
      {
        string taskType = (bpmnFlowObject as BPMNTask).GetTaskType();
        xpdlImplementation = MakeOrGetImplementation();
        xpdlImplementation.Update(bpmnFlowObject as BPMNTask);
        
        // Only User and Manual tasks take performers from their lanes. Other task types get no
        // Performer or Performers here.
        if (taskType.Equals("User") || taskType.Equals("Manual"))
        {
          List<string> performerRoles = XPDLParticipants.GetLanePerformers (bpmnFlowObject, false);
          // One lane role gives a single Performer element. With the document flag tested here
          // set, the first role is used even when there are several. For example, roles [A, B]
          // give a Performers list without the flag and Performer "A" with it.
          if (performerRoles.Count == 1 || (XpdlDocument.FujitsuSupport && performerRoles.Count > 0))
          {
            xpdlSinglePerformer = MakeOrGet ("Performer");
            xpdlSinglePerformer.InnerText = performerRoles[0];
          }
          else if (performerRoles.Count > 0)
          {
            xpdlPerformers = MakeOrGetPerformers();
            xpdlPerformers.Update(performerRoles);
          }
        }

        // When the flag is set, every task ends with a Performer element. Any task that received
        // none above, including non-User tasks, gets the literal text "Role".
        if (XpdlDocument.FujitsuSupport && (xpdlSinglePerformer == null))
        {
          xpdlSinglePerformer = MakeOrGet ("Performer");
          xpdlSinglePerformer.InnerText = "Role";
        }
      }
      else if (bpmnFlowObject is BPMNSubProcess)
      {
        // An embedded subprocess is written as a BlockActivity. Any other subprocess is written as
        // an Implementation.
        if ((bpmnFlowObject as BPMNSubProcess).IsEmbedded())
        {
          xpdlBlockActivity = MakeOrGetBlockActivity();
          xpdlBlockActivity.Update(bpmnFlowObject as BPMNSubProcess);
        }
        else
        {
          xpdlImplementation = MakeOrGetImplementation();
          xpdlImplementation.Update(bpmnFlowObject as BPMNSubProcess);
        }
      }
      else if (bpmnFlowObject is BPMNGateway)
      {
        xpdlRoute = MakeOrGetRoute();
        xpdlRoute.Update (bpmnFlowObject as BPMNGateway);
      }
      else if (bpmnFlowObject is BPMNEvent)
      {
        xpdlEvent = MakeOrGetEvent();
        xpdlEvent.Update (bpmnFlowObject as BPMNEvent);
      }

      // Removes every child this call did not produce. Without this step, a previous type's
      // content would stay beside the new one.
      if (xpdlRoute == null)
      {
        RemoveChildElement ("Route");
      }

      if (xpdlImplementation == null)
      {
        RemoveChildElement ("Implementation");
      }

      if (xpdlBlockActivity == null)
      {
        RemoveChildElement ("BlockActivity");
      }

      if (xpdlEvent == null)
      {
        RemoveChildElement ("Event");
      }

      if (xpdlPerformers == null)
      {
        RemoveChildElement ("Performers");
      }

      if (xpdlSinglePerformer == null)
      {
        RemoveChildElement ("Performer");
      }

      // Transaction is kept only for subprocesses whose IsATransaction attribute is true. The
      // TransactionRef attribute value is passed in as a supporting type.
      if (bpmnFlowObject is BPMNSubProcess &&
        (bpmnFlowObject as BPMNSubProcess).GetAttributeByName("IsATransaction").GetBoolAttributeValue() == true)
      {
        XPDLTransaction xpdlTransaction = MakeOrGetTransaction();
        xpdlTransaction.Update((bpmnFlowObject as BPMNSubProcess).GetAttributeByName("TransactionRef").GetAttributeValue() as BPMNSupportingType);
      }
      else
      {
        RemoveChildElement ("Transaction");
      }

      // Events and gateways are not BPMNActivity, so they always lose any Loop. Activities keep a
      // Loop only when LoopType is not "None".
      if (bpmnFlowObject is BPMNActivity &&
        (bpmnFlowObject as BPMNActivity).GetAttributeByName("LoopType").GetStringAttributeValue() != "None")
      {
        XPDLLoop xpdlLoop = MakeOrGetLoop();
        xpdlLoop.Update(bpmnFlowObject as BPMNActivity);
      }
      else
      {
        RemoveChildElement ("Loop");
      }

      // Graphics, external id and extended attributes are written for every flow object kind.
      XPDLNodeGraphicsInfos xpdlNodeGraphicsInfos = MakeOrGetNodeGraphicsInfos();
      xpdlNodeGraphicsInfos.Update (bpmnFlowObject.PMShapes);
      ImplementationId = bpmnFlowObject.GetExternalId();

      MakeOrGetExtendedAttributes().CreatePmAttributes (bpmnFlowObject, 
        XpdlDocument.ExtAttrBPMN, XpdlDocument.ExtAttrSDA, XpdlDocument.ExtAttrUDA);
    }

    /// <summary>
    /// Returns the fixed list of child element names, in the sequence kept for an Activity.
    /// </summary>
    protected override string[] ChildNameOrder
    {
      get
      {
        return ActivityChildNameOrder;
      }
    }

    #endregion // Update Methods

    #region Get Methods

    /// <summary>
    /// Each MakeOrGet helper casts with "as", so it yields null if the child element is of another
    /// class.
    /// </summary>
    public XPDLRoute MakeOrGetRoute()
    {
      return MakeOrGet ("Route") as XPDLRoute;
    }

    public XPDLImplementation MakeOrGetImplementation()
    {
      return MakeOrGet ("Implementation") as XPDLImplementation;
    }

    XPDLBlockActivity MakeOrGetBlockActivity()
    {
      return MakeOrGet ("BlockActivity") as XPDLBlockActivity;
    }

    public XPDLEvent MakeOrGetEvent()
    {
      return MakeOrGet ("Event") as XPDLEvent;
    }

    public XPDLTransaction MakeOrGetTransaction()
    {
      return MakeOrGet ("Transaction") as XPDLTransaction;
    }

    public XPDLPerformers MakeOrGetPerformers()
    {
      return MakeOrGet ("Performers") as XPDLPerformers;
    }

    public XPDLTransitionRestrictions MakeOrGetTransitionRestrictions()
    {
      return MakeOrGet ("TransitionRestrictions") as XPDLTransitionRestrictions;
    }

    public XPDLNodeGraphicsInfos MakeOrGetNodeGraphicsInfos()
    {
      return MakeOrGet ("NodeGraphicsInfos") as XPDLNodeGraphicsInfos;
    }

    /// <summary>
    /// Builds a new list on each read from the NodeGraphicsInfos child's PM entries, keeping only
    /// page info, location and size.
    /// </summary>
    public List<GraphicsInfo> PMGraphicsInfos
    {
      get
      {
        List<GraphicsInfo> graphicsInfos = new List<GraphicsInfo>();

        foreach (XPDLNodeGraphicsInfo xpdlNodeGraphicsInfo in MakeOrGetNodeGraphicsInfos().PmNodeGraphicsInfos)
        {
          graphicsInfos.Add (new GraphicsInfo2D (xpdlNodeGraphicsInfo.PageInfo,
            xpdlNodeGraphicsInfo.Location, xpdlNodeGraphicsInfo.Size));
        }

        return graphicsInfos;
      }
    }

    /// <summary>
    /// Unlike PMGraphicsInfos, this list also carries each entry's ToolId.
    /// </summary>
    public List<GraphicsInfo> OtherGraphicsInfos
    {
      get
      {
        List<GraphicsInfo> graphicsInfos = new List<GraphicsInfo>();

        foreach (XPDLNodeGraphicsInfo xpdlNodeGraphicsInfo in MakeOrGetNodeGraphicsInfos().OtherNodeGraphicsInfos)
        {
          graphicsInfos.Add (new GraphicsInfo2D (xpdlNodeGraphicsInfo.PageInfo,
            xpdlNodeGraphicsInfo.Location, xpdlNodeGraphicsInfo.Size, xpdlNodeGraphicsInfo.ToolId));
        }

        return graphicsInfos;
      }
    }

    public XPDLLoop MakeOrGetLoop()
    {
      return MakeOrGet ("Loop") as XPDLLoop;
    }
    
    #endregion // Get Methods
    
    #region Singe-Element Access Methods

    /// <summary>
    /// Reads through GetChildElement instead of a MakeOrGet helper. The gateway import reads the
    /// child only after HasChildElement confirms it exists.
    /// </summary>
    public XPDLTransitionRestrictions TransitionRestrictions
    {
      get 
      {
        return GetChildElement ("TransitionRestrictions") as XPDLTransitionRestrictions;
      }
    }

    #endregion // Singe-Element Access Methods

    #region XPath-Expression Access Methods

    /// <summary>
    /// Searches from the grandparent, above the activity's containing list, so transitions held
    /// anywhere under that element match. Returns null when the activity is not attached two levels
    /// deep.
    /// </summary>
    public XmlNodeList GetIncomingTransitions()
    {
      if (ParentNode != null && ParentNode.ParentNode != null)
      {
        // For Id "A1" this builds descendant::<qualified Transition name>[@To='A1'], with the
        // prefix resolved through the document's namespace manager.
        string xpath = "descendant::" + XmlNameUtil.Instance.Name("Transition", "xpdl") + "[@To='" + Id + "']";
        return ParentNode.ParentNode.SelectNodes (xpath, XpdlDocument.XpdlNamespaceManager);
      }

      return null;
    }

    public XmlNodeList GetOutgoingTransitions()
    {
      if (ParentNode != null && ParentNode.ParentNode != null)
      {
        string xpath = "descendant::" + XmlNameUtil.Instance.Name("Transition", "xpdl") + "[@From='" + Id + "']";
        return ParentNode.ParentNode.SelectNodes (xpath, XpdlDocument.XpdlNamespaceManager);
      }

      return null;
    }

    /// <summary>
    /// A previous activity is returned only when there is exactly one incoming transition. Zero,
    /// several, or a detached activity give null.
    /// </summary>
    public XPDLActivity GetPrevActivity()
    {
      XmlNodeList transitions = GetIncomingTransitions();
      if (transitions != null && transitions.Count == 1)
      {
        return (transitions[0] as XPDLTransition).GetSourceActivity();
      }

      return null;
    }

    /// <summary>
    /// Mirrors GetPrevActivity: exactly one outgoing transition is required, otherwise the result
    /// is null.
    /// </summary>
    public XPDLActivity GetNextActivity()
    {
      XmlNodeList transitions = GetOutgoingTransitions();
      if (transitions != null && transitions.Count == 1)
      {
        return (transitions[0] as XPDLTransition).GetTargetActivity();
      }

      return null;
    }

    #endregion // XPath-Expression Access Methods

    #region Converting Methods

    /// <summary>
    /// Only the first matching branch runs. An activity with both BlockActivity and Route converts
    /// as a subprocess.
    /// </summary>
    public void ConvertInto (BPMNPool containingPool, BPMNSubProcess containingSubProcess, 
      XPDLTransitions xpdlTransitions, XPDLProcessConvertInfo processConvertInfo)
    {
      if (HasChildElement("BlockActivity"))
      {
        // The BlockActivity's ActivitySetId selects the subprocess. If none is found, nothing is
        // created for this activity.
        BPMNSubProcess subProcess = processConvertInfo.GetSubProcess(MakeOrGetBlockActivity().GetAttribute("ActivitySetId"));
        if (subProcess != null)
        {
          // If the found subprocess has no ElementModel yet, this activity fills it directly.
          // Otherwise a new subprocess is created and pointed at it with SetSubProcessRef, so one
          // activity set can back several activities.
          if (subProcess.ElementModel == null)
          {
            ImportTo(subProcess as BPMNActivity, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
            processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement (containingPool, containingSubProcess,
              subProcess, this);
            processConvertInfo.RegisterSourceAndTargetActivity(this, subProcess);
          }
          else
          {
            BPMNSubProcess clonedSubProcess = BPMNElementFactory.GetInstance().CreateSubProcess();
            ImportTo(clonedSubProcess as BPMNActivity, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
            clonedSubProcess.SetSubProcessRef(subProcess);
            processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement(containingPool, containingSubProcess,
              clonedSubProcess, this);
            processConvertInfo.RegisterSourceAndTargetActivity(this, clonedSubProcess);
          }
        }
      }
      else if (HasChildElement("Route"))
      {
        BPMNGateway gateway = BPMNElementFactory.GetInstance().CreateGateway();
        ImportTo(gateway, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
        processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement (containingPool, containingSubProcess,
          gateway, this);
        processConvertInfo.RegisterSourceAndTargetActivity(this, gateway);

        // For XOR data gateways, MarkerVisible is set from the converter's XorMarkerVisible
        // setting after import.
        if (gateway.IsXORDataGateway())
        {
          gateway.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(
          processConvertInfo.XpdlConverter.XorMarkerVisible);
        }
      }
      else if (HasChildElement("Implementation"))
      {
        // The Implementation child decides which activity class to create. A null result means
        // nothing is added or registered.
        BPMNActivity task = MakeOrGetImplementation().ConvertInto(
          processConvertInfo.XpdlConverter.XpdlRelationUpdater);

        if (task != null)
        {
          ImportTo(task, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
          processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement (containingPool, containingSubProcess,
            task, this);
          processConvertInfo.RegisterSourceAndTargetActivity(this, task);
        }
      }
      else if (HasChildElement("Event"))
      {
        // Start events register only as transition sources and end events only as targets.
        // Intermediate events register as both. An Event with none of the three children creates
        // nothing.
        if (MakeOrGetEvent().HasChildElement("StartEvent"))
        {
          BPMNStartEvent startEvent = BPMNElementFactory.GetInstance().CreateStartEvent();
          ImportTo(startEvent, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
          processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement (containingPool, containingSubProcess,
            startEvent, this);
          processConvertInfo.RegisterSourceActivity(this, startEvent);
        }
        else if (MakeOrGetEvent().HasChildElement("IntermediateEvent"))
        {
          BPMNIntermediateEvent intermediateEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
          ImportTo(intermediateEvent, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
          processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement (containingPool, containingSubProcess,
            intermediateEvent, this);
          processConvertInfo.RegisterSourceAndTargetActivity(this, intermediateEvent);
        }
        else if (MakeOrGetEvent().HasChildElement("EndEvent"))
        {
          BPMNEndEvent endEvent = BPMNElementFactory.GetInstance().CreateEndEvent();
          ImportTo(endEvent, processConvertInfo.XpdlConverter.XpdlRelationUpdater);
          processConvertInfo.XpdlConverter.UpdateConvertedBpmnElement (containingPool, containingSubProcess,
            endEvent, this);
          processConvertInfo.RegisterTargetActivity(this, endEvent);
        }
      }
    }

    /// <summary>
    /// Dispatches on the runtime type. It returns false when any import step fails, and true
    /// without changes for other flow object kinds.
    /// </summary>
    public bool ImportTo (BPMNFlowObject bpmnFlowObject, XPDLRelationUpdater xpdlRelationUpdater)
    {
      bool success = true;

      if (bpmnFlowObject is BPMNActivity)
      {
        success &= ImportTo (bpmnFlowObject as BPMNActivity, xpdlRelationUpdater);
      }
      else if (bpmnFlowObject is BPMNEvent)
      {
        success &= ImportTo (bpmnFlowObject as BPMNEvent, xpdlRelationUpdater);
      }
      else if (bpmnFlowObject is BPMNGateway)
      {
        success &= ImportTo (bpmnFlowObject as BPMNGateway);
      }      

      return success;
    }

    bool ImportTo (BPMNActivity bpmnActivity, XPDLRelationUpdater xpdlRelationUpdater)
    {
      bool success = true;

      // A missing Loop child resets LoopType to "None", so an imported activity never keeps a
      // stale loop.
      if (HasChildElement("Loop"))
      {
        XPDLLoop xpdlLoop = MakeOrGetLoop();
        success &= xpdlLoop.ImportTo(bpmnActivity);
      }
      else
      {
        bpmnActivity.GetAttributeByName("LoopType").SetStringAttributeValue("None");
      }

      if (bpmnActivity is BPMNTask)
      {
        success &= ImportTo (bpmnActivity as BPMNTask, xpdlRelationUpdater);
      }
      else if (bpmnActivity is BPMNSubProcess)
      {
        success &= ImportTo (bpmnActivity as BPMNSubProcess, xpdlRelationUpdater);
      }

      return success;
    }

    bool ImportTo (BPMNTask bpmnTask, XPDLRelationUpdater xpdlRelationUpdater)
    {
      // Common object data is imported first, then the Implementation child, when present, fills
      // in the task details.
      bool success = ImportBPMNObjectTo(bpmnTask);

      if (HasChildElement("Implementation"))
      {
        success &= MakeOrGetImplementation().ImportTo (bpmnTask, xpdlRelationUpdater);
      }

      return success;
    }

    bool ImportTo (BPMNSubProcess bpmnSubProcess, XPDLRelationUpdater xpdlRelationUpdater)
    {
      bool success = ImportBPMNObjectTo(bpmnSubProcess);

      // Implementation is preferred over BlockActivity when both children exist.
      if (HasChildElement("Implementation"))
      {
        success &= MakeOrGetImplementation().ImportTo (bpmnSubProcess, xpdlRelationUpdater);
      }
      else if (HasChildElement("BlockActivity"))
      {
        success &= MakeOrGetBlockActivity().ImportTo (bpmnSubProcess);
      }

      // IsATransaction mirrors whether a Transaction child exists. Transaction details are
      // imported only when it does.
      XPDLTransaction xpdlTransaction = GetChildElement("Transaction") as XPDLTransaction;
      bpmnSubProcess.GetAttributeByName("IsATransaction").SetBasicTypeAttributeValue(
        (xpdlTransaction == null) ? false : true);

      if (xpdlTransaction != null)
      {
        success &= xpdlTransaction.ImportTo (bpmnSubProcess.GetAttributeByName("TransactionRef").GetAttributeValue() as BPMNSupportingType);
      }

      return success;
    }

    bool ImportTo (BPMNEvent bpmnEvent, XPDLRelationUpdater xpdlRelationUpdater)
    {
      bool success = ImportBPMNObjectTo(bpmnEvent);

      if (HasChildElement("Event"))
      {
        success &= MakeOrGetEvent().ImportTo (bpmnEvent, xpdlRelationUpdater);
      }

      return success;
    }

    /// <summary>
    /// The gateway type string is looked for only when TransitionRestrictions exists. Without it,
    /// gatewayTypeStr stays null even if Route has a GatewayType.
    /// </summary>
    bool ImportTo (BPMNGateway bpmnGateway)
    {
      bool success = ImportBPMNObjectTo(bpmnGateway);

      string gatewayTypeStr = null;

      if(HasChildElement("TransitionRestrictions"))
      {
        XPDLTransitionRestrictions xpdlTransitionRestrictions = MakeOrGetTransitionRestrictions();

        // Precedence is a converted Route GatewayType, then the Split Type, then the Join Type.
        if (HasChildElement("Route") && GetChildElement("Route").HasAttribute("GatewayType"))
        {
          XPDLRoute xpdlRoute = MakeOrGetRoute();
          gatewayTypeStr = XPDLRoute.XpdlGatewayTypeToSplitJoinType(
            xpdlRoute.GetAttribute("GatewayType"));
        }
        else if (xpdlTransitionRestrictions.Split != null)
        {
          gatewayTypeStr = xpdlTransitionRestrictions.Split.GetAttribute("Type");
        }
        else if (xpdlTransitionRestrictions.Join != null)
        {
          gatewayTypeStr = xpdlTransitionRestrictions.Join.GetAttribute("Type");
        }
      }

      if(HasChildElement("Route"))
      {
        success &= MakeOrGetRoute().ImportTo (bpmnGateway, gatewayTypeStr);
      }
      else
      {
        // Without a Route child, the static UpdateGateway sets the gateway from the type string
        // alone, with null as its third argument.
        XPDLRoute.UpdateGateway (bpmnGateway, gatewayTypeStr, null);
      }

      return success;
    }

    #endregion // Converting Methods
    
    #region Constant Fields

    /// <summary>
    /// The sequence in which Activity child elements are ordered, returned through ChildNameOrder.
    /// </summary>
    static string[] ActivityChildNameOrder = new string []
      {
        "Description",
        "Limit",
        "Route",
        "Implementation",
        "BlockActivity",
        "Event",
        "Transaction",
        "Performer",
        "Performers",
        "Priority",
        "Deadline",
        "SimulationInformation",
        "Icon",
        "Documentation",
        "TransitionRestrictions",
        "ExtendedAttributes",
        "DataFields",
        "InputSets",
        "OutputSets",
        "IORules",
        "Loop",
        "Assignments",
        "Object",
        "NodeGraphicsInfos"
      };

    #endregion // Constant Fields
  }
}
