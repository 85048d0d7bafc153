/*
 * Checkbox state for package tree nodes, including an intermediate state.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
	public enum PackageTreeNodeState
	{
		Empty = 0,
		Checked = 1,
		Unchecked = 2,
		Intermediate = 3
	}
}
