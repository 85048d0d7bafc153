/*
 * Describes the template step of the wizard as an IState. The constructor stores the control the
 * step shows, and fixed flags allow moving forward but never back.
 */
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.States
{
	/// <summary>
	/// Used within DocumentationWizard as field of type IState
	/// </summary>
	public class TemplateState : IState
	{
		private readonly Control stateControl;
		private readonly string stateName = "Pattern State";
		private readonly bool hasNext = true;
		/// <summary>
		/// With HasPrev false, this step offers no way back.
		/// </summary>
		private readonly bool hasPrev = false;


		public TemplateState(Control docletControl)
		{
			stateControl = docletControl;
		}

		public string StateName
		{
			get { return stateName; }
		}

		public int HelpIndex
		{
			get { return 27400; }
		}

		public Control StateControl
		{
			get { return stateControl; }
		}

		public bool HasNext
		{
			get { return hasNext; }
		}

		public bool HasPrev
		{
			get { return hasPrev; }
		}
	}
}
