using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
	/// <summary>
	/// Base Class für Office Imports.
	/// </summary>
	public abstract class OfficeImportDocument
	{
		/// <summary>
		/// Hilfklasse zur Umwandlung von Shapes aus einem
		/// Office-Dokument in ein Visio-Dokument.
		/// </summary>
		private OfficeToVisio officeToVisio;

		/// <summary>
		/// Legt fest, ob das neue Visio-File als Visio 2007 
		/// File oder als File einer frueher Version gehandhabt
		/// wird.
		/// </summary>
		private readonly bool isVisio2007 = false;

		/// <summary>
		/// Alle ImportPages.
		/// </summary>
		private readonly ArrayList officeImportPages = new ArrayList();


		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="isVisio2007">
		/// Legt fest, ob das neue Visio-File als Visio 2007 
		/// File oder als File einer frueher Version gehandhabt
		/// wird.
		/// </param>
		public OfficeImportDocument(bool isVisio2007)
		{
			this.isVisio2007 = isVisio2007;
		}


		/// <summary>
		/// Legt fest, ob das neue Visio-File als Visio 2007 
		/// File oder als File einer frueher Version gehandhabt
		/// wird.
		/// </summary>
		public bool IsVisio2007
		{
			get
			{
				return this.isVisio2007;
			}
		}


		/// <summary>
		/// Alle importierenden ImportPages.
		/// </summary>
		public ICollection OfficeImportPages
		{
			get
			{
				return officeImportPages;
			}
		}
		

		/// <summary>
		/// Fügt ein OfficeImportPage zu Liste hinzu.
		/// </summary>
		/// <param name="officeImportPage">Das OfficeImportPage, welches hinzugefügt werden soll.</param>
		protected void AddOfficeImportPage(OfficeImportPage officeImportPage)
		{
			officeImportPages.Add(officeImportPage);
		}

		
		/// <summary>
		/// Konvertiert die Shapes der Office-Datei in Zeichnungsformen
		/// des Visio-Dokuments.
		/// </summary>
		/// <param name="visioFileName">Der Dateiname des Visio-Dokuments.</param>
		/// <param name="icon">Icon des Canceldialog.</param>
		/// <param name="progressCaption">Überschrift des Canceldialog.</param>
		protected void CreateVisioDocument(string visioFileName, Icon icon, string progressCaption)
		{
			CreateVisioDocument(visioFileName, icon, progressCaption, false);
		}


		/// <summary>
		/// Konvertiert die importierten Shapes in Zeichnungsformen
		/// des Visio-Dokuments.
		/// </summary>
		/// <param name="visioFileName">Der Dateiname des Visio-Dokuments.</param>
		/// <param name="icon">Icon des Canceldialog.</param>
		/// <param name="progressCaption">Überschrift des Canceldialog.</param>
		/// <param name="silent">Interface sichtbar/unsichtbar?</param>
		protected void CreateVisioDocument(string visioFileName, Icon icon, string progressCaption, bool silent)
		{
			// The converter reads the pages from this document, so all pages must be added before
			// this call.
			officeToVisio = new OfficeToVisio(visioFileName, this, icon, silent);

			PelvoLin.ProcessModeler.Common.BackgroundProgress.AdvancedProgessForm form =
				new PelvoLin.ProcessModeler.Common.BackgroundProgress.AdvancedProgessForm(officeToVisio, progressCaption, isVisio2007);

			// This overload opens its own modal progress dialog, while the overload that takes a
			// form runs the job on a dialog that is already open.
			form.ShowDialog();
			form.Dispose();
		}


		/// <summary>
		/// Konvertiert die importierten Shapes in Zeichnungsformen
		/// des Visio-Dokuments.
		/// Nutzt ein bereits geoeffneter Form.
		/// </summary>
		/// <param name="visioFileName">Der Dateiname des Visio-Dokuments.</param>
		/// <param name="icon">Icon des Canceldialog.</param>
		/// <param name="progressCaption">Überschrift des Canceldialog.</param>
		/// <param name="silent">Interface sichtbar/unsichtbar?</param>
		/// <param name="progress">Der bereits geoeffnete Form,</param>
		protected void CreateVisioDocument(string visioFileName, Icon icon, string progressCaption, bool silent, PelvoLin.ProcessModeler.Common.BackgroundProgress.AdvancedProgessForm progress)
		{
			officeToVisio = new OfficeToVisio(visioFileName, this, icon, silent);

			officeToVisio.RunJob
				(
				progress
				);
		}


		/// <summary>
		/// Ermittel des Name fuer ein Visio-Dokument.
		/// </summary>
		/// <param name="officeFileName">Name des Office-Dokuments.</param>
		/// <returns>Der Dateiname des Visio-Dokuments.</returns>
		protected static string VisioFileName(string officeFileName)
		{
			// Throws if the file name contains no dot, because LastIndexOf then returns -1.
			string officeFile = officeFileName.Substring( 0, officeFileName.LastIndexOf('.') );
			
			int count = 1;
			string id = string.Empty;

			// The first free name wins: "a.ppt" gives "a.vsd", then "a1.vsd", "a2.vsd" and so on.
			while ( File.Exists(officeFile + id + ".vsd") )
			{
				id = count.ToString();
				count++;
			}
			// Choosing a free name and creating the file are separate steps, so another process
			// could take the name in between.
			return officeFile + id + ".vsd";
		}
	}
}
