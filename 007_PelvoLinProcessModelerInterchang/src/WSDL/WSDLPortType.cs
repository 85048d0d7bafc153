/*
 * Wraps a wsdl:portType element of a WSDLDocument and manages its wsdl:operation children.
 * Operations are found by name, and AddOperation uses that lookup to skip names already present.
 */
using System.Xml; 

namespace PelvoLin.ProcessModeler.Interchange.WSDL {
	/// <summary>
	/// Represents a Portype of a WSDL-Service-Specification.
	/// Inherits the attributes from WSDLElement. 
	/// </summary>
	public class WSDLPortType: WSDLElement{
		#region Constructors

		//Create
		public WSDLPortType(WSDLDocument wsdlDocument)
			: base(wsdlDocument, "wsdl", "portType", "http://schemas.xmlsoap.org/wsdl/"){
		}
		public WSDLPortType(WSDLDocument wsdlDocument, string attrName)
			: base(wsdlDocument, "wsdl", "portType", "http://schemas.xmlsoap.org/wsdl/", attrName){
		}

		#endregion

		#region Properties
		public XmlNodeList Operations{
			get {
				return base.GetChildElements("wsdl", "operation");
			}
		}
		#endregion

		#region OperationModifier
		public WSDLOperation GetOperationByName(string operationName){
			return (WSDLOperation)GetChildElementByName("wsdl", "operation", operationName);
		}

		public WSDLOperation AddOperation(WSDLOperation operation){
			// A null operation or an already present name returns null instead of throwing, so
			// callers must check the result; otherwise the operation is inserted through
			// InsertChildOrdered and returned.
			if (operation != null && GetOperationByName(operation.GetAttrName()) == null)
				return (WSDLOperation)this.InsertChildOrdered(operation);
			else
				return null;
		}
		#endregion

	}
}
