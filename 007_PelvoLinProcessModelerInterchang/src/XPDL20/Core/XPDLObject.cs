/*
 * Maps a BPMN object to and from an XPDL 2.0 Object element, covering its Id and name, a
 * Documentation child and a Categories child. Update builds the documentation text from the BPMN
 * Documentation attribute plus the object's hyperlink URIs, and removes the child when that text
 * is empty. It writes categories only when the BPMN Categories attribute holds values. ImportTo
 * reads the documentation and categories back, and its result reflects only whether the categories
 * mapped fully.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLObject:  XPDLElement
	{
		public XPDLObject(XPDLDocument document, bool isLoading)
			: base("Object", document, isLoading)
		{
		}

		public void Update(BPMNObject bpmnObject)
		{
			SetIdAndName(bpmnObject);
			string documentation = GetDocumentation(bpmnObject);
			if (string.IsNullOrEmpty(documentation))
			{
				RemoveChildElement("Documentation");
			}
			else
			{
				MakeOrGet("Documentation").SetInnerText(documentation);
			}

		    // When the BPMN object has no category values, an existing Categories child is kept as
		    // it is rather than removed.
		    if (bpmnObject.GetAttributeByName("Categories") != null && bpmnObject.GetAttributeByName("Categories").GetAttributeValuesCollection().Count > 0 )
		    {
		        MakeOrGetCategories().Update(bpmnObject.GetAttributeByName("Categories"));
		    }
		}

		public XPDLCategories MakeOrGetCategories()
        {
            return (XPDLCategories)MakeOrGet("Categories");
        }

		public bool ImportTo(BPMNObject bpmnObject)
		{
			// Documentation never affects the result; only the categories import can turn it
			// false.
			bool allMapped = true;
			if (HasChildElement("Documentation") && bpmnObject.GetAttributeByName("Documentation") != null)
			{
				bpmnObject.GetAttributeByName("Documentation").SetStringAttributeValue(GetChildElement("Documentation").InnerText);
			}
            
            // When the XPDL side has no Categories child, the BPMN categories are cleared rather
            // than kept.
            if (bpmnObject.GetAttributeByName("Categories") != null)
            {
                if (HasChildElement("Categories"))
                {
                    allMapped &= MakeOrGetCategories().ImportTo(bpmnObject.GetAttributeByName("Categories"));
                }
                else
                {
                    bpmnObject.GetAttributeByName("Categories").ClearAttributeValues();
                }
            }

			return allMapped;
		}
		
		/// <summary>
		/// Trailing NUL characters are trimmed from RTF documentation, and a value marked as a
		/// related document is dropped. Hyperlink URIs are then appended. For example, the text
		/// "Notes" with links u1 and u2 gives "Notes; u1; u2", while empty text gives "u1; u2".
		/// </summary>
		private static string GetDocumentation(BPMNObject bpmnObject)
		{
			string stringValue = string.Empty;
			BPMNAttribute attributeByName = bpmnObject.GetAttributeByName("Documentation");
			if(attributeByName != null)
			{ 
				stringValue = attributeByName.GetStringAttributeValue();
				if(BPMNObject.IsRTFValue(stringValue))
				{
					stringValue = stringValue.TrimEnd(System.Convert.ToChar(0));
				}
				else if(BPMNObject.IsRelatedDocument(stringValue))
				{
					stringValue = string.Empty;
				}
			}

			//append hyperlinks to the documentation
			foreach (PelvoLin.ProcessModeler.Core.Util.Hyperlink hyperlink in bpmnObject.GetHyperlinksCollection())
            {
				//delimit entries in the export with ';'
				if (stringValue.Length > 0)
					stringValue += "; ";

				stringValue += hyperlink.URI;
            }
            return stringValue;
		} 
	}
}
