/*
 * Collects the cell settings for one Visio shape from its imported Office counterpart, and glues
 * connectors to the shapes at their ends. Each public Update method runs a fixed sequence of
 * private steps. Each step appends values to objects and, for each value, three shorts from a
 * static array to srcStream, in the same order. The two lists stay aligned only because every
 * array holds exactly three entries per value its step adds. Text is the exception: UpdateText
 * sets the shape's text directly on the Visio shape. GlueConnector is a separate step that looks
 * shapes up in a registry of import objects, so both end shapes must be registered before it can
 * glue them.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
    // helper class for updating shapes on Visio
    public class VisioShapeUpdater
    {
        /// <summary>
        /// Each array lists three shorts per value its step appends, in the same order. This one
        /// has 15 entries for the five values of UpdateSizeAndLocation, and fillCellsArray has 12
        /// for the four values of UpdateFill. Changing a step's values means changing its array to
        /// match.
        /// </summary>
        protected static short[] locationAndSizeCellsArray = { 1, 1, 0, 1, 1, 1, 1, 1, 2, 1, 1, 3, 1, 1, 6 };
        protected static short[] locationCellsArray = { 1, 1, 0, 1, 1, 1 };
        protected static short[] beginAndEndCellsArray = { 1, 4, 0, 1, 4, 2, 1, 4, 1, 1, 4, 3 };
        protected static short[] arrowHeadCellsArray = { 1, 2, 5, 1, 2, 6, 1, 2, 8, 1, 2, 4 };
        protected static short[] patternCellsArray = { 1, 3, 2 };
        protected static short[] fillCellsArray = { 1, 3, 0, 1, 3, 1, 1, 3, 6, 1, 3, 7 };
        protected static short[] lineCellsArray = { 1, 2, 2, 1, 2, 1, 1, 2, 0 };
        /// <summary>
        /// Eight triples for the eight values UpdateTextFrame appends, from the two alignments
        /// through to the text angle.
        /// </summary>
        protected static short[] textFrameCellsArray = { 4, 0, 6, 1, 11, 4, 1, 11, 0, 1, 11, 2, 1, 11, 1, 1, 11, 3, 1, 11, 10, 1, 12, 6 };
        protected static short[] textCellsArray = { 3, 0, 0, 3, 0, 7, 3, 0, 1, 3, 0, 2, 3, 0, 8 };
        protected static short[] textTransformCellsArray = { 1, 12, 2, 1, 12, 3, 1, 12, 0, 1, 12, 1 };
        /// <summary>
        /// Stays null until the first read of Instance; the class holds no other state.
        /// </summary>
        private static VisioShapeUpdater instance = null;

        private VisioShapeUpdater()
        {
        }

        public static VisioShapeUpdater Instance
        {
            get
            {
                if (instance == null) instance = new VisioShapeUpdater();
                return instance;
            }
        }

        /// <summary>
        /// Writes position, size and rotation, then fill, then line, then the text frame and its
        /// text. The fill and line steps add nothing when their format is missing, and the text
        /// frame must not be null.
        /// </summary>
        public void UpdateAutoShape(Microsoft.Office.Interop.Visio.Shape visioShape, IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            UpdateSizeAndLocation(officeImportShape, ref objects, ref srcStream);
            UpdateFill(officeImportShape, ref objects, ref srcStream);
            UpdateLine(officeImportShape, ref objects, ref srcStream);
            UpdateTextFrame(visioShape, officeImportShape.OfficeImportTextFrame, ref objects, ref srcStream);
        }

        /// <summary>
        /// Writes begin and end points rather than a box, then line, arrowheads and text. The
        /// connector must also implement IOfficeImportShape, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public void UpdateConnector(Microsoft.Office.Interop.Visio.Shape visioShape, IOfficeImportConnector officeImportConnector, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            UpdateBeginAndEnd(officeImportConnector, ref objects, ref srcStream);
            UpdateLine((IOfficeImportShape)officeImportConnector, ref objects, ref srcStream);
            UpdateArrowHead(officeImportConnector, ref objects, ref srcStream);
            UpdateTextFrame(visioShape, ((IOfficeImportShape)officeImportConnector).OfficeImportTextFrame, ref objects, ref srcStream);
        }

        /// <summary>
        /// Moves the shape without resizing it, then applies the text settings and the fixed text
        /// transform formulas.
        /// </summary>
        public void UpdateAnyShape(Microsoft.Office.Interop.Visio.Shape visioShape, IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            UpdateLocation(officeImportShape, ref objects, ref srcStream);
            UpdateTextFrame(visioShape, officeImportShape.OfficeImportTextFrame, ref objects, ref srcStream);
            UpdateStandardTextTransform(ref objects, ref srcStream);
        }

        /// <summary>
        /// Writes the text without the frame's alignment, margins or orientation.
        /// OfficeImportTextFrame is dereferenced here and must not be null, though its text may be.
        /// </summary>
        public void UpdateLane(Microsoft.Office.Interop.Visio.Shape visioShape, IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            UpdateSizeAndLocation(officeImportShape, ref objects, ref srcStream);
            UpdateLine(officeImportShape, ref objects, ref srcStream);
            UpdateText(visioShape, officeImportShape.OfficeImportTextFrame.OfficeImportText, ref objects, ref srcStream);
        }

        /// <summary>
        /// The order BeginX, EndX, BeginY, EndY must match the four triples of
        /// beginAndEndCellsArray.
        /// </summary>
        private void UpdateBeginAndEnd(IOfficeImportConnector officeImportConnector, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            objects.Add(VisioHelper.Instance.VisioMm(officeImportConnector.BeginX));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportConnector.EndX));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportConnector.BeginY));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportConnector.EndY));
            srcStream.AddRange(beginAndEndCellsArray);
        }

        private void UpdateSizeAndLocation(IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            objects.Add(VisioHelper.Instance.VisioMm(officeImportShape.X));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportShape.Y));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportShape.Width));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportShape.Height));
            // Rotation goes through VisioDegrees, so 90 is written as "270 deg".
            objects.Add(VisioHelper.Instance.VisioDegrees(officeImportShape.Rotation));
            srcStream.AddRange(locationAndSizeCellsArray);
        }

        private void UpdateLocation(IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            objects.Add(VisioHelper.Instance.VisioMm(officeImportShape.X));
            objects.Add(VisioHelper.Instance.VisioMm(officeImportShape.Y));
            srcStream.AddRange(locationCellsArray);
        }

        /// <summary>
        /// The pattern is always written, as none when the fill format is missing; colors and
        /// transparency follow only when a format exists.
        /// </summary>
        private void UpdateFill(IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            objects.Add(VisioHelper.Instance.VisioFillPattern(officeImportShape));
            srcStream.AddRange(patternCellsArray);
            if (officeImportShape.OfficeImportFillFormat != null)
            {
                objects.Add(VisioHelper.Instance.VisioColorFormula(officeImportShape.OfficeImportFillFormat.ForeColor));
                objects.Add(VisioHelper.Instance.VisioColorFormula(officeImportShape.OfficeImportFillFormat.BackColor));
                objects.Add(VisioHelper.Instance.VisioTransparency(officeImportShape.OfficeImportFillFormat.Transparency));
                // The same transparency is written a second time, filling the last of the four
                // triples in fillCellsArray.
                objects.Add(VisioHelper.Instance.VisioTransparency(officeImportShape.OfficeImportFillFormat.Transparency));
                srcStream.AddRange(fillCellsArray);
            }
        }

        private void UpdateLine(IOfficeImportShape officeImportShape, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            // A missing line format adds neither values nor triples, so this update leaves the
            // shape's line cells alone.
            if (officeImportShape.OfficeImportLineFormat != null)
            {
                objects.Add(VisioHelper.Instance.VisioLinePattern(officeImportShape));
                objects.Add(VisioHelper.Instance.VisioColorFormula(officeImportShape.OfficeImportLineFormat.LineForeColor));
                objects.Add(VisioHelper.Instance.VisioPoints(officeImportShape.OfficeImportLineFormat.LineWeight));
                srcStream.AddRange(lineCellsArray);
            }
        }

        private void UpdateArrowHead(IOfficeImportConnector officeImportConnector, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            // Styles and then sizes are each written for the begin end first and the end second,
            // matching the four triples of arrowHeadCellsArray.
            objects.Add(VisioHelper.Instance.VisioArrowHead(officeImportConnector.BeginArrowheadStyle));
            objects.Add(VisioHelper.Instance.VisioArrowHead(officeImportConnector.EndArrowheadStyle));
            objects.Add(VisioHelper.Instance.VisioArrowHeadSize(officeImportConnector.BeginArrowheadLength, officeImportConnector.BeginArrowheadWidth));
            objects.Add(VisioHelper.Instance.VisioArrowHeadSize(officeImportConnector.EndArrowheadLength, officeImportConnector.EndArrowheadWidth));
            srcStream.AddRange(arrowHeadCellsArray);
        }

        private void UpdateTextFrame(Microsoft.Office.Interop.Visio.Shape visioShape, IOfficeImportTextFrame officeImportTextFrame, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            // The frame must not be null; its text can be, and then UpdateText adds nothing.
            objects.Add(VisioHelper.Instance.VisioHorizontalAlignment(officeImportTextFrame));
            objects.Add(VisioHelper.Instance.VisioVerticalAlignment(officeImportTextFrame));
            objects.Add(VisioHelper.Instance.VisioPoints(officeImportTextFrame.MarginLeft));
            objects.Add(VisioHelper.Instance.VisioPoints(officeImportTextFrame.MarginTop));
            objects.Add(VisioHelper.Instance.VisioPoints(officeImportTextFrame.MarginRight));
            objects.Add(VisioHelper.Instance.VisioPoints(officeImportTextFrame.MarginBottom));
            objects.Add(VisioHelper.Instance.VisioTextDirection(officeImportTextFrame.TextOrientation));
            objects.Add(VisioHelper.Instance.VisioTextAngle(officeImportTextFrame.TextOrientation));
            srcStream.AddRange(textFrameCellsArray);
            UpdateText(visioShape, officeImportTextFrame.OfficeImportText, ref objects, ref srcStream);
        }

        private void UpdateText(Microsoft.Office.Interop.Visio.Shape visioShape, IOfficeImportText officeImportText, ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            // A null text adds neither text nor values. Otherwise the text is set on the shape at
            // once, unlike the values queued below, and a failed font lookup writes ID 0.
            if (officeImportText != null)
            {
                ((Microsoft.Office.Interop.Visio.IVShape)visioShape).Text = officeImportText.Text;
                objects.Add(VisioHelper.Instance.VisioFontId(visioShape, officeImportText.FontName));
                objects.Add(VisioHelper.Instance.VisioPoints(officeImportText.FontSize));
                objects.Add(VisioHelper.Instance.VisioColorFormula(officeImportText.Color));
                objects.Add(VisioHelper.Instance.VisioTextStyle(officeImportText));
                objects.Add(VisioHelper.Instance.VisioBool(officeImportText.DoubleUnderline));
                srcStream.AddRange(textCellsArray);
            }
        }

        private void UpdateStandardTextTransform(ref System.Collections.ArrayList objects, ref System.Collections.ArrayList srcStream)
        {
            // These are formula strings, not numbers: the cells take the shape's full Width and
            // Height and half of each, so they follow the shape when it is resized.
            objects.Add("Width");
            objects.Add("Height");
            objects.Add("Width*0.5");
            objects.Add("Height*0.5");
            srcStream.AddRange(textTransformCellsArray);
        }

        /// <summary>
        /// The connector itself must be in shapeRegistry. Each end is glued only if it is non-null
        /// and its target shape is registered too, so an end whose shape is not in the registry
        /// stays loose.
        /// </summary>
        public void GlueConnector(IOfficeImportConnector officeImportConnector, System.Collections.Hashtable shapeRegistry)
        {
            if (shapeRegistry.Contains(officeImportConnector))
            {
                Microsoft.Office.Interop.Visio.Shape visioShape = (Microsoft.Office.Interop.Visio.Shape)shapeRegistry[officeImportConnector];
                // Glues the connector's begin point to the cell of the begin shape that GlueCell
                // picks.
                if (officeImportConnector.Begin != null && shapeRegistry.Contains(officeImportConnector.Begin))
                {
                    ((Microsoft.Office.Interop.Visio.IVShape)visioShape).get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject, (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXForm1D, (short)Microsoft.Office.Interop.Visio.VisCellIndices.vis1DBeginX)
                        .GlueTo(GlueCell((Microsoft.Office.Interop.Visio.Shape)shapeRegistry[officeImportConnector.Begin], officeImportConnector.BeginConnectionSite, officeImportConnector.Begin.ConnectionSiteCount));
                }
                // The same for the end point, using the end shape's site and site count.
                if (officeImportConnector.End != null && shapeRegistry.Contains(officeImportConnector.End))
                {
                    ((Microsoft.Office.Interop.Visio.IVShape)visioShape).get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject, (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXForm1D, (short)Microsoft.Office.Interop.Visio.VisCellIndices.vis1DEndX)
                        .GlueTo(GlueCell((Microsoft.Office.Interop.Visio.Shape)shapeRegistry[officeImportConnector.End], officeImportConnector.EndConnectionSite, officeImportConnector.End.ConnectionSiteCount));
                }
            }
        }

        /// <summary>
        /// Uses the Office connection site only when the site is in range and the Visio shape has
        /// as many connection points as the Office shape; otherwise it glues to the shape's pin
        /// cell. For example, site 2 of 4 on a shape with 4 Visio rows gives row 1, while a shape
        /// with 5 Visio rows gets the pin.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Cell GlueCell(Microsoft.Office.Interop.Visio.Shape visioShape, int connectionSite, int connectionSiteCount)
        {
            // Number of rows in the shape's connection points section.
            int visioConnectionSites = ((Microsoft.Office.Interop.Visio.IVShape)visioShape).get_RowCount((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionConnectionPts);
            if (connectionSite <= visioConnectionSites && connectionSiteCount == visioConnectionSites)
                return ((Microsoft.Office.Interop.Visio.IVShape)visioShape).get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionConnectionPts, (short)(connectionSite - 1), (short)Microsoft.Office.Interop.Visio.VisCellIndices.visConnectionPtX); // starts at 0
            else
                return ((Microsoft.Office.Interop.Visio.IVShape)visioShape).get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject, (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXFormOut, (short)Microsoft.Office.Interop.Visio.VisCellIndices.visXFormPinX);
        }
    }
}
