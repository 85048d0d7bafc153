using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>
	/// A gateway: Exclusive (data- or event-based), Inclusive, Complex or Parallel. Its gates
	/// (one for each outgoing sequence flow) are kept in the Gates attribute.
	/// </summary>
	public class BPMNGateway : BPMNFlowObject
	{
		public const string GATEWAY_TYPE_EXCL = "Exclusive";
		public const string GATEWAY_TYPE_INCL = "Inclusive";
		public const string GATEWAY_TYPE_COMPLEX = "Complex";
		public const string GATEWAY_TYPE_PARALLEL = "Parallel";
		public const string EXCLUSIVE_TYPE_DATA = "Data";
		public const string EXCLUSIVE_TYPE_EVENT = "Event";

		public BPMNGateway() : base("Gateway")
		{
		}

		public string GetGatewayType()
		{
			return GetAttributeText("GatewayType");
		}

		public bool IsXORGateway()
		{
			return GetGatewayType() == GATEWAY_TYPE_EXCL;
		}

		public bool IsXORDataGateway()
		{
			if (!IsXORGateway())
				return false;
			BPMNAttribute exclusiveType = GetAttributeByName("ExclusiveType");
			return exclusiveType == null || exclusiveType.GetStringAttributeValue() != EXCLUSIVE_TYPE_EVENT;
		}

		public bool IsXOREventGateway()
		{
			return IsXORGateway() && GetAttributeText("ExclusiveType") == EXCLUSIVE_TYPE_EVENT;
		}

		public bool IsORGateway()
		{
			return GetGatewayType() == GATEWAY_TYPE_INCL;
		}

		public bool IsComplexGateway()
		{
			return GetGatewayType() == GATEWAY_TYPE_COMPLEX;
		}

		public bool IsANDGateway()
		{
			return GetGatewayType() == GATEWAY_TYPE_PARALLEL;
		}

		/// <summary>The gates of the gateway.</summary>
		public ArrayList GetGates()
		{
			ArrayList gates = new ArrayList();
			BPMNAttribute attribute = GetAttributeByName("Gates");
			if (attribute != null)
				foreach (object value in attribute.GetAttributeValuesCollection())
					if (value is BPMNGate)
						gates.Add(value);
			return gates;
		}

		public BPMNGate GetGateBySequenceFlow(BPMNSequenceFlow sequenceFlow)
		{
			foreach (BPMNGate gate in GetGates())
				if (gate.GetOutgoingSequenceFlow() == sequenceFlow)
					return gate;
			return null;
		}

		public bool ContainsGateBySequenceFlow(BPMNSequenceFlow sequenceFlow)
		{
			return GetGateBySequenceFlow(sequenceFlow) != null;
		}

		/// <summary>
		/// Brings the conditions of the outgoing sequence flows in line with the gateway type: a
		/// parallel or event-based gateway's flows have none; a data-based exclusive or inclusive
		/// gateway's flows without one get an expression, and at most one flow stays default.
		/// </summary>
		public void CheckSequenceFlowConditions()
		{
			ArrayList flows = GetOutgoingSequenceFlows();
			if (IsANDGateway() || IsXOREventGateway())
			{
				foreach (BPMNSequenceFlow flow in flows)
					if (!flow.IsConditionTypeNone())
						flow.SetConditionTypeNone();
				return;
			}
			if (flows.Count < 2)
				return;
			bool defaultSeen = false;
			foreach (BPMNSequenceFlow flow in flows)
			{
				if (flow.IsConditionTypeDefault())
				{
					if (defaultSeen)
						flow.SetConditionTypeExpression();
					defaultSeen = true;
				}
				else if (flow.IsConditionTypeNone())
					flow.SetConditionTypeExpression();
			}
		}
	}
}
