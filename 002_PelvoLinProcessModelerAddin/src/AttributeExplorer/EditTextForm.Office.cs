using System;
using System.IO;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Util;

using Word = Interop.Word;
using Excel = Interop.Excel;
using PowerPoint = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	/// <summary>
	/// Editing of the documentation in the Office programs: a new related Word document or Excel
	/// workbook (from a template), and the Edit button, which opens the rich text or the current
	/// related document in its program. Closing the document there hands it back to the form
	/// (the DocumentBeforeClose / WorkbookBeforeClose / PresentationClose handlers).
	/// </summary>
	public partial class EditTextForm
	{
		/// <summary>
		/// Opens Word with a new document based on the template (or the normal template) and
		/// connects to the closing of the document.
		/// </summary>
		private void CreateNewWordDocument(string wordTemplate)
		{
			try
			{
				// Only one Office document can be edited at a time.
				if (wordDocument != null || excelWorkbook != null || powerPointPresentation != null)
				{
					return;
				}

				UpdateVisibilityOfButtons(false);
				string template = (wordTemplate != null && File.Exists(wordTemplate)) ? wordTemplate : null;
				wordDocument = template != null
					? OfficeHelper.Instance.CreateNewWordDocument(template, true)
					: OfficeHelper.Instance.CreateNewWordDocument();
				if (wordDocument == null)
				{
					UpdateVisibilityOfButtons(true);
					MessageBox.Show(((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.install.wordnotinstalled"),
						((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}

				wordApplication = wordDocument.Application;
				wordApplication.Visible = true;
				wordApplication.DocumentBeforeClose += new Word.ApplicationEvents2_DocumentBeforeCloseEventHandler(WordApplication_DocumentBeforeClose);
			}
			catch
			{
				wordDocument = null;
				wordApplication = null;
				UpdateVisibilityOfButtons(true);
			}
		}

		/// <summary>
		/// Opens Excel with a new workbook based on the template (or an empty one) and connects to
		/// the closing of the workbook.
		/// </summary>
		private void CreateNewExcelWorkbook(string excelTemplate)
		{
			try
			{
				if (wordDocument != null || excelWorkbook != null || powerPointPresentation != null)
				{
					return;
				}

				UpdateVisibilityOfButtons(false);
				string template = (excelTemplate != null && File.Exists(excelTemplate)) ? excelTemplate : null;
				excelWorkbook = OfficeHelper.Instance.CreateNewExcelDocument(template);
				if (excelWorkbook == null)
				{
					UpdateVisibilityOfButtons(true);
					MessageBox.Show(((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.install.excelnotinstalled"),
						((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}

				excelApplication = excelWorkbook.Application;
				excelApplication.Visible = true;
				excelApplication.WorkbookBeforeClose += new Excel.AppEvents_WorkbookBeforeCloseEventHandler(ExcelApplication_WorkbookBeforeClose);
			}
			catch
			{
				excelWorkbook = null;
				excelApplication = null;
				UpdateVisibilityOfButtons(true);
			}
		}

		/// <summary>
		/// Edit: the rich text goes to Word (and comes back when Word closes it), the current
		/// related document opens in its program.
		/// </summary>
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			if (wordDocument != null || excelWorkbook != null || powerPointPresentation != null)
			{
				return;
			}

			try
			{
				if (tabControlDoc.SelectedTab == tabPageRTF)
				{
					EditRichTextInWord();
				}
				else if (tabControlDoc.SelectedTab == tabPageRelatedDoc && relDocEditControl.CurrentRelatedDocument != null)
				{
					EditRelatedDocument(relDocEditControl.CurrentRelatedDocument);
				}
			}
			catch (Exception ex)
			{
				wordDocument = null;
				wordApplication = null;
				excelWorkbook = null;
				excelApplication = null;
				powerPointPresentation = null;
				powerPointApplication = null;
				UpdateVisibilityOfButtons(true);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		private void EditRichTextInWord()
		{
			string rtfFile = FileManagement.GetTemporaryFile("Documentation.rtf", true);
			File.WriteAllText(rtfFile, richTextBoxExtended1.RTF);

			UpdateVisibilityOfButtons(false);
			wordDocument = OfficeHelper.Instance.OpenWordDocument(rtfFile);
			if (wordDocument == null)
			{
				UpdateVisibilityOfButtons(true);
				return;
			}
			wordApplication = wordDocument.Application;
			wordApplication.Visible = true;
			wordApplication.DocumentBeforeClose += new Word.ApplicationEvents2_DocumentBeforeCloseEventHandler(RTF_DocumentBeforeClose);
		}

		private void EditRelatedDocument(RelatedDocumentDO relatedDocument)
		{
			string file = relatedDocument.TemporaryFilename;
			if (file == null || !File.Exists(file))
			{
				return;
			}

			UpdateVisibilityOfButtons(false);
			if (RelatedDocumentHelper.IsWordDocument(relatedDocument.Filename))
			{
				wordDocument = OfficeHelper.Instance.OpenWordDocument(file);
				if (wordDocument != null)
				{
					wordApplication = wordDocument.Application;
					wordApplication.Visible = true;
					wordApplication.DocumentBeforeClose += new Word.ApplicationEvents2_DocumentBeforeCloseEventHandler(WordApplication_DocumentBeforeClose);
					return;
				}
			}
			else if (RelatedDocumentHelper.IsExcelDocument(relatedDocument.Filename))
			{
				excelWorkbook = OfficeHelper.Instance.OpenExcelDocument(file);
				if (excelWorkbook != null)
				{
					excelApplication = excelWorkbook.Application;
					excelApplication.Visible = true;
					excelApplication.WorkbookBeforeClose += new Excel.AppEvents_WorkbookBeforeCloseEventHandler(ExcelApplication_WorkbookBeforeClose);
					return;
				}
			}
			else if (RelatedDocumentHelper.IsPowerPointDocument(relatedDocument.Filename))
			{
				powerPointPresentation = OfficeHelper.Instance.OpenPowerPointDocument(file);
				if (powerPointPresentation != null)
				{
					powerPointApplication = powerPointPresentation.Application;
					System.Runtime.InteropServices.ComTypes.IConnectionPointContainer container =
						powerPointApplication as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
					if (container != null)
					{
						Guid guid = typeof(PowerPoint.EApplication).GUID;
						container.FindConnectionPoint(ref guid, out m_oConnectionPoint);
						m_oConnectionPoint.Advise(this, out m_Cookie);
					}
					return;
				}
			}
			UpdateVisibilityOfButtons(true);
		}
	}
}
