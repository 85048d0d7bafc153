/*
 * Concrete hyperlink type for the hyperlink table, keeping its owning attribute in a field.
 * TableName prefixes the table with the active connection's schema.
 */
using System;
using NHibernate;
using PelvoLin.ProcessModeler.Database.Configuration;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for THyperlink.
	/// </summary>
	[Serializable]
	public class THyperlink : HyperlinkData
	{
		private AttributeData ln_attribute;

		/// <summary>
		/// Defaults are a new TAttribute, category 0, and empty address and description.
		/// </summary>
		public THyperlink()
		{
			ln_attribute = new TAttribute();
			category = 0;
			address = String.Empty;
			description = String.Empty;

		}

		public THyperlink(AttributeData attribute, int category, string address, string description)
		{
			ln_attribute = attribute;
			this.category = category;
			this.address = address;
			this.description = description;
		}
		/// <summary>
		/// Copies category, address and description from the source, but not its id or change
		/// stamps, and attaches the copy to parentAttribute.
		/// </summary>
		public THyperlink(AttributeData parentAttribute, HyperlinkData sourceHyperlink)
		{
			ln_attribute = parentAttribute;
			category = sourceHyperlink.Category;
			address = sourceHyperlink.Address;
			description = sourceHyperlink.Description;
		}

		public override AttributeData LnAttribute
		{
			get
			{
				return ln_attribute;
			}
			set
			{
				ln_attribute = value;
			}
		}

		public static string TableName
		{
			get
			{
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + '.' + tableName;
			}
		}

		/// <summary>
		/// Declared after TableName, but as a static readonly field with an initializer it is set
		/// before TableName can first read it.
		/// </summary>
		private static readonly String tableName = "hyperlink";
	}
}
