/*
 * Writes implementations back into repository documents inside one database global operation. Each
 * loaded document stored in the repository is exported to a temporary Visio file and opened in a
 * hidden Visio instance. It then receives every collected implementation whose external process id
 * matches an element of its diagram, is saved with that data in the main page's custom property,
 * and is stored back together with the implementations XML. A failure quits Visio, rolls back the
 * operation and shows the error; the operation is closed in every case.
 */
using System;
using System.Collections;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
 public class UpdateImplementationJob: IProgressJob
 {
  private readonly ImplementationPackage implementationPackage;
  private readonly ImplementationCollection implementationCollection;
  private readonly Hashtable diagramRegistry;
  private readonly Hashtable diagramImplementationsRegistry;
  /// <summary>
  /// Never changed, so Successful reports true even when the catch block ran.
  /// </summary>
  private readonly bool successful = true;

  public UpdateImplementationJob(ref ImplementationPackage implementationPackage, ref ImplementationCollection implementationCollection,
                                 ref Hashtable diagramRegistry, ref Hashtable diagramImplementationsRegistry)
  {
   this.implementationPackage = implementationPackage;
   this.implementationCollection = implementationCollection;
   this.diagramRegistry = diagramRegistry;
   this.diagramImplementationsRegistry = diagramImplementationsRegistry;
  }
 
  public void RunJob(PelvoLin.ProcessModeler.Common.BackgroundProgress.AdvancedProgessForm progress)
  {
   InvisibleAppClass invisible = null;
   try
   {
    // All repository updates below share this operation, so the rollback in the catch block covers
    // every document's update.
    DBAccess.Instance.BeginGlobalOperation();
  
    if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
  
    invisible = new InvisibleAppClass();
    PelvoLin.ProcessModeler.Addin.Repository.Code.Document repositoryDocument = new PelvoLin.ProcessModeler.Addin.Repository.Code.Document();
    // Every key here also has a diagramRegistry entry, which the cast inside the loop depends on.
    foreach(DocumentData documentData in diagramImplementationsRegistry.Keys)
    {
     if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
     // Documents in other locations, such as restored revisions, are skipped and keep their stored
     // implementations.
     if(documentData.Location == DocumentLocation.Repository)
     {
      progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.export.update.status").Replace("{0}", documentData.Name));
      if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
      DiagramImplementations  diagramImplementations = (DiagramImplementations)diagramImplementationsRegistry[documentData];
      string filename = FileManagement.GetTemporaryFile(documentData.Name + ".vsd", true);
      new RepositoryExport().Export(filename, documentData);
      // Opened read-only, hidden and with macros disabled; the flags are distinct bits, so adding
      // them combines them.
      Microsoft.Office.Interop.Visio.Document document = invisible.Documents.OpenEx(filename, (short)((short)VisOpenSaveArgs.visOpenRO + (short)VisOpenSaveArgs.visOpenHidden + (short)VisOpenSaveArgs.visOpenMacrosDisabled));
      if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
      if(document != null)
      {
       Shape mainPage = VisioDocumentHelper.GetMainPage(document);
       if (mainPage != null)
       {
        // Every implementation in the export collection is tested against this diagram; only those
        // whose ExternalProcessId resolves to an element here are added to the document's
        // implementations.
        foreach(PelvoLin.ProcessModeler.Interchange.Implementation implementation in implementationCollection.Implementations)
        {
         if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
         BPMNElement element =  ((BPMNDiagram)diagramRegistry[documentData]).ElementModel.GetElementByExternalId(implementation.ExternalProcessId);
         if(element!= null)
         {
          diagramImplementations.AddImplementation(implementation);
         }
        }
        
        // The diagram implementations are stored base64-encoded in the main page's
        // Prop.implementation property, and the temporary file is then saved over itself.
        ShapeUpdater.UpdateCustomProperty(mainPage, "Prop.implementation", diagramImplementations.GetXmlBase64Encoded());
        
        document.SaveAsEx(filename, (short) VisOpenSaveArgs.visSaveAsWS);
       }
       
       document.Close();

       if(diagramImplementations != null)
       {
        if(progress.UserCanceled) { throw new Exception(progress.CancelText);}
        // The saved temporary file supplies the new binary, and the same implementations are also
        // stored separately as formatted XML.
        byte[] documentByteArray = VisioDocumentHelper.ReadFileToByteArray(filename);
        repositoryDocument.UpdateBinaryDocumentImplementations(documentData.DocumentId,
                                                         documentByteArray,
                                                         repositoryDocument.GetFormatedXmlString(diagramImplementations.CreateDocument().DocumentElement));
       }
      }
     }
    }
    invisible.Quit();
    invisible = null;
   }
   catch(Exception exception)
   {
    // Visio is quit here as well, because the Quit call at the end of the try block is skipped
    // when an exception is thrown.
    PMLogger.Instance.Log(exception);
    if(invisible != null)
     invisible.Quit();
   
    DBAccess.Instance.RollbackActiveGlobalOperation();
    progress.ShowException(CoreResourceHelper.Instance.GetStringValue("pm.error"), exception);
   }
   finally
   {
    // Runs after both the normal path and the rollback, so the global operation begun above is
    // always closed.
    DBAccess.Instance.CloseGlobalOperation();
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
 } 
}
