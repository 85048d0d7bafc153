// Stand-in for the enumerations of Excel's object model (Microsoft.Office.Interop.Excel) that the
// add-in uses beyond those of 001_InteropExcel; the numbers are Excel's own.
namespace Interop.Excel
{
	public enum XlLineStyle
	{
		xlContinuous = 1,
		xlDash = -4115,
		xlDashDot = 4,
		xlDashDotDot = 5,
		xlDot = -4118,
		xlDouble = -4119,
		xlSlantDashDot = 13,
		xlLineStyleNone = -4142
	}

	public enum XlBorderWeight
	{
		xlHairline = 1,
		xlThin = 2,
		xlMedium = -4138,
		xlThick = 4
	}

	/// <summary>
	/// Only the four outer edges are defined here; Excel's XlBordersIndex also has xlDiagonalDown
	/// (5), xlDiagonalUp (6), xlInsideVertical (11) and xlInsideHorizontal (12).
	/// </summary>
	public enum XlBordersIndex
	{
		xlEdgeLeft = 7,
		xlEdgeTop = 8,
		xlEdgeBottom = 9,
		xlEdgeRight = 10
	}

	public enum XlWBATemplate
	{
		xlWBATWorksheet = -4167
	}

	public enum XlUnderlineStyle
	{
		xlUnderlineStyleNone = -4142,
		xlUnderlineStyleSingle = 2,
		xlUnderlineStyleDouble = -4119,
		xlUnderlineStyleSingleAccounting = 4,
		xlUnderlineStyleDoubleAccounting = 5
	}

	public enum XlHAlign
	{
		xlHAlignGeneral = 1,
		xlHAlignLeft = -4131,
		xlHAlignCenter = -4108,
		xlHAlignRight = -4152,
		xlHAlignJustify = -4130,
		xlHAlignDistributed = -4117
	}

	public enum XlVAlign
	{
		xlVAlignTop = -4160,
		xlVAlignCenter = -4108,
		xlVAlignBottom = -4107,
		xlVAlignJustify = -4130,
		xlVAlignDistributed = -4117
	}

	/// <summary>
	/// Only none and solid are defined; Excel's XlPattern also has gray, grid, stripe and other
	/// patterns.
	/// </summary>
	public enum XlPattern
	{
		xlPatternNone = -4142,
		xlPatternSolid = 1
	}

	public enum XlOrientation
	{
		xlDownward = -4170,
		xlHorizontal = -4128,
		xlUpward = -4171,
		xlVertical = -4166
	}

	public enum XlSaveAsAccessMode
	{
		xlNoChange = 1,
		xlShared = 2,
		xlExclusive = 3
	}

	public enum XlReferenceStyle
	{
		xlA1 = 1,
		xlR1C1 = -4150
	}

	public enum XlFileFormat
	{
		xlExcel8 = 56,
		xlOpenXMLWorkbook = 51
	}

	public enum XlPageOrientation
	{
		xlPortrait = 1,
		xlLandscape = 2
	}

	public enum XlPaperSize
	{
		xlPaperLetter = 1,
		xlPaperLetterSmall = 2,
		xlPaperTabloid = 3,
		xlPaperLedger = 4,
		xlPaperLegal = 5,
		xlPaperStatement = 6,
		xlPaperExecutive = 7,
		xlPaperA3 = 8,
		xlPaperA4 = 9,
		xlPaperA4Small = 10,
		xlPaperA5 = 11,
		xlPaperB4 = 12,
		xlPaperB5 = 13,
		xlPaperFolio = 14,
		xlPaperQuarto = 15,
		xlPaper10x14 = 16,
		xlPaper11x17 = 17,
		xlPaperNote = 18,
		xlPaperEnvelope9 = 19,
		xlPaperEnvelope10 = 20,
		xlPaperEnvelope11 = 21,
		xlPaperEnvelope12 = 22,
		xlPaperEnvelope14 = 23,
		xlPaperEnvelopeDL = 27,
		xlPaperEnvelopeC5 = 28,
		xlPaperEnvelopeC3 = 29,
		xlPaperEnvelopeC4 = 30,
		xlPaperEnvelopeC6 = 31,
		xlPaperEnvelopeC65 = 32,
		xlPaperEnvelopeB4 = 33,
		xlPaperEnvelopeB5 = 34,
		xlPaperEnvelopeB6 = 35,
		xlPaperEnvelopeItaly = 36,
		xlPaperEnvelopeMonarch = 37,
		xlPaperEnvelopePersonal = 38,
		xlPaperFanfoldUS = 39,
		xlPaperFanfoldStdGerman = 40,
		xlPaperFanfoldLegalGerman = 41
	}

	public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
}
