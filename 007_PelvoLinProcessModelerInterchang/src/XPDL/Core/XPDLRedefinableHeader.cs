namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	/// <summary>
	/// Package header whose Author and Version come from the implementation package; the other
	/// children are kept as they are.
	/// </summary>
	public class XPDLRedefinableHeader : XPDLElement
	{
		/// <summary>
		/// Children are kept in this order when created.
		/// </summary>
		private static string[] RedefinableHeaderChildNameOrder = new string[] { "Author", "Version", "Codepage",
			"Countrykey", "Responsibles" };

		public XPDLRedefinableHeader(XPDLDocument document, bool isLoading) : base("RedefinableHeader", document, isLoading)
		{
		}

		public void Update(ImplementationPackage implementationPackage)
		{
			MakeOrGet("Author").SetInnerText(implementationPackage.Author);
			MakeOrGet("Version").SetInnerText(implementationPackage.Version);
		}

		protected override string[] ChildNameOrder
		{
			get { return RedefinableHeaderChildNameOrder; }
		}

		/// <summary>
		/// Null when the Author child is absent.
		/// </summary>
		public string Author
		{
			get
			{
				if (HasChildElement("Author"))
				{
					return GetChildElement("Author").InnerText;
				}
				return null;
			}
		}

		public string Version
		{
			get
			{
				if (HasChildElement("Version"))
				{
					return GetChildElement("Version").InnerText;
				}
				return null;
			}
		}
	}
}
