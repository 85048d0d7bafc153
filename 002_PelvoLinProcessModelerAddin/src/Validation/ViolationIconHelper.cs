using System;
using System.Collections;
using System.IO;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio;


namespace PelvoLin.ProcessModeler.Addin.Validation
{
	/// <summary>
	/// Validation marks with icons for a visio document
	/// </summary>
	public class ViolationIconHelper
	{
        public const string SHAPE_PROP_ICON_PATH = "Prop.path";
        public const string SHAPE_PROP_ICON_CHECKSUM = "Prop.checksum";
        public const string SHAPE_NAME_VIOLATIONICON = "ViolationIcon";
        public const string LAYER_NAME = "violation-icons";

        private VisioDocument visioDocument;
        private bool violationIconsVisible = true;

		/// <summary>
		/// Creates a new Violation-Handler for the given Document.
		/// </summary>
        /// <param name="visioDocument">the object which contains the visio document and its visio object model</param>
		public ViolationIconHelper(VisioDocument visioDocument)
		{
            this.visioDocument = visioDocument;
		}

        /// <summary>
        /// Toggles the violation icon for all shapes that represent the given BPMNelement.
        /// </summary>
        /// <param name="element">the bpmn element to update the icon for</param>
        public void UpdateViolationShapeIcon(BPMNElement element)
        {
            foreach (Shape shape in element.Shapes)
            {
                UpdateViolationShapeIcon(element, shape);
            }
        }

        /// <summary>
        /// Toggles the violation icon for the given shape.
        /// </summary>
        /// <param name="shape">a shape instance</param>
        public void UpdateViolationShapeIcon(Shape shape)
        {
            if (shape == null)
            {
                return;
            }
            // visGetOrMakeGUID gives the shape a unique id if it has none yet, so this lookup can
            // change the shape.
            BPMNElement element = visioDocument.ElementModel.GetElementByShapeId(shape.UniqueID[(short)VisUniqueIDArgs.visGetOrMakeGUID]);
            if (element == null)
            {
                return;
            }
            UpdateViolationShapeIcon(element, shape);
        }

