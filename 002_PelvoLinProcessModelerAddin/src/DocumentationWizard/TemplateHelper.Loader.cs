using System.Threading;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard
{
	/// <summary>
	/// The loader part of the TemplateHelper: opens the queued templates in the wizard's Word
	/// and closes the template in hand.
	/// </summary>
	public partial class TemplateHelper
	{
		/// <summary>
		/// Opens a template (an empty path gives a blank document) as the pattern work document,
		/// hidden, and starts the readout of its patterns. Runs on the loader timer's thread.
		/// </summary>
		/// <param name="path">The template file, or empty for a new blank document</param>
		private void LoadDocument(string path)
		{
			loading = true;
			try
			{
				if (wordApp == null)
				{
					wordApp = OfficeHelper.Instance.CreateWordApplication(false);
					if (wordApp == null)
					{
						return;
					}
					wordApp.DocumentBeforeClose += new Interop.Word.ApplicationEvents2_DocumentBeforeCloseEventHandler(WordDocumentBeforeClose);
				}

				if (patternWorkDocument != null)
				{
					object dontsave = false;
					object missing = System.Reflection.Missing.Value;
					patternWorkDocument.Saved = true;
					patternWorkDocument.Close(ref dontsave, ref missing, ref missing);
					patternWorkDocument = null;
				}

				if (path == string.Empty)
				{
					patternWorkDocument = OfficeHelper.Instance.CreateNewWordDocument(string.Empty, false, wordApp);
				}
				else
				{
					patternWorkDocument = OfficeHelper.Instance.OpenWordDocument(path, wordApp);
					lastOpenedPath = path;
				}

				if (patternWorkDocument != null)
				{
					PMLogger.Instance.Log("Template wizard opened " + (path == string.Empty ? "a blank document" : path));
					DocumentOpen(patternWorkDocument);
				}
			}
			finally
			{
				loading = false;
			}

			if (patternWorkDocument != null && !patternReadWorker.IsBusy)
			{
				GetPatterns();
			}
		}

		/// <summary>
		/// Waits until the readout of the patterns that follows the template just queued through
		/// SetDocument has ended, at most as long as the readout itself, so that LastPatterns
		/// holds that template's patterns. The readout's events reach their handlers as before.
		/// </summary>
		public void WaitForPatterns()
		{
			ManualResetEvent read = new ManualResetEvent(false);
			PatternReadoutFinishedEvent finished = delegate { read.Set(); };
			OnPatternReadoutFinished += finished;
			try
			{
				read.WaitOne(TIMEOUT_VALUE * 1000);
			}
			finally
			{
				OnPatternReadoutFinished -= finished;
			}
		}

		/// <summary>
		/// A template closed in Word by the user is queued to be opened again.
		/// </summary>
		private void WordDocumentBeforeClose(Interop.Word.Document doc, ref bool cancel)
		{
			if (!quit && !closedByUser && doc == patternWorkDocument)
			{
				patternWorkDocument = null;
				DocumentClose();
			}
		}

		/// <summary>
		/// Closes the template in hand without saving it (the wizard saves through SaveChanges
		/// before), so its file is free for others; Word stays running.
		/// </summary>
		public void CloseActiveDocument()
		{
			closedByUser = true;
			try
			{
				if (patternWorkDocument != null)
				{
					object dontsave = false;
					object missing = System.Reflection.Missing.Value;
					Interop.Word.Document doc = patternWorkDocument;
					patternWorkDocument = null;
					doc.Saved = true;
					doc.Close(ref dontsave, ref missing, ref missing);
					VisibilityChanged(false);
				}
			}
			catch (System.Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
			}
		}
	}
}
