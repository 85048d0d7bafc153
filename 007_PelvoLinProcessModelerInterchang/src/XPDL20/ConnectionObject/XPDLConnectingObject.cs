using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject
{
    /// <summary>
    /// this class represents an XPDLConnectingObject Element.
    /// an XPDLConnectingObject is a XPDLBPMNObject that represents a BPMN ConnectingObject
    /// and that contains graphical information.
    /// </summary>
    public abstract class XPDLConnectingObject : XPDLBPMNObject, IGraphicsInfos
    {
        public XPDLConnectingObject(string xpdlElementName, XPDLDocument document, bool isLoading)
            : base(xpdlElementName, document, isLoading)
        {
        }

        /// <summary>
        /// returns the Source ID of this XPDLConnectingObject or null if not set.
        /// </summary>
        public string Source
        {
            get
            {
                // Only a missing attribute gives null; an attribute that is present but empty
                // comes back as an empty string.
                return HasAttribute(XPDLConstants.ATTRIBUTE_SOURCE) ? GetAttribute(XPDLConstants.ATTRIBUTE_SOURCE) : null;
            }

            set
            {
                SetAttribute(XPDLConstants.ATTRIBUTE_SOURCE, value);
            }
        }

        /// <summary>
        /// returns the Target ID of this XPDLConnectingObject or null if not set.
        /// </summary>
        public string Target
        {
            get
            {
                // Only a missing attribute gives null; Update on an association writes an empty
                // string when no target exists.
                return
                    HasAttribute(XPDLConstants.ATTRIBUTE_TARGET)
                        ? GetAttribute(XPDLConstants.ATTRIBUTE_TARGET)
                        : null;
            }

            set
            {
                SetAttribute(XPDLConstants.ATTRIBUTE_TARGET, value);
            }
        }

        /// <summary>
        /// returns or creates the ConnectorGraphicsInfos Element of this XPDLConnectingObject.
        /// </summary>
        /// <returns></returns>
        public XPDLConnectorGraphicsInfos MakeOrGetConnectorGraphicsInfos()
        {
            // Calling this creates the ConnectorGraphicsInfos child when it is absent, so reading
            // either graphics list can add an element to the document.
            return
                (XPDLConnectorGraphicsInfos) MakeOrGet(XPDLConstants.ELEMENT_CONNECTOR_GRAPHICS_INFOS);
        }

        /// <summary>
        /// returns the pmGraphicsInfos
        /// </summary>
        public List<GraphicsInfo> PMGraphicsInfos
        {
            get
            {
                // A new list is built on every read, so adding to the returned list does not
                // change the XPDL element.
                List<GraphicsInfo> graphicsInfoList = new List<GraphicsInfo>();
                foreach (
                    XPDLConnectorGraphicsInfo graphicsInfo in MakeOrGetConnectorGraphicsInfos().PmConnectorGraphicsInfos)
                {
                    // Entries written by this application carry no tool id on the GraphicsInfo1D.
                    graphicsInfoList.Add(new GraphicsInfo1D(graphicsInfo.PageInfo, graphicsInfo.Start, graphicsInfo.End));
                }
                return graphicsInfoList;
            }
        }

        /// <summary>
        /// returns the otherGraphicsInfos
        /// </summary>
        public List<GraphicsInfo> OtherGraphicsInfos
        {
            get
            {
                List<GraphicsInfo> graphicsInfoList = new List<GraphicsInfo>();
                foreach (
                    XPDLConnectorGraphicsInfo graphicsInfo in
                        MakeOrGetConnectorGraphicsInfos().OtherConnectorGraphicsInfos)
                {
                    // Entries from other tools keep their ToolId so they can be told apart from
                    // this application's entries.
                    graphicsInfoList.Add(new GraphicsInfo1D(graphicsInfo.PageInfo, graphicsInfo.Start, graphicsInfo.End,
                                                            graphicsInfo.ToolId));
                }
                return graphicsInfoList;
            }

        }
    }
}
