/*
 * Defines a value row for a top-level attribute. It takes its section from the parent section row
 * and passes a fixed 0 to the base constructor.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using DevAge.ComponentModel.Validator;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
	public class RootAttributeRow : ValueAttributeRow
	{
		public RootAttributeRow(int position, AttributeNode attributeNode, SectionRow parentRow) : base(position, attributeNode, 
			parentRow.AttributeSection, 0, parentRow) 
		{
		}
	}
}
