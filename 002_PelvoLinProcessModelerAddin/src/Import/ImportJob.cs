/*
 * Creates a new Visio drawing from a BPMN diagram in an invisible Visio instance, saves it under
 * the given file name and, outside batch mode, opens that file in the user's Visio. RunJob opens a
 * copy of the BPMN template and loads the stencil into a field before Import reads it for default
 * shape sizes and shape creation. Import lays out pages if the diagram has none, runs the page,
 * shape and element-update steps in their own progress forms, and stores the diagram data on the
 * first page's page sheet. A user cancel at any step is raised as an exception. RunJob's catch
 * marks the job as failed and clears the file name, and its finally closes the document and quits
 * the invisible Visio.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO.Compression;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.BPMNSpecification;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.OfficeInterface;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.WebServices;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using Microsoft.Office.Interop.Visio;
using InvisibleAppClass=Microsoft.Office.Interop.Visio.InvisibleAppClass;

namespace PelvoLin.ProcessModeler.Addin.Import
{
	public class ImportJob : IProgressJob
	{
	    /// <summary>
	    /// Filled by RunJob before Import runs; AddShapeDefaultSize and ImportPageShapes read it,
	    /// so calling them earlier leaves it null.
	    /// </summary>
	    private Document stencil;

        private readonly BPMNDiagram bpmnDiagram;
        private readonly DiagramImplementations diagramImplementations;
        private string diagramVisioFileName;
        private readonly bool batchMode = false;
        private readonly IGraphicsHints graphicsHints;

        private InvisibleAppClass visApp = null;
        private bool successful = true;

        public ImportJob(BPMNDiagram bpmnDiagram, DiagramImplementations diagramImplementations, string diagramVisioFileName, bool batchMode, IGraphicsHints graphicsHints)
        {
            this.bpmnDiagram = bpmnDiagram;
            this.diagramImplementations = diagramImplementations;
            this.diagramVisioFileName = diagramVisioFileName;
            this.batchMode = batchMode;
            this.graphicsHints = graphicsHints;
        }

        #region IProgressJob Members

        /// <summary>
        /// Returns at once for a null diagram, without starting Visio. Otherwise every stage is
        /// followed by a cancel check that throws, so a cancel skips the remaining work and ends in
        /// the catch block.
        /// </summary>
        public void RunJob(AdvancedProgessForm progress)
        {
            progress.SetProgress();

            if (bpmnDiagram == null)
            {
                return;
            }

            Document visioDocument = null;

            try
            {
                visApp = new InvisibleAppClass();

                progress.SetProgress();

                // 3. Create Visio Diagram...
                if (progress.UserCanceled)
                {
                    throw new System.Exception(progress.CancelText);
                }

                String bPPrimitivesTemplateName = VisioDocumentHelper.GetBPMNVisioTemplateName();
                // Opening with visOpenCopy works on a copy, so the template file itself is not
                // changed, and visOpenMacrosDisabled keeps its macros from running.
                visioDocument = visApp.Documents.OpenEx(bPPrimitivesTemplateName, (short)(VisOpenSaveArgs.visOpenCopy | VisOpenSaveArgs.visOpenMacrosDisabled));

                if (progress.UserCanceled)
                {
                    throw new Exception(progress.CancelText);
                }

                // Must be loaded before Import, whose shape size registry and shape import both
                // use the stencil field.
                stencil = VisioDocumentHelper.GetStencil(visApp.Documents);

                if (progress.UserCanceled)
                {
                    throw new Exception(progress.CancelText);
                }
                
                Import(InvisibleVisioDocument.Make(visioDocument, bpmnDiagram, diagramImplementations), graphicsHints, progress);
                progress.SetInfo(string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.visio.save.document"), diagramVisioFileName), CoreResourceHelper.Instance.GetStringValue("pm.import"));

                if (progress.UserCanceled)
                {
                    throw new System.Exception(progress.CancelText);
                }

                visioDocument.SaveAsEx(diagramVisioFileName, (short)VisOpenSaveArgs.visSaveAsWS);

                if (progress.UserCanceled)
                {
                    throw new System.Exception(progress.CancelText);
                }

                progress.SetInfo(string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.visio.save.document"), diagramVisioFileName), CoreResourceHelper.Instance.GetStringValue("pm.import"));
            }
            catch (System.Exception ex)
            {
                // Clearing the file name is what stops the open after the finally block, so a
                // failed or cancelled import never opens a half-built drawing.
                diagramVisioFileName = null;

                successful = false;

                progress.SetOnHold(); 
                
                ExceptionUtil.Instance.ShowException(ex);

                ((Form) progress).Close();
            }
            finally
            {
                if (visioDocument != null)
                {
                    // Marking the document as saved lets Close discard it without a save prompt,
                    // which matters because the Visio instance is invisible.
                    visioDocument.Saved = true;
                    visioDocument.Close();
                }

                if (visApp != null)
                {
                    visApp.Quit();
                }
            }

            // Reached after both success and failure; only a run with a file name left and no
            // batch mode opens the saved file in the visible Visio.
            if (!batchMode && diagramVisioFileName != null)
            {
                VisioApplication.Instance.Documents.Open(diagramVisioFileName);
            }
        }

        private void Import(VisioDocument visioDocument, IGraphicsHints grHints, AdvancedProgessForm progress)
        {

            // Only a diagram with no drawing pages gets a new layout; a diagram that already
            // carries pages is imported with its own geometry.
            if (visioDocument.Diagram.PMDrawing.PMPages.Count == 0)
            {
                if (progress.UserCanceled)
                {
                    throw new Exception(progress.CancelText);
                }

                // Page 1 of the new document, the first page of the template copy, gives the
                // default page width and height, both read in millimetres.
                SizeF defaultPageSize = new SizeF(Convert.ToSingle(visioDocument.Document.Pages[1].PageSheet.CellsSRC[(short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowPage, (short)VisCellIndices.visPageWidth].get_Result(VisUnitCodes.visMillimeters)), Convert.ToSingle(visioDocument.Document.Pages[1].PageSheet.CellsSRC[(short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowPage, (short)VisCellIndices.visPageHeight].get_Result(VisUnitCodes.visMillimeters)));

                PMDrawingCreator pmDrawingCreator = new PMDrawingCreator(visioDocument.Diagram, CreateShapeSizeRegistry(), defaultPageSize, grHints);
                pmDrawingCreator.CreatePMDrawing();
            }

            // Pages have to exist before the shape loop below, which imports the shapes of each
            // drawing page through a separate dialog per page.
            ImportPages(visioDocument, progress);

            if (progress.UserCanceled)
            {
                throw new Exception(progress.CancelText);
            }

            foreach (PMPage shapePage in visioDocument.Diagram.PMDrawing.PMPages)
            {
                ImportPageShapes(visioDocument, shapePage);

                if (progress.UserCanceled)
                {
                    throw new Exception(progress.CancelText);
                }
            }

            UpdateElements(visioDocument, progress);

            if (progress.UserCanceled)
            {
                throw new Exception(progress.CancelText);
            }

            // The first page's page sheet holds the diagram's id, a fixed "2.0" version, the
            // template version, the Base64-encoded diagram XML and, when present, the
            // implementations, so the saved file carries its model data.
            Shape hidden = visioDocument.Document.Pages[1].PageSheet;

            ShapeUpdater.UpdateIntCustomProperty(hidden, "Prop.id", visioDocument.Diagram.ID);
            ShapeUpdater.UpdateCustomProperty(hidden, "Prop.pmVersion", "2.0");
            ShapeUpdater.UpdateCustomProperty(hidden, "Prop.templateVersion", visioDocument.Diagram.PMDrawing.TemplateVersion);

            if (progress.UserCanceled)
            {
                throw new Exception(progress.CancelText);
            }

            ShapeUpdater.UpdateCustomProperty(hidden, "Prop.data", new SimpleXmlOutput().GetXmlDiagramBase64Encoded(visioDocument.Diagram, true, false));
          
            if (progress.UserCanceled)
            {
                throw new Exception(progress.CancelText);
            }

            if (visioDocument.DiagramImplementations != null)
            {
                ShapeUpdater.UpdateCustomProperty(hidden, "Prop.implementation", visioDocument.DiagramImplementations.GetXmlBase64Encoded()); 
            }
        }

        /// <summary>
        /// Maps stencil master indices 1 to 7 to their default sizes in millimetres; a stencil with
        /// five masters yields entries for 1 to 5 only, and a null stencil yields an empty table.
        /// </summary>
        private Hashtable CreateShapeSizeRegistry()
	    {
	        Hashtable shapeSizeRegistry = new Hashtable();

            AddShapeDefaultSize(ref shapeSizeRegistry, 1);
            AddShapeDefaultSize(ref shapeSizeRegistry, 2);
            AddShapeDefaultSize(ref shapeSizeRegistry, 3);
            AddShapeDefaultSize(ref shapeSizeRegistry, 4);
            AddShapeDefaultSize(ref shapeSizeRegistry, 5);
            AddShapeDefaultSize(ref shapeSizeRegistry, 6);
            AddShapeDefaultSize(ref shapeSizeRegistry, 7);
            return shapeSizeRegistry;
       }

        private void AddShapeDefaultSize(ref Hashtable shapeSizeRegistry, int shapeType)
        {
            if (stencil == null)
            {
                return;
            }

            // Visio master indices start at 1, so 0 and any index past the stencil's master count
            // are skipped without adding an entry.
            if (shapeType > stencil.Masters.Count || shapeType <= 0)
            {
                return;
            }

            // Three entries per cell, section then row then cell, so this array names two cells:
            // width, then height.
            short[] cells = new short[6]
                                {
                                    (short) VisSectionIndices.visSectionObject,
                                    (short) VisRowIndices.visRowXFormOut,
                                    (short) VisCellIndices.visXFormWidth,
                                    (short) VisSectionIndices.visSectionObject,
                                    (short) VisRowIndices.visRowXFormOut,
                                    (short) VisCellIndices.visXFormHeight
                                };

            object[] unitTypes = new object[] { VisUnitCodes.visMillimeters };
            object[] values;

            Shape shape = stencil.Masters[shapeType].Shapes[1];
            shape.GetResults(ref cells, 0, ref unitTypes, out values);

            // Adds an entry only when both results came back; otherwise that shape type gets no
            // default size.
            if (values != null && values.Length == 2)
            {
                shapeSizeRegistry.Add(shapeType, new SizeF(Convert.ToSingle(values[0]), Convert.ToSingle(values[1])));
            }
        }

        private static void ImportPages(VisioDocument visioDocument, AdvancedProgessForm progressForm)
        {
            ProgressForm pageProgressForm;

            pageProgressForm = ProgressHelper.ShowProgress(new StepPMPageImporter(visioDocument), true, false, CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.page.progress.form.caption"));

            // A cancel in the page dialog becomes a PmException, which RunJob's catch handles like
            // any other failure.
            if (progressForm.ShowForm(pageProgressForm) == DialogResult.Cancel)
            {
                throw new PmException(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
            }
        }

		private void ImportPageShapes(VisioDocument visioDocument, PMPage pmPage)
		{
		    ProgressForm pageShapeProgressForm;

                // One dialog per drawing page, with the page name put into the caption through the
                // resource format string.
                pageShapeProgressForm = ProgressHelper.ShowProgress(new StepPMShapeImporter(visioDocument, pmPage, stencil), true, false, String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.pageshape.progress.form.caption"), pmPage.Name));

            if (pageShapeProgressForm.ShowDialog() == DialogResult.Cancel)
            {
                throw new PmException(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
            }
		}

        private static void UpdateElements(VisioDocument visioDocument, AdvancedProgessForm progressForm)
        {
            ProgressForm updateProgressForm = ProgressHelper.ShowProgress(new StepElementUpdater(visioDocument), true, false, CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.update.element.progress.form.caption"));

            if(progressForm.ShowForm(updateProgressForm) == DialogResult.Cancel)
            {
                throw new PmException(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
            }
        }
		#endregion

        /// <summary>
        /// The job never reports step-by-step progress.
        /// </summary>
        public bool ReportsProgress
        {
            get { return false; }
        }

        public bool Successful
        {
            get { return successful; }
        }
    }
}
