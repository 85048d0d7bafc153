/*
 * Wizard state for the documentation pattern step. It holds the control shown for the step under
 * the name "Pattern State" and allows moving both forward and backward.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.States
{
    public class PatternState : IState
    {
        // State attributes
        private readonly Control stateControl;
        private readonly string  stateName = "Pattern State";

        // Navigation
        private readonly bool    hasNext = true;
        private readonly bool    hasPrev = true;


        #region constructor

        /// <summary>
        /// Konstruktor returns an instance of a state object
        /// </summary>
        public PatternState(Control docletControl)
        {
            // The control is stored as given and returned unchanged by StateControl.
            stateControl = docletControl;
        }

        #endregion

        #region IState Members

        public string  StateName
        {
            get { return stateName; }
        }

        public int HelpIndex
        {
            get 
            { 
                // A fixed help index, the same for every instance.
                return 27450;
            }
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
