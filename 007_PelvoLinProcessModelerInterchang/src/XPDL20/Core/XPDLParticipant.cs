/*
 * Fills an XPDL Participant element, either from a lane or from a bare id and performer name, and
 * gives it a role type when it has none.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Beschreibung für XPDLParticipant.
	/// </summary>
	public class XPDLParticipant : XPDLElement
	{
		private static string[] ParticipantChildNameOrder = new string[]
			{			
				"ParticipantType",
				"Description",
				"ExternalReference",
				"ExtendedAttributes"
			};

		protected override string[] ChildNameOrder { get { return ParticipantChildNameOrder; } }

		public XPDLParticipant(XPDLDocument document, bool isLoading) : 
			base("Participant", document, isLoading)
		{}

		public void Update(BPMNLane lane)
		{
			this.SetIdAndName(lane);
			
			// An existing ParticipantType is kept. Only a missing one is added, as ROLE, at the
			// position set by the child name order.
			if (!this.HasChildElement("ParticipantType"))
			{
				this.InsertChildOrdered(new XPDLParticipantType(
					XPDLParticipantType.ParticipantType.ROLE,
					this.XpdlDocument));
			}
		}

		public void Update(string id, string performer)
		{
			SetId(id);
			SetName(performer);
			if (!this.HasChildElement("ParticipantType"))
			{
				this.InsertChildOrdered(new XPDLParticipantType(
					XPDLParticipantType.ParticipantType.ROLE,
					this.XpdlDocument));
			}
		}
	}
}
