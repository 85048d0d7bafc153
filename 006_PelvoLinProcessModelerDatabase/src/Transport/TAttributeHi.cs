/*
 * Defines the history-location attribute record: an attribute's category, name, type, format and
 * typed values, with links to its history document, element reference, root element and parent
 * attribute. Four constructors cover an empty record, a document-level attribute, a fully
 * specified record and a copy of another attribute into a given document. TableName builds the
 * schema-qualified table name from the active connection configuration.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TAttributeHi : AttributeData
    {
        /// <summary>
        /// Unqualified table name; TableName prefixes it with the schema.
        /// </summary>
        private static readonly string tableName = "attribute_hi";

        private DocumentData ln_document;
        private ElementData ln_element_reference;
        private ElementData ln_root_element;
        private AttributeData ln_parent;

        /// <summary>
        /// The links start as new empty TDocumentHi and TElementHi objects rather than null. The
        /// parent stays null and value_date starts at DateTime.MinValue.
        /// </summary>
        public TAttributeHi()
        {
            ln_document = new TDocumentHi();
            ln_element_reference = new TElementHi();
            ln_root_element = new TElementHi();
            ln_parent = null;
            category = 0;
            name = String.Empty;
            type = String.Empty;
            format = String.Empty;
            value_guid = String.Empty;
            value_type = 0;
            value_string = String.Empty;
            value_integer = 0;
            value_date = DateTime.MinValue;
            value_boolean = 0;
            value_float = null;
            value_list = 0;
        }

        /// <summary>
        /// Chains to the default constructor, then nulls both element links, so only the document
        /// link remains. value_date ends as null here, not DateTime.MinValue.
        /// </summary>
        public TAttributeHi(DocumentData ln_document, int category, string name, string type)
            : this()
        {
            this.ln_document = ln_document;
            ln_element_reference = null;
            ln_root_element = null;
            ln_parent = null;
            this.category = category;
            this.name = name;
            this.type = type;
            format = String.Empty;
            value_guid = String.Empty;
            value_type = 0;
            value_string = String.Empty;
            value_integer = 0;
            value_date = null;
            value_boolean = 0;
            value_float = null;
            value_list = 0;
        }

        /// <summary>
        /// Does not chain to the default constructor; every field, links included, comes straight
        /// from the arguments.
        /// </summary>
        public TAttributeHi(DocumentData ln_document, ElementData ln_element_reference, ElementData ln_root_element,
                            AttributeData ln_parent, int category, string name,
                            string type, string format, string value_guid, int value_type,
                            string value_string, int? value_integer, DateTime? value_date, int value_bool,
                            decimal? value_float, int? value_list)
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
        /// Copies an attribute into another document: values come from sourceAttribute, links from
        /// the arguments; the parent link is cleared rather than copied.
        /// </summary>
        public TAttributeHi(DocumentData targetDocument, ElementData elementReference, ElementData rootElement, AttributeData sourceAttribute)
        {
            ln_document = targetDocument;
            ln_element_reference = elementReference;
            ln_root_element = rootElement;
            ln_parent = null;
            // This constructor does not chain to the default one either. Every value field is read
            // from sourceAttribute's properties, and nulls in its nullable values are carried
            // over.
            name = sourceAttribute.Name;
            category = sourceAttribute.Category;
            type = sourceAttribute.Type;
            format = sourceAttribute.Format;
            value_guid = sourceAttribute.ValueGuid;
            value_type = sourceAttribute.ValueType;
            value_string = sourceAttribute.ValueString;
            value_integer = sourceAttribute.ValueInteger;
            value_date = sourceAttribute.ValueDate;
            value_boolean = sourceAttribute.ValueBoolean;
            value_float = sourceAttribute.ValueFloat;
            value_list = sourceAttribute.ValueList;
        }

        #region ITable Members

        public override DocumentData LnDocument
        {
            get { return ln_document; }
            set { ln_document = value; }
        }

        public override ElementData LnElementReference
        {
            get { return ln_element_reference; }
            set { ln_element_reference = value; }
        }

        public override ElementData LnRootElement
        {
            get { return ln_root_element; }
            set { ln_root_element = value; }
        }

        public override AttributeData LnParent
        {
            get { return ln_parent; }
            set { ln_parent = value; }
        }

        public static string TableName
        {
            // Creates a new ConnectionConfigurations on every read and prefixes the active
            // connection's schema. For example, schema S gives "S.attribute_hi".
            get { return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName; }
        }

        #endregion
    }
}
