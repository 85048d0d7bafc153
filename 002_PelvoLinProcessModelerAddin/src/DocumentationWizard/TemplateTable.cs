using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Table;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard
{
	/// <summary>
	/// This class defines the column structure of the table with
	/// selected objects in the DocumentationWizard.
	/// </summary>
	public class TemplateTable: RPColumns
	{
		/// <summary>
		/// All column layout comes from RPColumns; this class adds no columns of its own.
		/// </summary>
		public TemplateTable()
		{
		}
	}
}
