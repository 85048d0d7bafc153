using System;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.OfficeInterface.Import;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.License;

namespace PelvoLin.ProcessModeler.Addin.Util.ShapeIcon
{
    /// <summary>
    /// This class provides functions for shapeicons in visio documents.
    /// </summary>
    public class ShapeIconHelper
    {
        #region fields

        public const String SHAPE_PROP_ICON_PATH = "Prop.path";
        public const String SHAPE_PROP_ICON_CHECKSUM = "Prop.checksum";
        public const String SHAPE_NAME_USERDEFINED = "UserDefinedIcon";
        public const String SHAPE_NAME_SYSTEMDEFINED = "SystemDefinedIcon";

        private VisioDocument visioDocument;
        private ShapeIconForm shapeIconForm;
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="visioDocument"></param>
        public ShapeIconHelper(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Shows the icon dialog and applies its result to every selected step. It does nothing
        /// without the Convenience license, and the form is created once and reused so earlier
        /// choices stay in the dialog.
        /// </summary>
        public void UpdateUserDefinedShapeIconForSelection()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return;
            }

            // show the shape icon form
            if (this.shapeIconForm == null)
            {
                this.shapeIconForm = new ShapeIconForm(visioDocument);
            }
            if (this.shapeIconForm.ShowDialog() == DialogResult.OK)
            {
                // The selection is captured before the icons change, because importing and
                // deleting icon shapes can change what Visio has selected.
                ArrayList selectedVisioShapes = this.visioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes();

                // Errors while removing or creating icons are swallowed, so the finally block
                // still restores the selection.
                try
                {
                    // update the shape
                    if (this.shapeIconForm.RemoveIcon)
                    {
                        this.RemoveUserDefinedShapeIconForSelection();
                    }
                    else if (this.shapeIconForm.UpdateIcon)
                    {
                        this.CreateUserDefinedShapeIconForSelection(this.shapeIconForm.Properties);
                    }
                }
                catch
                {
                }
                finally
                {
                    // go back to last selection
                    if (selectedVisioShapes != null && selectedVisioShapes.Count > 0)
                    {
                        this.visioDocument.VisioDocumentHelper.SelectShapes(selectedVisioShapes, false);
                    }
                }
            }
        }

        /// <summary>
        /// Removing a user icon is followed by a task-type icon update, so a task falls back to its
        /// system icon where one applies.
        /// </summary>
        private void RemoveUserDefinedShapeIconForSelection()
        {
            // any selected shape is a PM-Shape here, because the add-in menu item is disabled until a task is selected
            foreach (PMShape pmShape in visioDocument.VisioDocumentHelper.GetSelectedPMShapes())
            {
                //first try to delete a userdefined icon
                RemoveUserDefinedShapeIcon((Shape)pmShape.Shape);

                // may only change the taskType-Icon
                this.UpdateTaskTypeShapeIcon(pmShape, false);
            }
        }

        /// <summary>
        /// This function adds a new user defined shape icon to the selected shapes
        /// </summary>
        /// <param name="properties"></param>
        private void CreateUserDefinedShapeIconForSelection(ShapeIconProperties properties)
        {
            // any selected shape is a PM-Shape here, because the add-in menu item is disabled until a task is selected
            foreach (PMShape pmShape in visioDocument.VisioDocumentHelper.GetSelectedPMShapes())
            {
                //first try to delete a userdefined icon
                RemoveUserDefinedShapeIcon((Shape)pmShape.Shape);

                // add the new userdefined icon
                this.CreateUserDefinedShapeIcon((Shape)pmShape.Shape, properties);
            }
        }

        /// <summary>
        /// This function add a new user defined shape icon to the selected shape
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="properties"></param>
        private void CreateUserDefinedShapeIcon(Shape shape, ShapeIconProperties properties)
        {
            // the user defined shape may be a metafile or a bitmap. The metafiles may only use relative
            // measures.

            try
            {
                // Importing and arranging the icon fires selection events in visible Visio; the
                // handler is turned off here and turned back on in finally.
                if (this.visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument)this.visioDocument).DisableSelectionChangedEventHandler();
                }

                // to be robust: remind the position of the userdefined icon in the document
                int index = shape.Shapes.Count;

