using Office = Microsoft.Office.Core;
using Interop.PowerPoint;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	/// <summary>
	/// Import-Implementierung eines PowerPoint-TextFrames.
	/// </summary>
	public class PowerPointImportTextFrame: IOfficeImportTextFrame
	{
		private PowerPointImportText powerPointImportText;
		private ImportVerticalAlignment vAlign;
		private ImportHorizontalAlignment hAlign;
		private Office.MsoTextOrientation textOrientation;
		private float marginTop;
		private float marginLeft;
		private float marginBottom;
		private float marginRight;

		/// <summary>
		/// Der Konstuktor.
		/// </summary>
		/// <param name="powerPointTextFrame">Der PowerPointTextframe.</param>
		public PowerPointImportTextFrame(Interop.PowerPoint.TextFrame powerPointTextFrame)
		{
			// HasText decides both whether a text wrapper exists and whether alignment is read;
			// without text, OfficeImportText stays null and both alignments fall back to their
			// defaults.
			bool hasText = powerPointTextFrame.HasText == Office.MsoTriState.msoTrue;
			if ( hasText ) 
			{
				powerPointImportText = new PowerPointImportText(powerPointTextFrame.TextRange);
			}
			// Any failure while reading alignment, orientation or margins is swallowed, so the
			// fields keep whatever was set before the throw; margins then stay 0 and alignments
			// keep their default enum value.
			try
			{
				vAlign = GetVerticalAlignment(powerPointTextFrame, hasText);
				hAlign = GetHorizontalAlignment(powerPointTextFrame, hasText);
				textOrientation = powerPointTextFrame.Orientation;
				marginTop = powerPointTextFrame.MarginTop;
				marginLeft = powerPointTextFrame.MarginLeft;
				marginBottom = powerPointTextFrame.MarginBottom;
				marginRight = powerPointTextFrame.MarginRight;
			}
			catch 
			{}
		}

		/// <summary>
		/// Die OfficeImportText, welche ein einzelner Text repräsentieren.
		/// </summary>
		public IOfficeImportText OfficeImportText
		{
			get
			{
				return powerPointImportText;
			}
		}


		/// <summary>
		/// Löscht den Text.
		/// </summary>
		public void ResetText()
		{
			// Does nothing when the frame had no text, because then no text wrapper was created.
			if ( powerPointImportText != null ) 
			{
				powerPointImportText.Text = string.Empty;
			}
		}


		/// <summary>
		/// Die vertikale Ausrichtung des Textes.
		/// </summary>
		public ImportVerticalAlignment VerticalAlignment
		{
			get
			{
				return vAlign;
			}
		}


		/// <summary>
		/// Die vertikale Ausrichtung des Textes.
		/// </summary>
		private static ImportVerticalAlignment GetVerticalAlignment(TextFrame powerPointTextFrame, bool hasText)
		{
			if ( hasText ) 
			{
				// Both baseline anchors fold into the matching top or bottom value; any other
				// anchor falls through to Middle.
				switch (powerPointTextFrame.VerticalAnchor)
				{
					case Office.MsoVerticalAnchor.msoAnchorTop:
					case Office.MsoVerticalAnchor.msoAnchorTopBaseline:
					return ImportVerticalAlignment.Top;
					case Office.MsoVerticalAnchor.msoAnchorMiddle:
					return ImportVerticalAlignment.Middle;
					case Office.MsoVerticalAnchor.msoAnchorBottomBaseLine:
					case Office.MsoVerticalAnchor.msoAnchorBottom:
					return ImportVerticalAlignment.Bottom;
				}
			}
			// Middle is the default for frames without text and for anchors not listed above.
			return ImportVerticalAlignment.Middle;
		}


		/// <summary>
		/// Die horizontale Ausrichtung des Textes.
		/// </summary>
		private static ImportHorizontalAlignment GetHorizontalAlignment(TextFrame powerPointTextFrame, bool hasText)
		{
			if ( hasText ) 
			{
				// Only the alignment reported for the whole text range is used, so mixed paragraph
				// alignments map to whatever single value PowerPoint returns here.
				Interop.PowerPoint.PpParagraphAlignment align = powerPointTextFrame.TextRange.ParagraphFormat.Alignment;
				switch ( align )
				{
					case Interop.PowerPoint.PpParagraphAlignment.ppAlignLeft:
					return ImportHorizontalAlignment.Left;
					case Interop.PowerPoint.PpParagraphAlignment.ppAlignCenter:
					return ImportHorizontalAlignment.Center;
					case Interop.PowerPoint.PpParagraphAlignment.ppAlignRight:
					return ImportHorizontalAlignment.Right;
					case Interop.PowerPoint.PpParagraphAlignment.ppAlignJustify:
					return ImportHorizontalAlignment.Justify;
					case Interop.PowerPoint.PpParagraphAlignment.ppAlignDistribute:
					return ImportHorizontalAlignment.Distributed;
				}
			}
			// Center is the default for frames without text and for any alignment not listed, such
			// as a mixed value.
			return ImportHorizontalAlignment.Center;
		}


		/// <summary>
		/// Die horizontale Ausrichtung des Textes.
		/// </summary>
		public ImportHorizontalAlignment HorizontalAlignment
		{
			get
			{
				return hAlign;
			}
		}


		/// <summary>
		/// Oberer Rand der TextBox.
		/// </summary>
		public float MarginTop
		{
			get
			{
				return marginTop;
			}
		}


		/// <summary>
		/// Linker Rand der TextBox.
		/// </summary>
		public float MarginLeft
		{
			get
			{
				return marginLeft;
			}
		}


		/// <summary>
		/// Unterer Rand der TextBox.
		/// </summary>
		public float MarginBottom
		{
			get
			{
				return marginBottom;
			}
		}


		/// <summary>
		/// Rechter Rand der TextBox.
		/// </summary>
		public float MarginRight
		{
			get
			{
				return marginRight;
			}
		}


		/// <summary>
		/// Die diagonal Ausrichtung des Textes.
		/// </summary>
		public Office.MsoTextOrientation TextOrientation
		{
			get
			{
				return textOrientation;
			}
		}
	}
}
