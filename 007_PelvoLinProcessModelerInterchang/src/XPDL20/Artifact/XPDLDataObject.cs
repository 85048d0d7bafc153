using System.Linq;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact
{
    /// <summary>
    /// Represents the XPDL DataObject element
    /// </summary>
    public class XPDLDataObject : XPDLElement
    {
        #region Constructors

        /// <summary>
        /// Creates a new element.
        /// </summary>
        /// <param name="document">The XPDL document</param>
        /// <param name="isLoading">True if the element is loaded from a file, false for new elements</param>
        public XPDLDataObject(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_DATA_OBJECT, document, isLoading)
        {
        }

        #endregion // Constructors

        #region Public methods

        /// <summary>
        /// Updates the XPDL element from the BPMN element.
        /// </summary>
        /// <param name="bpmnDataObject">The BPMN data object</param>
        public void Update(BPMNDataObject bpmnDataObject)
        {
            // The State attribute must exist on the data object, since its value is read directly
            // without a null check.
            SetIdAndName(bpmnDataObject);
            SetAttribute(XPDLConstants.ATTRIBUTE_STATE, bpmnDataObject.GetAttributeByName("State").GetStringAttributeValue());
            // Both flags are always written as true, whatever the data object holds.
            SetBoolAttribute(XPDLConstants.ATTRIBUTE_REQUIRED_FOR_START, true);
            SetBoolAttribute(XPDLConstants.ATTRIBUTE_PRODUCED_AT_COMPLETION, true);
        }

        /// <summary>
        /// Imports information from the XPDL element to the BPMN element.
        /// </summary>
        /// <param name="bpmnDataObject">The BPMN data object</param>
        /// <returns>Always true</returns>
        public bool ImportTo(BPMNDataObject bpmnDataObject)
        {
            // Only State is imported; RequiredForStart and ProducedAtCompletion are ignored on
            // import.
            bpmnDataObject.GetAttributeByName("State").SetStringAttributeValue(GetAttribute(XPDLConstants.ATTRIBUTE_STATE));
            return true;
        }

        #endregion // Public methods
    }
}
