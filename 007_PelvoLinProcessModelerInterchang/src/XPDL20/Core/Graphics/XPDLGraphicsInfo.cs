/*
 * Shared base for node and connector graphics-info elements: it records which tool a layout
 * belongs to and which page it sits on. The page is kept in one attribute as escaped text with ';'
 * between the name, logical id, physical id, width and height. EncodePageInfo builds that text,
 * and DecodePageInfo parses it back each time the PageInfo property is read. ToolId is written
 * only when non-empty and reads back as an empty string when absent.
 */
using System;
using System.Drawing;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics
{
    /// <summary>
    /// this class represents an XPDLGraphicsInfo Element
    /// an XPDLGraphicsInfo is a XPDLElement that groups common attributes and elements
    /// of Nodes and Connectors
    /// </summary>
    public class XPDLGraphicsInfo : XPDLElement
    {
        private const char PageSeparator = ';';

        public XPDLGraphicsInfo(string xpdlElementName, XPDLDocument document, bool isLoading)
            : base(xpdlElementName, document, isLoading)
        {

        }

        /// <summary>
        /// Resolves to the (toolId, page) constructor, which tags the entry with this application's
        /// tool id and the fully encoded page.
        /// </summary>
        protected XPDLGraphicsInfo(string xpdlElementName, XPDLDocument document, PMPage pmPage)
            : this(xpdlElementName, document, XPDLConstants.PM_TOOL_ID, EncodePageInfo(pmPage))
        {
        }

        protected XPDLGraphicsInfo(string xpdlElementName, XPDLDocument document, PMPage pmPage, string toolId)
            : base(xpdlElementName, document, false)
        {
            // With the floating-flow tool id the page is "1", with an empty tool id it is the page
            // index, and with any other tool id it stays empty.
            String page = "";
            if (toolId == XPDLConstants.FUJITSU_TOOL_ID)
            {
                page = "1";
            }
            else if (toolId == "")
            {
                page = pmPage.GetPageIndex().ToString();
            }
            // Skipping an empty tool id means the entry built with "" carries no ToolId attribute
            // at all.
            if (toolId != null && !toolId.Equals(String.Empty))
            {
                SetAttribute(XPDLConstants.ATTRIBUTE_TOOL_ID, toolId);
            }
            SetAttribute(XPDLConstants.ATTRIBUTE_PAGE, page);
        }

        /// <summary>
        /// used for AssociationGraphicsInfo
        /// </summary>
        protected XPDLGraphicsInfo(string xpdlElementName, XPDLDocument document, string toolId, string page)
            : base(xpdlElementName, document, false)
        {
            if (toolId != null && !toolId.Equals(String.Empty))
            {
                SetAttribute(XPDLConstants.ATTRIBUTE_TOOL_ID, toolId);
            }
            SetAttribute(XPDLConstants.ATTRIBUTE_PAGE, page);
        }

        /// <summary>
        /// Encodes page to string (XMLschema NmToken)
        /// </summary>
        public static string EncodePageInfo(PMPage pmPage)
        {
            // Example: a page named Main with physical id 2 and size 800 by 600 gives
            // "Main;<logical id>;2;800;600" before escaping.
            string encodedWebModelerPageInfo = pmPage.Name;
            encodedWebModelerPageInfo += PageSeparator.ToString() + pmPage.LogicalId;
            encodedWebModelerPageInfo += PageSeparator + pmPage.PhysicalId.ToString();
            encodedWebModelerPageInfo += PageSeparator + pmPage.Size.Width.ToString();
            encodedWebModelerPageInfo += PageSeparator + pmPage.Size.Height.ToString();
            // EncodeNmToken escapes characters not allowed in an NmToken, the ';' separator among
            // them, so the value stays a single NmToken.
            return XmlConvert.EncodeNmToken(encodedWebModelerPageInfo);
        }

        /// <summary>
        /// Decodes page to pageName, pageId, pageNumber and pageSize
        /// </summary>
        public PageInfo DecodePageInfo()
        {
            string pagename = String.Empty;
            string pageId = null;
            int pagenumber = 0;
            SizeF pagesize = SizeF.Empty;
            // DecodeName reverses the escaping. A missing attribute reads as empty and yields an
            // empty name, a null id, page number 0 and an empty size.
            string encodedPage = XmlConvert.DecodeName(GetAttribute(XPDLConstants.ATTRIBUTE_PAGE));
            if (!String.IsNullOrEmpty(encodedPage))
            {
                String[] webModelerPageInfos = encodedPage.Split(PageSeparator);
                if (webModelerPageInfos.Length >= 3)
                {
                    int index = 0;
                    // With exactly three fields they are read as name, id and number. The size
                    // lookup below then runs past the end of the array and the size stays empty.
                    if (webModelerPageInfos.Length == 3)
                    {
                        pagename = webModelerPageInfos[index++];
                    }
                    else
                    {
                        // With more fields, the last four are id, number, width and height, and
                        // every field before them makes up the name. Those pieces are joined
                        // without the separator, so A;B;id;3;800;600 gives the name AB.
                        for (; index < webModelerPageInfos.Length - 4; ++index)
                        {
                            pagename += webModelerPageInfos[index];
                        }
                    }
                    // Each field is parsed separately and a failure only keeps that field's
                    // default: an id that is not a Guid stays null, and a non-numeric number stays
                    // 0.
                    try
                    {
                        pageId = new Guid(webModelerPageInfos[index]).ToString();
                    }
                    catch { }
                    ++index;
                    try
                    {
                        pagenumber = Convert.ToInt32(webModelerPageInfos[index]);
                    }
                    catch { }
                    ++index;
                    // The size is set only when both width and height parse; otherwise it stays
                    // SizeF.Empty.
                    try
                    {
                        float width = Convert.ToSingle(webModelerPageInfos[index]);
                        ++index;
                        float height = Convert.ToSingle(webModelerPageInfos[index]);
                        pagesize = new SizeF(width, height);
                    }
                    catch { }
                }

            }
            return new PageInfo(pagename, pageId, pagenumber,pagesize);
        }

        public PageInfo PageInfo
        {
            get { return DecodePageInfo(); }
        }


        #region XPDLElement

        private static string[] ConnectorGraphicsInfoChildNameOrder =
            new string[] { XPDLConstants.ELEMENT_COORDINATES };

        /// <summary>
        /// specifies the necessary order of the child elements
        /// </summary>
        protected override string[] ChildNameOrder
        {
            get { return ConnectorGraphicsInfoChildNameOrder; }
        }

        #endregion

        /// <summary>
        /// Returns an empty string rather than null when the ToolId attribute is absent.
        /// </summary>
        public string ToolId
        {
            get 
            {
                if (HasAttribute(XPDLConstants.ATTRIBUTE_TOOL_ID))
                {
                    return GetAttribute(XPDLConstants.ATTRIBUTE_TOOL_ID);
                }
                return String.Empty;
            }
        }

    }
}
