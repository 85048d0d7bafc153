/*
 * Wraps one PowerPoint shape for the import. The constructor reads the name, autoshape type,
 * geometry, connection site count, rotation and z-order from the COM object and builds text, fill
 * and line wrappers. After that, only DataObject goes back to the COM shape. Make picks a subclass
 * from the shape type. The geometry getters convert Office units to millimetres, and X and Y give
 * the shape centre on the page with Y measured up from the bottom edge, using the owning page's
 * height and margins.
 */
using System;
using System.Windows.Forms;

using Office = Microsoft.Office.Core;
using PowerPoint = Interop.PowerPoint;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	public abstract class PowerPointImportShape : IOfficeImportShape
	{
		private PowerPoint.Shape powerPointShape;
		private PowerPointImportPage powerPointImportPage;

		private string name;
		private OfficeImportAutoShapeType officeImportAutoShapeType;
		private double left;
		private double top;
		private double width;
		private double height;
		private int connectionSiteCount;
		private float rotation;
		private int zOrderPosition;

		private PowerPointImportTextFrame powerPointImportTextFrame;
		private PowerPointImportFillFormat powerPointImportFillFormat;
		private PowerPointImportLineFormat powerPointImportLineFormat;

		/// <summary>
		/// Constructs a new PowerPointImportShape instance.
		/// </summary>
		public PowerPointImportShape(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage)
		{
			this.powerPointShape = powerPointShape;
			this.powerPointImportPage = powerPointImportPage;

			name = powerPointShape.Name;
			// Created for every shape, connectors and lines included; subclasses can override the
			// virtual OfficeImportMasterId to return a different kind of id.
			officeImportAutoShapeType = new OfficeImportAutoShapeType(powerPointShape.AutoShapeType);
			left = powerPointShape.Left;
			top = powerPointShape.Top;
			width = powerPointShape.Width;
			height = powerPointShape.Height;
			connectionSiteCount = powerPointShape.ConnectionSiteCount;
			rotation = powerPointShape.Rotation;
			zOrderPosition = powerPointShape.ZOrderPosition;

			powerPointImportTextFrame = new PowerPointImportTextFrame(powerPointTextFrame);

			PowerPoint.FillFormat powerPointFillFormat = powerPointShape.Fill;

			try
			{
				// When the fill is not visible the wrapper stays null, and OfficeImportFillFormat
				// then returns null; callers must allow for that.
				if (powerPointFillFormat.Visible == Office.MsoTriState.msoTrue)
				{
					powerPointImportFillFormat = new PowerPointImportFillFormat(powerPointFillFormat);
				}
			}
			catch(ArgumentException)
			{
				// PowerPoint does not provide a way to tell if the
				// fill format is available or not, so instead we have
				// to check the Visible property and it throws an ArgumentException
				// if the fill format is not there (default)
			}

			PowerPoint.LineFormat powerPointLineFormat = powerPointShape.Line;

			try
			{
				// Same as the fill: a line that is not visible leaves OfficeImportLineFormat null.
				if (powerPointLineFormat.Visible == Office.MsoTriState.msoTrue)
				{
					powerPointImportLineFormat = new PowerPointImportLineFormat(powerPointLineFormat);
				}
			}
			catch(ArgumentException)
			{
				// PowerPoint does not provide a way to tell if the
				// line format is available or not, so instead we have
				// to check the Visible property and it throws an ArgumentException
				// if the line format is not there (default)
			}
		}

		#region Static methods

		/// <summary>
		/// An msoAutoShape whose Connector flag is msoTrue becomes a connector subclass, any other
		/// autoshape an autoshape subclass. Any type without its own case, for example msoPicture,
		/// falls to PowerPointImportAnyShape, so this never returns null.
		/// </summary>
		public static PowerPointImportShape Make(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage)
		{
			PowerPointImportShape powerPointImportShape;

			switch(powerPointShape.Type)
			{
				case Office.MsoShapeType.msoAutoShape:
				{
					if (powerPointShape.Connector == Office.MsoTriState.msoTrue)
					{
						powerPointImportShape = new PowerPointImportConnectorShape
							(powerPointShape, powerPointTextFrame, powerPointImportPage);
					}
					else
					{
						powerPointImportShape = new PowerPointImportAutoShape
							(powerPointShape, powerPointTextFrame, powerPointImportPage);
					}

					break;
				}

				case Office.MsoShapeType.msoLine:
				{
					powerPointImportShape = new PowerPointImportLine
						(powerPointShape, powerPointTextFrame, powerPointImportPage);

					break;
				}

				case Office.MsoShapeType.msoTextBox:
				{
					powerPointImportShape = new PowerPointImportTextBox
						(powerPointShape, powerPointTextFrame, powerPointImportPage);

					break;
				}

				default:
				{
					powerPointImportShape = new PowerPointImportAnyShape
						(powerPointShape, powerPointTextFrame, powerPointImportPage);

					break;
				}
			}

			return powerPointImportShape;
		}

		/// <summary>
		/// True for exactly the three types that Make handles with their own case; Make still wraps
		/// the other types through its default branch.
		/// </summary>
		public static bool IsKnownShape(Office.MsoShapeType shapeType)
		{
			switch(shapeType)
			{
				case Office.MsoShapeType.msoAutoShape:
				case Office.MsoShapeType.msoLine:
				case Office.MsoShapeType.msoTextBox:
				{
					return true;
				}

				default:
				{
					return false;
				}
			}
		}

		#endregion

		#region Protected methods

		protected PowerPointImportPage PowerPointImportPage
		{
			get
			{
				return powerPointImportPage;
			}
		}

		#endregion

		#region Public interface

		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Copies the shape to the system clipboard, which replaces what the user had there, and
		/// returns what the clipboard then holds. On any exception it shows the error and returns
		/// null.
		/// </summary>
		public IDataObject DataObject
		{
			get
			{
				try
				{
					powerPointShape.Copy();

					return Clipboard.GetDataObject();
				}
				catch(Exception e)
				{
					MessageBox.Show(e.ToString());
				}

				return null;
			}
		}

		public virtual OfficeImportMasterId OfficeImportMasterId
		{
			get
			{
				return officeImportAutoShapeType;
			}
		}

		public double X
		{
			get
			{
				// Centre X: a shape with left 100 and width 40 has its centre at 120 Office units,
				// which is converted to mm and then shifted right by the page's left margin.
				return ImportConstants.OfficeUnit2mm(left + width / 2.0) + PowerPointImportPage.LeftMargin;
			}
		}

		public double Y
		{
			get
			{
				// Centre Y from the bottom: with top 100 and height 50 the centre is 125 Office
				// units down; in mm this is subtracted from the page height, and then the top
				// margin is subtracted as well.
				return PowerPointImportPage.Height - ImportConstants.OfficeUnit2mm(top + height / 2.0) - PowerPointImportPage.TopMargin;
			}
		}

		public double Width
		{
			get
			{
				return ImportConstants.OfficeUnit2mm(width);
			}
		}

		public double Height
		{
			get
			{
				return ImportConstants.OfficeUnit2mm(height);
			}
		}

		public int ConnectionSiteCount
		{
			get
			{
				return connectionSiteCount;
			}
		}

		public float Rotation
		{
			get
			{
				// Returned exactly as PowerPoint reported it, without unit conversion.
				return rotation;
			}
		}

		public int ZOrderPosition
		{
			get
			{
				return zOrderPosition;
			}
		}

		public IOfficeImportTextFrame OfficeImportTextFrame
		{
			get
			{
				return powerPointImportTextFrame;
			}
		}

		public IOfficeImportFillFormat OfficeImportFillFormat
		{
			get
			{
				return powerPointImportFillFormat;
			}
		}

		public IOfficeImportLineFormat OfficeImportLineFormat
		{
			get
			{
				return powerPointImportLineFormat;
			}
		}
	
		#endregion
	}
}
