/*
 * Wraps one XLANGSElement and fills it from BPMN data. It sets the name, copies Documentation as
 * analyst comments, and builds ParentLinkAttr as the parent's link name, "_", then the element's
 * own link name, using two mapping tables. UpdateElement picks the ListenBranch link type when the
 * BPMN element follows an event exclusive gateway.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Elements
{
	/// <summary>
	/// Summary description for ElementUpdater.
	/// </summary>
	public class ElementUpdater
	{
    /// <summary>
    /// ListenBranch changes only the parent-side name, and only when the parent itself is a
    /// ListenBranch.
    /// </summary>
    public enum ParentLinkType { Normal = 0, ListenBranch = 1 };
    private const string ParentLinkSeparator = "_";
    private XLANGSElement xlangsElement;
    
    public ElementUpdater   (XLANGSElement xlangsElement)
    {
      this.xlangsElement = xlangsElement;
    }

    public virtual void UpdateElement (BPMNElement bpmnElement)
    {
      this.UpdateNameAndDescription (bpmnElement);

      this.UpdateParentLink (XLANGSUtil.Instance.FollowsEventXOR (bpmnElement) ?
        ParentLinkType.ListenBranch : ParentLinkType.Normal);
    }

    public void UpdateNameAndDescription (BPMNElement bpmnElement)
    {
      if (bpmnElement != null)
      {
        this.xlangsElement.NameProperty = bpmnElement.GetName ();
        string analystComments = bpmnElement.GetAttributeByName ("Documentation").GetStringAttributeValue ();

        // Documentation is copied only when it is non-empty and is neither RTF nor a
        // related-document value.
        if (analystComments != null && analystComments.Length > 0 && 
          !BPMNObject.IsRTFValue (analystComments) && !BPMNObject.IsRelatedDocument (analystComments))
        {          
          this.xlangsElement.SetProperty ("AnalystComments", analystComments);
        }  
      }
    }

    public void UpdateParentLink ()
    {
      UpdateParentLink (ParentLinkType.Normal);
    }

    protected void UpdateParentLink (ParentLinkType parentLinkType)
    {
      // Writes only when both sides map to a name; otherwise any existing ParentLinkAttr is left
      // alone. Example: a Receive under a Scope gives "ComplexStatement_Statement", while a Catch
      // under a Scope gives "Scope_Catch".
      string typeName = TypeToLinkName (this.xlangsElement.TypeAttr);

      string parentTypeName = (this.xlangsElement.ParentNode is XLANGSElement) ? 
        ParentTypeToLinkName (((XLANGSElement) this.xlangsElement.ParentNode).TypeAttr,
        this.xlangsElement.TypeAttr, parentLinkType) : null;

      if (parentTypeName != null && typeName != null)
      {
        this.xlangsElement.ParentLinkAttr = parentTypeName + ParentLinkSeparator + typeName;
      }
    }

    public XLANGSElement XlangsElement
    {
      get { return this.xlangsElement; }
    }
    
    protected XLANGSDocument XlangsDocument 
    {
      get { return this.xlangsElement.XlangsDocument; }
    }

    /// <summary>
    /// Maps an element's own type: statements become "Statement", the three branch types become
    /// "Branch", and LongRunningTransaction becomes "Transaction". Catch and the declaration-style
    /// types keep their names, and any other type gives null.
    /// </summary>
    private static string TypeToLinkName (string type)
    {
      switch (type)
      {
        case "Call" :
        case "Compensate" :
        case "Construct" :
        case "Decision" : 
        case "Delay" :
        case "Listen" :
        case "Parallel" :
        case "Receive" :
        case "Scope" :
        case "Send" :
        case "Task" :
        case "Terminate" :
        case "Throw" :
        case "VariableAssignment" : 
        case "While" :
          return "Statement";
        
        case "DecisionBranch" :
        case "ListenBranch" :
        case "ParallelBranch" :
          return "Branch";

        case "Catch" :
          return "Catch";

        case "Compensation" :
        case "Module" :
        case "ServiceBody" :
        case "ServiceDeclaration" :
        case "VariableDeclaration" :
          return type;

        case "LongRunningTransaction" :
          return "Transaction";

        default :
          return null;
      }
    }

    private static string ParentTypeToLinkName (string parentType, string type, ParentLinkType parentLinkType)
    {
      // This case produces "ListenBranch_…" links, which ListenUpdater later detects by prefix;
      // otherwise a ListenBranch parent maps to "ComplexStatement".
      if (parentLinkType == ParentLinkType.ListenBranch && parentType == "ListenBranch")
      {
        return parentType;
      }

      switch (parentType)
      {
        case "Call" :
        case "Compensate" :
        case "Delay" :
        case "Receive" :
        case "Send" :
        case "Terminate" :
        case "Throw" :
        case "VariableAssignment" :
          return "Statement";

        case "Decision" :
        case "Listen" :
        case "Parallel" :
          return "ReallyComplexStatement";

        case "Construct" :
        case "DecisionBranch" :
        case "ListenBranch" :
        case "ParallelBranch" :
        case "Task" :
        case "While" :
          return "ComplexStatement";

        case "Catch" :
          return "Catch";

        case "Scope" :
				{
          // A Scope parent's name depends on the child type: Catch, Compensation and
          // LongRunningTransaction give "Scope", and all other children give "ComplexStatement".
          if (type == "Catch" || type == "Compensation" || type == "LongRunningTransaction")
          {
            return "Scope";
          }
          else
          {
            return "ComplexStatement";
          }
        }

        case "Compensation" :
        case "Module" :
        case "ServiceBody" :
        case "ServiceDeclaration" :
        case "VariableDeclaration" :
          return parentType;

        case "LongRunningTransaction" :
          return "Transaction";

        default :
          return null;
      }
    }
	}
}
