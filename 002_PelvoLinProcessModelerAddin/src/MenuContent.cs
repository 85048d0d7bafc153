/*
 * Lays out a grid of small bordered panels and uses it to pick a table size with the mouse.
 * Hovering a panel highlights it and every panel above and to its left, and the label below the
 * grid shows the columns x rows. Releasing the mouse on a panel stores that size and raises the
 * control's Click, so Click handlers read it from LastSize. Highlights are cleared when the
 * control becomes visible or the pointer moves past the grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin
{
	public partial class MenuContent : UserControl
	{
		int spacing = 16;
		int xCount = 9;
		int yCount = 6;
		int xSize = 15;
		int ySize = 15;

		Size lastClickedSize = new Size();

		public MenuContent()
		{
			InitializeComponent();
			// Panels are added column by column, 16 px apart, so each 15 px panel leaves a 1 px
			// gap; stepY restarts at 0 for each column.
			for(int i=0; i<xCount; i++)
			{
				for(int j=0; j<yCount; j++)
				{
					Panel p = new Panel();
					p.Size = new Size(xSize, ySize);
					p.Location = new Point(stepX, stepY);
					p.BorderStyle = BorderStyle.FixedSingle;
					p.MouseMove += new MouseEventHandler(OnMouseMove);
					p.MouseUp += new MouseEventHandler(OnMouseUp);
					this.Controls.Add(p);
					stepY = stepY + spacing;
				}
				stepY = 0;
				stepX = stepX + spacing;
			}
			this.Size = new Size(xCount * spacing, yCount * spacing + labelMouse.Height);
			labelMouse.Location = new Point(0, yCount * spacing);
		}

		void OnMouseUp(object sender, MouseEventArgs e)
		{
			Panel p = (Panel)sender;
			// Stored before Click is raised so that handlers see the new LastSize.
			lastClickedSize = GetTableSize(p.Location);
			EventArgs args = new EventArgs();
			this.OnClick(args);

		}

		public Size LastSize
		{
			get
			{
				return lastClickedSize;
			}
		}

		void OnVisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				foreach (Control c in this.Controls)
				{
					c.BackColor = SystemColors.Control;
				}
			}
		}

		void OnMouseOverContol(object sender, MouseEventArgs e)
		{
			if (e.X > (xCount * spacing) || e.Y > (yCount * spacing))
			{
				foreach (Control c in this.Controls)
				{
					c.BackColor = SystemColors.Control;
				}
			}
		}

		void OnMouseMove(object sender, MouseEventArgs e)
		{
			Panel p = (Panel)sender;
			Point pLocal = p.Location;
			foreach (Control c in this.Controls)
			{
				Point pSecond = c.Location;
				if (pSecond.X <= pLocal.X && pSecond.Y <= pLocal.Y)
				{
					c.BackColor = Color.LightBlue;
				}
				else
				{
					c.BackColor = SystemColors.Control;
				}
			}
			p.BackColor = Color.LightBlue;
			labelMouse.Text = "Table: " + GetTableSize(p.Location).Width + " x " + GetTableSize(p.Location).Height;
		}

		Size GetTableSize(Point p)
		{
			// Turns a panel location back into a 1-based column and row count, e.g. (32, 16) gives
			// 32/16+1 = 3 by 16/16+1 = 2.
			return new Size((int)Math.Round((double)p.X / (double)spacing) + 1, (int)Math.Round((double)p.Y / (double)spacing) + 1);
		}
	}
}
