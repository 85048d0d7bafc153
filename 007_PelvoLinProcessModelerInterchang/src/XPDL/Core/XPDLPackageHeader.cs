/*
 * Fills and reads the PackageHeader element of an XPDL package. Update writes XPDLVersion, Vendor,
 * Created and Description through MakeOrGet, so missing children are inserted in
 * PackageHeaderChildNameOrder position and existing ones are overwritten.
 */
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLPackageHeader : XPDLElement
	{
		public XPDLPackageHeader(XPDLDocument document, bool isLoading) : base("PackageHeader", document, isLoading)
		{}

		public void Update(ImplementationPackage implementationPackage)
        {
            MakeOrGet("XPDLVersion").SetInnerText("1.0");
			// The vendor text ends with BuildInfo's string form.
			MakeOrGet("Vendor").SetInnerText("modeler-vendor.example, Process Modeler " + BuildInfo.GetInstance().ToString());	
			// Both values go through ToString, and an empty result leaves a self-closing element
			// through SetInnerText.
			MakeOrGet("Created").SetInnerText(implementationPackage.Creation.ToString());
			MakeOrGet("Description").SetInnerText(implementationPackage.Description.ToString());
        }
	
        protected override string[] ChildNameOrder
        {
            get { return PackageHeaderChildNameOrder; }
        }
	
		/// <summary>
		/// Returns null when the child is absent, not an empty string.
		/// </summary>
		public string Created
		{
			get
			{
				if (HasChildElement("Created"))
				{
					return GetChildElement("Created").InnerText;
				}
				return null;
			}
		}
		public string Vendor
		{
			get 
			{		
				if (HasChildElement("Vendor"))
				{
					return GetChildElement("Vendor").InnerText;
				}
				return null;
			}
		}

		/// <summary>
		/// This order is what InsertChildOrdered follows when MakeOrGet adds a header child.
		/// </summary>
		static string[] PackageHeaderChildNameOrder= new string[] {"XPDLVersion", "Vendor", "Created", "Description", "Documentation", "PriorityUnit", "CostUnit"};
	}
}
