/*
 * Models a BPEL assign activity whose copy children each pair a from source with a to target.
 * Copies are built either directly or from a BPMN assignment supporting type. Copy.Make reads the
 * assignment's SourceType and TargetType attributes to choose which From and To constructors to
 * use. ConvertInto produces no BPMN object for an assign.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
  public class BPELAssign : BPELActivity
  {
    /// <summary>
    /// Child name order exposed through the ChildNameOrder override: target, then source, then
    /// copy.
    /// </summary>
    private static string[] AssignChildNameOrder = new string[] { "target", "source", "copy" };

    protected override string[] ChildNameOrder
    {
      get { return AssignChildNameOrder; }
    }

    public BPELAssign(BPELDocument document, bool isLoading) : base("assign", document, isLoading) { }

    /// <summary>
    /// Builds a single copy of an expression into a whole variable; the To gets no part or query
    /// attribute because both are passed as null.
    /// </summary>
    public BPELAssign(string pmId, string name, string fromExpression, string toVariable, BPELDocument document) 
      : base("assign", pmId, name, document)
    {
      AppendChild(new Copy(new Copy.From(fromExpression, document), new Copy.To(toVariable, null, null, document), document));
    }
  
    /// <summary>
    /// Every item in copies must be a Copy, since the foreach casts each one.
    /// </summary>
    public BPELAssign(string pmId, string name, ArrayList copies, BPELDocument document)
      : base("assign", pmId, name, document)
    {
      foreach (Copy copy in copies)
      {
	AppendChild(copy);
      }
    }

    public override void ConvertInto(BPMNPool containingPool, 
				     BPMNSubProcess containingSubProcess, 
				     out BPMNFlowObject startFlowObject, 
				     out BPMNSequenceFlow outgoingSequenceFlow)
    {
      // Both outputs are null, so BPELWhile.ConvertInto, which skips children whose start object
      // is null, adds no flow for an assign.
      startFlowObject = null;
      outgoingSequenceFlow = null;
    }

    public class Copy : BPELElement
    {
      public Copy(BPELDocument document, bool isLoading) : base("copy", document, isLoading) { }

      public Copy(From from, To to, BPELDocument document) : base("copy", document, false)
      {
	AppendChild(from);
	AppendChild(to);
      }
  
      /// <summary>
      /// Returns null when assignment is null, when SourceType is neither Variable nor Expression,
      /// or when TargetType is not Variable, since a copy is only built when both ends exist.
      /// </summary>
      public static Copy Make(BPMNSupportingType assignment, BPELDocument document)
      {
	From from = null;
	To to = null;

	if (assignment != null)
	{
	  if (assignment.GetAttributeByName("SourceType").GetStringAttributeValue().Equals("Variable"))
	  {
	    BPMNAttribute fromAsg = assignment.GetAttributeByNameIfConditionsFulfilled("From");
	    // A variable source takes its name, optional part and optional query from the From
	    // attribute.
	    from = new Copy.From(SupportingTypeUtil.Instance.GetVariableName(fromAsg), SupportingTypeUtil.Instance.GetVariablePart(fromAsg), SupportingTypeUtil.Instance.GetVariableQuery(fromAsg), document);
	  }
	  else if (assignment.GetAttributeByName("SourceType").GetStringAttributeValue().Equals("Expression"))
	  {
	    from = new Copy.From(BPELUtil.Instance.GetExpression(assignment.GetAttributeByNameIfConditionsFulfilled("From")), document);
	  }

	  if (assignment.GetAttributeByName("TargetType").GetStringAttributeValue().Equals("Variable"))
	  {
	    BPMNAttribute toAsg = assignment.GetAttributeByNameIfConditionsFulfilled("To");
	    to = new Copy.To(SupportingTypeUtil.Instance.GetVariableName(toAsg), SupportingTypeUtil.Instance.GetVariablePart(toAsg), SupportingTypeUtil.Instance.GetVariableQuery(toAsg), document);
	  }
	}
      
	if (to != null && from != null)
	{
	  return new Copy(from, to, document);
	}

	return null;
      }
      
      public class From : BPELElement
      {
	public From(BPELDocument document, bool isLoading) : base("from", document, isLoading) { }

	/// <summary>
	/// In the expression form, only the expression attribute is written.
	/// </summary>
	public From(string expression, BPELDocument document) : base("from", document, false)
	{
	  SetAttribute("expression", expression);
	}

	/// <summary>
	/// The variable attribute is always set; part and query are written only when non-null and
	/// non-empty, so an empty string leaves the attribute out.
	/// </summary>
	public From(string variable, string part, string query, BPELDocument document) : base("from", document, false)
	{
	  SetAttribute("variable", variable);
	  if (part != null && part.Length > 0)
	  {
	    SetAttribute("part", part);
	  }
	  if (query != null && query.Length > 0)
	  {
	    SetAttribute("query", query);
	  }
	}
      }
  
      public class To : BPELElement
      {
	public To(BPELDocument document, bool isLoading) : base("to", document, isLoading) { }

	/// <summary>
	/// Uses the same attribute rules as the variable form of From.
	/// </summary>
	public To(string variable, string part, string query, BPELDocument document) : base("to", document, false)
	{
	  SetAttribute("variable", variable);
	  if (part != null && part.Length > 0)
	  {
	    SetAttribute("part", part);
	  }
	  if (query != null && query.Length > 0)
	  {
	    SetAttribute("query", query);
	  }
	}
      }
    }
  }
}
