/*
 * Shows a WSDL partner link type as a tree node whose children are its roles, added in
 * CreateChildren rather than in the constructor.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
    /// <summary>
    /// Tree node for WSDL PartnerLinkType element.
    /// </summary>
    public class WSDLPartnerLinkTypeNode : WSDLElementNode
    {
        private WSDLPartnerLinkType partnerLinkType;

        public WSDLPartnerLinkTypeNode(
            WSDLDefinitions definitions, WSDLPartnerLinkType partnerLinkType)
            : base(definitions, partnerLinkType,
            PelvoLin.ProcessModeler.Interchange.WSDL.WSDLImageList.Instance.PartnerLinkType)
        {
            this.partnerLinkType = partnerLinkType;
            // AddDummy is called only when the partner link type has one or more roles; with zero
            // roles it is skipped.
            if (partnerLinkType.Roles.Count > 0)
            {
                AddDummy();
            }
        }

        protected override void CreateChildren()
        {
            // Each role becomes a WSDLRoleNode that shares the same definitions, in the order the
            // Roles collection yields them.
            foreach (WSDLRole role in partnerLinkType.Roles)
            {
                Nodes.Add(new WSDLRoleNode(Definitions, role));
            }
        }
    }
}
