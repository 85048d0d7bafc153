/*
 * An image cell that accepts a drop at all times. It draws a white background, marks a drop target
 * with a light gray bar down its left edge, and frames a cell that has data in black when selected
 * or in light gray otherwise. The bounds, passed by reference, are shrunk through each step. For a
 * cell at x=0, y=0 and 100 by 50, both branches leave x=4, y=4 and 96 by 42. Data then narrows
 * this to x=6, width 92 before the frame and the inner white area are drawn.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	//////////////////////////////////////////////////////////////////////////////////////////
	// SheetsImageCell
	
	public class SheetsImageCell : ImageCell, ISerializable
	{
		public SheetsImageCell(int column, int row, DataGrid dataGrid)
			: base(column, row, dataGrid) 
		{
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(SheetsImageCell));
		}

		public override bool CanDrop
		{
			get { return true ; }
		}

		protected override void DrawBackground(Graphics g, ref Rectangle bounds)
		{
			// Draw differently in the selected and deselected states.
			Brush backgroundBrush = System.Drawing.Brushes.White ;
			Brush selectedBackgroundBrush = System.Drawing.Brushes.Black;
			Brush dropTargetBrush = System.Drawing.Brushes.LightGray;
			Brush selectedPageBackgroundBrush = System.Drawing.Brushes.LightGray;

			g.FillRectangle(backgroundBrush, bounds) ;

      
			if (this.DropTarget)
			{
				// The gray fill covers the full width minus four pixels top and bottom. The
				// inflate and offset below move the left edge right by four pixels and keep the
				// right edge in place, so only a four-pixel gray bar stays visible on the left.
				bounds.Inflate(0, -4);
				g.FillRectangle(dropTargetBrush, bounds);
				bounds.Inflate(-2, 0);
				bounds.Offset(2, 0);
				g.FillRectangle(backgroundBrush, bounds);
			}
			else
			{
				// This gives the same rectangle as the drop-target branch without drawing the bar,
				// so data is laid out alike in both states.
				bounds.Inflate(-2, -4);
				bounds.Offset(2, 0);
			}

			if (this.HasData)
			{
				// A cell with data shows the selection as a black frame. An unselected cell with
				// data still gets a light gray frame.
				bounds.Inflate(-2, 0);
				g.FillRectangle(this.Selected ? selectedBackgroundBrush : selectedPageBackgroundBrush, bounds) ;
				// Calculate the background rectangle, which is the entire cell minus a border.
				bounds.Inflate(-1, -1);
				g.FillRectangle(backgroundBrush, bounds);
				bounds.Inflate(-1, -1);
			}
		}
	}
}
