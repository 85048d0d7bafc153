/*
 * Writes a BPMN object's attributes as XPDL ExtendedAttribute children, as name/value pairs. There
 * are three groups: BPMN attributes, system-defined attributes and user-defined attributes. Each
 * group can be turned on or off by its flag. CreatePmAttributes first deletes the entries from a
 * previous export and then appends fresh ones. Entries are written in the order the attributes are
 * walked, so a parent comes before its children. The same class also finds named extended
 * attributes, and creates the CarnotExt entry when it is first needed.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLExtendedAttributes : XPDLElement
	{
		// constructor ===========================================
		public XPDLExtendedAttributes(XPDLDocument document, bool isLoading) : base("ExtendedAttributes", document, isLoading)	{}
		
		
		// interface ==============================================
		public void CreatePmAttributes(BPMNObject bpmnObject, bool extAttrBPMN, bool extAttrSDA, bool extAttrUDA)
		{
			// Clearing first means exporting the same object again does not leave duplicate
			// entries. This runs even when all three flags are false, so all three groups are
			// removed.
			RemovePmAttributes();
			if (extAttrBPMN)
			{
				foreach (BPMNAttribute bpmnAttribute in bpmnObject.GetAttributes())
				{
					ExportBPMNAttribute(bpmnAttribute);
				}
			}
			if (extAttrSDA)
			{
				foreach (SystemDefinedAttribute systemDefinedAttribute in bpmnObject.GetSystemDefinedAttributesCollection(true))
				{
					ExportSDAAttribute(systemDefinedAttribute);
				}
			}
			if (extAttrUDA)
			{
				foreach (UserDefinedAttribute userDefinedAttribute in bpmnObject.GetUserDefinedAttributesCollection())
				{
					ExportUDAAttribute(userDefinedAttribute);
				}
			}
		}
		private void RemovePmAttributes()
		{
			// The descendant axis also reaches nested entries. Only names starting with bpmn.,
			// system. or user. are removed, so other entries such as CarnotExt stay.
			RemoveChildNodes("descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[starts-with(@Name, 'bpmn.')]");
			RemoveChildNodes("descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[starts-with(@Name, 'system.')]");
			RemoveChildNodes("descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[starts-with(@Name, 'user.')]");
		}
		
		private void ExportBPMNAttribute(BPMNAttribute bpmnAttribute)
		{
			if (bpmnAttribute.ConditionsFulfilled())
			{
				// For a multi-valued attribute, an entry holding the number of values is written
				// under the attribute's own name. The values follow under the same name. With Max
				// 3 and two values, the output is "2" and then the two values. Attributes whose
				// conditions are not met are skipped completely.
				if (bpmnAttribute.Cardinality.Max > 1 && bpmnAttribute.Cardinality.Max >= bpmnAttribute.Cardinality.Min)
				{
					AppendChild(new XPDLExtendedAttribute(bpmnAttribute.GetFullQualifiedName('.', true), bpmnAttribute.GetAttributeValuesCollection().Count.ToString(), this.XpdlDocument));
				}
				foreach (IBPMNAttributeValue bpmnAttributeValue in bpmnAttribute.GetAttributeValuesCollection())
				{
					ExportBPMNAttributeValue(bpmnAttribute, bpmnAttributeValue);
				}
			}
		}
		
		private void ExportBPMNAttributeValue(BPMNAttribute bpmnAttribute, IBPMNAttributeValue bpmnAttributeValue)
		{
			if (bpmnAttributeValue is BPMNBasicType) // eine Instanz von BPMNBasicType (String, Int, Bool)
			{
				AppendChild(new XPDLExtendedAttribute(bpmnAttribute.GetFullQualifiedName('.', true), bpmnAttributeValue.ToString(), this.XpdlDocument));
			}
			else if (bpmnAttributeValue is BPMNSupportingType)
			{
				// A supporting type adds no entry of its own. Its child attributes are exported
				// under their own qualified names.
				foreach (BPMNAttribute supportingTypeAttribute in ((BPMNSupportingType) bpmnAttributeValue).GetAttributesCollection())
				{
					ExportBPMNAttribute(supportingTypeAttribute);
				}
			}
			else if (bpmnAttributeValue is BPMNElement) // Referenz auf ein Element (BPMNObject)
			{
				// A referenced element is written as its external id, not its content. Values that
				// match none of these three kinds write nothing.
				AppendChild(new XPDLExtendedAttribute(bpmnAttribute.GetFullQualifiedName('.', true), ((BPMNObject) bpmnAttributeValue).GetExternalId(), this.XpdlDocument));
			}
		}
		
		private void ExportSDAAttribute(SystemDefinedAttribute systemDefinedAttribute)
		{
			// Walks the tree depth-first, writing each parent before its children. User-defined
			// attributes are walked the same way below.
			AppendChild(new XPDLExtendedAttribute(systemDefinedAttribute.GetFullQualifiedName('.', true), systemDefinedAttribute.ToString(), this.XpdlDocument));
			foreach (SystemDefinedAttribute childSystemDefinedAttribute in systemDefinedAttribute.GetChildsCollection())
			{
				ExportSDAAttribute(childSystemDefinedAttribute);
			}
		}
		
		private void ExportUDAAttribute(UserDefinedAttribute userDefinedAttribute)
		{
			AppendChild(new XPDLExtendedAttribute(userDefinedAttribute.GetFullQualifiedName('.', true), userDefinedAttribute.ToString(), this.XpdlDocument));
			foreach (UserDefinedAttribute childUserDefinedAttribute in userDefinedAttribute.GetChildsCollection())
			{
				ExportUDAAttribute(childUserDefinedAttribute);
			}
		}

		public bool HasChildExtendedAttribute(String name)
		{
			XPDLExtendedAttribute extAttrElement = (XPDLExtendedAttribute) GetChildElementByName("ExtendedAttribute", name);
			return extAttrElement != null;
		}

		public XPDLExtendedAttribute CarnotExt
		{
			get 
			{
				// Reading this property changes the document. If no CarnotExt entry exists, one is
				// appended and returned.
				XPDLExtendedAttribute result = (XPDLExtendedAttribute) GetChildElementByName("ExtendedAttribute", "CarnotExt");
				if (result == null)
				{
					result = (XPDLExtendedAttribute) AppendChild(new XPDLExtendedAttribute("CarnotExt", this.XpdlDocument));
				}
				return result;
			}
		}
	}
}
