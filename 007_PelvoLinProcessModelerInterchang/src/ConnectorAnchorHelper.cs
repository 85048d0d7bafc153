/*
 * Derives which side of a shape a connector attaches to, as a ConnectorAnchor value. The source
 * and target helpers take the first drawing shape of a connector and its connected 2D shape. They
 * pass the start or end point to GetConnectorAnchor, which compares it with the shape's edges.
 * CalculateAnchor instead picks a side from the summed direction toward a list of other locations,
 * and GetOpositeAnchor mirrors a side. All methods are static and keep no state; all but
 * CalculateAnchor fall back to Center when no side applies.
 */
using System.Collections.Generic;
using System.Drawing;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Interchange
{
    public class ConnectorAnchorHelper
    {
        /// <summary>
        /// Only the first entry of PMShapes is read. A null connector, an empty shape list, a first
        /// shape that is not PMShape1D, or a Source that is not PMShape2D all give Center.
        /// </summary>
        public static ConnectorAnchor GetSourceConnectorAnchor(BPMNConnectingObject connector)
        {
            if (connector != null && connector.PMShapes.Count > 0 && connector.PMShapes[0] is PMShape1D && ((PMShape1D)connector.PMShapes[0]).Source is PMShape2D)
            {
                return GetConnectorAnchor(((PMShape1D)connector.PMShapes[0]).Start, ((PMShape1D)connector.PMShapes[0]).Source);
            }
            return ConnectorAnchor.Center;
        }

        /// <summary>
        /// Mirrors the source case, using the line's End point and its Target shape.
        /// </summary>
        public static ConnectorAnchor GetTargetConnectorAnchor(BPMNConnectingObject connector)
        {
            if (connector != null && connector.PMShapes.Count > 0 && connector.PMShapes[0] is PMShape1D && ((PMShape1D)connector.PMShapes[0]).Target is PMShape2D)
            {
                return GetConnectorAnchor(((PMShape1D)connector.PMShapes[0]).End, ((PMShape1D)connector.PMShapes[0]).Target);
            }
            return ConnectorAnchor.Center;
        }

        /// <summary>
        /// Edges are compared with exact float equality, so a point inside the box or slightly off
        /// an edge gives Center. The shape must be a PMShape1D or PMShape2D, since any other type
        /// fails the cast.
        /// </summary>
        public static ConnectorAnchor GetConnectorAnchor(PointF connect, PMShape shape)
        {
            if (shape is PMShape1D)
            {
                return ConnectorAnchor.Center;
            }
            PMShape2D shape2d = (PMShape2D)shape;
            // Checks run Left, Right, Top, Bottom, so a corner point lying on both Left and Top
            // yields Left.
            if (connect.X == shape2d.Left)
            {
                return ConnectorAnchor.Left;
            }
            else if (connect.X == shape2d.Right)
            {
                return ConnectorAnchor.Right;
            }
            else if (connect.Y == shape2d.Top)
            {
                return ConnectorAnchor.Top;
            }
            else if (connect.Y == shape2d.Bottom)
            {
                return ConnectorAnchor.Bottom;
            }
            return ConnectorAnchor.Center;
        }

        /// <summary>
        /// Swaps Left with Right and Top with Bottom; Center or any other value maps to Center.
        /// </summary>
        public static ConnectorAnchor GetOpositeAnchor(ConnectorAnchor connectorAnchor)
        {
            switch (connectorAnchor)
            {
                case ConnectorAnchor.Left:
                    return ConnectorAnchor.Right;
                case ConnectorAnchor.Top:
                    return ConnectorAnchor.Bottom;
                case ConnectorAnchor.Right:
                    return ConnectorAnchor.Left;
                case ConnectorAnchor.Bottom:
                    return ConnectorAnchor.Top;
            }
            return ConnectorAnchor.Center;
        }

        /// <summary>
        /// Adds up the offset from shapeLocation to each connected location, so the chosen side
        /// points toward their combined pull. Example: shape at (0,0) with locations (10,0) and
        /// (10,4) sums to (20,4). An empty list leaves the sum at (0,0).
        /// </summary>
        public static ConnectorAnchor CalculateAnchor(PointF shapeLocation, List<PointF> connectedShapesLocation, bool invertY)
        {
            double fromX = 0;
            double fromY = 0;
            
            foreach (PointF toLocation in connectedShapesLocation)
            {
                fromX += toLocation.X - shapeLocation.X;
                fromY += toLocation.Y - shapeLocation.Y;
            }
            
            // Only the summed Y is negated before the angle is taken, which flips the vertical
            // half the vector falls in.
            if (invertY)
                fromY = -fromY;
            
            double angle = AngleHelper.CalculateAngle(0, 0, fromX, fromY);
            // The bounds cut the angle into four quarters centred on 0, 90, 180 and 270, giving
            // Top, Right, Bottom and Left. Exactly 45 gives Right, 135 gives Bottom, and 225 gives
            // Left. Exactly 315 also gives Left, since the Top test excludes it.
            if (angle < 45 || angle > 315)
                return ConnectorAnchor.Top;
            else if (angle < 135)
                return ConnectorAnchor.Right;
            else if (angle < 225)
                return ConnectorAnchor.Bottom;
            else
                return ConnectorAnchor.Left;
        }
    }
}
