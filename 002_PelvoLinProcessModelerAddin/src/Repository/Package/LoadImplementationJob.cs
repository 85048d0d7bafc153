/*
 * Builds the export view of a repository document. For each process listed for it, the owning
 * diagram is loaded once, the pool named by the process's pool id is collected per diagram, and
 * the implementations of that pool's process and its sub-processes are gathered into one
 * collection. The two registries handed in are filled as a side effect and are shared with the
 * caller, so later jobs can reuse the parsed diagrams. Afterwards the WSDL documents of all loaded
 * diagrams are merged into one suite, and the user must confirm exporting restored revisions. Any
 * failure or cancellation leaves WsdlSuite null.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.WSDL;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
 public class LoadImplementationJob: IProgressJob
 {
  /// <summary>
  /// The top-level document whose processes are exported; its metadata also fills the
  /// ImplementationPackage.
  /// </summary>
  private readonly DocumentData documentData;
  /// <summary>
  /// Never changed, so Successful reports true even after a failure; a failed run shows only as a
  /// null WsdlSuite and the message shown in the catch block.
  /// </summary>
  private readonly bool successful = true;
  private ImplementationPackage implementationPackage;
  private ImplementationCollection implementationCollection;
  private WSDLSuite wsdlSuite;
  /// <summary>
  /// Parsed diagram per DocumentData, shared with the caller; a key may map to null when the
  /// document yields no diagram.
  /// </summary>
  private readonly Hashtable diagramRegistry;
  /// <summary>
  /// Keys are added here only together with a new diagramRegistry entry, so every key here is also
  /// a key there.
  /// </summary>
  private readonly Hashtable diagramImplementationsRegistry;
 
  public LoadImplementationJob(DocumentData documentData, ImplementationPackage implementationPackage,
                               ImplementationCollection implementationCollection,
                               Hashtable diagramRegistry, Hashtable diagramImplementationsRegistry)
  {
   this.documentData = documentData;
   this.implementationPackage = implementationPackage;
   this.implementationCollection = implementationCollection;
   this.diagramRegistry = diagramRegistry;
   this.diagramImplementationsRegistry = diagramImplementationsRegistry;
  }
 
  public PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite WsdlSuite
  {
   get { return wsdlSuite; }
  }
 
  public void RunJob(PelvoLin.ProcessModeler.Common.BackgroundProgress.AdvancedProgessForm progress)
  {
   try
   {
    // Replaces whatever collection was passed to the constructor; Load adds to this fresh
    // instance.
    implementationCollection  = new PelvoLin.ProcessModeler.Interchange.ImplementationCollection();
    Document repositoryDocument = new Document();
   
    // Cancellation becomes an exception at each checkpoint, so the single catch block below
    // handles it like any other failure.
    if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
   
    // Maps each loaded BPMNDiagram to the list of its pools that belong to the exported processes;
    // the map becomes part of the package.
    Hashtable bpmnDiagramPools = new Hashtable();
    foreach(ProcessData processData in repositoryDocument.GetProcessDatas(documentData))
    {
     progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.export.prepare").Replace("{0}", processData.Name));
    
     if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
     Load(repositoryDocument, processData.DocumentData, processData.PoolGuid, ref bpmnDiagramPools);
    }
    
    implementationPackage = new ImplementationPackage(documentData.Guid,
                                                      documentData.Name, documentData.Description, documentData.Author, documentData.Version,
                                                      documentData.CreatedOn, documentData.ModifiedOn, bpmnDiagramPools);
   
    if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
   
    wsdlSuite = new WSDLSuite();
    // Every diagram's suite is merged into one; AddDocument returning false is reported as a
    // duplicate PrefixForBpel and aborts the whole export.
    foreach (DiagramImplementations diagramImplementations in diagramImplementationsRegistry.Values)
    {
     foreach (WSDLDocument wsdlDocument in diagramImplementations.WsdlSuite.WsdlDocuments)
     {
      if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
      if(!wsdlSuite.AddDocument(wsdlDocument))
      {
       PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.export.duplicate.wsdl.prefix").Replace("{0}", wsdlDocument.PrefixForBpel));
       throw new RepositoryException(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.export.duplicate.wsdl.prefix").Replace("{0}", wsdlDocument.PrefixForBpel));
      }
     }
    }
     
    // Collects the names of documents in the Restore location, one per line; for documents A and B
    // it becomes "A\r\nB\r\n", which is placed into the confirmation text.
    string lockedFiles = "";
    foreach(DocumentData data in diagramRegistry.Keys)
    {
     if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
      
     if(data.Location == DocumentLocation.Restore)
      lockedFiles += data.Name + "\r\n";
    }
     
    // Asks only when at least one restored document was loaded; any answer but OK aborts the
    // export through the catch block.
    if(lockedFiles != string.Empty && progress.ShowMessage(
                                      String.Format(CoreResourceHelper.Instance.GetStringValue("pmr.confirm.export.open.revision"), lockedFiles),
                                      CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
                                      MessageBoxButtons.OKCancel,
                                      MessageBoxIcon.Warning) != DialogResult.OK)
    {
     PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.export.canceled"));
     throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.export.canceled"));
    }
   }
   catch(Exception ex)
   {
    // Errors are logged and shown here rather than rethrown, so the caller returns normally; the
    // package and collection may hold partial results.
    PMLogger.Instance.Log(ex);
    ExceptionUtil.Instance.ShowException(ex);
    wsdlSuite = null;
   }
  }
 
  /// <summary>
  /// Loads one process of a document: parses and registers the diagram on first sight, then records
  /// the pool and collects the implementations for its process tree.
  /// </summary>
  private void Load(Document document, DocumentData documentData, string poolGuid, ref Hashtable bpmnDiagramPools)
  {
   BPMNDiagram  bpmnDiagram;
   DiagramImplementations diagramImplementations = null;
   // A document already seen in this run reuses its parsed diagram and stored implementations
   // instead of being read from the database again.
   if(diagramRegistry.Contains(documentData))
   {
    bpmnDiagram = (BPMNDiagram) diagramRegistry[documentData];
    if(diagramImplementationsRegistry.Contains(documentData))
     diagramImplementations = (DiagramImplementations)diagramImplementationsRegistry[documentData];

   }
   else
   {
    DocumentBinaryXmlData documentBinaryXmlData = document.GetDocumentBinaryXmlData(documentData);
    bpmnDiagram = documentBinaryXmlData.CreateDiagram();
    // Registered before the null check below, so a document that gives no diagram is not parsed a
    // second time; such a document gets no pool list, since it has no pools to export.
    diagramRegistry.Add(documentData, bpmnDiagram);
    if(bpmnDiagram != null)
     bpmnDiagramPools.Add(bpmnDiagram, new ArrayList());
    diagramImplementations = DiagramImplementations.MakeFromXml(documentBinaryXmlData.XmlBacksyncNode);
    if(diagramImplementations != null)
     diagramImplementationsRegistry.Add(documentData, diagramImplementations);
   }
 
   if(bpmnDiagram != null)
   {
    // poolGuid may name something other than a pool, or nothing; then no pool or implementation is
    // recorded.
    BPMNElement element = bpmnDiagram.ElementModel.GetElementById(poolGuid);
    if (element is BPMNPool)
    {
     ((ArrayList) (bpmnDiagramPools[bpmnDiagram])).Add(element);
     // The pool's own process id plus the ids of all sub-processes inside the pool select which
     // stored implementations are exported.
     ArrayList processGuidList = new ArrayList();
     if(diagramImplementations != null)
     {
      processGuidList.Add(((BPMNPool)element).GetProcess().GetId());
      foreach (BPMNSubProcess subProcess in bpmnDiagram.ElementModel.GetContainedSubProcesses((BPMNPool)element))
       processGuidList.Add(subProcess.GetId());
      foreach (Implementation implementationX in diagramImplementations.GetImplementations(processGuidList))
       implementationCollection.AddImplementation(implementationX);
     }
    }
   }
  }
 
  public bool ReportsProgress
  {
   get { return false; }
  }
 
  public bool Successful
  {
   get { return successful; }
  }
 
  public PelvoLin.ProcessModeler.Interchange.ImplementationPackage ImplementationPackage
  {
   get { return implementationPackage; }
  }
 
  public PelvoLin.ProcessModeler.Interchange.ImplementationCollection ImplementationCollection
  {
   get { return implementationCollection; }
  }
 }
}
