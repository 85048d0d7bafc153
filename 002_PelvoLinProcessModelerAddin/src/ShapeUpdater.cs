/*
 * Keeps the Visio drawing in step with the BPMN object model. It writes element attributes into
 * shape sheet custom properties and updates shape text, markers, arrowheads and hyperlinks when
 * attributes change. Before saving, it stores the serialized diagram on the first page's page
 * sheet. Attribute changes arrive through the delegates registered by AddEvents, and
 * BpmnAttributeChanged routes each changed attribute to a per-kind updater chosen by the owning
 * element's Name. Custom property rows carry the prefixes bpmn_, user_ and system_; each
 * propagation deletes every row of its prefix, then rebuilds the rows through the shared
 * Add/Update custom property helpers, and several operations run only when the User or Convenience
 * license feature is executable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.BPMNSpecification;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using Microsoft.Office.Interop.Visio;
using System.Xml;
using System.Windows.Forms;
using Hyperlink = Microsoft.Office.Interop.Visio.Hyperlink;

namespace PelvoLin.ProcessModeler.Addin
{
    /// <summary>
    /// Instance state is only the document and the delegate fields; the static custom property
    /// helpers work on whatever shape they are given and need no instance.
    /// </summary>
    public class ShapeUpdater
    {
        /// <summary>
        /// Document whose pages, element model, drawing and helper objects most instance methods
        /// read and write; it is set once in the constructor.
        /// </summary>
        private VisioDocument visioDocument;

        /// <summary>
        /// Delegates are created once and kept in fields so that RemoveEvents and
        /// UpdateAssociationDirectionAttribute detach exactly the instances that AddEvents
        /// attached.
        /// </summary>
        private CompensationOfActivityChangedEventHandler compensationOfActivityChangedEventHandler;
        private ElementEventHandler linkIdForEventChangedEventHandler;
        private ElementEventHandler activityBoundaryConnectionForEventAddedEventHandler;
        private PageShapeEventHandler processLevelAttachedEventHandler;
        private PageShapeEventHandler processLevelDetachedEventHandler;
        private PageEventHandler pageChangedEventHandler;
        private BpmnAttributeEventHandler bpmnAttributeChangedEventHandler;

        /// <summary>
        /// Only builds the handler delegates; nothing is subscribed until AddEvents is called with
        /// an event provider.
        /// </summary>
        public ShapeUpdater(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;

            compensationOfActivityChangedEventHandler = new CompensationOfActivityChangedEventHandler(CompensationOfActivityChanged);
            linkIdForEventChangedEventHandler = new ElementEventHandler(LinkIdForEventChanged);
            activityBoundaryConnectionForEventAddedEventHandler = new ElementEventHandler(ActivityBoundaryConnectionForEventAdded);
            processLevelAttachedEventHandler = new PageShapeEventHandler(ProcessLevelAttached);
            processLevelDetachedEventHandler = new PageShapeEventHandler(ProcessLevelDetached);
            pageChangedEventHandler = new PageEventHandler(PageChanged);
            bpmnAttributeChangedEventHandler = new BpmnAttributeEventHandler(BpmnAttributeChanged);
        }

        #region hyperlink handling

        /// <summary>
        /// Propagates hyperlinks for all shapes in the drawing to the shape sheet cells
        /// </summary>
        public void PropagateHyperlinksForAllShapes()
        {
            // Only when the User feature is executable, copies onto each PM shape on every page
            // the element's own hyperlinks and those of the attributes returned by
            // GetUserDefinedAttributes, as Visio hyperlink rows.
            if (LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                foreach(PMPage page in visioDocument.Diagram.PMDrawing.PMPages)
                {
                    foreach (PMShape pmShape in page.PMShapes)
                    {
                        // Counter shared by both loops for one shape, so names keep counting and
                        // do not restart: two element links and one attribute link give
                        // PM20TemporaryHyperlink1, 2 and 3.
                        int c = 0;
                        Shape oShape = (Shape)pmShape.Shape;
                        // Rows for the element's own links are added without checking for an
                        // existing row of the same name, unlike the attribute links below.
                        foreach (PelvoLin.ProcessModeler.Core.Util.Hyperlink o in pmShape.Element.GetHyperlinksCollection())
                        {
                            c++;
                            oShape = (Shape)pmShape.Shape;
                            Hyperlink oHyperlink = oShape.Hyperlinks.Add();
                            oHyperlink.Address = o.URI;
                            oHyperlink.Name = "PM20TemporaryHyperlink" + c;
                            oHyperlink.Description = o.Description;
                        }

                        // Attribute links continue the numbering where the element links stopped.
                        // Each generated name is checked first, and an existing row with that name
                        // is left as it is and not added again.
                        foreach (UserDefinedAttribute uda in pmShape.Element.GetUserDefinedAttributes())
                        {
                            foreach (PelvoLin.ProcessModeler.Core.Util.Hyperlink o in uda.GetHyperlinksCollection())
                            {
                                c++;
                                string name = "PM20TemporaryHyperlink" + c.ToString();
                                if (ContainsTemporaryHyperlink(oShape.Hyperlinks, name))
                                {
                                    continue;
                                }

                                Hyperlink oHyperlink = oShape.Hyperlinks.Add();
                                oHyperlink.Address = o.URI;
                                oHyperlink.Name = name;
                                oHyperlink.Description = o.Description;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan by exact, case-sensitive name over the shape's hyperlink rows; an empty
        /// collection yields false.
        /// </summary>
        private bool ContainsTemporaryHyperlink(Hyperlinks hlinks, string name)
        {
            foreach (Hyperlink h in hlinks)
            {
                if (h.Name.Equals(name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Remove propagated hyperlinks for all shapes in the drawing
        /// </summary>
        public void RemovePropagatedHyperlinksForAllShapes()
        {
            // Only under the User license, deletes hyperlink rows named PM20TemporaryHyperlink1 up
            // to the count of the element's own hyperlinks on every shape of every page.
            if (LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                foreach (PMPage page in visioDocument.Diagram.PMDrawing.PMPages)
                {
                    foreach (PMShape pmShape in page.PMShapes)
                    {
                        Shape oShape = (Shape)pmShape.Shape;
                        // The count is re-read from the element on each pass. A row that does not
                        // exist makes get_Cells throw; that exception is logged and the loop moves
                        // on to the next number.
                        for (int i = 1; i <= pmShape.Element.GetHyperlinksCollection().Count; i++)
                        {
                            try
                            {
                                Cell oCell = oShape.get_Cells("Hyperlink.PM20TemporaryHyperlink" + i);
                                if (oCell != null)
                                {
                                    oShape.DeleteRow((short)VisSectionIndices.visSectionHyperlink, oCell.Row);
                                }
                            }
                            catch (Exception ex)
                            {
                                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                                PMLogger.Instance.DebugLog(ex);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region custom properties handling

        /// <summary>
        /// attribute propagation for all shapes
        /// </summary>
        /// <param name="force">true -> propagate all attributes and overwrite shape sheet entries; 
        /// false -> propagate only attributes that aren't appended in the shap sheet </param>
        ///  <param name="silent">true -> don't open any progress bars</param>
        public void PropagateAttributesForAllShapes(bool force, bool silent)
        {
            // Only under the User license, rebuilds attribute rows for the first page sheet and
            // the top-level shapes of every page, using a StepAttributesPropagater that is driven
            // step by step through Next.
            if (LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                // force is handed to the propagater, and the shape list is filled completely
                // before any step runs.
                StepAttributesPropagater propagater = new StepAttributesPropagater(visioDocument, force);
                Shape oShape = null;

                // associated page sheet
                oShape = ((IVPage)((IVPages)visioDocument.Document.Pages)[1]).PageSheet;
                // Visio page collections are 1-based, so this is the first page's page sheet,
                // which the Update methods map to the diagram object.
                propagater.AddShapeToPropagate(oShape);

                // shape of all pages
                foreach (Page oPage in (IVPages)visioDocument.Document.Pages)
                {
                    // Page.Shapes yields only the shapes placed directly on the page, so shapes
                    // inside groups are not queued here.
                    foreach (Shape oShape2 in (IVShapes)oPage.Shapes)
                    {
                        propagater.AddShapeToPropagate(oShape2);
                    }                        
                }

                // Silent mode drains the propagater synchronously on the calling thread; otherwise
                // ProgressHelper builds a progress form for it, and ShowDialog blocks until that
                // form closes.
                if (silent)
                {
                    while (propagater.Next())
                    {
                    }
                }
                else
                {
                    ProgressForm progressForm = ProgressHelper.ShowProgress(propagater, false, false, CoreResourceHelper.Instance.GetStringValue("pm.propagateattributes.progress.form.caption"));
                    progressForm.ShowDialog();
                }
            }

        }

        /// <summary>
        /// custom properties handling
        /// </summary>
        /// <param name="shape">Shape to handle</param>
        /// <param name="force">true -> propagate all attributes and overwrite shape sheet entries; 
        /// false -> propagate only attributes that aren't appended in the shap sheet </param>
        public void PropagateAttributes(Shape shape, bool force)
        {
            // Does nothing unless the User feature is executable and force is true. With force, it
            // rewrites the shape's BPMN, user-defined and system-defined rows in that order.
            if (LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                if (force)
                {
                    // get copy of userview
                    UserView bakUserView = UserView.Instance;
                    try
                    {
                        // With the template preference on, user-defined attributes are loaded from
                        // the user template before any row is written.
                        if (Preferences.Instance.GetBool(Preferences.EntryId.UseTemplateForAttributePropagation))
                        {
                            new UserTemplate(this.visioDocument).LoadUDAsFromTemplate();
                        }

                        // Each call deletes only its own prefix's rows before rewriting, so other
                        // rows of the shape survive; an exception in one call skips the remaining
                        // calls and is only logged.
                        UpdateBPMNAttributesOnShapeSheet(shape);
                        UpdateUserDefinedAttributesOnShapeSheet(shape);
                        UpdateSystemDefinedAttributesOnShapeSheet(shape);
                    }
                    catch (Exception e)
                    {
                        // The catch swallows the exception, so the user view captured before the
                        // try is passed back to SetUserView whether or not an update failed.
                        PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                        PMLogger.Instance.DebugLog(e);

                    }

                    // restore userview
                    UserView.Instance.SetUserView(bakUserView);
                }
            }
        }

        /// <summary>
        /// A page sheet maps to the diagram object, and any other shape maps to the element whose
        /// shape id is the shape's Visio unique id; visGetOrMakeGUID assigns a GUID if the shape
        /// has none yet.
        /// </summary>
        private void UpdateUserDefinedAttributesOnShapeSheet(Shape shape)
        {
            // null check
            if (shape == null)
                return;

            // get element of shape
            BPMNObject element;
            if (shape.ContainingPage.PageSheet == shape)
            {
                // page sheet
                element = visioDocument.Diagram;
            }
            else
            {
                // standard shape
                element = visioDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            }
            // A shape without a model element keeps its existing user_ rows, because the removal
            // below is not reached.
            if (element == null) return;

            // delete existing user defined attributes
            RemoveAllUserDefinedAttributesFromShapeSheet(shape);

            // update shape sheet cells
            foreach (UserDefinedAttribute attribute in element.GetUserDefinedAttributesCollection())
            {
                // Rows are rebuilt from scratch each time; the call for each top-level attribute
                // also writes that attribute's children recursively.
                UpdateUserDefinedAttributesOnShapeSheet(shape, attribute);
            }
            
        }

        /// <summary>
        /// Writes one attribute as a user_ row plus hyperlink rows, then recurses into its
        /// children. An attribute filtered out by the user-view check also drops all its children,
        /// because the child loop is never reached.
        /// </summary>
        private void UpdateUserDefinedAttributesOnShapeSheet(Shape shape, UserDefinedAttribute attribute)
        {
            // null check
            if (attribute == null) return;

            if (Preferences.Instance.GetBool(Preferences.EntryId.UseTemplateForAttributePropagation))
            {
                // check if attribute is user defined and therefore in user view
                if (!UserView.Instance.IsUserDefinedAttributeInUserView(attribute))
                    return;
            }

            // A null value is replaced with an empty string in the model attribute itself, not
            // just in the shape sheet.
            if (attribute.Value == null)
                attribute.ChangeValue("");

            // add default values
            Cell c = ForceAddCustomProperty(shape, "Prop.user_" + attribute.SimpleFullQualifiedName);
            // ForceAddCustomProperty appends a number when the name is taken, e.g. a second
            // attribute with the same simple name gets user_Name1. All later writes therefore use
            // the actual row name read back from the cell, not the requested one.
            string cell = "Prop." + c.RowNameU;

            // The Type values written here are the ones CopyCustomPropertiesAsUDAs maps back: 2
            // becomes Float, 3 Boolean and anything else String.
            switch (attribute.Type)
            {
                case "DateTime":
                case "String":
                    string value = attribute.ToString();
                    // Referenced RTF text is replaced by the helper's simple-text version of the
                    // attribute before it is written.
                    if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(value)) 
                    {
                        value = visioDocument.ReferencedRTFHelper.GetReferencedRTFAsSimpleText(attribute);
                    }
                    UpdateCustomProperty(shape, cell, value);
                    UpdateCustomPropertyWithoutQuotes(shape, cell + ".Type", "0");
                    break;
                case "Integer":
                case "Float":
                    // Currency and percentage values are written unquoted as a formula with Type
                    // 2, and interval and other formats as quoted text with Type 0. Any other
                    // format writes no value and leaves the empty string that
                    // ForceAddCustomProperty stored.
                    switch (attribute.Format.Type)
                    {
                        case AttributeFormat.FormatType.Currency:
                        case AttributeFormat.FormatType.Percentage:
                            UpdateCustomPropertyWithoutQuotes(shape, cell + ".Value", attribute.ToString());
                            UpdateCustomPropertyWithoutQuotes(shape, cell + ".Type", "2");
                            break;
                        case AttributeFormat.FormatType.Interval:
                        case AttributeFormat.FormatType.Other:
                            UpdateCustomProperty(shape, cell + ".Value", attribute.ToString());
                            UpdateCustomPropertyWithoutQuotes(shape, cell + ".Type", "0");
                            break;
                        default:
                            break;
                    }
                    break;
                // Boolean values go in unquoted as the attribute's ToString result, with Type 3;
                // any type not listed writes no value.
                case "Boolean":
                    UpdateCustomPropertyWithoutQuotes(shape, cell, attribute.ToString());
                    UpdateCustomPropertyWithoutQuotes(shape, cell + ".Type", "3");
                    break;
                default:
                    break;
            }

            // Label and prompt are set for every attribute that reaches this point, even when its
            // type or format wrote no value. The prompt keeps its previous content if the
            // description is null.
            UpdateCustomProperty(shape, cell + ".Label", attribute.FullQualifiedName);

            if (attribute.Description != null)
                UpdateCustomProperty(shape, cell + ".Prompt", attribute.Description);

            // hyperlinks
            int i = 1;
            // Adds one row per hyperlink, named from the attribute's actual row plus _hyperlink
            // and a 1-based index. These names also start with user_, so
            // RemoveAllUserDefinedAttributesFromShapeSheet deletes them too.
            foreach (PelvoLin.ProcessModeler.Core.Util.Hyperlink link in attribute.GetHyperlinksCollection())
            {
                c = ForceAddCustomProperty(shape, cell + "_hyperlink" + i++);
                string lCell = "Prop." + c.RowNameU;

                UpdateCustomProperty(shape, lCell, link.URI);
                UpdateCustomPropertyWithoutQuotes(shape, lCell + ".Type", "0");

                UpdateCustomProperty(shape, lCell + ".Label", attribute.FullQualifiedName + " " 
                    + link.ToString());
            }

            // update childs
            foreach (UserDefinedAttribute cAttr in attribute.GetChildsCollection())
            {
                // Children get their own rows, named from their own SimpleFullQualifiedName, and
                // are not nested under the parent's row.
                UpdateUserDefinedAttributesOnShapeSheet(shape, cAttr);
            }
        }

        /// <summary>
        /// Same lookup and rebuild pattern as the user-defined version, applied to rows prefixed
        /// system_.
        /// </summary>
        private void UpdateSystemDefinedAttributesOnShapeSheet(Shape shape)
        {

            // null check
            if (shape == null) return;

            // get element of shape
            BPMNObject element;
            if (shape.ContainingPage.PageSheet == shape)
            {
                // page sheet
                element = visioDocument.Diagram;
            }
            else
            {
                // standard shape
                element = visioDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            }
            if (element == null) return;

            // delete existing system defined attributes
            RemoveAllSystemDefinedAttributesFromShapeSheet(shape);

            // update shape sheet cells
            foreach (SystemDefinedAttribute attribute in element.GetSystemDefinedAttributesCollection())
            {
                UpdateSystemDefinedAttributesOnShapeSheet(shape, attribute);
            }

        }

        /// <summary>
        /// A hidden attribute (ANVisible false), or in template mode one outside the user view, is
        /// skipped together with all its children.
        /// </summary>
        private void UpdateSystemDefinedAttributesOnShapeSheet(Shape shape, SystemDefinedAttribute attribute)
        {
            // check visibility
            if (!attribute.ANVisible)
                return;

            if (Preferences.Instance.GetBool(Preferences.EntryId.UseTemplateForAttributePropagation))
            {
                // check if attribute is user defined and therefore in user view
                if (!UserView.Instance.IsSystemDefinedAttributeInUserView(attribute))
                    return;
            }

            // Link attributes get only hyperlink rows and no row of their own:
            // system_Name_hyperlink1, _hyperlink2 and so on, each given a further numeric suffix
            // by ForceAddCustomProperty if the name is already taken.
            if (attribute.AttrType == SystemDefinedAttribute.AttributeType.Link)
            {
                // add hyperlinks
                int i = 1;
                foreach (PelvoLin.ProcessModeler.Core.Util.Hyperlink link in attribute.GetHyperlinksCollection())
                {
                    Cell c = ForceAddCustomProperty(shape, "Prop.system_" + attribute.SimpleFullQualifiedName + "_hyperlink" + i++);
                    string lCell = "Prop." + c.RowNameU;

                    UpdateCustomProperty(shape, lCell, link.URI);
                    UpdateCustomPropertyWithoutQuotes(shape, lCell + ".Type", "0");

                    UpdateCustomProperty(shape, lCell + ".Label", attribute.FullQualifiedName + " "
                        + link.ToString());
                }
            }
            else
            {
                Cell c1 = ForceAddCustomProperty(shape, "Prop.system_" + attribute.SimpleFullQualifiedName);
                string cell1 = "Prop." + c1.RowNameU;

                // Only String and Float values are written; other value types leave the empty row
                // holding just a label and a prompt.
                switch (attribute.ValType)
                {
                    case "String":
                        UpdateCustomProperty(shape, cell1, attribute.ToString());
                        UpdateCustomPropertyWithoutQuotes(shape, cell1 + ".Type", "0");
                        break;
                    case "Float":
                        switch (attribute.Format.Type)
                        {
                            case AttributeFormat.FormatType.Currency:
                            case AttributeFormat.FormatType.Percentage:
                                UpdateCustomPropertyWithoutQuotes(shape, cell1 + ".Value", attribute.ToString());
                                UpdateCustomPropertyWithoutQuotes(shape, cell1 + ".Type", "2");
                                break;
                            case AttributeFormat.FormatType.Interval:
                            case AttributeFormat.FormatType.Other:
                                UpdateCustomProperty(shape, cell1 + ".Value", attribute.ToString());
                                UpdateCustomPropertyWithoutQuotes(shape, cell1 + ".Type", "0");
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }

                // The label is the localized name here, whereas user-defined rows use the full
                // qualified name.
                UpdateCustomProperty(shape, cell1 + ".Label", attribute.LocalizedName);
                if (attribute.LocalizedDescription != null)
                    UpdateCustomProperty(shape, cell1 + ".Prompt", attribute.LocalizedDescription);
            }

            // update childs
            foreach (SystemDefinedAttribute cAttr in attribute.GetChildsCollection())
            {
                UpdateSystemDefinedAttributesOnShapeSheet(shape, cAttr);
            }
        }

        /// <summary>
        /// Writes each BPMN attribute of the shape's element into a bpmn_ row. Unlike the user and
        /// system rows, these rows are named from the attribute name directly, without
        /// ForceAddCustomProperty.
        /// </summary>
        private void UpdateBPMNAttributesOnShapeSheet(Shape shape)
        {
            // null check
            if (shape == null) return;

            // get element of shape
            BPMNObject element;
            if (shape.ContainingPage.PageSheet == shape)
            {
                // page sheet
                element = visioDocument.Diagram;
            }
            else
            {
                // standard shape
                element = visioDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            }
            if (element == null) return;

            // delete existing bpmn attributes
            RemoveAllBPMNAttributesFromShapeSheet(shape);

            // update shape sheet cells
            foreach (BPMNAttribute attribute in element.GetAttributesCollection())
            {
                // Attributes outside the user view (template mode only), or whose conditions are
                // not fulfilled, get no row. All bpmn_ rows were deleted first, so any earlier row
                // for them disappears.
                if (Preferences.Instance.GetBool(Preferences.EntryId.UseTemplateForAttributePropagation))
                {
                    // check if attribute is defined in user view
                    if (!UserView.Instance.IsBPMNAttributeInUserView(attribute))
                        continue;
                }

                // are conditions fulfilled
                if (!attribute.ConditionsFulfilled())
                {
                    continue;
               }

                string name = attribute.Name;

                // Single-valued case: cardinality maximum 1 and exactly one stored value. An
                // attribute with maximum 1 but no value, or with a larger maximum and no values,
                // matches neither branch and gets no row.
                if (attribute.Cardinality.Max == 1 && attribute.GetAttributeValues().Length == 1)
                {
                    if (attribute.Type == BPMNType.Basic)
                    {
                        // Only the String, Integer, Boolean and Date basic types write a value;
                        // other basic types still get a label and a prompt.
                        switch (attribute.TypeRefName)
                        {
                            case "String":
                                string value = attribute.GetLocalizedStringAttributeValue();
                                if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(value))
                                {
                                    value = visioDocument.ReferencedRTFHelper.GetReferencedRTFAsSimpleText(attribute);
                                }
                                UpdateCustomProperty(shape, "Prop.bpmn_" + name, value);
                                break;
                            case "Integer":
                                // Integer goes through UpdateIntCustomProperty, which writes the
                                // number unquoted, followed by Type 2, and Boolean writes True or
                                // False unquoted with Type 3. String and Date rows get no Type.
                                UpdateIntCustomProperty(shape, "Prop.bpmn_" + name, attribute.GetIntAttributeValue());
                                UpdateCustomPropertyWithoutQuotes(shape, "Prop.bpmn_" + name + ".Type", "2");
                                break;
                            case "Boolean":
                                UpdateBoolCustomProperty(shape, "Prop.bpmn_" + name, attribute.GetBoolAttributeValue());
                                UpdateCustomPropertyWithoutQuotes(shape, "Prop.bpmn_" + name + ".Type", "3");
                                break;
                            case "Date":
                                UpdateCustomProperty(shape, "Prop.bpmn_" + name, attribute.GetStringAttributeValue());
                                break;
                            default:
                                break;
                        }
                        // The label is prefixed with BPMN, and the prompt holds the localized
                        // specification description.
                        UpdateCustomProperty(shape, "Prop.bpmn_" + name + ".Label", "BPMN " + attribute.LocalizedName);
                        UpdateCustomProperty(shape, "Prop.bpmn_" + name + ".Prompt", attribute.LocalizedSpecDesc);
                    }
                    else if (attribute.Type == BPMNType.BPMNClass && attribute.GetAttributeValues().Length == 1)
                    {
                        // A nested BPMN class value is shown through its ReferenceText.
                        BPMNElement nestedElement = (BPMNElement)attribute.GetAttributeValue();
                        UpdateCustomProperty(shape, "Prop.bpmn_" + name, nestedElement.ReferenceText);
                        UpdateCustomProperty(shape, "Prop.bpmn_" + name + ".Label", "BPMN " + attribute.LocalizedName);
                        UpdateCustomProperty(shape, "Prop.bpmn_" + name + ".Prompt", attribute.LocalizedSpecDesc);
                    }
                }
                else if (attribute.Cardinality.Max > 1 && attribute.GetAttributeValues().Length > 0)
                {
                    // Multi-valued case: values are joined with semicolons, e.g. basic values a,
                    // null and b give a;b; and then a;b after trimming. Null basic values are
                    // skipped; each nested element contributes its ReferenceText. Other attribute
                    // types write an empty value but still get a label and a prompt.
                    string value = "";
                    if (attribute.Type == BPMNType.Basic)
                    {
                        foreach (BPMNBasicType basicVal in attribute.GetAttributeValuesCollection())
                        {
                            if (basicVal.Value != null)
                                value = value + basicVal.Value + ";";
                        }

                        value = value.TrimEnd(";".ToCharArray());
                    }
                    else if (attribute.Type == BPMNType.BPMNClass)
                    {
                        foreach (BPMNElement nestedElement in attribute.GetAttributeValuesCollection())
                        {
                            value = value + nestedElement.ReferenceText + ";";
                        }

                        value = value.TrimEnd(";".ToCharArray());
                    }

                    UpdateCustomProperty(shape, "Prop.bpmn_" + name, value);
                    UpdateCustomProperty(shape, "Prop.bpmn_" + name + ".Label", "BPMN " + attribute.LocalizedName);
                    UpdateCustomProperty(shape, "Prop.bpmn_" + name + ".Prompt", attribute.LocalizedSpecDesc);
                }
            }

        }

        #endregion


        #region shape updating

        /// <summary>
        /// Refreshes an element's whole appearance by replaying its display-relevant attributes
        /// through the same per-kind updaters that an attribute change uses, with calledForElement
        /// true. Types not listed are left unchanged.
        /// </summary>
        public void UpdateShape(BPMNElement element)
        {
            // Branches are tested in order and the first matching type wins. Each branch names the
            // attributes it replays; a task, for example, replays LoopType, TaskType and Name and
            // then refreshes its compensation marker.
            if (element is BPMNStartEvent)
            {
                UpdateShape(element.GetAttributeByName("Trigger"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
            } 
            else if (element is BPMNIntermediateEvent)
            {
                UpdateShape(element.GetAttributeByName("Trigger"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
                UpdateShape(element.GetAttributeByName("CatchThrowType"), true);
            }
            else if (element is BPMNEndEvent)
            {
                UpdateShape(element.GetAttributeByName("Result"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNGateway)
            {
                UpdateShape(element.GetAttributeByName("GatewayType"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNTask)
            {
                UpdateShape(element.GetAttributeByName("LoopType"), true);
                UpdateShape(element.GetAttributeByName("TaskType"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
                UpdateCompensationMarker((BPMNTask)element);
            }
            else if (element is BPMNSubProcess)
            {
                UpdateShape(element.GetAttributeByName("LoopType"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
                UpdateShape(element.GetAttributeByName("AdHoc"), true);
                UpdateShape(element.GetAttributeByName("SubProcessType"), true);
                UpdateShape(element.GetAttributeByName("IsATransaction"), true);
                UpdateCompensationMarker((BPMNSubProcess)element);
            } 
            else if (element is BPMNAssociation)
            {
                UpdateShape(element.GetAttributeByName("Direction"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNSequenceFlow)
            {
                UpdateShape(element.GetAttributeByName("ConditionType"), true);
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNMessageFlow)
            {
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNGroup)
            {
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNDataObject)
            {
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNTextAnnotation)
            {
                UpdateShape(element.GetAttributeByName("Text"), true);
            }
            else if (element is BPMNPool)
            {
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
            else if (element is BPMNLane)
            {
                UpdateShape(element.GetAttributeByName("Name"), true);
            }
        }

        /// <summary>
        /// Finds the element that owns the attribute and dispatches on that element's Name string.
        /// Any exception is logged and shown to the user rather than passed back to the caller.
        /// </summary>
        private void UpdateShape(BPMNAttribute attribute, bool calledForElement)
        {
            try
            {
                // Attributes held directly by an element can reach every kind of shape handled in
                // this class.
                if (attribute.AttributeHandler is BPMNElement)
                {
                    BPMNElement element = (BPMNElement)attribute.AttributeHandler;
                    switch (element.Name)
                    {
                        case "StartEvent":
                            UpdateStartEventShape(element, attribute);
                            break;
                        case "IntermediateEvent":
                            UpdateIntermediateEventShape(element, attribute);
                            break;
                        case "EndEvent":
                            UpdateEndEventShape(element, attribute);
                            break;
                        case "Task":
                            UpdateTaskShape(element, attribute);
                            break;
                        case "Sub-Process":
                            UpdateSubProcessShape(element, attribute);
                            break;
                        case "Gateway":
                            UpdateGatewayShape(element, attribute, calledForElement);
                            break;
                        case "SequenceFlow":
                            UpdateSequenceFlowShape(element, attribute);
                            break;
                        case "MessageFlow":
                            UpdateMessageFlowShape(element, attribute);
                            break;
                        case "TextAnnotation":
                            UpdateAnnotationShape(element, attribute);
                            break;
                        case "Group":
                            UpdateGroupShape(element, attribute);
                            break;
                        case "Pool":
                            UpdatePoolShape(element, attribute);
                            break;
                        case "Lane":
                            UpdateLaneShape(element, attribute);
                            break;
                        case "DataObject":
                            UpdateDataObjectShape(element, attribute);
                            break;
                        case "Association":
                            UpdateAssocationShape(element, attribute);
                            break;
                        default:
                            break;
                    }
                } 
                else if (attribute.AttributeHandler is BPMNEventDetail)
                {
                    // Attributes of an event detail belong to an event, and the owning element is
                    // reached through the detail's owning attribute. Only start, intermediate and
                    // end events are handled here.
                    BPMNElement element = (BPMNElement)((BPMNEventDetail)attribute.AttributeHandler).OwnerBPMNAttribute.AttributeHandler;
                    switch (element.Name)
                    {
                        case "StartEvent":
                            UpdateStartEventShape(element, attribute);
                            break;
                        case "IntermediateEvent":
                            UpdateIntermediateEventShape(element, attribute);
                            break;
                        case "EndEvent":
                            UpdateEndEventShape(element, attribute);
                            break;
                        default:
                            break;
                    }
                }
                else if (attribute.AttributeHandler is BPMNSupportingType
                    && ((BPMNSupportingType)attribute.AttributeHandler).OwnerBPMNAttribute.AttributeHandler is BPMNElement)
                {
                    // Attributes of a supporting type count only when that type hangs directly off
                    // an element, and only Group elements react to them.
                    BPMNElement element = (BPMNElement)((BPMNSupportingType)attribute.AttributeHandler).OwnerBPMNAttribute.AttributeHandler;
                    switch (element.Name)
                    {
                        case "Group":
                            UpdateGroupShape(element, attribute);
                            break;
                        default:
                            break;
                    }
                }
            } 
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                ExceptionUtil.Instance.ShowException(ex);
            }
        }

        /// <summary>
        /// Name updates the text; Trigger or EventDetailType (the latter arriving through the
        /// event-detail path) redraws the markers.
        /// </summary>
        private void UpdateStartEventShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
            else if (attribute.Name == "Trigger" || attribute.Name == "EventDetailType")
            {
                visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
                
            }
        }

        /// <summary>
        /// A trigger change redraws the markers and then, in order, handles the link partner and
        /// the attached activity, re-checks associations, refreshes the catch/throw state and
        /// updates KPIs.
        /// </summary>
        private void UpdateIntermediateEventShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Trigger" || attribute.Name == "EventDetailType")
            {
                visioDocument.BPMNMarkerHelper.UpdateMarkers(element);

                // DetachPartner runs on the first shape only when the event is not of link type
                // and has at least one shape.
                if (!(((BPMNIntermediateEvent)element).IsEventTypeLink) && element.Shapes.Count > 0)
                {
                    visioDocument.VisioDocumentHelper.DetachPartner((Shape)element.Shapes[0], (BPMNIntermediateEvent)element);
                }

                // An event that is not of compensation type has its activity removed.
                if (!(((BPMNIntermediateEvent)element).IsEventTypeCompensation))
                {
                    ((BPMNIntermediateEvent)element).RemoveActivity();
                }

                // check associations to fix direction
                foreach (BPMNAssociation assoc in element.GetAllAssociations())
                {
                    // Each association is reported once, on its activity end, with
                    // checkAssociationDirection true. The source is checked before the target, so
                    // an association whose two ends are both activities reports only the source.
                    if (assoc.GetSource() is BPMNActivity)
                    {
                        assoc.GetSource().ElementModel.EventProvider.OnCompensationForActivityChanged(assoc.GetSource(), true);
                    }
                    else if (assoc.GetTarget() is BPMNActivity)
                    {
                        assoc.GetTarget().ElementModel.EventProvider.OnCompensationForActivityChanged(assoc.GetTarget(), true);
                    }
                }

                visioDocument.BPMNMarkerHelper.UpdateCatchThrowTypeForIntermediateEvent((BPMNIntermediateEvent)element);

                element.UpdateKPIs();
            }
            else if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
            else if (attribute.Name == "CatchThrowType")
            {
                visioDocument.BPMNMarkerHelper.UpdateCatchThrowTypeForIntermediateEvent((BPMNIntermediateEvent) element);
            }
        }

        /// <summary>
        /// A result change redraws the markers and, for an event not of compensation type, removes
        /// its attached activity.
        /// </summary>
        private void UpdateEndEventShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Result" || attribute.Name == "EventDetailType")
            {
                visioDocument.BPMNMarkerHelper.UpdateMarkers(element);

                if (!(((BPMNEndEvent)element).IsEventTypeCompensation))
                {
                    ((BPMNEndEvent)element).RemoveActivity();
                    return;
                }
            }
            else if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        /// <summary>
        /// LoopType None, Standard or MultiInstance redraws the markers. Standard and MultiInstance
        /// also fill an empty body of the matching condition attribute via SetExpressionToTrue.
        /// </summary>
        private void UpdateTaskShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "LoopType")
            {
                if (attribute.GetStringAttributeValue() == "Standard" || attribute.GetStringAttributeValue() == "None" || attribute.GetStringAttributeValue() == "MultiInstance")
                {
                    // update marker
                    visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
                }

                if (attribute.GetStringAttributeValue() == "Standard")
                {
                    SetExpressionToTrue(element.GetAttributeByName("Standard"));
                }
                else if (attribute.GetStringAttributeValue() == "MultiInstance")
                {
                    SetExpressionToTrue(element.GetAttributeByName("MultiInstance"));
                }
            }
            else if (attribute.Name == "MI_Ordering")
            {
                visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
            }
            else if (attribute.Name == "TaskType")
            {
                // Each PM shape of the task gets its type icon refreshed, and a task type other
                // than Reference drops any task reference the task holds.
                BPMNTask eTask = (BPMNTask)element;

                foreach (PMShape pmShape in eTask.PMShapes)
                {
                    visioDocument.ShapeIconHelper.UpdateTaskTypeShapeIcon(pmShape, true);
                }

                if (attribute.GetStringAttributeValue() != "Reference")
                {
                    eTask.RemoveTaskRef();
                }
            }
            else if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        /// <summary>
        /// Mirrors the task handling, except that the loop conditions live in LoopCondition and
        /// MI_Condition, and AdHoc, SubProcessType, MI_Ordering and IsATransaction only redraw the
        /// markers.
        /// </summary>
        private void UpdateSubProcessShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
            else if (attribute.Name == "LoopType")
            {
                if (attribute.GetStringAttributeValue() == "Standard" || attribute.GetStringAttributeValue() == "None" || attribute.GetStringAttributeValue() == "MultiInstance")
                {
                    // update marker
                    visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
                }

                if (attribute.GetStringAttributeValue() == "Standard")
                {
                    SetExpressionToTrue(element.GetAttributeByName("LoopCondition"));
                }
                else if (attribute.GetStringAttributeValue() == "MultiInstance")
                {
                    SetExpressionToTrue(element.GetAttributeByName("MI_Condition"));
                }
            }
            else if (attribute.Name == "MI_Ordering" || attribute.Name == "AdHoc" || attribute.Name == "SubProcessType")
            {
                visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
            }
            else if (attribute.Name == "IsATransaction")
            {
                visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
            }
            else if (attribute.Name == "SubProcessRef")
            {
                // Hyperlinks are maintained only for a sub-process with exactly one shape; with
                // zero or several shapes nothing changes.
                if (element.Shapes.Count == 1)
                {
                    UpdateHyperlinkForSubProcess((Shape)element.Shapes[0]);
                }
            }
        }

        /// <summary>
        /// Sets the gateway marker through UpdateMarkersForGateway with an index per gateway kind:
        /// exclusive data-based 1 when MarkerVisible is true and 0 when false, event-based 2,
        /// inclusive 3, complex 4, parallel 5.
        /// </summary>
        private void UpdateGatewayShape(BPMNElement element, BPMNAttribute attribute, bool calledForElement)
        {
            // This branch is taken for a GatewayType change to Exclusive and for any ExclusiveType
            // or MarkerVisible change, so it reads all three attributes from the element instead
            // of relying on the changed one.
            if ((attribute.Name == "GatewayType" && attribute.GetStringAttributeValue() == "Exclusive")
                || attribute.Name == "ExclusiveType" || attribute.Name == "MarkerVisible")
            {
                BPMNAttribute gwType = element.GetAttributeByName("GatewayType");
                BPMNAttribute xorType = element.GetAttributeByName("ExclusiveType");
                BPMNAttribute markerVis = element.GetAttributeByName("MarkerVisible");

                // If the gateway is not exclusive, or ExclusiveType is neither Data nor Event, no
                // marker is set, but the gates-changed notification below is still raised.
                if (gwType.GetStringAttributeValue() == "Exclusive")
                {
                    if (xorType.GetStringAttributeValue() == "Data")
                    {
                        // On a live attribute change (calledForElement false) other than
                        // MarkerVisible itself, MarkerVisible is reset to the XORDataMarkerVisible
                        // preference. A full refresh through UpdateShape(element) keeps the stored
                        // value.
                        if (!calledForElement && attribute.Name != "MarkerVisible")
                        {
                            // set to default value automatically
                            element.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(
                                Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));
                        }

                        // data-based
                        if (markerVis.GetBoolAttributeValue())
                        {
                            // Markers are visible by default
                            foreach (Shape shape in element.Shapes)
                            {
                                visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, 1);
                            }
                        }
                        else
                        {
                            // Markers are invisible by default
                            foreach (Shape shape in element.Shapes)
                            {
                                visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, 0);
                            }
                        }
                    }
                    else if (xorType.GetStringAttributeValue() == "Event")
                    {
                        // event-based
                        foreach (Shape shape in element.Shapes)
                        {
                            visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, 2);
                        }
                    }
                }

                // Listeners are told the gateway's gates changed after both marker branches.
                element.ElementModel.EventProvider.OnGatesOfGatewayChanged(element);
            }
            else if (attribute.Name == "GatewayType")
            {
                if (attribute.GetStringAttributeValue() == "Inclusive")
                {
                    foreach (Shape shape in element.Shapes)
                    {
                        visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, 3);
                    }
                }
                else if (attribute.GetStringAttributeValue() == "Parallel")
                {
                    foreach (Shape shape in element.Shapes)
                    {
                        visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, 5);
                    }
                }
                else if (attribute.GetStringAttributeValue() == "Complex")
                {
                    foreach (Shape shape in element.Shapes)
                    {
                        visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, 4);
                    }
                }

                element.ElementModel.EventProvider.OnGatesOfGatewayChanged(element);
            }
            else if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }

            // Any GatewayType change, whatever the new value, re-checks the conditions of the
            // gateway's sequence flows.
            if (attribute.Name == "GatewayType")
            {
                ((BPMNGateway)element).CheckSequenceFlowConditions();
            }
        }

        /// <summary>
        /// Writes Prop.marker on each connector shape. The value feeds the begin-arrow formula that
        /// SetConsistencyWithBeginAndEndArrow installs, where 1 selects 22, 2 selects 23 and
        /// anything else 0.
        /// </summary>
        private void UpdateSequenceFlowShape(BPMNElement element, BPMNAttribute attribute)
        {
            // A new source matters only for Expression conditions: a gateway source gives 0 and
            // any other source gives 1. Other condition types keep the current marker, because
            // markerIndex stays -1.
            if (attribute.Name == "SourceRef")
            {
                int markerIndex = -1;

                // Default is set first
                string convType = attribute.AttributeHandler.GetAttributeByName("ConditionType").GetStringAttributeValue();
                switch (convType)
                {
                    case "Expression":

                        BPMNElement sourceElement = (BPMNElement)((BPMNAttribute)((BPMNObject)element).GetAttributeByName("SourceRef")).GetAttributeValue();
                        if (sourceElement is BPMNGateway)
                        {
                            // Exclusive gateway has no marker
                            markerIndex = 0;
                        }
                        else
                        {
                            // Task/Sub process has # marker
                            markerIndex = 1;
                        }

                        break;
                    default:
                        break;
                }

                // The index is turned into text and written as a quoted string through
                // UpdateCustomProperty.
                if (markerIndex != -1)
                {
                    UpdateCustomProperty(element.Shapes, "Prop.marker", markerIndex + "");
                }
            }
            else if (attribute.Name == "ConditionType")
            {
                int markerIndex = -1;

                // Default is set first
                switch (attribute.GetStringAttributeValue())
                {
                    // None gives 0, Default 2, and Expression 0 or 1 by source as above; an
                    // unknown value leaves Prop.marker unchanged.
                    case "None":
                        markerIndex = 0;
                        break;
                    case "Default":
                        markerIndex = 2;
                        break;
                    case "Expression":

                        BPMNElement sourceElement = (BPMNElement)((BPMNAttribute)((BPMNObject)element).GetAttributeByName("SourceRef")).GetAttributeValue();
                        if (sourceElement is BPMNGateway)
                        {
                            // Exclusive gateway has no marker
                            markerIndex = 0;
                        }
                        else
                        {
                            // Task/Sub process has # marker
                            markerIndex = 1;
                        }

                        break;
                    default:
                        break;
                }

                if (markerIndex != -1)
                {
                    UpdateCustomProperty(element.Shapes, "Prop.marker", markerIndex + "");
                }

                // if condition type changed from another one to Expression, update the condition expression
                if (element is BPMNSequenceFlow)
                {
                    // Switching to Expression fills an empty condition body. For any condition
                    // type change, a gateway source is then told that its gates changed.
                    if (attribute.GetStringAttributeValue().Equals("Expression"))
                    {
                        // condition epression is now important so update it
                        SetExpressionToTrue(((BPMNObject)element).GetAttributeByName("ConditionExpression"));
                    }

                    BPMNSequenceFlow seqFlow = (BPMNSequenceFlow)element;
                    if (seqFlow.GetSource() is BPMNGateway)
                    {
                        seqFlow.GetSource().ElementModel.EventProvider.OnGatesOfGatewayChanged(seqFlow.GetSource());
                    }
                }

            }
            else if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        private void UpdateMessageFlowShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        /// <summary>
        /// Group, pool, lane and annotation updates only refresh the text, from Name or, for
        /// annotations, from Text.
        /// </summary>
        private void UpdateGroupShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name" || attribute.Name == "Name")
            {
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        private void UpdatePoolShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name")
            {
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        private void UpdateLaneShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name")
            {
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        private void UpdateAnnotationShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Text")
            {
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        /// <summary>
        /// Name or State refresh the text from the element's TextDisplayedOnShape instead of the
        /// changed attribute, so both attributes feed the same displayed string.
        /// </summary>
        private void UpdateDataObjectShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Name" || attribute.Name == "State")
            {
                UpdateShapeText(element.Shapes, element, element.TextDisplayedOnShape);
            }
        }

        /// <summary>
        /// Maps Direction to begin and end arrowhead formulas on each shape: Both gives 3 and 3,
        /// One gives 0 and 3, anything else 0 and 0. It then tells any activity at either end that
        /// its inputs, outputs and compensation changed.
        /// </summary>
        private void UpdateAssocationShape(BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.Name == "Direction")
            {
                string val1 = "0";
                string val2 = "0";
                switch (attribute.GetStringAttributeValue())
                {
                    case "Both":
                        val1 = "3";
                        break;
                }

                switch (attribute.GetStringAttributeValue())
                {
                    case "Both":
                    case "One":
                        val2 = "3";
                        break;
                }

                // The six shorts form two section-row-cell triplets, the line's begin-arrow and
                // end-arrow cells, matching the two formulas in order.
                Array ids = new short[] { (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineBeginArrow, (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineEndArrow };
                Array formulas = new object[] { val1, val2 };

                foreach (Shape shape in element.Shapes)
                {
                    // visSetUniversalSyntax makes Visio read the formulas in universal syntax,
                    // independent of the user's locale.
                    shape.SetFormulas(ref ids, ref formulas, (short)VisGetSetArgs.visSetUniversalSyntax);
                }

                // With checkAssociationDirection false, the CompensationOfActivityChanged handler
                // in this class skips its association loop and only refreshes the marker.
                if (((BPMNAssociation)element).GetSource() is BPMNActivity)
                {
                    element.ElementModel.EventProvider.OnInputsAndOutputsForActivityChanged(((BPMNAssociation)element).GetSource());
                    element.ElementModel.EventProvider.OnCompensationForActivityChanged(((BPMNAssociation)element).GetSource(), false);
                }
                if (((BPMNAssociation)element).GetTarget() is BPMNActivity)
                {
                    element.ElementModel.EventProvider.OnInputsAndOutputsForActivityChanged(((BPMNAssociation)element).GetTarget());
                    element.ElementModel.EventProvider.OnCompensationForActivityChanged(((BPMNAssociation)element).GetTarget(), false);
                }
            }
            else if (attribute.Name == "Name")
            {
                // Shape's text
                UpdateShapeText(element.Shapes, element, attribute);
            }
        }

        /// <summary>
        /// Returns a cell if the shape has the custom property property
        /// </summary>
        /// <param name="shape">Shape sheet</param>
        /// <param name="property">Full cell name, e.g. "Prop.name"</param>
        public static Cell GetCustomPropertyCellOrNull(IVShape shape, string property)
        {
            // A null shape or any lookup failure, including a missing cell, yields null instead of
            // an exception; a null property becomes an empty name through the concatenation.
            if (shape == null) return null;

            try
            {
                return shape.get_Cells("" + property);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new named row in the custom property section and returns its value cell. A
        /// Prop. prefix is removed first, so Prop.bpmn_Name becomes row bpmn_Name.
        /// </summary>
        private static Cell AddCustomProperty(IVShape shape, string property)
        {
            string name = (property.StartsWith("Prop.")) ? property.Substring(5) : property;
            int index = shape.AddNamedRow((short)VisSectionIndices.visSectionProp, name, (short)VisRowTags.visTagDefault);
            Cell cell = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsValue);

            return cell;
        }

        /// <summary>
        /// Shows errors to the user instead of throwing them.
        /// </summary>
        public static Cell AddCustomProperty(Shape shape, string property, string val)
        {
            return AddCustomProperty(shape, property, val, true);
        }

        /// <summary>
        /// Adds the row and stores val as a string formula. Double quotes inside val become single
        /// quotes so the formula stays one string literal, e.g. a"b is stored as ="a'b".
        /// </summary>
        public static Cell AddCustomProperty(Shape shape, string property, string val, bool showException)
        {
            Cell cell = null;
            try
            {
                cell = AddCustomProperty(shape, property);
                if (val != null)
                {
                    val = val.Replace("\"", "\'");
                    cell.FormulaU = "=\"" + val + "\"";
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(typeof(ShapeUpdater), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                // With showException the error is shown and the method still returns; the cell can
                // be null if the row itself could not be created. Without showException the
                // exception is rethrown after logging.
                if (showException)
                {
                    ExceptionUtil.Instance.ShowException(ex);
                }
                else
                {
                    throw ex;
                }
            }

            return cell;
        }

        /// <summary>
        /// Always creates a new row: while the name exists, digits 1, 2 and so on are appended
        /// until a free name is found, e.g. with Prop.x and Prop.x1 taken the row becomes x2. A
        /// lookup that throws counts as free.
        /// </summary>
        public Cell ForceAddCustomProperty(Shape shape, string property)
        {
            Cell c;
            bool exists = false;
            try
            {
                c = shape.get_Cells(property);
                if (c != null)
                    exists = true;
            }
            catch { }
            int counter = 0;
            if (exists == true)
            {
                do
                {
                    try
                    {
                        exists = false;
                        c = shape.get_Cells(property + ++counter);
                        if (c != null)
                            exists = true;
                    }
                    catch { }
                } while (exists);

                property += counter;
            }

            // The new row starts with an empty string value, and callers read the final row name
            // from the returned cell.
            return AddCustomProperty(shape, property, "");
        }

        /// <summary>
        /// The bool, int and double variants write the value's ToString result unquoted, such as
        /// True or 42, with no error handling.
        /// </summary>
        public Cell AddBoolCustomProperty(Shape shape, string property, bool val)
        {
            Cell cell = AddCustomProperty(shape, property);
            cell.FormulaU = val + "";
            return cell;
        }

        public static Cell AddIntCustomProperty(Shape shape, string property, int val)
        {
            Cell cell = AddCustomProperty(shape, property);
            cell.FormulaU = val + "";
            return cell;
        }

        public static Cell AddDoubleCustomProperty(Shape shape, string property, double val)
        {
            Cell cell = AddCustomProperty(shape, property);
            cell.FormulaU = val + "";
            return cell;
        }

        /// <summary>
        /// Reuses an existing cell or creates the row. When the row is created, the value is
        /// written once by AddCustomProperty and again below. A null val leaves an existing cell as
        /// it is, and errors while writing are ignored.
        /// </summary>
        public static Cell UpdateCustomProperty(Shape shape, string property, string val)
        {
            Cell cell;
            try
            {
                cell = shape.get_Cells(property);
                if (cell == null)
                {
                    cell = AddCustomProperty(shape, property, val);
                }
            }
            catch
            {
                cell = AddCustomProperty(shape, property, val);
            }

            try
            {
                if (val != null)
                {
                    val = val.Replace("\"", "\'");
                    cell.FormulaU = "=\"" + val + "\"";
                }
            }
            catch
            {
            }

            return cell;
        }

        /// <summary>
        /// Applies the same update to every shape in the list, such as all shapes of one element.
        /// </summary>
        public void UpdateCustomProperty(IList shapes, string property, string val)
        {
            foreach (Shape shape in shapes)
            {
                UpdateCustomProperty(shape, property, val);
            }
        }

        public static Cell UpdateCustomPropertyWithoutQuotes(Shape shape, string property, string val)
        {
            return UpdateCustomPropertyWithoutQuotes(shape, property, val, true);
        }

        /// <summary>
        /// Writes val as a raw formula, so it must already be valid shape sheet syntax such as 3 or
        /// true; null becomes an empty formula. showException affects only row creation.
        /// </summary>
        public static Cell UpdateCustomPropertyWithoutQuotes(Shape shape, string property, string val, bool showException)
        {
            if (val == null)
                val = "";

            Cell cell;
            try
            {
                cell = shape.get_Cells(property);
                if (cell == null)
                {
                    cell = AddCustomProperty(shape, property, val, showException);
                }
            }
            catch
            {
                cell = AddCustomProperty(shape, property, val, showException);
            }

            try
            {
                cell.FormulaU = val;
            }
            catch
            {
            }

            return cell;
        }

        public void UpdateCustomPropertyWithoutQuotes(IList shapes, string property, string val)
        {
            foreach (Shape shape in shapes)
            {
                UpdateCustomPropertyWithoutQuotes(shape, property, val);
            }
        }

        /// <summary>
        /// Same find-or-create pattern as UpdateCustomProperty, writing True or False unquoted.
        /// </summary>
        public Cell UpdateBoolCustomProperty(Shape shape, string property, bool val)
        {
            Cell cell;
            try
            {
                cell = shape.get_Cells(property);
                if (cell == null)
                {
                    cell = AddBoolCustomProperty(shape, property, val);
                }
            }
            catch
            {
                cell = AddBoolCustomProperty(shape, property, val);
            }

            try
            {
                cell.FormulaU = val + "";
            }
            catch
            {
            }

            return cell;
        }

        public void UpdateBoolCustomProperty(IList shapes, string property, bool val)
        {
            foreach (Shape shape in shapes)
            {
                UpdateBoolCustomProperty(shape, property, val);
            }
        }

        public static Cell UpdateIntCustomProperty(Shape shape, string property, int val)
        {
            return UpdateIntCustomProperty(shape, property, val, false);
        }

        /// <summary>
        /// With invisible set, also writes true into the row's Invisible cell, which hides the
        /// property from the shape data shown to the user; failures there are ignored together with
        /// the rest.
        /// </summary>
        public static Cell UpdateIntCustomProperty(Shape shape, string property, int val, bool invisible)
        {
            Cell cell;
            try
            {
                cell = shape.get_Cells(property);
                if (cell == null)
                {
                    cell = AddIntCustomProperty(shape, property, val);
                }
            }
            catch
            {
                cell = AddIntCustomProperty(shape, property, val);
            }

            try
            {
                cell.FormulaU = val + "";
                if (invisible)
                {
                    UpdateCustomPropertyWithoutQuotes(shape, property + ".Invisible", "true");
                }
            }
            catch
            {
            }

            return cell;
        }

        public static Cell UpdateDoubleCustomProperty(Shape shape, string property, double val)
        {
            Cell cell;
            try
            {
                cell = shape.get_Cells(property);
                if (cell == null)
                {
                    cell = AddDoubleCustomProperty(shape, property, val);
                }
            }
            catch
            {
                cell = AddDoubleCustomProperty(shape, property, val);
            }

            try
            {
                cell.FormulaU = val + "";
            }
            catch
            {
            }

            return cell;
        }

        public void UpdateIntCustomProperty(IList shapes, string property, int val)
        {
            foreach (Shape shape in shapes)
            {
                UpdateIntCustomProperty(shape, property, val);
            }
        }

        #endregion

        #region shape text handling

        /// <summary>
        /// Sets one shape's text after normalizing its line breaks. If normalizing changed the
        /// text, the element's display attribute is normalized and stored too, so the model and the
        /// shape hold the same breaks.
        /// </summary>
        public void UpdateShapeText(Shape shape, BPMNElement element, string text)
        {
            try
            {
                if (text == null) return;

                string orig = text;
                text = ConvertLineBreaks(text);
                string cleared;
                if(!orig.Equals(text))
                {
                    cleared = element.GetDisplayAttribute().GetStringAttributeValue();
                    cleared = ConvertLineBreaks(cleared);
                    element.GetDisplayAttribute().SetStringAttributeValue(cleared);
                }
                
                // LockTextEdit is read, cleared for the write and then restored, so a locked shape
                // still receives the model text and is locked again afterwards.
                int lockTextEdit = VisioDocumentHelper.GetIntCustomProperty(shape, "LockTextEdit");
                UpdateIntCustomProperty(shape, "LockTextEdit", 0);
                SetShapeText(shape, text);
                UpdateIntCustomProperty(shape, "LockTextEdit", lockTextEdit);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed text update does not stop a caller that
                // loops over several shapes.
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
        }

        public void UpdateShapeText(IList shapes, BPMNElement element, BPMNAttribute attribute)
        {
            if (attribute.AttributeHandler == element || element is BPMNGroup) // refresh for group necessary because updating the group name doesn't change the displayed attribute (in contrast to all other elements)
            {
                UpdateShapeText(shapes, element, attribute.GetStringAttributeValue());
            }
        }

        /// <summary>
        /// Applies the same text to each shape in the list.
        /// </summary>
        public void UpdateShapeText(IList shapes, BPMNElement element, string text)
        {
            foreach (Shape shape in shapes)
            {
                UpdateShapeText(shape, element, text);
            }
        }

        /// <summary>
        /// Writes only when the text differs. In a visible document the text-changed handler is
        /// disabled for the next change, so this write is not processed by it; listeners then get
        /// OnShapeRenamed for the matching PM shape.
        /// </summary>
        public void SetShapeText(Shape shape, string text)
        {
            if (text != null && shape.Text != text)
            {
                if (visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument)visioDocument).DisableTextChangedEventHandlerForOneTime();
                }

                shape.Text = text;

                PMShape pmShape = visioDocument.PMDrawing.GetPMShapeByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
                if (pmShape != null)
                {
                    visioDocument.ElementModel.EventProvider.OnShapeRenamed(pmShape);
                }
            }
        }

        /// <summary>
        /// Saves without forcing the whole-diagram attribute update.
        /// </summary>
        public bool UpdateBeforeSave(Document doc)
        {
            return UpdateBeforeSave(doc, false);
        }

        /// <summary>
        /// Stamps ModificationDate while the event provider is disabled, so that change triggers no
        /// shape updates, and optionally recomputes all attributes. It then writes version,
        /// diagram, implementation, simulation and report data to the first page sheet and
        /// refreshes the title blocks; the return value is the forced update's result and true when
        /// force is false.
        /// </summary>
        public bool UpdateBeforeSave(Document doc, bool force)
        {
            // disable updates during update process
            visioDocument.ElementModel.EventProvider.Disabled = true;

            // set direct update
            BPMNAttribute modificationDate = ((BPMNObject)visioDocument.Diagram).GetAttributeByName("ModificationDate");
            modificationDate.SetBasicTypeAttributeValue(DateTime.Now);

            // init updates
            visioDocument.ElementModel.EventProvider.Disabled = false;
            bool success = true;
            if (force)
            {
                success = visioDocument.ObjectModelUpdater.UpdateAttributesForWholeDiagram();
            }

            Shape psheet = ((IVPage)((IVPages)visioDocument.Document.Pages)[1]).PageSheet;

            // save id in shape sheet for upgrade later
            UpdateIntCustomProperty(psheet, "Prop.id", 100);

            // Version markers written next to Prop.id: pmVersion is the literal 2.0, and
            // templateVersion comes from the drawing.
            UpdateCustomProperty(psheet, "Prop.pmVersion", "2.0");
            UpdateCustomProperty(psheet, "Prop.templateVersion", visioDocument.PMDrawing.TemplateVersion);
            
            UpdatePMDetailVersion(psheet);

            SimpleXmlOutput outxml = new SimpleXmlOutput();
            // The diagram is serialized as Base64-encoded XML and stored as a quoted string in
            // Prop.data. UpdateCustomProperty's quote replacement does not affect it, because
            // Base64 text contains no double quotes.
            string xml = outxml.GetXmlDiagramBase64Encoded(visioDocument.Diagram, true, false);
            
            // Delete visitor objects
            GC.Collect();
            // Forces a full collection and waits for pending finalizers after serialization,
            // before the large data string is written.
            GC.GetTotalMemory(true);
            GC.WaitForPendingFinalizers();

            UpdateCustomProperty(psheet, "Prop.data", xml);

            string implementationXml = visioDocument.DiagramImplementations.GetXmlBase64Encoded();
            UpdateCustomProperty(psheet, "Prop.implementation", implementationXml);

            // Simulation settings exist only on a visible document, while scenarios are saved for
            // every document.
            if (visioDocument is VisibleVisioDocument)
            {
                string simulationSettings = ((VisibleVisioDocument)visioDocument).VisioSimulator.SaveSimulationSettings();
                UpdateCustomProperty(psheet, "Prop.simulationSettings", simulationSettings);
            }

            visioDocument.ScenarioHelper.SaveSimulationScenarios(visioDocument);

            // Reports are written only when present, so an earlier Prop.reports value remains when
            // Reports is null.
            if (visioDocument.PMDrawing.Reports != null)
            {
                UpdateCustomProperty(psheet, "Prop.reports", visioDocument.PMDrawing.Reports);
            }

            // Title blocks are refreshed on every page after the data properties are written.
            foreach (Page page in (IVPages)visioDocument.Document.Pages)
            {
                UpdateTitleBlockForPage(page);
            }

            // Instantiate the update process for user / usergroup
            if(LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                // With the User license and a changed user view, the user is asked whether to
                // merge the view into the user template file. Only Yes writes the file; neither No
                // nor Cancel affects the return value.
                if (UserView.Instance.UserViewHasChanged)
                {
                    DialogResult result = MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.changed.userview"),
                        CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.changed.userview"),
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Information);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            // The user view node is imported into the template document before it
                            // is appended, as XmlDocument requires for nodes from another
                            // document. The file is then saved and the changed flag cleared;
                            // failures are logged and leave the flag set.
                            XmlDocument xmlDocument = visioDocument.UserTemplate.GetUserTemplateAsXmlDocument(true);
                            XmlNode importedNode = UserView.Instance.GetUserViewAsXmlNode();
                            importedNode = xmlDocument.ImportNode(importedNode, true);
                            xmlDocument.DocumentElement.AppendChild(importedNode);
                            xmlDocument.Save(Preferences.Instance.GetUserTemplateFilePath());
                            UserView.Instance.ResetUserViewHasChanged();
                        }
                        catch (Exception ex)
                        {
                            PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                            PMLogger.Instance.DebugLog(ex);
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Stores the build information in a hidden row labelled PMDetaiVersion on the given page
        /// sheet; a null sheet is ignored.
        /// </summary>
        private static void UpdatePMDetailVersion(Shape shapeSheet)
        {
            if(shapeSheet == null)
            {
                return;
            }

            UpdateCustomProperty(shapeSheet, "Prop.pmDetailVersion", BuildInfo.GetInstance().ToString());
            UpdateCustomPropertyWithoutQuotes(shapeSheet, "Prop.pmDetailVersion.Invisible", "true");
            UpdateCustomProperty(shapeSheet, "Prop.pmDetailVersion.Label", "PMDetaiVersion");
        }

        #endregion

        #region delete functions
           
        /// <summary>
        /// Collects every custom property row whose name starts with bpmn_ and deletes them after
        /// the scan. Deleting inside the index loop would shift the remaining rows and change the
        /// row count used as its bound.
        /// </summary>
        public void RemoveAllBPMNAttributesFromShapeSheet(Shape shape)
        {
            ArrayList deleteCells = new ArrayList();
            for (short i = 0; i < shape.get_RowCount((short)VisSectionIndices.visSectionProp); i++)
            {
                Cell cell = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsValue);
                if (cell.RowNameU.StartsWith("bpmn_"))
                {
                    deleteCells.Add(cell);
                }
            }

            foreach(Cell deleteCell in deleteCells)
            {
                shape.DeleteRow((short)VisSectionIndices.visSectionProp, deleteCell.Row);
            }
        }

        /// <summary>
        /// Same two-pass removal for user_ rows, which also covers the user_..._hyperlinkN rows.
        /// </summary>
        public void RemoveAllUserDefinedAttributesFromShapeSheet(Shape shape)
        {
            ArrayList deleteCells = new ArrayList();
            for (short i = 0; i < shape.get_RowCount((short)VisSectionIndices.visSectionProp); i++)
            {
                Cell cell = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsValue);
                if (cell.RowNameU.StartsWith("user_"))
                {
                    deleteCells.Add(cell);
                }
            }

            foreach (Cell deleteCell in deleteCells)
            {
                shape.DeleteRow((short)VisSectionIndices.visSectionProp, deleteCell.Row);
            }
        }

        /// <summary>
        /// Same two-pass removal for system_ rows, including the system hyperlink rows.
        /// </summary>
        public void RemoveAllSystemDefinedAttributesFromShapeSheet(Shape shape)
        {
            ArrayList deleteCells = new ArrayList();
            for (short i = 0; i < shape.get_RowCount((short)VisSectionIndices.visSectionProp); i++)
            {
                Cell cell = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsValue);
                if (cell.RowNameU.StartsWith("system_"))
                {
                    deleteCells.Add(cell);
                }
            }

            foreach (Cell deleteCell in deleteCells)
            {
                shape.DeleteRow((short)VisSectionIndices.visSectionProp, deleteCell.Row);
            }
        }

        /// <param name="prop">Property name, "Prop." is prepended if necessary</param>
        public void RemoveCustomProperty(Shape shape, string prop)
        {
            // A missing row raises an exception inside the try, which is ignored, so removing an
            // absent property does nothing.
            if (!prop.StartsWith("Prop."))
            {
                prop = "Prop." + prop;
            }

            Cell cell;
            try
            {
                cell = shape.get_Cells(prop);
                if (cell != null)
                {
                    shape.DeleteRow((short)VisSectionIndices.visSectionProp, cell.Row);
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// Fills an empty ExpressionBody with True. Does nothing for a null attribute, for one
        /// without exactly one value, or for a body that already has text.
        /// </summary>
        private void SetExpressionToTrue(BPMNAttribute conditionExpression)
        {
            if (conditionExpression == null || conditionExpression.GetAttributeValuesCollection().Count != 1)
                return;

            BPMNSupportingType expression = (BPMNSupportingType)conditionExpression.GetAttributeValue();
            if (expression != null)
            {
                BPMNAttribute expUse = expression.GetAttributeByName("ExpressionBody");
                if (expUse != null && expUse.GetStringAttributeValue().Equals(""))
                {
                    expUse.SetStringAttributeValue(bool.TrueString);
                }
            }
        }

        /// <summary>
        /// Re-applies the element's displayed text to one shape; a shape without a model element is
        /// left alone.
        /// </summary>
        public void UpdateShapeText(Shape shape)
        {
            BPMNElement element = visioDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));

            if (element == null)
                return;

            UpdateShapeText(shape, element, element.TextDisplayedOnShape);
        }

        public void UpdateTitleBlockForPage(Page page)
        {
            visioDocument.SimpleTitleBlock.UpdateTitleBlockForPage(page);
        }

        /// <summary>
        /// Normalizes text to CRLF line breaks: carriage returns are dropped, then line feeds, 0x0E
        /// and the Unicode line separator each become CRLF. Null is returned unchanged.
        /// </summary>
        private string ConvertLineBreaks(string s)
        {
            if (s == null) return s;

            // delete paragraph separator
            s = s.Replace(((char)0x1E).ToString(), String.Empty);

            // Dropping CR before expanding LF keeps an existing CRLF from turning into CR CRLF; a
            // CRLF b becomes a LF b and then a CRLF b again.
            s = s.Replace((char)0x0D + String.Empty, String.Empty);

            s = s.Replace((char)0x0A + String.Empty, "\r\n");

            s = s.Replace((char)0x0E + String.Empty, "\r\n");

            s = s.Replace((char)0x2028 + String.Empty, "\r\n");

            return s;
        }

        /// <summary>
        /// Swaps the begin-arrow and end-arrow formulas of a connector, reading and writing them
        /// with visSetFormulas, then refreshes its violation icon.
        /// </summary>
        public void FlipDirection(Shape shape)
        {
            Array ids = new short[] { (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineBeginArrow, (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineEndArrow };

            Array arrowtypes;
            shape.GetFormulas(ref ids, out arrowtypes);

            object tmp = arrowtypes.GetValue(0);
            arrowtypes.SetValue(arrowtypes.GetValue(1), 0);
            arrowtypes.SetValue(tmp, 1);

            shape.SetFormulas(ref ids, ref arrowtypes, (short)VisGetSetArgs.visSetFormulas);

            visioDocument.ViolationIconHelper.UpdateViolationShapeIcon(shape);
        }

        /// <summary>
        /// Reads whether the connector currently has a begin arrow and an end arrow, rewrites both
        /// arrow formulas according to the connector's shape type id, and for an association
        /// updates Direction to match the arrows it read.
        /// </summary>
        public void SetConsistencyWithBeginAndEndArrow(PMShape1D pmShape)
        {
            Shape shape = (Shape)pmShape.Shape;

            Array ids = new short[] { (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineBeginArrow, (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineEndArrow };

            // visNoCast returns the cells' numeric results as stored, and with visGetFloats each
            // value comes back as a number.
            Array units = new object[] { VisUnitCodes.visNoCast };
            Array outObj;
            shape.GetResults(ref ids, (short)VisGetSetArgs.visGetFloats, ref units, out outObj);
            short beginArrowType = Convert.ToInt16(outObj.GetValue(0));
            short endArrowType = Convert.ToInt16(outObj.GetValue(1));

            string beginArrowTypeFormula = String.Empty;
            string endArrowTypeFormula = String.Empty;


            // An arrowhead value counts as present when it lies in 1 to 8 or 12 to 19, e.g. begin
            // 0 and end 13 give hasBegin false and hasEnd true.
            bool hasBegin = (beginArrowType >= 1 && beginArrowType <= 8) || (beginArrowType >= 12 && beginArrowType <= 19);
            bool hasEnd = (endArrowType >= 1 && endArrowType <= 8) || (endArrowType >= 12 && endArrowType <= 19);


            // Type id 8: the Prop.marker formula goes to the begin and 13 to the end, except when
            // only the begin had an arrow, which swaps the two.
            if (VisioDocumentHelper.GetShapeTypeId(shape) == 8)
            {

                if ((hasBegin && hasEnd) || (!hasBegin && !hasEnd))
                {
                    // to enable selecting the marker
                    beginArrowTypeFormula = "IF(Prop.marker=1,22,IF(Prop.marker=2,23,0))";
                    endArrowTypeFormula = "13";
                }
                else if (hasBegin)
                {
                    beginArrowTypeFormula = "13";
                    endArrowTypeFormula = "IF(Prop.marker=1,22,IF(Prop.marker=2,23,0))";
                }
                else // hasEnd
                {
                    beginArrowTypeFormula = "IF(Prop.marker=1,22,IF(Prop.marker=2,23,0))";
                    endArrowTypeFormula = "13";
                }
            }
            else if (VisioDocumentHelper.GetShapeTypeId(shape) == 9)
            {
                // Type id 9 follows the same pattern with 41 and 14; only a lone begin arrow puts
                // 14 at the begin.
                if ((hasBegin && hasEnd) || (!hasBegin && !hasEnd))
                {
                    beginArrowTypeFormula = "41";
                    endArrowTypeFormula = "14";
                }
                else if (hasBegin)
                {
                    beginArrowTypeFormula = "14";
                    endArrowTypeFormula = "41";
                }
                else // hasEnd
                {
                    beginArrowTypeFormula = "41";
                    endArrowTypeFormula = "14";
                }
            }
            else if (VisioDocumentHelper.GetShapeTypeId(shape) == 11)
            {
                // Type id 11 keeps each end independently: 3 where an arrow was present and 0
                // where none was. Any other type id leaves both formulas as empty strings, and
                // errors from the write are ignored.
                beginArrowTypeFormula = "0";
                if (hasBegin)
                {
                    beginArrowTypeFormula = "3";
                }
                endArrowTypeFormula = "0";
                if (hasEnd)
                {
                    endArrowTypeFormula = "3";
                }
            }

            // In a visible document, the cell-changed handler is switched off around the write so
            // the formula change is not processed by it.
            if (visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).DisableCellChangedEventHandler();
            }

            Array formulas = new object[] { beginArrowTypeFormula, endArrowTypeFormula };
            try
            {
                shape.SetFormulas(ref ids, ref formulas, (short)VisGetSetArgs.visSetFormulas);
            }
            catch { }

            if (visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).EnableCellChangedEventHandler();
            }

            // association direction
            if (pmShape.Element is PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject.BPMNAssociation)
            {
                // Associations get Direction from the arrows read before the rewrite, with this
                // updater's attribute-change handling suppressed.
                UpdateAssociationDirectionAttribute((BPMNAssociation)pmShape.Element, hasBegin, hasEnd, true);
            }
        }

        /// <summary>
        /// When asked, temporarily unsubscribes this updater's BpmnAttributeChanged handler, so
        /// setting Direction does not reach UpdateAssocationShape through it and rewrite the
        /// arrowheads. Neither arrow gives None, both give Both, exactly one gives One.
        /// </summary>
        private void UpdateAssociationDirectionAttribute(BPMNAssociation association, bool hasBegin, bool hasEnd, bool disableAttributeChangedEvent)
        {
            if (disableAttributeChangedEvent)
            {
                association.ElementModel.EventProvider.BpmnAttributeChanged -= bpmnAttributeChangedEventHandler;
            }

            BPMNAttribute directionAttr = association.GetAttributeByName("Direction");
            if (!hasBegin && !hasEnd)
            {
                directionAttr.SetStringAttributeValue("None");
            }
            else if (hasBegin && hasEnd)
            {
                directionAttr.SetStringAttributeValue("Both");
            }
            else
            {
                directionAttr.SetStringAttributeValue("One");
            }

            if (disableAttributeChangedEvent)
            {
                association.ElementModel.EventProvider.BpmnAttributeChanged += bpmnAttributeChangedEventHandler;
            }
        }

        /// <summary>
        /// Finds the connection point of a shape at a given page position in millimetres, within
        /// 0.01 mm on both axes, and returns its X cell. If no point matches, the shape's PinX cell
        /// is returned.
        /// </summary>
        private Cell GetConnectionPointCell(Shape shape, double x, double y)
        {
            Array ids = new short[] { (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX, (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY, (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth, (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight };

            Array units = new object[] { VisUnitCodes.visMillimeters };
            Array outObj;
            shape.GetResults(ref ids, (short)VisGetSetArgs.visGetFloats, ref units, out outObj);

            double shapeX = Convert.ToDouble(outObj.GetValue(0));
            double shapeY = Convert.ToDouble(outObj.GetValue(1));

            double width = Convert.ToDouble(outObj.GetValue(2));
            double height = Convert.ToDouble(outObj.GetValue(3));

            for (short i = 0; i < shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts); i++)
            {
                ids = new short[] { (short)VisSectionIndices.visSectionConnectionPts, i, (short)VisCellIndices.visCnnctX, (short)VisSectionIndices.visSectionConnectionPts, i, (short)VisCellIndices.visCnnctY };
                units = new object[] { VisUnitCodes.visMillimeters };
                Array cpResults;
                shape.GetResults(ref ids, (short)VisGetSetArgs.visGetFloats, ref units, out cpResults);

                double cpX = Convert.ToDouble(cpResults.GetValue(0));
                double cpY = Convert.ToDouble(cpResults.GetValue(1));

                // The page position is the pin minus half the size plus the point's local offset,
                // e.g. PinX 50, Width 20 and X 5 give 45.
                double globalX = shapeX - (width / 2) + cpX ;
                double globalY = shapeY - (height / 2) + cpY;

                if (System.Math.Abs(x - globalX) < 0.01 && System.Math.Abs(y - globalY) < 0.01)
                {
                    Cell c = shape.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, i, (short)VisCellIndices.visCnnctX);
                    return c;
                }
            }


            // if no connection point was found
            return shape.get_Cells("PinX");
        }

        /// <summary>
        /// Sets the Width cell to 10 mm, plus the description height for a pool whose description
        /// is not horizontal (e.g. 10 + 8 = 18 mm), and gives the PM shape's stored size a width of
        /// 10. Cell-changed handling is off during the write, except during repository import.
        /// </summary>
        public void SetMinimumWidthForShape(PMShape2D pmShape2D, bool isRepositoryImport)
        {
            if (pmShape2D == null)
                return;

            if (!isRepositoryImport && visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).DisableCellChangedEventHandler();
            }

            double minWidth = 10;

            // leave space for description if exists
            if (pmShape2D.Element is BPMNPool
                && !((PMShapeSwimlane)pmShape2D).HorizontalDescription)
            {
                minWidth += ((PMShapeSwimlane)pmShape2D).HeightOfDescription;
            }

            ((Shape)pmShape2D.Shape).get_Cells("Width").set_Result(VisUnitCodes.visMillimeters, minWidth);
            pmShape2D.Size = new SizeF(10, pmShape2D.Size.Height);

            if (!isRepositoryImport && visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).EnableCellChangedEventHandler();
            }
        }

        /// <summary>
        /// Height counterpart of SetMinimumWidthForShape, with the same pool rule and the same
        /// handler bracketing.
        /// </summary>
        public void SetMinimumHeightForShape(PMShape2D pmShape2D, bool isRepositoryImport)
        {
            if (pmShape2D == null)
                return;

            if (!isRepositoryImport && visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).DisableCellChangedEventHandler();
            }

            double minHeight = 10;

            // leave space for description if exists
            if (pmShape2D.Element is BPMNPool
                && !((PMShapeSwimlane)pmShape2D).HorizontalDescription)
            {
                minHeight += ((PMShapeSwimlane)pmShape2D).HeightOfDescription;
            }

            ((Shape)pmShape2D.Shape).get_Cells("Height").set_Result(VisUnitCodes.visMillimeters, minHeight);
            pmShape2D.Size = new SizeF(pmShape2D.Size.Width, 10);

            if (!isRepositoryImport && visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).EnableCellChangedEventHandler();
            }
        }

        /// <summary>
        /// Copies every custom property row of fromShape into new rows on toShape: name, value,
        /// label, prompt, type, format, invisibility and sort key. Each new row is inserted at the
        /// first position, so the copies appear in reverse order; a row that fails is skipped
        /// silently.
        /// </summary>
        public void CopyCustomProperties(Shape fromShape, Shape toShape)
        {
            for (short i = 0; i < fromShape.get_RowCount((short)VisSectionIndices.visSectionProp); i++)
            {
                try
                {
                    int index = toShape.AddRow((short)VisSectionIndices.visSectionProp, (short)VisRowIndices.visRowFirst, (short)VisRowTags.visTagDefault);
                    Cell c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsValue);
                    Cell c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsValue);
                    c2.RowNameU = c1.RowNameU;
                    c2.FormulaU = c1.FormulaU;

                    c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsLabel);
                    c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsLabel);
                    c2.FormulaU = c1.FormulaU;

                    c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsPrompt);
                    c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsPrompt);
                    c2.FormulaU = c1.FormulaU;

                    c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsType);
                    c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsType);
                    c2.FormulaU = c1.FormulaU;

                    c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsFormat);
                    c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsFormat);
                    c2.FormulaU = c1.FormulaU;

                    c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsInvis);
                    c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsInvis);
                    c2.FormulaU = c1.FormulaU;

                    c1 = fromShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsSortKey);
                    c2 = toShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, (short)index, (short)VisCellIndices.visCustPropsSortKey);
                    c2.FormulaU = c1.FormulaU;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Turns the custom property rows of oldShape into user-defined attributes on the element
        /// of newShape. Nothing happens if either shape is null or newShape has no PM shape or
        /// element.
        /// </summary>
        public void CopyCustomPropertiesAsUDAs(Shape oldShape, Shape newShape)
        {
            if (oldShape == null || newShape == null)
                return;

            // get element for new shape
            PMShape pmShape = visioDocument.PMDrawing.GetPMShapeByShapeId(newShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            BPMNElement element = null;
            if (pmShape != null)
            {
                element = pmShape.Element;
            }
            if (element == null) return;

            // copy cp props as udas
            for (short i = 0; i < oldShape.get_RowCount((short)VisSectionIndices.visSectionProp); i++)
            {
                try
                {
                    // Surrounding double quotes are trimmed from the row name and from each
                    // formula, so a value stored as quoted text becomes its plain content.
                    string sName = ((Cell)oldShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsValue)).RowNameU.Trim("\"".ToCharArray());
                    Array ids = new short[]{(short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsLabel, (short)VisSectionIndices.visSectionProp, i,(short)VisCellIndices.visCustPropsValue, (short)VisSectionIndices.visSectionProp,i,(short)VisCellIndices.visCustPropsPrompt, (short)VisSectionIndices.visSectionProp, i, (short)VisCellIndices.visCustPropsType};
                    Array cells;
                    oldShape.GetFormulasU(ref ids, out cells);
                    string sLabel = ((string)cells.GetValue(0)).Trim("\"".ToCharArray());
                    string sValue = ((string)cells.GetValue(1)).Trim("\"".ToCharArray());
                    string sPrompt = ((string)cells.GetValue(2)).Trim("\"".ToCharArray());
                    // A Type formula that does not parse leaves 0, which maps to String like any
                    // type other than 2 or 3.
                    int sType = 0;
                    try
                    {
                        sType = System.Convert.ToInt32(((string)cells.GetValue(3)).Trim("\"".ToCharArray()));
                    }
                    catch
                    {
                    }

                    UserDefinedAttribute uda = new UserDefinedAttribute(element);
                    // The label names the attribute when it is non-empty; otherwise the row name
                    // is used.
                    if (sLabel != null && !sLabel.Equals(string.Empty))
                    {
                        uda.Name = sLabel;
                    }
                    else
                    {
                        uda.Name = sName;
                    }
                    uda.ChangeValue(sValue);
                    uda.Description = sPrompt;

                    switch(sType)
                    {
                        case 2:
                            uda.ChangeType("Float");
                            break;
                        case 3:
                            uda.ChangeType("Boolean");
                            break;
                        default:
                            uda.ChangeType("String");
                            break;
                    }

                    string udaName = uda.Name;
                    // Name collisions get suffixes starting at 2: if Cost exists the new attribute
                    // becomes Cost (2), and if that exists too, Cost (3).
                    int u = 2;
                    while (element.GetUserDefinedAttributeByName(udaName) != null)
                    {
                        udaName = uda.Name + " (" + u + ")";
                        u++;
                    }

                    uda.Name = udaName;
                    element.AddUserDefinedAttribute(uda);
                }
                catch
                {
                }
            }
        }

        private void UpdateCompensationMarker(BPMNActivity element)
        {
            visioDocument.BPMNMarkerHelper.UpdateMarkers(element);
        }

        /// <summary>
        /// Under the Convenience license, points the PM20Hyperlink of a sub-process shape at the
        /// page holding its content. An embedded sub-process updates itself and every single-shaped
        /// sub-process that references it; a referencing sub-process links to the page of the
        /// sub-process it references.
        /// </summary>
        public void UpdateHyperlinkForSubProcess(Shape subProcessShape)
        {
            // check license status
            if(!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return;
            }

            if (subProcessShape == null) return;
        
            // get subprocess element
            BPMNSubProcess element = (BPMNSubProcess)visioDocument.ElementModel.GetElementByShapeId(subProcessShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            if (element == null) return;

            // If the page sheet cannot be found, the links are removed instead, both here and on
            // the referencing shapes.
            if (element.IsEmbedded())
            {
                Shape pageSheet = visioDocument.VisioDocumentHelper.GetPageSheetBySubProcessShape(subProcessShape);
                if (pageSheet != null)
                {
                    CreateHyperlinkForSubProcess(subProcessShape, pageSheet);
                }
                else
                {
                    RemoveHyperlinkForSubProcess(subProcessShape);
                }

                // there may be references to this subprocess
                foreach (BPMNElement refElement in visioDocument.ElementModel.Elements)
                {
                    if (refElement is BPMNSubProcess)
                    {
                        if (((BPMNSubProcess)refElement).HasSubProcessRef()
                            && ((BPMNSubProcess)refElement).GetSubProcessRef() == element
                            && refElement.Shapes.Count == 1)
                        {
                            if (pageSheet != null)
                            {
                                CreateHyperlinkForSubProcess((Shape)refElement.Shapes[0], pageSheet);
                            }
                            else
                            {
                                RemoveHyperlinkForSubProcess((Shape)refElement.Shapes[0]);
                            }
                        }
                    }
                }
            }
            else if (element.IsReference())
            {
                // The referenced sub-process must have exactly one shape and a page; otherwise the
                // link is removed.
                if (element.GetSubProcessRef() != null && element.GetSubProcessRef().Shapes.Count == 1 )
                {
                    Shape pageSheet = visioDocument.VisioDocumentHelper.GetPageSheetBySubProcessShape((Shape)element.GetSubProcessRef().Shapes[0]);
                    if (pageSheet != null)
                    {
                        CreateHyperlinkForSubProcess(subProcessShape, pageSheet);
                        return;
                    }
                }
                RemoveHyperlinkForSubProcess(subProcessShape);
            }
        }

        private void CreateHyperlinkForSubProcess(Shape subProcessShape, Shape pageSheet)
        {
            // Requires both the Convenience license and the CreateHyperlinkForSubProcess
            // preference. When either is missing, an existing link is left as it is.
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience)
                || !Preferences.Instance.GetBool(Preferences.EntryId.CreateHyperlinkForSubProcess))
            {
                return;
            }

            if (subProcessShape == null) return;


            if (pageSheet == null)
            {
                RemoveHyperlinkForSubProcess(subProcessShape);
                return;
            }

            string title = visioDocument.VisioDocumentHelper.GetNameFromPage(pageSheet);

            Hyperlink pmHyperlink = null;
            // Reuses the row named PM20Hyperlink if one exists, so repeated calls update a single
            // link instead of adding more.
            foreach (Hyperlink hyperlink in subProcessShape.Hyperlinks)
            {
                if (hyperlink.Name.Equals("PM20Hyperlink"))
                {
                    pmHyperlink = hyperlink;
                    break;
                }
            }

            if (pmHyperlink == null)
            {
                pmHyperlink = subProcessShape.Hyperlinks.Add();
            }

            // SubAddress holds the target page's name, giving a link inside this document; the
            // description shows the page's title.
            pmHyperlink.SubAddress = ((IVPage)pageSheet.ContainingPage).Name;
            pmHyperlink.Name = "PM20Hyperlink";
            pmHyperlink.Description = title;
        }

        private void RemoveHyperlinkForSubProcess(Shape subProcessShape)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return;
            }

            try
            {
                // A missing row makes get_Cells throw, and that exception is ignored.
                Cell hyperlink = subProcessShape.get_Cells("Hyperlink.PM20Hyperlink");
                if (hyperlink != null)
                {
                    subProcessShape.DeleteRow((short)VisSectionIndices.visSectionHyperlink, hyperlink.Row);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Refreshes the link-event hyperlink of every event shape on every PM page; events without
        /// a link id lose their link.
        /// </summary>
        public void UpdateHyperlinkForAllLinkEvents()
        {
            foreach (PMPage page in visioDocument.PMDrawing.PMPages)
            {
                foreach (PMShape pmShape in page.PMShapes)
                {
                    if (pmShape.Element is BPMNEvent)
                    {
                        UpdateHyperlinkForLinkEvent((Shape)pmShape.Shape);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the link when the event has a non-empty link id and removes it otherwise; the
        /// shape's element is cast to BPMNEvent.
        /// </summary>
        public void UpdateHyperlinkForLinkEvent(Shape linkEventShape)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return;
            }

            BPMNEvent element = (BPMNEvent)visioDocument.ElementModel.GetElementByShapeId(linkEventShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));

            if (element != null && element.GetLinkID() != null && !element.GetLinkID().Equals(""))
            {
                CreateHyperlinkForLinkEvent(linkEventShape);
            }
            else
            {
                RemoveHyperlinkForLinkEvent(linkEventShape);
            }
        }

        private void CreateHyperlinkForLinkEvent(Shape eventShape)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience)
                || !Preferences.Instance.GetBool(Preferences.EntryId.CreateHyperlinkForLinkEvents))
            {
                return;
            }

            BPMNEvent element = (BPMNEvent)visioDocument.ElementModel.GetElementByShapeId(eventShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));

            if (element != null && element.GetLinkID() != null && !element.GetLinkID().Equals(""))
            {
                Shape partnerEventShape = null;

                string linkId = element.GetLinkID();
                // Partner choice: with exactly two events sharing the link id, the other one. With
                // more, the first event of the opposite role, so a source picks a target and a
                // target a source, or failing that any other event. Example: source A with targets
                // B and C links A to B, and B or C to A.
                ICollection eventCollection = visioDocument.ElementModel.GetEventsByLinkId(linkId);

                if (eventCollection.Count == 2)
                {
                    foreach (BPMNEvent ev in eventCollection)
                    {
                        if (ev != element)
                        {
                            partnerEventShape = (Shape)ev.Shapes[0];
                            break;
                        }
                    }
                }
                else if (eventCollection.Count > 2)
                {
                    if (element.IsSourceLink())
                    {
                        foreach (BPMNEvent ev2 in eventCollection)
                        {
                            if (ev2.IsTargetLink())
                            {
                                partnerEventShape = (Shape)ev2.Shapes[0];
                                break;
                            }
                        }
                    }
                    else if (element.IsTargetLink())
                    {
                        foreach (BPMNEvent ev3 in eventCollection)
                        {
                            if (ev3.IsSourceLink())
                            {
                                partnerEventShape = (Shape)ev3.Shapes[0];
                                break;
                            }
                        }
                    }
                }

                // try to get any event
                if (partnerEventShape == null)
                {
                    foreach (BPMNEvent ev in eventCollection)
                    {
                        if (ev != element)
                        {
                            partnerEventShape = (Shape)ev.Shapes[0];
                            break;
                        }
                    }
                }
                    
                // With no partner, for instance when no other event shares the link id, the link
                // is removed.
                if (partnerEventShape != null)
                {
                    // create hyperlink for link event
                    Hyperlink pmHyperlink = null;
                    foreach (Hyperlink hyperlink in eventShape.Hyperlinks)
                    {
                        if (hyperlink.Name.Equals("PM20Hyperlink"))
                        {
                            pmHyperlink = hyperlink;
                            break;
                        }
                    }

                    if (pmHyperlink == null)
                    {
                        pmHyperlink = eventShape.Hyperlinks.Add();
                    }

                    // The link targets the page of the partner's first shape, not the shape
                    // itself.
                    pmHyperlink.SubAddress = ((IVPage)partnerEventShape.ContainingPage).Name;
                    pmHyperlink.Name = "PM20Hyperlink";
                    pmHyperlink.Description = CoreResourceHelper.Instance.GetStringValue("pm.menuentry.hyperlinks.partner");
                }
                else
                {
                    RemoveHyperlinkForLinkEvent(eventShape);
                }
            }
            else
            {
                RemoveHyperlinkForLinkEvent(eventShape);
            }
        }

        private void RemoveHyperlinkForLinkEvent(Shape linkEventShape)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return;
            }

            try
            {
                // get_CellExists returning 0 means the row is absent, so the lookup below is
                // skipped instead of throwing.
                if (linkEventShape == null
                    || linkEventShape.get_CellExists("Hyperlink.PM20Hyperlink", 0) == 0)
                {
                    return;
                }
                Cell hyperlink = linkEventShape.get_Cells("Hyperlink.PM20Hyperlink");
                if (hyperlink != null)
                {
                    linkEventShape.DeleteRow((short)VisSectionIndices.visSectionHyperlink, hyperlink.Row);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
        }

        /// <summary>
        /// Subscribes the seven handler delegates. Calling this twice registers each handler twice,
        /// and each RemoveEvents call removes one registration.
        /// </summary>
        public void AddEvents(EventProvider eventProvider)
        {
            eventProvider.CompensationForActivityChanged += compensationOfActivityChangedEventHandler;
            eventProvider.LinkIdForEventChanged += linkIdForEventChangedEventHandler;
            eventProvider.ActivityBoundaryConnectionForEventAdded += activityBoundaryConnectionForEventAddedEventHandler;
            eventProvider.ProcessLevelAttached += processLevelAttachedEventHandler;
            eventProvider.ProcessLevelDetached += processLevelDetachedEventHandler;
            eventProvider.PageChanged += pageChangedEventHandler;
            eventProvider.BpmnAttributeChanged += bpmnAttributeChangedEventHandler;
        }

        public void RemoveEvents(EventProvider eventProvider)
        {
            eventProvider.CompensationForActivityChanged -= compensationOfActivityChangedEventHandler;
            eventProvider.LinkIdForEventChanged -= linkIdForEventChangedEventHandler;
            eventProvider.ActivityBoundaryConnectionForEventAdded -= activityBoundaryConnectionForEventAddedEventHandler;
            eventProvider.ProcessLevelAttached -= processLevelAttachedEventHandler;
            eventProvider.ProcessLevelDetached -= processLevelDetachedEventHandler;
            eventProvider.PageChanged -= pageChangedEventHandler;
            eventProvider.BpmnAttributeChanged -= bpmnAttributeChangedEventHandler;
        }

        /// <summary>
        /// For an activity, optionally corrects associations that lead to compensation intermediate
        /// events with a target: Direction becomes One, and the first shape's arrows are flipped
        /// when the activity is the association's source. The compensation marker is refreshed
        /// either way; non-activities are ignored.
        /// </summary>
        private void CompensationOfActivityChanged(BPMNElement element, bool checkAssociationDirection)
        {
            if (element is BPMNActivity)
            {
                if (checkAssociationDirection)
                {
                    // check associations to fix direction
                    foreach (BPMNAssociation assoc in element.GetAllAssociations())
                    {
                        BPMNElement elem;
                        // elem is the end of the association opposite the activity.
                        if (assoc.GetTarget() == element)
                        {
                            elem = assoc.GetSource();
                        }
                        else
                        {
                            elem = assoc.GetTarget();
                        }

                        if (elem is BPMNIntermediateEvent
                            && ((BPMNIntermediateEvent)elem).IsEventTypeCompensation
                            && ((BPMNIntermediateEvent)elem).HasTarget())
                        {
                            BPMNAttribute dirAttr = assoc.GetAttributeByName("Direction");
                            if (dirAttr != null && dirAttr.GetStringAttributeValue() != "One")
                            {
                                dirAttr.SetStringAttributeValue("One");
                            }
                            if (assoc.GetSource() == element)
                            {
                                FlipDirection((Shape)assoc.Shapes[0]);
                            }
                        }
                    }
                }

                UpdateCompensationMarker((BPMNActivity)element);
            }
        }

        private void LinkIdForEventChanged(BPMNElement element)
        {
            foreach (Shape shape in element.Shapes)
            {
                UpdateHyperlinkForLinkEvent(shape);
            }
        }

        /// <summary>
        /// Brings each shape of the element to the top of its page's drawing order.
        /// </summary>
        private void ActivityBoundaryConnectionForEventAdded(BPMNElement element)
        {
            foreach (Shape shape in element.Shapes)
            {
                shape.BringToFront();
            }
        }

        /// <summary>
        /// Attaching or detaching a process level refreshes the sub-process hyperlink of that
        /// shape.
        /// </summary>
        private void ProcessLevelAttached(PMPage pmPage, PMShape pmShape)
        {
            UpdateHyperlinkForSubProcess((Shape)pmShape.Shape);
        }

        private void ProcessLevelDetached(PMPage pmPage, PMShape pmShape)
        {
            UpdateHyperlinkForSubProcess((Shape)pmShape.Shape);
        }

        /// <summary>
        /// Refreshes the hyperlink of the sub-process shape associated with the changed page, if
        /// there is one.
        /// </summary>
        private void PageChanged(PMPage pmPage)
        {
            PMShape subProcessShape = visioDocument.PMDrawing.GetCollSubProcessByPMPage(pmPage);
            if (subProcessShape != null)
            {
                UpdateHyperlinkForSubProcess((Shape)(subProcessShape.Shape));
            }
        }

        /// <summary>
        /// Entry point for live attribute changes; passing calledForElement false enables the
        /// gateway MarkerVisible reset.
        /// </summary>
        private void BpmnAttributeChanged(BPMNAttribute bpmnAttribute)
        {
            UpdateShape(bpmnAttribute, false);
        }

        /// <summary>
        /// Sets a User-section cell to an integer, creating it if missing. The User. prefix is
        /// added when absent and stripped again for the row name, so Foo becomes row Foo, read as
        /// User.Foo.
        /// </summary>
        public void UpdateUserDefinedCell(Shape shape, string cellName, int value)
        {
            if (!cellName.StartsWith("User."))
            {
                cellName = "User." + cellName;
            }

            Cell cell = null;

            if (shape.get_CellExists(cellName, 0) == 0)
            {
                int index = shape.AddRow((short)VisSectionIndices.visSectionUser, (short)VisRowIndices.visRowFirst, (short)VisRowTags.visTagDefault);
                cell = shape.get_CellsSRC((short)VisSectionIndices.visSectionUser, (short)index, (short)VisCellIndices.visUserValue);
                cell.RowNameU = cellName.Substring(5);
            }

            if (cell == null)
            {
                cell = shape.get_Cells(cellName);
            }

            if (cell != null)
            {
                cell.FormulaU = value.ToString();
            }
        }

        /// <summary>
        /// Returns 0 for a missing cell; otherwise parses the cell's result text as a number and
        /// truncates it, e.g. 2.7 gives 2.
        /// </summary>
        public int GetUserDefinedCell(Shape shape, string cellName)
        {
            if (!cellName.StartsWith("User."))
            {
                cellName = "User." + cellName;
            }

            if (shape.get_CellExists(cellName, 0) == 0)
            {
                return 0;
            }

            string val = shape.get_Cells(cellName).get_ResultStr("");

            return (int)Convert.ToDouble(val);
        }

        /// <summary>
        /// A missing cell and a cell holding 0 both count as absent.
        /// </summary>
        public bool HasUserDefinedCell(Shape shape, string cellName)
        {
            return GetUserDefinedCell(shape, cellName) != 0;
        }

        public void ConvertAllNonBpmnConnectorsToSequenceFlows()
        {
            foreach (PMPage page in visioDocument.PMDrawing.PMPages)
            {
                ConvertAllNonBpmnConnectorsToSequenceFlows(page);
            }
        }

        /// <summary>
        /// Collects each connector glued to a 2D shape of the page whose shape type id is not 8, 9
        /// or 11, then replaces each one with a shape dropped from master 8. The Contains check
        /// stops a connector glued to two shapes from being converted twice.
        /// </summary>
        private void ConvertAllNonBpmnConnectorsToSequenceFlows(PMPage page)
        {
            // ensure uniqueness
            ArrayList visShapes = new ArrayList();

            foreach (PMShape pmShape in page.PMShapes)
            {
                if (pmShape is PMShape2D)
                {
                    foreach (Connect connect in ((Shape)pmShape.Shape).FromConnects)
                    {
                        int mId = VisioDocumentHelper.GetShapeTypeId(connect.FromSheet);
                        if (mId != 8 && mId != 9 && mId != 11 && !visShapes.Contains(connect.FromSheet))
                        {
                            visShapes.Add(connect.FromSheet);
                        }
                    }
                }
            }

            // create sequence flows for this non-bpmn connectors
            foreach (Shape shape in visShapes)
            {
                Convert1DShape(shape, 8);
            }
        }
            
        /// <summary>
        /// Under the Convenience license, replaces a 1D shape with a new shape from the given
        /// master, copying its end points and glue. Shape-added, before-delete and cell-changed
        /// handling stay off throughout, and the finally block turns them back on even after an
        /// early return or an error.
        /// </summary>
        private void Convert1DShape(Shape shape, int masterId)
        {
            if (visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)visioDocument).DisableShapeAddedEventHandler();
                ((VisibleVisioDocument)visioDocument).DisableBeforeShapeDeleteEventHandler();
                ((VisibleVisioDocument)visioDocument).DisableCellChangedEventHandler();
            }
            try
            {
                // check license
                if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                    return;

                Master master = VisioDocumentHelper.GetMaster(masterId);

                if (master == null)
                {
                    return;
                }

                // End points are read in millimetres before the new shape is dropped, and both
                // glue lists are taken from the old shape before it is deleted.
                double beginX = ((Cell)shape.get_Cells("BeginX")).get_Result(VisUnitCodes.visMillimeters);
                double endX = ((Cell)shape.get_Cells("EndX")).get_Result(VisUnitCodes.visMillimeters);

                double beginY = ((Cell)shape.get_Cells("BeginY")).get_Result(VisUnitCodes.visMillimeters);
                double endY = ((Cell)shape.get_Cells("EndY")).get_Result(VisUnitCodes.visMillimeters);

                Connects thisToConnects = shape.Connects;
                Connects thisFromConnects = shape.FromConnects;

                // The new shape is dropped on the active page at the old begin point, then its end
                // cells are set; BeginX is set explicitly only for a visible document.
                Shape newShape = visioDocument.ActivePage.Drop(master, beginX, beginY);
                if (visioDocument is VisibleVisioDocument)
                {
                    ((Cell)newShape.get_Cells("BeginX")).set_Result(VisUnitCodes.visMillimeters, beginX);
                }
                ((Cell)newShape.get_Cells("EndX")).set_Result(VisUnitCodes.visMillimeters, endX);

                ((Cell)newShape.get_Cells("BeginY")).set_Result(VisUnitCodes.visMillimeters, beginY);
                ((Cell)newShape.get_Cells("EndY")).set_Result(VisUnitCodes.visMillimeters, endY);

                // Outgoing glue: for each cell the old shape was glued to, the new shape's cell of
                // the same name, such as BeginX, is glued to it.
                foreach (Connect c in thisToConnects)
                {
                    ((Cell)newShape.get_Cells(((Cell)c.FromCell).Name)).GlueTo(c.ToCell);
                }

                // Incoming glue is mirrored: each other shape's glued cell is glued to the new
                // shape's cell of the same name.
                foreach (Connect c in thisFromConnects)
                {
                    ((Cell)c.FromCell).GlueTo(newShape.get_Cells(((Cell)c.ToCell).Name));
                }

                // Deletion errors are ignored, so a failed delete still lets a visible document
                // register the new shape through ShapeAdded.
                try
                {
                    shape.Delete();
                }
                catch { }

                if (visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument)visioDocument).ShapeAdded(newShape);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(ex);
            }
            finally
            {
                if (visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument)visioDocument).EnableShapeAddedEventHandler();
                    ((VisibleVisioDocument)visioDocument).EnableBeforeShapeDeleteEventHandler();
                    ((VisibleVisioDocument)visioDocument).EnableCellChangedEventHandler();
                }
            }
        }
    }
}
