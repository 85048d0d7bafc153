// Stand-in for the Mso enumerations of the Office type library (Microsoft.Office.Core) that the
// add-in and the Office imports use, with the values of the Office type library.
namespace Microsoft.Office.Core
{
	/// <summary>
	/// Only msoTrue and msoFalse are defined in this stub; the Office enumeration also has
	/// msoCTrue, msoTriStateMixed and msoTriStateToggle.
	/// </summary>
	public enum MsoTriState
	{
		msoTrue = -1,
		msoFalse = 0
	}

	public enum MsoControlType
	{
		msoControlButton = 1,
		msoControlPopup = 10
	}

	public enum MsoButtonState
	{
		msoButtonDown = -1,
		msoButtonUp = 0
	}

	public enum MsoBarPosition
	{
		msoBarTop = 1,
		msoBarPopup = 5,
		msoBarMenuBar = 6
	}

	public enum MsoShapeType
	{
		msoAutoShape = 1,
		msoGroup = 6,
		msoLine = 9,
		msoTextBox = 17
	}

	/// <summary>
	/// This stub holds only part of the Office list of auto shapes, with the Office values, so
	/// other shapes can be given only as cast numbers.
	/// </summary>
	public enum MsoAutoShapeType
	{
		msoShapeRectangle = 1,
		msoShapeParallelogram = 2,
		msoShapeTrapezoid = 3,
		msoShapeDiamond = 4,
		msoShapeRoundedRectangle = 5,
		msoShapeOctagon = 6,
		msoShapeIsoscelesTriangle = 7,
		msoShapeRightTriangle = 8,
		msoShapeOval = 9,
		msoShapeHexagon = 10,
		msoShapeCross = 11,
		msoShapeRegularPentagon = 12,
		msoShapeCan = 13,
		msoShapeCube = 14,
		msoShapeBevel = 15,
		msoShapeFoldedCorner = 16,
		msoShapeFlowchartProcess = 61,
		msoShapeFlowchartAlternateProcess = 62,
		msoShapeFlowchartDecision = 63,
		msoShapeFlowchartData = 64,
		msoShapeFlowchartPredefinedProcess = 65,
		msoShapeFlowchartInternalStorage = 66,
		msoShapeFlowchartDocument = 67,
		msoShapeFlowchartMultidocument = 68,
		msoShapeFlowchartTerminator = 69,
		msoShapeFlowchartPreparation = 70,
		msoShapeFlowchartManualInput = 71,
		msoShapeFlowchartManualOperation = 72,
		msoShapeFlowchartConnector = 73,
		msoShapeFlowchartOffpageConnector = 74,
		msoShapeFlowchartCard = 75,
		msoShapeFlowchartPunchedTape = 76,
		msoShapeFlowchartSummingJunction = 77,
		msoShapeFlowchartOr = 78,
		msoShapeFlowchartCollate = 79,
		msoShapeFlowchartSort = 80,
		msoShapeFlowchartExtract = 81,
		msoShapeFlowchartMerge = 82,
		msoShapeFlowchartStoredData = 83,
		msoShapeFlowchartDelay = 84,
		msoShapeFlowchartSequentialAccessStorage = 85,
		msoShapeFlowchartMagneticDisk = 86,
		msoShapeFlowchartDirectAccessStorage = 87,
		msoShapeFlowchartDisplay = 88
	}

	public enum MsoTextOrientation
	{
		msoTextOrientationHorizontal = 1,
		msoTextOrientationUpward = 2,
		msoTextOrientationDownward = 3,
		msoTextOrientationVerticalFarEast = 4
	}

	public enum MsoArrowheadStyle
	{
		msoArrowheadNone = 1,
		msoArrowheadTriangle = 2,
		msoArrowheadOpen = 3,
		msoArrowheadStealth = 4,
		msoArrowheadDiamond = 5,
		msoArrowheadOval = 6
	}

	public enum MsoArrowheadWidth
	{
		msoArrowheadNarrow = 1,
		msoArrowheadWidthMedium = 2,
		msoArrowheadWide = 3
	}

	public enum MsoArrowheadLength
	{
		msoArrowheadShort = 1,
		msoArrowheadLengthMedium = 2,
		msoArrowheadLong = 3
	}

	public enum MsoLineDashStyle
	{
		msoLineSolid = 1,
		msoLineSquareDot = 2,
		msoLineRoundDot = 3,
		msoLineDash = 4,
		msoLineDashDot = 5,
		msoLineDashDotDot = 6,
		msoLineLongDash = 7,
		msoLineLongDashDot = 8
	}

	public enum MsoConnectorType
	{
		msoConnectorStraight = 1,
		msoConnectorElbow = 2,
		msoConnectorCurve = 3
	}

	public enum MsoFillType
	{
		msoFillSolid = 1
	}

	public enum MsoVerticalAnchor
	{
		msoAnchorTop = 1,
		msoAnchorTopBaseline = 2,
		msoAnchorMiddle = 3,
		msoAnchorBottom = 4,
		msoAnchorBottomBaseLine = 5
	}
}
