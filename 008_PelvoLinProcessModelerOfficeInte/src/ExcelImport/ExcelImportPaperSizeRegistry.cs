/*
 * Maps Excel XlPaperSize values to paper dimensions in millimetres and hands them out through one
 * shared, lazily created instance, rotated for landscape sheets. The private constructor fills a
 * Hashtable once. Inch-based formats are converted through MakeFromInch and metric ones are stored
 * as given, so every stored SizeF is in millimetres, with width and height in the order listed.
 * GetPaperSizeMm reads PaperSize and Orientation from an Excel PageSetup and swaps width and
 * height for landscape. For any paper size not in the table it answers ImportConstants.NoPageSize
 * in both dimensions.
 */
using System;
using System.Collections;
using System.Drawing;
using Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	/// <summary>
	/// Summary description for ExcelImportPaperSizeRegistry.
	/// </summary>
	public class ExcelImportPaperSizeRegistry
	{
		/// <summary>
		/// Created on the first read of Instance and kept for the life of the process, so the table
		/// is built only once.
		/// </summary>
		private static ExcelImportPaperSizeRegistry instance = null;
		/// <summary>
		/// Keys are boxed XlPaperSize values and values are SizeF in millimetres. Hashtable.Add
		/// throws ArgumentException on a key already present, so each paper size may be registered
		/// only once.
		/// </summary>
		private Hashtable paperSizeRegistry = new Hashtable();

		private ExcelImportPaperSizeRegistry()
		{
			//Standardeinträge
			paperSizeRegistry.Add(XlPaperSize.xlPaper10x14, MakeFromInch(10,     14));   
			paperSizeRegistry.Add(XlPaperSize.xlPaper11x17, MakeFromInch(11,     17));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperA3, MakeFromMm(297,   420));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperA4, MakeFromMm(210,   297));   
			// Several Excel sizes share the same dimensions, such as A4 and A4Small, or Letter,
			// LetterSmall and Note. Their keys differ, so Add accepts them.
			paperSizeRegistry.Add(XlPaperSize.xlPaperA4Small, MakeFromMm(210,   297));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperA5, MakeFromMm(148,   210));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperB4, MakeFromMm(250,   354));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperB5, MakeFromMm(182,   257));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelope10, MakeFromInch(4.125f, 9.5f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelope11, MakeFromInch(4.5f,  10.375f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelope12, MakeFromInch(4.5f,  11));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelope14, MakeFromInch(5,    11.5f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelope9, MakeFromInch(3.875f,  8.875f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeB4, MakeFromMm(250,    353));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeB5, MakeFromMm(176,    250));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeB6, MakeFromMm(176,    125));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeC3, MakeFromMm(324,    458));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeC4, MakeFromMm(229,    324));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeC5, MakeFromMm(162,    229));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeC6, MakeFromMm(114,    162));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeC65, MakeFromMm(114,    229));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeDL, MakeFromMm(110,    220));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeItaly, MakeFromMm(110,    230));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopeMonarch, MakeFromInch(3.875f,  7.5f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperEnvelopePersonal, MakeFromInch(3.625f,    6.5f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperExecutive, MakeFromInch(7.5f,    10.5f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperFanfoldLegalGerman, MakeFromInch(8.5f,   13));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperFanfoldStdGerman, MakeFromInch(8.5f,   13));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperFanfoldUS, MakeFromInch(14.875f, 11));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperFolio, MakeFromInch(8.5f,   13));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperLedger, MakeFromInch(17,    11));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperLegal, MakeFromInch(8.5f,   14));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperLetter, MakeFromInch(8.5f, 11));
			paperSizeRegistry.Add(XlPaperSize.xlPaperLetterSmall, MakeFromInch(8.5f, 11));
			paperSizeRegistry.Add(XlPaperSize.xlPaperNote, MakeFromInch(8.5f, 11));
			paperSizeRegistry.Add(XlPaperSize.xlPaperQuarto,  MakeFromMm(215, 275));
			paperSizeRegistry.Add(XlPaperSize.xlPaperStatement, MakeFromInch(5.5f,   8.5f));   
			paperSizeRegistry.Add(XlPaperSize.xlPaperTabloid, MakeFromInch(11,  17));
		}

		public static ExcelImportPaperSizeRegistry Instance
		{
			get
			{
				// The first access builds the registry, and later accesses return the same object.
				if(instance == null)
				{
					instance = new ExcelImportPaperSizeRegistry();
				}
				return instance;
			}
		}

		/// <summary>
		/// Liefert die Papiergröße in mm aus dem PageSetup in Abhängigkeit der Papierausrichtung.
		/// Wird die Größe aus irgendeinem Grund nicht gefunden, dann wird eine 0/0 Größe zurückgegeben.
		/// </summary>
		/// <param name="excelPageSetup">Das Excel PageSetup</param>
		/// <returns>Die Papiergröße in mm</returns>
		public SizeF GetPaperSizeMm(PageSetup excelPageSetup)
		{
			// The lookup uses the enum value from the PageSetup. Sizes Excel offers but this table
			// lacks fall through to the NoPageSize branch.
			if(paperSizeRegistry.Contains(excelPageSetup.PaperSize))
			{
				SizeF size = (SizeF)paperSizeRegistry[excelPageSetup.PaperSize];
				// Only xlLandscape swaps the stored pair: A4, stored as 210 x 297, comes back as
				// 297 x 210. Every other orientation returns the stored size unchanged.
				if(excelPageSetup.Orientation == XlPageOrientation.xlLandscape)
				{
					return new SizeF(size.Height, size.Width);
				}
				else
				{
					// Default ist xlPortrait
					return size;
				}
			}
			else
			{
				return new SizeF(ImportConstants.NoPageSize, ImportConstants.NoPageSize);
			}
		}

		/// <summary>
		/// Metric sizes need no conversion; the helper keeps the table entries uniform with
		/// MakeFromInch.
		/// </summary>
		private static SizeF MakeFromMm(float widthMm, float heightMm)
		{
			return new SizeF(widthMm, heightMm);
		}

		/// <summary>
		/// Scales both sides by ImportConstants.MmPerInch, so Letter, given as 8.5 x 11, is stored
		/// as 8.5 and 11 times that factor.
		/// </summary>
		private static SizeF MakeFromInch(float widthInch, float heightInch)
		{
			return new SizeF(widthInch*ImportConstants.MmPerInch, heightInch*ImportConstants.MmPerInch);
		}
	}
}
