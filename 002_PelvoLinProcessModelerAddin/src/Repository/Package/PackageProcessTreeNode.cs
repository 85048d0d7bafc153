/*
 * Represents one process as a leaf of the package tree, which starts unchecked, shows the process
 * name, and hands its process data to a caller's list only when checked.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
    public class PackageProcessTreeNode : PackageTreeNode
	{
        #region Members

		private ProcessData processData;
 
        #endregion

        #region Constructors

        public PackageProcessTreeNode(ProcessData processData)
            : base(PackageTreeNodeState.Unchecked)
		{
            this.processData = processData;
            this.Text = processData.Name;
		}

        #endregion

        #region Methods

        public override void Load()
        {
           
        }

        public override void AddProcessDatas(ref ArrayList processDatas)
        {
            // Unchecked nodes add nothing, and the list is only appended to, so results from many
            // nodes build up in one list.
            if (IsChecked())
                processDatas.Add(this.processData);
        }
        #endregion
    }
}
