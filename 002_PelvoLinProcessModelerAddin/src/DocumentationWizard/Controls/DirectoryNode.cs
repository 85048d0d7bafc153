/*
 * Wraps a file-system directory as a tree node. The constructor puts the directory name in Text
 * and its full path in Tag, and the root flag picks both the icon and the NodeType.
 * IsCustomTemplateNode combines the text and the path to tell whether the folder is the custom
 * template folder under the application data templates path.
 */
using System.Windows.Forms;
using System.IO;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
    /// <summary>
    /// Class for nodes of type directory, used for TemplatesControl and SortTreeView
    /// </summary>
    public class DirectoryNode : TreeNode
    {
        #region Fields
        private readonly bool isRootNode = false;
        private readonly TemplatesControl.TreeType nodeType;
        #endregion

        #region Constructor
        public DirectoryNode(FileSystemInfo info, bool rootNode)
        {
            isRootNode = rootNode;

            Text = info.Name;
            // DirectoryPath casts Tag back to string, so any code that replaces Tag, as
            // FileNode.Move does, must store the full path as a string.
            Tag = info.FullName;

            // One flag sets the image, the selected image and nodeType together, so IsRootNode and
            // NodeType always agree.
            if (rootNode)
            {
                ImageIndex = (int)ImageTypes.RootFolder;
                SelectedImageIndex = (int)ImageTypes.RootFolder;
                nodeType = TemplatesControl.TreeType.Root;
            }
            else
            {
                ImageIndex = (int)ImageTypes.Folder;
                SelectedImageIndex = (int)ImageTypes.Folder;
                nodeType = TemplatesControl.TreeType.Folder;
            }
        }
        #endregion

        #region Properties
        public TemplatesControl.TreeType NodeType
        {
            get { return nodeType; }
        }

        public bool IsRootNode
        {
            get { return isRootNode; }
        }

        public bool IsCustomTemplateNode
        {
            get
            {
                // A root node never counts as the custom folder, even when its name matches.
                if (IsRootNode) return false;
                // Both tests must pass, and both are exact, case-sensitive string comparisons. The
                // path is joined without adding a separator, so the match works only when
                // GetApplicationDataPath ends with one.
                return (Text == CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder")
                        && new DirectoryInfo(Tag.ToString()).Parent.FullName == (VisioDocumentHelper.GetApplicationDataPath() + @"Templates\Process Documentation"));
            }
        }

        public string DirectoryPath
        {
            get { return (string)Tag; }
        }
        #endregion
    }
}
