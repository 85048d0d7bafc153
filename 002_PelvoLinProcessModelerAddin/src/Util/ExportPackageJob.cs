using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.Text;
using Mg = PelvoLin.ProcessModeler.Common.Localization;
using Pmc = PelvoLin.ProcessModeler.Core;
using Pmdb = PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio.SaveAsWeb;

namespace PelvoLin.ProcessModeler.Addin.Util
{
 /// <summary>
 /// Job to export a Package.
 /// </summary>
 public class ExportPackageJob : IProgressJob
  {
   #region constructors

   /// <summary>
   /// Constructor
   /// </summary>
   /// <param name="webSettings">Web Settings.</param>
   /// <param name="path">Path.</param>
   /// <param name="repositoryPackageData">Package Data.</param>
   /// <param name="propagateShapes">Propagate?.</param>
   /// <param name="encoding">Encoding.</param>
   public ExportPackageJob(SaveAsWebSettingsForm webSettings, string path, Pmdb::ObjectData.DocumentData repositoryPackageData, bool propagateShapes, Encoding encoding)
    {
     this.webSettings = webSettings;
     this.repositoryPackageData = repositoryPackageData;
     this.propagateShapes = propagateShapes;
     this.encoding = encoding;
     this.path = path;
    } //public ExportPackageJob(SaveAsWebSettingsForm webSettings, string path, Pmdb::ObjectData.DocumentData repositoryPackageData, bool propagateShapes, Encoding encoding)
   #endregion



   #region methods

   /// <summary>
   /// Method to Run the Job.
   /// </summary>
   /// <param name="progressForm">Form.</param>
   public void RunJob(AdvancedProgessForm progressForm)
    {
     ExportPackage(progressForm);
    } //public void RunJob(AdvancedProgessForm progressForm)




   /// <summary>
   /// Export Package.
   /// </summary>
   /// <param name="progress">Form.</param>
   /// <returns>success.</returns>
   public bool ExportPackage(AdvancedProgessForm progress)
    {
     try
      {
       progress.SetProgress();

       DoExportPackage(progress);

       progress.SetProgress();

       // Resetting row lets the same job start a second export with fresh exportedDocuments keys,
       // although the other collections keep their entries.
       row = 0;

       progress.SetProgress();

       return successful;
      } //try
     catch(Exception ex)
      {
       // Cancellation arrives here as an ordinary exception carrying CancelText, so a cancelled
       // export is logged and returns false just like a failure.
       PMLogger.Instance.Log(ex);
       return false;
      }


    } //public bool ExportPackage()




   /// <summary>
   /// Do export package.
   /// </summary>
   /// <param name="progress">Progress form.</param>
   private void DoExportPackage(AdvancedProgessForm progress)
    {
     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }


     // A null package sets the flag to false and ends the job without creating any output or index
     // page.
     if(null == repositoryPackageData)
      {
       successful = false;
       return;
      }

     progress.SetProgress();


     DocumentInfo repositoryPackageInfo = new DocumentInfo();
     repositoryPackageInfo.addValue("%%package.name%%",repositoryPackageData.Name);
     repositoryPackageInfo.addValue("%%package.revision%%",repositoryPackageData.RevisionAsString);
     repositoryPackageInfo.addValue("%%package.author%%",repositoryPackageData.Author);
     repositoryPackageInfo.addValue("%%package.version%%",repositoryPackageData.Version);
     repositoryPackageInfo.addValue("%%package.created%%",repositoryPackageData.CreatedOn.ToShortDateString());
     repositoryPackageInfo.addValue("%%package.creator%%", repositoryPackageData.CreatedBy);
     repositoryPackageInfo.addValue("%%package.modified%%", repositoryPackageData.ModifiedOn.ToShortDateString());
     repositoryPackageInfo.addValue("%%package.modifier%%", repositoryPackageData.ModifiedBy);
     // A package that is not locked has no LockedOn date, so an empty string stands in and keeps
     // the placeholder defined in the index.
     repositoryPackageInfo.addValue("%%package.opened%%", repositoryPackageData.LockedOn == null ? "" : repositoryPackageData.LockedOn.Value.ToShortDateString());
     repositoryPackageInfo.addValue("%%package.description%%", repositoryPackageData.Description ?? string.Empty);
     repositoryPackageInfo.addValue("%%package.keywords%%", repositoryPackageData.Keywords ?? string.Empty);
     repositoryPackageInfo.addValue("%%css%%", webSettings.StyleSheet);

     progress.SetProgress();

     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }



     // List of all ProcessDatas
     ArrayList processDataList =  doc.GetProcessDatas(repositoryPackageData);


     foreach (Pmdb::ObjectData.ProcessData processData in processDataList)
      {
       #region export data

       progress.SetProgress();

       // The document data is refreshed before export so the checked-out file and the index
       // details reflect the current repository state.
       processData.DocumentData.RefreshDocument();

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }

       // first check out to temp file
       string repositoryFileName = FileManagement.GetTemporaryFile(processData.DocumentData.Filename, true);

       // export document
       new Addin.Repository.Util.RepositoryExport().Export(repositoryFileName, processData.DocumentData);