                // import the image into the visio-document
                Shape iconShape = shape.Import(properties.Filename);
                // The fixed name lets GetUserDefinedShapeIcon find this icon again through
                // shape.Shapes by name, so it can be replaced or removed later.
                iconShape.NameU = SHAPE_NAME_USERDEFINED;

                // fix the position of the userdefined icon in the document. The userdefined 
                // icon has to be the last shape, so that it overlaps with the surrounded shape
                while (shape.Shapes.Count > index + 1)
                {
                    //position of the userdefined icon is correct
                    if (shape.Shapes[index + 1] == iconShape)
                    {
                        break;
                    }
                    //delete wrong shape. Some days ago we found the background-shape in this position
                    shape.Shapes[index + 1].Delete();
                }

                // The checksum is stored next to the path so a later run can tell whether the file
                // on disk has changed.
                String checksum = GetCheckSum(properties.Filename);
                
                // set customproperties for the shape
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(iconShape, SHAPE_PROP_ICON_PATH, properties.Filename);
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(iconShape, SHAPE_PROP_ICON_CHECKSUM, checksum);

                //get current width/height of the surrounding shape
                double centerWidth = shape.CellsSRC[(short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth].Result[VisUnitCodes.visMillimeters];
                double centerHeight = shape.CellsSRC[(short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight].Result[VisUnitCodes.visMillimeters];

                String width;
                String height;
                String offsetX = String.Empty;
                String offsetY = String.Empty;

                // This divides by properties.Height, so a zero height gives an infinite or NaN
                // ratio and breaks the scaling below.
                double aspectRatio = properties.Width / properties.Height;
                //use the size of the surrounding shape
                if (!properties.CustomSize)
                {
                    // Without a custom size the icon's size cells point to the parent's cells by
                    // formula, so the icon follows when the step is resized.
                    width = shape.NameID + "!Width";
                    height = shape.NameID + "!Height";
                }
                else
                {
                    //set to custom size
                    width = VisioHelper.Instance.VisioMm(properties.Width);
                    height = VisioHelper.Instance.VisioMm(properties.Height);
                    double customHeight = properties.Height;
                    // Inside placement must fit the parent. For example, a 20x10 mm icon in a
                    // 15x30 mm step is scaled by width to 15x7.5 mm; the height check then finds
                    // 7.5 within 30 and keeps it.
                    if (properties.IsInside && properties.Width > centerWidth)
                    {
                        width = VisioHelper.Instance.VisioMm(centerWidth);
                        height = VisioHelper.Instance.VisioMm(centerWidth / aspectRatio);
                        customHeight = centerWidth / aspectRatio;
                    }
                    // This compares the height already reduced by the width step. For example,
                    // 10x40 mm inside a 15x30 mm step becomes 7.5x30 mm.
                    if (properties.IsInside && customHeight > centerHeight)
                    {
                        height = VisioHelper.Instance.VisioMm(centerHeight);
                        width = VisioHelper.Instance.VisioMm(centerHeight * aspectRatio);
                    }
                }

                // The offsets are PinX formulas measured from the parent's left edge: OuterLeft
                // puts the icon's right edge on the parent's left edge, and OuterRight puts its
                // left edge on the parent's right edge.
                if (properties.HorizontalAlignment == HorizontalAlignment.OuterLeft)
                {
                    offsetX = "-(Width/2)";
                }
                else if (properties.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    offsetX = "(Width/2)";
                }
                else if (properties.HorizontalAlignment == HorizontalAlignment.Center)
                {
                    offsetX = "(" + shape.NameID + "!Width/2)";
                }
                else if (properties.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    offsetX = shape.NameID + "!Width - Width/2";
                }
                else if (properties.HorizontalAlignment == HorizontalAlignment.OuterRight)
                {
                    offsetX = shape.NameID + "!Width + Width/2";
                }

                // The same scheme on the Y axis, measured from the parent's bottom; an alignment
                // not listed here leaves the offset empty.
                if (properties.VerticalAlignment == VerticalAlignment.OuterBottom)
                {
                    offsetY = "-(Height/2)";
                }
                else if (properties.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    offsetY = "(Height/2)";
                }
                else if (properties.VerticalAlignment == VerticalAlignment.Middle)
                {
                    offsetY = "(" + shape.NameID + "!Height/2)";
                }
                else if (properties.VerticalAlignment == VerticalAlignment.Top)
                {
                    offsetY = shape.NameID + "!Height - Height/2";
                }
                else if (properties.VerticalAlignment == VerticalAlignment.OuterTop)
                {
                    offsetY = shape.NameID + "!Height + Height/2";
                }

                //set size/position, transparency, locks and resize mode now
                short[] cellnames = { (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowImage, (short)VisCellIndices.visImageTransparency,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockSelect,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockFormat,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockTextEdit,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormResizeMode
                                    };

                // These are in the same order as cellnames: the pins, the size, the transparency,
                // the three locks, and the resize mode.
                object[] formulars = { offsetX,
                                        offsetY,
                                        width,
                                        height,
                                        VisioHelper.Instance.VisioPercentage(properties.Transparency),
                                        "1",
                                        "1",
                                        "1",
                                        "1" 
                                    };

                // Universal syntax keeps the unit suffixes and the NameID references valid
                // whatever the user's locale is.
                iconShape.SetFormulas(ref cellnames, ref formulars, (short)VisGetSetArgs.visSetUniversalSyntax);
            }
            catch (Exception e)
            {
                // Failures are logged but not passed on, so one bad file does not stop the loop
                // over the other selected shapes.
                PMLogger.Instance.ErrorLog(e);
            }
            finally
            {
                if (this.visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument)this.visioDocument).EnableSelectionChangedEventHandler();
                }
            }
        }

        /// <summary>
        /// Updates the shape icon of all (selected) steps in the given drawing.
        /// 
        /// The update shows a progress of the executions
        /// </summary>
        /// <param name="pmDrawing">the drawing that contains the steps that shall be updated with an icon</param>
        /// <param name="reselectShape">whether masking shapes shall be reselected after icon update</param>
        /// <param name="silent">false indicates a visual feedback; true indicates an invisible update</param>
        public bool UpdateTaskTypeShapeIcon(PMDrawing pmDrawing, bool reselectShape, bool silent)
        {
            // Returns false only when the license check fails or the user cancels the progress
            // dialog; a silent run always returns true.
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return false;
            }

            // create list of all steps in drawing
            ArrayList pmShapes = new ArrayList();
            // This collects every shape on every page, not only the selected ones; shapes that are
            // not tasks are skipped later by the per-shape overload.
            foreach (PMPage pmPage in pmDrawing.PMPages)
            {
                foreach (PMShape pmShape in pmPage.PMShapes)
                {
                    pmShapes.Add(pmShape);
                }
            }

            StepShapeIconUpdater iconUpdater = new StepShapeIconUpdater(this, pmShapes, reselectShape);

            // Each call to Next handles one step until it returns false, so a silent run blocks
            // until all the shapes are done.
            if (silent)
            {
                // invisible update, no dialogs will be shown
                while (iconUpdater.Next());
            }
            else
            {
                // show progress form and do stuff within that thread
                return (ProgressHelper.ShowProgress(iconUpdater, true, false, CoreResourceHelper.Instance.GetStringValue("pm.shapeicon.progress.form.caption")).ShowDialog() != DialogResult.Cancel);
            }

            return true;
        }

        /// <summary>
        /// Updates the shape icon of given shape
        /// </summary>
        /// <param name="pmShape">the masking shape to be updated</param>
        /// <param name="reselectShape">whether masking shape shall be reselected after icon update</param>
        public void UpdateTaskTypeShapeIcon(PMShape pmShape, bool reselectShape)
        {
            // return, if shape icon is disabled or license has expired
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                return;
            }

            // Only BPMN tasks carry a task-type icon. A null shape or element is ignored without
            // an error.
            if (pmShape == null || pmShape.Element == null || !(pmShape.Element is BPMNTask))
            {
                // only tasks have a shapeicon
                return;
            }

            if (pmShape.Shape == null)
            {
                // visio shape not present
                return;
            }

            Shape shape = (Shape)pmShape.Shape;
            String filename = GetTaskTypeIconPath((BPMNTask)pmShape.Element);
            bool showTaskTypeIcon = Preferences.Instance.GetBool(Preferences.EntryId.ShowTaskTypeIcon);

            // With no icon file for this task type, or with the preference turned off, any
            // existing system icon is removed.
            if (filename == null || !showTaskTypeIcon)
            {
                this.RemoveSystemDefinedShapeIcon(shape);
                return;
            }

            // The icon is only rebuilt when the stored checksum differs from the current file's
            // checksum, so unchanged icons are left as they are.
            if (HasSystemDefinedShapeIcon(shape))
            {
                string checksum1 = GetCheckSum(filename);
                string checksum2 = VisioDocumentHelper.GetStringCustomProperty(GetSystemDefinedShapeIcon(shape), SHAPE_PROP_ICON_CHECKSUM);
                if (checksum1 != checksum2)
                {
                    this.RemoveSystemDefinedShapeIcon(shape);
                    this.CreateTaskTypeShapeIcon(shape, filename, reselectShape);
                }
            }
            else
            {
                this.CreateTaskTypeShapeIcon(shape, filename, reselectShape);
            }
        }

        /// <summary>
        /// This function add a new system defined shape icon to the given shape
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="taskTypeIconPath"></param>
        /// <param name="reselectShape"></param>
        private void CreateTaskTypeShapeIcon(Shape shape, string taskTypeIconPath, bool reselectShape)
        {
            // the task type icon may be a metafile or a bitmap. The metafiles may only use relative
            // measures. This function uses a fixed measure (3,6mm X 3,6mm) for the icon, because
            // it has to be placed in the top left corner of the masking shape

            if (shape == null || !File.Exists(taskTypeIconPath))
            {
                return;
            }

            // there are many (unwanted) actions when executing this function, so the selectionOnChange event
            // shall be ignored when running in visible visio
            bool shapeDidChange = false;
            // shapeDidChange records that the handler was turned off, so the finally block turns
            // it back on only in that case.
            if (this.visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)this.visioDocument).DisableSelectionChangedEventHandler();
                shapeDidChange = true;

                // check selection status of shape
                reselectShape = reselectShape && visioDocument.VisioDocumentHelper.GetSelectedShapes().Contains(shape);
            }

            // Exceptions are swallowed so a batch update keeps going; the icon may be left
            // imported but not fully placed.
            try
            {
                // to be robust: remind the position of the usericon in the document
                int index = shape.Shapes.Count;

                // import the image into the visio-document
                Shape iconShape = shape.Import(taskTypeIconPath);
                // The name must match SHAPE_NAME_SYSTEMDEFINED, because the checksum comparison
                // and the removal find the icon by that name.
                iconShape.NameU = SHAPE_NAME_SYSTEMDEFINED;

                // fix the position of the usericon in the document. The usericon has to be the last shape,
                // so that it overlaps with the surrounded shape
                while (shape.Shapes.Count > index + 1)
                {
                    //position of the usericon is correct
                    if (shape.Shapes[index + 1] == iconShape)
                    {
                        break;
                    }
                    //delete wrong shape. Some days ago we found the background-shape in this position
                    shape.Shapes[index + 1].Delete();
                }

                string checksum = GetCheckSum(taskTypeIconPath);

                // set customproperties for the icon
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(iconShape, SHAPE_PROP_ICON_PATH, taskTypeIconPath);
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(iconShape, SHAPE_PROP_ICON_CHECKSUM, checksum);

                short[] cellnames = { (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowImage, (short)VisCellIndices.visImageTransparency,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockSelect,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockFormat,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockTextEdit,
                                        (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormResizeMode
                                    };

                // A fixed 3.6 mm square whose pin sits 2.3 mm from the parent's left and top
                // edges, keeping it in the top-left corner whatever the step's size.
                object[] formulars = { "2.3mm",
                                        shape.NameID + "!Height-2.3mm",
                                        "3.6mm",
                                        "3.6mm",
                                        "10",
                                        "1",
                                        "1",
                                        "1",
                                        "1" 
                                    };

                iconShape.SetFormulas(ref cellnames, ref formulars, (short)VisGetSetArgs.visSetUniversalSyntax);
            }
            catch
            {
            }
            finally
            {
                // The shape is reselected here because the import moved the selection; this
                // happens only if it was selected before.
                if (this.visioDocument is VisibleVisioDocument)
                {
                    if (reselectShape)
                    {
                        visioDocument.Window.Select(shape, (short)VisSelectArgs.visSelect);
                    }

                    if (shapeDidChange)
                    {
                        ((VisibleVisioDocument)this.visioDocument).EnableSelectionChangedEventHandler();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null if the task type is unknown or the configured file is missing; an unmatched
        /// type leaves the path empty, and File.Exists returns false for it.
        /// </summary>
        private static String GetTaskTypeIconPath(BPMNTask bpmnTask)
        {
            // no tasktype, no icon
            BPMNAttribute taskTypeAttribute = bpmnTask.GetAttributeByName("TaskType");
            String iconPath = String.Empty;
            switch (taskTypeAttribute.GetStringAttributeValue())
            {
                case "Service":
                    iconPath = Preferences.Instance.GetTaskTypeIconService();
                    break;
                case "Receive":
                    iconPath = Preferences.Instance.GetTaskTypeIconReceive();
                    break;
                case "Send":
                    iconPath = Preferences.Instance.GetTaskTypeIconSend();
                    break;
                case "User":
                    iconPath = Preferences.Instance.GetTaskTypeIconUser();
                    break;
                case "Script":
                    iconPath = Preferences.Instance.GetTaskTypeIconScript();
                    break;
                case "Manual":
                    iconPath = Preferences.Instance.GetTaskTypeIconManual();
                    break;
                case "Reference":
                    iconPath = Preferences.Instance.GetTaskTypeIconReference();
                    break;
                case "None":
                    iconPath = Preferences.Instance.GetTaskTypeIconNone();
                    break;
                default:
                    break;
            }
            if (!File.Exists(iconPath))
            {
                return null;
            }
            return iconPath;
        }

        private static bool HasSystemDefinedShapeIcon(Shape shape)
        {
            return GetSystemDefinedShapeIcon(shape) != null;
        }

        /// <summary>
        /// Indexing Shapes by a name that is not there throws, so the exception is turned into
        /// null, meaning no icon.
        /// </summary>
        private static Shape GetSystemDefinedShapeIcon(Shape shape)
        {
            try
            {
                return shape.Shapes[SHAPE_NAME_SYSTEMDEFINED];
            }
            catch
            {
            }
            return null;
        }

        private void RemoveSystemDefinedShapeIcon(Shape shape)
        {
            if (HasSystemDefinedShapeIcon(shape))
            {
                Shape systemDefinedShapeIcon = GetSystemDefinedShapeIcon(shape);

                try
                {
                    // The delete handler is paused so that removing the icon is not treated as the
                    // user deleting a modelled element.
                    if (this.visioDocument is VisibleVisioDocument)
                    {
                        ((VisibleVisioDocument)this.visioDocument).DisableBeforeShapeDeleteEventHandler();
                    }
                    systemDefinedShapeIcon.Delete();
                }
                finally
                {
                    if (this.visioDocument is VisibleVisioDocument)
                    {
                        ((VisibleVisioDocument)this.visioDocument).EnableBeforeShapeDeleteEventHandler();
                    }
                }
            }
        }

        private static bool HasUserDefinedShapeIcon(Shape shape)
        {
            return GetUserDefinedShapeIcon(shape) != null;
        }

        private static Shape GetUserDefinedShapeIcon(Shape shape)
        {
            try
            {
                return shape.Shapes[SHAPE_NAME_USERDEFINED];
            }
            catch
            {
            }
            return null;
        }

        private static void RemoveUserDefinedShapeIcon(Shape shape)
        {
            if (HasUserDefinedShapeIcon(shape))
            {
                Shape userDefinedShapeIcon = GetUserDefinedShapeIcon(shape);
                userDefinedShapeIcon.Delete();
            }
        }

        /// <summary>
        /// Compute checksum of the file
        /// </summary>
        private static String GetCheckSum(String filename)
        {
            // The "A" suffix only applies to a non-null checksum; a null result goes back as null,
            // so comparisons against a stored value then differ.
            String checksum = ChecksumHelper.GetSHA1CheckSumInternal(filename);
            if (checksum != null)
            {
                checksum += "A";
            }
            return checksum;
        }

        #endregion
    }
}
