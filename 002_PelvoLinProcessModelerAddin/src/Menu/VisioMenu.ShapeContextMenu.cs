/*
 * Fills the shape context menu for the current Visio selection by appending buttons and popups
 * through this partial class's helpers, so the order of calls below is the order in which entries
 * appear. The first selected BPMN shape is resolved to its element in the active document's
 * element model. A selection with no BPMN shape can yield only a title block entry, and risk or
 * control shapes are handed to a separate builder. One selected shape gets entries chosen by
 * element type, element state and licensed features, while several shapes get only conversion
 * popups. Both paths then share a common section, an implementation popup, custom entries and a
 * closing notification.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using System.Collections.Specialized;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.XPDL;
using MSP = Interop.MSProject;
using XPDL20Manager = PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Repository.Util;

namespace PelvoLin.ProcessModeler.Addin.Menu {
    public partial class VisioMenu {
        /// <summary>
        /// Reads selection and document state on every call and returns nothing; it only appends to
        /// the menu being built, so it must run while that menu accepts additions. The three early
        /// returns also skip the common section, the custom entries and the closing notification.
        /// </summary>
        private void AddContextForShape() {
            // Selected shapes from the flag-taking overload of GetSelectedShapes. Its first entry
            // decides which element the single-selection entries describe.
            ArrayList shapes = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(true);

            // An empty list means either nothing is selected or only shapes outside that list are
            // selected. The second lookup also includes non-BPMN shapes, which tells these two
            // cases apart.
            if (shapes.Count == 0) {
                // nothing, or non BPMN shape is selected in the Visio document (Title Block?)
                ArrayList selectedShapes = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes();

                // The title block entry needs both the TitleBlock license feature and exactly one
                // selected shape. With two or more such shapes selected, or without the feature,
                // the menu gets nothing from this method.
                if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock) && selectedShapes.Count == 1) {
                    // The type is read from the Visio shape itself rather than from the element
                    // model.
                    int shapeType = VisioDocumentHelper.GetShapeTypeByShape((Shape)selectedShapes[0]);

                    if (shapeType == (int)BPMNShapeType.TitleBlock) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_OPEN_TITLEBLOCK_FORM,
                                                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.titleblock"),
                                                        true);
                    }
                }
                // Every path through this branch ends here, so a selection with no BPMN shape gets
                // neither the common section nor the closing notification.
                return;
            }

            // Only the first shape picks the element. In a multi-selection, the other shapes are
            // examined later by the conversion loops and by the custom entry collection.
            Shape selectedShape = (Shape)shapes[0];
            // visGetOrMakeGUID returns the shape's unique ID and creates one if the shape has none
            // yet, so there is always a key to look up. The model can still return null for it,
            // which the checks below handle.
            BPMNElement selectedElement = VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(selectedShape.UniqueID[(short)VisUniqueIDArgs.visGetOrMakeGUID]);

            // this is a RiskControl, which does not have a diagram entry in the element model
            if (selectedElement == null && shapes.Count == 1 && VisioDocumentHelper.GetShapeTypeId((Shape)shapes[0]) == (int)BPMNShapeType.Risk || VisioDocumentHelper.GetShapeTypeId((Shape)shapes[0]) == (int)BPMNShapeType.Control) {
                // Risk and control shapes get their own menu. Returning here skips every entry
                // below, including the closing notification.
                this.AddContextForRiskControlShape((Shape)shapes[0]);
                return;
            }

            // Any other shape without a model element gets no entries and no notification.
            if (selectedElement == null) {
                return;
            }

            // is just 1 shape selected/opened
            bool justOne = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes().Count == 1;
            
            // justOne comes from the count of the parameterless GetSelectedShapes, not from
            // shapes, and it also gates the implementation popup further down. With one shape the
            // menu is built from the element's type and state; otherwise only conversion popups
            // for homogeneous selections are offered.
            if (justOne) {
                // Go to identical is offered when the element has a repository identity or is
                // drawn by two or more shapes. Example: a lane placed twice has Shapes.Count 2 and
                // gets the plain label. A single repository-identical shape with the repository
                // enabled gets the label that includes the reference revision.
                if (selectedElement.IsRepositoryIdentical || selectedElement.Shapes.Count >= 2) {
                    if (selectedElement.IsRepositoryIdentical && selectedElement.Shapes.Count == 1 && Configuration.UseRepository) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_IDENTICAL, string.Format(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.identical.repository"), selectedElement.GetReferenceRevisionAsDisplayString()));
                    } else {
                        // Also reached when the element is repository-identical but the repository
                        // is disabled, or when it has several shapes.
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_IDENTICAL, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.identical"));
                    }
                }

                // For link intermediate events, whether the link ID is null or empty decides which
                // entries appear. An empty ID gives attach; a set ID gives go to partner plus
                // detach. Exactly one of the two groups is therefore shown.
                if (selectedElement is BPMNIntermediateEvent && ((BPMNEvent)selectedElement).IsEventTypeLink) {
                    if (((BPMNEvent)selectedElement).GetLinkID() != null && ((BPMNEvent)selectedElement).GetLinkID() != "") {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_LINK_PARTNER, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.partner"));
                    }

                    if (((BPMNEvent)selectedElement).GetLinkID() == null || ((BPMNEvent)selectedElement).GetLinkID() == "") {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_ATTACH_LINK_PARTNER, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.partner.attach"));
                    }

                    if (((BPMNEvent)selectedElement).GetLinkID() != null && ((BPMNEvent)selectedElement).GetLinkID() != "") {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_DETACH_LINK_PARTNER, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.partner.detach"));
                    }
                }

                // Collapsed subprocess entries. A null or empty LogicalSheetId means there is no
                // sheet id for the content, and a non-null GetSubProcessRef means a target is set.
                if (selectedElement is BPMNSubProcess && ((BPMNSubProcess)selectedElement).IsCollapsed) {
                    BPMNSubProcess subProcess = (BPMNSubProcess)selectedElement;

                    // Go to expanded needs an embedded subprocess that already has a non-empty
                    // sheet id.
                    if (subProcess.IsEmbedded() && subProcess.LogicalSheetId != null && !subProcess.LogicalSheetId.Equals("")) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_SHEET, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.expanded"));
                    }

                    // For reference or reusable subprocesses that have a target, a target without
                    // a diagram reference navigates inside the document. A diagram reference gets
                    // a navigation entry only when the repository is enabled, and its label
                    // includes the revision.
                    if (subProcess.IsReference() || subProcess.IsReusable()) {
                        // There is a target diagram
                        if (subProcess.GetSubProcessRef() != null) {
                            // Internal reference
                            if (!subProcess.HasDiagramRef()) {
                                this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_REFERENCE, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.refered"));
                                // reference to repository
                            } else if (Configuration.UseRepository) {
                                this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_REFERENCE, string.Format(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.refered.repository"), selectedElement.GetReferenceRevisionAsDisplayString()));
                            }
                        }
                    }

                    // Offers opening the referenced subprocess's own sheet when the target is
                    // itself an embedded subprocess with a non-empty sheet id. The selected
                    // subprocess only needs a non-null sheet id here, so an empty one passes this
                    // test.
                    if (subProcess.IsReference() && (subProcess.GetSubProcessRef() is BPMNSubProcess) && ((BPMNSubProcess)subProcess.GetSubProcessRef()).IsEmbedded() && subProcess.LogicalSheetId != null && ((BPMNSubProcess)subProcess.GetSubProcessRef()).LogicalSheetId != null && !((BPMNSubProcess)subProcess.GetSubProcessRef()).LogicalSheetId.Equals("")) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_OPEN_REFERENCED_SUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.expand.refered"));
                    }

                    // With no sheet id and no target, a new sheet can be created. Its command id
                    // is derived from the go to sheet id rather than defined separately.
                    if (subProcess.LogicalSheetId == null || subProcess.LogicalSheetId.Equals("")) {
                        if (subProcess.GetSubProcessRef() == null) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_SHEET + 2, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.new.sheet"));
                        }
                    }

                    // Attach is offered whenever no target is set, whatever the sheet id.
                    if (subProcess.GetSubProcessRef() == null) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_ATTACH_SUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sheet.attach"));
                    }

                    // Detach uses the same test as go to expanded above, so these two entries
                    // always appear together.
                    if (subProcess.IsEmbedded() && subProcess.LogicalSheetId != null && !subProcess.LogicalSheetId.Equals("")) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_DETACH_SUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sheet.detach"));
                    }

                    // Refer is offered only while no sheet id is set.
                    if (subProcess.LogicalSheetId == null || subProcess.LogicalSheetId.Equals("")) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_REFER_SUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.subprocess.refer"));
                    }

                    // Unrefer repeats the outer test of the go to reference block. It also appears
                    // when a diagram reference hides that navigation entry because the repository
                    // is off.
                    if (subProcess.IsReference() || subProcess.IsReusable()) {
                        if (subProcess.GetSubProcessRef() != null) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_UNREFER_SUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.subprocess.unrefer"));
                        }
                    }
                }

                // Applies to collapsed and expanded subprocesses alike, unlike the block above.
                if (selectedElement is BPMNSubProcess) {
                    // referenced by menu entry "Show referencing elements"
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_SHOW_REFERENCINGELEMENTS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.show.referencing.elements"));
                }

                // Task references follow the subprocess pattern. A repository reference gets a
                // navigation entry only when the repository is enabled, and its label includes the
                // revision.
                if (selectedElement is BPMNTask) {
                    BPMNTask task = (BPMNTask)selectedElement;

                    if (task.IsReference() && task.GetTaskRef() != null) {
                        if (!task.IsRepositoryReference()) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_TASKREF, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.refered"));
                        } else if(Configuration.UseRepository) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_GO_TO_TASKREF, string.Format(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.refered.repository"), selectedElement.GetReferenceRevisionAsDisplayString()));
                        }
                    }

                    // Refer is present for every task, while unrefer appears only once a target
                    // exists.
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_REFER_TASK, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.refer"));

                    if (task.IsReference() && task.GetTaskRef() != null) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_UNREFER_TASK, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.unrefer"));
                    }

                    // referenced by menu entry "Show referencing elements"
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_SHOW_REFERENCINGELEMENTS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.show.referencing.elements"));
                }

                // Gateway conditions for an activity with more than one outgoing sequence flow.
                // For example, two outgoing flows show the entry and one does not. Gateways get
                // the same command further down without the count test.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)) {
                    if (selectedElement is BPMNActivity && selectedElement.CountOutgoingSequenceFlows() > 1) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_GATEWAY_CONDITIONS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.conditions"));
                    }
                }

                // Compensation events: an intermediate or end event already tied to an activity
                // offers detach. Otherwise, attach is offered for every end event, but for an
                // intermediate event only when HasTarget is false.
                if ((selectedElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)selectedElement).IsEventTypeCompensation) || (selectedElement is BPMNEndEvent && ((BPMNEndEvent)selectedElement).IsEventTypeCompensation)) {
                    if ((selectedElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)selectedElement).HasActivity()) || (selectedElement is BPMNEndEvent && ((BPMNEndEvent)selectedElement).HasActivity())) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_DETACH_EVENT_ACTIVITY, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.detach.activity"));
                    } else if(!(selectedElement is BPMNIntermediateEvent) || !((BPMNIntermediateEvent)selectedElement).HasTarget()) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_ATTACH_EVENT_ACTIVITY, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.attach.activity"));
                    }
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)) {
                    // Flip direction is offered for any connecting object, under the Convenience
                    // license.
                    if(selectedElement is BPMNConnectingObject){
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONNECTION_FLIP_DIRECTION, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.connection.flipdirection"));
                    }
                }
                
                // Artifacts and swimlanes can be declared identical with a repository element.
                // Detach identity uses the same idea as go to identical above: a repository
                // identity, or more than one shape.
                if (selectedElement is BPMNArtifact || selectedElement is BPMNSwimlane) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_IS_REPOSITORY_IDENTICAL_WITH, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.is.identical.with"));

                    if (selectedElement.IsRepositoryIdentical || selectedElement.Shapes.Count > 1) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_DETACH_IDENTITY, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.detach.identity"));
                    }

                    // referenced by menu entry "Show referencing elements"
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_SHOW_REFERENCINGELEMENTS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.show.referencing.elements"));
                }
                
                if (selectedElement is BPMNSwimlane) {
                    // The text orientation of the clicked shape decides which entry shows:
                    // horizontal text offers vertical and vice versa, so only one of the two
                    // appears.
                    if (VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.IsTextHorizontalOriented(selectedShape)) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_VERTICAL_ORIENTATION, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.orientation.vertical"));
                    } else {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_HORIZONTAL_ORIENTATION, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.orientation.horizontal"));
                    }
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)) {
                    if (selectedElement is BPMNGateway) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_GATEWAY_CONDITIONS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.conditions"));
                    }
                }

                // The attribute window and documentation entries both pass a toolbar reference
                // constant alongside the command id.
                if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer)) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_OPEN_ATTRIBUTEWINDOW, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.attributes"), CommandMenuConstants.TOOLBARREF_OPENATTRIBUTEWINDOW, true);
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_DOCUMENTATION, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.documentation"), CommandMenuConstants.TOOLBARREF_DOCUMENTATION, false);
                }

                // Breakpoints need the Simulation feature, a flow object and a simulator that
                // currently allows editing. Without an open simulation form there is nothing to
                // look up, so add breakpoint is shown.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation) && selectedElement is BPMNFlowObject && VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.CanEditBreakpoints) {
                    if (VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm != null && VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm.BreakpointControl.HasBreakpoint((BPMNFlowObject)selectedElement)) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_REMOVE_BREAKPOINT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.remove.breakpoint"));
                    } else {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_ADD_BREAKPOINT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.add.breakpoint"));
                    }
                }
                
                
                
                // In the loop type popup, each choice goes through
                // AddCommandBarOrSelectedCommandBarButton. Its last argument marks the choice that
                // matches the activity's current loop type.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNActivity) {
                    this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.activity.looptype"), false);
                    this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_LOOPTYPE_NONE, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.activity.looptype.none"), ((BPMNActivity) selectedElement).IsLoopTypeNone);
                    this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_LOOPTYPE_STANDARD, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.activity.looptype.standard"), ((BPMNActivity) selectedElement).IsLoopTypeStandard);
                    this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_LOOPTYPE_PARALLEL, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.activity.looptype.multiinstance"), ((BPMNActivity) selectedElement).IsLoopTypeParallel);
                    this.CloseCommandBarPopup();
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNTask) {
                    // Task type choices come from the TaskType attribute. Without it no popup is
                    // opened, which keeps OpenCommandBarPopup and CloseCommandBarPopup paired.
                    BPMNAttribute bpmnAttributeTt = selectedElement.GetAttributeByName("TaskType");

                    if (bpmnAttributeTt != null) {
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.task.tasktype"), false);
                        // Command ids are consecutive from the attribute window id plus the task
                        // type shift, in GetAllowedValues order. The first allowed value gets the
                        // base id and the third gets base + 2.
                        int ctr = CommandMenuConstants.CMDID_OPEN_ATTRIBUTEWINDOW + CommandMenuConstants.CMDIDSHIFT_TT;
                        string selTaskType = bpmnAttributeTt.GetStringAttributeValue();

                        foreach (string tt in bpmnAttributeTt.GetAllowedValues()) {
                            // A value is marked when it equals the attribute's current string
                            // value exactly, including case.
                            this.AddCommandBarOrSelectedCommandBarButton(ctr++, MenuAttributeMapper.GetLocalizedTaskType(tt), tt.Equals(selTaskType));
                        }

                        this.CloseCommandBarPopup();
                    }
                }

                // The transaction entry is a toggle: AddSelectedCommandBarButton shows it checked
                // while the flag is set. The ad hoc toggle is offered only for embedded
                // subprocesses.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNSubProcess) {
                    if (((BPMNSubProcess)selectedElement).IsATransaction) {
                        this.AddSelectedCommandBarButton(CommandMenuConstants.CMDID_SUBPROCESS_ISATRANSACTION, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.subprocess.isatransaction"));
                    } else {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_SUBPROCESS_ISATRANSACTION, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.subprocess.isatransaction"));
                    }

                    if (((BPMNSubProcess) selectedElement).IsEmbedded()) {
                        if (((BPMNSubProcess) selectedElement).IsAdHoc) {
                            this.AddSelectedCommandBarButton(CommandMenuConstants.CMDID_SUBPROCESS_ISADHOC, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.subprocess.adhoc"));
                        } else {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_SUBPROCESS_ISADHOC, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.subprocess.adhoc"));
                        }
                    }
                }

                // The condition type popup has three fixed choices, and the current one is marked.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNSequenceFlow) {
                    this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sequenceflow.conditiontype"), false);
                    this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_SEQFLOW_COND_NONE, MenuAttributeMapper.GetLocalizedSequenceFlowConditionType(BPMNSequenceFlow.FLOW_CONDITION_TYPE_NONE), ((BPMNSequenceFlow) selectedElement).IsConditionTypeNone());
                    this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_SEQFLOW_COND_DEFAULT, MenuAttributeMapper.GetLocalizedSequenceFlowConditionType(BPMNSequenceFlow.FLOW_CONDITION_TYPE_DEFAULT), ((BPMNSequenceFlow) selectedElement).IsConditionTypeDefault());
                    this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_SEQFLOW_COND_EXPRESSION, MenuAttributeMapper.GetLocalizedSequenceFlowConditionType(BPMNSequenceFlow.FLOW_CONDITION_TYPE_EXPRESSION), ((BPMNSequenceFlow) selectedElement).IsConditionTypeExpression());
                    this.CloseCommandBarPopup();
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNDataObject) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_DATAOBJECTSTATE, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.dataobject.state"));
                }

                // Convert popup for activities. A task can become a collapsed or an expanded
                // subprocess, and a subprocess can become a task or its other form. An activity
                // that is neither would open and close the popup with no entries.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && (selectedElement is BPMNActivity)) {
                    this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert"), false);

                    if (selectedElement is BPMNTask) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_COLLAPSEDSUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.collapsed.subprocess"));
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_EXPANDEDSUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.expanded.subprocess"));
                    } else if (selectedElement is BPMNSubProcess) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_TASK, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.task"));

                        // Only the form the subprocess is not in now is offered.
                        if (((BPMNSubProcess) selectedElement).IsExpanded) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_COLLAPSEDSUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.collapsed.subprocess"));
                        } else {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_EXPANDEDSUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.expanded.subprocess"));
                        }
                    }

                    this.CloseCommandBarPopup();
                }

                // Event entries: the trigger or result popup, the catch/throw popup for
                // intermediate events, then conversion to the other event kinds.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNEvent) {
                    BPMNEvent eventElement = (BPMNEvent) selectedElement;

                    BPMNAttribute triggerResultAttribute = null;

                    // Start and intermediate events read their type from Trigger, and end events
                    // read theirs from Result. If the attribute is absent, the trigger popup is
                    // skipped but the other event popups still follow.
                    if (selectedElement is BPMNStartEvent) {
                        triggerResultAttribute = selectedElement.GetAttributeByName("Trigger");
                    } else if (selectedElement is BPMNEndEvent) {
                        triggerResultAttribute = selectedElement.GetAttributeByName("Result");
                    } else if (selectedElement is BPMNIntermediateEvent) {
                        triggerResultAttribute = selectedElement.GetAttributeByName("Trigger");
                    }

                    if (triggerResultAttribute != null) {
                        this.OpenCommandBarPopup(triggerResultAttribute.LocalizedName, false);

                        // Ids start at the attribute window id plus the trigger/result shift and
                        // rise by one for each detail type in the loop below.
                        int ctr = CommandMenuConstants.CMDID_OPEN_ATTRIBUTEWINDOW + CommandMenuConstants.CMDIDSHIFT_TGGRES;
                        string selEventType;

                        // None and Multiple come from constants. Any other event reads its type
                        // string from GetEventDetail.
                        if (eventElement.IsEventTypeNone) {
                            selEventType = BPMNEventDetail.EVENTDETAILTYPE_NONE_NAME;
                        } else if (eventElement.IsEventTypeMultiple) {
                            selEventType = BPMNEventDetail.EVENTDETAILTYPE_MULTIPLE_NAME;
                        } else {
                            selEventType = eventElement.GetEventDetail().EventDetailType;
                        }

                        // The list is built for this event and includes the none and multiple
                        // types. The entry equal to the current type is marked.
                        foreach (string et in BPMNEventDetail.GetAllEventDetailTypesIncludingMultipleAndNone(eventElement)) {
                            this.AddCommandBarOrSelectedCommandBarButton(ctr++, MenuAttributeMapper.GetLocalizedTrigger(et), et.Equals(selEventType));
                        }

                        this.CloseCommandBarPopup();
                    }

                    // Catching/throwing is offered only when the intermediate event does not
                    // report this choice as read-only.
                    if (eventElement is BPMNIntermediateEvent && !((BPMNIntermediateEvent)eventElement).IsCatchThrowTypeReadOnly) {
                        // Open popup
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.intermediatevent.catchthrowtype"), false);

                        this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_INT_EVENT_CATCHING,
                            CoreResourceHelper.Instance.GetStringValue("pm.menuentry.intermediatevent.catchthrowtype.catching"), 
                            ((BPMNIntermediateEvent)eventElement).IsCatching);

                        this.AddCommandBarOrSelectedCommandBarButton(CommandMenuConstants.CMDID_INT_EVENT_THROWING, 
                            CoreResourceHelper.Instance.GetStringValue("pm.menuentry.intermediatevent.catchthrowtype.throwing"),
                            ((BPMNIntermediateEvent)eventElement).IsThrowing
                        );

                        // Close popup
                        this.CloseCommandBarPopup();
                    }

                    // The convert popup opens for every event and lists the two kinds the event is
                    // not. For example, an end event gets start and intermediate.
                    this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert"), false);

                    if (!(selectedElement is BPMNStartEvent)) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_STARTEVENT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.start"));
                    }

                    if (!(selectedElement is BPMNIntermediateEvent)) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_INTERMEDIATEEVENT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.intermediate"));
                    }

                    if (!(selectedElement is BPMNEndEvent)) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_ENDEVENT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.end"));
                    }

                    this.CloseCommandBarPopup();
                }
                
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNSequenceFlow) {
                    this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.predefinedlabels"), false);

                    // The base id belongs to the define labels entry added after the loop, so the
                    // labels start one above it.
                    int ctrPL = CommandMenuConstants.CMDID_PREDEFINED_LABELS + 1;

                    StringCollection predefinedLabels = PredefinedLabelsForm.LoadFromPreferences();

                    // At most 29 labels appear. Example: with 40 stored labels, the 29th gets base
                    // + 29, the counter becomes base + 30, and the loop breaks; labels 30 to 40
                    // are not shown.
                    foreach (string predefinedLabel in predefinedLabels) {
                        this.AddCommandBarButton(ctrPL++, predefinedLabel);
                        if (ctrPL > CommandMenuConstants.CMDID_PREDEFINED_LABELS + 29) {
                            break;
                        }
                    }

                    // define labels
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_PREDEFINED_LABELS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.predefinedlabels.define"), true);

                    this.CloseCommandBarPopup();
                }

                // The gateway type popup needs both the GatewayType and ExclusiveType attributes.
                // If either is missing, no popup is opened.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNGateway) {
                    BPMNAttribute gatewayTypeAttribute = selectedElement.GetAttributeByName("GatewayType");
                    BPMNAttribute gatewayExclusiveAttribute = selectedElement.GetAttributeByName("ExclusiveType");

                    if (gatewayTypeAttribute != null && gatewayExclusiveAttribute != null) {
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.gateway.gatewaytype"), false);

                        string selGatewayType = gatewayTypeAttribute.GetStringAttributeValue();
                        string selGatewayExclusiveType = gatewayExclusiveAttribute.GetStringAttributeValue();

                        // Each allowed gateway type gets an id from the task details base plus its
                        // index. The exclusive type is replaced by one entry per exclusive subtype
                        // instead of a single entry.
                        for (int i = 0; i < gatewayTypeAttribute.GetAllowedValuesCollection().Count; i++) {
                            string gt = gatewayTypeAttribute.GetLocalizedAllowedValues()[i] as string;
                            
                            int ctrGt = CommandMenuConstants.CMDID_TSKDTLS + i;

                            if (gatewayTypeAttribute.GetAllowedValues()[i].Equals(BPMNGateway.GATEWAY_TYPE_EXCL)) {
                                for (int j = 0; j < gatewayExclusiveAttribute.GetAllowedValuesCollection().Count; j++) {
                                    ctrGt += gatewayTypeAttribute.GetAllowedValuesCollection().Count * j;

                                    this.AddCommandBarOrSelectedCommandBarButton(ctrGt, MenuAttributeMapper.GetLocalizedGatewayType(gatewayExclusiveAttribute.GetLocalizedAllowedValues()[j] as string), gt.Equals(selGatewayType) && gatewayExclusiveAttribute.GetLocalizedAllowedValues()[j].Equals(selGatewayExclusiveType));
                                }
                            } else {
                                this.AddCommandBarOrSelectedCommandBarButton(ctrGt, MenuAttributeMapper.GetLocalizedGatewayType(gt), gt.Equals(selGatewayType));
                            }
                        }

                        this.CloseCommandBarPopup();
                    }
                }

                // Swimlane conversion is withheld for repository-identical swimlanes. A lane
                // converts to a pool, and any other swimlane converts to a lane.
                if (selectedElement is BPMNSwimlane && LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && !selectedElement.IsRepositoryIdentical) {
                    this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert"), false);

                    if (selectedElement is BPMNLane) {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_POOL, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.pool"));
                    } else {
                        this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_LANE, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.lane"));
                    }

                    this.CloseCommandBarPopup();
                }

                // Association direction popup: ids start from the attribute window id plus the
                // direction shift and rise by one per value.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNAssociation) {
                    BPMNAttribute bpmnAttributeAssDir = selectedElement.GetAttributeByName("Direction");

                    if (bpmnAttributeAssDir != null) {
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.association.direction"), false);
                        int ctr = CommandMenuConstants.CMDID_OPEN_ATTRIBUTEWINDOW + CommandMenuConstants.CMDIDSHIFT_ASSDIR;
                        string selAssDir = bpmnAttributeAssDir.GetStringAttributeValue();

                        foreach (string ass in bpmnAttributeAssDir.GetLocalizedAllowedValues()) {
                            this.AddCommandBarOrSelectedCommandBarButton(ctr++, MenuAttributeMapper.GetLocalizedAssociationDirection(ass), ass.Equals(selAssDir));
                        }

                        this.CloseCommandBarPopup();
                    }
                }
            } else {
                // More than one object is selected !!

                shapes = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes();

                // shapes now holds the parameterless selection list, which the common section and
                // the custom entries also receive. Conversion is offered only if the first shape's
                // element is an activity, swimlane or event and every selected shape is in that
                // same family. Each loop stops at the first shape that is not.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNActivity) {
                    bool onlyActivity = true;

                    bool containsTasks = false;
                    bool containsCollapsedThis = false;
                    bool containsExpandedThis = false;

                    // The flags record which activity kinds are present, so the popup offers each
                    // target that at least one shape is not already. Example: one task and one
                    // collapsed subprocess offer all three conversions.
                    foreach (Shape activity in shapes) {
                        BPMNElement activityElement = VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(activity.UniqueID[(short)VisUniqueIDArgs.visGetOrMakeGUID]);

                        if (!(activityElement is BPMNActivity)) {
                            onlyActivity = false;
                            break;
                        } else {
                            if (activityElement is BPMNTask) {
                                containsTasks = true;
                            } else if (activityElement is BPMNSubProcess) {
                                if(((BPMNSubProcess) activityElement).IsCollapsed) {
                                    containsCollapsedThis = true;
                                } else {
                                    containsExpandedThis = true;
                                }
                            }
                        }
                    }

                    // If any shape outside the family was found, no popup is opened at all.
                    if (onlyActivity) {
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert"), false);
                        
                        if (containsCollapsedThis || containsExpandedThis) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_TASK, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.task"));
                        }

                        if (containsTasks || containsExpandedThis) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_COLLAPSEDSUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.collapsed.subprocess"));
                        }

                        if (containsTasks || containsCollapsedThis) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_EXPANDEDSUBPROCESS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.expanded.subprocess"));
                        }

                        this.CloseCommandBarPopup();
                    }
                } else if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNSwimlane) {
                    bool onlySwimlanes = true;

                    bool containsLanes = false;
                    bool containsPools = false;

                    // Pools enable convert to lane and lanes enable convert to pool. A swimlane
                    // that is neither sets no flag.
                    foreach (Shape swimlane in shapes) {
                        BPMNElement swimlanesElement = VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(swimlane.UniqueID[(short)VisUniqueIDArgs.visGetOrMakeGUID]);

                        if (!(swimlanesElement is BPMNSwimlane)) {
                            onlySwimlanes = false;
                            break;
                        } else {
                            if (swimlanesElement is BPMNPool) {
                                containsPools = true;
                            } else if (swimlanesElement is BPMNLane) {
                                containsLanes = true;
                            }
                        }
                    }

                    // With pools, lanes or both, one or both entries appear. If neither flag was
                    // set, the popup is opened and closed empty.
                    if (onlySwimlanes) {
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert"), false);
                        
                        if (containsPools) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_LANE, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.lane"));
                        }

                        if (containsLanes) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_POOL, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.pool"));
                        }

                        this.CloseCommandBarPopup();
                    }
                } else if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && selectedElement is BPMNEvent) {
                    bool onlyEvents = true;

                    bool containsStart = false;
                    bool containsInterMediate = false;
                    bool containsEnd = false;

                    // Example: start plus end events offer intermediate (from either), start (from
                    // the end event) and end (from the start event).
                    foreach (Shape eventShape in shapes) {
                        BPMNElement eventShapeElement = VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(eventShape.UniqueID[(short)VisUniqueIDArgs.visGetOrMakeGUID]);

                        if (!(eventShapeElement is BPMNEvent)) {
                            onlyEvents = false;
                            break;
                        } else {
                            if (eventShapeElement is BPMNStartEvent) {
                                containsStart = true;
                            } else if (eventShapeElement is BPMNIntermediateEvent) {
                                containsInterMediate = true;
                            } else if (eventShapeElement is BPMNEndEvent) {
                                containsEnd = true;
                            }
                        }
                    }

                    if (onlyEvents) {
                        this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert"), false);

                        if (containsInterMediate || containsEnd) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_STARTEVENT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.start"));
                        }

                        if (containsStart || containsEnd) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_INTERMEDIATEEVENT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.intermediate"));
                        }
                        if (containsStart || containsInterMediate) {
                            this.AddCommandBarButton(CommandMenuConstants.CMDID_CONVERT_TO_ENDEVENT, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.convert.to.end"));
                        }

                        this.CloseCommandBarPopup();
                    }
                }
            }

            // Runs for both single and multiple selection, with the first shape's element and the
            // current shapes list. The first and third flags are passed as false here.
            this.AddCommonContextMenuSection(false, justOne, false, selectedElement, shapes);

            // Implementation entries are computed only for a single selection. Each is gated by
            // its export license and by the diagram's current implementation technology.
            bool impPopupOpened = false;

            // UpdateImplementation is called again in each test, so each check reads the diagram's
            // implementation at that moment.
            if (justOne && LicenseManager.GetInstance().IsExecutable(Feature.BPELExport) && VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsBPEL) {
                if (selectedElement is BPMNFlowObject) {
                    BPMNAttribute wsAttribute = ((BPMNFlowObject) selectedElement).GetWebService();

                    // BPEL applies to flow objects with a web service attribute, to intermediate
                    // error events, and to every pool.
                    impPopupOpened = wsAttribute != null || (selectedElement is BPMNIntermediateEvent && ((BPMNEvent) selectedElement).IsEventTypeError);
                } else if (selectedElement is BPMNPool) {
                    impPopupOpened = true;
                }
            }

            bool projectLinkAttribute = false;

            // XPDL 1.0 counts when the element maps to an application or a workflow process. XPDL
            // 2.0 below counts when it maps to an activity or a workflow process. Both lead to the
            // same XPDL entry.
            if (justOne && LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) && VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXPDL10) {
                if (XPDLManager.GetApplication(VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, selectedElement) != null) {
                    projectLinkAttribute = true;
                } else if (XPDLManager.GetWorkflowProcess(VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, selectedElement) != null) {
                    projectLinkAttribute = true;
                } 
            }

            bool projectTimingAttribute = false;

            if (justOne && LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) && VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXPDL20) {
                if (XPDL20Manager.GetActivity(VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, selectedElement) != null) {
                    projectTimingAttribute = true;
                } else if (XPDL20Manager.GetWorkflowProcess(VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, selectedElement) != null) {
                    projectTimingAttribute = true;
                }
            } 

            bool projectXLangsAttribute = false;
            
            // XLANG/s counts only if the element is marked as implemented for that technology.
            if (justOne && LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport) && VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXLANGS) {
                projectXLangsAttribute = VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations.IsImplemented(selectedElement, ImplementationTechnologie.XLANGS);
            }

            // The popup opens only when at least one flag is set, and each flag adds its entry, so
            // it never shows empty.
            if (impPopupOpened || projectLinkAttribute || projectTimingAttribute || projectXLangsAttribute) {
                this.OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menupopup.implementation"));
                
                if (impPopupOpened) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_PROJECT_BPEL, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.bpel"));
                }

                if (projectLinkAttribute || projectTimingAttribute) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_PROJECT_XPDL, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.xpdl"));
                }

                if (projectXLangsAttribute) {
                    this.AddCommandBarButton(CommandMenuConstants.CMDID_PROJECT_XLANGS, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.xlangs"));
                }
                
                this.CloseCommandBarPopup();
            }

            // Custom entries receive the elements of all shapes in shapes, in list order. A shape
            // without a model element contributes a null entry.
            if (VisibleVisioDocument.ActiveDocumentInstance.CustomMenuRegistry.HasCustomMenues) {
                ArrayList customElements = new ArrayList();

                foreach (Shape shape in shapes) {
                    customElements.Add(VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(shape.UniqueID[(short)VisUniqueIDArgs.visGetOrMakeGUID]));
                }

                this.AddCustomCommandBarButtons(customElements);
            }

            // Listeners learn that the menu for the first selected shape is complete. This runs
            // only when no early return was taken.
            VisibleVisioDocument.ActiveDocumentInstance.OnAfterContextMenuOfShapeChanged(selectedShape, EventArgs.Empty);
        }
    }
}
