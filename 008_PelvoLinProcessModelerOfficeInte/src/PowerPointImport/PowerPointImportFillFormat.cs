/*
 * Holds a snapshot of a PowerPoint fill: its type, foreground and background colours as Office RGB
 * integers, and its transparency. All four values are read once in the constructor, so later reads
 * do not call PowerPoint.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	using System;
	using Office = Microsoft.Office.Core;

	/// <summary>
	/// Summary description for PowerPointImportFillFormat.
	/// </summary>
	public class PowerPointImportFillFormat : IOfficeImportFillFormat
	{
		private Office.MsoFillType fillType;
		private int foreColor;
		private int backColor;
		private float transparency;

		public PowerPointImportFillFormat(Interop.PowerPoint.FillFormat powerPointFillFormat)
		{
			fillType = powerPointFillFormat.Type;
			foreColor = powerPointFillFormat.ForeColor.RGB;
			backColor = powerPointFillFormat.BackColor.RGB;
			transparency = powerPointFillFormat.Transparency;
		}

		public Office.MsoFillType FillType
		{
			get
			{
				return fillType;
			}
		}

		public int ForeColor
		{
			get
			{
				return foreColor;
			}
		}

		public int BackColor
		{
			get
			{
				return backColor;
			}
		}

		public float Transparency
		{
			get
			{
				return transparency;
			}
		}
	}
}
