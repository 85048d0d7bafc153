using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
	/// <summary>
	/// Exports the pools of a package as one XPDL 1.0 file, optionally with the Carnot extensions,
	/// merged from the XPDL 1.0 implementations stored for their processes.
	/// </summary>
	public class XPDLManager : ImplementationManager, IManualXmlMergeHandler
	{
		public XPDLManager(ImplementationPackage implementationPackage, bool includeEmptyPools, ImplementationCollection implementationCollection, IReferenceLoader referenceLoader)
			: base(implementationPackage, ImplementationTechnologie.XPDL10, includeEmptyPools, implementationCollection, referenceLoader)
		{
		}

		/// <summary>
		/// Writes one XPDL file merged from the stored definitions of every exported pool's
		/// process, then applies the optional template and saves. Processes without a stored
		/// definition get a new implementation in Export state.
		/// </summary>
		public void ExportXpdlDocument(string fileName, Encoding encoding, bool extAttrBPMN, bool extAttrSDA, bool extAttrUDA, bool carnotSupport, bool carnotChangeOrientation, XPDLDocument template)
		{
			ArrayList processIdList = new ArrayList();
			foreach (BPMNPool pool in ImplementationPackage.GetPools(IncludeEmptyPools))
			{
				processIdList.Add(((BPMNObject)pool.GetProcess()).GetExternalId());
			}

			XPDLDocument xpdlDocument = new XPDLDocument();
			ArrayList xpdlDocumentList = new ArrayList();
			foreach (string processId in processIdList)
			{
				Implementation implementation = ImplementationCollection.GetImplementation(processId, ImplementationTechnologie.XPDL10);
				if (implementation != null)
				{
					implementation.UpdateState(ImplementationState.Export);
					if (((XPDLImplementation)implementation).XpdlDocument != null)
						xpdlDocumentList.Add(((XPDLImplementation)implementation).XpdlDocument);
				}
				else
				{
					ImplementationCollection.AddImplementation(new XPDLImplementation(ImplementationState.Export, processId));
				}
			}

			if (xpdlDocumentList.Count > 0)
				xpdlDocument.Merge(xpdlDocumentList, this);

			// The model data is applied on top of the merged stored definitions, the template last.
			xpdlDocument.Update(this, extAttrBPMN, extAttrSDA, extAttrUDA, carnotSupport, carnotChangeOrientation);

			if (template != null)
				xpdlDocument.MergeTemplate(template, this);

			xpdlDocument.Save(fileName, encoding);
		}

		private ManualXmlMergeEventHandler ManualMergeEvent;

		public event ManualXmlMergeEventHandler ManualMerge
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { ManualMergeEvent += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { ManualMergeEvent -= value; }
		}

		/// <summary>
		/// Asks the subscribed handler which version of a differing element to keep; 0 (the
		/// first) when no handler is attached.
		/// </summary>
		public int OnManualMerge(ICollection xmlMergeItems, string element)
		{
			if (ManualMergeEvent != null)
				return ManualMergeEvent(xmlMergeItems, element);
			return 0;
		}

		/// <summary>
		/// The application of the activity that stands for the element, from the XPDL 1.0
		/// implementation stored for the process of the element's pool; null when there is none.
		/// </summary>
		public static XPDLApplication GetApplication(ImplementationCollection implementationCollection, BPMNElement bpmnElement)
		{
			XPDLDocument xpdlDocument = GetXpdlDocument(implementationCollection, GetPoolProcessExternalId(bpmnElement));
			return xpdlDocument != null ? xpdlDocument.GetApplication(bpmnElement) : null;
		}

		/// <summary>
		/// The WorkflowProcess of a pool (its process) or of a sub-process; null for other elements
		/// or when no XPDL 1.0 implementation is stored for the pool's process.
		/// </summary>
		public static XPDLWorkflowProcess GetWorkflowProcess(ImplementationCollection implementationCollection, BPMNElement bpmnElement)
		{
			string workflowProcessId;
			if (bpmnElement is BPMNPool)
				workflowProcessId = ((BPMNObject)((BPMNPool)bpmnElement).GetProcess()).GetExternalId();
			else if (bpmnElement is BPMNSubProcess)
				workflowProcessId = bpmnElement.GetExternalId();
			else
				return null;

			XPDLDocument xpdlDocument = GetXpdlDocument(implementationCollection, GetPoolProcessExternalId(bpmnElement));
			return xpdlDocument != null ? (XPDLWorkflowProcess)xpdlDocument.GetXpdlElementById("WorkflowProcess", workflowProcessId) : null;
		}

		private static XPDLDocument GetXpdlDocument(ImplementationCollection implementationCollection, string externalProcessId)
		{
			if (externalProcessId == null)
				return null;
			Implementation implementation = implementationCollection.GetImplementation(externalProcessId, ImplementationTechnologie.XPDL10);
			if (implementation is XPDLImplementation && ((XPDLImplementation)implementation).XpdlDocument != null
				&& ((XPDLImplementation)implementation).XpdlDocument.XpdlPackage != null)
				return ((XPDLImplementation)implementation).XpdlDocument;
			return null;
		}

		private static string GetPoolProcessExternalId(BPMNElement bpmnElement)
		{
			BPMNPool pool = null;
			if (bpmnElement is BPMNPool)
				pool = (BPMNPool)bpmnElement;
			else if (bpmnElement is BPMNFlowObject)
				pool = ((BPMNFlowObject)bpmnElement).GetPool();
			if (pool != null && pool.GetProcess() != null)
				return ((BPMNObject)pool.GetProcess()).GetExternalId();
			return null;
		}
	}
}
