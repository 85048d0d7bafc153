/*
 * Groups an element by the process levels it sits on. GetGroupObjects asks the Visio document
 * helper for the element's logical ids and turns each non-empty id into a group keyed by that id.
 * The group's text is the process level name followed by the localized process-level label in
 * angle brackets.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Grouping
{
    /// <summary>
    /// Der Classe entspricht der Detailsicht über Prozessebene.
    /// </summary>
    public class GroupingProcessLevels : Grouping
    {
        /// <summary>
        /// The common constructor
        /// </summary>
        public GroupingProcessLevels()
            : base("ProcessLevels", CoreResourceHelper.Instance.GetStringValue("pm.reporting.grouping.processlevel"))
        {
        }

        /// <summary>
        /// Gibt alle Prozessebene zuerst.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="groupObjectForUncontained"></param>
        /// <param name="visioDocumentHelper"></param>
        /// <returns></returns>
        public override ICollection GetGroupObjects(BPMNElement element, RPGroupObject groupObjectForUncontained, VisioDocumentHelper visioDocumentHelper)
        {
            ArrayList groupObjects = new ArrayList();
            // Each non-empty id yields its own group, so an element on two process levels appears
            // under both; repeated ids are not merged here.
            foreach (string logicalId in visioDocumentHelper.GetLogicalIdsByElement(element))
            {
                if (logicalId != null && logicalId.Length > 0)
                {
                    // Gruppe kreuieren (Text der Gruppe muss gesetzt werden)
                    groupObjects.Add(new RPGroupObject(GroupTextFromLogicalId(logicalId, visioDocumentHelper), logicalId));
                }
            }
            // An element with no usable id goes into the caller's fallback group; when that is
            // null the returned list is empty and the element belongs to no group.
            if (groupObjects.Count == 0 && groupObjectForUncontained != null)
            {
                groupObjects.Add(groupObjectForUncontained);
            }
            return groupObjects;
        }

        private string GroupTextFromLogicalId(string logicalId, VisioDocumentHelper visioDocumentHelper)
        {
            // For a level named Sales the text is "Sales <" + label + ">", where label is the same
            // localized string the constructor passes as the grouping's display name.
            return visioDocumentHelper.GetProcessLevelName(logicalId) + " <" + CoreResourceHelper.Instance.GetStringValue("pm.reporting.grouping.processlevel") + ">";
        }
    }
}
