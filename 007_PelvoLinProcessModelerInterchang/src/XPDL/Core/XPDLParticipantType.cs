/*
 * Creates an XPDL "ParticipantType" element whose Type attribute names one of six participant
 * kinds. The loading constructor writes no Type attribute. The other constructor maps the nested
 * enum to an uppercase string equal to the member's name, and this string is the only attribute it
 * sets.
 */
using System;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    //=========================================================================
    //  Class        - XPDLParticipantType
    //  Project      - ProcessModeler
    //  Description  - XPDLParticipantType Class of ProcessModeler
    //  Date Written - 2006/02/27
    //=========================================================================
    public class XPDLParticipantType : XPDLElement
    {
        // -------------------------------------------------------------------------
        // Constructor
        // -------------------------------------------------------------------------
        public XPDLParticipantType(XPDLDocument document, bool isLoading)
            : base("ParticipantType", document, isLoading) { }
        // -------------------------------------------------------------------------
        public XPDLParticipantType(XPDLParticipantType.ParticipantType participantType, XPDLDocument document)
            : base("ParticipantType", document, false)
        {
            // Every path through the switch assigns this, including the default, so it is always
            // set before SetAttribute reads it.
            string participantTypeStr;
            // Each named case writes the member's own name. SYSTEM, and any integer outside the
            // enum such as (ParticipantType)42, reach the default and become "SYSTEM".
            switch (participantType)
            {
                case ParticipantType.RESOURCE_SET:
                    participantTypeStr = "RESOURCE_SET";
                    break;
                case ParticipantType.RESOURCE:
                    participantTypeStr = "RESOURCE";
                    break;
                case ParticipantType.ROLE:
                    participantTypeStr = "ROLE";
                    break;
                case ParticipantType.ORGANIZATIONAL_UNIT:
                    participantTypeStr = "ORGANIZATIONAL_UNIT";
                    break;
                case ParticipantType.HUMAN:
                    participantTypeStr = "HUMAN";
                    break;
                default:
                    participantTypeStr = "SYSTEM";
                    break;
            }
            // Type is written once, after the switch has picked the string.
            SetAttribute("Type", participantTypeStr);
        }
        // =====================================================================
        // EnumType : PmParticipant
        // =====================================================================
        public enum ParticipantType { RESOURCE_SET, RESOURCE, ROLE, ORGANIZATIONAL_UNIT, HUMAN, SYSTEM }
    }
}
