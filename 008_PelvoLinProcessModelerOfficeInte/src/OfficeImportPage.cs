using System;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Logger;
using Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
	/// <summary>
	/// Einlesen von Zeichnungsseiten.
	/// </summary>
	public abstract class OfficeImportPage
	{
		private string name;
		private double width;
		private double height;
		private double leftMargin;
		private double topMargin;
		private double rightMargin;
		private double bottomMargin;

		/// <summary>
		/// Holds the shapes in insertion order until SortZOrder is called.
		/// </summary>
		private ArrayList officeImportShapes = new ArrayList();

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="name">Der Name der Seite.</param>
		/// <param name="width">Die Zeichnungsbreite.</param>
		/// <param name="height">Die Zeichnungshöhe.</param>
		/// <param name="leftMargin">Der lincker Rand.</param>
		/// <param name="topMargin">Der obere Rand.</param>
		/// <param name="rightMargin">Der rechte Rand.</param>
		/// <param name="bottomMargin">Der untere Rand.</param>
		public OfficeImportPage(string name, double width, double height, double leftMargin,double topMargin,double rightMargin,double bottomMargin)
		{
			this.name = name;
			this.width = width;
			this.height = height;
			this.leftMargin = leftMargin;
			this.topMargin = topMargin;
			this.rightMargin = rightMargin;
			this.bottomMargin = bottomMargin;
		}


		/// <summary>
		/// Der Name der Seite.
		/// </summary>
		public string Name
		{
			get 
			{
				return name;
			}
		}


		/// <summary>
		/// Die Höhe der Seite.
		/// </summary>
		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}


		/// <summary>
		/// Die Breite der Seite.
		/// </summary>
		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		/// <summary>
		/// Der linker Rand.
		/// </summary>
		public double LeftMargin
		{
			get
			{
				return leftMargin;
			}
		}

		/// <summary>
		/// Der obere Rand.
		/// </summary>
		public double TopMargin
		{
			get
			{
				return topMargin;
			}
		}

		/// <summary>
		/// Der rechter Rand.
		/// </summary>
		public double RightMargin
		{
			get
			{
				return rightMargin;
			}
		}

		/// <summary>
		/// Der untere Rand.
		/// </summary>
		public double BottomMargin
		{
			get
			{
				return bottomMargin;
			}
		}

		/// <summary>
		/// Fügt ein OfficeImportShape zu Liste hinzu.
		/// </summary>
		/// <param name="officeImportShape">Das OfficeImportShape, welches hinzugefügt werden soll.</param>
		protected void AddOfficeImportShape(IOfficeImportShape officeImportShape)
		{
			officeImportShapes.Add(officeImportShape);
		}


		/// <summary>
		/// Die OfficeImportShapes.
		/// </summary>
		public ICollection OfficeImportShapes
		{
			get
			{
				return officeImportShapes;
			}
		}


		/// <summary>
		/// Die OfficeImportShapes werden aufsteigend nach
		/// ihrer Position im ZOrder sortiert.
		/// </summary>
		public void SortZOrder()
		{
			// ArrayList.Sort is not stable, so shapes with equal z-order positions may swap
			// places.
			officeImportShapes.Sort( new ZOrderComparer() );
		}

		
#region Private Helper classes
		/// <summary>
		/// Vergleicht zwei OfficeImportShapes nach ihrer Position im ZOrder.
		/// </summary>
		private class ZOrderComparer: IComparer
		{
			public int Compare(object x, object y)
			{
				// Anything that is not an import shape compares as equal, which leaves its place
				// in the sort undefined.
				if ( x is IOfficeImportShape && y is IOfficeImportShape )
				{
					int xPos=((IOfficeImportShape) x).ZOrderPosition;
					int yPos=((IOfficeImportShape) y).ZOrderPosition;
					// Ascending order puts the lowest z-order position, the backmost shape, first,
					// so it can be drawn before the shapes in front of it.
					return xPos.CompareTo(yPos);
				}
				return 0;
			}
		}
#endregion
	}
}
