using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType
{
	/// <summary>
	/// Reads and writes the texts that supporting-type values of attributes hold: the body of an
	/// Expression, the name of a Message, of a Participant (its Role or Entity) and of a
	/// Variable with its part and query, the interface, operation and participant of a
	/// WebService. Each takes the attribute whose value the supporting type is; an attribute
	/// that is null or holds no such value reads as empty (names too) and is not written.
	/// </summary>
	public class SupportingTypeUtil
	{
		public static readonly SupportingTypeUtil Instance = new SupportingTypeUtil();

		private SupportingTypeUtil()
		{
		}

		/// <summary>The supporting-type value of the attribute; with create one is made (of the attribute's type) when it holds none.</summary>
		private static BPMNSupportingType GetValue(BPMNAttribute attribute, bool create)
		{
			if (attribute == null)
				return null;
			BPMNSupportingType value = attribute.GetAttributeValue() as BPMNSupportingType;
			if (value == null && create && attribute.Type == PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.SupportingType)
			{
				value = BPMNElementFactory.GetInstance().CreateSupporingType(attribute.TypeRefName);
				attribute.SetAttributeValue(value);
			}
			return value;
		}

		/// <summary>The text of the named attribute of the attribute's supporting-type value; empty when there is none.</summary>
		private static string GetText(BPMNAttribute attribute, string name)
		{
			BPMNSupportingType value = GetValue(attribute, false);
			BPMNAttribute inner = value != null ? value.GetAttributeByName(name) : null;
			return inner != null ? inner.GetStringAttributeValue() : string.Empty;
		}

		private static void SetText(BPMNAttribute attribute, string name, string text)
		{
			BPMNSupportingType value = GetValue(attribute, true);
			BPMNAttribute inner = value != null ? value.GetAttributeByName(name) : null;
			if (inner != null)
				inner.SetStringAttributeValue(text ?? string.Empty);
		}

		#region Expression

		/// <summary>The body of the Expression the attribute holds; empty when it holds none.</summary>
		public string GetExpressionBody(BPMNAttribute expressionAttribute)
		{
			return GetText(expressionAttribute, "ExpressionBody");
		}

		/// <summary>Sets the body of the Expression the attribute holds (one is made when it holds none).</summary>
		public void SetExpressionBody(BPMNAttribute expressionAttribute, string body)
		{
			SetText(expressionAttribute, "ExpressionBody", body);
		}

		/// <summary>The sequence flow gets the condition: its condition type becomes Expression with the body.</summary>
		public void SetExpressionBody(BPMNSequenceFlow sequenceFlow, string body)
		{
			if (sequenceFlow == null)
				return;
			if (!sequenceFlow.IsConditionTypeExpression())
				sequenceFlow.SetConditionTypeExpression();
			SetExpressionBody(sequenceFlow.GetAttributeByName("ConditionExpression"), body);
		}

		public bool HasEmptyExpressionBody(BPMNAttribute expressionAttribute)
		{
			return GetExpressionBody(expressionAttribute).Trim().Length == 0;
		}

		#endregion

		#region Message

		public string GetMessageName(BPMNAttribute messageAttribute)
		{
			return GetText(messageAttribute, "Name");
		}

		public void SetMessageName(BPMNAttribute messageAttribute, string name)
		{
			SetText(messageAttribute, "Name", name);
		}

		#endregion

		#region Participant

		/// <summary>The name of the Participant the attribute holds: that of its Role, or of its Entity when it is one.</summary>
		public string GetParticipantName(BPMNAttribute participantAttribute)
		{
			BPMNSupportingType participant = GetValue(participantAttribute, false);
			if (participant == null)
				return string.Empty;
			return GetText(participant.GetAttributeByNameIfConditionsFulfilled(IsEntity(participant) ? "EntityRef" : "RoleRef"), "Name");
		}

		/// <summary>
		/// Sets the name of the Participant the attribute holds (one is made when it holds none):
		/// the name of its Role, or of its Entity when it is one. Null removes the participant.
		/// </summary>
		public void SetParticipantName(BPMNAttribute participantAttribute, string name)
		{
			if (participantAttribute == null)
				return;
			if (name == null)
			{
				participantAttribute.ClearAttributeValues();
				return;
			}
			BPMNSupportingType participant = GetValue(participantAttribute, true);
			if (participant != null)
				SetText(participant.GetAttributeByNameIfConditionsFulfilled(IsEntity(participant) ? "EntityRef" : "RoleRef"), "Name", name);
		}

		private static bool IsEntity(BPMNSupportingType participant)
		{
			BPMNAttribute type = participant.GetAttributeByName("ParticipantType");
			return type != null && type.GetStringAttributeValue() == "Entity";
		}

		#endregion

		#region Variable

		public string GetVariableName(BPMNAttribute variableAttribute)
		{
			return GetText(variableAttribute, "Name");
		}

		public string GetVariablePart(BPMNAttribute variableAttribute)
		{
			return GetText(variableAttribute, "Part");
		}

		public string GetVariableQuery(BPMNAttribute variableAttribute)
		{
			return GetText(variableAttribute, "Query");
		}

		#endregion

		#region WebService

		public string GetWebServiceInterface(BPMNAttribute webServiceAttribute)
		{
			return GetText(webServiceAttribute, "Interface");
		}

		public string GetWebServiceOperation(BPMNAttribute webServiceAttribute)
		{
			return GetText(webServiceAttribute, "Operation");
		}

		/// <summary>The name of the participant of the WebService the attribute holds.</summary>
		public string GetWebServiceParticipant(BPMNAttribute webServiceAttribute)
		{
			BPMNSupportingType webService = GetValue(webServiceAttribute, false);
			if (webService == null)
				return string.Empty;
			BPMNAttribute participant = webService.GetAttributeByName("Participant") ?? webService.GetAttributeByName("ParticipantRef");
			return GetParticipantName(participant);
		}

		#endregion
	}
}
