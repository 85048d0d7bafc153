using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
    /// <summary>
    /// Comparer class used for SortTreeView
    /// </summary>
    public class NodeSorter : IComparer
    {
        #region IComparer implementation
        /// <summary>
        /// Sort all Directories first (they are above all Files)
        /// </summary>
        /// <param name="x">object to compare</param>
        /// <param name="y">object to compare against</param>
        /// <returns>result of comparison</returns>
        public int Compare(object x, object y)
        {
            // Folders sort by name among themselves and always above any file node.
            if (x is DirectoryNode && y is DirectoryNode)
            {
                return string.Compare(((DirectoryNode)x).Text, ((DirectoryNode)y).Text);
            }
            else if (x is DirectoryNode && y is FileNode)
            {
                return -1;
            }
            else if (x is FileNode && y is DirectoryNode)
            {
                return 1;
            }
            else
            {
                // Anything that is not a directory node is cast to FileNode here, so the tree must
                // hold only these two node types or the cast throws.
                return string.Compare(((FileNode)x).Text, ((FileNode)y).Text);
            }
        }
        #endregion
    }
}
