/*
 * Converts between a BPMN association in the object model and its XPDL Association element, in
 * both directions. Update writes the source and target external ids, maps the direction and
 * refreshes the connector graphics. ImportTo reads the direction back and registers the element
 * with the relation updater. The updater later calls UpdateRelations, which resolves the stored
 * source and target ids against the finished element model. ConvertInto runs creation, import and
 * hand-over to the converter for a single association.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject
{
    /// <summary>
    /// this class represents an XPDLAssociation Element
    /// an XPDLAssociation is a XPDLConnectingObject that represents a BPMNAssociation
    /// and that contains graphical information.
    /// </summary>
    public class XPDLAssociation : XPDLConnectingObject, IRelationUpdatable
    {
        public XPDLAssociation(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_ASSOCIATION, document,isLoading)
        {
        }

        #region BPMNAssociation

        /// <summary>
        /// Shared by every instance and returned by ChildNameOrder, so the child order is fixed for
        /// this element type: the object element name first, then the connector graphics info name.
        /// </summary>
        private static string[] AssociationChildNameOrder =
        new string[] { XPDLConstants.ELEMENT_OBJECT, XPDLConstants.ELEMENT_CONNECTOR_GRAPHICS_INFO };

        /// <summary>
        /// specifies the necessary order of the child elements
        /// </summary>
        protected override string[] ChildNameOrder
        {
            get { return AssociationChildNameOrder; }
        }

        /// <summary>
        /// updates this XPDLAssociation to represent the given bpmnAssociation
        /// </summary>
        /// <param name="bpmnAssociation"></param>
        public void Update(BPMNAssociation bpmnAssociation)
        {
            UpdateBPMNObject(bpmnAssociation);

            // A missing source or target is written as an empty attribute rather than left out, so
            // the inherited Source and Target properties read back an empty string for it, not
            // null.
            SetAttribute(XPDLConstants.ATTRIBUTE_SOURCE, bpmnAssociation.HasSource() ? bpmnAssociation.GetSource().GetExternalId() : String.Empty);
            SetAttribute(XPDLConstants.ATTRIBUTE_TARGET, bpmnAssociation.HasTarget() ? bpmnAssociation.GetTarget().GetExternalId() : String.Empty);

            String xpdlAssociationDirection;
            // Model to XPDL: "Both" maps to the both constant and "One" to the from constant. Any
            // other value, "None" included, maps to the none constant, so the to constant is never
            // written here.
            switch (bpmnAssociation.GetDirection())
            {
                case "Both":
                    xpdlAssociationDirection = XPDLConstants.DIRECTION_BOTH;
                    break;
                case "One":
                    xpdlAssociationDirection = XPDLConstants.DIRECTION_FROM;
                    break;
                default:
                    xpdlAssociationDirection = XPDLConstants.DIRECTION_NONE;
                    break;
            }
            SetAttribute(XPDLConstants.ATTRIBUTE_ASSOCIATION_DIRECTION, xpdlAssociationDirection);

            MakeOrGetConnectorGraphicsInfos().Update(bpmnAssociation.PMShapes);
        }

        // necessary for multi-page processes
        public bool ImportTo(BPMNAssociation bpmnAssociation, XPDLRelationUpdater xpdlRelationUpdater)
        {
            // Registered first so the source and target ids can be resolved later in
            // UpdateRelations, once the elements they point to exist in the model.
            xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnAssociation);
            bool retValue = ImportBPMNObjectTo(bpmnAssociation);

            // The direction defaults to "None"; only the recognised XPDL values below overwrite
            // it, so a missing or unknown attribute leaves "None".
            bpmnAssociation.GetAttributeByName("Direction").SetStringAttributeValue(
                "None");
            string xpdlAssociationDirection = GetAttribute(XPDLConstants.ATTRIBUTE_ASSOCIATION_DIRECTION);
           
            switch (xpdlAssociationDirection)
            {
                case XPDLConstants.DIRECTION_BOTH:
                    bpmnAssociation.GetAttributeByName("Direction").SetStringAttributeValue(
                        "Both");
                    break;
                case XPDLConstants.DIRECTION_FROM:
                    bpmnAssociation.GetAttributeByName("Direction").SetStringAttributeValue(
                        "One");
                    break;
                // The model has only the "One" direction, which points from source to target, so a
                // to-direction becomes "One" and this element's Source and Target attributes are
                // swapped. For example Source=A, Target=B with direction to becomes Source=B,
                // Target=A, and UpdateRelations later reads the swapped ids.
                case XPDLConstants.DIRECTION_TO:
                    bpmnAssociation.GetAttributeByName("Direction").SetStringAttributeValue(
                        "One");
                    // this.Source and this.Target have to be switched here
                    String tmpTarget = GetAttribute(XPDLConstants.ATTRIBUTE_SOURCE);
                    String tmpSource = GetAttribute(XPDLConstants.ATTRIBUTE_TARGET);
                    SetAttribute(XPDLConstants.ATTRIBUTE_SOURCE, tmpSource);
                    SetAttribute(XPDLConstants.ATTRIBUTE_TARGET, tmpTarget);
                    break;
                default:
                    // none
                    break;
            }
            return retValue;
        }

        // necessary for multi-page processes
        /// <summary>
        /// updates the related objects of the given bpmnAttrValue.
        /// </summary>
        /// <param name="bpmnAttrValue"></param>
        /// <param name="bpmnElementModel"></param>
        public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue, BPMNElementModel bpmnElementModel)
        {
            // important - checks if the given bpmnAttrValue is an instance of BPMNAssociation
            if (bpmnAttrValue is BPMNAssociation)
            {
                BPMNAssociation bpmnAssociation = (BPMNAssociation)bpmnAttrValue;

                string sourceId = GetAttribute(XPDLConstants.ATTRIBUTE_SOURCE);
                string targetId = GetAttribute(XPDLConstants.ATTRIBUTE_TARGET);
                // Every element is checked without stopping early. If several share an id the last
                // match wins, and if none matches, the existing source or target is left as it
                // was.
                foreach (BPMNElement bpmnElement in bpmnElementModel.Elements)
                {
                    if (bpmnElement.GetExternalId() == sourceId)
                    {
                        bpmnAssociation.SetSource(bpmnElement);
                    }
                    if (bpmnElement.GetExternalId() == targetId)
                    {
                        bpmnAssociation.SetTarget(bpmnElement);
                    }
                }
            }
        }

        /// <summary>
        /// Creates an empty association, imports this element into it (which also registers it for
        /// relation resolution) and passes both to the converter.
        /// </summary>
        public void ConvertInto(XPDLConverter xpdlConverter)
        {
            BPMNAssociation bpmnAssociation = BPMNElementFactory.GetInstance().CreateAssociation();
            ImportTo(bpmnAssociation, xpdlConverter.XpdlRelationUpdater);
            xpdlConverter.UpdateConvertedBpmnElement(bpmnAssociation, this);
        }

        #endregion
    }

}
