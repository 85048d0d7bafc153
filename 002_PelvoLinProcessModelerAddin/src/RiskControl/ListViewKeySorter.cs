using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
    /// <summary>
    /// Comparator for keys of a hashtable.
    /// </summary>
    public class ListViewKeySorter : System.Collections.IComparer
    {
        /// <summary>
        /// Compare two integers.
        /// </summary>
        /// <param name="x">first integer</param>
        /// <param name="y">second integer</param>
        /// <returns>1, 0 or -1 depending on first integer is greater, equal or smaller as/to the second.</returns>
        public int Compare(object x, object y)
        {
            // Keys are converted with Convert.ToInt32, so a key that is not numeric throws here;
            // equal values return 0, so the order of duplicates is not fixed.
            if (Convert.ToInt32(x) < Convert.ToInt32(y))
            {
                return -1;
            }
            else if (Convert.ToInt32(x) > Convert.ToInt32(y))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Extracts the keys from a hashtable, sorts and returns
        /// them in a new array list.
        /// </summary>
        /// <param name="values">the hashtable with the keys</param>
        /// <returns>ArrayList with keys from the hashtable, sorted ascending</returns>
        public static ArrayList GetSortedKeys(Hashtable values)
        {
            //  create new ArrayList
            ArrayList keys = new ArrayList();

            //  add all keys to the array list
            foreach (int key in values.Keys)
            {
                // The foreach casts every key to int, so a Hashtable with any non-int key throws
                // an InvalidCastException; an empty table gives an empty list.
                keys.Add(key);
            }

            //  sort the keys
            keys.Sort(new ListViewKeySorter());

            return keys;
        }
    }
}
