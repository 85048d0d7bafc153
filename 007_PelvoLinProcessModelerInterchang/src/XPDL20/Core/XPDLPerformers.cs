/*
 * Copies an activity's performer values to Performer children and back again. Update writes one
 * Performer element per value, using the value's ToString. Import turns each element's inner text
 * back into a String value.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLPerformers : XPDLElement
	{
		// constructor ===========================================
		
		public XPDLPerformers(XPDLDocument document, bool isLoading) : base("Performers", document, isLoading) {}
		
		// services ==============================================

		public void Update(BPMNAttribute bpmnPerformersAttribute)
		{
			Update(bpmnPerformersAttribute.GetAttributeValuesCollection());
		}
		
		public void Update(ICollection performers)
		{
			// All old Performer children are removed before writing, so the result only reflects
			// the current collection.
			RemoveChildElementsByName("Performer");
			if (performers.Count == 0)
			{
				// An empty collection still writes one empty Performer element. When imported,
				// that element comes back as one empty-string value.
				AppendChild(new XPDLElement("Performer", this.XpdlDocument, false));
			}
			else
			{
				XmlNode performerElement;
				foreach (object performer in performers)
				{
					performerElement = AppendChild(new XPDLElement("Performer", this.XpdlDocument, false));
					performerElement.InnerText = performer.ToString();
				}
			}
		}

		public bool Import(BPMNAttribute bpmnPerformersAttribute)
		{
			// Existing values are cleared first, so the attribute ends up holding only what the
			// XML contains. Import always returns true.
			bpmnPerformersAttribute.ClearAttributeValues();
			foreach (XPDLElement performerElement in GetChildElements("Performer"))
			{
				bpmnPerformersAttribute.AddAttributeValue(new BPMNBasicType("String", performerElement.InnerText));
			}
			return true;
		}
	}
}
