using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
	/// <summary>
	/// Grid row for a child attribute. It takes its attribute section from the parent row.
	/// </summary>
	public class ChildAttributeRow : ValueAttributeRow
	{
		#region Konstruktor
		public ChildAttributeRow(int position, AttributeNode attributeNode, int level, ValueAttributeRow parentRow) 
			: base(position, attributeNode, parentRow.AttributeSection, level, parentRow)
		{
		}
		#endregion

		#region ValueAttributeRow
		/// <summary>
		/// Liefert, ob die zugeordnete Node im Attribut bzw. Unterattribut per Definition in der Aufzählung enthalten sein muß.
		/// false, wenn der Node optional ist, true wenn er unbedingt angezeigt werden muß.
		/// </summary>
		public override bool IsNodeOnCaption
		{
			// A child attribute node is always required in the caption, never optional.
			get
			{
				return true;
			}
		}
		#endregion
	}
}
