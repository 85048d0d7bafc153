/*
 * Wraps the XPDL ParticipantType element; the constructor writes the enum member's name into the
 * Type attribute.
 */
using PelvoLin.ProcessModeler.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Description of XPDLParticipantType.
	/// </summary>
	public class XPDLParticipantType : XPDLElement
	{
		public XPDLParticipantType(XPDLDocument document, bool isLoading) :
			base("ParticipantType", document, isLoading)
		{
		}

		public XPDLParticipantType(ParticipantType participantType,
			XPDLDocument document) :
			base("ParticipantType", document, false)
		{
			string type;
			switch (participantType)
			{
				case ParticipantType.RESOURCE_SET:
					type ="RESOURCE_SET";
					break;
				case ParticipantType.RESOURCE:
					type = "RESOURCE";
					break;
				case ParticipantType.ROLE:
					type = "ROLE";
					break;
				case ParticipantType.ORGANIZATIONAL_UNIT:
					type = "ORGANIZATIONAL_UNIT";
					break;
				case ParticipantType.HUMAN:
					type = "HUMAN";
					break;
				// SYSTEM and any value outside the five named cases, such as an undefined cast
				// integer, both produce "SYSTEM".
				default:
					type = "SYSTEM";
					break;
			}
			SetAttribute("Type", type);
		}

		public enum ParticipantType
		{
			RESOURCE_SET = 0,
			RESOURCE = 1,
			ROLE = 2,
			ORGANIZATIONAL_UNIT = 3,
			HUMAN = 4,
			SYSTEM = 5
		}
	}
}
