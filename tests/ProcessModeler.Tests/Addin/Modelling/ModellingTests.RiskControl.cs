// Risks and controls as a user keeps them: the risks of the repository exported to a workbook.
using System;
using System.IO;
using System.Reflection;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using ProcessModeler.Tests.Database;
using Xunit;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		[Fact]
		public void ARiskWhoseDescriptionHoldsASemicolonIsExportedInItsOwnCells()
		{
			// Repository > Risk and Controls > Import of a workbook of one risk, then Export.
			new RepositoryFixture();
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
			string idName = CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risk.id");
			Interop.Excel.Application excel = new Interop.Excel.ApplicationClass();
			Interop.Excel.Workbook book = excel.Workbooks.Add(Interop.Excel.XlWBATemplate.xlWBATWorksheet);
			Interop.Excel.Worksheet sheet = (Interop.Excel.Worksheet)book.Worksheets[1];
			string[,] cells = { { idName, "Description", "Owner" }, { "R-1", "Late; delivery", "Sales" } };
			for (int row = 0; row < 2; row++)
				for (int column = 0; column < 3; column++)
					((Interop.Excel.Range)sheet.Cells[row + 1, column + 1]).Value2 = cells[row, column];
			book.SaveAs(file, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			excel.Quit();
			Assert.True(Answering(null, () => new RiskControlImport(RiskControlData.Type.Risk).ImportRiskControlData(file)));
			File.Delete(file);

			RiskControlExport export = new RiskControlExport(RiskControlData.Type.Risk);
			Answering(null, () => { export.ExportRiskControlData(); return 0; });
			Interop.Excel.Worksheet shown = (Interop.Excel.Worksheet)((Interop.Excel.Workbook)typeof(RiskControlExport).GetField("workbook", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(export)).ActiveSheet;
			Func<int, int, string> cell = (row, column) => Convert.ToString(((Interop.Excel.Range)shown.Cells[row, column]).Value2);
			Assert.Equal(new[] { "R-1", "Late; delivery", "Sales" }, new[] { cell(3, 1), cell(3, 2), cell(3, 3) });
		}
	}
}
