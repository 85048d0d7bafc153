/*
 * Shared event signatures for cancellation, data, file-reference and option changes, and sub-item
 * editing, plus stamp actions.
 */
namespace PelvoLin.ProcessModeler.Addin.Util
{
	public delegate void CanceledEventHandler();

	public delegate void DataChangedEventHandler();

	public delegate void FileReferenceChangedEventHandler();

	public delegate void OptionChangedEventHandler(int optionId, bool selected);

	/// <summary>
	/// The values are powers of two (1, 2, 4), so they can be combined bitwise; for example
	/// EditedBy and DateTime together give 3.
	/// </summary>
	public enum StampActions
	{
		EditedBy = 1,
		DateTime = 2,
		Custom = 4
	}

	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
