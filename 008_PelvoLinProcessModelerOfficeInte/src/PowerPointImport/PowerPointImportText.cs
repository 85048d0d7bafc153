using Office = Microsoft.Office.Core;
using Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	/// <summary>
	/// Import-Implementierung einer PowerPoint-TextRange.
	/// </summary>
	public class PowerPointImportText : IOfficeImportText
	{
		private Interop.PowerPoint.TextRange powerPointTextRange;
		private string fontName;
		private float fontSize;
		private int color;
		private bool bold;
		private bool italic;
		private bool singleUnderline;
		private bool doubleUnderline;

		/// <summary>
		/// Das Format handelt auf Basis des Internens PowerPoint Format.
		/// </summary>
		/// <param name="powerPointTextRange">Die TextRange.</param>

		public PowerPointImportText(Interop.PowerPoint.TextRange powerPointTextRange)
		{
			this.powerPointTextRange = powerPointTextRange;
			// Font values are copied once at construction; later edits to the range change Text
			// but not these cached values.
			fontName = powerPointTextRange.Font.Name;
			fontSize = powerPointTextRange.Font.Size;
			color = powerPointTextRange.Font.Color.RGB;
			bold  = ( powerPointTextRange.Font.Bold == Office.MsoTriState.msoTrue );
			italic = ( powerPointTextRange.Font.Italic == Office.MsoTriState.msoTrue );
			// Only msoTrue counts as underlined, so a mixed or double underline state reads as
			// false.
			singleUnderline = ( powerPointTextRange.Font.Underline == Office.MsoTriState.msoTrue );
			// Double underline is never detected for PowerPoint text and is always reported as
			// false.
			doubleUnderline = false;
		}

		/// <summary>
		/// Der Text.
		/// </summary>
		public string Text
		{
			get
			{
				// Text reads and writes the live range, so setting it changes the open
				// presentation.
				return powerPointTextRange.Text;
			}
			set
			{
				powerPointTextRange.Text = value;
			}
		}


		/// <summary>
		/// Das PowerPointInterface.
		/// </summary>
		public Interop.PowerPoint.TextRange PowerPointTextRange
		{
			get
			{
				return powerPointTextRange;
			}
		}


		/// <summary>
		/// Der Textfontname.
		/// </summary>
		public string FontName
		{
			get
			{
				return fontName;
			}
		}


		/// <summary>
		/// Die Schriftgröße.
		/// </summary>
		public float FontSize
		{
			get
			{
				return fontSize;
			}
		}


		/// <summary>
		/// Die Textfarbe als RGB.
		/// </summary>
		public int Color
		{
			get
			{
				return color;
			}
		}


		/// <summary>
		/// Bold.
		/// </summary>
		public bool Bold
		{
			get
			{
				return bold;
			}
		}


		/// <summary>
		/// Italic.
		/// </summary>
		public bool Italic
		{
			get
			{
				return italic;
			}
		}


		/// <summary>
		/// Schrift unterstrichen.
		/// </summary>
		public bool SingleUnderline
		{
			get
			{
				return singleUnderline;
			}
		}


		/// <summary>
		/// Schrift doppelt unterstrichen.
		/// </summary>
		public bool DoubleUnderline
		{
			get
			{
				return doubleUnderline;
			}
		}
	}
}
