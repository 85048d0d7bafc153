/*
 * Describes the doclet step of the documentation wizard as an IState. It holds a fixed name and
 * help index, returns the control passed to the constructor, and its flags allow going back but
 * not forward.
 */
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.States
{
	/// <summary>
	/// Used within DocumentationWizard as field of type IState
	/// </summary>
	public class DocletState : IState
	{
        #region Fields
        private readonly Control stateControl;
		private readonly string stateName = "Doclet State";
		/// <summary>
		/// This is never assigned, so HasNext is always false.
		/// </summary>
		private readonly bool hasNext;
		private readonly bool hasPrev = true;
        #endregion

        #region Constructor
        public DocletState(Control docletControl) 
		{
			stateControl = docletControl;
		}
        #endregion

        #region IState implementation
        public string StateName
		{
			get { return stateName; }
		}

		public int HelpIndex
		{
			get { return 27550; }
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
        #endregion
	}
}
