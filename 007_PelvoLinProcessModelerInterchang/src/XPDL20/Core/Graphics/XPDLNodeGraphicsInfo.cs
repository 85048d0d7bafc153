/*
 * Builds and reads the XPDL node graphics info for one two-dimensional shape. Each constructor
 * picks the bounds: the shape's export location and size for this application's own entry, or the
 * bounds a tool-specific position helper computes. The private Update then writes the lane id,
 * size and shape name, plus a Coordinates child for the location. Location and Size read these
 * values back.
 */
using System;
using System.Drawing;
using System.Globalization;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics
{
    /// <summary>
    /// this class represents an XPDLNodeGraphicsInfo Element
    /// an XPDLNodeGraphicsInfo is a XPDLGraphicsInfo that groups common attributes and elements
    /// of Nodes
    /// </summary>
    public class XPDLNodeGraphicsInfo : XPDLGraphicsInfo
    {
        public XPDLNodeGraphicsInfo(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, document, isLoading)
        {
        }

        /// <summary>
        /// This application's own entry: the base encodes the page, and the bounds come from the
        /// shape's export location and size.
        /// </summary>
        public XPDLNodeGraphicsInfo(XPDLDocument document, PMShape2D pmShape2D)
            : base(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, document, pmShape2D.PMPage)
        {

            Update(pmShape2D, new RectangleF(pmShape2D.ExportLocation, pmShape2D.ExportSize));
        }

        /// <summary>
        /// Entries for other tool ids take their bounds from the position helper registered for
        /// that tool id.
        /// </summary>
        public XPDLNodeGraphicsInfo(XPDLDocument document, PMShape2D pmShape2D, string toolId)
            : base(XPDLConstants.ELEMENT_NODE_GRAPHICS_INFO, document, pmShape2D.PMPage, toolId)
        {
            Update(pmShape2D, XpdlDocument.PositionHelperRegistry.GetByToolId(toolId).GetBounds(pmShape2D));
        }

        #region PMShape2D

        private void Update(PMShape2D pmShape2D, RectangleF bounds)
        {
            // Only a flow object that lies in at least one lane gets a LaneId, and only its first
            // lane is recorded.
            if (pmShape2D.Element is BPMNFlowObject && ((BPMNFlowObject)(pmShape2D.Element)).GetLanes().Length>0)
            {
                SetAttribute(XPDLConstants.ATTRIBUTE_LANE_ID, ((BPMNFlowObject)(pmShape2D.Element)).GetLanes()[0].GetExternalId());
            }

            // Sizes are written with one decimal in the invariant culture, so a height of 80
            // becomes "80.0" and 35.46 becomes "35.5". Size parses them back with the same
            // culture.
            SetAttribute(XPDLConstants.ATTRIBUTE_HEIGHT, bounds.Size.Height.ToString("0.0", CultureInfo.InvariantCulture));
            SetAttribute(XPDLConstants.ATTRIBUTE_WIDTH, bounds.Size.Width.ToString("0.0", CultureInfo.InvariantCulture));
            SetAttribute(XPDLConstants.ATTRIBUTE_SHAPE, pmShape2D.Element.Name);

            AppendChild(new XPDLCoordinates(XpdlDocument, bounds.Location));
        }

        #endregion

        public PointF Location
        {
            get
            {
                // Without a Coordinates child the location is PointF.Empty.
                XPDLCoordinates xpdlCoordinates = (XPDLCoordinates)GetChildElement(XPDLConstants.ELEMENT_COORDINATES);
                return xpdlCoordinates != null ? xpdlCoordinates.Coordinate : PointF.Empty;

            }
        }



        public SizeF Size
        {
            get
            {
                // A missing or unparsable width or height makes the whole size SizeF.Empty.
                try
                {
                    float width = Convert.ToSingle(GetAttribute(XPDLConstants.ATTRIBUTE_WIDTH), CultureInfo.InvariantCulture);
                    float height = Convert.ToSingle(GetAttribute(XPDLConstants.ATTRIBUTE_HEIGHT), CultureInfo.InvariantCulture);
                    return new SizeF(width, height);
                }
                catch
                {
                    return SizeF.Empty;
                }
            }
        }


    }
}
