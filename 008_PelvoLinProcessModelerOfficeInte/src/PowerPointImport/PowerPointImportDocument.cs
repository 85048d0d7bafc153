using System;
using System.Windows.Forms;
using System.Drawing;
using Office = Microsoft.Office.Core;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.OfficeInterface.Util;
using PelvoLin.ProcessModeler.OfficeInterface.Import;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	/// <summary>
	/// PowerPointImportDokument.
	/// </summary>
	public class PowerPointImportDocument : OfficeImportDocument, PelvoLin.ProcessModeler.Common.BackgroundProgress.IProgressJob
	{
		/// <summary>
		/// Der Dateiname des importierten Dokuments.
		/// </summary>
		private string fileName;
		
		/// <summary>
		/// Das Icon.
		/// </summary>
		private readonly Icon icon;

		/// <summary>
		/// Fenster sichtbar/unsichtbar.
		/// </summary>
		private readonly bool silent;

		/// <summary>
		/// Job erfolgreich beendet?
		/// </summary>
		private readonly bool successful = true;
	

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="fileName">Die OfficeDatei.</param>
		/// <param name="isVisio2007">
		/// Legt fest, ob das neue Visio-File als Visio 2007 
		/// File oder als File einer frueher Version gehandhabt
		/// wird.
		/// </param>
		/// <param name="icon">Das Icon.</param>
		/// <param name="silent">Fenster sichtbar/unsichtbar.</param>
		public PowerPointImportDocument(bool isVisio2007, string fileName, Icon icon, bool silent): base(isVisio2007)
		{
			this.fileName = fileName;
			this.icon = icon;
			this.silent = silent;
		}

		/// <summary>
		/// Import starten.
		/// </summary>
		public void RunJob(PelvoLin.ProcessModeler.Common.BackgroundProgress.AdvancedProgessForm progressForm)
		{
			DoImport(progressForm);
		}


		/// <summary>
		/// Legt fest ob das ForMotify eigene Busy-Image
		/// durch Fortschrittsinformationen ersetzt wird.
		/// </summary>
		public bool ReportsProgress
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Job erfolgreich beendet?
		/// </summary>
		public bool Successful
		{
			get
			{
				return this.successful;
			}
		}


		/// <summary>
		/// Import starten.
		/// </summary>
		/// <returns>Dateiname.</returns>
		public string Import()
		{
			Common.BackgroundProgress.AdvancedProgessForm form =
				new Common.BackgroundProgress.AdvancedProgessForm(
				this, 
				string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.import"), OfficeInterfaceResourceHelper.Instance.GetStringValue("import.powerpoint")),
				string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.open.document"), OfficeInterfaceResourceHelper.Instance.GetStringValue("import.powerpoint"), fileName),
				IsVisio2007);

			form.ShowDialog();
			form.Dispose();
			// After the dialog closes this is the new drawing file name, or null if the import
			// failed.
			return fileName;
		}


		/// <summary>
		/// Konvertiert das Powerpoint-Dokument in ein neues Visio-Dokument.
		/// </summary>
		/// <param name="progress">Der Progresform.</param>
		public void DoImport(Common.BackgroundProgress.AdvancedProgessForm progress)
		{
			progress.SetProgress();
			// Cancelling is reported as an exception; this one, before the try, goes to the progress
			// form, which logs it, so fileName is nulled here as the catch block below does.
			if(progress.UserCanceled)
			{
				fileName = null;
				throw new Exception(progress.CancelText);
			}

			// Das Powerpoint Object
			Interop.PowerPoint.Application powerPointApplication = null;
			// Das PowerPoint File
			Interop.PowerPoint.Presentation powerPointPresentation = null;

			try 
			{
				// Powerpoint Objekt erzeugen
				powerPointApplication = new Interop.PowerPoint.Application();
				progress.SetProgress();
				
				// PowerPoint Datei öffnen, in der die Shapes sind.
				powerPointPresentation = powerPointApplication.Presentations.Open(fileName, Office.MsoTriState.msoFalse, Office.MsoTriState.msoFalse, Office.MsoTriState.msoFalse);
				
				progress.SetProgress();
				if(progress.UserCanceled)
					throw new Exception(progress.CancelText);

				// When not silent, this dialog is closed here so that the per-slide shape dialogs
				// can be shown instead.
				if ( !silent )
				{
					progress.Close();
				}

				progress.SetProgress();
				
				// Alle Seiten durchlaufen
				foreach ( Interop.PowerPoint.Slide powerPointSlide in powerPointPresentation.Slides)
				{
					
					progress.SetProgress();
					if(progress.UserCanceled)
						throw new Exception(progress.CancelText);

					// Each page loads its shapes in its own constructor, which may throw
					// ImportCanceledException and stop the loop.
					AddOfficeImportPage(new PowerPointImportPage(powerPointSlide, powerPointPresentation.PageSetup, icon, silent));

					progress.SetProgress();
				}

				// From here on fileName holds the drawing file, no longer the source presentation.
				fileName = VisioFileName(this.fileName);

				// Visio-Datei erzeugen und Shapes hinzufuegen.
				CreateVisioDocument(fileName,  icon, progress.Text, silent, progress);
			} 
			catch(Exception ex)
			{
				// A null fileName tells the caller of Import that nothing was created.
				fileName = null;

				// The error goes to a message box when the progress form is no longer visible, for
				// example after it was closed above.
				if(!progress.Visible)
					MessageBox.Show(ex.ToString());
				else
					progress.ShowMessage(ex.ToString(), String.Empty);

				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.Log(ex);
			}
			finally
			{
				// PowerPoint is always closed, even after cancelling or an error; either argument
				// may still be null.
				PowerPointHelper.CloseApplication(powerPointApplication, powerPointPresentation);
			}
		}
	}
}
