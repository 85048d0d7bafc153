using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Logger;
using Microsoft.Office.Interop.Visio.SaveAsWeb;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
namespace PelvoLin.ProcessModeler.Addin.Util
{
 /// <summary>
 /// Job to export a VisioDocument.
 /// </summary>
 public class ExportDocumentJob : IProgressJob
  {
   #region constructors

   /// <summary>
   /// Constructor
   /// </summary>
   /// <param name="webSettings">Webconstructor.</param>
   /// <param name="path">Path.</param>
   /// <param name="visioDocument">VisioDocument.</param>
   /// <param name="propagate">Propagation.</param>
   public ExportDocumentJob(SaveAsWebSettingsForm webSettings, string path, VisioDocument visioDocument, bool propagate)
    {
     this.webSettings = webSettings;
     this.visioDocument = visioDocument;
     this.propagate = propagate;
     this.path = path;
    } //public ExportDocumentJob(SaveAsWebSettingsForm webSettings, string path, VisioDocument visioDocument, bool propagate)
   #endregion



   #region methods

   /// <summary>
   /// Method to Run the Job.
   /// </summary>
   /// <param name="progressForm">Form.</param>
   public void RunJob(AdvancedProgessForm progressForm)
    {
     ExportDiagram(progressForm);
    } //public void RunJob(AdvancedProgessForm progressForm)





   /// <summary>
   /// Export a Diagram.
   /// </summary>
   /// <param name="progress">Progress Bar.</param>
   /// <returns>success.</returns>
   public bool ExportDiagram(AdvancedProgessForm progress)
    {
     progress.SetProgress();

     // SaveAsWeb
     saveAsWeb = new VisSaveAsWebClass();

     // Get settings
     settings = (VisWebPageSettings)saveAsWeb.WebPageSettings;


     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }

     // Get Path
     path = webSettings.OutputPath;

     progress.SetProgress();


     //get Filename
     string htmlFilename = path + "\\" + Path.GetFileNameWithoutExtension(visioDocument.Document.Name) + ".html";

     HtmlExportHelper.FillInSettings(webSettings, settings, htmlFilename);

     // Unlike the package export, a single-diagram export lets Save As Web open the browser
     // itself, using the user's setting.
     settings.OpenBrowser = webSettings.OpenInNewWindow;

     progress.SetProgress();


     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }


     // Propagate shapes
     if (propagate)
      {
       try
        {
         // Here the second flag is false, whereas the package export passes true for both flags.
         visioDocument.ShapeUpdater.PropagateAttributesForAllShapes(true, false);

         progress.SetProgress();

         if (progress.UserCanceled)
          {
           throw new Exception(progress.CancelText);
          }

         visioDocument.ShapeUpdater.PropagateHyperlinksForAllShapes();

         progress.SetProgress();
        }
       catch (Exception ex)
        {
         PMLogger.Instance.Log(ex);
        }
      }

     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }


     // Related Documents
     string relatedDocsDir = path + "\\"  + Path.GetFileNameWithoutExtension(visioDocument.Document.Name) + "_related\\";
     progress.SetProgress();

     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }

     try
      {
       DirectoryInfo di = new DirectoryInfo(relatedDocsDir);
       progress.SetProgress();

       if (di.Exists)
        {
         di.Delete(true);
        } //if (di.Exists)
      }
     catch
      {
      }

     // Related documents are written beside the page, and temporary hyperlinks pointing to them
     // are added before CreatePages so that the exported page contains them.
     visioDocument.RelatedDocumentHelper.SaveRelatedDocumentsDueToSaveAsWeb(relatedDocsDir);

     visioDocument.RelatedDocumentHelper.AddTemporaryRelatedDocumentsHyperlinks(Path.GetFileNameWithoutExtension(visioDocument.Document.Name) + "_related\\");

     try
      {
       progress.SetProgress();

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }


       // Save As Web
       saveAsWeb.AttachToVisioDoc(visioDocument.Document);
       saveAsWeb.CreatePages();

       settings = null;
       saveAsWeb = null;


       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }
      }
     catch
      {
       // The document stays open with the user, so the temporary hyperlinks are removed again.
       visioDocument.RelatedDocumentHelper.RemoveTemporaryRelatedDocumentsHyperlinks();

       if (propagate)
        {
         try
          {
           visioDocument.ShapeUpdater.RemovePropagatedHyperlinksForAllShapes();
          }
         catch (Exception ex)
          {
           PMLogger.Instance.Log(ex);
          }
        }

       throw;
      }


     // Remove Related Documents
     visioDocument.RelatedDocumentHelper.RemoveTemporaryRelatedDocumentsHyperlinks();

     progress.SetProgress();


     if (propagate)
      {
       try
        {
         progress.SetProgress();

         if (progress.UserCanceled)
          {
           throw new Exception(progress.CancelText);
          }

         // Propagated hyperlinks are removed again because this document stays open with the user,
         // unlike the hidden copy in the package export.
         visioDocument.ShapeUpdater.RemovePropagatedHyperlinksForAllShapes();

         progress.SetProgress();
        }
       catch (Exception ex)
        {
         PMLogger.Instance.Log(ex);
        }
      }

     // Do some post corrections
     HtmlExportHelper.PostCorrections(path);

     progress.SetProgress();

     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      } //if (progress.UserCanceled)

     if (webSettings.OpenInNewWindow == 1)
      {
       Process.Start(htmlFilename);
      }

     progress.SetProgress();

     // The return value is always true; a cancellation or failure leaves this method as an
     // exception instead.
     return true;
    } //public bool ExportDiagram(AdvancedProgessForm progress)

   #endregion



   #region properties

   /// <summary>
   /// Background Task for progress bar?
   /// IProgressJobs
   /// </summary>
   public bool ReportsProgress
    {
     get { return false; }
    } //public bool ReportsProgress

   /// <summary>
   /// Successful?
   /// </summary>
   public bool Successful
    {
     get { return successful; }
    } //public bool Successful
   #endregion



   #region variables

   /// <summary>
   /// Success flag.
   /// </summary>
   private readonly bool successful = true;

   /// <summary>
   /// Path for folder.
   /// </summary>
   private string path = string.Empty;

   /// <summary>
   /// Visio document to export.
   /// </summary>
   private readonly VisioDocument visioDocument;

   /// <summary>
   /// Should be propagated.
   /// </summary>
   private readonly bool propagate;

   /// <summary>
   /// VisSaveAsWebClass.
   /// </summary>
   private VisSaveAsWebClass saveAsWeb;

   /// <summary>
   /// VisWebPageSettings.
   /// </summary>
   private VisWebPageSettings settings;

   /// <summary>
   /// SaveAsWebSettingsForm.
   /// </summary>
   private readonly SaveAsWebSettingsForm webSettings;
   #endregion variables
  }
}
