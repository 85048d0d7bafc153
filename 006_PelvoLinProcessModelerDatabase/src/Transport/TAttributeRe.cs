using System;
using PelvoLin.ProcessModeler.Core.Constants;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;


namespace PelvoLin.ProcessModeler.Database.Transport
{
    /// <summary>
    /// Serialization includes the referenced document, elements and parent, so they must be
    /// serializable too.
    /// </summary>
    [Serializable]
    public class TAttributeRe : AttributeData
    {
        #region Initialisation
        private DocumentData ln_document;
        private ElementData ln_element_reference;
        private ElementData ln_root_element;
        private AttributeData ln_parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CDS.Transport.TAttribute" /> class.
        /// </summary>
        public TAttributeRe()
        {
            // Fresh placeholder objects, so none of these references is null after the default
            // constructor.
            ln_document = new TDocumentRe();
            ln_element_reference = new TElementRe();
            ln_root_element = new TElementRe();
            ln_parent = null;
            
            category = (int)AttributeCategory.Property;
            name = string.Empty;
            type = string.Empty;
            format = string.Empty;
            value_guid = string.Empty;
            value_type = (int)AttributeValueType.String;
            value_string = string.Empty;
            value_integer = 0;
            // This constructor uses MinValue for the date, whereas the named-attribute constructor
            // uses null.
            value_date = System.DateTime.MinValue;
            value_boolean = (int)AttributeValueBoolean.Undefined;
            value_float = null;
            value_list = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CDS.Transport.TAttribute" /> class.
        /// </summary>
        /// <param name="ln_document">The document.</param>
        /// <param name="category">The category.</param>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        public TAttributeRe(DocumentData ln_document,
                            int category,
                            string name,
                            string type): this()
        {
            // This overwrites the placeholders set by this(): the element references and the
            // parent become null here.
            this.ln_document = ln_document;
            this.ln_element_reference = null;
            this.ln_root_element = null;
            this.ln_parent = null;
            this.category = category;
            this.name = name;
            this.type = type;
            this.format = string.Empty;
            this.value_guid = string.Empty;
            this.value_type = (int)AttributeValueType.String;
            this.value_string = string.Empty;
            this.value_integer = 0;
            // Here the date is null, unlike DateTime.MinValue in the default constructor.
            this.value_date = null;
            this.value_boolean = (int)AttributeValueBoolean.Undefined;
            this.value_float = null;
            this.value_list = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CDS.Transport.TAttribute" /> class.
        /// </summary>
        /// <param name="ln_document">The document.</param>
        /// <param name="ln_element_reference">The element reference.</param>
        /// <param name="ln_root_element">The root element.</param>
        /// <param name="ln_parent">The parent.</param>
        /// <param name="category">The category.</param>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="format">The format.</param>
        /// <param name="value_guid">The value_guid.</param>
        /// <param name="value_type">The value_type.</param>
        /// <param name="value_string">The value_string.</param>
        /// <param name="value_integer">The value_integer.</param>
        /// <param name="value_date">The value_date.</param>
        /// <param name="value_bool">The value_bool.</param>
        /// <param name="value_float">The value_float.</param>
        /// <param name="value_list">The value_list.</param>
        public TAttributeRe(DocumentData ln_document,
                            ElementData ln_element_reference,
                            ElementData ln_root_element,
                            AttributeData ln_parent,
                            int category,
                            string name,
                            string type,
                            string format,
                            string value_guid,
                            int value_type,
                            string value_string,
                            int? value_integer,
                            DateTime? value_date,
                            int value_bool,
                            decimal? value_float,
                            int? value_list)
        {
            this.ln_document = ln_document;
            this.ln_element_reference = ln_element_reference;
            this.ln_root_element = ln_root_element;
            this.ln_parent = ln_parent;
            this.category = category;
            this.name = name;
            this.type = type;
            this.format = format;
            this.value_guid = value_guid;
            this.value_type = value_type;
            this.value_string = value_string;
            this.value_integer = value_integer;
            this.value_date = value_date;
            this.value_boolean = value_bool;
            this.value_float = value_float;
            this.value_list = value_list;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CDS.Transport.TAttribute" /> class.
        /// </summary>
        /// <param name="targetDocument">The target document.</param>
        /// <param name="elementReference">The element reference.</param>
        /// <param name="rootElement">The root element.</param>
        /// <param name="sourceAttribute">The source attribute.</param>
        public TAttributeRe(DocumentData targetDocument, ElementData elementReference, ElementData rootElement, AttributeData sourceAttribute)
        {
            // This constructor does not chain to this(), so null arguments stay null.
            this.ln_document = targetDocument;
            this.ln_element_reference = elementReference;
            this.ln_root_element = rootElement;
            // Only the values are copied. The source's parent is not carried over, and the
            // document and element links come from the arguments.
            this.ln_parent = null;
            this.name = sourceAttribute.Name;
            this.category = sourceAttribute.Category;
            this.type = sourceAttribute.Type;
            this.format = sourceAttribute.Format;
            this.value_guid = sourceAttribute.ValueGuid;
            this.value_type = sourceAttribute.ValueType;
            this.value_string = sourceAttribute.ValueString;
            this.value_integer = sourceAttribute.ValueInteger;
            this.value_date = sourceAttribute.ValueDate;
            this.value_boolean = sourceAttribute.ValueBoolean;
            this.value_float = sourceAttribute.ValueFloat;
            this.value_list = sourceAttribute.ValueList;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        /// <value>The document.</value>
        public override DocumentData LnDocument
        {
            get { return ln_document; }
            set { ln_document = value; }
        }

        /// <summary>
        /// Gets or sets the element reference.
        /// </summary>
        /// <value>The element reference.</value>
        public override ElementData LnElementReference
        {
            get { return ln_element_reference; }
            set { ln_element_reference = value; }
        }

        /// <summary>
        /// Gets or sets the root element.
        /// </summary>
        /// <value>The root element.</value>
        public override ElementData LnRootElement
        {
            get { return ln_root_element; }
            set { ln_root_element = value; }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public override AttributeData LnParent
        {
            get { return ln_parent; }
            set { ln_parent = value; }
        }

        /// <summary>
        /// Unqualified name; TableName adds the schema prefix.
        /// </summary>
        private static readonly string tableName = "attribute_re";
        /// <summary>
        /// Holds this table name optained from Configuration
        /// </summary>
        /// <value>The table name.</value>
        public static string TableName
        {
            get
            {
                // Read from a new configuration object on every access, so a change of the active
                // connection takes effect immediately. For example, schema "pm" gives
                // "pm.attribute_re".
                return (new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName) + "." + tableName;
            }
        }
        #endregion
    }
}
