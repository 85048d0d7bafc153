/*
 * Runs the command picked from a shape's or page's context menu, chosen by its numeric menu id.
 * With no shape id, only the risk, control and single-page title block commands (47, 48 and 33)
 * are handled. Otherwise one large switch sends the command to the active document's helpers,
 * forms and BPMN elements, and most commands first check a license feature. The default branch
 * handles whole ranges of ids that change one attribute of the clicked element. After the switch
 * the active document is notified, and any exception is logged and shown to the user instead of
 * being passed on.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Core;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.ElementNumbering;
using PelvoLin.ProcessModeler.Addin.Interchange;
using PelvoLin.ProcessModeler.Addin.Interchange.BPEL;
using PelvoLin.ProcessModeler.Addin.Interchange.XLANGS;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Addin.SheetHandling;
using PelvoLin.ProcessModeler.Addin.Simulation;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.XPDL;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.WebServices;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
	public partial class VisioMenu
	{
        #region Context Menu

        /// <summary>
        /// The menuId picks the action. shapeId, shape and element describe the right-clicked
        /// object. Many cases cast element to one BPMN type without checking it first, so a wrong
        /// type raises InvalidCastException, which the catch block below handles. All helpers are
        /// reached through the static VisibleVisioDocument.ActiveDocumentInstance.
        /// </summary>
        private void CalledFromShape(int menuId, string shapeId, Microsoft.Office.Interop.Visio.Shape shape, BPMNElement element)
        {
            // Every case runs inside this try, so a failure in any helper or form ends in the
            // catch block below. Changes a case made before the failure stay in place.
            try
            {
                // A null shapeId means no shape is the target. Only ids 47, 48 and 33 do anything
                // here; every other id is ignored. The early return also skips the notification at
                // the end of the method.
                if (shapeId == null)
                {
                    switch (menuId)
                    {
                        case 47:
                            // The risk dialog opens only when the RiskControl feature is
                            // executable. Otherwise the menu click does nothing and shows no
                            // message.
                            if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
                            {
                                VisibleVisioDocument.ActiveDocumentInstance.RiskControlHelper.ShowEditRiskDialog(shape);
                            }
                            break;
                        case 48:
                            // Works the same way as id 47 and needs the same RiskControl feature,
                            // but opens the control dialog for the shape instead.
                            if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
                            {
                                VisibleVisioDocument.ActiveDocumentInstance.RiskControlHelper.ShowEditControlDialog(shape);
                            }
                            break;
                        case 33:
                            // The selection is read with non-BPMN shapes included, so a selected
                            // shape without a BPMN element still counts toward the single-shape
                            // test below.
                            ArrayList shapeList = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes();
                            // The title block dialog opens only if the TitleBlock feature is
                            // executable, exactly one shape is selected, and that shape's type is
                            // 202. An empty selection or several selected shapes do nothing.
                            if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock) && shapeList.Count == 1)
                            {
                                int shapetype = VisioDocumentHelper.GetShapeTypeByShape((Microsoft.Office.Interop.Visio.Shape)shapeList[0]);
                                if (shapetype == 202)
                                {
                                    TitleBlockForm.Instance.ShowDialogForSinglePage(VisibleVisioDocument.ActiveDocumentInstance);
                                }
                            }
                            break;
                    }
                    return;
                }

                // From here on shapeId is not null. Most cases look the Visio shape up again by
                // shapeId instead of using the shape parameter.
                switch (menuId)
                {
                    case 1001:
                        // Creates a new physical sheet in the active document. It needs no license
                        // check and does not use the clicked element.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.CreateNewPhysicalSheet();
                        break;
                    case 4:
                        // One BPMN element can own several PMShapes. The loop picks the one whose
                        // Visio shape is the clicked shape, so the attribute grid opens for that
                        // exact drawing.
                        foreach (PMShape pmSh in element.PMShapes)
                        {
                            if ((Microsoft.Office.Interop.Visio.Shape)pmSh.Shape == shape)
                            {
                                VisibleVisioDocument.ActiveDocumentInstance.ShapeButtonForm.ShowAttributeGridForShape(pmSh);
                                // Returning here skips the OnCalledFromShapeMenu notification at
                                // the end. If no PMShape matches, the case falls through to break
                                // and the notification is still raised.
                                return;
                            }
                        }
                        break;
                    case 679:
                        EditTextForm form = new EditTextForm(VisibleVisioDocument.ActiveDocumentInstance);
                        // The element is treated as a BPMNObject, and its documentation attribute
                        // is edited in a text form. The form is filled with the owner, the
                        // localized name, the current or default value and the type reference
                        // name.
                        BPMNAttribute docu = ((BPMNObject)element).GetAttributeByName(CommonConstants.DOCUMENTATION);
                        form.SetData(docu.OwnerBPMNObject, docu.LocalizedName, (string)docu.GetValueOrDefaultValue(), null, null, false, true, docu.TypeRefName);
                        // The attribute is written only when the dialog ends with OK. Cancelling
                        // leaves the documentation unchanged, and the form is disposed in both
                        // cases.
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            docu.SetStringAttributeValue(form.AttributeText);
                        }
                        form.Dispose();
                        break;
                    case 1005:
                        // Updates the attributes of the whole active process level, not only those
                        // of the clicked element.
                        VisibleVisioDocument.ActiveDocumentInstance.ObjectModelUpdater.UpdateAttributesForActiveProcessLevel();
                        break;
                    case 1004:
                        // Exports the whole diagram after a license check that passes true. Case 1
                        // makes the same kind of check but passes false.
                        if (LicenseHelper.Instance.IsExportExecutable(true))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ExportDiagram();
                        }
                        break;
                    case 1:
                        if (LicenseHelper.Instance.IsExportExecutable(false))
                        {
                            // With an empty selection the whole diagram is exported. With one or
                            // more selected shapes only the selected elements are exported.
                            if (VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes().Count == 0)
                            {
                                VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ExportDiagram();
                            }
                            else
                            {
                                VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ExportElements();
                            }
                        }
                        break;
                    case 1010:
                        // Looks up a shape from the PageSheet of Visio's active page and selects
                        // it. When the lookup returns null, nothing is selected.
                        Microsoft.Office.Interop.Visio.Shape pageShape = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSubProcessShapeByPageSheet(((IVPage)((IVApplication)VisioApplication.Instance).ActivePage).PageSheet);
                        if (pageShape != null)
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.SelectShape(pageShape, true);
                        }
                        break;
                    case 11:
                        // The shape id string is passed directly, without first resolving it to a
                        // Visio shape.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ExpandToNewProcessLevel(shapeId);
                        break;
                    case 9:
                        // Resolves the clicked shape, maps it to a destination shape and then
                        // switches to the page that contains that destination. A null mapping
                        // leaves the current page showing.
                        Microsoft.Office.Interop.Visio.Shape destinationShape = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetPageSheetBySubProcessShape(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        if (destinationShape != null)
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.SelectPage(destinationShape.ContainingPage, true);
                        }
                        break;
                    case 43:
                        // Follows the sub-process reference of the clicked sub-process. The jump
                        // happens only when the reference exists and has exactly one shape; no
                        // shapes or several shapes leave the view unchanged.
                        BPMNSubProcess referencingSubProcess = (BPMNSubProcess)element;
                        if (referencingSubProcess.GetSubProcessRef() != null && referencingSubProcess.GetSubProcessRef().Shapes.Count == 1)
                        {
                            // The single referenced shape is mapped the same way as in case 9, and
                            // its containing page is selected if the mapping is not null.
                            Microsoft.Office.Interop.Visio.Shape subProcessShape = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetPageSheetBySubProcessShape((Microsoft.Office.Interop.Visio.Shape)referencingSubProcess.GetSubProcessRef().Shapes[0]);
                            if (subProcessShape != null)
                            {
                                VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.SelectPage(subProcessShape.ContainingPage, true);
                            }

                        }
                        break;
                    case 12:
                        // Ids 12 and 13 both resolve the shape from shapeId; 12 attaches a process
                        // level to it and 13 detaches one.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.AttachProcessLevel(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        break;
                    case 13:
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.DetachProcessLevel(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        break;
                    case 6:
                        // Ids 6 and 5 differ only in the value written to the shape's
                        // Prop.horizontalDescription custom property: 1 for id 6 and 0 for id 5.
                        // The property is written before ChangeDescriptionOfSwimlane is called for
                        // the same shape.
                        ShapeUpdater.UpdateIntCustomProperty(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), "Prop.horizontalDescription", 1);
                        VisibleVisioDocument.ActiveDocumentInstance.ObjectModelUpdater.ChangeDescriptionOfSwimlane(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        break;
                    case 5:
                        ShapeUpdater.UpdateIntCustomProperty(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), "Prop.horizontalDescription", 0);
                        VisibleVisioDocument.ActiveDocumentInstance.ObjectModelUpdater.ChangeDescriptionOfSwimlane(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        break;
                    case 15:
                        // Attaches a partner to the shape found by shapeId.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.AttachPartner(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        break;
                    case 14:
                        // Ids 14 and 16 do not use the element parameter. They fetch the element
                        // again from ElementModel by shapeId and cast it to BPMNIntermediateEvent,
                        // so any other element type ends in the catch block.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GotoPartner(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNIntermediateEvent)VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(shapeId));
                        break;
                    case 16:
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.DetachPartner(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNIntermediateEvent)VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(shapeId));
                        break;
                    case 10:
                        // Runs Visio's built-in help topic search command through DoCmd instead of
                        // opening one of the add-in's own help topics.
                        VisioApplication.Instance.DoCmd(((short)VisUICmds.visCmdHelpTopicSearch));
                        break;
                    case 1007:
                        // Ids 1007 and 2 both need the Validator feature. Id 1007 checks the whole
                        // sheet; id 2 checks only the clicked element.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.Validator.ManualValidateSheet();
                        }
                        break;
                    case 2:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.Validator.ManualValidate(element);
                        }
                        break;
                    case 17:
                        // Ids 17 and 29 pass the PMShape from PMDrawing, not the Visio shape, to
                        // the identity helpers.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.IsIdenticalWith(VisibleVisioDocument.ActiveDocumentInstance.PMDrawing.GetPMShapeByShapeId(shapeId));
                        break;
                    case 29:
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.DetachIdentity(VisibleVisioDocument.ActiveDocumentInstance.PMDrawing.GetPMShapeByShapeId(shapeId));
                        break;
                    case 18:
                    // Ids 18 and 20 share one handler, as do 19 and 21. The element must be a
                    // BPMNActivity.
                    case 20:
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ReferActivity(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNActivity)element);
                        break;
                    case 19:
                    case 21:
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.UnreferActivity(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNActivity)element);
                        break;
                    case 38:
                        // Lists elements that refer to the clicked PMShape. The chosen element is
                        // selected only if the dialog returns OK and a choice was made, and the
                        // form's IsRepositoryReference flag is passed along to the selection.
                        ShowReferencingElementsForm f = new ShowReferencingElementsForm();
                        f.SetTargetShape(VisibleVisioDocument.ActiveDocumentInstance.PMDrawing.GetPMShapeByShapeId(shapeId), VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper);
                        if (f.ShowDialog() == DialogResult.OK && f.ElementToShow != null)
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.SelectShape(f.ElementToShow, true, f.IsRepositoryReference);
                        }
                        break;
                    case 31:
                    case 32:
                        // Ids 31 and 32 share one handler that jumps to the activity the clicked
                        // activity refers to; element must be a BPMNActivity.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GoToReferedActivity(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNActivity)element);
                        break;
                    case 24:
                        // Ids 24 and 25 attach or detach the activity to compensate for an event;
                        // element must be a BPMNEvent.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.AttachActivityToCompensate(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNEvent)element);
                        break;
                    case 25:
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.DetachActivityToCompensate(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), (BPMNEvent)element);
                        break;
                    case 22:
                        // Selects the element's shapes and passes the element's own
                        // IsRepositoryIdentical flag as the third argument.
                        VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.SelectShape(element, true, element.IsRepositoryIdentical);
                        break;
                    case 23:
                        BPELForm bpelForm = new BPELForm(element, VisibleVisioDocument.ActiveDocumentInstance);
                        // Opens the BPEL form for the element as a modal dialog and ignores its
                        // result.
                        bpelForm.ShowDialog();
                        break;
                    case 36:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
                        {
                            XmlViewerForm xpdlForm = new XmlViewerForm();
                            // The XPDL view is chosen by the result of UpdateImplementation: XPDL
                            // 1.0 is checked first, then XPDL 2.0. If neither flag is set, no
                            // dialog is shown, although the license check passed.
                            // UpdateImplementation is called again for the second test.
                            if (VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXPDL10)
                            {
                                PelvoLin.ProcessModeler.Interchange.XPDL.Core.XPDLApplication application = PelvoLin.ProcessModeler.Interchange.XPDL.XPDLManager.GetApplication((ImplementationCollection)VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, element);
                                PelvoLin.ProcessModeler.Interchange.XPDL.Core.XPDLWorkflowProcess process = PelvoLin.ProcessModeler.Interchange.XPDL.XPDLManager.GetWorkflowProcess((ImplementationCollection)VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, element);
                                // In XPDL 1.0 the application mapped to the element is preferred.
                                // Only when none exists is the workflow process shown, under its
                                // own resource caption.
                                if (application != null)
                                {
                                    xpdlForm.Init(application, CoreResourceHelper.Instance.GetStringValue("pm.xpdl.application"));
                                }
                                else
                                {
                                    xpdlForm.Init(process, CoreResourceHelper.Instance.GetStringValue("pm.xpdl.workflow.process"));
                                }
                                xpdlForm.ShowDialog();
                            }
                            else if (VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXPDL20)
                            {
                                PelvoLin.ProcessModeler.Interchange.XPDL20.Core.XPDLActivity activity = PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager.GetActivity((ImplementationCollection)VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, element);
                                PelvoLin.ProcessModeler.Interchange.XPDL20.Core.XPDLWorkflowProcess process = PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager.GetWorkflowProcess((ImplementationCollection)VisibleVisioDocument.ActiveDocumentInstance.DiagramImplementations, element);
                                // In XPDL 2.0 the activity mapped to the element is preferred over
                                // the workflow process, using the same fallback as the 1.0 branch.
                                if (activity != null)
                                {
                                    xpdlForm.Init(activity, CoreResourceHelper.Instance.GetStringValue("pm.xpdl.activity"));
                                }
                                else
                                {
                                    xpdlForm.Init(process, CoreResourceHelper.Instance.GetStringValue("pm.xpdl.workflow.process"));
                                }

                                xpdlForm.ShowDialog();
                            }
                        }
                        break;
                    case 37:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport))
                        {
                            XLANGSForm xlangsForm = new XLANGSForm(VisibleVisioDocument.ActiveDocumentInstance);
                            // The XLANG/s form is opened with the clicked element already selected
                            // in it.
                            xlangsForm.SelectElement(element);
                            xlangsForm.ShowDialog();
                        }
                        break;
                    case 30:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            GatewayConditionsForm gatewayForm = new GatewayConditionsForm(VisibleVisioDocument.ActiveDocumentInstance);
                            // This gateway-conditions form is initialised with the element without
                            // a type check. Case 35 below does check the element's type.
                            gatewayForm.Init(element);
                            gatewayForm.ShowDialog();
                        }
                        break;
                    case 35:
                        // Flipping the direction happens only for connecting objects. Any other
                        // element type is silently ignored even when the license check passes.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && element is BPMNConnectingObject)
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.ShapeUpdater.FlipDirection(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId));
                        }
                        break;
                    #region ConvertShapes
                    // Ids 500 to 507 all convert the current selection rather than only the
                    // clicked shape, and each passes its own fixed code to ConvertShapes. The
                    // codes do not follow the order of the ids: 500 passes 4, 501 passes 6, 502
                    // passes 5, 503 passes 15, 504 passes 14, 505 passes 1, 506 passes 2 and 507
                    // passes 3.
                    case 500:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 4);
                        }
                        break;
                    case 501:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 6);
                        }
                        break;
                    case 502:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 5);
                        }
                        break;
                    case 503:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 15);
                        }
                        break;
                    case 504:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 14);
                        }
                        break;
                    case 505:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 1);
                        }
                        break;
                    case 506:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 2);
                        }
                        break;
                    case 507:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ConvertShapes(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(), 3);
                        }
                        break;
                    #endregion
                    case 1012:
                        // Documents the process level named by the logical id of the clicked
                        // shape. Case 27 below documents only the current selection.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.CreateDocumentationForProcessLevel(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetLogicalIdByShape(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId)));
                        }
                        break;
                    case 27:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.CreateDocumentationForSelection(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes());
                        }
                        break;
                    case 1013:
                        // Ids 1013 and 28 both need the Reporting feature. Id 1013 reports on the
                        // active process level and id 28 on the selection.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Reporting))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.ReportingHelper.CreateReportForActiveProcessLevel();
                        }
                        break;
                    case 28:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Reporting))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.ReportingHelper.CreateReportForSelection();
                        }
                        break;
                    case 1011:
                        // Ids 1011 and 26 open the same numbering dialog. Id 1011 uses the
                        // process-level scope and id 26 the selection scope.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.ElementNumberingHelper.ShowNumberingDialog(ElementNumberingHelper.NumberingLevel.ProcessLevel);
                        }
                        break;
                    case 26:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.ElementNumberingHelper.ShowNumberingDialog(ElementNumberingHelper.NumberingLevel.Selection);
                        }
                        break;
                    case 39:
                        // A breakpoint is added only for flow objects and only while a simulation
                        // form is open. Otherwise the command is silently ignored, and id 40
                        // removes a breakpoint under the same conditions.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                        {
                            if (element is BPMNFlowObject)
                            {
                                if (VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm != null)
                                    VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm.BreakpointControl.AddBreakpoint((BPMNFlowObject)element);
                            }
                        }
                        break;
                    case 40:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                        {
                            if (element is BPMNFlowObject)
                            {
                                if (VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm != null)
                                    VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm.BreakpointControl.RemoveBreakpoint((BPMNFlowObject)element);
                            }
                        }
                        break;
                    case 1009:
                        // Shows help topic 100 whatever the clicked element is, unlike case 3,
                        // which picks a topic by element type.
                        VisioDocumentHelper.ShowHelpTopic(100);
                        break;
                    // The type tests run in order and the first match chooses the topic. A
                    // sub-process that is neither collapsed nor expanded, or an element of none of
                    // the listed types, shows no help.
                    case 3:
                        if (element is BPMNStartEvent)
                            VisioDocumentHelper.ShowHelpTopic(30100);
                        else if (element is BPMNIntermediateEvent)
                            VisioDocumentHelper.ShowHelpTopic(30200);
                        else if (element is BPMNEndEvent)
                            VisioDocumentHelper.ShowHelpTopic(30300);
                        else if (element is BPMNTask)
                            VisioDocumentHelper.ShowHelpTopic(30400);
                        else if (element is BPMNSubProcess && ((BPMNSubProcess)element).IsCollapsed)
                            VisioDocumentHelper.ShowHelpTopic(30500);
                        else if (element is BPMNSubProcess && ((BPMNSubProcess)element).IsExpanded)
                            VisioDocumentHelper.ShowHelpTopic(30600);
                        else if (element is BPMNGateway)
                            VisioDocumentHelper.ShowHelpTopic(30700);
                        else if (element is BPMNSequenceFlow)
                            VisioDocumentHelper.ShowHelpTopic(30800);
                        else if (element is BPMNMessageFlow)
                            VisioDocumentHelper.ShowHelpTopic(30900);
                        else if (element is BPMNAssociation)
                            VisioDocumentHelper.ShowHelpTopic(31000);
                        else if (element is BPMNDataObject)
                            VisioDocumentHelper.ShowHelpTopic(31100);
                        else if (element is BPMNGroup)
                            VisioDocumentHelper.ShowHelpTopic(31200);
                        else if (element is BPMNTextAnnotation)
                            VisioDocumentHelper.ShowHelpTopic(31300);
                        else if (element is BPMNPool)
                            VisioDocumentHelper.ShowHelpTopic(31400);
                        else if (element is BPMNLane)
                            VisioDocumentHelper.ShowHelpTopic(31500);
                        break;
                    case 1014:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
                        {
                            // Opens the title block dialog for the whole process level, while id
                            // 33 opens it for a single page.
                            TitleBlockForm.Instance.ShowDialogForProcessLevel(VisibleVisioDocument.ActiveDocumentInstance);
                        }
                        break;
                    case 34:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks))
                        {
                            // Shows hyperlinks for the element when the Hyperlinks feature is
                            // executable.
                            VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ShowHyperlinks(element);
                        }
                        break;
                    case 1015:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Planning))
                        {
                            PelvoLin.ProcessModeler.Addin.Planning.PlanningHelper planningHelper = new PelvoLin.ProcessModeler.Addin.Planning.PlanningHelper(VisibleVisioDocument.ActiveDocumentInstance);
                            // The logical id is read from a custom property of the active page's
                            // PageSheet, not from the clicked shape. A new PlanningHelper is
                            // created for each click.
                            string logicalIdPL = VisioDocumentHelper.GetStringCustomProperty(((IVPage)((IVApplication)VisioApplication.Instance).ActivePage).PageSheet, CommonConstants.CP_NAME_LOGICAL_ID);
                            planningHelper.CreatePlanningForProcessLevel(logicalIdPL);
                        }
                        break;
                    case 42:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Planning))
                        {
                            // Planning for a pool runs only when the clicked element is a
                            // BPMNPool.
                            if (element is BPMNPool)
                            {
                                PelvoLin.ProcessModeler.Addin.Planning.PlanningHelper planningHelper = new PelvoLin.ProcessModeler.Addin.Planning.PlanningHelper(VisibleVisioDocument.ActiveDocumentInstance);
                                planningHelper.CreatePlanningForPool((BPMNPool)element);
                            }
                        }
                        break;
                    case 44:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            // Updates the user-defined shape icon for the current selection, not
                            // only for the clicked shape.
                            VisibleVisioDocument.ActiveDocumentInstance.ShapeIconHelper.UpdateUserDefinedShapeIconForSelection();
                        }
                        break;
                    case 1016:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                        {
                            // Reads the active page's logical id in the same way as case 1015.
                            // Case 45 below works on the selected PMShapes instead.
                            string performerLogicalId = VisioDocumentHelper.GetStringCustomProperty(((IVPage)((IVApplication)VisioApplication.Instance).ActivePage).PageSheet, CommonConstants.CP_NAME_LOGICAL_ID);
                            VisibleVisioDocument.ActiveDocumentInstance.ScenarioHelper.ShowPerformerAssignFormForPL(performerLogicalId);
                        }
                        break;
                    case 45:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                        {
                            VisibleVisioDocument.ActiveDocumentInstance.ScenarioHelper.ShowPerformerAssignForm(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedPMShapes());
                        }
                        break;
                    case 46:
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                        {
                            // Opens the simulation settings for the single clicked element as a
                            // modal dialog.
                            SimulationElementForm simulationForm = new SimulationElementForm(VisibleVisioDocument.ActiveDocumentInstance, element);
                            simulationForm.ShowDialog();
                        }
                        break;
                    default:
                        // Any id not handled above comes here, and nothing happens unless the
                        // Convenience feature is executable. The id ranges tested below do not
                        // overlap, so one id changes at most one thing. An id that matches no
                        // range, or whose element type does not fit, does nothing.
                        if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                        {
                            #region event symbol                        
                            if (element is BPMNEvent && menuId >= 600 && menuId <= 609)
                            {
                                if (element is BPMNStartEvent)
                                {
                                    ((BPMNObject)element).GetAttributeByName(CommonConstants.TRIGGER);
                                }
                                else if (element is BPMNEndEvent)
                                {
                                    ((BPMNObject)element).GetAttributeByName(CommonConstants.RESULT);
                                }
                                else if (element is BPMNIntermediateEvent)
                                {
                                    ((BPMNObject)element).GetAttributeByName(CommonConstants.TRIGGER);
                                }

                                // The offset from 600 selects an entry of the event-detail list
                                // built for this event. For example, id 603 gives index 3, which
                                // is the fourth entry. An index past the end of the list throws,
                                // and the catch block handles it.
                                int index = menuId - 600;
                                List<string> newEventDetails = BPMNEventDetail.GetAllEventDetailTypesIncludingMultipleAndNone((BPMNEvent)element);

                                string newEventDetail = newEventDetails[index];
                                ((BPMNEvent)element).SetEventType(newEventDetail);
                            }
                            #endregion
                            #region intermediate event
                            if (element is BPMNIntermediateEvent)
                            {
                                // Id 508 sets IsCatching and id 509 sets IsThrowing. Both only set
                                // a flag to true and never clear one here.
                                if (menuId == 508)
                                {
                                    ((BPMNIntermediateEvent)element).IsCatching = true;
                                }
                                else if (menuId == 509)
                                {
                                    ((BPMNIntermediateEvent)element).IsThrowing = true;
                                }

                            }
                            #endregion
                            #region gateway symbol
                            if (element is BPMNGateway && menuId >= 610 && menuId <= 619)
                            {
                                BPMNAttribute gatawayTypeAtt = ((BPMNObject)element).GetAttributeByName(CommonConstants.GATEWAY_TYPE);
                                // One index encodes two choices: index modulo the number of
                                // allowed gateway types picks the gateway type, and index divided
                                // by that number picks the exclusive type. For example, with 3
                                // allowed types, id 614 gives index 4, so the type is entry 4 % 3
                                // = 1 and the exclusive type is entry 4 / 3 = 1.
                                int index = menuId - 610;
                                if (gatawayTypeAtt != null)
                                {
                                    int typeCount = gatawayTypeAtt.GetAllowedValuesCollection().Count;
                                    gatawayTypeAtt.SetStringAttributeValue(gatawayTypeAtt.GetAllowedValues()[index % typeCount]);
                                    //update exclusive type which might be invisible
                                    BPMNAttribute exclusiveTypeAtt = ((BPMNObject)element).GetAttributeByNameIfConditionsFulfilled("ExclusiveType");
                                    // When the lookup for the exclusive type returns null, only
                                    // the gateway type is written.
                                    if (exclusiveTypeAtt != null)
                                    {
                                        exclusiveTypeAtt.SetStringAttributeValue(exclusiveTypeAtt.GetAllowedValues()[index / typeCount]);
                                    }
                                }
                            }
                            #endregion
                            #region association
                            if (element is BPMNAssociation && menuId >= 620 && menuId <= 629)
                            {
                                BPMNAttribute assocDirAtt = ((BPMNObject)element).GetAttributeByName("Direction");
                                int index = menuId - 620;
                                // The index is checked against the number of allowed values, so
                                // ids past the end of the list do nothing. For example, id 622
                                // selects the third allowed direction.
                                if (assocDirAtt != null && index < assocDirAtt.GetAllowedValuesCollection().Count)
                                {
                                    assocDirAtt.SetStringAttributeValue(assocDirAtt.GetAllowedValues()[index]);
                                }
                            }
                            #endregion
                            #region activity symbol                        
                            if (element is BPMNActivity && menuId >= 670 && menuId <= 672)
                            {
                                // Ids 670, 671 and 672 set none, standard and parallel looping in
                                // that order, each by setting its own flag to true.
                                if (menuId == 670)
                                {
                                    ((BPMNActivity)element).IsLoopTypeNone = true;
                                }
                                else if (menuId == 671)
                                {
                                    ((BPMNActivity)element).IsLoopTypeStandard = true;
                                }
                                else if (menuId == 672)
                                {
                                    ((BPMNActivity)element).IsLoopTypeParallel = true;
                                }

                            }
                            #endregion
                            #region task symbol
                            if (element is BPMNTask && menuId >= 630 && menuId <= 639)
                            {
                                BPMNAttribute taskTypeAtt = ((BPMNObject)element).GetAttributeByName(CommonConstants.TASK_TYPE);
                                int index = menuId - 630;
                                // Uses the same bounds-checked pattern as the association block:
                                // id 630 selects the first allowed task type and id 632 the third.
                                if (taskTypeAtt != null && index < taskTypeAtt.GetAllowedValuesCollection().Count)
                                {
                                    taskTypeAtt.SetStringAttributeValue(taskTypeAtt.GetAllowedValues()[index]);
                                }
                            }
                            #endregion
                            #region sub-process
                            // Ids 673 and 674 toggle their flag. Each click flips the current
                            // value, so two clicks bring it back.
                            if (element is BPMNSubProcess && menuId == 673)
                            {
                                ((BPMNSubProcess)element).IsATransaction = !((BPMNSubProcess)element).IsATransaction;
                            }
                            if (element is BPMNSubProcess && menuId == 674)
                            {
                                ((BPMNSubProcess)element).IsAdHoc = !((BPMNSubProcess)element).IsAdHoc;
                            }
                            #endregion
                            #region sequence flow                        
                            if (element is BPMNSequenceFlow && menuId >= 675 && menuId <= 677)
                            {
                                // Ids 675, 676 and 677 set the condition type to none, default and
                                // expression in that order.
                                if (menuId == 675)
                                {
                                    ((BPMNSequenceFlow)element).SetConditionTypeNone();
                                }
                                else if (menuId == 676)
                                {
                                    ((BPMNSequenceFlow)element).SetConditionTypeDefault();
                                }
                                else if (menuId == 677)
                                {
                                    ((BPMNSequenceFlow)element).SetConditionTypeExpression();
                                }
                            }
                            #endregion
                            #region data object
                            if (element is BPMNDataObject && menuId == 678)
                            {
                                // The prompt is built from the State attribute's localized
                                // description, its name and its current value. A null result from
                                // the input form leaves the state unchanged.
                                string stateName = InputForm.Input(((BPMNDataObject)element).GetAttributeByName(CommonConstants.STATE).LocalizedSpecDesc, ((BPMNDataObject)element).GetAttributeByName(CommonConstants.STATE).LocalizedName, ((BPMNDataObject)element).GetAttributeByName(CommonConstants.STATE).GetStringAttributeValue(), -1, true);
                                if (stateName != null)
                                    ((BPMNDataObject)element).GetAttributeByName(CommonConstants.STATE).SetStringAttributeValue(stateName);
                            }
                            #endregion
                            #region predefined labels
                            if (element is BPMNSequenceFlow && menuId >= 640 && menuId <= 669)
                            {
                                // Id 640 edits the stored label list and saves it to preferences
                                // only on OK; it does not change the element.
                                if (menuId == 640)
                                {
                                    PredefinedLabelsForm pForm = new PredefinedLabelsForm(Preferences.Instance.GetString(Preferences.EntryId.PredefinedLabels));
                                    if (pForm.ShowDialog() == DialogResult.OK)
                                    {
                                        Preferences.Instance.StoreString(Preferences.EntryId.PredefinedLabels, pForm.PredefinedLabels);
                                    }
                                }
                                else
                                {
                                    System.Collections.Specialized.StringCollection labels = PredefinedLabelsForm.LoadFromPreferences();
                                    // Ids 641 to 669 apply a stored label. The extra minus one
                                    // skips id 640, so id 641 uses labels[0] and id 645 uses
                                    // labels[4]. An id past the number of stored labels throws,
                                    // and the catch block handles it.
                                    string selectedLabel = labels[menuId - 640 - 1];
                                    ((BPMNObject)element).GetDisplayAttribute().SetStringAttributeValue(selectedLabel);
                                }
                            }
                            #endregion
                        }
                        break;


                }

                // After any case that does not return early, the active document is told which
                // shape and id ran. This step is skipped for the null-shapeId path and for case 4
                // when its grid opens.
                if (VisibleVisioDocument.ActiveDocumentInstance != null)
                {
                    VisibleVisioDocument.ActiveDocumentInstance.OnCalledFromShapeMenu(VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetShapeByShapeId(shapeId), menuId, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // The message and the full exception are logged, and the exception is then shown
                // to the user. The method does not rethrow, so the caller of the menu handler
                // keeps running.
                PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                ExceptionUtil.Instance.ShowException(e);
            }
        }
        #endregion
    }
}
