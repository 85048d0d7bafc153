/*
 * Imports a PowerPoint text box as a shape whose master is the miscellaneous TextBox type. All
 * other shape and text data is handled by PowerPointImportShape through the base constructor.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	using Office = Microsoft.Office.Core;

	/// <summary>
	/// Summary description for PowerPointImportTextBox.
	/// </summary>
	public class PowerPointImportTextBox : PowerPointImportShape
	{
		public PowerPointImportTextBox(Interop.PowerPoint.Shape powerPointShape,
			Interop.PowerPoint.TextFrame powerPointTextFrame,
			PowerPointImportPage powerPointImportPage)
			: base(powerPointShape, powerPointTextFrame, powerPointImportPage)
		{
		}

		public override OfficeImportMasterId OfficeImportMasterId
		{
			get
			{
				return new OfficeImportMiscShapeType(VisioMasterRegistry.MiscShapeType.TextBox);
			}
		}
	}
}
