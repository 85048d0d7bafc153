using System;
using System.Collections;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.Simulation.Validator
{
	/// <summary>
	/// A flow object's KPI active and wait times must not be negative.
	/// </summary>
	public class SimulationIntraValidator : EmptyValidator
	{
		public override void Validate(BPMNFlowObject flowObject)
		{
			SystemDefinedAttribute duration = flowObject.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
			if (duration == null)
			{
				return;
			}
			if (Seconds(duration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationActiveTime)) < 0
				|| Seconds(duration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationWaitTime)) < 0)
			{
				flowObject.AddViolation(TViolationCode.SIMULATION_NEGATIVE_DURATION);
			}
		}

		private static double Seconds(SystemDefinedAttribute sda)
		{
			if (sda == null || sda.Value == null)
			{
				return 0;
			}
			double value;
			return double.TryParse(Convert.ToString(sda.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}

	/// <summary>
	/// The probabilities set on the outgoing sequence flows of an exclusive split may not add up
	/// to more than 100 %, nor to less when every flow has one.
	/// </summary>
	public class SimulationInterValidator : EmptyValidator
	{
		public override void Validate(BPMNGateway gateway)
		{
			BPMNAttribute type = gateway.GetAttributeByName("GatewayType");
			if (type != null && type.GetStringAttributeValue() != "Exclusive")
			{
				return;
			}
			ArrayList flows = gateway.GetOutgoingSequenceFlows();
			if (flows.Count < 2)
			{
				return;
			}
			double sum = 0;
			bool allSet = true;
			foreach (BPMNSequenceFlow flow in flows)
			{
				SystemDefinedAttribute sda = flow.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);
				double value;
				if (sda == null || sda.Value == null || !double.TryParse(Convert.ToString(sda.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					allSet = false;
					continue;
				}
				sum += value;
			}
			if (sum > 100.0001 || (allSet && sum < 99.9999))
			{
				gateway.AddViolation(TViolationCode.SIMULATION_PROBABILITY_SUM);
			}
		}
	}

	/// <summary>
	/// A process to simulate needs somewhere to start: a start event, or a flow object without
	/// incoming sequence flow.
	/// </summary>
	public class SimulationDeepValidator : EmptyValidator
	{
		public override void Validate(BPMNProcess process)
		{
			bool hasFlowObject = false;
			foreach (object element in process.GetGraphicalElements())
			{
				if (element is BPMNStartEvent)
				{
					return;
				}
				if (element is BPMNFlowObject)
				{
					hasFlowObject = true;
				}
			}
			if (hasFlowObject)
			{
				process.AddViolation(TViolationCode.SIMULATION_NO_START_EVENT);
			}
		}
	}
}
