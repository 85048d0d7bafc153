namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
    /// <summary>
    /// this class represents a Property Element
    /// a Property is a name/value pair.
    /// </summary>
    public class XLANGSProperty : XLANGSXmlElement
    {
        /// <summary>
        /// returns a new Property
        /// </summary>
        public XLANGSProperty(XLANGSDocument document, bool isLoading)
            : base("Property", document, isLoading)
        {

        }
        
        /// <summary>
        /// Sets only the name; the value attribute stays unset.
        /// </summary>
        public XLANGSProperty(string name, XLANGSDocument document) : base("Property", document, false)
        {
            this.NameAttr = name;
        }
        public XLANGSProperty(string name, string val, XLANGSDocument document) : base("Property", document, false)
        {
            this.NameAttr = name;
            this.ValueAttr = val;
        }
        public XLANGSProperty(string name, bool val, XLANGSDocument document) : base("Property", document, false)
        {
            this.NameAttr = name;
            // A bool is stored as the string "True" or "False".
            this.BoolValueAttr = val;
        }

        #region Properties

        public string NameAttr
        {
            get
            {
                return GetAttribute("Name");
            }
            set
            {
                SetAttribute("Name", value);
            }
        }
        public string ValueAttr
        {
            get
            {
                return GetAttribute("Value");
            }
            set
            {
                SetAttribute("Value", value);
            }
        }
        public bool BoolValueAttr
        {
            get
            {
                // Only an exact match with "True" reads as true; a missing or any other value
                // reads as false.
                return "True".Equals(ValueAttr);
            }
            set
            {
                ValueAttr = (value) ? "True" : "False";
            }
        }

        #endregion

        #region Create-Operator

        /// <summary>
        /// Creates a Property for the given document through the loading-aware constructor.
        /// </summary>
        public static XLANGSProperty CreateElement(XLANGSDocument xlangsDocument, bool isLoading)
        {
            return new XLANGSProperty(xlangsDocument, isLoading);
        }

        #endregion
    }
}
