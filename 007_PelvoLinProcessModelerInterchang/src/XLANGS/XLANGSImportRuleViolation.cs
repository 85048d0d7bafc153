/*
 * Reports one XLANGS implementation element that broke an import rule. The element's ToString
 * gives the name and its XML element is exposed. The sub-items hold one localized message for an
 * unassignable element, built as a new list on each read.
 */
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Util;
namespace PelvoLin.ProcessModeler.Interchange.XLANGS {
	public class XLANGSImportRuleViolation : ImportRuleViolation {
		
		private XLANGSImplementationElement implementationElement;
		
		private XLANGSImportRuleType ruleType;
		
		public XLANGSImportRuleViolation(XLANGSImplementationElement implementationElement, XLANGSImportRuleType ruleType) {
			this.implementationElement = implementationElement;
			this.ruleType = ruleType;
		}
		
		public override string Name {
			get {
				return this.implementationElement.ToString();
			}
		}
		
		public override ArrayList SubItems {
			get {
				ArrayList subItems = new ArrayList();
				subItems.Add(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.rule.unassignalble.element"));
				return subItems;
			}
		}
		
		public override XmlElement XmlElement {
			get {
				return this.implementationElement.XmlElement;
			}
		}
	}
}
