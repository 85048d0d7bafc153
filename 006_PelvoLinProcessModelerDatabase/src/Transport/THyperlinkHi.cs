namespace   PelvoLin.ProcessModeler.Database.Transport
{
    using System;
    using PelvoLin.ProcessModeler.Database.Configuration;
    using PelvoLin.ProcessModeler.Database.ObjectData;
    using PelvoLin.ProcessModeler.Database.Queries;

    /// <summary>
    /// This class represents the handled information about the hyperlinks in the repository history
    /// </summary>
    [Serializable]
    public class THyperlinkHi : HyperlinkData
    {
        private AttributeData ln_attribute;

        ////////////////////////////////////////////////////////////
        // constructors
        ////////////////////////////////////////////////////////////

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public THyperlinkHi ()
        {
            // Default values keep a new history hyperlink in a consistent state with an empty
            // history attribute, category 0 and empty strings.
            ln_attribute = new TAttributeHi ();
            category = 0;
            address = "";
            description = "";
        }

        /// <summary>
        /// Copies a hyperlink's values into the history record under the given history attribute.
        /// </summary>
        public THyperlinkHi (AttributeData parentAttribute, HyperlinkData sourceHyperlink)
        {
            ln_attribute = parentAttribute;
            category = sourceHyperlink.Category;
            address = sourceHyperlink.Address;
            description = sourceHyperlink.Description;
        }

        /// <summary>
        /// Construct with the values of the parameters
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="category"></param>
        /// <param name="address"></param>
        /// <param name="description"></param>
        public THyperlinkHi (AttributeData attribute, int category, string address, string description)
        {
            ln_attribute = attribute;
            this.category = category;
            this.address = address;
            this.description = description;
        }

        public override AttributeData LnAttribute
        {
            get { return ln_attribute; }
            // The cast throws InvalidCastException unless the value is a TAttributeHi, unlike the
            // constructors, which take any AttributeData.
            set { ln_attribute = (TAttributeHi)value; }
        }

        /// <summary>
        /// TableName
        /// </summary>
        public static string TableName
        {
            // Schema is read from the active connection on every call, e.g. pmrep.hyperlink_hi.
            get 
            {
                // append the schema Name
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }

        private static readonly string tableName = "hyperlink_hi";
    }
}
