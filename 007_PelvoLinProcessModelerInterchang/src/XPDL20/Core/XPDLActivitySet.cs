using System.Linq;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    /// <summary>
    /// Represents the XPDL ActivitySet element
    /// </summary>
    public class XPDLActivitySet : XPDLWorkflowElement
    {
        #region Private constant fields

        /// <summary>
        /// Order in which child elements are kept when inserted; InsertChildOrdered relies on it so
        /// the output follows the schema order.
        /// </summary>
        private static string[] ActivitySetChildNameOrder = new[]
        {
            XPDLConstants.ELEMENT_ACTIVITIES,
            XPDLConstants.ELEMENT_TRANSITIONS,
            XPDLConstants.ELEMENT_OBJECT
        };

        #endregion // Private constant fields

        #region Constructors

        /// <summary>
        /// Creates a new element.
        /// </summary>
        /// <param name="document">The XPDL document</param>
        /// <param name="isLoading">True if the element is loaded from a file, false for new elements</param>
        public XPDLActivitySet(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_ACTIVITY_SET, document, isLoading)
        {
        }

        #endregion // Constructors

        #region Overrides

        /// <summary>
        /// Returns the child element name order
        /// </summary>
        protected override string[] ChildNameOrder
        {
            get { return ActivitySetChildNameOrder; }
        }

        #endregion // Overrides

        #region Public methods

        /// <summary>
        /// Updates the XPDL element from the BPMN element.
        /// </summary>
        /// <param name="bpmnSubProcess">The BPMN object</param>
        public void Update(BPMNSubProcess bpmnSubProcess)
        {
            // ActivitySet content comes from a sub-process; the shared workflow update fills in
            // its activities and transitions.
            UpdateWorkflow(bpmnSubProcess);
        }

        #endregion // Public methods
    }
}
