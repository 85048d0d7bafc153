using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// The kind (AttributeNode.ANType) of a text value that is edited as documentation: plain
	/// text, rich text or a reference to a related document.
	/// </summary>
	public sealed class StringDoc
	{
		private StringDoc()
		{
		}
	}
}
