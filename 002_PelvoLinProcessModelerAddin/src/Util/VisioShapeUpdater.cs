using System;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class VisioShapeUpdater
    {
        /// <summary>
        /// [0] = "Units of measurement" = Millimeters.
        /// </summary>
        #region array
        private object[] mmUnits = new object[]
            {
                VisUnitCodes.visMillimeters
            }
        ;
        #endregion

        /// <summary>
        /// Are location giving cells.
        /// [0] = "X".
        /// [3] = "Y".
        /// </summary>
        #region array
        private short[] locationCellsArray =
            new short[]
                { 
                    (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY
                }
        ;
        #endregion

        /// <summary>
        /// Are location and size giving cells.
        /// [0] = "X".
        /// [3] = "Y".
        /// [6] = "Width".
        /// [9] = "Height".
        /// </summary>
        #region array
        private short[] locationAndSizeCellsArray =
            new short[]
                { 
                    (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight
                }
        ;
        #endregion

        /// <summary>
        /// Defines the tolerance radius in which a connection point is rounded to the nearest connection point.
        /// </summary>
        private const double GlueToleranceRadius = 2.5;

        #region attributes
        private VisioDocument visioDocument;
        #endregion

        public VisioShapeUpdater(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

        /// <summary>
        /// Updates the corresponding visio object of the 1d process modeler shape.
        /// </summary>
        /// <param name="pmShape1D">A 1d process modeler shape.</param>
        public void UpdateVisioShape(PMShape1D pmShape1D)
        {
            // The end points are written before gluing, because gluing searches for connection
            // points near these same positions.
            this.UpdateStartAndEnd(pmShape1D.Shape, pmShape1D.Start, pmShape1D.End);

            this.GlueConnection(pmShape1D);

            // Markers are refreshed last so they see the final geometry and glue.
            visioDocument.BPMNMarkerHelper.UpdateMarkers(pmShape1D.Element);
        }

        /// <summary>
        /// Updates the corresponding visio object of the 2d process modeler shape.
        /// </summary>
        /// <param name="pmShape2D">A 2d process modeler shape.</param>
        /// <param name="changeOrientation">Determines if the orientation has to be updated.</param>
        public void UpdateVisioShape(PMShape2D pmShape2D, bool changeOrientation)
        {
            if (pmShape2D is PMShapeSwimlane)
            {
                SizeF size = pmShape2D.Size;
                PointF location = pmShape2D.Location;

                PMShapeSwimlane swimlane = (PMShapeSwimlane)pmShape2D;

                // float.MinValue marks a height of description that is not set; only pools that
                // have one get the label band added.
                if (swimlane.Element is PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane.BPMNPool && swimlane.HeightOfDescription != float.MinValue)
                {
                    // The band width is read from the drawing's Geometry2.X1 cell in millimetres,
                    // not from the model value.
                    float heightOfDescription = (float)((IVCell)pmShape2D.Shape.get_Cells("Geometry2.X1")).get_Result(VisUnitCodes.visMillimeters);

                    if (swimlane.HorizontalDescription)
                    {
                        // horizontal description
                        location = new PointF(location.X, location.Y + heightOfDescription / 2);
                        size = new SizeF(size.Width, size.Height + heightOfDescription);
                    }
                    else
                    {
                        // vertical description
                        location = new PointF(location.X - heightOfDescription / 2, location.Y);
                        size = new SizeF(size.Width + heightOfDescription, size.Height);
                    }
                }

                this.UpdateLocationAndSize(pmShape2D.Shape, location, size);

                if (changeOrientation)
                {
                    /*
                     * Change the orientation.
                     * [0] == Vertical.
                     * [1] == Horizontal.
                     */
                    ShapeUpdater.UpdateIntCustomProperty(swimlane.Shape, "Prop.horizontalDescription", swimlane.HorizontalDescription ? 1 : 0);
                }
            }
            else if (pmShape2D.ShapeType == 13 || pmShape2D.ShapeType == 6)
            {
                this.UpdateLocationAndSize(pmShape2D.Shape, pmShape2D.Location, pmShape2D.Size);
            }
            else
            {
                this.UpdateLocation(pmShape2D.Shape, pmShape2D.Location);
            }

            // Markers are refreshed after the geometry has been written.
            visioDocument.BPMNMarkerHelper.UpdateMarkers(pmShape2D.Element);
        }

        /// <summary>
        /// Updates the start and end location of the given shape.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="start">The start itself.</param>
        /// <param name="end">The end itself.</param>
        public void UpdateStartAndEnd(Shape shape, PointF start, PointF end)
        {
            // The order is BeginX, EndX, BeginY, EndY, not X/Y pairs, and the values in dos must
            // follow this same order.
            short[] unoArray =
                new short[]
                { 
                    (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginX
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DEndX
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginY
                    , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DEndY
                }
            ;

            object[] dos;

            // For a backward shape the begin cells sit at the visual end, so the model's start and
            // end are swapped before writing.
            if (VisioDocumentHelper.Is1dShapeBackward(shape))
            {
                dos =
                    new object[]
                        { 
                            end.X, start.X, end.Y, start.Y
                        }
                    ;
            }
            else
            {
                dos =
                    new object[]
                        { 
                            start.X, end.X, start.Y, end.Y
                        }
                    ;
            }

            // All four cells are written in one call in millimetres; mmUnits holds one entry,
            // which is applied to every value.
            shape.SetResults(ref unoArray, ref this.mmUnits, ref dos, 0);
        }
        
        /// <summary>
        /// Gets the location of the given visio shape.
        /// </summary>
        /// <param name="shape">The visio shape.</param>
        public PointF GetLocation(Shape shape)
        {
            object[] dos;

            shape.GetResults(ref this.locationCellsArray, 0, ref this.mmUnits, out dos);

            // If the result does not have exactly one value per asked cell, an empty point is
            // returned instead of partial data.
            if (dos.Length == 2)
            {
                return new PointF(Convert.ToSingle(dos[0]), Convert.ToSingle(dos[1]));
            }

            return new PointF();
        }

        /// <summary>
        /// Updates the cells of the visio shape saving the information about the
        /// location of the given process modeler shape.
        /// </summary>
        /// <param name="shape">The visio shape.</param>
        /// <param name="location">The location of the process modeler shape.</param>
        public void UpdateLocation(Shape shape, PointF location)
        {
            object[] dos =
                new object[] 
                    { 
                        location.X, location.Y
                    }
            ;

            // The location cells are written in millimetres, matching the units of the model.
            shape.SetResults(ref this.locationCellsArray, ref this.mmUnits, ref dos, 0);
        }

        /// <summary>
        /// Gets the location and size of the given visio shape.
        /// </summary>
        /// <param name="shape">The visio shape.</param>
        public RectangleF GetLocationAndSize(Shape shape)
        {
            object[] dos;

            shape.GetResults(ref this.locationAndSizeCellsArray, 0, ref this.mmUnits, out dos);

            // As in GetLocation, anything other than four values yields an empty rectangle.
            if (dos.Length == 4)
            {
                return new RectangleF(Convert.ToSingle(dos[0]), Convert.ToSingle(dos[1]), Convert.ToSingle(dos[2]), Convert.ToSingle(dos[3]));
            }

            return new RectangleF();
        }

        /// <summary>
        /// Updates the cells of the visio shape saving the information about the
        /// location and size of the given process modeler shape.
        /// </summary>
        /// <param name="shape">The visio shape.</param>
        /// <param name="location">The location of the process modeler shape.</param>
        /// <param name="size">The size of the process modeler shape.</param>
        public void UpdateLocationAndSize(Shape shape, PointF location, SizeF size)
        {
            object[] dos =
                new object[] 
                    { 
                        location.X, location.Y, size.Width, size.Height
                    }
            ;

            shape.SetResults(ref this.locationAndSizeCellsArray, ref this.mmUnits, ref dos, 0);
        }

        #region connection handling
        /// <summary>
        /// Connects the given element to a position.
        /// </summary>
        private void GlueConnection(PMShape1D pmShape1D)
        {
            Shape shape = pmShape1D.Shape;

            #region glue connection
            if (pmShape1D.Element is BPMNConnectingObject)
            {
                // The start is looked up before the end so each end prefers its own side of the
                // connection; when nothing is found within tolerance that end stays unglued.
                Cell startCell = this.GetConnectionAtPosition((BPMNConnectingObject)pmShape1D.Element, pmShape1D.Start, shape.ContainingPage, true);

                if (startCell != null)
                {

                    // The model's start is glued to EndX when the shape is backward, matching the
                    // swap made in UpdateStartAndEnd.
                    if (VisioDocumentHelper.Is1dShapeBackward(shape))
                    {
                        ((IVCell)shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DEndX)).GlueTo(startCell);
                    }
                    else
                    {
                        ((IVCell)shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginX)).GlueTo(startCell);
                    }
                }

                Cell endCell = this.GetConnectionAtPosition((BPMNConnectingObject)pmShape1D.Element, pmShape1D.End, shape.ContainingPage, false);

                if (endCell != null)
                {
                    if (VisioDocumentHelper.Is1dShapeBackward(shape))
                    {
                        ((IVCell)shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginX)).GlueTo(endCell);
                    }
                    else
                    {
                        ((IVCell)shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DEndX)).GlueTo(endCell);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Gets the connection cell that is at the given position at the source or
        /// target of the given BPMN connection.
        /// </summary>
        /// <param name="bpmnConnectingObject">The BPMN connecting object.</param>
        /// <param name="position">Position to get connection.</param>
        /// <param name="visPage">The containing page.</param>
        /// <param name="isStart">True, if given position is the start position of the connection; false, if given position is the end position.</param>
        /// <returns>the connection cell.</returns>
        private Cell GetConnectionAtPosition(BPMNConnectingObject bpmnConnectingObject, PointF position, IVPage visPage, bool isStart)
        {
            if (bpmnConnectingObject != null)
            {
                Cell connectionCellOfSource = this.GetConnectionAtPosition(bpmnConnectingObject.GetSource(), position, visPage);
                Cell connectionCellOfTarget = this.GetConnectionAtPosition(bpmnConnectingObject.GetTarget(), position, visPage);

                // The preferred side is tried first; if it has no match the other side is used, so
                // a connection drawn in reverse still glues.
                if (isStart)
                {
                    if (connectionCellOfSource != null)
                    {
                        return connectionCellOfSource;
                    }
                }
                else
                {
                    if (connectionCellOfTarget != null)
                    {
                        return connectionCellOfTarget;
                    }
                }

                if (connectionCellOfSource != null)
                {
                    return connectionCellOfSource;
                }
                else
                {
                    return connectionCellOfTarget;
                }
            }

            return null;
        }

        /// <summary>
        /// Searchs the connection cell that is at the given position from the shapes of the given BPMN element.
        /// </summary>
        /// <param name="bpmnElement">The BPMN element.</param>
        /// <param name="position">Position to search connection cell.</param>
        /// <param name="visPage">The containing page.</param>
        /// <returns>the connection cell.</returns>
        private Cell GetConnectionAtPosition(BPMNElement bpmnElement, PointF position, IVPage visPage)
        {
            if (bpmnElement != null)
            {
                foreach (Shape bpmnElementShape in bpmnElement.Shapes)
                {
                    // Only shapes on the connector's own page are considered, because an element
                    // can have shapes on several pages.
                    if (bpmnElementShape != null && bpmnElementShape.ContainingPage == visPage)
                    {
                        Cell rslt = this.GetConnectionAtPosition(bpmnElementShape, position);
                        if (rslt != null)
                        {
                            return rslt;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searchs the connection cell that is at the given position from the given shape.
        /// </summary>
        /// <param name="visShape">The shape.</param>
        /// <param name="position">Position to search connection cell.</param>
        /// <returns>the connection cell.</returns>
        private Cell GetConnectionAtPosition(Shape visShape, PointF position)
        {
            /*
             * Units of measurement using millimeters.
             */
            object[] mmUnits =
                new object[] 
                    { 
                        VisUnitCodes.visMillimeters
                    }
            ;
            
            /*
            * Contains the asknz cells.
            * [0] = "PinX".
            * [3] = "PinY".
            * [6] = "LocPinX".
            * [9] = "LocPinY"
            */
            short[] askNZCellsArray =
                new short[]
                    { 
                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX
                        , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY
                        , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinX
                        , (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinY
                    }
            ;
            
            /*
             * Delivers the asknz result.
             */
            object[] dos;

            /*
             * Get the asknz results.
             */
            visShape.GetResults(ref askNZCellsArray, 0, ref mmUnits, out dos);

            /*
             * Calculate local shape position corresponding with its pinX and pinY cells.
             */
            double shapeLocalLocationX = Convert.ToDouble(dos[0]);
            double shapeLocalLocationY = Convert.ToDouble(dos[1]);
            
            /*
             * Caclculate local shape pin position vector.
             */
            double localPosX = shapeLocalLocationX - Convert.ToDouble(dos[2]);
            double localPosY = shapeLocalLocationY - Convert.ToDouble(dos[3]);
            
            /*
             * Calculate glue point result set size of the given shape.
             */
            int connectionPointCount = visShape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
            
            /*
             * Create the asknz cell array.
             */
            short[] askedCellsArray = new short[connectionPointCount * 6];
            for (int i = 0; i < connectionPointCount; i++)
            {
                askedCellsArray[i * 6] = (short)VisSectionIndices.visSectionConnectionPts;
                askedCellsArray[i * 6 + 1] = (short)i;
                askedCellsArray[i * 6 + 2] = (short)VisCellIndices.visX;
                askedCellsArray[i * 6 + 3] = (short)VisSectionIndices.visSectionConnectionPts;
                askedCellsArray[i * 6 + 4] = (short)i;
                askedCellsArray[i * 6 + 5] = (short)VisCellIndices.visY;
            }

            /*
             * Get all glue points.
             */
            visShape.GetResults(ref askedCellsArray, 0, ref mmUnits, out dos);

            /*
             * Search already existing glue point near the given position.
             */
            int nearestIndex = -1;
            // Starting the best distance at the tolerance means only points strictly closer than
            // 2.5 mm can win; among those, the first closest one is kept on ties.
            double arrivedDist = GlueToleranceRadius;
            for (int i = 0; i < connectionPointCount; i++)
            {
                // Connection point X/Y come back relative to the shape's local origin, so they are
                // offset by PinX - LocPinX to compare against the page position. Example: PinX
                // 100, LocPinX 20, point X 5 gives page X 85.
                double xDist = Math.Abs(position.X - (localPosX + Convert.ToDouble(dos[i * 2])));
                double yDist = Math.Abs(position.Y - (localPosY + Convert.ToDouble(dos[i * 2 + 1])));

                double dist = Math.Sqrt(Math.Pow(xDist, 2) + Math.Pow(yDist, 2));
                if (dist < arrivedDist)
                {
                    arrivedDist = dist;
                    nearestIndex = i;
                }
            }

            /*
             * Return the existing glue point near the given position if one exists.
             */
            if (nearestIndex != -1)
            {
                // The X cell of the chosen row is what GlueTo expects as a connection point
                // target.
                return visShape.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, (short)nearestIndex, (short)VisCellIndices.visX);
            }

            /*
             * Try to glue to the shape itself if the given position is near its pin.
             */
            if (Math.Abs(position.X - shapeLocalLocationX) <= GlueToleranceRadius && Math.Abs(position.Y - shapeLocalLocationY) <= GlueToleranceRadius)
            {
                // Returning the PinX cell rather than a connection point makes the connector end
                // glue to the shape as a whole instead of a fixed point.
                return visShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX);
            }

            /*
             * No connection cell found.
             */
            return null;
        }
        #endregion connection handling

        #region other methods

        /// <summary>
        /// Checks if the given shape is a 1d shape.
        /// </summary>
        /// <param name="shape">Shape to check.</param>
        /// <returns>True, if the given shape is a 1d shape; false if it is a 2d shape.</returns>
        public bool Is1DShape(Shape shape)
        {
            // A shape counts as 1D when its BeginX cell exists; 2D shapes have no 1D transform
            // row.
            return shape.get_CellsSRCExists((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginX, (short)0) != 0;
        }
        #endregion
    }
}
