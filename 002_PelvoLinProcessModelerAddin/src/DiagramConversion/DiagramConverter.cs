/*
 * Converts a Visio drawing into a new BPMN drawing that starts as a copy of a template, and
 * manages the mapping table that says which source masters become which BPMN shapes. A conversion
 * runs in a fixed order. Page copies are created first. Every top-level shape of every page is
 * then queued and converted under a progress dialog, and every connection is reglued after that.
 * Finally the z-order, model attributes, markers, layout and the header properties of the first
 * page sheet are refreshed. Two hashtables carry state between these steps, old page to new page
 * and old shape GUID to new shape, so all shapes must be converted before any connection is.
 * Mappings and layout settings are read from and written to an XML file whose version must end in
 * 843.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using VisUnitCodes = Microsoft.Office.Interop.Visio.VisUnitCodes;
using Hyperlink = Microsoft.Office.Interop.Visio.Hyperlink;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
    /// <summary>
    /// Provides functions for converting original MSVisio drawings in a
    /// new ProcessModeler drawings.
    /// </summary>
    public class DiagramConverter
    {
        public const string SWIMLANE_HORIZONTAL_LABEL = "HorizontalLabel";
        public const string SWIMLANE_HORIZONTAL_LABEL_TRUE = "True";
        public const string SWIMLANE_HORIZONTAL_LABEL_FALSE = "False";

        /// <summary>
        /// Wrapper around the new document, created in Convert. It supplies the diagram model, the
        /// updaters and the helpers that ConvertPages, ConvertShape and the connection methods all
        /// use, so none of them may run before Convert has set it.
        /// </summary>
        private InvisibleVisioDocument invisibleVisioDocument;

        /// <summary>
        /// The BPMN document under construction. It is opened as a copy of the template in Convert
        /// and returned to the caller, which saves and closes it.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Document newDoc;

        /// <summary>
        /// Maps each source Page to its new Page. ConvertPages fills it and ConvertShape reads it
        /// to find the page a shape is dropped on. A source page added twice would make
        /// Hashtable.Add throw.
        /// </summary>
        private Hashtable newPagesByOldPage;

        /// <summary>
        /// Maps the GUID of a source shape to the Shape created for it. ConvertShape adds an entry
        /// only for shapes dropped from a BPMN master, and UpdateConnect reads it, which is why
        /// connections are processed after all shapes.
        /// </summary>
        private Hashtable shapeByOldShapeId;

        /// <summary>
        /// Stencil from which ConvertShape fetches the master for a mapped shape type id.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Document invisibleStencil;

        /// <summary>
        /// Passed to both progress dialogs and to the attribute update at the end of Convert.
        /// </summary>
        private bool silent;

        /// <summary>
        /// Master base ids compared with the source connector's master in ConvertConnectControls: a
        /// connection that starts at a shape with either id becomes a sequence flow instead of an
        /// association.
        /// </summary>
        public const string MASTER_UML_ACTIVITY_SIGNALRECEIPT = "{DB487126-E59E-4CD9-BC6C-597BB0C484A5}";
        public const string MASTER_UML_ACTIVITY_SIGNALSEND = "{4A338E30-90B9-4575-8107-6B4F5D8ABC98}";


        /// <summary>
        /// Creates a new diagram converter instance.
        /// </summary>
        public DiagramConverter(bool silent) : this()
        {
            this.silent = silent;
        }

        /// <summary>
        /// Set by LoadMappings even when loading fails, and reset to an empty string by
        /// CreateNewMappings. ReloadMappings and SaveMappings() reuse it.
        /// </summary>
        private String mappingFilename = String.Empty;

        /// <summary>
        /// The entries for converting nonstandard drawing items to standard
        /// shape types, e.g. nonstandard hexagon to gateway.
        /// </summary>
        ArrayList mappingEntries = new ArrayList();

        /// <summary>
        /// The setting whether and how the new diagram is layouted.
        /// </summary>
        LayoutSetting layoutSetting = new LayoutSetting();
       

        /// <summary>
        /// Initializes a new diagram converter instance.
        /// </summary>
        public DiagramConverter()
        {
            // Both lookup tables exist from construction on; the bool constructor chains here
            // first, so the tables are ready whichever constructor is used.
            newPagesByOldPage = new Hashtable();
            shapeByOldShapeId = new Hashtable();
        }
  
        /// <summary>
        /// Converts the selected Visio drawing (*.vsd).
        /// </summary>
        public void ConvertDrawing()
        {
            // Single-file picker; cancelling the dialog ends the command without doing anything.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            // The localized label and the pattern joined by "|" form one filter entry that shows
            // both .vsd and .vdx files.
            openFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.vsdvdx") + "|*.vsd; *.vdx";
            if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            this.ConvertDrawing(openFileDialog.FileName);
        }
 
        /// <summary>
        /// Converts the given Visio document in a ProcessModeler document.
        /// </summary>
        /// <param name="invApp">the invisible visio application</param>
        /// <param name="sourceDocument">the visio document</param>
        public Document Convert(InvisibleApp invApp, Document sourceDocument)
        {
            // open BPMN master drawing
            string templateName = VisioDocumentHelper.GetBPMNVisioTemplateName(); 
            // visOpenCopy opens an untitled copy, so the template file is never written. Macros
            // stay disabled while the copy is processed in the invisible application.
            newDoc = (Document)invApp.Documents.OpenEx(templateName,
                (short)(VisOpenSaveArgs.visOpenCopy | VisOpenSaveArgs.visOpenMacrosDisabled));
            // Loaded into the same invisible application's document collection, so masters dropped
            // later belong to that instance.
            invisibleStencil = VisioDocumentHelper.GetStencil(invApp.Documents, false);

            // Must exist before ConvertPages, which registers every new page through this
            // wrapper's object model updater.
            invisibleVisioDocument = InvisibleVisioDocument.Make(newDoc, false);

            // transfer document settings
            newDoc.PaperSize = sourceDocument.PaperSize;
            // Print and summary settings are copied one to one, so the Name, Author and
            // Documentation attributes below can fall back on the copied Title, Creator and
            // Description.
            newDoc.PrintLandscape = sourceDocument.PrintLandscape;
            newDoc.Title = sourceDocument.Title;
            newDoc.Subject = sourceDocument.Subject;
            newDoc.Creator = sourceDocument.Creator;
            newDoc.Manager = sourceDocument.Manager;
            newDoc.Company = sourceDocument.Company;
            newDoc.Category = sourceDocument.Category;
            newDoc.Keywords = sourceDocument.Keywords;
            newDoc.Description = sourceDocument.Description;
            newDoc.HyperlinkBase = sourceDocument.HyperlinkBase;

            // enhance pages
            ConvertPages(sourceDocument, invisibleVisioDocument);

            // update model attributes
            BPMNAttribute attribute = invisibleVisioDocument.Diagram.GetAttributeByName("CreationDate");
            // Creation and modification dates both get the current time and the version is reset
            // to "1.0", whatever the source drawing carried.
            attribute.SetBasicTypeAttributeValue(DateTime.Now);
            attribute = invisibleVisioDocument.Diagram.GetAttributeByName("ModificationDate");
            attribute.SetBasicTypeAttributeValue(DateTime.Now);
            attribute = invisibleVisioDocument.Diagram.GetAttributeByName("Version");
            attribute.SetBasicTypeAttributeValue("1.0");

            attribute = invisibleVisioDocument.Diagram.GetAttributeByName("Name");
            // An empty or null title falls back to the localized default diagram name, so the Name
            // attribute is always filled.
            if (!string.IsNullOrEmpty(newDoc.Title))
            {
                attribute.SetStringAttributeValue(newDoc.Title);
            }
            else
            {
                attribute.SetStringAttributeValue(CoreResourceHelper.Instance.GetStringValue("pm.interaction.diagramname.default"));
            }
            attribute = invisibleVisioDocument.Diagram.GetAttributeByName("Author");
            // An empty or null Creator falls back to the logged-in user name.
            if (!string.IsNullOrEmpty(newDoc.Creator))
            {
                attribute.SetBasicTypeAttributeValue(newDoc.Creator);
            }
            else
            {
                attribute.SetBasicTypeAttributeValue(VisioDocumentHelper.GetLoggedInUser());
            }

            // Documentation is written only when the source has a description; otherwise the
            // template's value is left untouched.
            if (!string.IsNullOrEmpty(newDoc.Description))
            {
                attribute = invisibleVisioDocument.Diagram.GetAttributeByName("Documentation");
                attribute.SetBasicTypeAttributeValue(newDoc.Description);
            }

            // The step converter gets this instance through its Converter property. The shapes
            // queued below are processed while the progress form is shown.
            StepShapeConverter stepShapeConverter = new StepShapeConverter();
            stepShapeConverter.Converter = this;

            // Visio collections are 1-based, hence 1 to Count inclusive. page.Shapes yields only
            // the top-level shapes of each page.
            for (int i = 1; i <= sourceDocument.Pages.Count; i++)
            {
                Page page = (Page)sourceDocument.Pages[i];
                foreach (Shape shape in page.Shapes)
                {
                    stepShapeConverter.AddShapeToConvert(shape);
                }
            }
           
            // step through shapes and convert them
            ProgressForm progressForm = ProgressHelper.ShowProgress(
                stepShapeConverter, true, false, CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.progress.form.caption"));
            // Cancelling the shape step returns null before any connection is touched.
            // ConvertDrawing treats null as an abort and saves nothing.
            if (progressForm.ShowDialog(silent) == DialogResult.Cancel)
            {
                return null;
            }

            // update the connections AFTER the shape is converted
            StepConnectionUpdater stepConnectionUpdater = new StepConnectionUpdater();
            // Connections can only be rebuilt now, because UpdateConnect finds the new end shapes
            // in shapeByOldShapeId, which is filled during the shape step.
            stepConnectionUpdater.Converter = this;
            foreach (Page page in sourceDocument.Pages)
            {
                foreach (Connect connect in page.Connects)
                {
                    stepConnectionUpdater.AddConnectToUpdate(connect);
                }
            }
            // Same cancel rule as the shape step: a cancelled connection update also yields null.
            progressForm = ProgressHelper.ShowProgress(
                stepConnectionUpdater, true, false, CoreResourceHelper.Instance.GetStringValue("pm.updateconnect.progress.form.caption"));
            if (progressForm.ShowDialog(silent) == DialogResult.Cancel)
            {
                return null;
            }
            // update the order of some 1D shapes at the end, to have always the appropriate
            // order according to the parent object positions
            // that's why we step though the pages, not through the shapes
            foreach (Page page in newDoc.Pages)
            {
                // Each page of the new document is selected before its shapes are, so the
                // selection below applies to that page's window.
                invisibleVisioDocument.VisioDocumentHelper.SelectPage(page, true);
                ArrayList shapesToSelect = new ArrayList();
                foreach (Shape shape in page.Shapes)
                {
                    // Only 1D shapes (connectors) are collected. With two tasks joined by one
                    // flow, the list holds just the flow.
                    if (VisioDocumentHelper.Is1dShape(shape))
                    {
                        shapesToSelect.Add(shape);
                    }
                }
                invisibleVisioDocument.VisioDocumentHelper.SelectShapes(shapesToSelect);
                // Sending all connectors of a page to the back in one selection puts them beneath
                // every 2D shape on that page. Doing this per page, after conversion, gives the
                // same order regardless of the order in which the shapes were converted.
                invisibleVisioDocument.Window.Selection.SendToBack();
            }

            // update the attribute value of the model
            invisibleVisioDocument.ObjectModelUpdater.UpdateAttributesForWholeDiagram(silent);
            // Markers are refreshed for every model element only after the whole-diagram attribute
            // update, so they reflect the final attribute values.
            foreach (BPMNElement element in invisibleVisioDocument.ElementModel.Elements)
            {
                invisibleVisioDocument.BPMNMarkerHelper.UpdateMarkers(element);
            }

            // update the layout of the diagram
            invisibleVisioDocument.VisioDocumentHelper.SelectPage(newDoc.Pages[1], true);
            // The layout covers all PM pages and uses the settings read from the mapping file, or
            // the defaults when the file had no layout element.
            invisibleVisioDocument.VisioDocumentHelper.Layout(invisibleVisioDocument.PMDrawing.PMPages, layoutSetting);

            // update id, version and data string in header
            Shape oldMasterPage = invisibleVisioDocument.VisioDocumentHelper.GetMainPage();
            // The template version is read from the main page shape that the helper returns,
            // stored in the drawing model and written back to the first page sheet together with a
            // fixed id and pmVersion "2.0".
            string oldVersion = VisioDocumentHelper.GetStringCustomProperty(oldMasterPage, "Prop.templateVersion");
            Shape newMasterPageSheet = invisibleVisioDocument.Document.Pages[1].PageSheet;
            invisibleVisioDocument.Diagram.PMDrawing.TemplateVersion = oldVersion;
            ShapeUpdater.UpdateIntCustomProperty(newMasterPageSheet, "Prop.id", 100);
            ShapeUpdater.UpdateCustomProperty(newMasterPageSheet, "Prop.pmVersion", "2.0");
            ShapeUpdater.UpdateCustomProperty(newMasterPageSheet, "Prop.templateVersion", invisibleVisioDocument.Diagram.PMDrawing.TemplateVersion);
            // Prop.data holds the whole diagram serialized to XML and base64-encoded. It is
            // written last, so it captures every change made above.
            ShapeUpdater.UpdateCustomProperty(newMasterPageSheet, "Prop.data", new SimpleXmlOutput().GetXmlDiagramBase64Encoded(invisibleVisioDocument.Diagram, true, false));

            return newDoc;
        }

        /// <summary>
        /// Converts the given Visio drawing to a new BPMN conform diagram.
        /// </summary>
        private void ConvertDrawing(string filename)
        {
            // A path that does not exist ends the call silently, with no message.
            if (!System.IO.File.Exists(filename))
            {
                return;
            }
      
            string actualFilename = filename;
           
            // The source is opened in the visible Visio instance, while the conversion runs in a
            // new invisible application. Interactive mode with no mapping file means the mapping
            // dialog is shown. The resulting filename is discarded.
            this.ConvertDrawing(new InvisibleApp(), VisioApplication.Instance.Documents.Open(actualFilename), null, false);
        }
        
        /// <summary>
        /// Converts the given Visio drawing to a new BPMN conform diagram.
        /// </summary>
        public string ConvertDrawing(Document sourceDocument)
        {
            if (sourceDocument == null)
            {
                return null;
            }

            // Passing a null application makes the next overload create a new invisible one.
            return ConvertDrawing(null, sourceDocument);
        }

        /// <summary>
        /// Converts the given Visio drawing to a new BPMN conform diagram.
        /// </summary>
        public string ConvertDrawing(InvisibleApp app, Document sourceDocument)
        {
            if (sourceDocument == null)
            {
                return null;
            }

            // A missing application is replaced by a new invisible one, so Convert always has one
            // to open the template in.
            if (app == null)
            {
                app = new InvisibleApp();
            }

            // Always interactive, with no mapping file: the default mappings are loaded and the
            // mapping dialog is shown.
            return this.ConvertDrawing(app, sourceDocument, null, false);
        }
        
        
        /// <summary>
        /// Converts the given Visio drawing to a new BPMN conform diagram.
        /// </summary>
        public string ConvertDrawing(InvisibleApp app, Document visioDocument, string mappingFileName, bool batchMode)
        {
            if (visioDocument == null)
                return null;

            // Recalculation in the visible application is deferred for the whole conversion. The
            // finally block resets it on every exit, including the early returns inside the try.
            VisioApplication.Instance.DeferRecalc = 1;

            try
            {
                MappingForm mappingForm;
                // In interactive mode the default mappings are loaded first so the dialog can show
                // and edit them. Cancelling the dialog quits the invisible application and returns
                // null.
                if (!batchMode)
                {
                    LoadMappings();
                    mappingForm = new MappingForm(visioDocument, this);
                    if (mappingForm.ShowDialog() != DialogResult.OK)
                    {
                        // Aborted
                        if (app != null)
                        {
                            app.Quit();
                        }
                        return null;
                    }
                }

                // An explicit mapping file is loaded after the dialog. When that file exists,
                // LoadMappings clears the list first, so whatever the dialog left is replaced.
                // Batch mode without a file uses the default mappings; interactive mode without a
                // file keeps the dialog's state.
                if (mappingFileName != null)
                {
                    LoadMappings(mappingFileName);
                }
                else if (batchMode)
                {
                    LoadMappings();
                }
                // do conversion
                Document newDoc = this.Convert(app, visioDocument);
                // Convert returns null only on a cancelled progress dialog. The invisible
                // application is quit only in interactive mode, because in batch mode it belongs
                // to the caller.
                if (newDoc == null)
                {
                    if (!batchMode)
                    {
                        app.Quit();
                    }
                    return null;
                }

                // Save the document with a unique filename
                string filenameBase = System.IO.Directory.GetCurrentDirectory() +
                    "\\" + System.IO.Path.GetFileNameWithoutExtension(visioDocument.FullName) + "_converted";
                // Unique name in the current working directory, not the source folder. For
                // "Order.vsd" it tries "Order_converted.vsd", then "Order_converted (2).vsd",
                // "(3)" and so on until a name is free.
                int version = 2;
                string filename = filenameBase + ".vsd";
                while (System.IO.File.Exists(filename))
                {
                    filename = filenameBase + " (" + (version++) + ").vsd";
                }
                newDoc.SaveAs(filename);
                newDoc.Close();

                // The new document is saved and closed before its invisible application is quit.
                // Interactive runs then reopen the saved file in the visible Visio.
                if (!batchMode)
                {
                    app.Quit();
                }

                if (!batchMode)
                {
                    // open the new drawing as external document in Visio
                    VisioApplication.Instance.Documents.Open(filename);
                }

                return filename;
            }
            catch (Exception e)
            {
                // Any failure is shown to the user. Quitting the invisible application is
                // attempted, but a failure while quitting is swallowed so that null is still
                // returned.
                ExceptionUtil.Instance.ShowException(e);               
                try
                {
                    if (!batchMode && app != null)
                    {
                        app.Quit();
                    }
                }
                catch
                {
                }
                return null;
            }
            finally
            {
                VisioApplication.Instance.DeferRecalc = 0;
            }
        }
          
        /// <summary>
        /// Converts the pages and the given source documents.
        /// </summary>
        /// <param name="sourceDocument">the document whose pages are converted</param>
        /// <param name="targetDocument">the document that receives the new pages</param>
        private void ConvertPages(Document sourceDocument, VisioDocument targetDocument)
        {
            // first step: create new pages
            for (int i = 1; i < sourceDocument.Pages.Count; i++)
            {
                // Adds one page fewer than the source has. The loop below indexes up to Count, so
                // it relies on the template copy already holding one page. Example: a 3-page
                // source adds 2 pages, giving 3.
                targetDocument.Document.Pages.Add();
            }
            for (int i = 1; i <= sourceDocument.Pages.Count; i++)
            {
                // Pairs new page i with source page i. This pairing is what newPagesByOldPage
                // records for ConvertShape.
                Page newPage = targetDocument.Document.Pages[i];
                Page oldPage = sourceDocument.Pages[i];
                
                // save mapping between old page and new pages
                newPagesByOldPage.Add(oldPage, newPage);
                // set name of page
                newPage.Name = oldPage.Name;
                
                // update size of new page
                short[] cellIndexArray = new short[] {
                    (short) VisSectionIndices.visSectionObject,
				    (short) VisRowIndices.visRowPage,
				    (short) VisCellIndices.visPageWidth,
				    (short) VisSectionIndices.visSectionObject,
				    (short) VisRowIndices.visRowPage,
				    (short) VisCellIndices.visPageHeight
			    };
                // visNoCast reads page width and height in the cells' own units. SetResults then
                // writes them back with the same unit array, so the size is copied without unit
                // conversion.
                object[] valueArray = new object[] {
                    VisUnitCodes.visNoCast
			    };
                object[] resultIndexArray;
                oldPage.PageSheet.GetResults(ref cellIndexArray, 0, ref valueArray, out resultIndexArray);
                newPage.PageSheet.SetResults(
                    ref cellIndexArray, ref valueArray, ref resultIndexArray, 0);

                // Each new page sheet gets Prop.id 101; the first page sheet is given 100 at the
                // end of Convert.
                ShapeUpdater.UpdateIntCustomProperty(newPage.PageSheet, "Prop.id", 101);
                
                
                // create visio layer
                try
                {
                    // Any failure while adding the title block layer is ignored, so the remaining
                    // page setup still runs.
                    newPage.Layers.Add(CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.layer"));
                }
                catch
                {                    
                }

                // The page gets its logical id before it is registered with the object model.
                VisioDocumentHelper.CreateNewLogicalId(newPage.PageSheet);
                targetDocument.ObjectModelUpdater.AddPage(newPage);

                string currentPageName = targetDocument.VisioDocumentHelper.GetNameFromPage(newPage.PageSheet);
                try
                {
                    // The page is renamed to the helper's page name plus " (1)", so "Main" becomes
                    // "Main (1)". If the rename fails, the name copied from the source page stays.
                    newPage.Name = currentPageName + " (" + 1 + ")";
                }
                catch
                {
                }
                
                // The title block is updated before the page's model entry, and both run after the
                // page has been registered.
                targetDocument.SimpleTitleBlock.UpdateTitleBlockForPage(newPage, true);
                targetDocument.ObjectModelUpdater.UpdatePage(newPage);
            }
        }

        /// <summary>
        /// Converts the given shape and creates a new BPMN shape based on the given shape. 
        /// </summary>
        /// <param name="oldShape">the shape to convert</param>
        /// <returns>the new BPMN shape which was created for the given shape</returns>
        public Shape ConvertShape(Shape oldShape)
        {
            // A null shape yields null and converts nothing.
            if (oldShape == null)
            {
                return null;
            }
            Shape newShape = null;
            // The target page comes from the table filled by ConvertPages, so pages must be
            // converted first.
            Page newPage = (Page)newPagesByOldPage[oldShape.ContainingPage];
            bool masterUsed = false;
           
            try
            {
                invisibleVisioDocument.VisioDocumentHelper.SelectPage(newPage, false);
                // The mapping is null when the shape's master has no root entry, and also when the
                // root entry has no entry for this shape.
                MappingEntry mappingEntry = GetMapping(oldShape);

                // for 1d shapes there's no reliable mapping available, so I check this here explicitely
                if (VisioDocumentHelper.Is1dShape(oldShape))
                {
                    // for 1D shapes always use the size of the original shape since shapesheet size differs from pin
                    short[] cellIndexArray = new short[] {
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormPinX,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormPinY,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormWidth,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormHeight
                     };
                    object[] valueArray = new object[] {
                        VisUnitCodes.visMillimeters
                    };
                    object[] resultArray;
                    // A 1D shape's pin, width and height are read in millimetres. They are
                    // restored on the new shape below, because the dropped shape's own size need
                    // not match the original.
                    oldShape.GetResults(ref cellIndexArray, 0, ref valueArray, out resultArray);

                    double x = System.Convert.ToDouble(resultArray[0]);
                    double y = System.Convert.ToDouble(resultArray[1]);
                    double width = System.Convert.ToDouble(resultArray[2]);
                    double height = System.Convert.ToDouble(resultArray[3]);
                    
                    if (mappingEntry != null)
                    {
                        // A mapping whose ShapeTypeId is 0 means the shape is dropped from the
                        // result: null is returned and nothing is created or registered.
                        if (mappingEntry.ShapeTypeId == 0)
                        {
                            return null;
                        }
                        Master master = VisioDocumentHelper.GetMaster(mappingEntry.ShapeTypeId, invisibleStencil);
                        if (master != null)
                        {
                            // Drop expects internal units, so the millimetre coordinates are
                            // converted with ConvertResult first. masterUsed marks the shape for
                            // model registration further down.
                            newShape = newPage.Drop(master, newPage.Application.ConvertResult(x, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber),
                                newPage.Application.ConvertResult(y, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber));
                            masterUsed = true;
                        }
                    }
                    else
                    {
                        // Without a mapping, the source shape itself is dropped as a copy. Its
                        // position is then overwritten by the SetResults below, which writes the
                        // millimetre values.
                        newShape = newPage.Drop(oldShape, x, y);
                    }
                    // A 1D result gets the original pin, width and height. A 2D result gets only
                    // the pin, so it keeps its master's size.
                    if (VisioDocumentHelper.Is1dShape(newShape))
                    {
                        // for 1D shapes always use the size of the original shape since shapesheet size differs from pin
                        cellIndexArray = new short[] {
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormPinX,
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormPinY,
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormWidth,
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormHeight
                        };
                        valueArray = new object[] {
                            VisUnitCodes.visMillimeters
                        };
                        resultArray = new object[] { x, y, width, height };
                        newShape.SetResults(ref cellIndexArray, ref valueArray, ref resultArray, 0);
                    }
                    else
                    {
                        // Only PinX and PinY are listed here, and the single millimetre unit entry
                        // from above is reused.
                        cellIndexArray = new short[] {
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormPinX,
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormPinY,
                        };
                        resultArray = new object[] { x, y };
                        newShape.SetResults(ref cellIndexArray, ref valueArray, ref resultArray, 0);
                    }
                }
                else
                {
                    short[] cellIndexArray = new short[] {
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormPinX,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormPinY,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormLocPinX,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormLocPinY,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormWidth,
                        (short) VisSectionIndices.visSectionObject,
                        (short) VisRowIndices.visRowXFormOut,
                        (short) VisCellIndices.visXFormHeight
                    };
                    object[] valueArray = new object[] {
                        VisUnitCodes.visMillimeters
                    };
                    object[] resultArray;
                    // Six cells are read for a 2D shape: pin, local pin, width and height, all in
                    // millimetres.
                    oldShape.GetResults(ref cellIndexArray, 0, ref valueArray, out resultArray);

                    double pinX = System.Convert.ToDouble(resultArray[0]);
                    double pinY = System.Convert.ToDouble(resultArray[1]);
                    double locPinX = System.Convert.ToDouble(resultArray[2]);
                    double locPinY = System.Convert.ToDouble(resultArray[3]);
                    double width = System.Convert.ToDouble(resultArray[4]);
                    double height = System.Convert.ToDouble(resultArray[5]);

                    // Centre of the shape: pin plus half the size, minus the local pin. Example:
                    // pinX 100, width 40, locPinX 20 gives differenceX 100; with locPinX 0 it
                    // gives 120.
                    double differenceX = (pinX + width / 2) - locPinX;
                    double differenceY = (pinY + height / 2) - locPinY;

                    // The mapped master is dropped at the centre of the original shape. A
                    // ShapeTypeId of 0 again discards the shape.
                    if (mappingEntry != null)
                    {
                        if (mappingEntry.ShapeTypeId == 0)
                        {
                            return null;
                        }
                        Master master = VisioDocumentHelper.GetMaster(mappingEntry.ShapeTypeId, invisibleStencil);
                        if (master != null)
                        {
                            newShape = newPage.Drop(master, newPage.Application.ConvertResult(differenceX, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber),
                                newPage.Application.ConvertResult(differenceY, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber));
                            masterUsed = true;
                        }
                    }
                    else
                    {
                        // An unmapped 2D shape is copied at its centre. All six original cells are
                        // then written back.
                        newShape = newPage.Drop(oldShape, differenceX, differenceY);
                        // visSetBlastGuards lets SetResults overwrite cells protected by GUARD
                        // formulas, so the copy takes the original geometry exactly.
                        newShape.SetResults(ref cellIndexArray, ref valueArray, ref resultArray, (short)VisGetSetArgs.visSetBlastGuards);
                    }

                    int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(newShape);
                    // Pools, lanes and both subprocess types take the source's width and height
                    // rather than their master's default size.
                    if (shapeTypeId == VisioDocumentHelper.ENTRY_POOL_VALUE ||
                        shapeTypeId == VisioDocumentHelper.ENTRY_SWIMLANE_VALUE ||
                        shapeTypeId == VisioDocumentHelper.ENTRY_SUBPROCESS_VALUE ||
                        shapeTypeId == VisioDocumentHelper.ENTRY_COLLAPSED_SUBPROCESS_VALUE)
                    {
                        // stretch new shape to match dimensions of the original shape
                        cellIndexArray = new short[] {
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormWidth,
                            (short) VisSectionIndices.visSectionObject,
                            (short) VisRowIndices.visRowXFormOut,
                            (short) VisCellIndices.visXFormHeight
                        };
                        object[] valueArray2 = new object[] {
                            VisUnitCodes.visMillimeters
                        };
                        object[] resultArray2;
                        // Width and height of the original shape, in millimetres. One of them may
                        // be replaced below.
                        oldShape.GetResults(ref cellIndexArray, 0, ref valueArray2, out resultArray2);
                        bool isStretched = false;
                        // When the source has User.Blength and User.visVersion, Blength replaces
                        // the width. Otherwise, when it has User.BHeight and User.visVersion,
                        // BHeight replaces the height. At most one dimension changes.
                        if (oldShape.get_CellExists("User.Blength", 0) != 0 &&
                            oldShape.get_CellExists("User.visVersion", 0) != 0)
                        {
                            resultArray2[0] = oldShape.get_Cells("User.Blength").get_Result(VisUnitCodes.visMillimeters);
                            isStretched = true;
                        }
                        else if (oldShape.get_CellExists("User.BHeight", 0) != 0 &&
                            oldShape.get_CellExists("User.visVersion", 0) != 0)
                        {
                            resultArray2[1] = oldShape.get_Cells("User.BHeight").get_Result(VisUnitCodes.visMillimeters);
                            isStretched = true;
                        }
                        // With no stretch cells, this simply copies the original size.
                        newShape.SetResults(ref cellIndexArray, ref valueArray2, ref resultArray2, 0);
                        
                        // move to right position
                        if (isStretched)
                        {
                            // The centre is moved by half the size change so the shape keeps its
                            // left and top edges. Example: width 100 and Blength 160 add 30 to
                            // differenceX. The unchanged dimension adds 0, since it still equals
                            // the value read earlier.
                            differenceX += (((double)resultArray2[0]) - width) / 2;
                            differenceY -= (((double)resultArray2[1]) - height) / 2;

                            cellIndexArray = new short[] {
                                (short) VisSectionIndices.visSectionObject,
                                (short) VisRowIndices.visRowXFormOut,
                                (short) VisCellIndices.visXFormPinX,
                                (short) VisSectionIndices.visSectionObject,
                                (short) VisRowIndices.visRowXFormOut,
                                (short) VisCellIndices.visXFormPinY,
                            };
                            object[] valueArray3 = new object[] { differenceX, differenceY };
                            newShape.SetResults(ref cellIndexArray, ref valueArray2, ref valueArray3, 0);
                        }
                    }
                }

                // copy hyperlinks (no copying possible with visDrawingCopyObjectHyperlinks)
                string newText = oldShape.Text;
                // The cleaned text is used only for mapped shapes below. U+FFFC object replacement
                // characters are removed and leading or trailing CR and LF are trimmed.
                if (!oldShape.Text.Equals(String.Empty))
                {
                    // sometimes \r or \n are added to the first and last character
                    newText = newText.Replace(System.Convert.ToChar(0xFFFC).ToString(), "");
                    newText = newText.Trim("\n\r".ToCharArray());
                }
                // Hyperlinks are copied field by field for every converted shape, mapped or not.
                foreach (Hyperlink oldHyperlink in oldShape.Hyperlinks)
                {
                    Hyperlink newHyperlink = newShape.Hyperlinks.Add();
                    newHyperlink.Address = oldHyperlink.Address;
                    newHyperlink.Name = oldHyperlink.Name;
                    newHyperlink.Description = oldHyperlink.Description;
                    newHyperlink.SubAddress = oldHyperlink.SubAddress;
                    newHyperlink.IsDefaultLink = oldHyperlink.IsDefaultLink;
                }

                // update model details
                if (masterUsed) // do not convert non-BPMN elements
                {
                    // Only shapes dropped from a BPMN master get a model element. The element type
                    // is chosen from the new shape's type id and receives the cleaned text as its
                    // Name.
                    BPMNElement element = this.GetElementByShapeId(
                         VisioDocumentHelper.GetShapeTypeId(newShape));
                    element.GetAttributeByName("Name").SetStringAttributeValue(newText);
                    invisibleVisioDocument.ShapeUpdater.UpdateShapeText(newShape, element, newText);
                    invisibleVisioDocument.ObjectModelUpdater.AddShape(newShape, element, false);
                    invisibleVisioDocument.ViolationIconHelper.UpdateViolationShapeIcon(newShape);

                    // The source shape's custom properties are carried over as user-defined
                    // attributes of the new shape.
                    invisibleVisioDocument.ShapeUpdater.CopyCustomPropertiesAsUDAs(oldShape, newShape);
                    
                    // go into label edit mode of every shape to avoid some errors
                    invisibleVisioDocument.ShapeUpdater.SetShapeText(newShape, 
                        newShape.Text.Replace(System.Convert.ToChar(0xFFFC).ToString(), "").Trim("\n\r".ToCharArray()));

                    // visGetOrMakeGUID gives the new shape a GUID if it has none, so the PM shape
                    // lookup has a stable key.
                    PMShape pmShape = invisibleVisioDocument.PMDrawing.GetPMShapeByShapeId(newShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));

                    // Values from the mapping entry are applied only after the shape is
                    // registered, because they go through the PM shape's element.
                    UpdateAttributeValueOfElement(pmShape, mappingEntry);
                    invisibleVisioDocument.ObjectModelUpdater.UpdatePosition(pmShape);
                    // Keyed by the source shape's GUID, which is also created if missing. Unmapped
                    // copies and discarded shapes are never stored, so UpdateConnect finds no end
                    // shape for them.
                    shapeByOldShapeId.Add(oldShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID), newShape);
                }
            }
            catch (Exception exc)
            {
                // Errors are only logged. The shape built so far, or null, is still returned.
                PMLogger.Instance.ErrorLog(exc);
            }
            return newShape;
        }

        /// <summary>
        /// Creates a fresh BPMN element for a shape type id, choosing its kind with the switch
        /// below. Id 6 gives an expanded and id 5 a collapsed subprocess. Id 7 gives an exclusive
        /// gateway whose marker follows the preferences. Id 14 gives a pool with a new process. Any
        /// id not listed returns null.
        /// </summary>
        private BPMNElement GetElementByShapeId(int shapeTypeId)
        {
            BPMNElement newElement = null;
            switch (shapeTypeId)
            {
                case 1:
                    newElement = BPMNElementFactory.GetInstance().CreateStartEvent();
                    break;
                case 3:
                    newElement = BPMNElementFactory.GetInstance().CreateEndEvent();
                    break;
                case 2:
                    newElement = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
                    break;
                case 4:
                    newElement = BPMNElementFactory.GetInstance().CreateTask();
                    break;
                case 6:
                    newElement = BPMNElementFactory.GetInstance().CreateSubProcess();
                    ((BPMNSubProcess)newElement).IsExpanded = true;
                    break;
                case 5:
                    newElement = BPMNElementFactory.GetInstance().CreateSubProcess();
                    ((BPMNSubProcess)newElement).IsCollapsed = true;
                    break;
                case 7:
                    newElement = BPMNElementFactory.GetInstance().CreateExclusiveGateway();
                    newElement.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(
                        Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));
                    break;
                
                case 14:
                    newElement = BPMNElementFactory.GetInstance().CreatePool();
                    BPMNProcess process = BPMNElementFactory.GetInstance().CreateProcess();
                    ((BPMNPool)newElement).SetProcess(process);
                    break;
                case 15:
                    newElement = BPMNElementFactory.GetInstance().CreateLane();
                    break;
                case 12:
                    newElement = BPMNElementFactory.GetInstance().CreateDataObject();
                    break;
                case 10:
                    newElement = BPMNElementFactory.GetInstance().CreateTextAnnotation();
                    break;
                case 13:
                    newElement = BPMNElementFactory.GetInstance().CreateGroup();
                    break;
                case 8:
                    newElement = BPMNElementFactory.GetInstance().CreateSequenceFlow();
                    break;
                case 9:
                    newElement = BPMNElementFactory.GetInstance().CreateMessageFlow();
                    break;
                case 11:
                    newElement = BPMNElementFactory.GetInstance().CreateAssociation();
                    break;                
                default:
                    newElement = null;
                    break;
            }
            return newElement;
        }

        /// <summary>
        /// Updates the connections between shapes.
        /// </summary>
        /// <param name="connect">the connections to update</param>
        public void UpdateConnect(Connect connect)
        {
            // The source end of the old connection is looked up by the GUID of its sheet in the
            // table filled by ConvertShape. The indexer returns null when the GUID is absent.
            Shape newFromShape = (Shape)shapeByOldShapeId[connect.FromSheet.get_UniqueID(
                (short)VisUniqueIDArgs.visGetOrMakeGUID)];
            if (newFromShape == null)
            {
                // If the sheet itself was not converted, its containing shape is tried instead,
                // for example when the glue point belongs to a sub-shape of a converted group.
                newFromShape = (Shape)shapeByOldShapeId[
                    connect.FromSheet.ContainingShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID)];
            }
            Shape newToShape = (Shape)shapeByOldShapeId[connect.ToSheet.get_UniqueID(
                (short)VisUniqueIDArgs.visGetOrMakeGUID)];
            if (newToShape == null)
            {
                newToShape = (Shape)shapeByOldShapeId[
                    connect.ToSheet.ContainingShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID)];
            }

            // Either end may still be null here; ConvertConnect then does nothing.
            ConvertConnect(newFromShape, newToShape, connect);
        }

        /// <summary>
        /// Updates the connection of the given connection between fromSheet and toSheet based on the cnnection
        /// of the old connection.
        /// </summary>
        private void ConvertConnect(Shape fromSheet, Shape toSheet, Connect oldConnect)
        {
            // Nothing is connected unless both ends were converted.
            if (fromSheet == null || toSheet == null)
            {
                return;
            }

            // ensure that the correct page is selected, otherwise, it may happen that the position of our starting event
            // is not updated correctly
            invisibleVisioDocument.VisioDocumentHelper.SelectPage(fromSheet.ContainingPage, false);

            // Two 2D ends get a new connector. A 1D start on a 2D end is reglued. Every other
            // combination is skipped.
            bool isFrom1dShape = VisioDocumentHelper.Is1dShape(fromSheet);
            bool isTo1dShape = VisioDocumentHelper.Is1dShape(toSheet);

            // don't allow connection between connectors (1D Shapes)
            if (!isFrom1dShape && !isTo1dShape)
            {
                ConvertConnectControls(fromSheet, toSheet, oldConnect);
            }
            else if(isFrom1dShape && !isTo1dShape)
            {

                // By default the connector cell glues to the same cell name it used on the source
                // target.
                String newCellName1 = oldConnect.FromCell.Name;
                String newCellName2 = oldConnect.ToCell.Name;

                // The target's PM shape decides the glue point. A flow object gets a fixed
                // connection point, any other PM shape gets PinX (glue to the whole shape), and a
                // missing PM shape keeps the old cell name.
                PMShape2D pmShape2D = (PMShape2D)invisibleVisioDocument.PMDrawing.
                    GetPMShapeByShapeId(toSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
                if (pmShape2D != null && pmShape2D.Element is BPMNFlowObject)
                {
                    // only fixed connection points are used if a 1d shape connects a flow object
                    bool isSource = oldConnect.FromPart == BPMNConnection.CONNECTION_SOURCE;

                    // calculate direction from flow object to the object it is connected to
                    short[] cellIndexArray = new short[] {
                    (short) VisSectionIndices.visSectionObject,
                    (short) VisRowIndices.visRowXFormOut,
                    (short) VisCellIndices.visXFormPinX,
                    (short) VisSectionIndices.visSectionObject,
                    (short) VisRowIndices.visRowXFormOut,
                    (short) VisCellIndices.visXFormLocPinX,
                    (short) VisSectionIndices.visSectionObject,
                    (short) VisRowIndices.visRowXFormOut,
                    (short) VisCellIndices.visXFormPinY,
                    (short) VisSectionIndices.visSectionObject,
                    (short) VisRowIndices.visRowXFormOut,
                    (short) VisCellIndices.visXFormLocPinY
                };
                    object[] valueArray = new object[] {
                    VisUnitCodes.visMillimeters
                };
                    object[] resultArray;
                    // The connector's own pin and local pin give a signed offset on each axis.
                    fromSheet.GetResults(ref cellIndexArray, 0, ref valueArray, out resultArray);
                    double pinX = System.Convert.ToDouble(resultArray[0]);
                    double locPinX = System.Convert.ToDouble(resultArray[1]);
                    double pinY = System.Convert.ToDouble(resultArray[2]);
                    double locPinY = System.Convert.ToDouble(resultArray[3]);

                    double horizontalDifference = pinX - locPinX;
                    double verticalDifference = pinY - locPinY;

                    int position = 1;
                    // The larger offset decides the axis, and whether the connector end is the
                    // source flips the side. Example: horizontal -5, vertical 2 and isSource true
                    // give position 2, i.e. "Connections.X2". Horizontal +5 with isSource true
                    // gives 1.
                    if (Math.Abs(horizontalDifference) > Math.Abs(verticalDifference))
                    {
                        // horizontal movement is important
                        if ((horizontalDifference <= 0 && isSource != false) ||
                            (horizontalDifference > 0 && isSource == false))
                        {
                            position = 2;
                        }
                        else
                        {
                            position = 1;
                        }
                    }
                    else
                    {
                        // vertical movement is important
                        if ((verticalDifference <= 0 && isSource != false) ||
                            (verticalDifference > 0 && isSource == false))
                        {
                            position = 3;
                        }
                        else
                        {
                            position = 4;
                        }
                    }

                    
                    // Gateways number their points differently: positions 1, 2, 3 and 4 become 4,
                    // 3, 1 and 2. Example: position 2 on a gateway glues to "Connections.X3".
                    if (pmShape2D.Element is BPMNGateway)
                    {
                        if (position == 1)
                        {
                            position = 4;
                        } else if (position == 2)
                        {
                            position = 3;
                        } else if (position == 3)
                        {
                            position = 1;
                        }
                        else if (position == 4)
                        {
                            position = 2;
                        }
                    }

                    // use fixed connection point
                    newCellName2 = "Connections.X" + position;
                }
                else if (pmShape2D != null)
                {
                    // use pin as fix connection point
                    newCellName2 = "PinX";
                }

                Cell oldCell = fromSheet.get_Cells(newCellName1);
                Cell newCell = toSheet.get_Cells(newCellName2);
                try
                {
                    // A glue failure is ignored; the model updates below still run.
                    oldCell.GlueTo(newCell);
                }
                catch
                {
                    // if shape is unsupported
                }

                // After gluing, the connector's position and the target's connections are
                // refreshed in the model so both reflect the new glue.
                PMShape1D pmShape = (PMShape1D)invisibleVisioDocument.PMDrawing.
                    GetPMShapeByShapeId(fromSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
                if (pmShape != null)
                {
                    invisibleVisioDocument.ObjectModelUpdater.UpdatePosition(pmShape);   
                }
                if (pmShape2D != null)
                {
                    invisibleVisioDocument.ObjectModelUpdater.UpdateConnections(pmShape2D);                    
                }
            }
        }

        /// <summary>
        /// This method is used to connect control points of 1.0 diagrams.
        /// </summary>
        /// <param name="fromSheet">from shape</param>
        /// <param name="toSheet">to shape</param>
        /// <param name="oldConnect">the connection to convert</param>
        private void ConvertConnectControls(Shape fromSheet, Shape toSheet, Connect oldConnect)
        {
            // if the source is a "Subscription to Event" shape, it's controlled by the sequence flow
            Master newMaster;
            // Connections from signal receipt or send shapes become sequence flows; all others
            // become associations. If the master cannot be found, nothing is drawn.
            if (((Master)oldConnect.FromSheet.Master).BaseID == MASTER_UML_ACTIVITY_SIGNALRECEIPT
                || ((Master)oldConnect.FromSheet.Master).BaseID == MASTER_UML_ACTIVITY_SIGNALSEND)
            {
                newMaster = VisioDocumentHelper.GetMaster(VisioDocumentHelper.ENTRY_SEQUENCE_VALUE);
            }
            else
            {
                newMaster = VisioDocumentHelper.GetMaster(VisioDocumentHelper.ENTRY_ASSOCIATION_VALUE);
            }
            if (newMaster == null)
                return;

            // Dropped at the origin; gluing both ends below moves the connector into place.
            Shape newConnection = fromSheet.ContainingPage.Drop(newMaster, 0, 0);

            // source of new connection always refers to the FromShape
            Cell newCell1 = newConnection.get_Cells("BeginX");
            Cell newCell2;
            // destination of new connection always refers to the ToShape
            Cell newCell3 = newConnection.get_Cells("EndX");
            Cell newCell4;

            if (((Master)oldConnect.FromSheet.Master).BaseID == MASTER_UML_ACTIVITY_SIGNALRECEIPT
                || ((Master)oldConnect.FromSheet.Master).BaseID == MASTER_UML_ACTIVITY_SIGNALSEND)
            {
                // For signal shapes, a connection from Controls.Row_1 is reversed: the new flow
                // starts at the target shape and ends at the source shape. Every other case runs
                // from fromSheet to toSheet, with both ends glued to PinX.
                if (oldConnect.FromCell.Name == "Controls.Row_1")
                {
                    newCell2 = toSheet.get_Cells("PinX");
                    newCell4 = fromSheet.get_Cells("PinX");
                }
                else
                {
                    newCell2 = fromSheet.get_Cells("PinX");
                    newCell4 = toSheet.get_Cells("PinX");
                }
            }
            else
            {
                newCell2 = fromSheet.get_Cells("PinX");
                newCell4 = toSheet.get_Cells("PinX");
            }

            try
            {
                // Each end is glued on its own, so a failure on one end still lets the other end
                // glue.
                newCell1.GlueTo(newCell2);
            }
            catch
            {
                // if shape is unsupported
            }

            try
            {
                newCell3.GlueTo(newCell4);
            } catch
            {
                // if shape is unsupported
            }

            // Both end shapes get their model connections refreshed; an end without a PM shape is
            // skipped.
            PMShape2D pmShape = (PMShape2D)invisibleVisioDocument.PMDrawing.
                    GetPMShapeByShapeId(toSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            if (pmShape != null)
            {
                invisibleVisioDocument.ObjectModelUpdater.UpdateConnections(pmShape);
            }

            pmShape = (PMShape2D)invisibleVisioDocument.PMDrawing.
                    GetPMShapeByShapeId(fromSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
            if (pmShape != null)
            {
                invisibleVisioDocument.ObjectModelUpdater.UpdateConnections(pmShape);
            }
        }

        /// <summary>
        /// Updates the values of the attribute values of the model element of the current pmshape. It uses the mapping entry to determine
        /// the custom properties contained in the original drawing and uses the values to update the model.
        /// </summary>
        /// <param name="pmShape">pm shape to update</param>
        /// <param name="mappingEntry">mapping entry of the original shape</param>
        private void UpdateAttributeValueOfElement(PMShape pmShape, MappingEntry mappingEntry)
        {
            // Nothing is copied without a PM shape or without a mapping entry, for example for
            // unmapped source shapes.
            if (pmShape == null || mappingEntry == null)
            {
                return;
            }
            
            // Flow objects take every mapped custom property. Swimlanes handle only the case of
            // exactly one property. Everything else is left unchanged.
            if (pmShape.Element is BPMNFlowObject && mappingEntry.CustomProperties.Count >= 1)
            {
                BPMNAttribute attribute;
                foreach(DictionaryEntry dictEntry in mappingEntry.CustomProperties)
                {
                    // EventDetailType on an event sets its event type rather than an attribute.
                    // Other keys set the attribute with the same name, and keys with no matching
                    // attribute are ignored.
                    if (pmShape.Element is BPMNEvent && (string)dictEntry.Key == "EventDetailType")
                    {
                        ((BPMNEvent)pmShape.Element).SetEventType((string)dictEntry.Value);
                    }
                    else
                    {
                        attribute = pmShape.Element.GetAttributeByName((string)dictEntry.Key);
                        if (attribute != null)
                        {
                            attribute.SetStringAttributeValue((string)dictEntry.Value);
                            // Setting LoopType to MultiInstance on an activity also sets
                            // MI_Ordering to Parallel.
                            if (pmShape.Element is BPMNActivity &&
                                attribute.Name == "LoopType" && (string)dictEntry.Value == "MultiInstance")
                            {
                                ((BPMNActivity)pmShape.Element).GetAttributeByName("MI_Ordering").SetStringAttributeValue("Parallel");
                            }
                        }
                    }
                }                
            }
            else if (pmShape.Element is BPMNSwimlane && mappingEntry.CustomProperties.Count == 1)
            {
                foreach(DictionaryEntry dictEntry in mappingEntry.CustomProperties)
                {
                    // The single property value is parsed as a boolean and stored as 1 or 0 in
                    // Prop.horizontalDescription. The lane's description is then redrawn to match.
                    ShapeUpdater.UpdateIntCustomProperty((Shape)pmShape.Shape, "Prop.horizontalDescription", System.Convert.ToBoolean(dictEntry.Value) ? 1 : 0);
                    invisibleVisioDocument.ObjectModelUpdater.ChangeDescriptionOfSwimlane((Shape)pmShape.Shape);
                }
            }
        }
                
        /**
         * Functions for managing mappings.
         */

        /// <summary>
        /// Returns the actual mapping file name.
        /// Is null if new mappings were created.
        /// </summary>
        /// <returns>actual mapping file name</returns>
        public String GetActualMappingFileName()
        {
            // Holds an empty string after CreateNewMappings, and the last path passed to
            // LoadMappings otherwise.
            return mappingFilename;
        }

        /// <summary>
        /// Create new mappings without mapping file name.
        /// </summary>
        public void CreateNewMappings()
        {
            // Afterwards SaveMappings() uses an empty file name until mappings are loaded again.
            mappingFilename = String.Empty;
            ClearMappings();
        }

        /// <summary>
        /// Reloads mappings from actual filename.
        /// </summary>
        public void ReloadMappings()
        {
            // Clears and re-reads the list from the last loaded file. Unsaved edits are lost.
            LoadMappings(mappingFilename);
        }

        /// <summary>
        /// Loads mappings from default location.
        /// </summary>
        public void LoadMappings()
        {
            // The default file lives at Templates\Mappings\default.mdx under the path Preferences
            // resolves.
            LoadMappings(Preferences.Instance.GetFilePath("Templates\\Mappings\\default.mdx"));
        }

        /// <summary>
        /// Loads the mappings from the given XML file.
        /// </summary>
        /// <param name="filename">the mapping file</param>
        public void LoadMappings(String filename)
        {
            try
            {
                // A missing file shows an error and returns before anything is cleared, so the
                // current mappings and file name stay as they were.
                if (!System.IO.File.Exists(filename))
                {
                    MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.notfound").Replace("{0}", filename),
                        CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.title"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // Cleared before parsing. A failed version check therefore leaves an empty list
                // while mappingFilename keeps its previous value.
                ClearMappings();
                doc.Load(filename);
                if (!CheckVersion(doc, filename))
                {
                    return;
                }
                // The first layout element updates the existing settings. Without one, the
                // settings are reset to a new default LayoutSetting.
                if (doc.GetElementsByTagName("layout").Count > 0 &&
                    doc.GetElementsByTagName("layout")[0] is System.Xml.XmlElement)
                {
                    layoutSetting.FromXml((System.Xml.XmlElement)doc.GetElementsByTagName("layout")[0]);
                }
                else
                {
                    layoutSetting = new LayoutSetting();
                }

                MappingRootEntry mappingEntry;
                // Every mappingentry element becomes a root entry. AddMapping skips entries
                // already contained.
                foreach (System.Xml.XmlNode node in doc.GetElementsByTagName("mappingentry"))
                {
                    mappingEntry = MappingRootEntry.CreateFromXml(node);
                    AddMapping(mappingEntry);
                }
            }
            catch (Exception exc)
            {
                // On a parse error the entries added so far remain. Execution then falls through
                // to the assignment below, so the file name is still recorded.
                PMLogger.Instance.ErrorLog(exc);

                MessageBox.Show(
                    CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.unknown").Replace("{0}", filename),
                    CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            mappingFilename = filename;
        }

        /// <summary>
        /// The entries with the mappings for 1 master to n nonstandard shapes.
        /// </summary>
        /// <returns>ICollection of mapping entries</returns>
        public ICollection MappingEntries
        {
            get
            {
                // Returns the live list, not a copy.
                return mappingEntries;
            }
        }

        /// <summary>
        /// Checks compatibility from drawing version of mappings and current version.
        /// </summary>
        private bool CheckVersion(System.Xml.XmlDocument xmldDocument, string filename)
        {
            try
            {
                // A missing mappings element or version attribute throws here and is reported as
                // an unknown load error.
                System.Xml.XmlNodeList nodeList = xmldDocument.GetElementsByTagName("mappings");
                System.Xml.XmlNode node = nodeList[0];
                string fileVersion = node.Attributes["version"].Value;

                // Only the part after the last dot counts. Example: "2.2.843" gives 843.
                int lastVersionNumber = System.Convert.ToInt32(fileVersion.Substring(fileVersion.LastIndexOf(".") + 1));
                
                // The check requires exactly 843, the value that SaveMappings writes. Example:
                // "2.2.900" is rejected as newer and "2.2.800" as older.
                if (lastVersionNumber > 843)
                {
                    MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.version.newer"),
                        CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.title"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                if (lastVersionNumber < 843)
                {
                    MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.version.older"),
                        CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.title"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch
            {
                // Any parse failure, including a non-numeric last part, shows the unknown-error
                // message and rejects the file.
                MessageBox.Show(
                    CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.unknown").Replace("{0}", filename),
                    CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.load.error.title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The actual mappings to the default file name.
        /// </summary>
        public void SaveMappings()
        {
            SaveMappings(mappingFilename);
        }

        /// <summary>
        /// The actual mappings to the default file.
        /// </summary>
        public void SaveMappingsToDefault()
        {
            SaveMappings(Preferences.Instance.GetFilePath(
                "Templates\\Mappings\\default.mdx"));
        }

        /// <summary>
        /// Save the current mapping to the given filename.
        /// </summary>
        public void SaveMappings(String filename)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                // The root carries the same version string that CheckVersion accepts, so saved
                // files load again.
                System.Xml.XmlElement mappings = doc.CreateElement("mappings");
                // Layout settings are written before the mapping entries, in the list's order.
                mappings.SetAttribute("version", "2.2.843");
                doc.AppendChild(mappings);
                // save layout settings
                mappings.AppendChild(layoutSetting.ToXml(doc));
                foreach (MappingRootEntry mappingEntry in mappingEntries)
                {
                    mappings.AppendChild(mappingEntry.ToXml(doc));
                }
                // The path is resolved through Preferences before saving.
                doc.Save(Preferences.Instance.GetFilePath(filename, true));
            }
            catch (Exception exc)
            {
                // Save errors are only logged; the user sees no message.
                PMLogger.Instance.ErrorLog(exc);
            }
        }

        /// <summary>
        /// Returns the stored mapping for the master's base id. If there is none and the master's
        /// first shape is 1D, a new root entry mapping to an association is created. That entry is
        /// not added to the list.
        /// </summary>
        private MappingRootEntry CreateMappingFor1dShape(Master master)
        {
            MappingRootEntry rootEntry = GetMapping(master.BaseID);
            if (rootEntry == null && VisioDocumentHelper.Is1dShape(master.Shapes.get_Item(1)))
            {
                // 1d shapecheck
                rootEntry = new MappingRootEntry(master, VisioDocumentHelper.ENTRY_ASSOCIATION_VALUE);
            }
            return rootEntry;
        }

        /// <summary>
        /// Maps one shape through its master's root entry, which picks the entry for this shape.
        /// Returns null when the master has no root entry.
        /// </summary>
        private MappingEntry GetMapping(Shape shape)
        {
            MappingRootEntry root = GetMapping(shape.Master);
            if (root != null)
            {
                return root.GetMapping(shape);
            }
            return null;
        }

        /**
         * Returns the mapping entry for the master with the given base id.
         */
        public MappingRootEntry GetMapping(String baseId)
        {
            // The first entry with a matching base id wins. A clone is returned, so changing the
            // result does not change the stored list.
            foreach (MappingRootEntry mapping in mappingEntries)
            {
                if (mapping.MasterBaseId.Equals(baseId))
                {
                    return (MappingRootEntry)mapping.Clone();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the mapping entry for the given master.
        /// </summary>
        public MappingRootEntry GetMapping(Master master)
        {
            // A shape without a master passes null here and gets no mapping.
            if (master == null)
            {
                return null;
            }
            MappingRootEntry rootEntry = GetMapping(master.BaseID);
            // Unmapped 1D masters fall back to an association mapping, so connectors convert even
            // when the file lists no entry for them.
            if (rootEntry == null && VisioDocumentHelper.Is1dShape(master.Shapes.get_Item(1)))
            {
                // 1d shapecheck
                rootEntry = CreateMappingFor1dShape(master);
            }
            return rootEntry;
        }

        /**
         * Add the given mapping entry if it is not contained yet.
         */
        public void AddMapping(MappingRootEntry mappingEntry)
        {
            // Contains relies on the entries' Equals. The list stores a clone, so the caller's
            // object can change afterwards without affecting it.
            if (mappingEntry != null && !mappingEntries.Contains(mappingEntry))
            {
                mappingEntries.Add(mappingEntry.Clone());
            }
        }

        /// <summary>
        /// Remove the mapping of the master with the given base id.
        /// </summary>
        private void RemoveMapping(String baseId)
        {
            // Matches by base id, because GetMapping hands out clones and not the stored objects.
            foreach (MappingRootEntry mapping in mappingEntries)
            {
                if (mapping.MasterBaseId.Equals(baseId))
                {
                    mappingEntries.Remove(mapping);
                    // The break is required: removing from an ArrayList inside foreach makes the
                    // next enumeration step throw InvalidOperationException.
                    break;
                }
            }
        }

        /// <summary>
        /// Set the mapping entry for the given master, if the entry is an empty root entry it will be removed.
        /// </summary>
        public bool UpdateMapping(MappingRootEntry mappingEntry)
        {
            // The current entry is a clone, compared by value.
            MappingRootEntry currentEntry = GetMapping(mappingEntry.MasterBaseId);

            // do not change anything if entries are equal or if new mapping is empty and there was no mapping before
            if (currentEntry != null && currentEntry.Equals(mappingEntry))
            {
                // Returns false when nothing changes: the entry is equal to the stored one, or an
                // empty entry is given for a master that had no mapping.
                return false;
            }
            if (currentEntry == null && mappingEntry.IsEmptyRootEntry)
            {
                return false;
            }

            // current mapping will be changed, so first remove the entry
            if (currentEntry != null)
            {
                // The old entry is removed first, so the master ends up with at most one root
                // entry.
                RemoveMapping(currentEntry.MasterBaseId);
            }
            // only add to list if the mapping is not empty           
            if (!mappingEntry.IsEmptyRootEntry)
            {
                // An empty entry is not stored again, so passing an empty root entry deletes the
                // mapping.
                AddMapping(mappingEntry);
            }

            // True means the list was changed.
            return true;
        }

        /// <summary>
        /// Remove all mappings.
        /// </summary>
        public void ClearMappings()
        {
            // Leaves the layout settings and mappingFilename unchanged.
            mappingEntries.Clear();
        }

        /// <summary>
        /// The same settings object that LoadMappings fills, SaveMappings writes and Convert passes
        /// to the layout step. Setting it replaces that object.
        /// </summary>
        public LayoutSetting LayoutSetting
        {
            get { return layoutSetting; }
            set { layoutSetting = value; }
        }
    }
}