       // The document opens read-only, hidden and with macros disabled, so the export runs without
       // showing a window or running macros; it is closed again in DoSingleExport.
       Microsoft.Office.Interop.Visio.Document document = VisioApplication.Instance.Documents.OpenEx(repositoryFileName, (short)(Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenRO | Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenHidden | Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenMacrosDisabled));

       progress.SetProgress();

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }

       // False is passed to GetInstance for this hidden document, so the wrapper is obtained
       // separately from the documents the user has open.
       VisibleVisioDocument visibleVisioDocument = VisibleVisioDocument.GetInstance(document, false);

       // The open document and its wrappers are stored on the progress form, so they remain
       // reachable there while the export runs.
       progress.Tag = new object[] { document, processData.DocumentData, visibleVisioDocument };

       // dokument exportieren
       DoSingleExport(progress, processData.DocumentData, visibleVisioDocument, document);


       progress.SetProgress();

       #endregion
      } //foreach (Pmdb::ObjectData.ProcessData processData in processDataList)



     #region create index file

     HtmlExportHelper helper = new HtmlExportHelper(repositoryPackageInfo, documentInfos);
     // The index is written only after every document has been exported, because its rows come
     // from documentInfos, which DoSingleExport fills.
     helper.createIndexFile(path + "\\",encoding);

     if (progress.UserCanceled)
      {
       throw new Exception(progress.CancelText);
      }

     #endregion create index file


     #region do some post corrections

     DirectoryInfo outputDirectory = new DirectoryInfo(webSettings.OutputPath);
     // Only first-level subfolders are corrected, one per exported document, and this includes
     // folders left over from earlier runs in the same output path.
     foreach(DirectoryInfo di in outputDirectory.GetDirectories())
      {
       progress.SetProgress();

       HtmlExportHelper.PostCorrections(di.FullName);

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }
      } //foreach(DirectoryInfo di in outputDirectory.GetDirectories())

     // OpenInNewWindow is an int flag, and 1 means open the result; each per-document page had
     // OpenBrowser set to 0, so only the index opens.
     if(webSettings.OpenInNewWindow == 1)
      {
       Process.Start(path + "\\index.html");
      } //if(webSettings.OpenInNewWindow == 1)

     #endregion do some post corrections
    } //private void DoExportPackage(AdvancedProgessForm progress)




   /// <summary>
   /// Do a single export.
   /// </summary>
   /// <param name="progress">Progress form.</param>
   /// <param name="documentData">Document data.</param>
   /// <param name="visioDocument">Visio document.</param>
   /// <param name="document">Opened Visio document.</param>
   private void DoSingleExport(AdvancedProgessForm progress, Pmdb::ObjectData.DocumentData documentData, VisioDocument visioDocument
    ,Microsoft.Office.Interop.Visio.IVDocument document)
    {
     string visioFilename = document.Name;
     progress.SetProgress();


     #region export details

     // A document reached twice with the same Guid and revision is exported once, so it gets only
     // one folder and one index row.
     if (!isExported(documentData))
      {
       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }


       progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.exporting").Replace("{0}",documentData.Name));



       // Propagate for separate document export
       if(propagateShapes)
        {
           try
           {
             progress.SetInfo(CoreResourceHelper.Instance.GetStringValue("pm.propagateattributes.progress.form.caption"));
             // In the package export both flags are true, while the single-diagram export passes
             // true and false.
             visioDocument.ShapeUpdater.PropagateAttributesForAllShapes(true, true);
             visioDocument.ShapeUpdater.PropagateHyperlinksForAllShapes();
           }
           catch(Exception ex)
           {
             // A propagation failure is logged and the export continues, so the page can still be
             // written without the propagated attributes.
             PMLogger.Instance.Log(ex);
           }


        }

       progress.SetProgress();

       progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.exporting").Replace("{0}", documentData.Name));

       progress.SetProgress();

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }


       // Save As Web
       saveAsWeb = new VisSaveAsWebClass();

       // get settings
       settings = (VisWebPageSettings)saveAsWeb.WebPageSettings;
       // The browser is suppressed for each page because one package export can produce many
       // pages.
       settings.OpenBrowser = 0;

       //Create Subfolder
       string documentDir = documentData.Name;

       //Workaround: Just directory name changes if ":" is used.
       documentDir = RemoveNotAllowedSigns(documentDir);

       // Folder names must be unique within one run; for example, a second "Order" becomes
       // "Order(1)" and a third becomes "Order(2)".
       if(!folderNames.Contains(documentDir))
        {
         folderNames.Add(documentDir);
        } //if(!folderNames.Contains(documentDir))
       else
        {
         int count = 1;
         while (folderNames.Contains(documentDir))
          {
           // The suffix builds on the previous attempt rather than on the original name, so a
           // further clash yields "Order(1)(2)" and not "Order(2)".
           documentDir = documentDir + "(" + count + ")" ;
           count++;
          } //while (folderNames.Contains(documentDir))
         folderNames.Add(documentDir);
        } //else


       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }


       // Directory erstellen
       DirectoryInfo folder = Directory.CreateDirectory(path + "\\" +  documentDir);

       progress.SetProgress();

       string outputHtmlFilename  = "";

       // folder is a DirectoryInfo whose full name already contains path; the href at the end of
       // this method uses only documentDir.
       outputHtmlFilename =  folder.FullName + "\\" + Path.GetFileNameWithoutExtension(visioFilename) +".html";

       HtmlExportHelper.FillInSettings(webSettings, settings, outputHtmlFilename);

       // export visio to web html
       saveAsWeb.AttachToVisioDoc(document);
       // AttachToVisioDoc must come before CreatePages, and FillInSettings must run first, because
       // CreatePages uses the settings object it filled in.
       saveAsWeb.CreatePages();

       settings = null;
       saveAsWeb = null;

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }

       progress.SetProgress();

       DocumentInfo info = new DocumentInfo();
       info.addValue("%%document.name%%",documentData.Name);
       info.addValue("%%document.revision%%",documentData.Revision.DisplayRevision);
       info.addValue("%%document.author%%",documentData.Author ?? string.Empty);
       info.addValue("%%document.version%%",documentData.Version);
       info.addValue("%%document.created%%",documentData.CreatedOn.ToShortDateString());
       info.addValue("%%document.modified%%",documentData.ModifiedOn.ToShortDateString());
       info.addValue("%%document.creator%%",documentData.CreatedBy);
       info.addValue("%%document.modifier%%",documentData.ModifiedBy);
       info.addValue("%%document.filename%%",documentData.Filename);
       info.addValue("%%document.description%%",documentData.Description ?? string.Empty);
       // The href is relative to the index page, so the output folder can be moved as a whole
       // without breaking the links.
       info.addValue("%%document.href%%", "./" + documentDir + "/" + Path.GetFileNameWithoutExtension(document.Name) +".html");

       // Marking the document as saved lets Close run without a save prompt for this read-only
       // temporary copy.
       document.Saved = true;
       document.Close();

       // The key is the running row number and the value is Guid:Revision; isExported looks up the
       // value, so only the value has to be unique.
       exportedDocuments.Add(row, documentData.Guid + ":" +  documentData.Revision);
       documentInfos.Add(info);
       row++;

       progress.SetProgress();

       if (progress.UserCanceled)
        {
         throw new Exception(progress.CancelText);
        }
      }
     #endregion
    } //private void DoSingleExport(AdvancedProgessForm progress, Pmdb::ObjectData.DocumentData documentData, VisioDocument visioDocument, Microsoft.Office.Interop.Visio.IVDocument document)


   /// <summary>
   /// Removes each character of notAllowed, so a name such as "A:B" becomes "AB"; a name made only
   /// of these characters comes back empty.
   /// </summary>
   public string RemoveNotAllowedSigns(string input)
    {
     char[] notallowedSigns = notAllowed.ToCharArray();
     foreach(char value in notallowedSigns)
      {
       string sign = value.ToString();
       if (input.IndexOf(sign) >= 0)
        {
         input = input.Replace(sign, "");
        }
      }
     return input;
    } //public string RemoveNotAllowedSigns(string input)





   /// <summary>
   /// Is this already exported?
   /// </summary>
   /// <param name="docIdentifier">Doc Identifier.</param>
   /// <returns>Yes or No.</returns>
   private bool isExported(Pmdb::ObjectData.DocumentData docIdentifier)
    {
     if (exportedDocuments.ContainsValue(docIdentifier.Guid + ":" + docIdentifier.Revision))
      {
       return true;
      }
     return false;
    } //private bool isExported(Pmdb::ObjectData.DocumentData docIdentifier)





   #endregion

   #region properties

   /// <summary>
   /// Background Task for progress bar?
   /// IProgressJobs
   /// </summary>
   public bool ReportsProgress
    {
     // False means the progress form does not expect percentage reports from this job.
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
   /// Row in table.
   /// </summary>
   private int row;

   /// <summary>
   /// Success flag.
   /// </summary>
   private bool successful = true;

   /// <summary>
   /// Path for folder.
   /// </summary>
   private readonly string path = string.Empty;

   /// <summary>
   /// ArrayList with documentInfo-Element.
   /// </summary>
   private readonly ArrayList documentInfos = new ArrayList();

   /// <summary>
   /// Repository document access.
   /// </summary>
   private readonly Repository.Code.Document doc = new Repository.Code.Document();

   /// <summary>
   /// Package data.
   /// </summary>
   private readonly Pmdb::ObjectData.DocumentData repositoryPackageData;

   /// <summary>
   /// List of subfolder names.
   /// </summary>
   private readonly ArrayList folderNames = new ArrayList();

   /// <summary>
   /// List of exported Documents.
   /// </summary>
   private readonly Hashtable exportedDocuments = new Hashtable();

   /// <summary>
   /// Characters not allowed in folder names.
   /// </summary>
   private readonly string notAllowed = "\\/?*|<>:\"";

   /// <summary>
   /// Propagate Attributes to child documents.
   /// </summary>
   private readonly bool propagateShapes;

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

   /// <summary>
   /// Encoding.
   /// </summary>
   private readonly Encoding encoding;

   #endregion variables
  }
}
