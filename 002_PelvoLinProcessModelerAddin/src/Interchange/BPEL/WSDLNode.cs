/*
 * Builds a lazily filled Windows Forms tree of WSDL content (messages and their parts, port types,
 * operations, faults and partner link types) for the BPEL form. A node that has content gets a
 * placeholder child so the tree shows an expand glyph. Load replaces that placeholder with real
 * children, built once by the subclass's CreateChildren, and then refreshes the fonts.
 * UpdateAppearance walks the subtree and bolds the nodes whose IsCurrentlyAssigned matches the
 * form's current assignment. The Get...Node lookups walk down from a document node, forcing Load
 * at each level, to reach the node for a given operation or fault.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
// ReSharper disable once InconsistentNaming
    public abstract class WSDLNode : TreeNode
    {
        /// <summary>
        /// The base WSDLElement property returns these definitions, so root, grouping and document
        /// nodes show the whole definitions in the detail viewer.
        /// </summary>
        private WSDLDefinitions definitions;
        /// <summary>
        /// Set by Load and never reset, so each node builds its children at most once.
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// The same image is used for the normal and the selected state.
        /// </summary>
        protected WSDLNode(WSDLDefinitions definitions, string name, int imageIndex) :
            base(name, imageIndex, imageIndex)
        {
            this.definitions = definitions;
        }

        /// <summary>
        /// Keeps both indices equal so the icon does not change when the node is selected.
        /// </summary>
        protected void SetImageIndex(int imageIndex)
        {
            ImageIndex = imageIndex;
            SelectedImageIndex = imageIndex;
        }

        public WSDLDefinitions Definitions
        {
            get { return definitions; }
        }

        /// <summary>
        /// Clearing first removes the "null" placeholder from AddDummy before the real children are
        /// added. Fonts are refreshed only on the first load; later calls do nothing, so callers
        /// refresh fonts by calling UpdateAppearance directly.
        /// </summary>
        public virtual void Load(BPELForm.CurrentlyAssigned currentlyAssigned)
        {
            if (!loaded)
            {
                Nodes.Clear();
                CreateChildren();
                loaded = true;
                UpdateAppearance(currentlyAssigned);
            }
        }

        /// <summary>
        /// Subclasses add their child nodes to Nodes here; leaf nodes leave it empty.
        /// </summary>
        protected abstract void CreateChildren();

        /// <summary>
        /// The node must be attached to a TreeView, because the fonts are built from TreeView.Font.
        /// A new Font is created on every call for this node and for each plain child.
        /// </summary>
        public virtual void UpdateAppearance(BPELForm.CurrentlyAssigned currentlyAssigned)
        {
            NodeFont = IsCurrentlyAssigned(currentlyAssigned)
                ? new System.Drawing.Font(TreeView.Font, System.Drawing.FontStyle.Bold)
                : new System.Drawing.Font(TreeView.Font, System.Drawing.FontStyle.Regular);
            // WSDLNode children recurse, so the whole subtree is updated. Plain TreeNode children,
            // such as an operation's input and output entries or the placeholder, are only reset
            // to regular.
            foreach (TreeNode treeNode in Nodes)
            {
                if (treeNode is WSDLNode)
                {
                    ((WSDLNode)treeNode).UpdateAppearance(currentlyAssigned);
                    continue;
                }
                treeNode.NodeFont = new System.Drawing.Font(TreeView.Font, System.Drawing.FontStyle.Regular);
            }
        }

        /// <summary>
        /// Opens a modal XML viewer on the node's element, titled with the node text; does nothing
        /// when the element is null.
        /// </summary>
        public void ShowDetail(Control owner)
        {
            if (WSDLElement != null)
            {
                var xmlViewerForm = new XmlViewerForm();
                xmlViewerForm.Init(WSDLElement, Text);
                xmlViewerForm.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Element nodes override this to return their own element instead of the definitions.
        /// </summary>
        public virtual WSDLElement WSDLElement
        {
            get { return definitions; }
        }

        /// <summary>
        /// Used when the backing document is not loaded: removes all children and shows the node in
        /// red italics.
        /// </summary>
        protected void SetNotLoaded()
        {
            Nodes.Clear();
            ForeColor = System.Drawing.Color.Red;
            NodeFont = new System.Drawing.Font(TreeView.Font, System.Drawing.FontStyle.Italic);
        }

        /// <summary>
        /// Base nodes never count as assigned, so only the operation and fault overrides can make a
        /// node bold.
        /// </summary>
        protected virtual bool IsCurrentlyAssigned(BPELForm.CurrentlyAssigned currentlyAssigned)
        {
            return false;
        }

        /// <summary>
        /// Adds a placeholder child named "null" so the node can be expanded before its children
        /// exist; Load clears it. Collapse keeps the node closed until the user opens it.
        /// </summary>
        protected void AddDummy()
        {
            Nodes.Add("null");
            Collapse();
        }
    }

    /// <summary>
    /// Groups all messages of the definitions under one node. The placeholder is added only when
    /// there is at least one message, so an empty group shows no expand glyph.
    /// </summary>
    public class WSDLMessageRootNode : WSDLNode
    {
        public WSDLMessageRootNode(WSDLDefinitions definitions, string name) :
            base(definitions, name, WSDLImageList.Instance.Message)
        {
            if (definitions.Messages.Count > 0)
            {
                AddDummy();
            }
        }

        protected override void CreateChildren()
        {
            CreateMessages(Definitions, this);
        }

        /// <summary>
        /// Static so that the All view of a document node can add message nodes directly under
        /// itself, without this grouping node.
        /// </summary>
        public static void CreateMessages(WSDLDefinitions definitions, TreeNode parent)
        {
            foreach (WSDLMessage wsdlMessage in definitions.Messages)
            {
                parent.Nodes.Add(new WSDLMessageNode(definitions, wsdlMessage));
            }
        }
    }

    public class WSDLPortTypeRootNode : WSDLNode
    {
        public WSDLPortTypeRootNode(WSDLDefinitions definitions, string name) :
            base(definitions, name, WSDLImageList.Instance.PortType)
        {
            if (definitions.PortTypes.Count > 0)
            {
                AddDummy();
            }
        }

        protected override void CreateChildren()
        {
            CreatePortTypes(Definitions, this);
        }

        public static void CreatePortTypes(WSDLDefinitions definitions, TreeNode parent)
        {
            foreach (WSDLPortType portType in definitions.PortTypes)
            {
                parent.Nodes.Add(new WSDLPortTypeNode(definitions, portType));
            }
        }

        /// <summary>
        /// Builds a flat list of every operation of every port type, in port type order.
        /// showMessages is false, so these operation nodes get no placeholder and show no expand
        /// glyph.
        /// </summary>
        public static void CreateOperations(WSDLDefinitions definitions, TreeNode parent)
        {
            foreach (WSDLPortType portType in definitions.PortTypes)
            {
                foreach (WSDLOperation operation in portType.Operations)
                {
                    parent.Nodes.Add(new WSDLOperationNode(definitions, operation, false));
                }
            }
        }

        /// <summary>
        /// Builds a flat list of every fault of every operation of every port type. Each fault node
        /// keeps its operation so that IsCurrentlyAssigned can also compare the operation and port
        /// type names.
        /// </summary>
        public static void CreateFaults(WSDLDefinitions definitions, TreeNode parent)
        {
            foreach (WSDLPortType portType in definitions.PortTypes)
            {
                foreach (WSDLOperation operation in portType.Operations)
                {
                    foreach (WSDLFault fault in operation.Faults)
                    {
                        parent.Nodes.Add(new WSDLFaultNode(definitions, operation, fault));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the port type children if needed, then delegates to the first port type node whose
        /// PortType is the same object as the operation's port type. Returns null when no port type
        /// matches.
        /// </summary>
        public WSDLOperationNode GetOperationNode(WSDLOperation wsdlOperation)
        {
            Load(null);
            foreach (TreeNode treeNode in Nodes)
            {
                if (treeNode is WSDLPortTypeNode && ((WSDLPortTypeNode)treeNode).PortType == wsdlOperation.PortType)
                {
                    return ((WSDLPortTypeNode)treeNode).GetOperationNode(wsdlOperation);
                }
            }
            return null;
        }
    }

    public class WSDLPartnerLinkRootNode : WSDLNode
    {
        public WSDLPartnerLinkRootNode(WSDLDefinitions definitions, string name) :
            base(definitions, name, WSDLImageList.Instance.PartnerLinkType)
        {
            if (definitions.PartnerLinkTypes.Count > 0)
            {
                AddDummy();
            }
        }

        protected override void CreateChildren()
        {
            CreatePartnerLinkTypes(Definitions, this);
        }

        public static void CreatePartnerLinkTypes(WSDLDefinitions definitions, TreeNode parent)
        {
            foreach (WSDLPartnerLinkType partnerLinkType in definitions.PartnerLinkTypes)
            {
                parent.Nodes.Add(new WSDLPartnerLinkTypeNode(definitions, partnerLinkType));
            }
        }
    }

    /// <summary>
    /// Base for nodes backed by a single WSDL element. The node text is the element's identifier,
    /// and the detail viewer shows that element.
    /// </summary>
    public abstract class WSDLElementNode : WSDLNode
    {
        private WSDLElement element;

        protected WSDLElementNode(WSDLDefinitions definitions, WSDLElement element, int imageIndex) :
            base(definitions, element.GetIdentifier(), imageIndex)
        {
            this.element = element;
        }

        public override WSDLElement WSDLElement
        {
            get { return element; }
        }
    }

    /// <summary>
    /// Top node for one WSDL document; the ViewType chosen at construction decides which children
    /// Load builds.
    /// </summary>
    public class WSDLDocumentNode : WSDLNode
    {
        private WSDLDocument wsdlDocument;
        private ViewType viewType;

        public enum ViewType
        {
            /// <summary>
            /// Opeartions and Faults list operations or faults flatly; AllGrouped adds three
            /// grouping nodes; All adds message, port type and partner link type nodes directly
            /// under the document.
            /// </summary>
            Opeartions, Faults, AllGrouped, All
        }

        protected WSDLDocumentNode(WSDLDocument wsdlDocument, ViewType viewType) :
            base(wsdlDocument.Definitions, wsdlDocument.DisplayName, WSDLImageList.Instance.Definitions)
        {
            this.wsdlDocument = wsdlDocument;
            this.viewType = viewType;
            // Unlike the grouping nodes, the document node always gets a placeholder, even when
            // the definitions are empty.
            AddDummy();
        }

        public WSDLDocument WsdlDocument
        {
            get { return wsdlDocument; }
        }

        protected override void CreateChildren()
        {
            switch (viewType)
            {
                case ViewType.Opeartions:
                    WSDLPortTypeRootNode.CreateOperations(Definitions, this);
                    break;
                case ViewType.Faults:
                    WSDLPortTypeRootNode.CreateFaults(Definitions, this);
                    break;
                case ViewType.AllGrouped:
                    // The grouping node texts come from localized resources.
                    Nodes.Add(new WSDLMessageRootNode(Definitions, CoreResourceHelper.Instance.GetStringValue("pm.webservice.form.node.messages")));
                    Nodes.Add(new WSDLPortTypeRootNode(Definitions, CoreResourceHelper.Instance.GetStringValue("pm.webservice.form.node.porttypes")));
                    Nodes.Add(new WSDLPartnerLinkRootNode(Definitions, CoreResourceHelper.Instance.GetStringValue("pm.webservice.form.node.partnerlinktypes")));
                    break;
                case ViewType.All:
                    WSDLMessageRootNode.CreateMessages(Definitions, this);
                    WSDLPortTypeRootNode.CreatePortTypes(Definitions, this);
                    WSDLPartnerLinkRootNode.CreatePartnerLinkTypes(Definitions, this);
                    break;
            }
        }

        /// <summary>
        /// When the document is not loaded, the node is shown red and italic and its children are
        /// removed. Otherwise the assignment is passed on only if its prefix equals the document's
        /// BPEL prefix. For any other document null is passed, so nothing under this node turns
        /// bold.
        /// </summary>
        public override void UpdateAppearance(BPELForm.CurrentlyAssigned currentlyAssigned)
        {
            if (!wsdlDocument.Loaded)
            {
                SetNotLoaded();
                return;
            }
            base.UpdateAppearance(currentlyAssigned != null && currentlyAssigned.Prefix.Equals(wsdlDocument.PrefixForBpel) ? currentlyAssigned : null);
        }

        /// <summary>
        /// Only operations and faults are supported; any other element type returns null.
        /// </summary>
        public WSDLNode GetElementNode(WSDLElement wsdlElement)
        {
            if (wsdlElement is WSDLOperation)
            {
                return GetOperationNode((WSDLOperation)wsdlElement);
            }
            if (wsdlElement is WSDLFault)
            {
                return GetFaultNode((WSDLFault)wsdlElement);
            }
            return null;
        }

        /// <summary>
        /// Searches only WSDLPortTypeRootNode children, so it finds nodes only in the AllGrouped
        /// view; the other views return null. Returns the match from the first grouping node that
        /// has one.
        /// </summary>
        public WSDLOperationNode GetOperationNode(WSDLOperation wsdlOperation)
        {
            Load(null);
            foreach (TreeNode treeNode in Nodes)
            {
                if (treeNode is WSDLPortTypeRootNode)
                {
                    var wsdlOperationNode = ((WSDLPortTypeRootNode)treeNode).GetOperationNode(wsdlOperation);
                    if (wsdlOperationNode != null)
                    {
                        return wsdlOperationNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reaches the fault through the node of its parent operation. Returns null when the parent
        /// is not an operation or when that operation's node is not found.
        /// </summary>
        public WSDLFaultNode GetFaultNode(WSDLFault wsdlFault)
        {
            if (wsdlFault.ParentNode is WSDLOperation)
            {
                WSDLOperationNode wsdlOperationNode = GetOperationNode((WSDLOperation)wsdlFault.ParentNode);
                if (wsdlOperationNode != null)
                {
                    return wsdlOperationNode.GetFaultNode(wsdlFault);
                }
            }
            return null;
        }

        /// <summary>
        /// With initiallyExpanded, the children are built at once and the node is expanded;
        /// otherwise they are built on the first Load.
        /// </summary>
        public static WSDLDocumentNode Make(WSDLDocument wsdlDocument, ViewType viewType, bool initiallyExpanded)
        {
            var wsdlDocumentNode = new WSDLDocumentNode(wsdlDocument, viewType);
            if (initiallyExpanded)
            {
                wsdlDocumentNode.CreateChildren();
                wsdlDocumentNode.Expand();
            }
            return wsdlDocumentNode;
        }
    }

    public class WSDLMessageNode : WSDLElementNode
    {
        private WSDLMessage message;

        public WSDLMessageNode(WSDLDefinitions definitions, WSDLMessage message) :
            base(definitions, message, WSDLImageList.Instance.Message)
        {
            this.message = message;
            // Parts become leaf children; the placeholder is added only when the message has at
            // least one part.
            if (message.Parts.Count > 0)
            {
                AddDummy();
            }
        }

        protected override void CreateChildren()
        {
            foreach (WSDLPart wsdlPart in message.Parts)
            {
                Nodes.Add(new WSDLPartNode(Definitions, wsdlPart));
            }
        }
    }

    public class WSDLPartNode : WSDLElementNode
    {
        public WSDLPartNode(WSDLDefinitions definitions, WSDLPart part) :
            base(definitions, part, WSDLImageList.Instance.Part)
        {
        }

        /// <summary>
        /// Parts have no children.
        /// </summary>
        protected override void CreateChildren()
        {
        }
    }

    public class WSDLPortTypeNode : WSDLElementNode
    {
        private WSDLPortType portType;

        public WSDLPortTypeNode(WSDLDefinitions definitions, WSDLPortType portType) :
            base(definitions, portType, WSDLImageList.Instance.PortType)
        {
            this.portType = portType;
            if (portType.Operations.Count > 0)
            {
                AddDummy();
            }
        }

        public WSDLPortType PortType
        {
            get { return portType; }
        }

        protected override void CreateChildren()
        {
            foreach (WSDLOperation wsdlOperation in portType.Operations)
            {
                Nodes.Add(new WSDLOperationNode(Definitions, wsdlOperation, true));
            }
        }

        /// <summary>
        /// Loads the operation children if needed and matches by reference to the WSDLOperation
        /// object. Returns null when the operation is not under this port type.
        /// </summary>
        public WSDLOperationNode GetOperationNode(WSDLOperation wsdlOperation)
        {
            Load(null);
            foreach (TreeNode treeNode in Nodes)
            {
                if (treeNode is WSDLOperationNode && ((WSDLOperationNode)treeNode).Operation == wsdlOperation)
                {
                    return (WSDLOperationNode)treeNode;
                }
            }
            return null;
        }
    }

    public class WSDLOperationNode : WSDLElementNode
    {
        private WSDLOperation operation;

        public WSDLOperationNode(WSDLDefinitions definitions, WSDLOperation operation, bool showMessages) :
            base(definitions, operation, WSDLImageList.Instance.Operation)
        {
            this.operation = operation;
            // Nodes under a port type pass true; the flat Opeartions view passes false, so its
            // operation nodes get no placeholder.
            if (showMessages)
            {
                // A placeholder is added when there is an input or output message name, or at
                // least one fault.
                if (operation.GetInputMessageName() != null || operation.GetOutputMessageName() != null || operation.Faults.Count > 0)
                {
                    AddDummy();
                }
            }
        }

        public WSDLOperation Operation
        {
            get { return operation; }
        }

        /// <summary>
        /// The input and output entries are plain TreeNodes, not WSDLNodes, so they never turn bold
        /// and no lookup can find them.
        /// </summary>
        protected override void CreateChildren()
        {
            var attrInputMessageName = operation.GetInputMessageName();
            var attrOutputMessageName = operation.GetOutputMessageName();
            if (attrInputMessageName != null)
            {
                Nodes.Add(new TreeNode(attrInputMessageName, WSDLImageList.Instance.InputMessage, WSDLImageList.Instance.InputMessage));
            }
            // Example: for a non-one-way operation with both messages, the input is added at index
            // 0 and the output is then inserted at 0, so the output shows above the input. For a
            // OneWay operation the output goes to index 1, after the input. Faults always follow
            // these entries.
            int idx = operation.Type == WSDLOperation.OperationType.OneWay ? 1 : 0;
            if (attrOutputMessageName != null)
            {
                Nodes.Insert(idx, new TreeNode(attrOutputMessageName, WSDLImageList.Instance.OutputMessage, WSDLImageList.Instance.OutputMessage));
            }
            foreach (WSDLFault wsdlFault in operation.Faults)
            {
                Nodes.Add(new WSDLFaultNode(Definitions, operation, wsdlFault));
            }
        }

        /// <summary>
        /// Bold only when no fault is assigned (Fault is the empty string) and both the assigned
        /// operation name and port type name match; a null assignment, operation or port type gives
        /// false.
        /// </summary>
        protected override bool IsCurrentlyAssigned(BPELForm.CurrentlyAssigned currentlyAssigned)
        {
            return currentlyAssigned != null && operation != null && operation.PortType != null &&
                   currentlyAssigned.Fault == string.Empty && currentlyAssigned.Operation.Equals(operation.GetAttrName()) && currentlyAssigned.PortType.Equals(operation.PortType.GetAttrName());
        }

        public WSDLFaultNode GetFaultNode(WSDLFault wsdlFault)
        {
            Load(null);
            foreach (TreeNode treeNode in Nodes)
            {
                if (treeNode is WSDLFaultNode && ((WSDLFaultNode)treeNode).Fault == wsdlFault)
                {
                    return (WSDLFaultNode)treeNode;
                }
            }
            return null;
        }
    }

    public class WSDLFaultNode : WSDLElementNode
    {
        private WSDLFault fault;
        private WSDLOperation operation;

        /// <summary>
        /// The base sets the text to the identifier; it is then replaced by the fault's message
        /// attribute with its name in parentheses. For example, message "ErrMsg" and name "invalid"
        /// give "ErrMsg (invalid)".
        /// </summary>
        public WSDLFaultNode(WSDLDefinitions definitions, WSDLOperation operation, WSDLFault fault) :
            base(definitions, fault, WSDLImageList.Instance.FaultMessage)
        {
            this.fault = fault;
            this.operation = operation;
            // Append the name of the fault:
            Text = fault.GetAttrMessage() + " ("
                + fault.GetAttrName() + ")";
        }

        public WSDLOperation Operation
        {
            get { return operation; }
        }

        public WSDLFault Fault
        {
            get { return fault; }
        }

        protected override void CreateChildren()
        {
        }

        /// <summary>
        /// The assigned fault name must match. When the operation or its port type is null, the
        /// fault name alone decides; otherwise the assigned operation name and port type name must
        /// also both match.
        /// </summary>
        protected override bool IsCurrentlyAssigned(BPELForm.CurrentlyAssigned currentlyAssigned)
        {
            return currentlyAssigned != null && currentlyAssigned.Fault.Equals(fault.GetAttrName())
                   && (operation == null || operation.PortType == null ||
                       (currentlyAssigned.Operation.Equals(operation.GetAttrName()))
                       && currentlyAssigned.PortType.Equals(operation.PortType.GetAttrName()));
        }
    }
}
