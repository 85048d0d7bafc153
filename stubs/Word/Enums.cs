// Stand-in for the enumerations of Word's object model (Microsoft.Office.Interop.Word) that the
// add-in uses; the numbers are Word's own.
namespace Interop.Word
{
	public enum WdUnits
	{
		wdCharacter = 1,
		wdWord = 2,
		wdSentence = 3,
		wdParagraph = 4,
		wdLine = 5,
		wdStory = 6
	}

	public enum WdColor
	{
		wdColorAutomatic = -16777216,
		wdColorBlack = 0,
		wdColorGray30 = 11776947,
		wdColorWhite = 16777215
	}

	/// <summary>
	/// Word defines further story types, for footnotes, headers and the like, while only the main
	/// story is listed here.
	/// </summary>
	public enum WdStoryType
	{
		wdMainTextStory = 1
	}

	public enum WdPasteDataType
	{
		wdPasteOLEObject = 0,
		wdPasteRTF = 1,
		wdPasteText = 2,
		wdPasteMetafilePicture = 3,
		wdPasteBitmap = 4,
		wdPasteDeviceIndependentBitmap = 5,
		wdPasteEnhancedMetafile = 9
	}

	public enum WdOutlineLevel
	{
		wdOutlineLevel1 = 1,
		wdOutlineLevel2 = 2,
		wdOutlineLevel3 = 3,
		wdOutlineLevel4 = 4,
		wdOutlineLevel5 = 5,
		wdOutlineLevel6 = 6,
		wdOutlineLevel7 = 7,
		wdOutlineLevel8 = 8,
		wdOutlineLevel9 = 9,
		wdOutlineLevelBodyText = 10
	}

	public enum WdListType
	{
		wdListNoNumbering = 0,
		wdListBullet = 2,
		wdListSimpleNumbering = 3
	}

	public enum WdLineStyle
	{
		wdLineStyleNone = 0,
		wdLineStyleSingle = 1
	}

	public enum WdAutoFitBehavior
	{
		wdAutoFitFixed = 0,
		wdAutoFitContent = 1,
		wdAutoFitWindow = 2
	}

	public delegate void ApplicationEvents2_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
}
