using System.Collections;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// An entry of a message list: its name in the first column, its sub-items (shown through
	/// ToString) in the next ones.
	/// </summary>
	public interface MessageListItem
	{
		string Name { get; }

		ArrayList SubItems { get; }
	}
}
