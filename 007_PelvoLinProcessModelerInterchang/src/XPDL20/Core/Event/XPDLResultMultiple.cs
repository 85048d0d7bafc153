/*
 * Maps a list of BPMN event details to a ResultMultiple element and back. Update walks the
 * details, creates or reuses one child per detail type (message, link, compensation, error) and
 * fills it. It then removes the children whose type no detail named, so the element ends up
 * holding just the types in the list. ImportTo goes the other way: it clears the event's detail
 * values and adds one fresh event detail per child present. The MakeOrGet methods give typed
 * access to each child through the base MakeOrGet.
 */
using System;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    public class XPDLResultMultiple : XPDLElement
    {
        /// <summary>
        /// The four result child names, returned through ChildNameOrder; ImportTo also visits the
        /// children in this sequence.
        /// </summary>
        private static string[] ResultMultipleChildNameOrder = { "TriggerResultMessage",
                                                                 "TriggerResultLink",
                                                                 "ResultCompensation",
                                                                 "ResultError" };

        #region Methods

        public XPDLResultMultiple(XPDLDocument document, bool isLoading)
            : base("ResultMultiple", document, isLoading)
        {
        }


        protected override string[] ChildNameOrder
        {
            get
            {
                return ResultMultipleChildNameOrder;
            }
        }


        public void Update(List<BPMNEventDetail> bpmnEventDetails)
        {
            // These stay null unless some detail of their type is seen, which is what the removal
            // steps after the loop test.
            XPDLTriggerResultMessage xpdlTriggerResultMessage = null;
            XPDLTriggerResultLink xpdlTriggerResultLink = null;
            XPDLResultCompensation xpdlResultCompensation = null;
            XPDLResultError xpdlResultError = null;

            string eventDetailType;
            foreach (BPMNEventDetail bpmnEventDetail in bpmnEventDetails)
            {
                // Each type string is compared with four names in turn; a detail whose type
                // matches none of them adds nothing.
                eventDetailType = bpmnEventDetail.GetAttributeByName("EventDetailType").GetStringAttributeValue();

                if(eventDetailType.Equals("Message"))
                {
                    // Two details of the same type reuse the same child, which Update then fills
                    // again from the later detail.
                    xpdlTriggerResultMessage = MakeOrGetTriggerResultMessage();
                    xpdlTriggerResultMessage.Update(bpmnEventDetail);
                }

                if(eventDetailType.Equals("Link"))
                {
                    xpdlTriggerResultLink = MakeOrGetTriggerResultLink();
                    xpdlTriggerResultLink.Update(bpmnEventDetail);
                }

                if(eventDetailType.Equals("Compensation"))
                {
                    xpdlResultCompensation = MakeOrGetResultCompensation();
                    xpdlResultCompensation.Update(bpmnEventDetail);
                }

                if(eventDetailType.Equals("Error"))
                {
                    xpdlResultError = MakeOrGetResultError();
                    xpdlResultError.Update(bpmnEventDetail);
                }
            }

            // Removal example: details typed Message and Error keep TriggerResultMessage and
            // ResultError and remove TriggerResultLink and ResultCompensation; an empty list
            // removes all four.
            if(xpdlTriggerResultMessage == null)
            {
                RemoveChildElement("TriggerResultMessage");
            }

            if(xpdlTriggerResultLink == null)
            {
                RemoveChildElement("TriggerResultLink");
            }

            if(xpdlResultCompensation == null)
            {
                RemoveChildElement("ResultCompensation");
            }

            if(xpdlResultError == null)
            {
                RemoveChildElement("ResultError");
            }
        }


        /// <summary>
        /// Each MakeOrGet casts the base result to its typed class, so the cast throws
        /// InvalidCastException if the base returns an element of another class.
        /// </summary>
        public XPDLTriggerResultMessage MakeOrGetTriggerResultMessage()
        {
            return (XPDLTriggerResultMessage)MakeOrGet("TriggerResultMessage");
        }


        public XPDLTriggerResultLink MakeOrGetTriggerResultLink()
        {
            return (XPDLTriggerResultLink)MakeOrGet("TriggerResultLink");
        }


        public XPDLResultCompensation MakeOrGetResultCompensation()
        {
            return (XPDLResultCompensation)MakeOrGet("ResultCompensation");
        }


        public XPDLResultError MakeOrGetResultError()
        {
            return (XPDLResultError)MakeOrGet("ResultError");
        }


        public void ImportTo(BPMNEvent bpmnEvent, XPDLRelationUpdater xpdlRelationUpdater)
        {
            BPMNAttribute eventDetailAttribute = bpmnEvent.GetEventDetailAttribute();
            // Clearing first means details already on the BPMN event are replaced, not merged.
            eventDetailAttribute.ClearAttributeValues();


            BPMNEventDetail bpmnEventDetail;
            if(HasChildElement("TriggerResultMessage"))
            {
                // A new event detail is added to the attribute before it is filled. The detail
                // order follows this fixed check order rather than the order of children in the
                // XML.
                bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetailAttribute.AddAttributeValue(bpmnEventDetail);
                MakeOrGetTriggerResultMessage().ImportTo(bpmnEventDetail);
            }

            if(HasChildElement("TriggerResultLink"))
            {
                bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetailAttribute.AddAttributeValue(bpmnEventDetail);
                MakeOrGetTriggerResultLink().ImportTo(bpmnEventDetail);
            }

            if(HasChildElement("ResultCompensation"))
            {
                bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetailAttribute.AddAttributeValue(bpmnEventDetail);
                // Only the compensation child receives the relation updater.
                MakeOrGetResultCompensation().ImportTo(bpmnEventDetail, xpdlRelationUpdater);
            }

            if(HasChildElement("ResultError"))
            {
                bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetailAttribute.AddAttributeValue(bpmnEventDetail);
                MakeOrGetResultError().ImportTo(bpmnEventDetail);
            }
        }

        #endregion Methods
    }


    #region Comments

    //Schema Fragment(XPDL 1.0 schema line 936):
    //<xsd:element name="ResultMultiple" minOccurs="0">
    //	<xsd:complexType>
    //		<xsd:choice minOccurs="0" maxOccurs="unbounded">
    //			<xsd:element ref="TriggerResultMessage" minOccurs="0"/>
    //			<xsd:element ref="TriggerResultLink" minOccurs="0"/>
    //			<xsd:element ref="ResultCompensation" minOccurs="0"/>
    //			<xsd:element ref="ResultError" minOccurs="0"/>
    //		</xsd:choice>
    //	</xsd:complexType>
    //</xsd:element>

    #endregion Comments
}
