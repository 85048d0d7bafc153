using System;
using System.Drawing;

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
            SetAttribute("XCoordinate", point.X.ToString("0.0"));
            SetAttribute("YCoordinate", point.Y.ToString("0.0"));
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
                    // Parsing uses the current culture, while Init formats with it too; a file
                    // written under another decimal separator may fall back to (0,0).
                    float x = Convert.ToSingle(GetAttribute("XCoordinate"));
                    float y = Convert.ToSingle(GetAttribute("YCoordinate"));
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
