/*
 * Rebuilds the program-owned ExtendedAttribute entries of an XPDL ExtendedAttributes element from
 * a BPMN object. CreatePmAttributes first deletes every descendant entry whose Name starts with
 * "bpmn.", "system." or "user.", then, for each enabled group, appends one entry per exported
 * value. BPMN attributes recurse through supporting-type values, while system- and user-defined
 * attributes recurse through their children, so nested data ends up as flat sibling entries in
 * depth-first order. Entries with any other name prefix are left untouched.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLExtendedAttributes.
	/// </summary>
	public class XPDLExtendedAttributes : XPDLElement
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="isLoading"></param>
		public XPDLExtendedAttributes(XPDLDocument document, bool isLoading)
			: base("ExtendedAttributes", document, isLoading)
        {
        }

		/// <summary>
		/// Removes all ExtendedAttributes that have a Name like "bpmn%", "system%" and "user%", and then appends ExtendedAttributes that have a Name like "bpmn%", "system%" and "user%".
		/// </summary>
		/// <param name="bpmnObject"></param>
		/// <param name="extAttrBPMN"></param>
		/// <param name="extAttrSDA"></param>
		/// <param name="extAttrUDA"></param>
        public void CreatePmAttributes(BPMNObject bpmnObject, bool extAttrBPMN, bool extAttrSDA, bool extAttrUDA)
        {
            // Removing first makes repeated calls replace the entries rather than duplicate them;
            // the removal happens even when all three flags are false.
            RemovePmAttributes();

			if ( extAttrBPMN )
			{
	            foreach ( BPMNAttribute bpmnAttribute in bpmnObject.GetAttributes() )
		        	ExportBPMNAttribute(bpmnAttribute);
			}
	        if ( extAttrSDA )
			{
	            foreach ( SystemDefinedAttribute systemDefinedAttribute in bpmnObject.GetSystemDefinedAttributesCollection(true) )
		        	ExportSDAAttribute(systemDefinedAttribute);
			}
	        if ( extAttrUDA )
			{
	            foreach ( UserDefinedAttribute userDefinedAttribute in bpmnObject.GetUserDefinedAttributesCollection() )
		        	ExportUDAAttribute(userDefinedAttribute);
			}
		}

		private void RemovePmAttributes()
		{
			// The descendant axis also catches nested entries, and the trailing dot narrows the
			// match: "bpmn.Name" is removed, but "bpmnName" is kept.
			RemoveChildNodes("descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[starts-with(@Name, 'bpmn" + '.' + "')]");
			RemoveChildNodes("descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[starts-with(@Name, 'system" + '.' + "')]");
			RemoveChildNodes("descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[starts-with(@Name, 'user" + '.' + "')]");
		}

        private void ExportBPMNAttribute(BPMNAttribute bpmnAttribute)
        {
            // An attribute whose conditions are not fulfilled exports nothing, not even its count
            // entry. For a multi-valued attribute, for example Max 3 and Min 0 holding two values,
            // a count entry "2" comes first, followed by two value entries with the same name.
            if ( bpmnAttribute.ConditionsFulfilled() )
            {
				// first the count of values if there are multiple
                if ( bpmnAttribute.Cardinality.Max > 1  &&  bpmnAttribute.Cardinality.Max >= bpmnAttribute.Cardinality.Min )
					AppendChild(new XPDLExtendedAttribute(bpmnAttribute.GetFullQualifiedName('.', true), bpmnAttribute.GetAttributeValuesCollection().Count.ToString(), XpdlDocument));

	            // then the values
                foreach ( IBPMNAttributeValue bpmnAttributeValue in bpmnAttribute.GetAttributeValuesCollection() )
					ExportBPMNAttributeValue(bpmnAttribute, bpmnAttributeValue);
			}
		}

		private void ExportBPMNAttributeValue(BPMNAttribute bpmnAttribute, IBPMNAttributeValue bpmnAttributeValue)
		{
	        // Basic values export their string form, and element references export their external
	        // id. Supporting types add no entry of their own; they only recurse into their child
	        // attributes. Any other value kind is skipped.
	        if ( bpmnAttributeValue is BPMNBasicType )
	        	AppendChild(new XPDLExtendedAttribute(bpmnAttribute.GetFullQualifiedName('.', true), bpmnAttributeValue.ToString(), XpdlDocument));
	        else if ( bpmnAttributeValue is BPMNSupportingType )
	        {
	            foreach ( BPMNAttribute childAttribute in ((BPMNSupportingType)bpmnAttributeValue).GetAttributesCollection() )
		        	ExportBPMNAttribute(childAttribute);
			}
	        else if ( bpmnAttributeValue is BPMNElement )    // various references to elements
	        	AppendChild(new XPDLExtendedAttribute(bpmnAttribute.GetFullQualifiedName('.', true), (bpmnAttributeValue as BPMNElement).GetExternalId(), XpdlDocument));
		}

        private void ExportSDAAttribute(SystemDefinedAttribute systemDefinedAttribute)
        {
        	// The parent entry is written before its children, so the output follows a
        	// depth-first, pre-order walk.
        	AppendChild(new XPDLExtendedAttribute(systemDefinedAttribute.GetFullQualifiedName('.', true), systemDefinedAttribute.ToString(), XpdlDocument));

            foreach ( SystemDefinedAttribute childAttribute in systemDefinedAttribute.GetChildsCollection() )
        		ExportSDAAttribute(childAttribute);
		}

        private void ExportUDAAttribute(UserDefinedAttribute userDefinedAttribute)
        {
        	// Mirrors the system-defined export: each user attribute's own entry comes first, then
        	// its children, recursively.
        	AppendChild(new XPDLExtendedAttribute(userDefinedAttribute.GetFullQualifiedName('.', true), userDefinedAttribute.ToString(), XpdlDocument));

            foreach ( UserDefinedAttribute childAttribute in userDefinedAttribute.GetChildsCollection() )
        		ExportUDAAttribute(childAttribute);
		}

		/// <summary>
		/// Searches for a extended attribute having the name respectively a name having a prefix.
		/// </summary>
		public bool HasChildExtendedAttribute(string name)
		{
			XPDLExtendedAttribute xpdlExtendedAttribute = (XPDLExtendedAttribute)GetChildElementByName("ExtendedAttribute", name);
			// Only presence is reported; the found element itself is discarded.
			return (xpdlExtendedAttribute != null);
		}
	}
}
