/*
 * Imports repository documents into their Visio diagrams by running a progress job that opens each
 * document hidden in its own invisible Visio instance. PackageImport.ImportToDocuments creates a
 * shared Hashtable, hands it to an ImportToJob and shows a modal progress dialog built around that
 * job. When the dialog closes, the table maps each collected implementation to the ImportAction
 * chosen for it. For each document the job exports it to a temporary file and opens it read-only.
 * It collects implementations from the diagram's graphical elements, lets the user accept or
 * cancel rule violations, and compares the result with the diagram's stored implementations. It
 * then writes the changed properties back into the file and stores a new revision or new
 * implementation data in the repository. Cancellation is checked between steps and surfaces as an
 * exception caught in RunJob.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Addin.Import;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package {

  public class PackageImport {
    
    /// <summary>
    /// Outcome recorded per implementation, picked in this order: NewImplementation when the
    /// diagram holds none with the same external process id and technology, UpdateImplementation
    /// when one exists but differs, UpdateState when it is equal but its state is not Import,
    /// otherwise Unchanged.
    /// </summary>
    public enum ImportAction { NewImplementation, UpdateImplementation, UpdateState, Unchanged };

    private IImplementationProvider implementationProvider;

    private PackageImport() {}

    /// <summary>
    /// The constructor is private, so instances come only from here with the provider already set.
    /// </summary>
    public static PackageImport Make(IImplementationProvider implementationProvider) {
      PackageImport instance = new PackageImport();
      instance.implementationProvider = implementationProvider;
      return instance;
    }

    /// <summary> 
    /// Der Import wird in einem separaten Thread ausgeführt, der Visio Invisible Application Thread. Hintergrund 
    /// ist dabei die Fehlermeldung: Der aufgerufene Vorgang kann nur im Unteraktionsmodus ausgeführt werden. 
    /// Version 2007
    /// </summary>
    public Hashtable ImportToDocuments(System.Windows.Forms.Control callingControl, ICollection documentShortcutDatas) {
      // Filled by the job while the dialog is open and returned even if the job stopped early, in
      // which case it holds only the entries added before the failure.
      Hashtable ht = new Hashtable();
      
      ImportToJob job = new ImportToJob(ht, documentShortcutDatas, implementationProvider);
      AdvancedProgessForm f = new AdvancedProgessForm(job, 
        CoreResourceHelper.Instance.GetStringValue("pm.import"), 
        CoreResourceHelper.Instance.GetStringValue("pm.import"), 
        VisioApplication.IsVisio2007OrHigher()); 

      // ShowDialog blocks, so the table is read only after the dialog has closed.
      f.ShowDialog();
      f.Dispose();
      return ht;
    }

  }

  public class ImportToJob : IProgressJob {
    
    private readonly Code.Document documentClass = new Code.Document();
    private InvisibleAppClass visApp;
    private readonly IImplementationProvider implementationProvider;
    private Hashtable importActions;
    private readonly bool successful = true;
    private readonly ICollection documentShortcutDatas;

    public ImportToJob(Hashtable ht, ICollection documentShortcutDatas, IImplementationProvider implementationProvider) {
      importActions = ht;
      this.documentShortcutDatas = documentShortcutDatas;
      this.implementationProvider = implementationProvider;
    }

    /// <summary>
    /// All documents share one invisible Visio instance, which is quit after the loop or in the
    /// catch. Any exception, including a user cancel, stops the remaining documents, is logged and
    /// shown, and is not rethrown.
    /// </summary>
    public void RunJob(AdvancedProgessForm progress) {
      try {
        visApp = new InvisibleAppClass();
        if (visApp != null) {
          foreach (DocumentData dd in documentShortcutDatas) {
            progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.importing").Replace("{0}", dd.Name));

            if (progress.UserCanceled) {
              throw new Exception(progress.CancelText);
            }

            ImportToDocument(progress, dd, ref importActions);
          }

          visApp.Quit();
          visApp = null;
        }
      } catch (Exception ex) {
        PMLogger.Instance.Log(ex);
        if (visApp != null) {
          visApp.Quit();
        }
        ExceptionUtil.Instance.ShowException(ex);
      }
    }

    /// <summary>
    /// Runs the full import for one document. Changes are applied to a temporary copy, which is
    /// then written back to the repository as a new revision or as updated implementation data.
    /// </summary>
    private void ImportToDocument(AdvancedProgessForm progress, DocumentData documentData, ref Hashtable importActionsTable) {

      Microsoft.Office.Interop.Visio.Document vDoc;
      InvisibleVisioDocument invVDoc = null;
      SimpleXmlOutput exp = new SimpleXmlOutput();
      string tempFile = FileManagement.GetTemporaryFile(documentData.Filename, true);

      if (progress.UserCanceled) {
        throw new Exception(progress.CancelText);
      }

      // Datei in temporären Ordner entpacken
      new RepositoryExport().Export(tempFile, documentData);

      if (progress.UserCanceled) {
        throw new Exception(progress.CancelText);
      }

      // Datei temporär öffnen
      vDoc = visApp.Documents.OpenEx(tempFile, (short)VisOpenSaveArgs.visOpenRO + (short)VisOpenSaveArgs.visOpenHidden + (short)VisOpenSaveArgs.visOpenMacrosDisabled);

      if (vDoc != null) {

        if (progress.UserCanceled) {
          throw new Exception(progress.CancelText);
        }

        // Starts from the preference, so when IncDiagramRevisionOnImport is set a new revision is
        // written even if no implementation changed.
        bool diagramNeedsUpdate = Preferences.Instance.GetBool(Preferences.EntryId.IncDiagramRevisionOnImport);
        bool diagramImplementationsNeedsUpdate = false;
        
        // Without a main page no implementation is processed and invVDoc stays null, so the
        // document is only closed and nothing is written to the repository.
        Shape mainPage = VisioDocumentHelper.GetMainPage(vDoc);
        if (mainPage != null) {

          invVDoc = InvisibleVisioDocument.Make(vDoc);
          
          // Implementationen aus diesem Diagramm aufsammeln
          ArrayList implementations = new ArrayList();
          foreach (BPMNElement be in ((BPMNObject)invVDoc.Diagram).ElementModel.GetGraphicalElementsCollections()) {

            if (progress.UserCanceled) {
              throw new Exception(progress.CancelText);
            }

            // The provider returns null for elements that carry no implementation, and those are
            // skipped.
            Implementation imp = implementationProvider.GetImplementation(be, invVDoc.DiagramImplementations);
            if (imp != null) {
              implementations.Add(imp);
            }
          }

          // Regeln prüfen
          ArrayList messages = new ArrayList();
          foreach (Implementation imp in implementations) {
            messages.AddRange(imp.CheckImportRules(invVDoc.Diagram));
          }

          if (messages.Count > 0) {
            MessageListForm msgForm = new MessageListForm();
            msgForm.Init(CoreResourceHelper.Instance.GetStringValue("pm.import.rule.violations.caption"),
              CoreResourceHelper.Instance.GetStringValue("pm.import.rule.violations.intro"),
              false, messages);
            // Only Cancel in the violations dialog aborts this document; any other result
            // continues the import despite the listed messages.
            if (progress.ShowForm(msgForm) == System.Windows.Forms.DialogResult.Cancel) {
              PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
              throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
            }
          }

          if (progress.UserCanceled) {
            throw new Exception(progress.CancelText);
          }

          // Diese Implementierungen mit denen im Diagramm abgleichen
          foreach (Implementation imp in implementations) {

            if (progress.UserCanceled) {
              throw new Exception(progress.CancelText);
            }

            // The match uses external process id and technology only, and curImp is null when
            // nothing matches.
            Implementation curImp = invVDoc.DiagramImplementations.GetImplementation(imp.ExternalProcessId, imp.Technologie);

            // Falls diese nicht im Diagramm vorhanden sind, hinzufügen
            PackageImport.ImportAction act;
            // Example: the diagram holds an equal implementation whose state is not Import.
            // UpdateState is chosen, diagramImplementationsNeedsUpdate becomes true, and
            // curImp.UpdateState(Import) runs, unless diagramNeedsUpdate was already true, in
            // which case the implementation is imported again instead.
            if (curImp == null) {
              act = PackageImport.ImportAction.NewImplementation;
              diagramNeedsUpdate = true;
            }
            // Falls vorhanden, prüfen, ob diese sich geändert haben
            else if (curImp.ImplementationChanged(imp)) {
              act = PackageImport.ImportAction.UpdateImplementation;
              diagramNeedsUpdate = true;
            }
            // Falls vorhanden und nicht geändert, prüfen, ob der Status der Implementation.
            else if (curImp.State != ImplementationState.Import) {
              act = PackageImport.ImportAction.UpdateState;
              diagramImplementationsNeedsUpdate = true;
            } else {
              act = PackageImport.ImportAction.Unchanged;
            }
            // Hashtable.Add throws ArgumentException when the same key is already present, which
            // ends this document and the remaining ones through RunJob's catch.
            importActionsTable.Add(imp, act);

            // Falls eine Implementation hinzugefügt oder verändert wurde, diese einfügen
            if (diagramNeedsUpdate) {
              invVDoc.DiagramImplementations.ImportImplementation(imp, invVDoc.Diagram);
            }
            // Ansonsten evtl. Implementierungsstatus aktualisieren
            else if (diagramImplementationsNeedsUpdate) {
              curImp.UpdateState(ImplementationState.Import);
            }
          }

          // Prop.data on the main page is rewritten only for a diagram update, while
          // Prop.implementation is rewritten for either kind of change before the copy is saved.
          if (diagramNeedsUpdate || diagramImplementationsNeedsUpdate) {
            // Das Visio-Original aktualisieren
            if (progress.UserCanceled) {
              throw new Exception(progress.CancelText);
            }

            if (diagramNeedsUpdate) {
              ShapeUpdater.UpdateCustomProperty(mainPage, "Prop.data", exp.GetXmlDiagramBase64Encoded(invVDoc.Diagram, true, false));
            }
            ShapeUpdater.UpdateCustomProperty(mainPage, "Prop.implementation", invVDoc.DiagramImplementations.GetXmlBase64Encoded());

            vDoc.SaveAsEx(tempFile, (short)VisSaveAsArgs.visSaveAsWS);
          }
          // Wenn keine Änderung stattgefunden hat, das Dokument als gespeichert markieren
          else {
            // Marks the unchanged document as not modified before it is closed.
            vDoc.Saved = true;
          }
        }

        // Datei schließen
        vDoc.Close();

        if (progress.UserCanceled) {
          throw new Exception(progress.CancelText);
        }

        // Wenn das Diagram in Visio geöffnet wurde, das Original nach außen speichern und Revisionen aktualisieren, 
        // sonst einzelne Felder updaten
        if (invVDoc != null && invVDoc.Diagram != null && invVDoc.DiagramImplementations != null) {
          // The bytes come from the temporary file, which holds the saved version if changes were
          // made and the exported copy otherwise.
          byte[] content = VisioDocumentHelper.ReadFileToByteArray(tempFile);
          string diagramImplementationsString = documentClass.GetFormatedXmlString(invVDoc.DiagramImplementations.CreateDocument().DocumentElement);

          if (progress.UserCanceled) {
            throw new Exception(progress.CancelText);
          }

          if (diagramNeedsUpdate) {
            // Daten des Dokuments vorbereiten
            string diagramString = documentClass.GetFormatedXmlString(exp.GetXmlDiagramNode(invVDoc.Diagram, true, true));
            // The document is checked out before the incremented revision is stored together with
            // the file content, the diagram XML and the implementations XML.
            documentClass.CheckoutDocument(documentData);
            documentClass.UpdateBinaryDocumentRevisionForImport(documentData, documentData.Revision.CreateIncrement(), content, diagramString, diagramImplementationsString);

            if (progress.UserCanceled) {
              throw new Exception(progress.CancelText);
            }

            new XmlOutputHelper().SaveXmlOutput(documentData, invVDoc.Diagram);
          } else if (diagramImplementationsNeedsUpdate) {
            if (progress.UserCanceled) {
              throw new Exception(progress.CancelText);
            }

            // Only the implementation data and file content are replaced, keyed by document id,
            // without a new revision.
            documentClass.UpdateBinaryDocumentImplementations(documentData.DocumentId, content, diagramImplementationsString);
          } 
        }
      }
    }

    public bool ReportsProgress {
      // The job never reports progress, so the form is not driven by progress values from it.
      get { return false; }
    }

    public bool Successful {
      get { return successful; }
    }
  }

}
