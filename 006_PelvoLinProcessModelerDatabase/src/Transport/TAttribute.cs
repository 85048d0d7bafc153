/*
 * Transport object for one attribute row, stored in the attribute table under the active
 * connection's schema. On top of the value fields inherited from AttributeData, it adds links to
 * its document, a referenced element, a root element and a parent attribute. Its four constructors
 * cover an empty placeholder, a new attribute with only a name and type, a fully specified
 * attribute used by XmlOutputQuery.InsertAttributeToDatabaseQuery, and a copy of another attribute
 * into a target document.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;


namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Transport class for TAttribute.
	/// </summary>
	[System.Serializable]
	public class TAttribute : AttributeData
	{
        private static readonly string tableName = "attribute";		

		private DocumentData ln_document;
		private ElementData ln_element_reference;
		private ElementData ln_root_element;
		private AttributeData ln_parent;		
		
		#region Properties

		public static string TableName
		{
            get
            {
                // Builds a new ConnectionConfigurations on every read, which reloads the registry,
                // and prefixes the table name with the resolved schema. When no connection exists,
                // an EmptyConnectionConfig supplies the schema.
                ConnectionConfig connection = new ConnectionConfigurations().GetActiveConnectionConfig();				
                return connection.SchemaName + "."+ tableName;
            }
        }

		#endregion

		#region Constructors

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public TAttribute()
		{			
			// The links start as fresh TDocument and TElement objects rather than null, while the
			// parent starts as null.
			this.ln_document = new TDocument();
			this.ln_element_reference = new TElement();
			this.ln_root_element = new TElement();
			this.ln_parent    = null;			
			this.category      = 0;
			this.name          = string.Empty;
			this.type          = string.Empty;
			this.format        = string.Empty;
			this.value_guid       = string.Empty;
			this.value_type       = 0;
			this.value_string     = string.Empty;
			this.value_integer    = 0;
			// value_date starts at DateTime.MinValue here, while the new-attribute constructor
			// sets it to null.
			this.value_date       = DateTime.MinValue;
			this.value_boolean    = 0;
			this.value_float      = null;
			this.value_list =0;
		}
		
		/// <summary>
		/// Constructor for new attribte.
		/// </summary>
		public TAttribute(
			DocumentData     ln_document,
			int category,
			string name,
			string type) : this()
		{
			// Runs after this(), so every field the empty constructor set is overwritten, and the
			// element links end up null instead of placeholders.
			this.ln_document = ln_document;
			this.ln_element_reference = null;
			this.ln_root_element = null;
			this.ln_parent    = null;			
			this.category = category;
			this.name     = name;
			this.type     = type;				
			this.format = string.Empty;
			this.value_guid = string.Empty;
			this.value_type = 0;
			this.value_string = string.Empty;
			this.value_integer = 0;
			this.value_date = null;
			this.value_boolean    = 0;
			this.value_float      = null;
			this.value_list = 0;
		}

        /// <summary>
        /// Constructor 2.
        /// </summary>
        public TAttribute(
            DocumentData    ln_document,
            ElementData       ln_element_reference,
            ElementData       ln_root_element,
            AttributeData   ln_parent,
            int                 category,
            string              name,
            string              type,
            string              format,
            string              value_guid,
            int                 value_type,
            string              value_string,
            int?                value_integer,
            DateTime?           value_date,
            int                 value_bool,
            decimal?            value_float,
			int? value_list)
        {
            // Does not chain to this(), so every field, including any null link, comes only from
            // the arguments.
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
		/// Constructor for copy.
		/// </summary>
		public TAttribute(
			DocumentData targetDocument, ElementData elementReference, ElementData rootElement, AttributeData sourceAttribute)
		{			
			this.ln_document = targetDocument;
			this.ln_element_reference = elementReference;
			this.ln_root_element = rootElement;			
			// The parent link is not copied. CopyXmlRelationQuery sets it through LnParent in a
			// later pass, once all the copies exist.
			this.ln_parent    = null;			
			this.name          = sourceAttribute.Name;
			this.category      = sourceAttribute.Category;
			this.type          = sourceAttribute.Type;
			this.format        = sourceAttribute.Format;
			this.value_guid       = sourceAttribute.ValueGuid;
			this.value_type       = sourceAttribute.ValueType;
			this.value_string     = sourceAttribute.ValueString;
			this.value_integer    = sourceAttribute.ValueInteger;
			this.value_date       = sourceAttribute.ValueDate;
			this.value_boolean    = sourceAttribute.ValueBoolean;
			this.value_float      = sourceAttribute.ValueFloat;
			this.value_list = sourceAttribute.ValueList;
		}
		
		#endregion

		#region AttributeData implementation

		public override DocumentData LnDocument
		{
			get 
			{
				return this.ln_document;
			}
			set 
			{
				 this.ln_document = value;
			}
		}

        public override ElementData LnElementReference
        {
            get
            {
                return this.ln_element_reference;
            }
            set 
            {
                this.ln_element_reference = value;
            }
        }

        public override ElementData LnRootElement
        {
            get
            {
                return this.ln_root_element;
            }
            set 
            { 
                this.ln_root_element = value; 
            }
        }
		
		
		/// <summary>
		/// Copied attributes get their parent through this setter after they have been inserted.
		/// </summary>
		public override AttributeData LnParent
		{
			get
			{
				return this.ln_parent;
			}
			set 
			{
				this.ln_parent = value;
			}
		}
		
		#endregion
	}
}
