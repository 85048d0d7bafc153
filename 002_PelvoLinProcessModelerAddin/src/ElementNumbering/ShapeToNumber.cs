using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using System.Drawing;
using System.Drawing.Design;
using Microsoft.Office.Interop.Visio;
using Color = System.Drawing.Color;

namespace PelvoLin.ProcessModeler.Addin.ElementNumbering
{
	/// <summary>
	/// Sorts shapes into numbering order by a single key built from the pin position; the key is
	/// only set once Shape is assigned, so unset instances keep -1 and sort first.
	/// </summary>
	public class ShapeToNumber : IComparable 
	{
		//private
		private Shape shape;
		private BPMNElement element;
		private bool force;
		private bool xBeforeY = true; 
		private double pos = -1;
		private string oldNumber = "";
		private string newNumber = "";
		private string format="";
		private Color numberingColor = Color.White;

		public ShapeToNumber(ElementNumberingHelper.NumberingOrder order)
		{
			// Any order other than LeftToRight gives row-first sorting.
			xBeforeY =(order == ElementNumberingHelper.NumberingOrder.LeftToRight);
		}

		public ShapeToNumber(){}

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			// Throws if obj is not a ShapeToNumber; equal keys return 0, so their relative order
			// after sorting is unspecified.
			ShapeToNumber shape1 = (ShapeToNumber)obj;
			if (pos > shape1.pos) 
				return +1;
			else if(pos < shape1.pos)
				return -1;
			else return 0;
		}

		#endregion


		//public
		public Shape Shape
		{
			get{return shape;}
			set
			{ 
				shape = value;

				// Read the order before assigning Shape: xBeforeY is consulted here, so changing
				// it afterwards leaves pos stale.
				double x = shape.Cells["PinX"].get_Result(VisUnitCodes.visMillimeters);
                double y = shape.Cells["PinY"].get_Result(VisUnitCodes.visMillimeters);

				//since y position is reversed (as x always points from left to right - this is a visio issue not visual studio).
				//we will make some calculation to make all y position in a positive form.
				//85 because visio page size in mm is ampler 90*90 we calculate the y position depending on 85 mm.
				//this y calculation represent the distance of y from the top of the visio page.
				y = 85 - y;

				//the leading coordinate is multiplied by 10000 to make sure that variations of the other one will not affect the order.	
				if (xBeforeY)
				{
					//this position is far enough to ensure that the result won't be affected by any variation on the value of
					//y from 0 to 85 mm which is the maximum plan size in visio.
					pos = x * 10000 + y;
				}
				else
				{
					// Row-first key, e.g. y=20, x=35 gives 200035, so every shape higher on the
					// page sorts before any shape lower down.
					pos = y * 10000 + x;
				}			
			}
		}
		public BPMNElement Element
		{
			get{ return this.element;}
			set{ element=value;}
		}
		public bool Force
		{
			get{return this.force;}
			set{ this.force=value;}
		}
		public string OldNumber
		{
			get{return this.oldNumber;}
			set{ this.oldNumber=value;}
		}

		public string NewNumber
		{
			get{return this.newNumber;}
			set{ this.newNumber=value;}
		}
		public Color NumberingColor
		{
			get{return this.numberingColor;}
			set{ this.numberingColor=value;}
		}
		public string Format
		{
			get{return this.format;}
			set{ this.format=value;}
		}

	}
}
