/*
 * Translates Office shape, line, fill, arrowhead and text settings into the values and formula
 * strings that Visio cells take, and sets page names. One shared instance, created on the first
 * read of Instance, holds no state, so its methods can be called in any order. The enum mappers
 * return Visio constants or plain integers, and an unlisted input falls back to a default. The
 * unit formatters write numbers with an English culture and add a unit suffix. VisioTransparency
 * and VisioTextAngle build on VisioPercentage and VisioDegrees, so the angle inversion in
 * VisioDegrees reaches every angle formatted here.
 */
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
    // helper methods
    public class VisioHelper
    {
        /// <summary>
        /// Stays null until the first read of Instance.
        /// </summary>
        private static VisioHelper instance = null;

        private VisioHelper()
        {
        }

        public static VisioHelper Instance
        {
            get
            {
                // Creates the one instance on first use; with the constructor private, this is the
                // only way to get one.
                if (instance == null) instance = new VisioHelper();
                return instance;
            }
        }

        /// <summary>
        /// Reads the integer through Color.FromArgb and writes its blue byte first, so the lowest
        /// byte becomes the red argument. For example, 0x0080FF gives B=255, G=128 and R=0, and so
        /// the formula "RGB(255,128,0)". Any alpha byte is dropped.
        /// </summary>
        public string VisioColorFormula(int officeColor)
        {
            System.Drawing.Color color = System.Drawing.Color.FromArgb(officeColor);
            return "RGB(" + color.B.ToString() + "," + color.G.ToString() + "," + color.R.ToString() + ")";
        }

        /// <summary>
        /// Scales a 0..1 fraction to a percent string: 0.25 becomes "25 %".
        /// </summary>
        public string VisioTransparency(float officeTransparency)
        {
            return VisioPercentage(
                officeTransparency * 100f);
        }

        /// <summary>
        /// Only a solid Office fill keeps a visible Visio pattern. Gradients, textures, every other
        /// fill type and a missing fill format all give no pattern.
        /// </summary>
        public Microsoft.Office.Interop.Visio.VisCellVals VisioFillPattern(IOfficeImportShape officeImportShape)
        {
            if (officeImportShape.OfficeImportFillFormat != null)
            {
                switch (officeImportShape.OfficeImportFillFormat.FillType)
                {
                    case Office.MsoFillType.msoFillSolid:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visFillPatternStandard;

                    default:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visFillPatternNone;
                }
            }
            else
                return Microsoft.Office.Interop.Visio.VisCellVals.visFillPatternNone;
        }

        /// <summary>
        /// Maps the dash style of the line format to a Visio pattern number. Square dots and round
        /// dots share one value, and a missing line format or an unlisted style falls through to 0.
        /// </summary>
        public int VisioLinePattern(IOfficeImportShape officeImportShape)
        {
            if (officeImportShape.OfficeImportLineFormat != null)
            {
                switch (officeImportShape.OfficeImportLineFormat.LineDashStyle)
                {
                    case Office.MsoLineDashStyle.msoLineSolid:
                        return 1;
                    case Office.MsoLineDashStyle.msoLineSquareDot:
                    case Office.MsoLineDashStyle.msoLineRoundDot:
                        return 10;
                    case Office.MsoLineDashStyle.msoLineDash:
                        return 9;
                    case Office.MsoLineDashStyle.msoLineDashDot:
                        return 11;
                    case Office.MsoLineDashStyle.msoLineLongDash:
                        return 2;
                    case Office.MsoLineDashStyle.msoLineLongDashDot:
                        return 4;
                    case Office.MsoLineDashStyle.msoLineDashDotDot:
                        return 12;
                }
            }

            return 0;
        }

        /// <summary>
        /// Maps Office arrowhead styles to Visio arrow numbers; any style not listed, including no
        /// arrowhead, gives 0.
        /// </summary>
        public int VisioArrowHead(Office.MsoArrowheadStyle officeArrowHeadStyle)
        {
            switch (officeArrowHeadStyle)
            {
                case Office.MsoArrowheadStyle.msoArrowheadTriangle:
                    return 4;
                case Office.MsoArrowheadStyle.msoArrowheadOpen:
                    return 3;
                case Office.MsoArrowheadStyle.msoArrowheadStealth:
                    return 5;
                case Office.MsoArrowheadStyle.msoArrowheadDiamond:
                    return 22;
                case Office.MsoArrowheadStyle.msoArrowheadOval:
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Each dimension scores 1 (short or narrow), 3 (long or wide) or 2 (anything else). The
        /// sum runs from 2 to 6 and picks one of five sizes. Short and wide give 1 + 3 = 4, which
        /// is medium; long and wide give 6, which falls through to very large.
        /// </summary>
        public Microsoft.Office.Interop.Visio.VisCellVals VisioArrowHeadSize(Office.MsoArrowheadLength officeArrowHeadLength, Office.MsoArrowheadWidth officeArrowHeadWidth)
        {
            int size = 0;
            switch (officeArrowHeadLength)
            {
                case Office.MsoArrowheadLength.msoArrowheadShort:
                    size++;
                    break;
                case Office.MsoArrowheadLength.msoArrowheadLong:
                    size += 3;
                    break;
                default:
                    size += 2;
                    break;
            }

            switch (officeArrowHeadWidth)
            {
                case Office.MsoArrowheadWidth.msoArrowheadNarrow:
                    size++;
                    break;
                case Office.MsoArrowheadWidth.msoArrowheadWide:
                    size += 3;
                    break;
                default:
                    size += 2;
                    break;
            }

            if (size == 2) return Microsoft.Office.Interop.Visio.VisCellVals.visArrowSizeVerySmall;
            if (size == 3) return Microsoft.Office.Interop.Visio.VisCellVals.visArrowSizeSmall;
            if (size == 4) return Microsoft.Office.Interop.Visio.VisCellVals.visArrowSizeMedium;
            if (size == 5) return Microsoft.Office.Interop.Visio.VisCellVals.visArrowSizeLarge;
            return Microsoft.Office.Interop.Visio.VisCellVals.visArrowSizeVeryLarge;
        }

        /// <summary>
        /// Builds a bit set: bold is 1, italic 2 and single underline 4, so bold with underline
        /// gives 5. Double underline is not part of it; UpdateText writes it separately through
        /// VisioBool.
        /// </summary>
        public int VisioTextStyle(IOfficeImportText officeImportText)
        {
            int style = 0;
            if (officeImportText.Bold) style++;
            if (officeImportText.Italic) style += 2;
            if (officeImportText.SingleUnderline) style += 4;
            return style;
        }

        /// <summary>
        /// Text turned downward or upward runs along the frame's vertical axis, so its horizontal
        /// placement comes from the frame's vertical alignment. The two orientations map top and
        /// bottom in opposite ways.
        /// </summary>
        public Microsoft.Office.Interop.Visio.VisCellVals VisioHorizontalAlignment(IOfficeImportTextFrame officeImportTextFrame)
        {
            // Downward text: Top becomes Left and Bottom becomes Right.
            if (officeImportTextFrame.TextOrientation == Office.MsoTextOrientation.msoTextOrientationDownward)
            {
                switch (officeImportTextFrame.VerticalAlignment)
                {
                    case ImportVerticalAlignment.Top:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzLeft;
                    case ImportVerticalAlignment.Middle:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzCenter;
                    case ImportVerticalAlignment.Bottom:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzRight;
                    default:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzCenter;
                }
            }

            // Upward text reads the other way: Top becomes Right and Bottom becomes Left.
            if (officeImportTextFrame.TextOrientation == Office.MsoTextOrientation.msoTextOrientationUpward)
            {
                switch (officeImportTextFrame.VerticalAlignment)
                {
                    case ImportVerticalAlignment.Top:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzRight;
                    case ImportVerticalAlignment.Middle:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzCenter;
                    case ImportVerticalAlignment.Bottom:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzLeft;
                    default:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visHorzCenter;
                }
            }

            // Text that is not turned keeps its horizontal alignment; an unlisted value falls
            // through to center.
            switch (officeImportTextFrame.HorizontalAlignment)
            {
                case ImportHorizontalAlignment.Left:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visHorzLeft;
                case ImportHorizontalAlignment.Center:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visHorzCenter;
                case ImportHorizontalAlignment.Right:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visHorzRight;
                case ImportHorizontalAlignment.Justify:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visHorzJustify;
            }

            return Microsoft.Office.Interop.Visio.VisCellVals.visHorzCenter;
        }

        /// <summary>
        /// Mirror of VisioHorizontalAlignment: for turned text the frame's horizontal alignment
        /// decides the vertical placement. Upward text maps Left to Top, and downward text maps
        /// Left to Bottom.
        /// </summary>
        public Microsoft.Office.Interop.Visio.VisCellVals VisioVerticalAlignment(IOfficeImportTextFrame officeImportTextFrame)
        {
            if (officeImportTextFrame.TextOrientation == Office.MsoTextOrientation.msoTextOrientationUpward)
            {
                switch (officeImportTextFrame.HorizontalAlignment)
                {
                    case ImportHorizontalAlignment.Left:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertTop;
                    case ImportHorizontalAlignment.Center:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertMiddle;
                    case ImportHorizontalAlignment.Right:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertBottom;
                    default:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertMiddle;
                }
            }

            if (officeImportTextFrame.TextOrientation == Office.MsoTextOrientation.msoTextOrientationDownward)
            {
                switch (officeImportTextFrame.HorizontalAlignment)
                {
                    case ImportHorizontalAlignment.Left:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertBottom;
                    case ImportHorizontalAlignment.Center:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertMiddle;
                    case ImportHorizontalAlignment.Right:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertTop;
                    default:
                        return Microsoft.Office.Interop.Visio.VisCellVals.visVertMiddle;
                }
            }

            // Text that is not turned keeps its vertical alignment; an unlisted value falls
            // through to middle.
            switch (officeImportTextFrame.VerticalAlignment)
            {
                case ImportVerticalAlignment.Top:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visVertTop;
                case ImportVerticalAlignment.Middle:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visVertMiddle;
                case ImportVerticalAlignment.Bottom:
                    return Microsoft.Office.Interop.Visio.VisCellVals.visVertBottom;
            }

            return Microsoft.Office.Interop.Visio.VisCellVals.visVertMiddle;
        }

        /// <summary>
        /// Both turned orientations give the same value here; VisioTextAngle is what tells them
        /// apart.
        /// </summary>
        public int VisioTextDirection(Office.MsoTextOrientation officeTextOrientation)
        {
            switch (officeTextOrientation)
            {
                case Office.MsoTextOrientation.msoTextOrientationUpward:
                case Office.MsoTextOrientation.msoTextOrientationDownward:
                    return 1; // rotate text 90 degrees

                default:
                    return 0; // use text direction of drawing page
            }
        }

        /// <summary>
        /// Goes through VisioDegrees, so upward text yields "180 deg". Every other orientation,
        /// downward included, yields "360 deg" rather than "0 deg".
        /// </summary>
        public string VisioTextAngle(Office.MsoTextOrientation officeTextOrientation)
        {
            switch (officeTextOrientation)
            {
                case Office.MsoTextOrientation.msoTextOrientationUpward:
                    return VisioDegrees(180);

                default:
                    return VisioDegrees(0);
            }
        }

        public string VisioBool(bool b)
        {
            return b ? "TRUE" : "FALSE";
        }

        /// <summary>
        /// The "en" culture fixes the period as the decimal separator whatever the machine culture
        /// is, so 2.5 is written "2.5" and not "2,5". The unit formatters below do the same.
        /// </summary>
        public string VisioNoType(double x)
        {
            return x.ToString(
                System.Globalization.CultureInfo.CreateSpecificCulture("en"));
        }

        /// <summary>
        /// Appends the millimetre unit: 12.5 gives "12.5 mm".
        /// </summary>
        public string VisioMm(double x)
        {
            return x.ToString(
                System.Globalization.CultureInfo.CreateSpecificCulture("en")) + " mm";
        }

        /// <summary>
        /// Appends the point unit: 1.5 gives "1.5 pt".
        /// </summary>
        public string VisioPoints(double x)
        {
            return x.ToString(
                System.Globalization.CultureInfo.CreateSpecificCulture("en")) + " pt";
        }

        public string VisioPercentage(double x)
        {
            return x.ToString(
                System.Globalization.CultureInfo.CreateSpecificCulture("en")) + " %";
        }

        /// <summary>
        /// Counts the angle the other way round from 360: 90 gives "270 deg" and 0 gives "360 deg",
        /// while a negative input gives more than 360.
        /// </summary>
        public string VisioDegrees(double x)
        {
            x = 360 - x;
            return x.ToString(
                System.Globalization.CultureInfo.CreateSpecificCulture("en")) + " deg";
        }

        /// <summary>
        /// Looks the font name up in the Fonts collection of the shape's document and returns its
        /// ID. Any exception from the lookup, or a result that is not a Font, yields 0.
        /// </summary>
        public int VisioFontId(Microsoft.Office.Interop.Visio.Shape visioShape, string fontName)
        {
            try
            {
                Microsoft.Office.Interop.Visio.Font visioFont = ((Microsoft.Office.Interop.Visio.IVDocument)visioShape.Document).Fonts[fontName] as Microsoft.Office.Interop.Visio.Font;
                if (visioFont != null) return ((Microsoft.Office.Interop.Visio.IVFont)visioFont).ID;
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Retries until the page accepts a name. On the error marked as "name exists", an
        /// underscore is prefixed: "Main", then "_Main", then "__Main". On any other error a
        /// counter is appended to the name so far: "Main1", then "Main12". After as many appends
        /// as the document has pages, the page keeps its current name.
        /// </summary>
        public void SetPageName(Microsoft.Office.Interop.Visio.IVPage page, string name)
        {
            bool nameSet = false;
            // Counts the counter appends; only these, not the underscore retries, are checked
            // against the page count.
            int i = 1;
            // testName carries every change made so far, so underscores and counters pile onto
            // earlier attempts rather than onto the original name.
            string testName = name;

            while (!nameSet)
            {
                try
                {
                    page.Name = testName;
                    nameSet = true;
                }
                catch (System.Exception ex)
                {
                    if (ex is System.Runtime.InteropServices.COMException && ((System.Runtime.InteropServices.COMException)ex).ErrorCode == -2032465667) // name exists
                    {
                        testName = "_" + testName;
                    }
                    else // other error
                    {
                        // Checked before appending. With 3 pages, Main1, Main12 and Main123 are
                        // tried in turn, and the next error that is not "name exists" leaves the
                        // page as it is.
                        if (i > page.Document.Pages.Count) return; // keep the current page name
                        testName = testName + i.ToString();
                        i++;
                    }
                }
            }
        }
    }
}
