// Risks and controls as a user keeps them: risk shapes in a task, and the risks of the repository
// exported to a workbook.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using ProcessModeler.Tests.Database;
using Xunit;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		/// <summary>
		/// Two repository-backed tests of risks kept with the risk control matrix and with the
		/// workbook import and export. The first test puts a risk shape inside a task, deletes it,
		/// then runs the private WriteMatrix on every element of the model and expects no row
		/// written. The second test builds a one-risk workbook, imports it, exports the risks, and
		/// reads the export's own workbook to find the risk's three values, semicolon included,
		/// each in its own cell.
		/// </summary>
		[Fact]
		public void ARiskShapeDeletedFromItsTaskLeavesTheRiskControlMatrix()
		{
			new RepositoryFixture();
			// The random suffix gives this run a risk id of its own, so the dialog's list box can
			// be matched by its exact text.
			string riskId = "Risk " + Guid.NewGuid().ToString("N");
			new PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl.RiskControl(RiskControlData.Type.Risk).InsertRiskControl(new TRisk(riskId));
			using (Session session = new Session())
			{
				// Behind the gate (as in the matrix export test): a risk shape placed in the task gets the risk.
				Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Ship goods");
				// The add-in leaves the next added shape alone once, so the risk shape dropped
				// into the task stays.
				session.Process.DisableShapeAddedEventHandlerForOneTime();
				Shape risk = task.Drop(VisioDocumentHelper.GetStencil(session.Application.Documents).Masters["Risk"], 0.5, 0.5);
				Answering(dialog => AllControls(dialog).OfType<System.Windows.Forms.ListBox>().Single().SelectedItem = riskId,
					() => { session.Process.RiskControlHelper.ShowEditRiskDialog(risk); return 0; });

				// The user deletes the risk shape: the risk control matrix export writes no row for the task.
				risk.Delete();
				Interop.Excel.Worksheet sheet = (Interop.Excel.Worksheet)new Interop.Excel.ApplicationClass().Workbooks.Add(Interop.Excel.XlWBATemplate.xlWBATWorksheet).Worksheets[1];
				// Each WriteMatrix call takes the next free row and returns the one after its
				// rows; starting at 2, an unchanged 2 means no element wrote a row.
				int next = 2;
				foreach (BPMNElement element in session.Process.Diagram.ElementModel.GetElements())
					next = (int)typeof(RCMExport).GetMethod("WriteMatrix", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { sheet, next, element });
				Assert.Equal(2, next);
			}
		}

		[Fact]
		public void ARiskWhoseDescriptionHoldsASemicolonIsExportedInItsOwnCells()
		{
			// Repository > Risk and Controls > Import of a workbook of one risk, then Export.
			new RepositoryFixture();
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
			// The id column's header is the add-in's resource text for the risk id, not a fixed
			// word.
			string idName = CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risk.id");
			Interop.Excel.Application excel = new Interop.Excel.ApplicationClass();
			Interop.Excel.Workbook book = excel.Workbooks.Add(Interop.Excel.XlWBATemplate.xlWBATWorksheet);
			Interop.Excel.Worksheet sheet = (Interop.Excel.Worksheet)book.Worksheets[1];
			// Row 1 is the header, row 2 the single risk, whose description holds a semicolon.
			string[,] cells = { { idName, "Description", "Owner" }, { "R-1", "Late; delivery", "Sales" } };
			for (int row = 0; row < 2; row++)
				for (int column = 0; column < 3; column++)
					((Interop.Excel.Range)sheet.Cells[row + 1, column + 1]).Value2 = cells[row, column];
			book.SaveAs(file, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			excel.Quit();
			// With no answer given, any dialog the import opens is accepted with OK.
			Assert.True(Answering(null, () => new RiskControlImport(RiskControlData.Type.Risk).ImportRiskControlData(file)));
			File.Delete(file);

			RiskControlExport export = new RiskControlExport(RiskControlData.Type.Risk);
			Answering(null, () => { export.ExportRiskControlData(); return 0; });
			// The export's workbook sits in a private field; its active sheet is what the export
			// wrote.
			Interop.Excel.Worksheet shown = (Interop.Excel.Worksheet)((Interop.Excel.Workbook)typeof(RiskControlExport).GetField("workbook", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(export)).ActiveSheet;
			Func<int, int, string> cell = (row, column) => Convert.ToString(((Interop.Excel.Range)shown.Cells[row, column]).Value2);
			// Row 3 must hold the imported risk, its three values in the header's column order.
			Assert.Equal(new[] { "R-1", "Late; delivery", "Sales" }, new[] { cell(3, 1), cell(3, 2), cell(3, 3) });
		}
	}
}
