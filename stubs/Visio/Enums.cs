// Stand-in for the Vis* enumerations of the Visio type library (Microsoft.Office.Interop.Visio)
// that the add-in uses, with the type library's values: the add-in also passes several of them as
// plain numbers (section, row and cell indices, unit codes).
namespace Microsoft.Office.Interop.Visio
{
	public enum VisSectionIndices
	{
		visSectionObject = 1,
		visSectionCharacter = 3,
		visSectionParagraph = 4,
		visSectionScratch = 6,
		visSectionConnectionPts = 7,
		visSectionFirstComponent = 10,
		visSectionLastComponent = 239,
		visSectionAction = 240,
		visSectionUser = 242,
		visSectionProp = 243,
		visSectionHyperlink = 244
	}

	public enum VisRowIndices
	{
		visRowLast = -2,
		visRowFirst = 0,
		visRowCharacter = 0,
		visRowParagraph = 0,
		visRowXFormOut = 1,
		visRowLine = 2,
		visRowFill = 3,
		visRowXForm1D = 4,
		visRowPage = 10,
		visRowLock = 15,
		visRowMisc = 17,
		visRowImage = 21,
		visRowShapeLayout = 23
	}

	public enum VisCellIndices
	{
		// transform (visRowXFormOut)
		visXFormPinX = 0,
		visXFormPinY = 1,
		visXFormWidth = 2,
		visXFormHeight = 3,
		visXFormLocPinX = 4,
		visXFormLocPinY = 5,
		visXFormResizeMode = 9,
		// line (visRowLine)
		visLineWeight = 0,
		visLineColor = 1,
		visLinePattern = 2,
		visLineRounding = 3,
		visLineBeginArrow = 5,
		visLineEndArrow = 6,
		visLineColorTrans = 9,
		// fill (visRowFill)
		visFillForegnd = 0,
		visFillBkgnd = 1,
		visFillPattern = 2,
		visFillForegndTrans = 6,
		visFillBkgndTrans = 7,
		// 1-D endpoints (visRowXForm1D)
		vis1DBeginX = 0,
		vis1DBeginY = 1,
		vis1DEndX = 2,
		vis1DEndY = 3,
		// protection (visRowLock)
		visLockWidth = 0,
		visLockHeight = 1,
		visLockTextEdit = 11,
		visLockFormat = 12,
		visLockSelect = 15,
		// page (visRowPage)
		visPageWidth = 0,
		visPageHeight = 1,
		// shape layout (visRowShapeLayout)
		visSLOConFixedCode = 10,
		// image (visRowImage)
		visImageTransparency = 6,
		// character and paragraph rows
		visCharacterFont = 0,
		visCharacterColor = 1,
		visCharacterSize = 7,
		visHorzAlign = 6,
		// geometry and connection point rows
		visX = 0,
		visY = 1,
		visCnnctX = 0,
		visCnnctY = 1,
		visConnectionPtX = 0,
		// shape data rows (visSectionProp)
		visCustPropsValue = 0,
		visCustPropsPrompt = 1,
		visCustPropsLabel = 2,
		visCustPropsFormat = 3,
		visCustPropsSortKey = 4,
		visCustPropsType = 5,
		visCustPropsInvis = 6,
		// user rows (visSectionUser)
		visUserValue = 0,
		// layer rows (visSectionLayer)
		visLayerVisible = 4,
		visLayerPrint = 5,
		visLayerLock = 7
	}

	public enum VisRowTags
	{
		visTagDefault = 0,
		visTagComponent = 137,
		visTagMoveTo = 138,
		visTagLineTo = 139,
		visTagArcTo = 140,
		visTagEllipse = 143
	}

	public enum VisUnitCodes
	{
		visNumber = 32,
		visPoints = 50,
		visCentimeters = 69,
		visMillimeters = 70,
		visUnitsColor = 251,
		visNoCast = 252
	}

	public enum VisGetSetArgs
	{
		visGetFloats = 0,
		visSetFormulas = 1,
		visSetBlastGuards = 2,
		visSetUniversalSyntax = 8
	}

