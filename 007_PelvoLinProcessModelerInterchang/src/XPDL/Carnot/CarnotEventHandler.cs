/*
 * Builds Carnot "EventHandler" elements for timer and exception events, and during import reports
 * whether an intermediate event is of the multiple type. Both update methods set the id and name,
 * mark the handler as automatically bound and replace the EventActions child with the one
 * supplied. They differ only in the Type string they write. The two Import overloads read the same
 * IsEventTypeMultiple flag and return opposite answers.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    //=========================================================================
    //  Class        - CarnotEventHandler
    //  Project      - ProcessModeler
    //  Description  - CarnotEventHandler Class of ProcessModeler
    //  Date Written - 2006/02/27
    //=========================================================================
    public class CarnotEventHandler : CarnotElement
    {
        //=====================================================================
        // Constructor
        //=====================================================================
        public CarnotEventHandler(XPDLDocument document, bool isLoading)
            : base("EventHandler", document, isLoading) { }
        //---------------------------------------------------------------------
        public void UpdateTimerEventHandler(string id, string name, CarnotEventActions eventActions)
        {
            // The handler type is "timer"; the exception variant below is identical apart from
            // writing "exception".
            SetIdAndName(id, name);
            SetAttribute("Type", "timer");
            SetAttribute("IsAutomaticallyBound", true);

            // The previous EventActions child is removed before appending, so updating an existing
            // handler swaps its actions instead of adding to them.
            RemoveChildElement("EventActions");
            AppendChild(eventActions);
        }
        //---------------------------------------------------------------------
        public void UpdateExceptionEventHandler(string id, string name, CarnotEventActions eventActions)
        {
            SetIdAndName(id, name);
            SetAttribute("Type", "exception");
            SetAttribute("IsAutomaticallyBound", true);

            RemoveChildElement("EventActions");
            AppendChild(eventActions);
        }

        //=====================================================================
        // Method : Import() for PMT (XPDL Importing)
        //=====================================================================
        //---------------------------------------------------------------------
        public bool Import(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            // Returns false for a multiple-type event and true for every other type; the indexed
            // overload below returns the reverse, and its index argument is not read.
            if (bpmnIntermediateEvent.IsEventTypeMultiple)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        //---------------------------------------------------------------------
        public bool Import(BPMNIntermediateEvent bpmnIntermediateEvent, int index)
        {
            if (bpmnIntermediateEvent.IsEventTypeMultiple)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