        /// <summary>
        /// Toggles the violation icon for the given bpmn element and its corresponding shape.
        /// 
        /// If no violation is found, any existing warning/info icons are hidden.
        /// </summary>
        /// <param name="element">the domain model element which is specified by the given shape</param>
        /// <param name="shape">the shape instance of the given element</param>
        public void UpdateViolationShapeIcon(BPMNElement element, Shape shape)
        {
            // check parameters
            if (element == null || shape == null)
            {
                return;
            }

			// Without the validator feature nothing is changed, and existing icons also stay as
			// they are.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
			{
				return;
			}

            ArrayList selectedShapes = null;

			try
			{
                // A null path means there is no shown violation level or no icon file, so any
                // present icon gets removed.
                string violationIconPath = GetViolationIconPath(element);
                bool preferencesMarkElements = Addin.Preference.Preferences.Instance.GetBool(Addin.Preference.Preferences.EntryId.MarkElements);


                // check violation-level and preferences
                if (violationIconPath == null || !preferencesMarkElements)
                {
                    // remove any existing icon-shape
                    RemoveViolationShapeIcon(shape);
                    return;
                }                

                // An existing icon is only rebuilt when its stored checksum differs from the
                // checksum of the current icon file, which avoids needless reimports.
                if (!HasViolationShapeIcon(shape))
				{
                    // Fixes PM-5140:
                    // this is sometimes called from the VisibleBPMNModel and must only be performed in the VisibleVisioDocument context.
                    if (visioDocument is VisibleVisioDocument)
                    {
                        // The selection is saved and the selection-changed handler is turned off
                        // because importing and deleting sub-shapes changes the selection. The
                        // finally block restores both only if a selection was saved.
                        selectedShapes = visioDocument.VisioDocumentHelper.GetSelectedShapes(true);
                        ((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
                    }
                    CreateViolationShapeIcon(shape, violationIconPath);
				}
                else
                {
                    string newViolationCheckSum = ChecksumHelper.GetSHA1CheckSumInternal(violationIconPath);
                    string curViolationIconCheckSum = VisioDocumentHelper.GetStringCustomProperty(GetViolationShapeIcon(shape), SHAPE_PROP_ICON_CHECKSUM);
                    if (newViolationCheckSum != curViolationIconCheckSum)
                    {
                        // Fixes PM-5140:
                        // this is sometimes called from the VisibleBPMNModel and must only be performed in the VisibleVisioDocument context.
                        if (visioDocument is VisibleVisioDocument)
                        {
                            selectedShapes = visioDocument.VisioDocumentHelper.GetSelectedShapes(true);
                            ((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
                        }
                        // remove and create icon
                        RemoveViolationShapeIcon(shape);
                        CreateViolationShapeIcon(shape, violationIconPath);
                    }
                }
			}
			catch (Exception ex)
			{
                // Errors are only logged; the icon may then be left missing or stale until the
                // next update.
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
            }
            finally
            {
                if (visioDocument is VisibleVisioDocument && selectedShapes != null)
                {
                    visioDocument.VisioDocumentHelper.SelectShapes(selectedShapes, false);
                    ((VisibleVisioDocument)visioDocument).EnableSelectionChangedEventHandler();
                }
            }
        }    

        /// <summary>
        /// Returns wether or not validation mark icons are visible on the current page/layer.
        /// </summary>
        public bool IsVisible
        {
            get { return violationIconsVisible; }
            set 
            {
				if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
				{
					return;
				}

                // The flag is stored before the pages are updated, so it still changes even when a
                // page has no layer.
                this.violationIconsVisible = value;

                foreach (Page page in visioDocument.Document.Pages)
                {
                    try
                    {
                        if (page.Layers[LAYER_NAME] != null)
                        {
                            // Visibility and printing are switched together, so hidden icons are
                            // not printed either.
                            string VISIBLE = violationIconsVisible ? "1" : "0";
                            page.Layers[LAYER_NAME].get_CellsC((short)VisCellIndices.visLayerVisible).FormulaU = VISIBLE;
                            page.Layers[LAYER_NAME].get_CellsC((short)VisCellIndices.visLayerPrint).FormulaU = VISIBLE;
                        }
                    }
                    catch
                    {
                        // ignore any error here--seems that layers are not available
                        // in description pages?
                    }
                }
                // The menu toggle buttons are refreshed so they match the new state.
                Menu.VisioMenu.Instance.UpdatePressButtons();
            }
        }      

        private void CreateViolationShapeIcon(Shape shape, string violationShapeIconPath)
        {
			if (shape == null || !File.Exists(violationShapeIconPath))
			{
				return;
			}

            try
            {
                int charCountBeforeImport = shape.Shapes.Count;
                // Import adds the icon as a sub-shape of the element shape; its index is taken
                // relative to the count read just before, so the count must be read first.
                Shape iconShape = shape.Import(violationShapeIconPath);
                iconShape.BringToFront();               // position: move icon in foreground
                iconShape.NameU = SHAPE_NAME_VIOLATIONICON;    // set shape name for later handling

                // remove duplicates
                while (shape.Shapes.Count > (charCountBeforeImport + 1))
                {
                    if (shape.Shapes[charCountBeforeImport + 1] == iconShape)
                    {
                        break;
                    }
                    shape.Shapes[charCountBeforeImport + 1].Delete();
                }
                // The checksum of the icon file is stored on the icon so a later update can tell
                // whether the configured icon file has changed.
                string violationIconCheckSum = ChecksumHelper.GetSHA1CheckSumInternal(violationShapeIconPath);
                // sheet all necessary data in custom cells
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(iconShape, SHAPE_PROP_ICON_PATH, violationShapeIconPath);
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(iconShape, SHAPE_PROP_ICON_CHECKSUM, violationIconCheckSum);

                // section, row and cell index of each formula
                short[] formulaIndex = {    1, 1, 0,       // PinX
                                            1, 1, 1,       // PinY
                                            1, 1, 2,       // Width
                                            1, 1, 3,       // Height
                                            1, 21, 6,
                                            1, 15, 13,
                                            1, 15, 12,
                                            1, 15, 11,
                                            1, 15, 15,
                                            1, 1, 9};
                // Each value pairs with the section, row and cell triple at the same position in
                // formulaIndex, so both arrays must keep the same order and length, ten entries
                // each.
                object[] formulaValue = {   CalculatePinX(shape),
                                            CalculatePinY(shape),
											"2.5mm",
											"2.5mm",
                                            "10",
                                            "1",
                                            "1",
                                            "1",
                                            "1",
                                            "1"};

                // Universal syntax is used so that the unit strings and the NameID cell references
                // parse no matter which UI language is set.
                iconShape.SetFormulas(ref formulaIndex, ref formulaValue, (short)VisGetSetArgs.visSetUniversalSyntax);

                Layer violationIconLayer = null;

                // Any failure while creating the icon is swallowed below, so a missing icon is the
                // only visible effect.
                try
                {
                    // necessary for diagrams, which allready have the layer
                    violationIconLayer = iconShape.ContainingPage.Layers[LAYER_NAME];
                }
                catch
                {
                    // layer does not exist yet
                }
                
                // create, if not exists
                if (violationIconLayer == null)
                {
                    // Layer lookup by name throws when the layer is missing, so a null layer here
                    // means the page has no icon layer yet.
                    violationIconLayer = CreateLayerForPage(iconShape.ContainingPage);
                }

                if (violationIconLayer != null)
                {
                    // add to layer
                    violationIconLayer.Add(iconShape, (short) VisLayerOptions.visLayerAdd);
                }
            }
            catch
            {
                // ignore errors while creating the icon
            }
		}



        private static Layer CreateLayerForPage(IVPage page)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
            {
                return null;
            }

            Layer violationIconLayer;
            violationIconLayer = page.Layers.Add(LAYER_NAME);

            return violationIconLayer;
        }

        /// <summary>
        /// The result is a formula string: either a reference to a connection point of the element,
        /// or a fixed offset.
        /// </summary>
        private static string CalculatePinX(Shape elementShape)
        {
            int shapeType = VisioDocumentHelper.GetShapeTypeByShape(elementShape);

            if (VisioDocumentHelper.Is1dShape(elementShape))
            {
                short rowCount = elementShape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
                bool backward = VisioDocumentHelper.Is1dShapeBackward(elementShape);

                // shapes with 7 connection points (esp. messages) have a special path point
                if (rowCount == 7)
                {
                    if (backward)
                    {
                        return elementShape.NameID + "!Connections.X5";
                    }
                    else
                    {
                        return elementShape.NameID + "!Connections.X6";
                    }                   
                }

                // sequence-flows are drawn from end-shape to start-shape
                if (shapeType == (int)VisioDocumentHelper.ShapeType.SequenceFlowShape)
                {
                    return elementShape.NameID + "!Connections.X2";
                }
                else
                {
                    return elementShape.NameID + "!Connections.X3";
                }
            }
            else if (shapeType == (int)VisioDocumentHelper.ShapeType.ActivityShape ||
                     shapeType == (int)VisioDocumentHelper.ShapeType.TextAnnotationShape ||
                     shapeType == (int)VisioDocumentHelper.ShapeType.GroupShape)
            {
                return "1.5mm";
            }
            else if (shapeType == (int)VisioDocumentHelper.ShapeType.PoolShape)
            {
                // shape-origin is in the center of pools
                return "2.5mm";
            }
            else
            {
                // gateways, events, data-objects: top and left must be aligned, but icons size is 4mm
                return "2.0mm";
            }
        }

        /// <summary>
        /// This follows the same shape-type rules as CalculatePinX; the two must stay in step so X
        /// and Y refer to the same point.
        /// </summary>
        private static string CalculatePinY(Shape elementShape)
        {
            int shapeType = VisioDocumentHelper.GetShapeTypeByShape(elementShape);

            if (VisioDocumentHelper.Is1dShape(elementShape))
            {
                short rowCount = elementShape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
                bool backwards = VisioDocumentHelper.Is1dShapeBackward(elementShape);

                // shapes with 7 connection points (esp. messages) have a special path point
                if (rowCount == 7)
                {
                    if (backwards)
                    {
                        return elementShape.NameID + "!Connections.Y5";
                    }
                    else 
                    {
                        return elementShape.NameID + "!Connections.Y6";
                    } 
                }
                // sequence-flows are drawn from end-shape to start-shape
                if (shapeType == (int)VisioDocumentHelper.ShapeType.SequenceFlowShape)
                {
                    return elementShape.NameID + "!Connections.Y2";
                }
                else
                {
                    return elementShape.NameID + "!Connections.Y3";
                }
            }
            else if (shapeType == (int)VisioDocumentHelper.ShapeType.ActivityShape ||
                     shapeType == (int)VisioDocumentHelper.ShapeType.TextAnnotationShape ||
                     shapeType == (int)VisioDocumentHelper.ShapeType.GroupShape)
            {
                return "1.5mm";
                }
            else if (shapeType == (int)VisioDocumentHelper.ShapeType.PoolShape)
            {
                // shape-origin is in the center of pools
                return "5.5mm";
            }
			else
			{
                // gateways, events, data-objects: top and left must be aligned, but icons size is 4mm
                return "2.0mm";
            }
        }

        private static void RemoveViolationShapeIcon(Shape shape)
        {
            if (HasViolationShapeIcon(shape))
            {
                Shape violationShapeIcon = GetViolationShapeIcon(shape);
                try
                {
                    // The before-delete handler is turned off so that deleting the icon is not
                    // handled as a user deleting a model shape, and it is always turned back on.
                    // This always uses the active visible document, whichever document owns the
                    // shape.
                    VisibleVisioDocument.ActiveDocumentInstance.DisableBeforeShapeDeleteEventHandler();
                    violationShapeIcon.Delete();
                }
                finally
                {
                    VisibleVisioDocument.ActiveDocumentInstance.EnableBeforeShapeDeleteEventHandler();
                }
            }
        }

		private static bool HasViolationShapeIcon(Shape shape)
		{
            return GetViolationShapeIcon(shape) != null;
		}
		
		/// <summary>
		/// Looking up a missing name throws instead of returning null, so the exception is what
		/// means "no icon".
		/// </summary>
		private static Shape GetViolationShapeIcon(Shape shape)
		{
			try
			{
                return shape.Shapes[SHAPE_NAME_VIOLATIONICON]; 
			}
			catch
			{
                // too bad code, but Shape.get_Item() throws exceptions
			}
			return null;
		}

        private static string GetViolationIconPath(BPMNElement bpmnElement)
        {
            string iconPath;
            // Each flag passed is true when that level is turned off in the preferences, so the
            // hidden levels are left out of the result.
            BPMNObject.ViolationLevel violationLevel = bpmnElement.GetViolationLevel(!Preferences.Instance.GetBool(Preferences.EntryId.ShowErrors),
                                                                                        !Preferences.Instance.GetBool(Preferences.EntryId.ShowWarnings),
                                                                                        !Preferences.Instance.GetBool(Preferences.EntryId.ShowInfos));
            if (violationLevel == BPMNObject.ViolationLevel.Error)
            {
                iconPath = Preferences.Instance.GetValidationIconError();
            }
            else if (violationLevel == BPMNObject.ViolationLevel.Warning)
            {
                iconPath = Preferences.Instance.GetValidationIconWarning();
            }
            else if (violationLevel == BPMNObject.ViolationLevel.Info)
            {
                iconPath = Preferences.Instance.GetValidationIconInfo();
            }
            else
            {
                return null;
            }
            // A configured icon that does not exist on disk is treated the same as no violation.
            if (!File.Exists(iconPath))
            {
                return null;
            }

            return iconPath;
        }

    }
}
