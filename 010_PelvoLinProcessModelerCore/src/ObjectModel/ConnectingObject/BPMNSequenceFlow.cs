/*
 * A sequence flow links two flow objects and keeps its condition type as the text of the
 * ConditionType attribute. The typed getters rely on CanConnect admitting only flow objects, empty
 * text reads as None, and making a flow default turns any other default flow leaving the same
 * source into an expression.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject
{
	/// <summary>A sequence flow between two flow objects, with a condition type (None, Expression, Default).</summary>
	public class BPMNSequenceFlow : BPMNConnectingObject
	{
		public const string FLOW_CONDITION_TYPE_NONE = "None";
		public const string FLOW_CONDITION_TYPE_EXPRESSION = "Expression";
		public const string FLOW_CONDITION_TYPE_DEFAULT = "Default";

		public BPMNSequenceFlow() : base("SequenceFlow")
		{
		}

		/// <summary>Sequence flows connect flow objects only.</summary>
		protected override bool CanConnect(BPMNElement element)
		{
			return element is BPMNFlowObject;
		}

		/// <summary>
		/// The cast holds because SetSource accepts only elements CanConnect allows; with no
		/// source, null is returned.
		/// </summary>
		public new BPMNFlowObject GetSource()
		{
			return (BPMNFlowObject)base.GetSource();
		}

		public new BPMNFlowObject GetTarget()
		{
			return (BPMNFlowObject)base.GetTarget();
		}

		private string ConditionType
		{
			get { return GetAttributeText("ConditionType"); }
		}

		public bool IsConditionTypeNone()
		{
			// Empty attribute text also counts as None, so a flow never given a condition type
			// reads as None.
			return ConditionType == FLOW_CONDITION_TYPE_NONE || ConditionType.Length == 0;
		}

		public bool IsConditionTypeExpression()
		{
			return ConditionType == FLOW_CONDITION_TYPE_EXPRESSION;
		}

		public bool IsConditionTypeDefault()
		{
			return ConditionType == FLOW_CONDITION_TYPE_DEFAULT;
		}

		public void SetConditionTypeNone()
		{
			SetAttributeText("ConditionType", FLOW_CONDITION_TYPE_NONE);
		}

		public void SetConditionTypeExpression()
		{
			SetAttributeText("ConditionType", FLOW_CONDITION_TYPE_EXPRESSION);
		}

		/// <summary>Makes the flow the default of its source; a former default flow of the source gets an expression.</summary>
		public void SetConditionTypeDefault()
		{
			// Without a source there are no sibling flows to demote, so only this flow's type
			// changes.
			BPMNFlowObject source = GetSource();
			if (source != null)
				foreach (BPMNSequenceFlow other in source.GetOutgoingSequenceFlows())
					if (other != this && other.IsConditionTypeDefault())
						other.SetConditionTypeExpression();
			SetAttributeText("ConditionType", FLOW_CONDITION_TYPE_DEFAULT);
		}
	}
}
