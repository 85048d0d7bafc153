/*
 * Represents an XPDL ProcessHeader whose only behaviour here is the order in which its children
 * are placed.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

    public class XPDLProcessHeader : XPDLElement
    {
        public XPDLProcessHeader(XPDLDocument /*!*/ document, bool isLoading)
            : base("ProcessHeader", document, isLoading)
        {
        }

        #region Overrides

        protected override string[] /*!*/ ChildNameOrder
        {
            get
            {
                return ProcessHeaderChildNameOrder;
            }
        }

        #endregion Overrides

        /// <summary>
        /// This is a shared static array, so every ProcessHeader instance uses the same sequence.
        /// </summary>
        private static string[] ProcessHeaderChildNameOrder = new string[] {
			"Created", "Description", "Priority", "Limit", "ValidFrom", "ValidTo", "TimeEstimation" };
    }
}
