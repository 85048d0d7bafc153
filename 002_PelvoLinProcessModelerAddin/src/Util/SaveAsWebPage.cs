using System;
using System.Windows.Forms;
using System.Text;
using Mg = PelvoLin.ProcessModeler.Common.Localization;
using Pmc = PelvoLin.ProcessModeler.Core;
using Pmdb = PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio.SaveAsWeb;

namespace PelvoLin.ProcessModeler.Addin.Util
{
 /// <summary>
 /// Klasse stellt Funktionen zur Verfügung um vsd, org und vmr Diagramme
 /// als Html-Seite zu exportieren. Exportiert werden je nach Parameter
 /// entweder ein Diagram oder das ganze Package.
 ///
 /// allein exportieren: ExportDiagram - aufruf
 /// Package export: ExportPackage       aufruf
 ///
 /// Im Package-Export werden zuerst alle Dokumente exportiert.
 /// Nach Beendigung wird die Index Seite erstellt.
 /// </summary>
 public class SaveAsWebPage
  {
   private readonly Encoding encoding;


   /// <summary>
   /// Constructor
   /// </summary>
   /// <param name="encoding">Character Encoding für HTML-Content.</param>
   public SaveAsWebPage(Encoding encoding)
    {
     this.encoding = encoding;
    } //public SaveAsWebPage(Encoding encoding)




   #region public methods

   /// <summary>
   /// Main method of ExportPackage
   /// </summary>
   /// <param name="form">ParentForm.</param>
   /// <param name="data">Document/Package Data.</param>
   /// <param name="propagate">Propagite rules?.</param>
   /// <returns>Successful.</returns>
   public bool ExportPackage(ExportForm form, Pmdb::ObjectData.DocumentData data, bool propagate)
    {
     // The settings form is shown before any job exists, so cancelling the dialog returns false
     // without touching the repository or the file system.
     SaveAsWebSettingsForm settingsForm = new SaveAsWebSettingsForm();

     if(settingsForm.ShowDialog() !=DialogResult.OK)
      {
       return false;
      }

     string path = settingsForm.OutputPath;

     // Encoding is passed only to the package job; it is used solely for the index page the
     // package export writes.
     ExportPackageJob job = new ExportPackageJob(settingsForm, path, data, propagate, encoding);

     AdvancedProgessForm progessForm = new AdvancedProgessForm(job, CoreResourceHelper.Instance.GetStringValueOrEmpty(Addin.Constants.HTML_EXPORT_TITLE), CoreResourceHelper.Instance.GetStringValueOrEmpty(Addin.Constants.HTML_EXPORT_TEXT), VisioApplication.IsVisio2007OrHigher());
     // ShowDialog blocks until the progress form has run the job, so Successful below is read only
     // after the job has finished.
     progessForm.ShowDialog();
     progessForm.Dispose();


     // Any exception is caught inside the job and logged, so a cancelled or failed run yields
     // false here and never throws to the caller.
     return job.Successful;
    }


   /// <summary>
   /// Main method of ExportDiagram
   /// </summary>
   /// <param name="document">Document.</param>
   /// <param name="propagate">Propagite rules?.</param>
   /// <returns>Successful.</returns>
   public bool ExportDiagram(VisioDocument document, bool propagate)
    {
     SaveAsWebSettingsForm settingsForm = new SaveAsWebSettingsForm();

     if (settingsForm.ShowDialog() != DialogResult.OK)
      {
       return false;
      }

     string path = settingsForm.OutputPath;

     // The single-diagram job takes no encoding because it writes no index page of its own.
     ExportDocumentJob job = new ExportDocumentJob(settingsForm, path, document, propagate);

     AdvancedProgessForm progessForm = new AdvancedProgessForm(job, CoreResourceHelper.Instance.GetStringValueOrEmpty(Addin.Constants.HTML_EXPORT_TITLE), CoreResourceHelper.Instance.GetStringValueOrEmpty(Addin.Constants.HTML_EXPORT_TEXT), VisioApplication.IsVisio2007OrHigher());
     progessForm.ShowDialog();
     progessForm.Dispose();


     // The single-diagram job never clears its success flag, so an exception thrown while
     // exporting does not change the value returned here.
     return job.Successful;
    } //public bool ExportDiagram(VisioDocument document, bool propagate)

   #endregion
  }
}
