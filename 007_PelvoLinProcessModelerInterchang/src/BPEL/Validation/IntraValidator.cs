/*
 * Checks one BPMN element at a time against the rules for turning a model into BPEL, and records
 * each problem as a coded violation on the element itself rather than returning a result or
 * throwing. Each Validate overload handles one element kind. Events and tasks that carry a message
 * must use a "Web Service" implementation; that service then goes through
 * ValidateWebServiceConfiguration, which first checks that its three names are non-empty via
 * ValidateWebService and only then looks up the port type and operation in WsdlSuite. Activities
 * and processes share CheckProperties, which reports through two out flags. Flow objects and
 * processes share CheckAssignments, which gathers flags over all assignments so that each
 * assignment code is added at most once per call.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Validation
{
    /// <summary>
    ///   Performs various validations of a single BPMN element.
    /// </summary>
    public class IntraValidator : BPELValidator
    {
        /// <summary>
        ///   Constructs a new IntraValidator object.
        /// </summary>
        /// <param name="wsdlSuite">the WSDLSuite from which information about web services is taken</param>
        public IntraValidator(WSDLSuite wsdlSuite)
            : base(wsdlSuite)
        {
        }

        /// <summary>
        ///   Performs element validation for flow objects.
        /// </summary>
        /// <param name="flowObject">the flow object to validate</param>
        public override void Validate(BPMNFlowObject flowObject)
        {
            // Flow objects hold a single Assignments attribute; the overload below wraps it in a
            // one-element list so the same flag-collecting logic serves both flow objects and
            // processes.
            CheckAssignments(flowObject, flowObject.GetAttributeByName("Assignments"));
        }

        /// <summary>
        ///   Validates a BPMN Start Event.
        /// </summary>
        /// <param name="startEvent">The Start Event to validate.</param>
        public override void Validate(BPMNStartEvent startEvent)
        {
            // Timer, link, conditional and multiple start triggers all share one code. Because
            // this is an else-if chain, the message check runs only when none of them matched, and
            // any other trigger type gets no violation at all.
            if (startEvent.IsEventTypeTimer || startEvent.IsEventTypeLink || startEvent.IsEventTypeConditional ||
                startEvent.IsEventTypeMultiple)
            {
                startEvent.AddViolation(TViolationCode.BPEL111201);
            }
            else if (startEvent.IsEventTypeMessage)
            {
                // Only the exact, case-sensitive string "Web Service" leads to the WSDL check; any
                // other implementation value, including an empty one, gets BPEL193201 instead.
                if (startEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("Implementation")
                    .GetStringAttributeValue().Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(startEvent,
                                                    startEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled(
                                                        "WebService"));
                }
                else
                {
                    startEvent.AddViolation(TViolationCode.BPEL193201);
                }
            }
        }

        /// <summary>
        ///   Validates a BPMN End Event.
        /// </summary>
        /// <param name="endEvent">The End Event to validate.</param>
        public override void Validate(BPMNEndEvent endEvent)
        {
            // End events with a cancel, link or multiple result are rejected; other non-message
            // result types pass with no violation.
            if (endEvent.IsEventTypeCancel || endEvent.IsEventTypeLink || endEvent.IsEventTypeMultiple)
            {
                endEvent.AddViolation(TViolationCode.BPEL112201);
            }
            else if (endEvent.IsEventTypeMessage)
            {
                if (endEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("Implementation")
                    .GetStringAttributeValue().Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(endEvent,
                                                    endEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled(
                                                        "WebService"));
                }
                else
                {
                    endEvent.AddViolation(TViolationCode.BPEL193201);
                }
            }
        }

        /// <summary>
        ///   Validates a BPMN Intermediate Event.
        /// </summary>
        /// <param name="intermediateEvent">The Intermediate Event to validate.</param>
        public override void Validate(BPMNIntermediateEvent intermediateEvent)
        {
            // A None intermediate event gets its own code, BPEL113201, separate from the code for
            // unsupported triggers, and as the first branch of the chain it never reaches the
            // message check.
            if (intermediateEvent.IsEventTypeNone)
            {
                intermediateEvent.AddViolation(TViolationCode.BPEL113201);
            }
            else if (intermediateEvent.IsEventTypeCancel || intermediateEvent.IsEventTypeConditional ||
                     intermediateEvent.IsEventTypeMultiple)
            {
                intermediateEvent.AddViolation(TViolationCode.BPEL113202);
            }
            else if (intermediateEvent.IsEventTypeMessage)
            {
                if (intermediateEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled(
                    "Implementation").GetStringAttributeValue().Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(intermediateEvent,
                                                    intermediateEvent.GetEventDetail().
                                                        GetAttributeByNameIfConditionsFulfilled(
                                                        "WebService"));
                }
                else
                {
                    intermediateEvent.AddViolation(TViolationCode.BPEL193201);
                }
            }
        }

        /// <summary>
        ///   Validates a BPMN activity (Tasks and Subprocesses).
        /// </summary>
        /// <param name="activity">The activity to validate.</param>
        public override void Validate(BPMNActivity activity)
        {
            // Only a MultiInstance loop with Parallel ordering is flagged; a sequential
            // multi-instance loop or any other loop type passes this check.
            if (activity.GetAttributeByName("LoopType").GetStringAttributeValue().Equals(
                "MultiInstance") &&
                activity.GetAttributeByName("MI_Ordering").GetStringAttributeValue().Equals(
                    "Parallel"))
            {
                activity.AddViolation(TViolationCode.BPEL120201);
            }

            // CheckProperties assigns both out flags on every path before it returns, so they need
            // no initial value here.
            bool noNameOrType;
            bool correlation;
            CheckProperties(activity.GetAttributeByName("Properties"),
                            out noNameOrType, out correlation);

            if (noNameOrType)
            {
                activity.AddViolation(TViolationCode.BPEL120202);
            }
            // ValidationUtil checks duplicate names on the activity itself rather than on the
            // Properties attribute, so this check runs whatever CheckProperties reported.
            if (ValidationUtil.HasDuplicatePropertyNames(activity))
            {
                activity.AddViolation(TViolationCode.BPEL120203);
            }
            if (correlation)
            {
                activity.AddViolation(TViolationCode.BPEL120204);
            }
        }

        /// <summary>
        ///   Validates a BPMN Subprocess.
        /// </summary>
        /// <param name="subProcess">The subprocess to be validated.</param>
        public override void Validate(BPMNSubProcess subProcess)
        {
            // The three checks are independent rather than an else-if chain, so one subprocess can
            // receive all three codes. BPEL121202 needs both Embedded and AdHoc, while a reusable
            // subprocess is flagged on that alone.
            if (subProcess.GetAttributeByName("IsATransaction").GetBoolAttributeValue())
            {
                subProcess.AddViolation(TViolationCode.BPEL121201);
            }
            if (subProcess.IsEmbedded() && subProcess.GetAttributeByName("AdHoc").GetBoolAttributeValue())
            {
                subProcess.AddViolation(TViolationCode.BPEL121202);
            }
            if (subProcess.IsReusable())
            {
                subProcess.AddViolation(TViolationCode.BPEL121203);
            }
        }

        /// <summary>
        ///   Performs validations on a task.
        /// </summary>
        /// <param name="task">The task to validate.</param>
        public override void Validate(BPMNTask task)
        {
            // The task type is matched case-sensitively against fixed names, and a type that
            // matches none of the branches gets no violation. Service, Receive, Send and User
            // tasks all go through the same Web Service check.
            string taskType = task.GetTaskType();

            if (taskType.Equals("Manual"))
            {
                task.AddViolation(TViolationCode.BPEL122201);
            }
            else if (taskType.Equals("None") || taskType.Equals("Script"))
            {
                task.AddViolation(TViolationCode.BPEL122202);
            }
            else if (taskType.Equals("Service"))
            {
                if (
                    task.GetAttributeByNameIfConditionsFulfilled("Implementation").GetStringAttributeValue()
                        .Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(task, task.GetAttributeByNameIfConditionsFulfilled(
                                                              "WebService"));
                }
                else
                {
                    task.AddViolation(TViolationCode.BPEL193201);
                }
            }
            else if (taskType.Equals("Receive"))
            {
                if (
                    task.GetAttributeByNameIfConditionsFulfilled("Implementation").GetStringAttributeValue()
                        .Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(task, task.GetAttributeByNameIfConditionsFulfilled(
                                                              "WebService"));
                }
                else
                {
                    task.AddViolation(TViolationCode.BPEL193201);
                }
            }
            else if (taskType.Equals("Send"))
            {
                if (
                    task.GetAttributeByNameIfConditionsFulfilled("Implementation").GetStringAttributeValue()
                        .Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(task, task.GetAttributeByNameIfConditionsFulfilled(
                                                              "WebService"));
                }
                else
                {
                    task.AddViolation(TViolationCode.BPEL193201);
                }
            }
            else if (taskType.Equals("User"))
            {
                if (
                    task.GetAttributeByNameIfConditionsFulfilled("Implementation").GetStringAttributeValue()
                        .Equals("Web Service"))
                {
                    ValidateWebServiceConfiguration(task, task.GetAttributeByNameIfConditionsFulfilled(
                                                              "WebService"));
                }
                else
                {
                    task.AddViolation(TViolationCode.BPEL193201);
                }
                // The performers check does not depend on the implementation outcome, so a User
                // task can get both BPEL193201 and BPEL122204. A single performer is enough to
                // trigger it.
                if (task.GetAttributeByName("Performers").GetAttributeValuesCollection().Count > 0)
                {
                    task.AddViolation(TViolationCode.BPEL122204);
                }
            }
        }

        /// <summary>
        ///   Performs validations on a BPMN gateway.
        /// </summary>
        /// <param name="gateway">The gateway to validate.</param>
        public override void Validate(BPMNGateway gateway)
        {
            // Complex gateways are the only kind flagged here; every other gateway type passes.
            if (gateway.IsComplexGateway())
            {
                gateway.AddViolation(TViolationCode.BPEL134201);
            }
        }

        /// <summary>
        ///   Performs validations on a pool.
        /// </summary>
        /// <param name="pool">The pool to validate.</param>
        public override void Validate(BPMNPool pool)
        {
            // A pool without a process, or one whose process has no graphical elements, is skipped
            // entirely, so an empty pool yields no violation.
            if (pool.HasProcess())
            {
                if (pool.GetProcess().GraphicalElementsCount > 0)
                {
                    SystemDefinedAttribute processAttr = pool.GetSystemDefinedAttributeByType(
                        SystemDefinedAttribute.AttributeType.PROCESS_REF);

                    // The short-circuit order matters: the attribute is tested for null, then its
                    // value, and only then cast to string and its length read. Reordering these
                    // tests would dereference null. An empty string counts the same as a missing
                    // reference.
                    if (processAttr == null || processAttr.Value == null || ((string) processAttr.Value).Length == 0)
                    {
                        pool.AddViolation(TViolationCode.BPEL141202);
                    }
                    if (pool.GetProcess().IsUnnamed())
                    {
                        pool.AddViolation(TViolationCode.BPEL141203);
                    }
                }
            }
        }

        /// <summary>
        ///   Performs validations on a BPMN process.
        /// </summary>
        /// <param name="process">The process to validate.</param>
        public override void Validate(BPMNProcess process)
        {
            // A process with no graphical elements skips every check below, including the
            // assignment check.
            if (process.GraphicalElementsCount > 0)
            {
                string processType = process.GetAttributeByName("ProcessType").GetStringAttributeValue();
                // Only Private and Abstract are accepted; any other value, including an empty
                // string, gets BPEL180201.
                if (!processType.Equals("Private") &&
                    !processType.Equals("Abstract"))
                {
                    process.AddViolation(TViolationCode.BPEL180201);
                }
                if (process.GetAttributeByName("AdHoc").GetBoolAttributeValue())
                {
                    process.AddViolation(TViolationCode.BPEL180202);
                }

                bool noNameOrType;
                bool correlation;
                CheckProperties(process.GetAttributeByName("Properties"), out noNameOrType, out correlation);

                if (noNameOrType)
                {
                    process.AddViolation(TViolationCode.BPEL180203);
                }
                if (ValidationUtil.HasDuplicatePropertyNames(process))
                {
                    process.AddViolation(TViolationCode.BPEL180204);
                }
                if (correlation)
                {
                    process.AddViolation(TViolationCode.BPEL180205);
                }

                // Processes check assignments only when they contain graphical elements, whereas
                // the flow-object overload always checks them.
                CheckAssignments(process, process.GetAttributeByName("Assignments"));
            }
        }


        /// <summary>
        ///   Checks if the configuration of the web service is correct and checks also, if the defined portType and operation
        ///   exists in the WSDL file.
        /// </summary>
        /// <param name="flowObject">the flow object which contains the web service</param>
        /// <param name="webService">the BPMN web service structure</param>
        private void ValidateWebServiceConfiguration(BPMNFlowObject flowObject, BPMNAttribute webService)
        {
            // These start as null because ref arguments must be definitely assigned;
            // ValidateWebService overwrites them only when the WebService attribute is not null.
            string partnerLinkTypeName = null;
            string portTypeName = null;
            string operationIdentifier = null;

            bool wellFormedWebService = ValidateWebService(flowObject, webService, ref partnerLinkTypeName,
                                                           ref portTypeName, ref operationIdentifier);

            // A malformed service has already received BPEL193202 inside ValidateWebService, and
            // skipping the lookup means the same service never also gets BPEL193205.
            if (wellFormedWebService)
            {
                // operationExists starts false, so three cases all produce BPEL193205: no WSDL
                // suite, an unknown port type, or an operation missing from a known port type. For
                // example, if the port type is found but GetOperationByName returns null for the
                // operation name, the flag stays false and the violation is added.
                bool operationExists = false;
                if (WsdlSuite != null)
                {
                    WSDLPortType portType = WsdlSuite.GetPortType(portTypeName);
                    if (portType != null)
                    {
                        operationExists = (portType.GetOperationByName(operationIdentifier) != null);
                    }
                }
                if (!operationExists)
                {
                    flowObject.AddViolation(TViolationCode.BPEL193205);
                }
            }
        }

        /// <summary>
        ///   Checks if the web service is constructed correctly considering if the reference to the partnerLinkType is set and
        ///   the reference to the port type and the operation name.
        /// </summary>
        /// <param name="flowObject">the flow object which contains the web service</param>
        /// <param name="webService">the BPMN web service structure</param>
        /// <param name="partnerLinkTypeName">the partner link type name</param>
        /// <param name="portTypeName">the port type name</param>
        /// <param name="operationIdentifier">the operation name</param>
        /// <returns> <code>true</code>, if everything has been set correct or <code>false</code>, if something is wrong configured
        /// </returns>
        private bool ValidateWebService(BPMNFlowObject flowObject, BPMNAttribute webService,
                                        ref string partnerLinkTypeName,
                                        ref string portTypeName, ref string operationIdentifier)
        {
            // The result defaults to true, so a null WebService attribute counts as well-formed
            // and the caller's names stay null.
            bool wellFormedWebService = true;

            if (webService != null)
            {
                // The participant is read as the partner link type and the interface as the port
                // type. Only the port type and operation names are used afterwards; the partner
                // link type name matters only for the emptiness check below.
                partnerLinkTypeName = SupportingTypeUtil.Instance.GetWebServiceParticipant(webService);
                portTypeName = SupportingTypeUtil.Instance.GetWebServiceInterface(webService);
                operationIdentifier = SupportingTypeUtil.Instance.GetWebServiceOperation(webService);

                // A single empty name is enough to fail the check, and the violation is added once
                // even when all three names are empty. Length is read directly, so the helper
                // results are used as non-null strings.
                if (partnerLinkTypeName.Length == 0 || portTypeName.Length == 0 || operationIdentifier.Length == 0)
                {
                    flowObject.AddViolation(TViolationCode.BPEL193202);
                    wellFormedWebService = false;
                }
            }
            return wellFormedWebService;
        }

        /// <summary>
        ///   Checks if SupportingType properties attribute is well formed and outputs if some SupportingType properties violate
        ///   some validation rules.
        /// </summary>
        /// <param name="propertiesAttr">The SupportingType properties BPMN attribute to check.</param>
        /// <param name="noNameOrType">Outputs if some SupportingType properties has no VariableName and/or no TypeDefinition.</param>
        /// <param name="correlation">Outputs if some SupportingType properties has the correlation attribute.</param>
        private void CheckProperties(BPMNAttribute propertiesAttr, out bool noNameOrType, out bool correlation)
        {
            // The false defaults mean a null or empty Properties attribute reports no problems.
            noNameOrType = false;
            correlation = false;

            if (propertiesAttr != null && propertiesAttr.GetAttributeValuesCollection().Count > 0)
            {
                foreach (IBPMNAttributeValue attributeValue in propertiesAttr.GetAttributeValuesCollection())
                {
                    // Values that are not BPMNSupportingType are skipped without any violation.
                    if (attributeValue is BPMNSupportingType)
                    {
                        string currName = ((BPMNSupportingType) attributeValue).GetAttributeByName(
                            "Name").GetStringAttributeValue();
                        string currType = ((BPMNSupportingType) attributeValue).GetAttributeByName(
                            "Type").GetStringAttributeValue();

                        // Null and empty count alike for both name and type. The flag is sticky:
                        // once any property sets it, later properties cannot clear it. For
                        // example, with three properties where only the second lacks a Type, the
                        // result is true.
                        if (currName == null || currName.Length == 0 || currType == null || currType.Length == 0)
                        {
                            noNameOrType = true;
                        }

                        // The Correlation attribute is fetched only if its conditions hold; a null
                        // result is treated as no correlation.
                        BPMNAttribute correlationAttr = ((BPMNSupportingType) attributeValue).
                            GetAttributeByNameIfConditionsFulfilled("Correlation");

                        // Like noNameOrType, this flag stays true once any single property has
                        // correlation set.
                        if (correlationAttr != null && correlationAttr.GetBoolAttributeValue())
                        {
                            correlation = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Checks if the Assignments attribute is well formed and validates the elements in it.
        /// </summary>
        /// <param name="element">The BPMNElement containing the attribute to check.</param>
        /// <param name="assignmentsAttr">The Assignments BPMN attribute to validate.</param>
        private void CheckAssignments(BPMNElement element, BPMNAttribute assignmentsAttr)
        {
            // ArrayList.Add accepts null, so a null Assignments attribute becomes a one-element
            // list holding null, which the loop in the overload below skips.
            ArrayList list = new ArrayList();
            list.Add(assignmentsAttr);
            CheckAssignments(element, list);
        }

        /// <summary>
        ///   Checks if the Assignments attribute is well formed and validates the elements in it.
        /// </summary>
        /// <param name="element">The BPMNElement containing the attributes to check.</param>
        /// <param name="assignmentsAttributes">The Assignments BPMN attribute(s) to validate.</param>
        private void CheckAssignments(BPMNElement element, ICollection assignmentsAttributes)
        {
            // The four flags gather results across every attribute and every assignment. Codes are
            // added only after the loops finish, so each code appears at most once per call,
            // however many assignments fail. For example, five assignments with Property targets
            // still give a single BPEL191201.
            bool targetPropertyViolated = false;
            bool targetVariableViolated = false;
            bool sourceExpressionViolated = false;
            bool sourceVariableViolated = false;


            // foreach casts each element to BPMNAttribute, so the collection must hold only
            // BPMNAttribute instances or nulls.
            foreach (BPMNAttribute assignmentsAttr in assignmentsAttributes)
            {
                if (assignmentsAttr != null && assignmentsAttr.GetAttributeValuesCollection().Count > 0)
                {
                    foreach (IBPMNAttributeValue attributeValue in assignmentsAttr.GetAttributeValuesCollection())
                    {
                        if (attributeValue is BPMNSupportingType)
                        {
                            BPMNSupportingType assignment = (BPMNSupportingType) attributeValue;

                            // A Property target is always flagged. A Variable target is flagged
                            // only when To yields no variable name, and other target types pass.
                            // The target and source checks are separate if statements, so one
                            // assignment can set both a target flag and a source flag.
                            if (assignment.GetAttributeByName("TargetType").GetStringAttributeValue()
                                .Equals("Property"))
                            {
                                targetPropertyViolated = true;
                            }
                            else if (assignment.GetAttributeByName("TargetType").GetStringAttributeValue()
                                     .Equals("Variable"))
                            {
                                string targetVarName = SupportingTypeUtil.Instance.GetVariableName(
                                    assignment.GetAttributeByNameIfConditionsFulfilled("To"));
                                if (targetVarName == null || targetVarName.Length == 0)
                                {
                                    targetVariableViolated = true;
                                }
                            }

                            // An Expression source is flagged when HasEmptyExpressionBody judges
                            // the From body empty. A Variable source is flagged when From yields a
                            // null or empty variable name. Any other source type passes.
                            if (assignment.GetAttributeByName("SourceType").GetStringAttributeValue()
                                .Equals("Expression"))
                            {
                                if (SupportingTypeUtil.Instance.HasEmptyExpressionBody(
                                    assignment.GetAttributeByNameIfConditionsFulfilled("From")))
                                {
                                    sourceExpressionViolated = true;
                                }
                            }
                            else if (
                                assignment.GetAttributeByName("SourceType").GetStringAttributeValue().
                                    Equals("Variable"))
                            {
                                string sourceVarName = SupportingTypeUtil.Instance.GetVariableName(
                                    assignment.GetAttributeByNameIfConditionsFulfilled("From"));
                                if (sourceVarName == null || sourceVarName.Length == 0)
                                {
                                    sourceVariableViolated = true;
                                }
                            }
                        }
                    }
                }
            }

            // The codes are added in a fixed order, BPEL191201 through BPEL191204, whatever order
            // the failing assignments appeared in.
            if (targetPropertyViolated)
            {
                element.AddViolation(TViolationCode.BPEL191201);
            }
            if (targetVariableViolated)
            {
                element.AddViolation(TViolationCode.BPEL191202);
            }
            if (sourceExpressionViolated)
            {
                element.AddViolation(TViolationCode.BPEL191203);
            }
            if (sourceVariableViolated)
            {
                element.AddViolation(TViolationCode.BPEL191204);
            }
        }
    }
}
