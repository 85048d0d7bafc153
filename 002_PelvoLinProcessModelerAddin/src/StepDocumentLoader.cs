/*
 * Loads the shapes of a Visio document one at a time as a progress job: shapes are queued with
 * AddShapeToLoad, then each Next call migrates one shape and links it to the element model. Shapes
 * with a version property and a data id are bound to the matching BPMN element, or passed to
 * ShapeAdded when none fits. Shapes with a version but no data id are sorted by master type id.
 * The IJobExecutor members report the counters and the current shape's text to the progress
 * display.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin
{
    /// <summary>
    /// this is the class that represents a step to load a document
    /// </summary>
    public class StepDocumentLoader : IJobExecutor
    {
        private VisibleVisioDocument visibleVisioDocument;
        private ArrayList shapes = new ArrayList();
        private IEnumerator enumerator;

        private int jobsTotal = 0;
        private int jobsExecuted = 0;

        /// <summary>
        /// Overwritten in Next with each versioned shape's Prop.data value, so the constructor
        /// value is replaced once such a shape is processed.
        /// </summary>
        private string data = "";   // contains element id of BPMNElement

        public StepDocumentLoader(VisibleVisioDocument visibleVisioDocument, string data)
        {
            this.visibleVisioDocument = visibleVisioDocument;
            // Created on the empty list so that Next returns false at once when no shape was
            // added.
            enumerator = shapes.GetEnumerator();
            this.data = data;
        }

        public void AddShapeToLoad(Shape shape)
        {
            shapes.Add(shape);
            // The enumerator is recreated on every add and starts again before the first shape, so
            // all shapes should be added before the first Next or earlier shapes are visited
            // again.
            enumerator = shapes.GetEnumerator();
            // Counts every add, so a shape added twice counts twice.
            jobsTotal++;
        }

        /// <summary>
        /// Do everything that has to be done to migrate the shape and update
        /// the Elementmodel and the Shape-Customproperties
        /// </summary>
        public bool Next()
        {
            // Returns false once all shapes are visited; a null entry also returns false without
            // counting as executed.
            if (enumerator.MoveNext())
            {
                Shape shape = (Shape)enumerator.Current;
                if (shape != null)
                {
                    // Migrate
                    visibleVisioDocument.PMShapeMigrator.MigrateShape(shape);

                    // get the version stored in the shape
                    string version = VisioDocumentHelper.GetStringCustomProperty(shape, "Prop.pmVersion");

                    // if the shape contains the custom property, it has to
                    // be treated like a standard shape
                    if (version != null && version != string.Empty)
                    {
                        // get the element id string
                        data = VisioDocumentHelper.GetStringCustomProperty(shape, "Prop.data");
                        // A missing or empty id means the shape is not bound to any element and is
                        // handled by its master type below.
                        if (data != null && data != "")
                        {
                            // A failed EventDblClick update is only logged; loading of the shape
                            // continues.
                            try
                            {
                                // update the EventDblClick
                                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "EventDblClick", "OPENTEXTWIN()");
                            }
                            catch (Exception ex)
                            {
                                // don't care about failed updates of EventDblClick
                                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                                PMLogger.Instance.DebugLog(ex);
                            }

                            // get the BPMNElement from the ElementModel
                            BPMNElement bpmnElement = visibleVisioDocument.ElementModel.GetElementById(data);

                            // the BPMNElement doesn't exists or is already associated to other shapes
                            if (bpmnElement == null || ((bpmnElement is BPMNConnectingObject && bpmnElement.Shapes.Count >= 1) || (bpmnElement is BPMNFlowObject && bpmnElement.Shapes.Count >= 1)))
                            {
                                // Used when no element has this id, or when a connecting or flow
                                // object element already holds a shape, so such an element gets at
                                // most one shape here.
                                visibleVisioDocument.ShapeAdded(shape);
                            }
                            else
                            {
                                // Activities refresh their reference name before KPIs and external
                                // id, and get their resources added after them.
                                if (bpmnElement is BPMNActivity)
                                {
                                    ((BPMNActivity)bpmnElement).UpdateActivityRefName();
                                }
                                bpmnElement.UpdateKPIs();
                                bpmnElement.AddExternalId();
                                if (bpmnElement is BPMNActivity)
                                {
                                    ((BPMNActivity)bpmnElement).AddResourceSDA();
                                }

                                // call the ObjectModelUpdater to update the ElementModel
                                visibleVisioDocument.ObjectModelUpdater.AddShape(shape, bpmnElement, false);
                                // The shape is registered with the element first;
                                // collapsed/expanded state and shape text are then updated from
                                // that binding.
                                visibleVisioDocument.ObjectModelUpdater.UpdateIsCollapsedIsExpanded(shape, bpmnElement, false);
                                visibleVisioDocument.ShapeUpdater.UpdateShapeText(shape);
                            }

                        } // the shape is a standard shape (rectangle, etc. and called by ShapeAdded)
                        else
                        {
                            // Type 202 becomes its page's title block, types 1 to 99 go through
                            // ShapeAdded, and any other type is left alone.
                            int masterId = VisioDocumentHelper.GetShapeTypeId(shape);
                            if (masterId == 202)
                            {
                                // The page is looked up by the unique id of its page sheet;
                                // visGetOrMakeGUID creates that id if the sheet has none.
                                PMPage pMPage = visibleVisioDocument.PMDrawing.GetPMPageByShapeId(shape.ContainingPage.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
                                if (pMPage != null)
                                {
                                    pMPage.TitleblockShape = shape;
                                }
                            }
                            else if (masterId >= 1 && masterId <= 99)
                            {
                                visibleVisioDocument.ShapeAdded(shape);
                            }
                        }
                    }
                    // Counted for every non-null shape, including shapes without a version
                    // property that were skipped.
                    jobsExecuted++;
                    return true;
                }
            }
            return false;
        }

        #region Interface implementation of IJobExecutor

        public int Count
        {
            get { return jobsTotal; }
        }

        public string JobInfo
        {
            get
            {
                try
                {
                    // Before the first MoveNext or after the last shape, Current throws; the catch
                    // turns that into an empty string.
                    Shape shape = (Shape)enumerator.Current;
                    if (shape != null)
                    {
                        // Line breaks become spaces so the shape text fits on one progress line.
                        return shape.Text.Replace("\r\n", " ");
                    }
                }
                catch
                {
                }
                return "";
            }
        }

        public string Statistic1
        {
            // Shapes processed so far, paired with Statistic2 as the total.
            get { return jobsExecuted.ToString(); }
        }

        public string Statistic2
        {
            get { return jobsTotal.ToString(); }
        }

        public string JobInfoCaption
        {
            // Captions come from localized resources by key.
            get { return CoreResourceHelper.Instance.GetStringValue("pm.documentload.progress.form.label.currentjob"); }
        }

        public string Statistic1Caption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.documentload.progress.form.label.statistic1"); }
        }

        public string Statistic2Caption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.documentload.progress.form.label.statistic2"); }
        }

        #endregion
    }
}
