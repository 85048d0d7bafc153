/*
 * Sorts a report element under the lane groups it belongs to. A flow object gets one group per
 * lane it lies in, and a lane gets its parent lane. Either kind falls back to a shared "no lane"
 * group when nothing is found. Other element types get the caller's group for uncontained
 * elements, or an empty collection when that is null.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Grouping
{
    public class GroupingLanes : Grouping
    {
        public GroupingLanes() : base("Lanes", CoreResourceHelper.Instance.GetStringValue("pm.reporting.grouping.lane")) { }

        public override ICollection GetGroupObjects(BPMNElement element, RPGroupObject groupObjectForUncontained, VisioDocumentHelper visioDocumentHelper)
        {
            ArrayList result = new ArrayList();
            // A flow object lying in several lanes appears in each of their groups.
            if (element is BPMNFlowObject)
            {
                foreach (BPMNLane currentLane in ((BPMNFlowObject)element).GetLanes())
                {
                    result.Add(new RPGroupObject(currentLane));
                }
            }
            else if (element is BPMNLane)
            {
                BPMNLane currentLane = (BPMNLane)element;
                if (currentLane.HasParentLane())
                {
                    result.Add(new RPGroupObject(currentLane.GetParentLane()));
                }
            }
            if (result.Count == 0)
            {
                // A top-level lane or a flow object outside every lane lands here, so neither kind
                // is left without a group.
                if ((element is BPMNFlowObject) || (element is BPMNLane))
                {
                    result.Add(new RPGroupObject(CoreResourceHelper.Instance.GetStringValue("pm.reporting.group.nolane"), CoreResourceHelper.Instance.GetStringValue("pm.reporting.group.nolane"), true));
                }
            }
            // The result can only be empty here for elements that are neither flow objects nor
            // lanes.
            if ((result.Count == 0) && (groupObjectForUncontained != null))
            {
                result.Add(groupObjectForUncontained);
            }
            return result;
        }

        public override bool IsGroupElement(BPMNElement element)
        {
            return (element is BPMNLane);
        }

    }
}
