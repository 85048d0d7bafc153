/*
 * Maintains the PackageHeader part of an XPDL document. Update writes the format version, vendor,
 * creation time and package description into named children, and ImportTo copies the documentation
 * text back onto a diagram, so the description carries over from export to import.
 */
using System.Drawing.Drawing2D;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Beschreibung für XPDLPackageHeader.
	/// </summary>
	public class XPDLPackageHeader : XPDLElement
	{
		/// <summary>
		/// Order in which header children are placed; the base class reads it through
		/// ChildNameOrder.
		/// </summary>
		private static string[] PackageHeaderChildNameOrder = new string[]
		{
			"XPDLVersion",
			"Vendor",
			"Created",
			"Description",
			"Documentation",
			"PriorityUnit",
			"CostUnit"
		};

		protected override string[] ChildNameOrder {get { return PackageHeaderChildNameOrder;} }
	

		public XPDLPackageHeader(XPDLDocument document, bool isLoading):
			base("PackageHeader", document,isLoading)
		{
		}

		public void Update(ImplementationPackage implementationPackage)
		{
            this.MakeOrGet("XPDLVersion").SetInnerText("2.0");
            this.MakeOrGet("Vendor").SetInnerText("modeler-vendor.example, Process Modeler " + BuildInfo.GetInstance().ToString());
            this.MakeOrGet("Created").SetInnerText(implementationPackage.Creation.ToString());
			// The package Description is stored under the Documentation child, which is the
			// element ImportTo reads back.
			this.MakeOrGet("Documentation").SetInnerText(implementationPackage.Description.ToString());
		}

		public bool ImportTo(BPMNDiagram bpmnDiagram)
		{
			// Without a Documentation child the diagram is left untouched, and the method returns
			// true in every case.
			if (this.HasChildElement("Documentation"))
			{
				bpmnDiagram.GetAttributeByName("Documentation").SetStringAttributeValue(this.GetChildElement("Documentation").InnerText);
			}

			return true;
		}

		public string Created
		{
			get
			{
				if (this.HasChildElement("Created"))
				{
					return this.GetChildElement("Created").InnerText;
				}
				return null;	
			}
		}

		public string Vendor
		{
			get
			{
				if (this.HasChildElement("Vendor"))
				{
					return this.GetChildElement("Vendor").InnerText;
				}
				return null;
			}
		}

	}
}
