/*
 * Turns BPMN attribute values (task types, event triggers, gateway types, association directions
 * and sequence flow condition types) into localized display strings for menu entries. Each value
 * is mapped to a resource key and looked up through CoreResourceHelper. Matching is exact and
 * case-sensitive. Any value with no case of its own, including null (a switch on a null string
 * takes the default branch), falls back to a default key.
 */
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
    /// <summary>
    /// Holds no state; every method is static and independent of the others.
    /// </summary>
    class MenuAttributeMapper
    {
        /// <summary>
        /// Eight task type names have their own keys. Any other value, such as "manual" in lower
        /// case or an empty string, gives the "none" text.
        /// </summary>
        public static string GetLocalizedTaskType(string bpmnSpecTaskType)
        {
            switch (bpmnSpecTaskType)
            {
                case "Abstract":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.abstract");
                case "Manual":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.manual");
                case "Receive":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.receive");
                case "Reference":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.reference");
                case "Script":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.script");
                case "Send":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.send");
                case "Service":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.service");
                case "User":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.user");
                default:
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype.none");
            }
        }

        /// <summary>
        /// Ten trigger names have their own keys. An unknown or null trigger gives the "none" text,
        /// so events without a trigger and unrecognized triggers look the same in the menu.
        /// </summary>
        public static string GetLocalizedTrigger(string bpmnSpecTrigger)
        {
            switch (bpmnSpecTrigger)
            {
                case "Cancel":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.cancel");
                case "Compensation":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.compensation");
                case "Conditional":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.conditional");
                case "Error":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.error");
                case "Link":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.link");
                case "Message":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.message");
                case "Multiple":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.multiple");
                case "Signal":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.signal");
                case "Terminate":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.terminate");
                case "Timer":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.timer");
                default:
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.none");
            }
        }

        /// <summary>
        /// "Data" maps to the exclusive key, and so does the default branch. An unknown or null
        /// gateway type therefore shows as exclusive, not as "none". "Event" uses the event-based
        /// key.
        /// </summary>
        public static string GetLocalizedGatewayType(string bpmnSpecGatewayType)
        {
            switch (bpmnSpecGatewayType)
            {
                case "Complex":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype.complex");
                case "Inclusive":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype.inclusive");
                case "Parallel":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype.parallel");
                case "Data":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype.exclusive");
                case "Event":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype.eventbased");
                default:
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype.exclusive");
            }
        }

        /// <summary>
        /// Only "One" and "Both" have their own keys; every other value, including null, shows the
        /// "none" text.
        /// </summary>
        public static string GetLocalizedAssociationDirection(string bpmnSpecAssociationDirection)
        {
            switch (bpmnSpecAssociationDirection)
            {
                case "One":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.association.direction.one");
                case "Both":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.association.direction.both");
                default:
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.association.direction.none");
            }
        }

        /// <summary>
        /// Only "Default" and "Expression" have their own keys; any other value, including null or
        /// an empty string, gives the "none" text.
        /// </summary>
        public static string GetLocalizedSequenceFlowConditionType(string bpmnSpecSequenceFlowConditionType)
        {
            switch (bpmnSpecSequenceFlowConditionType)
            {
                case "Default":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sequenceflow.conditiontype.default");
                case "Expression":
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sequenceflow.conditiontype.expression");
                default:
                    return CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sequenceflow.conditiontype.none");
            }
        }
    }
}
