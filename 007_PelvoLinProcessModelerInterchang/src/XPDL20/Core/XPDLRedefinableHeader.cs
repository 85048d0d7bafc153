/*
 * Keeps the author and version of a package header in step with an implementation package and
 * reads them back. Update creates each child on demand and sets its text; the getters return null
 * when the child is absent.
 */
using System;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLRedefinableHeader : XPDLElement
	{
        /// <summary>
        /// Child order for the header; Update fills just the first two names.
        /// </summary>
        private static string[] PackageHeaderChildNameOrder = new string[] { "Author", "Version", "Codepage", 
            "Countrykey", "Responsibles" };

		public XPDLRedefinableHeader(XPDLDocument document, bool isLoading) : base(
			"RedefinableHeader", document, isLoading)
		{
		}

		public void Update(ImplementationPackage implementationPackage)
		{
			this.MakeOrGet("Author").SetInnerText(implementationPackage.Author);
			this.MakeOrGet("Version").SetInnerText(implementationPackage.Version);
		}

        protected override string[] ChildNameOrder
        {
            get { return PackageHeaderChildNameOrder; }
        }

		/// <summary>
		/// Null means no Author child exists, which differs from an Author child with empty text.
		/// </summary>
		public string Author
		{
			get
			{
				if (this.HasChildElement("Author"))
				{
					return this.GetChildElement("Author").InnerText;
				}
				return null;
			}
		}
		public string Version
		{
			get
			{
				if (this.HasChildElement("Version"))
				{
					return this.GetChildElement("Version").InnerText;
				}
				return null;
			}
		}
	}
}
