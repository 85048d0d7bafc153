/*
 * Shows a WSDL role as a tree node with at most one child, a plain TreeNode named after the role's
 * port type that uses the port type image for both normal and selected states.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
    /// <summary>
    /// Tree node for WSDL Role element.
    /// </summary>
    public class WSDLRoleNode : WSDLElementNode
    {
        private WSDLRole role;

        public WSDLRoleNode(WSDLDefinitions definitions, WSDLRole role)
            : base(definitions, role,
                PelvoLin.ProcessModeler.Interchange.WSDL.WSDLImageList.Instance.Role)
        {
            this.role = role;

            // A null or empty PortTypeName means there is no child, so AddDummy is skipped;
            // CreateChildren repeats the same test.
            if (role.PortTypeName != null && role.PortTypeName != "")
            {
                AddDummy();
            }
        }

        protected override void CreateChildren()
        {
            if (role.PortTypeName != null && role.PortTypeName != "")
            {
                // The child is a plain TreeNode, not a WSDLElementNode, so it carries only the
                // port type name as text.
                Nodes.Add(new TreeNode(role.PortTypeName,
                    PelvoLin.ProcessModeler.Interchange.WSDL.WSDLImageList.Instance.PortType,
                    PelvoLin.ProcessModeler.Interchange.WSDL.WSDLImageList.Instance.PortType));
            }
        }
    }
}
