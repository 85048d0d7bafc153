using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// This class is used to enable sorting of a ListView.
    /// </summary>
	public class ListViewItemSorter : System.Collections.IComparer
	{
		private ListView listView;
		private int sortedColumn;
		private bool sortAscending = true;
        private Hashtable specialSortingColumns = new Hashtable();

		/// <summary>
		/// Is applied for all columns except those which have been added via AddSpecialSortingColumn.
		/// </summary>
		public enum SpecialSorter
		{
			/// <summary>
			/// String and IntegerWithText share the value 0, so a column added as String is sorted
			/// as IntegerWithText, and columns without an entry use String.Compare.
			/// </summary>
			String = 0,  // = also IntegerWithText
			IntegerWithText = 0,
			Date = 1,
			RepositoryExplorerItem = 2,
			SystemNumber = 3
		}

        /// <summary>
        /// Creates a new list view item sorter for the specified list view.
        /// </summary>
        /// <param name="listView">The list view whose items will be sorted by the newly created instance.</param>
		public ListViewItemSorter(ListView listView)
		{
			this.listView = listView;
			// Sorting is None so the control does not apply its own order; the order comes from
			// this comparer through Sort.
			this.listView.Sorting = SortOrder.None; // We handle the sorting ourselfs
			this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
		}

        /// <summary>
        /// Adds a sorting type for a column of the list view.
        /// </summary>
        /// <param name="column">The index of the column</param>
        /// <param name="specialSorter">The type of sorting to apply</param>
		public void AddSpecialSortingColumn(int column, SpecialSorter specialSorter)
		{
			// A repeated call for the same column replaces the earlier sorter.
			this.specialSortingColumns[column] = specialSorter;
		}

        /// <summary>
        /// If the method is called with a new column index, the sorting is done in ascending order.
        /// When it is called with the index that is already sorted, the sorting is done in descending 
        /// order.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The column click event args that hold the index of the column that was clicked.</param>
		public void listView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{

			// If the same column has been sorted, sort descending instead of ascending
			if(e.Column == this.sortedColumn)
			{
				this.sortAscending = !this.sortAscending;
			}
			else // Otherwise sort ascending
			{
				this.sortedColumn = e.Column;
				this.sortAscending = true;
			}
			this.listView.Sort();
		}

        /// <summary>
        /// Compares two ListViewItems or both with null.
        /// </summary>
        /// <param name="x">The first ListViewItem.</param>
        /// <param name="y">The second ListViewItem.</param>
        /// <returns>The result of the sorting.</returns>
		public int Compare(object x, object y)
		{
			// Items that are not ListViewItems, or lack a subitem for the sorted column, compare
			// as equal and keep no defined order.
			if(x is ListViewItem && this.sortedColumn < ((ListViewItem)x).SubItems.Count && y is ListViewItem && this.sortedColumn < ((ListViewItem)y).SubItems.Count && this.sortedColumn >= 0)
			{
				// Descending order is produced by swapping the operands, so every special comparer
				// only needs to handle ascending order.
				if(!this.sortAscending)
				{
					ListViewItem lvitemTemp = (ListViewItem)x;
					x = y;
					y = lvitemTemp;
				}

				string sx = ((ListViewItem)x).SubItems[this.sortedColumn].Text;
				string sy = ((ListViewItem)y).SubItems[this.sortedColumn].Text;

				if(this.specialSortingColumns.ContainsKey(this.sortedColumn))
				{
					if((SpecialSorter)this.specialSortingColumns[this.sortedColumn] == SpecialSorter.IntegerWithText)
					{
						return this.CompareIntegerWithText(sx, sy);
					}
					if((SpecialSorter)this.specialSortingColumns[this.sortedColumn] == SpecialSorter.Date)
					{
						return this.CompareDate(sx, sy);
					}
					if((SpecialSorter)this.specialSortingColumns[this.sortedColumn] == SpecialSorter.RepositoryExplorerItem)
					{
						return this.CompareRepositoryExplorerItem((ListViewItem)x, (ListViewItem)y, sx, sy);
					}
					if((SpecialSorter)this.specialSortingColumns[this.sortedColumn] == SpecialSorter.SystemNumber)
					{
						return this.CompareSystemNumber((ListViewItem)x, (ListViewItem)y);
					}
				}
				// String.Compare uses the current culture.
				return String.Compare(sx, sy);
			}
			return 0;
		}



        private int CompareIntegerWithText(string x, string y)
        {
            try
            {
                // Only the text before the first space is read as the number, so "10 b" sorts
                // after "9 a". Text that does not parse logs an error and falls back to a plain
                // string compare.
                int valueX = Convert.ToInt32(x.Split(" ".ToCharArray())[0]);
                int valueY = Convert.ToInt32(y.Split(" ".ToCharArray())[0]);
                if (valueX == valueY)
                {
                    // Equal numbers are ordered by the whole text.
                    return string.Compare(x, y);
                }
                else if (valueX > valueY)
                {
                    return 1;
                }
                else if (valueX < valueY)
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.DebugLog(e);
            }
            return string.Compare(x, y);
        }

        private int CompareDate(string x, string y)
        {
            try
            {
                // A value that cannot be parsed logs an error and makes the whole pair compare as
                // strings.
                return DateTime.Compare(this.GetDateTime(x), this.GetDateTime(y));
            }
            catch (Exception e)
            {
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.DebugLog(e);
                return string.Compare(x, y); ;
            }
        }

        /// <summary>
        /// Expects day.month.year, optionally followed by a space and hours:minutes:seconds, e.g.
        /// "31.12.2020 14:05:09". A missing or malformed time part is logged and the time counts as
        /// midnight; a malformed date part throws.
        /// </summary>
        private DateTime GetDateTime(string s)
        {
            DateTime dReturnValue = new DateTime();
            string sDate = s.Split(" ".ToCharArray())[0];
            int iYear = Convert.ToInt32(sDate.Split(".".ToCharArray())[2]);
            int iMonth = Convert.ToInt32(sDate.Split(".".ToCharArray())[1]);
            int iDay = Convert.ToInt32(sDate.Split(".".ToCharArray())[0]);
            int iHours = 0;
            int iMinutes = 0;
            int iSeconds = 0;
            try
            {
                string sTime = s.Split(" ".ToCharArray())[1];
                iHours = Convert.ToInt32(sTime.Split(":".ToCharArray())[0]);
                iMinutes = Convert.ToInt32(sTime.Split(":".ToCharArray())[1]);
                iSeconds = Convert.ToInt32(sTime.Split(":".ToCharArray())[2]);
            }
            catch (Exception e)
            {
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.DebugLog(e);
            }
            // Out-of-range parts, such as month 13, throw here.
            dReturnValue = new DateTime(iYear, iMonth, iDay, iHours, iMinutes, iSeconds);
            return dReturnValue;
        }

        /// <summary>
        /// This method returns the order of two ListViewItems of the repository explorer. Folder- and trashitems are always
        /// above document items.
        /// </summary>
        private int CompareRepositoryExplorerItem(ListViewItem x, ListViewItem y, string xString, string yString)
        {
            // Folder and trash items come before documents; any other pair, including a folder
            // with trash, is ordered by text.
            if(x is DocumentItem)
            {
                if(y is FolderItem || y is TrashItem)
                    return 1;
            }
            if(x is FolderItem || x is TrashItem)
            {
                if(y is DocumentItem)
                    return -1;
            }
            return string.Compare(xString, yString);
        }

        /// <summary>
        /// Compares comparable system numbers of SystemNumberItems.
        /// </summary>
        /// <param name="x">the first list view item</param>
        /// <param name="y">the second list view item</param>
        /// <returns>the compare result</returns>
        private int CompareSystemNumber(ListViewItem x, ListViewItem y)
        {
            // If either item is not a SystemNumberItem, the pair compares as equal.
            if (x is SystemNumberItem && y is SystemNumberItem)
            {
                return ((SystemNumberItem)x).ComparableSystemNumber.CompareTo(((SystemNumberItem)y).ComparableSystemNumber);
            }
            return 0;
        }
	}
}
