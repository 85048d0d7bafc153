/*
 * An image cell that accepts a drop only while it holds no data. Its background depends on its
 * state: selected cells get a one-pixel black frame, drop targets a two-pixel light gray frame,
 * and others a plain white fill. Each state shrinks the bounds, passed by reference, by two pixels
 * per side, leaving the same inner area for what is drawn next. Serialization records only the
 * cell's type.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;


namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	//////////////////////////////////////////////////////////////////////////////////////////
	// ProcessLevelImageCell

	// ProcessLevelImageCell принимает перенос только в пустую ячейку.
	public class ProcessLevelImageCell : ImageCell, ISerializable
	{
		public ProcessLevelImageCell(int column, int row, DataGrid dataGrid)
			: base(column, row, dataGrid) 
		{
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(ProcessLevelImageCell));
		}

		public override bool CanDrop
		{
			get { return !HasData ; }
		}

		protected override void DrawBackground(Graphics g, ref Rectangle bounds)
		{
			// Draw differently in the selected and deselected states.
			Brush backgroundBrush = System.Drawing.Brushes.White ;
			Brush selectedBackgroundBrush = System.Drawing.Brushes.Black;
			Brush dropTargetBrush = System.Drawing.Brushes.LightGray;

			if (this.Selected)
			{
				// Calculate the background rectangle, which is the entire cell minus a border.
				g.FillRectangle(selectedBackgroundBrush, bounds) ;
				// Both inflate steps together remove two pixels per side: the first leaves a
				// one-pixel black frame, and the second leaves a white margin.
				bounds.Inflate(-1, -1);
				g.FillRectangle(backgroundBrush, bounds) ;
				bounds.Inflate(-1, -1);
			}
			else
			if (this.DropTarget)
			{
				g.FillRectangle(dropTargetBrush, bounds);
				bounds.Inflate(-2, -2);
				g.FillRectangle(backgroundBrush, bounds);
			}
			else
			{
				g.FillRectangle(backgroundBrush, bounds);
				bounds.Inflate(-2, -2);
			}
		}
	}
}
