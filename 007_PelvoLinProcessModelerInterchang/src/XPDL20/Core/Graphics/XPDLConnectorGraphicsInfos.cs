/*
 * Keeps an XPDL ConnectorGraphicsInfos element in step with the model's connector shapes. Update
 * first strips the entries it owns, selected by XPath on their ToolId. It then writes one entry
 * per one-dimensional shape tagged with this tool's id, plus an untagged copy and a partner-tool
 * copy when the document enables those options. Entries with any other ToolId stay in place and
 * can be read through OtherConnectorGraphicsInfos, while PmConnectorGraphicsInfos lists this
 * tool's own.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics
{
	public class XPDLConnectorGraphicsInfos: XPDLElement
	{
		public XPDLConnectorGraphicsInfos (XPDLDocument document, bool isLoading)
			: base   ("ConnectorGraphicsInfos", document, isLoading)
		{}

		#region Update

		/// <summary>
		/// Rewrites this tool's entries, and the untagged and partner-tool copies when those options are on; other infos are kept.
		/// </summary>
		public void Update (ICollection pmShapes)
		{
            //remove the old connector graphics infos first
            foreach (XPDLConnectorGraphicsInfo info in this.GetPmConnectorGraphicsInfos())
            {
                this.RemoveChild(info);
            }

            if (XpdlDocument.VanillaCoordinateInfo)
            {
                RemoveConnectorGraphicsInfos("[not(@ToolId) or @ToolId='']");
            }

            if (XpdlDocument.FujitsuSupport)
            {
                RemoveConnectorGraphicsInfos("[@ToolId='Interstage Business Process Manager']");
            }

            //then add the new connector graphics infos
			foreach (PMShape pmShape in pmShapes)
			{
				// Shapes that are not PMShape1D are skipped. Own entries are appended while the
				// copies are prepended. With both options on and shapes A then B, the children end
				// as: partner B, untagged B, partner A, untagged A, kept entries, own A, own B.
				if (pmShape is PMShape1D)
				{
                    AppendChild(new XPDLConnectorGraphicsInfo(XpdlDocument, (PMShape1D)pmShape));
                    
                    if (XpdlDocument.VanillaCoordinateInfo)
                    {
                        PrependChild(new XPDLConnectorGraphicsInfo(XpdlDocument, (PMShape1D)pmShape, ""));
                    }

                    if (XpdlDocument.FujitsuSupport)
                    {
                        PrependChild(new XPDLConnectorGraphicsInfo(XpdlDocument, (PMShape1D)pmShape, "Interstage Business Process Manager"));
                    }
				}
			}
        }

        private void RemoveConnectorGraphicsInfos(string filter)
        {
            string xpath = "child::" + XmlNameUtil.Instance.Name("ConnectorGraphicsInfo", "xpdl") + filter;
            // Matches are copied into a list first so that no node is removed from the tree while
            // the selected node list is still being enumerated.
            List<XmlNode> nodes = new List<XmlNode>();
            foreach (XmlNode node in SelectNodes(xpath, XpdlDocument.XpdlNamespaceManager))
            {
                nodes.Add(node);
            }
            foreach (XmlNode node in nodes)
            {
                RemoveChild(node);
            }
        }

        #endregion Update

        #region Get

        public List<XPDLConnectorGraphicsInfo> PmConnectorGraphicsInfos
        {
            get
            {
                List<XPDLConnectorGraphicsInfo> result = new List<XPDLConnectorGraphicsInfo>();

                foreach (XPDLConnectorGraphicsInfo info in GetPmConnectorGraphicsInfos())
                {
                    result.Add(info);
                }
                return result;
            }
        }

        private XmlNodeList GetPmConnectorGraphicsInfos()
        {
            // Selects children whose ToolId marks them as written by this tool; Update removes
            // these first.
            string xpath = "child::" + XmlNameUtil.Instance.Name("ConnectorGraphicsInfo", "xpdl") + "[@ToolId='" + XPDLConstants.PM_TOOL_ID + "']";
            return SelectNodes(xpath, XpdlDocument.XpdlNamespaceManager);
        }

        public List<XPDLConnectorGraphicsInfo> OtherConnectorGraphicsInfos
        {
            get
            {
                List<XPDLConnectorGraphicsInfo> result = new List<XPDLConnectorGraphicsInfo>();

                foreach (XPDLConnectorGraphicsInfo info in GetOtherConnectorGraphicsInfos())
                {
                    result.Add(info);
                }
                return result;
            }
        }

        private XmlNodeList GetOtherConnectorGraphicsInfos()
        {
            // Under XPath comparison rules, an element with no ToolId attribute fails != as well
            // as =. Such untagged entries therefore appear in neither this list nor the tool's
            // own, while an empty ToolId does count as other.
            string xpath = "child::" + XmlNameUtil.Instance.Name("ConnectorGraphicsInfo", "xpdl") + "[@ToolId!='" + XPDLConstants.PM_TOOL_ID + "']";
            return SelectNodes(xpath, XpdlDocument.XpdlNamespaceManager);
        }
    }
    #endregion Get
}
