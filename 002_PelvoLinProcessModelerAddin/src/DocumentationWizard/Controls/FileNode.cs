/*
 * Shows a template file as a tree node and keeps the disk and the tree in step when the file is
 * moved, renamed or deleted. Tag holds the file's full path, read through CompletePath. ParentNode
 * points at the DirectoryNode of the file's folder. The folder may also hold a .pdx file with the
 * same base name and a Doclets folder, and each operation carries these along or removes them.
 * Each operation then removes the folder if it is left empty. Every method changes the disk first
 * and only then rebuilds or moves nodes under ParentNode or its parent.
 */
using System;
using System.Windows.Forms;
using System.IO;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
    /// <summary>
    /// Class for nodes of type file, used for TemplatesControl and SortTreeView
    /// </summary>
    public class FileNode : TreeNode
    {
        #region Constants
        /// <summary>
        /// These are resource keys passed to CoreResourceHelper, not the text the user sees.
        /// </summary>
        private const string MOVE_OVERWRITE = "move.overwrite.text";
        private const string MOVE_CAPTION = "move.caption.text";
        private const string RENAME_EXISTS = "rename.exists.text";
        #endregion

        #region Fields
        /// <summary>
        /// This is kept apart from TreeNode.Parent. Move replaces it with a new folder node, and
        /// Delete and Rename reach the grandparent through it.
        /// </summary>
        private DirectoryNode parentNode;
        #endregion

        #region Constructor
        public FileNode(FileSystemInfo fileInfo, DirectoryNode parent)
        {
            // Text omits the extension, while Tag keeps the full path with it.
            Text = Path.GetFileNameWithoutExtension(fileInfo.FullName);
            parentNode = parent;

            Tag = fileInfo.FullName;
            ImageIndex = (int)ImageTypes.ConvertedTemplate;
            SelectedImageIndex = (int)ImageTypes.SavedTemplate;
        }
        #endregion

        #region Properties
        public DirectoryNode ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The file keeps its folder name under the destination. For example, C:\T\A\Plan\Plan.tpl,
        /// whose ParentNode text is Plan, moved to C:\T\B ends up at C:\T\B\Plan\Plan.tpl, together
        /// with its Plan.pdx and Doclets.
        /// </summary>
        public void Move(DirectoryNode destination)
        {
            DirectoryInfo selectedDir = new DirectoryInfo(destination.DirectoryPath);
            FileInfo selectedFile = new FileInfo(CompletePath);

            // The target folder name comes from ParentNode.Text, not from the name of the file's
            // folder on disk.
            FileInfo currentFile = new FileInfo(selectedDir.FullName + @"\" + ParentNode.Text + @"\" + Path.GetFileName(CompletePath));

            // The user is asked only when the target file already exists. Answering No leaves both
            // the disk and the tree untouched.
            if (currentFile.Exists && MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty(MOVE_OVERWRITE), CoreResourceHelper.Instance.GetStringValueOrEmpty(MOVE_CAPTION), MessageBoxButtons.YesNo) == DialogResult.No) return;

            if (!currentFile.Directory.Exists)
            {
                currentFile.Directory.Create();
            }

            // The existing target is deleted only when it is a different file. If the paths match
            // ignoring case, deleting it would remove the source before File.Move.
            if (currentFile.Exists && !string.Equals(currentFile.FullName, selectedFile.FullName, StringComparison.OrdinalIgnoreCase)) currentFile.Delete();
            File.Move(selectedFile.FullName, currentFile.FullName);

            FileInfo pdxFile = new FileInfo(selectedFile.Directory.FullName + @"\" + Path.GetFileNameWithoutExtension(selectedFile.Name) + ".pdx");
            if (pdxFile.Exists) pdxFile.MoveTo(currentFile.Directory.FullName + @"\" + Path.GetFileNameWithoutExtension(selectedFile.Name) + ".pdx");

            DirectoryInfo dir = new DirectoryInfo(selectedFile.Directory.FullName + @"\Doclets");
            if (dir.Exists) dir.MoveTo(currentFile.Directory.FullName + @"\" + dir.Name);

            // The old folder is removed only when nothing at all remains in it.
            if (selectedFile.Directory.GetFiles().Length == 0 && selectedFile.Directory.GetDirectories().Length == 0)
            {
                selectedFile.Directory.Delete(true);
            }

            // The tree is updated only after the disk moves succeed, and as the disk changed: the
            // whole parent folder node moves, with its new path, when the old folder is gone; when
            // the old folder stays (something else is left in it, such as another template's
            // folder), only this node moves, in a node of its new folder.
            Tag = currentFile.FullName;
            if (selectedFile.Directory.Exists)
            {
                ParentNode.Nodes.Remove(this);
                ParentNode = new DirectoryNode(currentFile.Directory, false);
                ParentNode.Nodes.Add(this);
            }
            else
            {
                // This keeps the moved folder node's DirectoryPath pointing at its new location
                // before the node is detached from its old parent.
                ParentNode.Tag = currentFile.Directory.FullName;
                ParentNode.Parent.Nodes.Remove(ParentNode);
            }
            // Both branches leave ParentNode as the folder node to attach, so the destination
            // receives a folder node, never the file node directly.
            destination.Nodes.Add(ParentNode);
        }

        public bool CanBeMoved
        {
            get { return TemplatesControl.IsInCustomTree(this); }
        }

        public string CompletePath
        {
            get
            {
                // Convert.ToString turns a null Tag into an empty string rather than throwing.
                return Convert.ToString(Tag);
            }
        }

        /// <summary>
        /// Deletes the file, its .pdx and its Doclets folder, then the folder itself if it is
        /// empty. ParentNode.Parent must be a DirectoryNode, or the cast throws before anything is
        /// deleted.
        /// </summary>
        public void Delete()
        {
            DirectoryNode directoryNode = (DirectoryNode)ParentNode.Parent;
            FileInfo tempFile = new FileInfo(CompletePath);

            if (tempFile.Exists)
            {
                tempFile.Delete();
            }

            FileInfo pdxFile = new FileInfo(tempFile.Directory.FullName + @"\" + Path.GetFileNameWithoutExtension(tempFile.Name) + ".pdx");
            if (pdxFile.Exists) pdxFile.Delete();

            DirectoryInfo dir = new DirectoryInfo(tempFile.Directory.FullName + @"\Doclets");
            if (dir.Exists) dir.Delete(true);

            if (tempFile.Directory.GetFiles().Length == 0 && tempFile.Directory.GetDirectories().Length == 0)
            {
                tempFile.Directory.Delete(true);
            }

            // A count of one means this file is the folder node's only child, so the whole folder
            // node leaves the tree.
            if (parentNode.Nodes.Count == 1)
            {
                directoryNode.Nodes.Remove(ParentNode);
            }

            directoryNode.Expand();
        }

        /// <summary>
        /// When the file is named after its own folder and that folder node has no subfolders, the
        /// file and the folder are both renamed. For example, C:\T\Plan\Plan.tpl becomes
        /// C:\T\Flow\Flow.tpl. Otherwise the file moves into a new subfolder,
        /// &lt;folder&gt;\Flow\Flow.tpl.
        /// </summary>
        public void Rename(string nodeNameToUse)
        {
            FileInfo fileinfo = new FileInfo(CompletePath);
            DirectoryInfo currentDirectoryInfo = new DirectoryInfo(fileinfo.Directory.FullName);
            FileInfo currentPdxInfo = new FileInfo(currentDirectoryInfo.FullName + @"\" + Path.GetFileNameWithoutExtension(fileinfo.Name) + ".pdx");

            bool sameNode = true;
            DirectoryInfo directoryInfo;
            FileInfo nodeInfo;

            if (Path.GetFileNameWithoutExtension(fileinfo.Name) != currentDirectoryInfo.Name || HasDirecotryNodes())
            {
                sameNode = false;
                directoryInfo = new DirectoryInfo(currentDirectoryInfo.FullName + @"\" + nodeNameToUse);
                nodeInfo = new FileInfo(directoryInfo.FullName + @"\" + nodeNameToUse + Path.GetExtension(fileinfo.FullName));

                // The rename stops only when both the folder and the file exist. An existing
                // folder without that file is reused.
                if (directoryInfo.Exists && nodeInfo.Exists)
                {
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty(RENAME_EXISTS));
                    return;
                }

                if (!directoryInfo.Exists) directoryInfo.Create();

                // FileInfo.MoveTo updates fileinfo to the new path, so the next line names the
                // .pdx after the new name, giving Flow.pdx.
                fileinfo.MoveTo(nodeInfo.FullName);

                if (currentPdxInfo.Exists) currentPdxInfo.MoveTo(directoryInfo.FullName + @"\" + Path.GetFileNameWithoutExtension(fileinfo.Name) + ".pdx");

                DirectoryInfo dir = new DirectoryInfo(currentDirectoryInfo.FullName + @"\Doclets");
                if (dir.Exists) dir.MoveTo(directoryInfo.FullName + @"\Doclets");
            }
            else
            {
                directoryInfo = new DirectoryInfo(currentDirectoryInfo.Parent.FullName + @"\" + nodeNameToUse);
                nodeInfo = new FileInfo(currentDirectoryInfo.FullName + @"\" + nodeNameToUse + Path.GetExtension(fileinfo.FullName));

                // The rename stops, with nothing changed on disk, when a sibling folder already
                // has the new name.
                if (directoryInfo.Exists)
                {
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty(RENAME_EXISTS));
                    return;
                }

                fileinfo.MoveTo(nodeInfo.FullName);

                if (currentPdxInfo.Exists) currentPdxInfo.MoveTo(currentDirectoryInfo.FullName + @"\" + Path.GetFileNameWithoutExtension(fileinfo.Name) + ".pdx");

                // Moving the whole folder also carries Doclets, so this branch needs no separate
                // Doclets move.
                currentDirectoryInfo.MoveTo(directoryInfo.FullName);
                // nodeInfo is rebuilt because its folder path changed with the folder move.
                nodeInfo = new FileInfo(directoryInfo.FullName + @"\" + nodeInfo.Name);
            }

            // Fresh nodes replace this one instead of updating it, and this node is dropped from
            // the tree.
            DirectoryNode dirNode = new DirectoryNode(directoryInfo, false);
            FileNode fileNode = new FileNode(nodeInfo, dirNode);

            dirNode.Nodes.Add(fileNode);

            if (!sameNode)
            {
                ParentNode.Nodes.Add(dirNode);
                ParentNode.Nodes.Remove(this);
            }
            else
            {
                ParentNode.Parent.Nodes.Add(dirNode);
                ParentNode.Parent.Nodes.Remove(ParentNode);
            }
        }

        /// <summary>
        /// Returns true as soon as any child of ParentNode is a DirectoryNode.
        /// </summary>
        private bool HasDirecotryNodes()
        {
            foreach (TreeNode node in ParentNode.Nodes)
            {
                if (node is DirectoryNode) return true;
            }
            return false;
        }
        #endregion
    }
}
