using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

using Excel = Interop.Excel;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
	/// <summary>
	/// Risk/control matrix (RCM) of a package: a row for each control of each risk of each
	/// activity (the activities' RCMatrix attributes), with the process level's and the activity's
	/// name, in a new workbook from the RCM template of the preferences. Excel stays open with it.
	/// </summary>
	public static class RCMExport
	{
		private const string ElementRisk = "risk";
		private const string ElementControl = "control";
		private const string AttributeId = "id";

		public static void Export(ImplementationPackage implementationPackage, bool exportRepositoryReferences)
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
			{
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The manager loads the diagrams that the package's diagrams refer to in the repository.
				new EmptyImplementationManager(implementationPackage,
					exportRepositoryReferences ? new Repository.Util.RepositoryReferenceLoader() : null);

				Excel.Workbook workbook = OfficeHelper.Instance.CreateNewExcelDocument(GetTemplatePath());
				if (workbook == null)
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.install.excelnotinstalled"),
						CoreResourceHelper.Instance.GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}

				Excel.Worksheet sheet = (Excel.Worksheet)workbook.Worksheets[1];
				string[] headers = {
					CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.rcm.processlevel"),
					CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.rcm.activity"),
					CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risk"),
					CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.control") };
				for (int column = 0; column < headers.Length; column++)
				{
					((Excel.Range)sheet.Cells[1, column + 1]).Value2 = headers[column];
				}

				int row = 2;
				foreach (BPMNDiagram diagram in implementationPackage.Diagrams)
				{
					foreach (BPMNElement element in diagram.ElementModel.GetElements())
					{
						row = WriteMatrix(sheet, row, element);
					}
				}

				workbook.Application.Visible = true;
			}
			catch (Exception e)
			{
				PMLogger.Instance.Log(e);
				ExceptionUtil.Instance.ShowException(e);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// The rows of one activity: one per control of a risk, one for a risk without control.
		/// </summary>
		private static int WriteMatrix(Excel.Worksheet sheet, int row, BPMNElement element)
		{
			SystemDefinedAttribute matrix = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.RCMatrix);
			string xml = matrix != null && matrix.Value != null ? matrix.Value.ToString() : string.Empty;
			if (xml.Trim().Length == 0)
			{
				return row;
			}

			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			string processLevel = element.IsInsideSubProcess() ? element.GetContainingSubProcess().DisplayText : string.Empty;
			foreach (XmlElement risk in document.GetElementsByTagName(ElementRisk))
			{
				XmlNodeList controls = risk.GetElementsByTagName(ElementControl);
				int rows = Math.Max(1, controls.Count);
				for (int i = 0; i < rows; i++)
				{
					((Excel.Range)sheet.Cells[row, 1]).Value2 = processLevel;
					((Excel.Range)sheet.Cells[row, 2]).Value2 = element.DisplayText;
					((Excel.Range)sheet.Cells[row, 3]).Value2 = risk.GetAttribute(AttributeId);
					((Excel.Range)sheet.Cells[row, 4]).Value2 = i < controls.Count ? ((XmlElement)controls[i]).GetAttribute(AttributeId) : string.Empty;
					row++;
				}
			}
			return row;
		}

		/// <summary>
		/// The RCM template of the preferences (a file of the repository is fetched first); a
		/// relative path is taken in the installation folder. Null where there is none.
		/// </summary>
		private static string GetTemplatePath()
		{
			FileReference reference = Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlRCMTemplateFile);
			string template = reference.IsRepositoryReference ? reference.GetTemporaryRepositoryFile() : reference.FileSystemRef;
			if (template == null || template.Length == 0)
			{
				return null;
			}
			if (!File.Exists(template))
			{
				template = VisioDocumentHelper.GetInstallPath().TrimEnd('\\') + @"\" + template.TrimStart('\\');
			}
			return File.Exists(template) ? template : null;
		}
	}
}
