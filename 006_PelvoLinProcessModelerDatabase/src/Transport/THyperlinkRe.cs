/*
 * Transport object for one hyperlink row in hyperlink_re. CopyXmlRelationQuery creates it when the
 * target document's Location is Restore. It links to an owning attribute and carries the category,
 * address and description inherited from HyperlinkData.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;


namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Transport class for THyperlinkRe.
	/// </summary>
	[System.Serializable]
	public class THyperlinkRe : HyperlinkData
	{
        private static readonly string tableName = "hyperlink_re";		

		private AttributeData ln_attribute;

		#region Properties

		public static string TableName
		{
            get
            {
                // Each read reloads the registry through a new ConnectionConfigurations to find
                // the schema prefix.
                ConnectionConfig connection = new ConnectionConfigurations().GetActiveConnectionConfig();				
                return connection.SchemaName + "."+ tableName;
            }
        }

		#endregion
		
		#region Constructors

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public THyperlinkRe()
        {
			// A placeholder TAttributeRe keeps the link non-null. The other constructors do not
			// chain to this one.
			this.ln_attribute = new TAttributeRe();

			this.category    = 0;
			this.address     = string.Empty;
			this.description = string.Empty;
		}
		
		/// <summary>
		/// Constructor for new object.
		/// </summary>
		public THyperlinkRe(
			AttributeData attribute, int category, string address, string description)
		{
			this.ln_attribute = attribute;
			this.category     = category;
			this.address      = address;
			this.description  = description;
		}

		/// <summary>
		/// Constructor for copy.
		/// </summary>
		public THyperlinkRe(AttributeData parentAttribute, HyperlinkData sourceHyperlink)
		{
			// Only category, address and description are copied. The owner is the new attribute
			// passed in, not the source hyperlink's owner.
			this.ln_attribute = parentAttribute;
			this.category     = sourceHyperlink.Category;
			this.address      = sourceHyperlink.Address;
			this.description  = sourceHyperlink.Description;
		}

		#endregion

		#region HyperlinkData implementation

		public override AttributeData LnAttribute
		{
			get
			{
				return this.ln_attribute;
			}
			set 
			{ 
				this.ln_attribute = value; 
			}
		}

		#endregion
		
	}
}
