/*
 * Builds, finds and refreshes a grouped title block on Visio pages and fills its named sub-shapes
 * with texts from resource strings and diagram attributes. A new block is either a dropped copy of
 * the first page's block or about twenty rectangles drawn at fixed millimetre positions, grouped
 * through the window selection and placed relative to the page's right edge. The block is linked
 * to its page through the page's PMPage, and every later lookup goes through that link. Each block
 * change selects, ungroups and regroups shapes, so it produces a new group shape that callers must
 * use. After AddEvents, any change to a diagram attribute refreshes the blocks on all pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.SheetHandling;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.OfficeInterface.Import;

using PelvoLin.ProcessModeler.Addin.Preference;


namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
    /// <summary>
    /// This class is used to handle Simple Title Block.
    /// </summary>
    public class SimpleTitleBlock
    {
        #region Members

        /// <summary>
        /// Document whose pages, active window, PMDrawing page records and diagram are used by
        /// every operation in this class.
        /// </summary>
        private VisioDocument visioDocument = null;

        /// <summary>
        /// Created once in the constructor, so AddEvents and RemoveEvents subscribe and unsubscribe
        /// the same delegate instance.
        /// </summary>
        private CollectionEventHandler attributesChangedEventHandler;
        /// <summary>
        /// Set only by AddEvents and cleared only by RemoveEvents, so repeated calls neither
        /// subscribe twice nor unsubscribe something that was never added.
        /// </summary>
        private bool eventHandlersAdded = false;

        #endregion


        #region Constructors/Destructors

        /// <summary>
        /// Stores the document and prepares the attribute-change handler, but subscribes nothing
        /// until AddEvents is called.
        /// </summary>
        public SimpleTitleBlock(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
            attributesChangedEventHandler = new CollectionEventHandler(BpmnAttributesChanged);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Same as the bool overload with forceCreateNew false, so a block on the first page is
        /// copied when one exists.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Shape CreateNewTitleBlock(Microsoft.Office.Interop.Visio.IVPage page)
        {
            return CreateNewTitleBlock(page, false);
        }

        /// <summary>
        /// Returns null when the TitleBlock feature is not licensed; otherwise returns the new
        /// group shape, already linked to the page, filled, deselected and moved to the title block
        /// layer.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Shape CreateNewTitleBlock(Microsoft.Office.Interop.Visio.IVPage page, bool forceCreateNew)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return null;
            }

            Microsoft.Office.Interop.Visio.Shape simpleTitleBlock;

            // Visio page collections start at 1, so this is the first page of the document. A
            // missing or unlinked block there gives null and leads to the build branch.
            Microsoft.Office.Interop.Visio.Shape titleBlockToCopy = GetTitleBlockByPage(visioDocument.Document.Pages[1]);

            // A copy is used only when the caller does not force a new build and the first page
            // has a block. With forceCreateNew true, the block is always built from parts.
            if (!forceCreateNew && titleBlockToCopy != null)
            {
                simpleTitleBlock = page.Drop(titleBlockToCopy, 0, 0);
            }
            else
            {
                // Each part is drawn at absolute millimetre coordinates from the page origin.
                // Together they fill a 190 by 18 mm area: three 6 mm text rows on the left, the
                // label and value grid in the middle and a 27 mm cell on the right.
                ArrayList selectedShapes = new ArrayList();
                selectedShapes.Add(CreateMainBorderShape(page));
                selectedShapes.Add(CreateBorder1Shape(page));
                selectedShapes.Add(CreateBorder2Shape(page));
                selectedShapes.Add(CreateBorder3Shape(page));
                selectedShapes.Add(CreateTitleShape(page));
                selectedShapes.Add(CreateSheetNameShape(page));
                selectedShapes.Add(CreateShortDescriptionShape(page));
                selectedShapes.Add(CreateAuthorLabelShape(page));
                selectedShapes.Add(CreateVersionLabelShape(page));
                selectedShapes.Add(CreateStatusLabelShape(page));
                selectedShapes.Add(CreateAuthorShape(page));
                selectedShapes.Add(CreateVersionShape(page));
                selectedShapes.Add(CreateStatusShape(page));
                selectedShapes.Add(CreateCreatedLabelShape(page));
                selectedShapes.Add(CreateModifiedLabelShape(page));
                selectedShapes.Add(CreateRevisionLabelShape(page));            
                selectedShapes.Add(CreateCreatedShape(page));
                selectedShapes.Add(CreateModifiedShape(page));
                selectedShapes.Add(CreateRevisionShape(page));                
                selectedShapes.Add(CreateFilenameShape(page));
                // The logo is optional. CreateLogoShape returns null when the image cannot be
                // imported, and the block is then grouped without it.
                Microsoft.Office.Interop.Visio.Shape logoShape = CreateLogoShape(page);
                if (logoShape != null)
                {
                    selectedShapes.Add(logoShape);
                }
                // Group works on the window selection, so the parts must be selected first. The
                // result of Group is the new group shape.
                visioDocument.VisioDocumentHelper.SelectShapes(selectedShapes);
                simpleTitleBlock = (Microsoft.Office.Interop.Visio.Shape)visioDocument.Window.Selection.Group();
            }
                       
            // Locks text edit, width and height, sets the local pin to the lower left corner and
            // places it 200 mm left of the page's right edge and 10 mm above the bottom. With the
            // 190 mm main border, the right edge of the block ends 10 mm inside the page edge.
            // Because the X pin is a formula, it follows later page width changes.
            UpdateShape(simpleTitleBlock, 1, 1, 1, "ThePage!PageWidth-200 mm", VisioHelper.Instance.VisioMm(10), 0, 0);

            //connect new titleBlock to Page
            PMPage pmPage = visioDocument.PMDrawing.GetPMPageByShapeId(page.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            // Without a matching PMPage the block is still created, but GetTitleBlockByPage will
            // not find it, so the later text update does nothing for this page.
            if (pmPage!=null)
            {
                pmPage.TitleblockShape = simpleTitleBlock;
            }

            // set CustomProperties
            ShapeUpdater.UpdateIntCustomProperty(simpleTitleBlock, "Prop.id", 202);
            // The version properties are written only on this path. The copy-based overload below
            // leaves whatever the dropped shape already carries.
            ShapeUpdater.UpdateCustomProperty(simpleTitleBlock, "Prop.pmVersion", "5.0");
            ShapeUpdater.UpdateCustomProperty(simpleTitleBlock, "Prop.shapeVersion", "501");

            // This must come after the PMPage link is set, because the update finds the block only
            // through that link. It calls the overload with createIfNotExist false, so it cannot
            // recurse back into creation.
            UpdateTitleBlockForPage(page);
            // The grouping left the parts selected, so the selection is cleared before the shape
            // is returned.
            visioDocument.Window.DeselectAll();
            UpdateLayer(page, simpleTitleBlock);
            return simpleTitleBlock;
        }

        /// <summary>
        /// Copies a given block onto a page. It returns null when the feature is not licensed or
        /// either argument is null.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Shape CreateNewTitleBlock(Microsoft.Office.Interop.Visio.IVPage page, Microsoft.Office.Interop.Visio.Shape titleBlockToCopy)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return null;
            }

            if (page == null || titleBlockToCopy == null)
            {
                return null;
            }

            // Drop creates a copy on the target page. Only its pin and the Misc cell are rewritten
            // below, so locks, local pin and custom properties stay as they were on the source.
            Microsoft.Office.Interop.Visio.Shape simpleTitleBlock = page.Drop(titleBlockToCopy, 0, 0);
            // Uses the same page-relative formulas as the build path: X is the page width minus
            // 200 mm and Y is 10 mm. The dropped shape's own local pin decides which corner lands
            // there.
            UpdateShape(simpleTitleBlock, "ThePage!PageWidth-200 mm", VisioHelper.Instance.VisioMm(10));

            //connect new titleBlock to Page
            PMPage pmPage = visioDocument.PMDrawing.GetPMPageByShapeId(page.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            if (pmPage != null)
            {
                pmPage.TitleblockShape = simpleTitleBlock;
            }

            UpdateTitleBlockForPage(page);
            visioDocument.Window.DeselectAll();
            UpdateLayer(page, simpleTitleBlock);
            return simpleTitleBlock;
        }

        /// <summary>
        /// Adds a shape to a grouped block by ungrouping it and regrouping it with the extra shape.
        /// It returns the regrouped shape, which replaces the one passed in, and restores the
        /// block's original position.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Shape AddShapeToExistingTitleBlock(Microsoft.Office.Interop.Visio.Shape simpleTitleBlock, Microsoft.Office.Interop.Visio.Shape shapeToAdd)
        {
            // The selection and grouping below work on the window, so the block's page is made the
            // current page first.
            visioDocument.VisioDocumentHelper.SelectPage(simpleTitleBlock.ContainingPage, true);

            // Saved as formula strings so that a page-relative position such as the PageWidth
            // expression survives the round trip, not just its current value.
            string pinX = VisioDocumentHelper.GetStringCustomProperty(simpleTitleBlock, "PinX");
            string pinY = VisioDocumentHelper.GetStringCustomProperty(simpleTitleBlock, "PinY");

            // Moving the group's pin to 0,0 puts the former parts back at the page coordinates
            // they were drawn at. A newly created part, drawn at the same coordinate system,
            // therefore lines up with them.
            UpdateShape(simpleTitleBlock, VisioHelper.Instance.VisioMm(0), VisioHelper.Instance.VisioMm(0));
            
            // After this the old group shape no longer exists. The former members are then read
            // from the window selection.
            simpleTitleBlock.Ungroup();

            // BPMN and non-BPMN shapes are both collected, because the parts are plain rectangles
            // and an imported image.
            ArrayList selectedShapes = visioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes();
            if (shapeToAdd != null)
            {
                selectedShapes.Add(shapeToAdd);
            }
            visioDocument.VisioDocumentHelper.SelectShapes(selectedShapes);
            // The regrouped block is a different shape from the one passed in, which is why the
            // PMPage link is renewed below and the new shape is returned.
            simpleTitleBlock = (Microsoft.Office.Interop.Visio.Shape)visioDocument.Window.Selection.Group();

            //the regrouped titleBlock is a new shape: connect it to Page
            PMPage pmPage = visioDocument.PMDrawing.GetPMPageByShapeId(simpleTitleBlock.ContainingPage.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            if (pmPage != null)
            {
                pmPage.TitleblockShape = simpleTitleBlock;
            }

            // Restores the locks and the lower-left local pin, and puts back the saved pin
            // formulas so the block returns to its previous place.
            UpdateShape(simpleTitleBlock, 1, 1, 1, pinX, pinY, 0, 0);

            // Only the id property is written onto the new group here. The version properties set
            // by CreateNewTitleBlock are not rewritten.
            ShapeUpdater.UpdateIntCustomProperty(simpleTitleBlock, "Prop.id", 202);
            return simpleTitleBlock;
        }
        
        /// <summary>
        /// Replaces the sub-shape named Logo with a fresh import from the preferences path. It
        /// returns null when unlicensed or when the block is null; otherwise it returns the block,
        /// which is a new group shape whenever a logo was added.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Shape UpdateLogoForTitleBlock(Microsoft.Office.Interop.Visio.Shape simpleTitleBlock)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return null;
            }

            if (simpleTitleBlock == null)
            {
                return null;
            }

            // get_Item raises an error when no sub-shape has that name, so a block without a logo
            // is logged here and processing continues.
            try
            {
                Microsoft.Office.Interop.Visio.Shape oldLogoShape = simpleTitleBlock.Shapes.get_Item("Logo");
                if (oldLogoShape != null)
                {
                    oldLogoShape.Delete();
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }

             // When the import fails, the old logo is already gone and the block is returned
             // without one and without regrouping.
             Microsoft.Office.Interop.Visio.Shape logoShape = CreateLogoShape(simpleTitleBlock.ContainingPage);

             if (logoShape != null)
             {
                 simpleTitleBlock = AddShapeToExistingTitleBlock(simpleTitleBlock, logoShape);
             }

            visioDocument.Window.DeselectAll();
            // Deselects and assigns the layer on the final shape, which may be the regrouped one.
            UpdateLayer(simpleTitleBlock.ContainingPage, simpleTitleBlock);
            return simpleTitleBlock;
        }

        /// <summary>
        /// Adds the block to the page layer whose universal name equals the resource value
        /// pm.titleblock.simple.layer. If no such layer exists, nothing is added and no layer is
        /// created; errors are only logged.
        /// </summary>
        private void UpdateLayer(Microsoft.Office.Interop.Visio.IVPage page, Microsoft.Office.Interop.Visio.Shape titleBlock)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return;
            }
            try
            {
                Layer simpleTitleBlockLayer = null;
                // The first layer with a matching name wins. The comparison is an exact,
                // case-sensitive string match.
                foreach(Layer layer in page.Layers)
                {
                    if (layer.NameU.Equals(CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.layer")))
                    {
                        simpleTitleBlockLayer = layer;
                        break;
                    }
                }

                if (simpleTitleBlockLayer != null)
                {
                    simpleTitleBlockLayer.Add(titleBlock, (short)1);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
        }

        /// <summary>
        /// Unlike the bool overload, this does not clear the window selection afterwards.
        /// </summary>
        public void UpdateTitleBlockForPage(Microsoft.Office.Interop.Visio.IVPage page, BPMNDiagram bpmnDiagram)
        {
            UpdateTitleBlockForPage(page, false, bpmnDiagram);
        }

        /// <summary>
        /// Refreshes an existing block only; a page without a linked block is left unchanged.
        /// </summary>
        public void UpdateTitleBlockForPage(Microsoft.Office.Interop.Visio.IVPage page)
        {
            UpdateTitleBlockForPage(page, false);
        }

        /// <summary>
        /// Uses the document's own diagram and then clears the selection left by any creation or
        /// regrouping.
        /// </summary>
        public void UpdateTitleBlockForPage(Microsoft.Office.Interop.Visio.IVPage page, bool createIfNotExist)
        {
            UpdateTitleBlockForPage(page, createIfNotExist, visioDocument.Diagram);
            visioDocument.Window.DeselectAll();
        }

        /// <summary>
        /// Refreshes label texts, title, sheet and file names, diagram attributes and the revision
        /// fields of the page's block. If the page has no block, one is created when
        /// createIfNotExist is true, and nothing happens otherwise.
        /// </summary>
        public void UpdateTitleBlockForPage(Microsoft.Office.Interop.Visio.IVPage page, bool createIfNotExist, BPMNDiagram bpmnDiagram)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return;
            }

            // The block comes only from the PMPage link. A block shape that exists on the page but
            // is not linked is not found.
            Microsoft.Office.Interop.Visio.Shape titleBlock = GetTitleBlockByPage(page);

            if (titleBlock == null)
            {
                if (createIfNotExist)
                {
                    titleBlock = CreateNewTitleBlock(page);
                }
            }

            // Also reached when creation was requested but CreateNewTitleBlock returned null, for
            // example when the page has no PMPage record.
            if (titleBlock == null)
            {
                return;
            }

            // Each field has its own try block. get_Item raises an error for a missing sub-shape,
            // so a block that lacks one part still gets all the others updated. Labels are
            // rewritten from resources on every refresh, not only at creation.
            try
            {
                if (titleBlock.Shapes.get_Item("AuthorLabel") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("AuthorLabel"), CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.author") + ":");
                }
            }
            catch
            { }

            try
            {
                if (titleBlock.Shapes.get_Item("VersionLabel") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("VersionLabel"), CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.version") + ":");
                }
            }
            catch
            { }

            try
            {
                if (titleBlock.Shapes.get_Item("StatusLabel") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("StatusLabel"), CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.status") + ":");
                }
            }
            catch
            { }

            try
            {
                if (titleBlock.Shapes.get_Item("CreatedLabel") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("CreatedLabel"), CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.created") + ":");
                }
            }
            catch
            { }

            try
            {
                if (titleBlock.Shapes.get_Item("ModifiedLabel") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("ModifiedLabel"), CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.modified") + ":");
                }
            }
            catch
            { }

            try
            {
                if (titleBlock.Shapes.get_Item("Title") != null)
                {
                    // The Title part shows the diagram name and SheetName shows the page name, so
                    // renaming either appears on the next refresh.
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Title"), bpmnDiagram.GetName());
                }
            }
            catch
            { }

            try
            {
                if (titleBlock.Shapes.get_Item("SheetName") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("SheetName"), page.Name);
                }
            }
            catch
            { }
   
            try
            {                
                if (titleBlock.Shapes.get_Item("Filename") != null)
                {
                    // Shows the name of the Visio document that contains the page.
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Filename"), page.Document.Name);
                }
            }
            catch
            { }     

            // Shared across the attribute blocks below; each block reassigns it before use.
            BPMNAttribute attr;

            // Attribute values are written only when the attribute exists and has a non-null
            // string value. Otherwise the sub-shape keeps its previous text.
            try
            {
                attr = bpmnDiagram.GetAttributeByName("Author");
                if (attr != null && attr.GetStringAttributeValue() != null && titleBlock.Shapes.get_Item("Author") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Author"), attr.GetStringAttributeValue());
                }                
            }
            catch
            { }

            try
            {
                attr = bpmnDiagram.GetAttributeByName("Version");
                if (attr != null && attr.GetStringAttributeValue() != null && titleBlock.Shapes.get_Item("Version") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Version"), attr.GetStringAttributeValue());
                }
            }
            catch
            { }

            try
            {
                attr = bpmnDiagram.GetAttributeByName("CreationDate");
                if (attr != null && attr.GetStringAttributeValue() != null && titleBlock.Shapes.get_Item("Created") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Created"), attr.GetStringAttributeValue());
                }
            }
            catch
            { }

            try
            {
                attr = bpmnDiagram.GetAttributeByName("ModificationDate");
                if (attr != null && attr.GetStringAttributeValue() != null && titleBlock.Shapes.get_Item("Modified") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Modified"), attr.GetStringAttributeValue());
                }
            }
            catch
            { }

            // This probes for the sub-shape only for its error. A block without a Revision part,
            // for example one copied from a block built before that part existed, gets one added
            // by regrouping, and titleBlock is replaced by the new group.
            try
            {
                titleBlock.Shapes.get_Item("Revision");
            }
            catch
            {
                try
                {
                    titleBlock = AddShapeToExistingTitleBlock(titleBlock, CreateRevisionShape(page));                    
                }
                catch
                {}
            }

            // Runs after the Revision check, so the label is added to the block that may already
            // have been regrouped above.
            try
            {
                titleBlock.Shapes.get_Item("RevisionLabel");
            }
            catch
            {
                try
                {
                    titleBlock = AddShapeToExistingTitleBlock(titleBlock, CreateRevisionLabelShape(page));
                }
                catch
                { }
            }            

            // Defaults used when the diagram has no revision number: an empty label and a null
            // value. For example, a revision value of 3 gives the resource text for
            // pm.titleblock.simple.revision followed by a colon, and the value 3; a missing or
            // empty value clears the label.
            string revisionLabel = "";
            string revisionValue = null;
            // This call is outside any try block, so bpmnDiagram must not be null when execution
            // gets here.
            SystemDefinedAttribute sysAttr = bpmnDiagram.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.REVISION_NUMBER);
            if (sysAttr != null && sysAttr.Value != null && sysAttr.Value.ToString() != "")
            {                
                revisionLabel = CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.revision") + ":";
                revisionValue = sysAttr.Value.ToString();
            }

            // Both revision fields are always written, also with the empty defaults, so a removed
            // revision number clears text that was shown before.
            try
            {
                if (titleBlock.Shapes.get_Item("RevisionLabel") != null)
                {                    
                        UpdateTextOfShape(titleBlock.Shapes.get_Item("RevisionLabel"), revisionLabel);                    
                }
            }
            catch
            { }

            try
            {                
                if (titleBlock.Shapes.get_Item("Revision") != null)
                {
                    UpdateTextOfShape(titleBlock.Shapes.get_Item("Revision"), revisionValue);
                }
            }
            catch
            { }            
        }

        /// <summary>
        /// Refreshes the blocks of the given document without creating or deleting any.
        /// </summary>
        public void UpdateTitleBlockForAllPages(VisioDocument pmDocument)
        {
            UpdateTitleBlockForAllPages(pmDocument, false);
        }

        /// <summary>
        /// Same refresh for this instance's own document; it is also the handler path for attribute
        /// changes.
        /// </summary>
        public void UpdateTitleBlockForAllPages()
        {
            UpdateTitleBlockForAllPages(visioDocument, false);
        }

        public void UpdateTitleBlockForAllPages(VisioDocument pmDocument, bool createIfNotExist)
        {
            UpdateTitleBlockForAllPages(pmDocument, createIfNotExist, false);
        }

        /// <summary>
        /// Walks every page of the given document. When deleteIfExist is true, the linked block is
        /// deleted first and errors from that are ignored; then the page is refreshed with
        /// createIfNotExist. It does nothing when the feature is not licensed.
        /// </summary>
        public void UpdateTitleBlockForAllPages(VisioDocument pmDocument, bool createIfNotExist, bool deleteIfExist)
        {            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return;
            }

            foreach (Microsoft.Office.Interop.Visio.Page page in pmDocument.Document.Pages)
            {
                // Deletion happens inside the loop for each page, right before that page's
                // refresh.
                if (deleteIfExist)
                {
                    Microsoft.Office.Interop.Visio.Shape titleBlock = GetTitleBlockByPage(page);
                    try
                    {
                        if (titleBlock != null)
                        {
                            titleBlock.Delete();
                        }
                    }
                    catch
                    {
                    }
                }

                // The document's diagram is passed explicitly, so the page update does not fall
                // back to this instance's diagram, and no deselection happens per page.
                UpdateTitleBlockForPage(page, createIfNotExist, pmDocument.Diagram);
            }
        }

        /// <summary>
        /// Looks up the PMPage by the page sheet's unique id and returns its stored block. It
        /// returns null when there is no record, no stored shape, or the stored shape's
        /// ContainingPageID is -1.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Shape GetTitleBlockByPage(Microsoft.Office.Interop.Visio.IVPage page)
        {
            PMPage pmPage = visioDocument.PMDrawing.GetPMPageByShapeId(page.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            
            // get_UniqueID with visGetOrMakeGUID creates an id for the page sheet when it has
            // none, so the lookup key always exists even for a new page.
            if (pmPage != null && pmPage.TitleblockShape != null && ((Microsoft.Office.Interop.Visio.Shape)pmPage.TitleblockShape).ContainingPageID != -1)
            {
                return (Microsoft.Office.Interop.Visio.Shape)pmPage.TitleblockShape;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes text into a shape whose text editing may be locked. It does nothing for a null
        /// shape and restores the shape's own previous lock value afterwards, not a fixed one.
        /// </summary>
        public void UpdateTextOfShape(Microsoft.Office.Interop.Visio.Shape shape, string text)
        {
            if (shape == null)
            {
                return;
            }   

            // temporarily allow text editing
            int lockTextEdit = VisioDocumentHelper.GetIntCustomProperty(shape, @"LockTextEdit");
            ShapeUpdater.UpdateIntCustomProperty(shape, @"LockTextEdit", 0);

            // The colour is written as a bare formula, 0, so every updated text gets the same
            // colour cell value regardless of what the shape had.
            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Char.Color", "0");
            visioDocument.ShapeUpdater.SetShapeText(shape, text);

            // deniy text editing
            ShapeUpdater.UpdateIntCustomProperty(shape, @"LockTextEdit", lockTextEdit);
        }

        /// <summary>
        /// Subscribes to attribute changes at most once. Nothing is subscribed when the feature is
        /// not licensed.
        /// </summary>
        public void AddEvents(EventProvider eventProvider)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return;
            }

            // Makes repeated calls harmless: the delegate is added only once.
            if (eventHandlersAdded)
            {
                return;
            }

            // From here on, each batch of attribute changes can trigger a refresh of all pages.
            eventProvider.BpmnAttributesChanged += attributesChangedEventHandler;

            eventHandlersAdded = true;
        }

        /// <summary>
        /// Unsubscribes only if AddEvents had subscribed, then allows a later AddEvents to
        /// subscribe again.
        /// </summary>
        public void RemoveEvents(EventProvider eventProvider)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
            {
                return;
            }

            // The flag keeps this from removing a handler that was never added.
            if (!eventHandlersAdded)
            {
                return;
            }

            eventProvider.BpmnAttributesChanged -= attributesChangedEventHandler;

            eventHandlersAdded = false;
        }

        /// <summary>
        /// Handles a batch of changed attributes. foreach casts each element to BPMNAttribute, so
        /// the collection must hold only such items.
        /// </summary>
        private void BpmnAttributesChanged(ICollection collection)
        {
            // it is sufficient to update the title blocks if a diagram attribute changed
            foreach (BPMNAttribute bpmnAttribute in collection)
            {
                // Attributes owned by other BPMN objects do not appear in the title block, so they
                // are ignored.
                if (bpmnAttribute.OwnerBPMNObject is BPMNDiagram)
                {
                    // One refresh covers all pages, so the loop stops at the first diagram
                    // attribute even if the batch holds several.
                    UpdateTitleBlockForAllPages();
                    return;
                }
            }
        }


        //Create TitleBlock
        private Microsoft.Office.Interop.Visio.Shape CreateMainBorderShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            // Each part is drawn as a zero-size rectangle and then sized and placed entirely by
            // the UpdateShape cell writes.
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            // Outer frame of 190 by 18 mm with its lower-left corner at the origin. It sets the
            // overall size that the pin formula in CreateNewTitleBlock relies on.
            UpdateShape(shape, 190, 18,
                0, 0,
                0, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateBorder1Shape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            // Middle frame from x 91 to 121 and y 6 to 18 mm, around the three label rows.
            UpdateShape(shape, 30, 12,
                91, 6,
                0, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateBorder2Shape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            // Frame from x 121 to 163 and y 6 to 18 mm, directly right of the first middle frame.
            UpdateShape(shape, 42, 12,
                121, 6,
                0, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateBorder3Shape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            // Right-hand cell from x 163 to 190 mm over the full 18 mm height; the logo is placed
            // inside it.
            UpdateShape(shape, 27, 18,
                163, 0,
                0, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateTitleShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Title";
            // Top left row, 91 by 6 mm from y 12 to 18, with 12 pt text. SheetName and
            // ShortDescription below use the same row size at y 6 and y 0 with 10 pt and 8 pt
            // text.
            UpdateShape(shape, 91, 6,
                0, 12,
                0, 0,
                0, 0, 12, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateSheetNameShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "SheetName";
            UpdateShape(shape, 91, 6,
                0, 6,
                0, 0,
                0, 0, 10, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateShortDescriptionShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "ShortDescription";
            UpdateShape(shape, 91, 6,
                0, 0,
                0, 0,
                0, 0, 8, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateAuthorLabelShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "AuthorLabel";
            // Labels are 16 by 3 mm rows at x 91 and use line pattern 0 instead of the 1 used by
            // the frames. Author, Version and Status labels sit at y 13.5, 10.5 and 7.5.
            UpdateShape(shape, 16, 3,
                91, 13.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);

            // Labels get their text at creation, and UpdateTitleBlockForPage writes the same
            // resource texts again on each refresh.
            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.author") + ":");

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateVersionLabelShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "VersionLabel";
            UpdateShape(shape, 16, 3,
                91, 10.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);

            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.version") + ":");

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateStatusLabelShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "StatusLabel";
            UpdateShape(shape, 16, 3,
                91, 7.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);

            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.status") + ":");

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateAuthorShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Author";
            // Value fields are 23 mm wide at x 104, on the same rows as their labels. Author and
            // Version stay empty until a diagram attribute fills them.
            UpdateShape(shape, 23, 3,
                104, 13.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateVersionShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Version";
            UpdateShape(shape, 23, 3,
                104, 10.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateStatusShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Status";
            // This is the only part created with lockTextEdit 0, and Status gets no attribute
            // value in UpdateTitleBlockForPage.
            UpdateShape(shape, 23, 3,
                104, 7.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 0);

            // Gets the resource text for pm.titleblock.simple.status.created as its initial text,
            // which the page refresh never overwrites.
            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.status.created"));

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateCreatedLabelShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "CreatedLabel";
            // The second label column is 14.5 mm wide at x 122, with Created, Modified and
            // Revision labels at y 13.5, 10.5 and 7.5.
            UpdateShape(shape, 14.5, 3,
                122, 13.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);

            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.created") + ":");

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateModifiedLabelShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "ModifiedLabel";
            UpdateShape(shape, 14.5, 3,
                122, 10.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);

            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.modified") + ":");

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateRevisionLabelShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "RevisionLabel";
            UpdateShape(shape, 14.5, 3,
                122, 7.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);

            UpdateTextOfShape(shape, CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.revision") + ":");

            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateCreatedShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Created";
            // The second value column is 33.5 mm wide starting at x 133.5, on the same three rows
            // as its labels.
            UpdateShape(shape, 33.5, 3,
                133.5, 13.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateModifiedShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Modified";
            UpdateShape(shape, 33.5, 3,
                133.5, 10.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateRevisionShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Revision";
            UpdateShape(shape, 33.5, 3,
                133.5, 7.5,
                0, 0,
                0, 0, 6, 0,
                0, 0.24, 0, 1, 0, 1);
            return shape;
        }

        private Microsoft.Office.Interop.Visio.Shape CreateFilenameShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            Microsoft.Office.Interop.Visio.Shape shape = page.DrawRectangle(0, 0, 0, 0);
            shape.NameU = "Filename";
            // Bottom middle row, 72 by 6 mm from x 91 to 163 and y 0 to 6, which holds the file
            // name.
            UpdateShape(shape, 72, 6,
                91, 0,
                0, 0,
                0, 0, 6, 0,
                1, 0.24, 0, 1, 0, 1);
            return shape;
        }

        /// <summary>
        /// Imports the image file from the preferences path and names the result Logo, which
        /// UpdateLogoForTitleBlock uses to find it. It returns null on any failure.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Shape CreateLogoShape(Microsoft.Office.Interop.Visio.IVPage page)
        {
            try
            {
                Microsoft.Office.Interop.Visio.Shape shape = page.Import(Preferences.Instance.GetTitleBlockBitmapPath());
                shape.NameU = "Logo";
                // Sized 26 by 13 mm with its lower-left corner at x 163.5, inside the 27 mm right
                // cell.
                UpdateShape(shape, 26, 13,
                    163.5, 2.8834,
                    0, 0,
                    0, 0.24, 0, 1, 0, 1);
                return shape;
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                return null;
            }
        }
                


        //UpdateShape
        private void UpdateShape(Microsoft.Office.Interop.Visio.Shape shape, int lockTextEdit, int lockWidth, int lockHeight,
            string pinX, string pinY,
            double locPinX, double locPinY)
        {            
            // Fields are section, row and cell triples; SetFormulas pairs the n-th triple with the
            // n-th entry of values, so both arrays must keep the same order and count.
            Array fields = new short[] {
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockTextEdit,//lockTextEdit
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockWidth,//lockWidth
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockHeight,//lockHeight
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX,//pinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY,//pinY
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinX,//locPinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinY,//locPinY
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowMisc, 9, //objType
              };

            // The pins are formula strings, such as the PageWidth expression, while the local pins
            // are converted from millimetres.
            Array values = new object[] {
                                  lockTextEdit,
                                  lockWidth,
                                  lockHeight,
                                  pinX,
                                  pinY,
                                  VisioHelper.Instance.VisioMm(locPinX),
                                  VisioHelper.Instance.VisioMm(locPinY),
                                  "8" //objType
                              };

            // Universal syntax makes the formulas, including the mm unit text, parse the same
            // whatever the user's locale.
            shape.SetFormulas(ref fields, ref values, (short)VisGetSetArgs.visSetUniversalSyntax);
        }

        /// <summary>
        /// Rewrites only the two pin cells and the Misc cell, leaving size, locks and local pin as
        /// they are; it is used for dropped copies and for the temporary move to 0,0.
        /// </summary>
        private void UpdateShape(Microsoft.Office.Interop.Visio.Shape shape, string pinX, string pinY)
        {
            Array fields = new short[] {
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX,//pinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY,//pinY
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowMisc, 9, //objType
              };

            Array values = new object[] {
                                  pinX,
                                  pinY,
                                  "8" //objType
                              };

            shape.SetFormulas(ref fields, ref values, (short)VisGetSetArgs.visSetUniversalSyntax);
        }

        /// <summary>
        /// The same writes as the overload below, plus paragraph alignment and character font, size
        /// and colour. Sizes are in millimetres and font size and line weight in points.
        /// </summary>
        private void UpdateShape(Microsoft.Office.Interop.Visio.Shape shape, double width, double height, double pinX, double pinY, double locPinX, double locPinY, int horzAlign, int font, int fontSize, int fontColor, int linePattern, double lineWeight, int fillBkgnd, int fillForegnd, int fillPattern, int lockTextEdit)
        {
            Array fields = new short[] {
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth,//width
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight,//height
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX,//pinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY,//pinY
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinX,//locPinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinY,//locPinY
                                  (short)VisSectionIndices.visSectionParagraph, (short)VisRowIndices.visRowParagraph, (short)VisCellIndices.visHorzAlign,//horzAlign
                                  (short)VisSectionIndices.visSectionCharacter, (short)VisRowIndices.visRowCharacter, (short)VisCellIndices.visCharacterFont,//font
                                  (short)VisSectionIndices.visSectionCharacter, (short)VisRowIndices.visRowCharacter, (short)VisCellIndices.visCharacterSize,//fontSize
                                  (short)VisSectionIndices.visSectionCharacter, (short)VisRowIndices.visRowCharacter, (short)VisCellIndices.visCharacterColor,//fontColor
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLinePattern,//linePattern
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineWeight,//lineWeight
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillBkgnd,//fillBkgnd
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillForegnd,//fillForegnd
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillPattern,//fillPattern
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockTextEdit, //lockTextEdit
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowMisc, 9, //objType
              };

            // Values must line up one to one with the field triples above. Line and fill settings
            // are wrapped in GUARD so Visio does not replace those formulas later, for example
            // when a style is applied.
            Array values = new object[] { VisioHelper.Instance.VisioMm(width),//width
                                  VisioHelper.Instance.VisioMm(height),//height
                                  VisioHelper.Instance.VisioMm(pinX),//pinX
                                  VisioHelper.Instance.VisioMm(pinY),//pinY
                                  VisioHelper.Instance.VisioMm(locPinX),//locPinX
                                  VisioHelper.Instance.VisioMm(locPinY),//locPinY
                                  horzAlign,//horzAlign
                                  font,//font
                                  VisioHelper.Instance.VisioPoints(fontSize),//fontSize
                                  fontColor, //fontColor
                                  "GUARD("+linePattern+")",//linePattern
                                  VisioHelper.Instance.VisioPoints(lineWeight),//lineWeight
                                  "GUARD("+fillBkgnd+")", //fillBkgnd
                                  "GUARD("+fillForegnd+")",//fillForegnd
                                  "GUARD("+fillPattern+")",//fillPattern
                                  lockTextEdit,
                                  "8" //objType
       
               };

            shape.SetFormulas(ref fields, ref values, (short)VisGetSetArgs.visSetUniversalSyntax);
        }

        /// <summary>
        /// Used for frames and the logo, which carry no text formatting. Parameters after the two
        /// pins are local pin, line pattern, line weight in points, three fill settings and the
        /// text-edit lock.
        /// </summary>
        private void UpdateShape(Microsoft.Office.Interop.Visio.Shape shape,
            double width, double height,
            double pinX, double pinY,
            double locPinX, double locPinY,
            int linePattern, double lineWeight, int fillBkgnd, int fillForegnd, int fillPattern,
            int lockTextEdit)
        {            
            // Thirteen triples here against thirteen values below; adding a cell means adding it
            // to both arrays at the same position.
            Array fields = new short[] {
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth,//width
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight,//height
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX,//pinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY,//pinY
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinX,//locPinX
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormLocPinY,//locPinY
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLinePattern,//linePattern
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineWeight,//lineWeight
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillBkgnd,//fillBkgnd
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillForegnd,//fillForegnd
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowFill, (short)VisCellIndices.visFillPattern,//fillPattern
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLock, (short)VisCellIndices.visLockTextEdit, //lockTextEdit
                                  (short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowMisc, 9, //objType
              };

            // Each millimetre value goes through VisioMm and the line weight through VisioPoints,
            // so callers pass plain numbers such as 190 or 0.24.
            Array values = new object[] { VisioHelper.Instance.VisioMm(width),//width
                                  VisioHelper.Instance.VisioMm(height),//height
                                  VisioHelper.Instance.VisioMm(pinX),//pinX
                                  VisioHelper.Instance.VisioMm(pinY),//pinY
                                  VisioHelper.Instance.VisioMm(locPinX),//locPinX
                                  VisioHelper.Instance.VisioMm(locPinY),//locPinY
                                  "GUARD("+linePattern+")",//linePattern
                                  VisioHelper.Instance.VisioPoints(lineWeight),//lineWeight
                                  "GUARD("+fillBkgnd+")", //fillBkgnd
                                  "GUARD("+fillForegnd+")",//fillForegnd
                                  "GUARD("+fillPattern+")",//fillPattern
                                  lockTextEdit,
                                  "8" //objType

               };

            // All cells are written in one SetFormulas call on the single shape.
            shape.SetFormulas(ref fields, ref values, (short)VisGetSetArgs.visSetUniversalSyntax);
        }

        #endregion
    }
}//namespace
