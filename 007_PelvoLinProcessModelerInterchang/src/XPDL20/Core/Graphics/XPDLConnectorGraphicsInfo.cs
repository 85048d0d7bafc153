/*
 * Builds and reads the coordinates of a connector's graphics info. One constructor writes the
 * shape's stored start and end points as they are. The tool-specific constructor recomputes them
 * through the tool's position helper. For an endpoint attached to another connector, it asks the
 * helper for that connector's start or end point. For an endpoint attached to a node, it snaps the
 * point to the middle of one side of the node's bounds. Start and End read the first and last
 * coordinate children.
 */
using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics
{
    /// <summary>
    /// The XPDL dom imlementation of the ConnectorGraphicsInfos element
    /// </summary>	
    public class XPDLConnectorGraphicsInfo : XPDLGraphicsInfo
    {
        /// <summary>
        /// Prevent instantiation without specifying the XPDLDocument.
        /// </summary>
        /// <param name="document">XPDLDocument node</param>
        /// <param name="isLoading">True if loading from a file, false if instanciating a new element</param>
        public XPDLConnectorGraphicsInfo(XPDLDocument document, bool isLoading) :
                base(XPDLConstants.ELEMENT_CONNECTOR_GRAPHICS_INFO, document, isLoading)
        {
        }

        /// <summary>
        /// Creates an instance of an element
        /// </summary>
        /// <param name="document">XPDL document</param>
        /// <param name="pmShape1D">The sde info</param>
        public XPDLConnectorGraphicsInfo(XPDLDocument document, PMShape1D pmShape1D) :
                base(XPDLConstants.ELEMENT_CONNECTOR_GRAPHICS_INFO, document, pmShape1D.PMPage)
        {
            // The start is appended first, because the Start and End properties depend on child
            // order.
            this.AppendChild(new XPDLCoordinates(XpdlDocument, pmShape1D.Start));
            this.AppendChild(new XPDLCoordinates(XpdlDocument, pmShape1D.End));            
        }

        /// <summary>
        /// Creates an instance of an element
        /// </summary>
        /// <param name="document">XPDL document</param>
        /// <param name="pmShape1D">The sde info</param>
        /// <param name="toolId">The id of the diagram tool that produced this sde</param>
        public XPDLConnectorGraphicsInfo(XPDLDocument document, PMShape1D pmShape1D, string toolId) :
                base(XPDLConstants.ELEMENT_CONNECTOR_GRAPHICS_INFO, document, pmShape1D.PMPage, toolId)
        {
            // The anchor sides are computed from each stored endpoint and the shape it attaches
            // to. They are used only for endpoints attached to 2D shapes.
            ConnectorAnchor sourceAnchor = ConnectorAnchorHelper.GetConnectorAnchor(pmShape1D.Start, pmShape1D.Source);
            ConnectorAnchor targetAnchor = ConnectorAnchorHelper.GetConnectorAnchor(pmShape1D.End, pmShape1D.Target);

            // An endpoint attached to neither a 1D nor a 2D shape adds no coordinate.
            if (pmShape1D.Source is PMShape1D)
            {
                // When the source is itself a connector, the tool's position helper supplies the
                // start point.
                this.AppendChild(new XPDLCoordinates(
                        XpdlDocument, 
                        XpdlDocument.PositionHelperRegistry.GetByToolId(toolId).GetStartPoint(pmShape1D)));
            }
            else if (pmShape1D.Source is PMShape2D)
            {
                // When the source is a node, the start point is placed on the chosen side of that
                // node's bounds.
                this.AppendChild(new XPDLCoordinates(XpdlDocument, 
                        GetAnchorPosition(sourceAnchor, (PMShape2D)pmShape1D.Source, toolId)));
            }
            // The target coordinate is appended after the source one, keeping start-before-end
            // order.
            if (pmShape1D.Target is PMShape1D)
            {
                // When the target is a connector, the tool's position helper supplies the end
                // point.
                this.AppendChild(new XPDLCoordinates(
                        XpdlDocument, 
                        XpdlDocument.PositionHelperRegistry.GetByToolId(toolId).GetEndPoint(pmShape1D)));
            }
            else if (pmShape1D.Target is PMShape2D)
            {
                // When the target is a node, the end point is placed on the chosen side of that
                // node's bounds.
                this.AppendChild(new XPDLCoordinates(XpdlDocument, 
                        GetAnchorPosition(targetAnchor, (PMShape2D)pmShape1D.Target, toolId)));
            }
            
        }

        /// <summary>
        /// Gets the start point of the connector
        /// </summary>
        public PointF Start
        {
            get
            {
                System.Xml.XmlNodeList coordinatesList = GetChildElements(XPDLConstants.ELEMENT_COORDINATES);
                // With no coordinate children, Start falls back to PointF.Empty.
                if (coordinatesList.Count > 0)
                {
                    return ((XPDLCoordinates)coordinatesList[0]).Coordinate;
                }
                return PointF.Empty;
            }
        }

        /// <summary>
        /// Gets the end point of the connector
        /// </summary>
        public PointF End
        {
            get
            {
                System.Xml.XmlNodeList coordinatesList = GetChildElements(XPDLConstants.ELEMENT_COORDINATES);
                // End needs at least two coordinates. With exactly one, Start returns it and End
                // returns PointF.Empty.
                if (coordinatesList.Count > 1)
                {
                    // The last coordinate is used, so any points between the first and last are
                    // skipped.
                    return ((XPDLCoordinates)coordinatesList[coordinatesList.Count-1]).Coordinate;
                }
                return PointF.Empty;
            }
        }
        
        /// <summary>
        /// Maps an anchor side to the midpoint of that edge of the shape's bounds, or to the centre
        /// for any other anchor value.
        /// </summary>
        private PointF GetAnchorPosition(ConnectorAnchor connectorAnchor, 
                PMShape2D pmShape2D, string toolId)
        {
            // The bounds come from the tool-specific helper, so the same shape can give different
            // anchor points per tool.
            RectangleF bounds = XpdlDocument.PositionHelperRegistry.GetByToolId(toolId).GetBounds(pmShape2D);
            // For example, bounds at (10,20) sized 100x40 give a middle point of (60,40).
            PointF middle = new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            switch (connectorAnchor)
            {
                case ConnectorAnchor.Left:
                    // With those bounds, Left gives (10,40).
                    return new PointF(bounds.Left, middle.Y);
                case ConnectorAnchor.Top:
                    // Top gives (60,20).
                    return new PointF(middle.X, bounds.Top);
                case ConnectorAnchor.Right:
                    // Right gives (110,40).
                    return new PointF(bounds.Right, middle.Y);
                case ConnectorAnchor.Bottom:
                    // Bottom gives (60,60).
                    return new PointF(middle.X, bounds.Bottom);
                default:
                    // Any other anchor value maps to the centre, (60,40).
                    return middle;
            }
        }
    }
}
