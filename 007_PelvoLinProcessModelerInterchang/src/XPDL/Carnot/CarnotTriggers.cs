/*
 * Writes a Carnot Trigger child for each supported start event of a BPMN process and removes an
 * event's triggers again. Update walks the process's graphical elements, and each start event's
 * external id and name key its triggers. GetOrMakeChildTrigger reuses a trigger that already has
 * that id and appends a new one otherwise. Events that yield several triggers get indexed ids and
 * names. GetChildTriggers matches both plain and indexed ids, so RemoveTriggers clears every
 * trigger of one event.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    using System;
    using System.Xml;

    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
    using PelvoLin.ProcessModeler.Interchange.XPDL.Core;


    public class CarnotTriggers : CarnotElement
    {
        public CarnotTriggers(XPDLDocument document, bool isLoading) :
            base("Triggers", document, isLoading)
        { }


        /// <summary>
        /// Triggers are only added or refreshed here, never removed. Indexed triggers left over
        /// from an earlier call stay in place until RemoveTriggers clears them for their event.
        /// </summary>
        public void Update(BPMNProcess bpmnProcess)
        {
            foreach (BPMNElement bpmnFlowObject in bpmnProcess.GetGraphicalElements())
            {
                if (bpmnFlowObject is BPMNStartEvent)
                {
                    // The external id keys the triggers, the same id that RemoveTriggers searches
                    // with.
                    string id = ((BPMNObject)bpmnFlowObject).GetExternalId();

                    string name = ((BPMNObject)bpmnFlowObject).GetName();

                    // Jeweils Trigger hinzufügen.
                    // -> Es werden nur die Trigger berücksichtigt,
                    //    die auch unterstützt werden (die definierten)

                    BPMNStartEvent bpmnStartEvent = (BPMNStartEvent)bpmnFlowObject;
                    
                    // EventType - None:
                    if (bpmnStartEvent.IsEventTypeNone)
                    {
                        // A None start event gets one manual trigger per lane performer, indexed
                        // from 0. With two performers, the ids are MakeIndexedId(id, 0) and
                        // MakeIndexedId(id, 1), each assigned its own performer. With no
                        // performers, no trigger is made.
                        int counter = 0;
                        foreach (string lanePerformer in
                            XPDLParticipants.GetLanePerformers(
                                (BPMNStartEvent)bpmnFlowObject, false))
                        {
                            GetOrMakeChildTrigger(XmlElementWrapper.MakeIndexedId(id,
                                counter)).UpdateManualTrigger(
                                XmlElementWrapper.MakeIndexedId(id, counter),
                                XmlElementWrapper.MakeIndexedName(name, counter),
                                lanePerformer);
                            counter++;                      
                        }
                    }

                    // EventType - Message:
                    if (bpmnStartEvent.IsEventTypeMessage)
                    {
                        // Message and timer start events map to a single trigger keyed by the
                        // plain, unindexed id.
                        GetOrMakeChildTrigger(id).UpdateMessageTrigger(id, name);
                    }

                    // EventType - Timer:
                    else if (bpmnStartEvent.IsEventTypeTimer)
                    {
                        GetOrMakeChildTrigger(id).UpdateTimerTrigger(id, name);
                    }

                    // EventType - Multiple:
                    else if (bpmnStartEvent.IsEventTypeMultiple)
                    {
                        BPMNAttribute mulipleTriggers =
                             ((BPMNObject)bpmnFlowObject).
                                 GetAttributeByName("Trigger");
                        // The counter advances for every detail, including types that are neither
                        // Message nor Timer and so make no trigger. Details Message, Error, Timer
                        // therefore yield triggers with indices 0 and 2.
                        int counter = 0;
                        foreach(BPMNEventDetail bpmnEventDetail in
                             mulipleTriggers.GetAttributeValuesCollection()) {

                            string eventDetailType = 
                                 bpmnEventDetail.GetAttributeByName(
                                     "EventDetailType").GetStringAttributeValue();
                                
                            if (eventDetailType.Equals("Message")) {
                                GetOrMakeChildTrigger(
                                    XmlElementWrapper.MakeIndexedId(id, counter)).
                                        UpdateMessageTrigger(
                                             XmlElementWrapper.MakeIndexedId(id, counter),
                                             XmlElementWrapper.MakeIndexedName(name, counter));
                            }
                            else if (eventDetailType.Equals("Timer")) {
                                GetOrMakeChildTrigger(
                                    XmlElementWrapper.MakeIndexedId(id, counter)).
                                         UpdateTimerTrigger(
                                             XmlElementWrapper.MakeIndexedId(id, counter),
                                             XmlElementWrapper.MakeIndexedName(name, counter));
                            }
                            counter++;
                        }
                    }
                }
            }

            /* Trigger - Transitions:

               Aus CARNOT-Sicht gibt es Trigger - Transitions für 
               Sub-Aktivitäten (wird nicht unterstützt!).
               Alle Trigger sind nämlich Start-Events (XPDL-Sicht). 
             */
        }


        /// <summary>
        /// Looks up a Trigger child by id and appends a new CarnotTrigger when none matches. The id
        /// is not written here; callers pass the same id to the Update method they call on the
        /// result.
        /// </summary>
        private CarnotTrigger GetOrMakeChildTrigger(string id)
        {
            CarnotTrigger carnotTrigger = 
                (CarnotTrigger)GetChildElementById("Trigger", id);

            if (carnotTrigger == null)
            {
                carnotTrigger = (CarnotTrigger)
                    AppendChild(new CarnotTrigger(XpdlDocument, false));
            }

            return carnotTrigger;
        }


        /// <summary>
        /// Finds the trigger with the plain id and the indexed ones made from it (the id, the
        /// separator and an index), but no other trigger whose id merely begins with the same
        /// text. The id goes into the XPath unescaped, so a single quote in it breaks the query.
        /// </summary>
        public XmlNodeList GetChildTriggers(string id)
        {
            return SelectNodes(
                "child::" +
                XmlNameUtil.Instance.Name(
                    "Trigger", "carnot") +
                "[@Id='" + id + "' or starts-with(@Id, '" + id + XmlElementWrapper.IndexedIdSeparator + "')]",
                XpdlDocument.XpdlNamespaceManager);
        }


        /// <summary>
        /// Removes the plain-id trigger and every indexed trigger made from the start event's
        /// external id, as matched by GetChildTriggers.
        /// </summary>
        public void RemoveTriggers(BPMNStartEvent bpmnStartEvent)
        {
            XmlNodeList xmlTriggers = GetChildTriggers(
                bpmnStartEvent.GetExternalId());

            for (int i = 0; i < xmlTriggers.Count; i++)
            {
                RemoveChild(xmlTriggers[i]);
            }
        }
    }
}
