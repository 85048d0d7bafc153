// XPDLTransaction

using System.Windows.Forms;
using System.Xml.XPath;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Copies the TransactionId, TransactionMethod and TransactionProtocol attributes between a
	/// BPMN supporting type and the XPDL Transaction element, with one method for each direction.
	/// </summary>
	public class XPDLTransaction : XPDLElement
  {
    public XPDLTransaction (XPDLDocument document, bool isLoading) : base ("Transaction", document, isLoading)
    {
    }

    /// <summary>
    /// Export: each BPMN value is written under the same attribute name.
    /// </summary>
    public void Update (BPMNSupportingType bpmnTransaction)
    {
			SetAttribute ("TransactionId", bpmnTransaction.GetAttributeByName
        ("TransactionId").GetStringAttributeValue ());

			SetAttribute ("TransactionMethod", bpmnTransaction.GetAttributeByName
        ("TransactionMethod").GetStringAttributeValue ());

			SetAttribute ("TransactionProtocol", bpmnTransaction.GetAttributeByName
        ("TransactionProtocol").GetStringAttributeValue ());
    }

    /// <summary>
    /// Import reads the three attributes back into the BPMN object and returns true without
    /// checking the values.
    /// </summary>
    public bool ImportTo (BPMNSupportingType bpmnTransaction)
    {
      bpmnTransaction.GetAttributeByName ("TransactionId").
        SetStringAttributeValue (GetAttribute ("TransactionId"));

			bpmnTransaction.GetAttributeByName ("TransactionMethod").
        SetStringAttributeValue (GetAttribute ("TransactionMethod"));

      bpmnTransaction.GetAttributeByName ("TransactionProtocol").
        SetStringAttributeValue (GetAttribute ("TransactionProtocol"));

      return true;
    }
  }
}
