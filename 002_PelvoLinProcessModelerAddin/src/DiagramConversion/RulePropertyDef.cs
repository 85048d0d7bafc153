using System;
using System.Drawing;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

using Color = System.Drawing.Color;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion {
    /// <summary>
    /// Rule property definition.
    /// </summary>
    public abstract class RulePropertyDef {

        #region Attributes

        /// <summary>
        /// These ids are persisted in the "name" attribute of the XML, so renaming one breaks
        /// loading of saved rules.
        /// </summary>
        public const string LinePattern = "linePattern";
        public const string LineWeight = "lineWeight";
        public const string LineColor = "lineColor";
        public const string FillColor = "fillColor";
        public const string FillPattern = "fillPattern";
        public const string SizeWidth = "sizeWidth";
        public const string SizeHeight = "sizeHeight";
        public const string LineBegin = "lineBegin";
        public const string LineEnd = "lineEnd";

        private string id;
        private string name;
        private Type type;
        private VisSectionIndices visSectionIndices;
        private VisRowIndices visRowIndices;
        private VisCellIndices visCellIndices;
        private VisUnitCodes visUnitCodes;
        
        #endregion


        #region Constructors

        public RulePropertyDef(string id, string name, Type type, VisSectionIndices visSectionIndices, VisRowIndices visRowIndices, VisCellIndices visCellIndices, VisUnitCodes visUnitCodes) {
            this.id = id;
            this.name = name;
            this.type = type;
            this.visSectionIndices = visSectionIndices;
            this.visRowIndices = visRowIndices;
            this.visCellIndices = visCellIndices;
            this.visUnitCodes = visUnitCodes;
        }

        #endregion


        #region public members


        #region properties

        public string Id {
            get { 
                return id; 
            }
        }
        public string Name {
            get { 
                return name; 
            }
        }

        protected VisSectionIndices VisSectionIndices {
            get {
                return visSectionIndices;
            }
        }
        protected VisRowIndices VisRowIndices {
            get {
                return visRowIndices;
            }
        }
        protected VisCellIndices VisCellIndices {
            get {
                return visCellIndices;
            }
        }
        protected VisUnitCodes VisUnitCodes {
            get {
                return visUnitCodes;
            }
        }

        #endregion


        /// <summary>
        /// Return the cell using VisSectionIndices, VisRowIndices and VisCellIndices.
        /// </summary>
        /// <param name="shape">Bpmn shape.</param>
        protected Cell GetCell(Shape shape) {
            // The section, row and cell indices together address one ShapeSheet cell.
            return shape.CellsSRC[(short)visSectionIndices, (short)visRowIndices, (short)visCellIndices];
        }

        /// <summary>
        /// Return the value of the cell.
        /// </summary>
        /// <param name="shape">Shape.</param>
        virtual public object GetValue(Shape shape) {
            // The type chooses how the cell is read; any type other than int or string is read as
            // a double.
            if (type == typeof(int)) {
                return GetCell(shape).get_ResultInt(visUnitCodes, 0);
            } else if (type == typeof(string)) {
                return GetCell(shape).get_ResultStr(visUnitCodes);
            }
            return GetCell(shape).get_Result(visUnitCodes);
        }

        /// <summary>
        /// Create internal value representation from Xml text version of value.
        /// </summary>
        /// <param name="value">Xml text value.</param>
        virtual public object ValueFromXmlText(string value) {
            if (type == typeof(int)) {
                // Convert uses the current culture, so text written on a machine with a different
                // decimal separator may fail to parse.
                return Convert.ToInt32(value);
            } else if (type == typeof(string)) {
                return value;
            }

            return Convert.ToDouble(value);
        }

        /// <summary>
        /// Convert value to Xml text.
        /// </summary>
        /// <param name="value">Value.</param>
        virtual public string ValueToXmlText(object value) {
            return value.ToString();
        }

        /// <summary>
        /// Return human readable text for this value.
        /// </summary>
        /// <param name="value">Value.</param>
        virtual public string DisplayText(object value) {
            return value.ToString();
        }
        #endregion
    }
    /// <summary>
    /// Visio color value.
    /// </summary>
    public class ColorRulePropertyDef : RulePropertyDef {

        #region Constructors

        public ColorRulePropertyDef(string id, string name, VisSectionIndices visSectionIndices, VisRowIndices visRowIndices, VisCellIndices visCellIndices, VisUnitCodes visUnitCodes) : base (id, name, typeof(Color), visSectionIndices, visRowIndices, visCellIndices, visUnitCodes){
        }

        #endregion

        #region public members

        /// <summary>
        /// Return the value of the cell.
        /// </summary>
        /// <param name="shape">Shape.</param>
        override public object GetValue(Shape shape) {
            // The cell holds an index into the document's colour table, which is then resolved to
            // RGB.
            return GetSystemColorFromVisioColor(
                ((IVDocument)shape.Document).Colors[
                GetCell(shape).get_ResultInt(VisUnitCodes.visUnitsColor, 0)]);
        }

        /// <summary>
        /// Returns the appropriate string representation of the indicated color.
        /// </summary>
        /// <param name="value">Special Text-Value object which must be a .NET color.</param>
        public override string ValueToXmlText(object value) {
            Color color = (Color)value;
            // Stored as a signed ARGB integer, so negative text is normal when alpha is 255.
            return color.ToArgb().ToString();
        }

        /// <summary>
        /// Create the color from its Xml text.
        /// </summary>
        /// <param name="value">Value.</param>
        override public object ValueFromXmlText(string value) {
            // Alpha is restored from the stored text, but shape colours are built with alpha 255.
            // Stored values with another alpha therefore never match a shape.
            return Color.FromArgb(Convert.ToInt32(value));
        }

        /// <summary>
        /// Create user friendly presentation of the color.
        /// </summary>
        /// <param name="value">Value.</param>
        override public string DisplayText(object value) {
            Color color = (Color)value;
            return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rgb") + "(" + color.R + "," + color.G + "," + color.B + ")";
        }

        #endregion

        #region private members

        /// <summary>
        /// Convert a Visio color into a .NET color.
        /// </summary>
        /// <param name="visioColor">Visio color.</param>
        private static Color GetSystemColorFromVisioColor(Microsoft.Office.Interop.Visio.Color visioColor) {
            // Alpha defaults to 255, and Color equality also compares alpha.
            return Color.FromArgb(visioColor.Red, visioColor.Green, visioColor.Blue);
        }

        #endregion

    }

    /// <summary>
    /// Range value.
    /// </summary>
    public class RangeRulePropertyDef : RulePropertyDef {

        #region Nested class

        public class Range {

            /// <summary>
            /// The text form is "lower;upper", e.g. "0.5;2" covers 0.5 to 2 inclusive.
            /// </summary>
            private const char Separator = ';';
            private double lowerValue;
            private double upperValue;

            #region Constructors

            public Range() {
            }

            /// <summary>
            /// Bad text is logged rather than thrown, leaving 0..0 or a partly set range; a missing
            /// separator leaves the upper bound at 0.
            /// </summary>
            public Range(object range) {
                try {
                    string[] tokens = range.ToString().Split(Separator);
                    lowerValue = Convert.ToDouble(tokens[0]);
                    upperValue = Convert.ToDouble(tokens[1]);
                } catch (Exception e) {
                    PMLogger.Instance.DebugLog(e);
                }
            }

            #endregion


            #region public members

            #region properties

            public double LowerValue {
                get {
                    return lowerValue;
                }
                set {
                    lowerValue = value;
                }
            }
            public double UpperValue {
                get {
                    return upperValue;
                }
                set {
                    upperValue = value;
                }
            }

            /// <summary>
            /// Returns a more human readable presentation of the range.
            /// </summary>
            public string DisplayText {
                get {
                    return this.lowerValue.ToString() + "..." + this.upperValue.ToString();
                }
            }

            #endregion

            /// <summary>
            /// Convert range into string presentation.
            /// </summary>
            /// <returns></returns>
            public override string ToString() {
                // Must stay readable by the Range(object) constructor, since the XML writer uses
                // ToString.
                return this.lowerValue.ToString() + Separator + this.upperValue.ToString();
            }

            /// <summary>
            /// Return true, if obj if double value, that is in this range.
            /// </summary>
            public override bool Equals(object obj) {
                // This breaks Equals symmetry, but IsMatch depends on it to test whether a shape's
                // double value lies in the range.
                return (obj is Double && (double)obj >= lowerValue && (double)obj <= upperValue);
            }
            public override int GetHashCode() {
                // Range objects that compare equal by Equals can still have different hash codes,
                // so do not use Range as a hash key.
                return ToString().GetHashCode ();
            }

            #endregion
        }

        #endregion

        #region Constructors

        public RangeRulePropertyDef(string id, string name, VisSectionIndices visSectionIndices, VisRowIndices visRowIndices, VisCellIndices visCellIndices, VisUnitCodes visUnitCodes) : base (id, name, typeof(double), visSectionIndices, visRowIndices, visCellIndices, visUnitCodes){}

        #endregion

        #region public members

        /// <summary>
        /// Creates Range-Format.
        /// </summary>
        /// <param name="value">Range as a string format.</param>

        override public object ValueFromXmlText(string value) {
            // Try to convert the given string to a range.
            return new Range(value);
        }   

        /// <summary>
        /// Returns a more human readable presentation of the range.
        /// </summary>
        /// <param name="value">Number.</param>
        override public string DisplayText(object value) {
            
            // Check if an Range object is given.
            if (value is Range) {
                return ((Range)value).DisplayText;
            }

            return base.DisplayText(value);
        }
        #endregion
    }

    public class PointRulePropertyDef : RulePropertyDef {

        #region Constructors

        public PointRulePropertyDef(string id, string name, VisSectionIndices visSectionIndices, VisRowIndices visRowIndices, VisCellIndices visCellIndices, VisUnitCodes visUnitCodes) : base (id, name, typeof(double), visSectionIndices, visRowIndices, visCellIndices, visUnitCodes){}

        #endregion

        #region public members

        /// <summary>
        /// Returns value + postfix, specifically special format for points.
        /// </summary>
        /// <param name="value">Number.</param>
        override public string DisplayText(object value) {
            return value.ToString() + " " + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.points");
        }
        #endregion
    }

    public class VisioEnumRulePropertyDef : RulePropertyDef {

        #region Constructors

        public VisioEnumRulePropertyDef(string id, string name, VisSectionIndices visSectionIndices, VisRowIndices visRowIndices, VisCellIndices visCellIndices, VisUnitCodes visUnitCodes) : base (id, name, typeof(int), visSectionIndices, visRowIndices, visCellIndices, visUnitCodes){}

        #endregion

        #region public members

        /// <summary>
        /// A specially formatted text representation of 'No Line', 'No Pattern', 'Solid Pattern' and 'No Line End'.
        /// </summary>
        /// <param name="value">Number.</param>
        override public string DisplayText(object value) {

            // Formats as two digits, e.g. 3 becomes "03".
            string retVal = Convert.ToInt32(value).ToString("d2");

            if (Id == VisioEnumRulePropertyDef.LinePattern) {
                // Equals(0) matches only a boxed int, which is what GetValue and ValueFromXmlText
                // produce for this type.
                if (value.Equals(0)) {
                    return retVal + " (" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.pattern.none") + ")";
                }
            } else if (Id == VisioEnumRulePropertyDef.FillPattern) {
                if (value.Equals(0)) {
                    return retVal + " (" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.pattern.none") + ")";
                } else if (value.Equals(1)) {
                    return retVal + " (" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.pattern.solid") + ")";
                }
            } else if (Id == VisioEnumRulePropertyDef.LineBegin || Id == VisioEnumRulePropertyDef.LineEnd) {
                if (value.Equals(0)) {
                    return retVal + " (" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.lineend.none") + ")";
                }
            }
            return retVal;
        }

        #endregion
    }
}       
