/*
 * Holds one persisted attribute: its category, name, type and format, a value spread over several
 * typed fields, modification stamps, and two child collections. Attributes and Hyperlinks pass
 * this object and its backing list to DBAccess.Instance.Initialize on each read, so they are
 * filled by the data layer rather than here. Subclasses supply the four abstract Ln* references to
 * the owning document, the referenced or root element and the parent attribute. The nullable value
 * setters treat MaxValue as a marker: for integer and decimal it becomes null, while for date and
 * list it is ignored and the old value kept.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Summary description for AttributeData.
	/// </summary>
	public abstract class AttributeData : CommonMembers
	{
		#region Protected members
		private  int id_attribute;
		protected  int category;
		protected  string name;
		protected  string type;
		protected  string format;
		protected  string value_guid;
		protected  int value_type;
		protected  string value_string;
		protected  int value_boolean;
        protected int? value_integer;
        protected decimal? value_float;
        protected DateTime? value_date;
        protected int? value_list;
		private  System.DateTime modified_on;
		private  string modified_by;
		/// <summary>
		/// Created empty by the parameterless constructor and reached through the protected virtual
		/// accessors, so subclasses may swap in their own list.
		/// </summary>
		private IList lazyAttributeList;
		private IList lazyHyperlinkList;
		#endregion
		#region Protected properties
		protected virtual IList LazyAttributeList
		{
			get { return lazyAttributeList; }
			set { lazyAttributeList = value; }
		}

		protected virtual IList LazyHyperlinkList 
		{
			get { return lazyHyperlinkList; }
			set { lazyHyperlinkList = value; }
		}
		#endregion
		#region Public constructors
		public AttributeData()
		{
			lazyAttributeList = new ArrayList();
			lazyHyperlinkList = new ArrayList();
            
		}
		#endregion
		#region Public properties
		public virtual int AttributeId
		{
			get { return id_attribute; }
			set { id_attribute = value; }
		}

		// Hibernate collection with lazy initialization
		public IList Attributes
		{
			// Each read goes through Initialize with this owner and the current backing list, so
			// the result depends on what the data layer returns for that pair.
			get { return DBAccess.Instance.Initialize(this,LazyAttributeList); }
		}

		// Hibernate collection with lazy initialization
		public IList Hyperlinks
		{
			get { return DBAccess.Instance.Initialize(this,LazyHyperlinkList); }
		}

		public override string ToString()
		{
			// Always the name of AttributeData itself, even for a subclass instance.
			return typeof(AttributeData).ToString();
		}

		public virtual int Category
		{
			get { return category; }
			set { category = value; }
		}

		public virtual string Name
		{
			get { return name; }
			set { name = value; }
		}


		public virtual string Type
		{
			get { return type; }
			set { type = value; }
		}

		

		public virtual string Format
		{
			get { return format; }
			set { format = value; }
		}

		public virtual string ValueGuid
		{
			get { return value_guid; }
			set { value_guid = value; }
		}

		public virtual int ValueType
		{
			get { return value_type; }
			set { value_type = value; }
		}

		public virtual string ValueString
		{
			get { return value_string; }
			set { value_string = value; }
		}

		public virtual Nullable<int> ValueInteger
		{
			get { return value_integer; }
			set 
			{				
                // Both MaxValue and null store null, e.g. assigning 2147483647 leaves ValueInteger
                // empty.
                if (value != Int32.MaxValue && value != null)
                {
                    value_integer = value;
                }
                else
                {
                    value_integer = null;
                }
			}
		}

		public virtual Nullable<DateTime> ValueDate
		{
            get { return value_date; }			
			set 
			{					
                // MaxValue is dropped and the previous date kept; null does differ from MaxValue,
                // so null is stored.
                if (value != DateTime.MaxValue)
                {
                    value_date = value;
                }
        	}
		}

		public virtual int ValueBoolean
		{
			get { return value_boolean; }
			set { value_boolean = value; }
		}

        public virtual Nullable<Decimal> ValueFloat
		{
			get { return value_float; }
			set 
			{
                // Same rule as ValueInteger: Decimal.MaxValue or null stores null.
                if (value != Decimal.MaxValue && value != null)
                {
                    value_float = value;
                }
                else
                {
                    value_float = null;
                }
			}
		}

        public virtual Nullable<Int32> ValueList
        {
            get { return value_list; }
            set
            {
                // MaxValue leaves the old value unchanged, unlike ValueInteger, while null is
                // stored.
                if (value != Int32.MaxValue)
                {
                    value_list = value;
                }
            }
        }
		#endregion
		
		#region Derived properties
		public override DateTime ModifiedOn
		{ 
			get { return modified_on; }
			set { modified_on = value; }
		}

		public override string ModifiedBy
		{ 
			get { return modified_by; }
			set { modified_by = value; }
		}

		// Reference for document containing this attribute
		public abstract DocumentData LnDocument { get; set;}

		// Reference for all attributes that reference regular element
		public abstract ElementData LnElementReference { get; set;}

		// Reference for all attributes that reference root element
		public abstract ElementData LnRootElement { get; set; }

		// Reference for all regular attributes belonging to this attribute
		public abstract AttributeData LnParent { get; set;}
		#endregion
	}
}
