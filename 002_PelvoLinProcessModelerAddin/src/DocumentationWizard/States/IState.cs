/*
 * Describes one documentation-wizard step: its name, help index, control, and whether neighboring
 * steps exist.
 */
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.States
{
	public interface IState
	{
		string StateName { get; }

		int HelpIndex { get; }

		Control StateControl { get; }

		bool HasNext { get; }

		bool HasPrev { get; }
	}
}
