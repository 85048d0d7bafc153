using System;
using System.Drawing;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics
{
    public class XPDLCoordinates : XPDLElement
    {
        public XPDLCoordinates(XPDLDocument document, bool isLoading)
            : base("Coordinates", document, isLoading)
        {
        }


        public XPDLCoordinates(XPDLDocument document, PointF point)
            : base("Coordinates", document, false)
        {
            Init(point);
        }


        private void Init(PointF point)
        {
            // Written with one decimal place, so 12.345 becomes "12.3" and precision beyond that
            // is lost on save.
            SetAttribute("XCoordinate", point.X.ToString("0.0", CultureInfo.InvariantCulture));
            SetAttribute("YCoordinate", point.Y.ToString("0.0", CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Any conversion failure, such as a non-numeric attribute, yields PointF.Empty (0,0)
        /// instead of throwing.
        /// </summary>
        public PointF Coordinate
        {
            get
            {
                try
                {
                    // Parsing uses the invariant culture, as Init formats with it too, matching
                    // the xsd:float lexical form.
                    float x = Convert.ToSingle(GetAttribute("XCoordinate"), CultureInfo.InvariantCulture);
                    float y = Convert.ToSingle(GetAttribute("YCoordinate"), CultureInfo.InvariantCulture);
                    return new PointF(x, y);
                }
                catch
                {
                    return PointF.Empty;
                }
            }
        }
    }

    #region Comments

    //Schema Fragment (XPDL 1.0 schema line 1276):
    //<xsd:element name="Coordinates">
    //	<xsd:complexType>
    //		<xsd:attribute name="XCoordinate" type="xsd:float"/>
    //		<xsd:attribute name="YCoordinate" type="xsd:float"/>
    //	</xsd:complexType>
    //</xsd:element>

    #endregion Comments
}
