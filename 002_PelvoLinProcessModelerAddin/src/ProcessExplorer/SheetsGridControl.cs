using System;
using System.Collections;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	/// <summary>
	/// All sheets (pages) of the document in one row, in the order of their page tabs. Dropping a
	/// sheet on another moves it to that place in the order.
	/// </summary>
	public class SheetsGridControl : ImageDataGridControl
	{
		private PMDrawing pmDrawing;

		public void CreateTable(PMDrawing pmDrawing)
		{
			Cursor.Current = Cursors.WaitCursor;

			this.pmDrawing = pmDrawing;
			ArrayList pages = GetPagesInTabOrder(pmDrawing);
			if (pages.Count > 0)
			{
				InitTable(pages.Count, 1);
				for (int column = 0; column < pages.Count; column++)
				{
					SetPage(column, 0, (PMPage)pages[column]);
				}
			}
			else
			{
				DeleteTable();
			}

			Cursor.Current = Cursors.Default;
		}

		private static ArrayList GetPagesInTabOrder(PMDrawing pmDrawing)
		{
			ArrayList pages = new ArrayList();
			if (pmDrawing != null)
			{
				foreach (PMPage pmPage in pmDrawing.PMPages)
				{
					if (pmPage.Page != null)
					{
						pages.Add(pmPage);
					}
				}
			}
			pages.Sort(new PageIndexComparer());
			return pages;
		}

		protected override void ExecuteDrop(ImageCell sourceImageCell, ImageCell targetImageCell)
		{
			if (sourceImageCell == null || !sourceImageCell.HasData || targetImageCell == null || sourceImageCell == targetImageCell)
			{
				return;
			}

			// Page tabs count from 1.
			sourceImageCell.Data.SetVisioPageIndex((short)(targetImageCell.Column + 1));
			CreateTable(pmDrawing);
			SelectImageCell(targetImageCell.Column, 0);
		}

		protected override DataGridLineStyle GetDataGridLineStyle()
		{
			// The sheet cells draw their own frames.
			return DataGridLineStyle.None;
		}

		private class PageIndexComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((Visio.IVPage)((PMPage)x).Page).Index.CompareTo(((Visio.IVPage)((PMPage)y).Page).Index);
			}
		}
	}
}
