/*
 * Maintains the node graphics info children of one node. Update rebuilds the entries this
 * application owns, plus the vanilla and floating-flow entries the document settings ask for.
 * Entries written by other tools stay in place. PmNodeGraphicsInfos and OtherNodeGraphicsInfos
 * split the children by ToolId, using XPath filters evaluated with the document's namespace
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics
{
    /// <summary>
    /// this class represents an XPDLNodeGraphicsInfos Element
    /// an XPDLNodeGraphicsInfos is a Wrapper for XPDLNodeGraphicsInfo
    /// Elements
    /// </summary>
    public class XPDLNodeGraphicsInfos : XPDLElement
    {
        public XPDLNodeGraphicsInfos(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFOS, document, isLoading)
        {
        }

        /// <summary>
        /// Only members of pmShapes that are PMShape2D produce entries; any other shape is skipped.
        /// </summary>
        public void Update(ICollection pmShapes)
        {
            // remove deprecated NodeGraphicsInfo
            foreach (XPDLNodeGraphicsInfo xpdlNodeGraphicsInfo in GetPmNodeGraphicsInfos())
            {
                RemoveChild(xpdlNodeGraphicsInfo);
            }
            // Vanilla entries, those with no ToolId or an empty one, are removed only when they
            // are about to be regenerated; with the setting off they are kept as found.
            if (XpdlDocument.VanillaCoordinateInfo)
            {
                RemoveChildNodes("child::" + XmlNameUtil.Instance.Name(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, XPDLConstants.PREFIX_XPDL) + "[not(@ToolId) or @ToolId='']");
            }
            // The same holds for floating-flow entries: they are removed only when that support is
            // on and they will be rebuilt.
            if (XpdlDocument.FujitsuSupport)
            {
                RemoveChildNodes("child::" + XmlNameUtil.Instance.Name(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, XPDLConstants.PREFIX_XPDL) + "[@ToolId='" + XPDLConstants.FUJITSU_TOOL_ID + "']");
            }

            // create new xpdlNodeGraphicsInfos
            foreach (PMShape pmShape in pmShapes)
            {
                if (pmShape is PMShape2D)
                {
                    AppendChild(new XPDLNodeGraphicsInfo(XpdlDocument, (PMShape2D) pmShape));
                    
                    // support Vanilla NGI
                    if (XpdlDocument.VanillaCoordinateInfo)
                    {
                        // Extra entries are prepended while this application's entries are
                        // appended. With two shapes and both settings on, the order becomes F2,
                        // V2, F1, V1, then any retained other-tool children, then P1, P2.
                        PrependChild(new XPDLNodeGraphicsInfo(XpdlDocument, (PMShape2D)pmShape,""));
                    }

                    // support floating flow
                    if (XpdlDocument.FujitsuSupport)
                    {
                        PrependChild(new XPDLNodeGraphicsInfo(XpdlDocument, (PMShape2D) pmShape,
                                                          XPDLConstants.FUJITSU_TOOL_ID));
                    }
                }
            }
        }

        /// <summary>
        /// returns an unsorted list of the child XPDLNodeGraphicsInfo (with toolId of this application) of this node.
        /// </summary>
        /// <returns></returns>
        public List<XPDLNodeGraphicsInfo> PmNodeGraphicsInfos
        {
            get
            {
                List<XPDLNodeGraphicsInfo> xpdlNodeGraphicsInfos = new List<XPDLNodeGraphicsInfo>();
                foreach (XPDLNodeGraphicsInfo xpdlNodeGraphicsInfo in GetPmNodeGraphicsInfos())
                {
                    xpdlNodeGraphicsInfos.Add(xpdlNodeGraphicsInfo);
                }
                return xpdlNodeGraphicsInfos;
            }
        }

        private System.Xml.XmlNodeList GetPmNodeGraphicsInfos()
        {
            // Matches only children whose ToolId equals this application's tool id.
            string pmNodeGraphicsInfoXpathFilter = "child::" + XmlNameUtil.Instance.Name(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, XPDLConstants.PREFIX_XPDL) + "[@ToolId='" + XPDLConstants.PM_TOOL_ID + "']";
            return SelectNodes(pmNodeGraphicsInfoXpathFilter, XpdlDocument.XpdlNamespaceManager);
        }

        /// <summary>
        /// returns an unsorted list of the child XPDLNodeGraphicsInfo (with toolId not of this application) of this node.
        /// </summary>
        /// <returns></returns>
        public List<XPDLNodeGraphicsInfo> OtherNodeGraphicsInfos
        {
            get
            {
                List<XPDLNodeGraphicsInfo> xpdlNodeGraphicsInfos = new List<XPDLNodeGraphicsInfo>();
                foreach (XPDLNodeGraphicsInfo xpdlNodeGraphicsInfo in GetOtherNodeGraphicsInfos())
                {
                    xpdlNodeGraphicsInfos.Add(xpdlNodeGraphicsInfo);
                }
                return xpdlNodeGraphicsInfos;
            }
        }

        private System.Xml.XmlNodeList GetOtherNodeGraphicsInfos()
        {
            // In XPath a != test on a missing attribute is false, so children with no ToolId are
            // left out of this list, while children with an empty ToolId are included.
            string pmNodeGraphicsInfoXpathFilter = "child::" + XmlNameUtil.Instance.Name(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, XPDLConstants.PREFIX_XPDL) + "[@ToolId!='" + XPDLConstants.PM_TOOL_ID + "']";
            return SelectNodes(pmNodeGraphicsInfoXpathFilter, XpdlDocument.XpdlNamespaceManager);
        }
    }
}
