/*
 * Manages XPDL 2.0 implementations for a package and writes them to a file. Export collects the
 * external ids of the package's pool processes. It marks each existing implementation as exported
 * or registers a new one, merges the stored XPDL documents into a new document, updates that
 * document, applies an optional template and saves the result. Decisions needed during merging go
 * to subscribers of the ManualMerge event through OnManualMerge. Static helpers find the stored
 * XPDL activity or workflow process for a model element through the external ids of its enclosing
 * process or subprocess.
 */
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Runtime.CompilerServices;

using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
	public class XPDLManager : ImplementationManager, IManualXmlMergeHandler
	{
		public XPDLManager(ImplementationPackage implementationPackage, bool includeEmptyPools, ImplementationCollection implementationCollection, IReferenceLoader referenceLoader) 
			: base(implementationPackage, ImplementationTechnologie.XPDL20, includeEmptyPools, implementationCollection, referenceLoader)
		{
		}

		public void ExportXpdlDocument(string fileName, Encoding encoding, bool extAttrBPMN, bool extAttrSDA, bool extAttrUDA, bool fujitsuSupport, bool vanillaCoordinateInfo, XPDLDocument template)
		{

			ArrayList processIdList = new ArrayList();

			foreach (BPMNPool pool in ImplementationPackage.GetPools(IncludeEmptyPools))
			{
				// Add only BPMN model process id to the list. (WF-XML processes are not allowed to export.)
				processIdList.Add(((BPMNObject)pool.GetProcess()).GetExternalId());
			}

			// The output document starts empty. When no process has a stored document, its content
			// comes only from Update and the optional template.
			XPDLDocument xpdlDocument = new XPDLDocument();

			// Merge multiple implementations.
			ArrayList xpdlDocumentList = new ArrayList();

			foreach (string processId in processIdList)
			{
				Implementation implementation = ImplementationCollection.GetImplementation(processId, ImplementationTechnologie.XPDL20);
				if (implementation != null)
				{
					// Mark all "export" for setting a flag to serialized.
					implementation.UpdateState(ImplementationState.Export);

					if (((XPDLImplementation)implementation).XpdlDocument != null)
						xpdlDocumentList.Add(((XPDLImplementation)implementation).XpdlDocument);
				}
				else
				{
					// A process with no implementation is registered in the collection in the
					// Export state and contributes no document to the merge.
					implementation = new XPDLImplementation(ImplementationState.Export, processId);
					ImplementationCollection.AddImplementation(implementation);
				}
			}

			// Export.
			if (xpdlDocumentList.Count > 0)
				xpdlDocument.Merge(xpdlDocumentList, this);

			// The steps run in a fixed sequence: merge the stored documents, then Update with the
			// export flags, then merge the template, then Save.
			xpdlDocument.Update(this, extAttrBPMN, extAttrSDA, extAttrUDA, fujitsuSupport, vanillaCoordinateInfo);

			if (template != null)
				xpdlDocument.MergeTemplate(template, this);

			xpdlDocument.Save(fileName, encoding);
		}


    /// <summary>
    /// Backing delegate for ManualMerge. The add and remove accessors are synchronized on the
    /// instance, so concurrent subscribe and unsubscribe calls are serialized.
    /// </summary>
    private ManualXmlMergeEventHandler ManualMergeEvent;
		public event ManualXmlMergeEventHandler ManualMerge
		{
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      add { ManualMergeEvent += value; }
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      remove { ManualMergeEvent -= value; }
		}

		/// <summary>
		/// Returns the subscribers' result, or 0 when there are none. With several subscribers, the
		/// multicast delegate returns the value of the last handler.
		/// </summary>
		public int OnManualMerge(ICollection xmlMergeItems, string element)
		{
			if (ManualMergeEvent != null)
				return ManualMergeEvent(xmlMergeItems, element);
			else
				return 0;
		}

    /// <summary>
    /// Looks the activity up in the XPDL document of the subprocess that contains the element, or
    /// otherwise of its pool's process, using the element's own external id.
    /// </summary>
    public static XPDLActivity GetActivity(ImplementationCollection implementationCollection, BPMNElement bpmnElement)
    {
      return (XPDLActivity)GetXpdlElementById(implementationCollection, GetContainingElementsExternalId(bpmnElement), "Activity", ((BPMNObject)bpmnElement).GetExternalId());
    }

    public static XPDLWorkflowProcess GetWorkflowProcess(ImplementationCollection implementationCollection, BPMNElement bpmnElement)
    {
      // For a pool or subprocess, the same external id serves as both the process id and the
      // element id. Any other element type gives null.
      string externalId = GetContainersExternalId(bpmnElement);
      return (XPDLWorkflowProcess)GetXpdlElementById(implementationCollection, externalId, "WorkflowProcess", externalId);
    }

    private static XPDLElement GetXpdlElementById(ImplementationCollection implementationCollection, string externalProcessId, string xpdlElementName, string externalElementId)
    {
      Implementation implementation = implementationCollection.GetImplementation(externalProcessId, ImplementationTechnologie.XPDL20);

      // Returns null when the process has no XPDL 2.0 implementation or that implementation holds
      // no document.
      if(implementation is XPDLImplementation && ((XPDLImplementation)implementation).XpdlDocument != null)
        return ((XPDLImplementation)implementation).XpdlDocument.GetXpdlElementById(xpdlElementName, externalElementId);
      else
        return null;
    }

    private static string GetContainersExternalId(BPMNElement bpmnElement)
    {
      if(bpmnElement is BPMNPool)
        return ((BPMNObject)((BPMNPool)bpmnElement).GetProcess()).GetExternalId();
      else if(bpmnElement is BPMNSubProcess)
        return ((BPMNObject)bpmnElement).GetExternalId();
      else
        return null;
    }

    private static string GetContainingElementsExternalId(BPMNElement bpmnElement)
    {
      if(bpmnElement.GetContainingSubProcess() != null)
        return ((BPMNObject)bpmnElement.GetContainingSubProcess()).GetExternalId();
      else if(bpmnElement is BPMNFlowObject)
        return ((BPMNObject)((BPMNFlowObject)bpmnElement).GetPool().GetProcess()).GetExternalId();
      else
        return null;
    }
	}
}