	public enum VisUniqueIDArgs
	{
		visGetAll = 0,
		visGetOrMakeGUID = 1,
		visDeleteGUID = 2
	}

	public enum tagVisUniqueIDArgs
	{
		visGetOrMakeGUID = 1,
		visDeleteGUID = 2
	}

	public enum VisKeyButtonFlags
	{
		visMouseRight = 2
	}

	public enum VisSelectArgs
	{
		visDeselect = 1,
		visSelect = 2,
		visSubSelect = 3,
		visDeselectAll = 256
	}

	public enum VisOpenSaveArgs
	{
		visOpenCopy = 1,
		visSaveAsRO = 1,
		visOpenRO = 2,
		visSaveAsWS = 2,
		visOpenDocked = 4,
		visOpenRW = 32,
		visOpenHidden = 64,
		visOpenMacrosDisabled = 128
	}

	public enum VisSaveAsArgs
	{
		visSaveAsRO = 1,
		visSaveAsWS = 2
	}

	public enum VisSaveAsFlags
	{
		visSaveAsRO = 1,
		visSaveAsWS = 2
	}

	public enum VisCutCopyPasteCodes
	{
		visCopyPasteNormal = 0
	}

	public enum VisExistsFlags
	{
		visExistsAnywhere = 1
	}

	public enum VisFromParts
	{
		visBegin = 9,
		visEnd = 12
	}

	public enum VisToParts
	{
		visWholeShape = 3,
		visConnectionPoint = 100
	}

	public enum VisShapeTypes
	{
		visTypePage = 1,
		visTypeGroup = 2,
		visTypeShape = 3,
		visTypeForeignObject = 4,
		visTypeDoc = 6
	}

	public enum VisDocumentTypes
	{
		visTypeDrawing = 1,
		visTypeStencil = 2,
		visTypeTemplate = 3
	}

	public enum VisMasterTypes
	{
		visTypeMaster = 1,
		visTypeThemeColors = 4,
		visTypeThemeEffects = 5
	}

	public enum VisThemeColors
	{
		visThemeColorsNone = 0
	}

	public enum VisThemeEffects
	{
		visThemeEffectsNone = 0
	}

	public enum VisProtection
	{
		visProtectShapes = 2,
	}

	public enum VisLayerOptions
	{
		visLayerAdd = 0,
	}

	public enum VisArcSweepFlags
	{
		visSWEEP_CCW = 0,
	}

	public enum VisCellVals
	{
		visHorzLeft = 0,
		visHorzCenter = 1,
		visHorzRight = 2,
		visHorzJustify = 3,
		visVertTop = 0,
		visVertMiddle = 1,
		visVertBottom = 2,
		visFillPatternNone = 0,
		visFillPatternStandard = 1,
		visArrowSizeVerySmall = 0,
		visArrowSizeSmall = 1,
		visArrowSizeMedium = 2,
		visArrowSizeLarge = 3,
		visArrowSizeVeryLarge = 4
	}

	public enum VisUICmds
	{
		visCmdFileSave = 1028,
		visCmdFileSaveAs = 1029,
		visCmdHelpTopicSearch = 1308
	}

	public enum VisWinTypes
	{
		visDrawing = 1,
		visAnchorBarAddon = 8
	}

	public enum tagVisWinTypes
	{
		visDrawing = 1,
		visAnchorBarAddon = 8
	}

	public enum tagVisWinSubTypes
	{
		visSubTypePage = 128
	}

	public enum VisWindowStates
	{
		visWSVisible = 0x8000000
	}

	public enum tagVisWindowStates
	{
		visWSDockedRight = 0x200,
		visWSDockedBottom = 0x400,
		visWSAnchorTop = 0x2000,
		visWSAnchorMerged = 0x10000,
		visWSVisible = 0x8000000
	}

	/// <summary>What the pointer snaps to (the add-in combines raw flag values).</summary>
	public enum VisSnapSettings
	{
	}

	/// <summary>The paper size of a drawing (the add-in copies it from drawing to drawing).</summary>
	public enum VisPaperSizes
	{
	}
}
