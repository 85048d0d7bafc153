/*
 * Numbers the BPMN elements of a Visio process diagram and draws each number as a small labelled
 * sub-shape on a "numbers" layer. InitOptions resets the per-run state: the per-prefix counters,
 * the lists of handled elements and the queue. The create methods then walk either the control
 * flow produced by FlowAnalyser or the page shapes sorted through ShapeToNumber, and give each
 * element a prefix plus a formatted counter value. Each number is either queued and written later
 * by ProcessQueue, or written at once through a confirmation form whose answer can switch to
 * queuing or cancel the run. CreateNumber stores the value in the element's NUMBER system-defined
 * attribute and builds or restyles the number shape; the remove methods delete shapes, layers and
 * attributes, and an attribute-change event refreshes shape text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.OfficeInterface.Import;
using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.ElementNumbering
{
    /// <summary>
    /// Holds the state of one numbering run, so InitOptions has to be called before any create
    /// method; the fields below are shared between the recursive walks and the queue they fill.
    /// </summary>
    public class ElementNumberingHelper
    {
        #region members
        /// <summary>
        /// CreateNumber and the remove methods find number shapes through the type tag written by
        /// FinishingNumberShape, not through this name.
        /// </summary>
        public const String SHAPE_NUMBER_NAMEU = "ElementNumber";
        /// <summary>
        /// Every page gets its own layer under this name, and the layer's visible and print cells
        /// are kept in step across all pages by IsVisible.
        /// </summary>
        public const String LAYER_NAME = "numbers";

        /// <summary>
        /// Cached visibility state, read back from page 1 by UpdateLayers and pushed to every page
        /// by the IsVisible setter.
        /// </summary>
        private bool numbersVisible = true;

        private VisioDocument visioDocument;
      
        /// <summary>
        /// Elements whose attribute value was written in this run, so later shapes of the same
        /// element keep the value set by the first shape instead of overwriting it.
        /// </summary>
        private ArrayList alreadyNumberedElements = new ArrayList();
        /// <summary>
        /// Elements already given a number in this run; both flow walking and shape lists check it,
        /// so an element reached twice (loops, merges, closing pass) is numbered once.
        /// </summary>
        private ArrayList alreadyAddedElementsToQueue = new ArrayList();
        private int elementTypesToNumber;
        /// <summary>
        /// Queue of ShapeToNumber entries that ProcessQueue writes in one pass; it is replaced by
        /// InitOptions and by ClearQueue.
        /// </summary>
        private ArrayList listToNumber = new ArrayList();
        /// <summary>
        /// Maps each prefix string to the next free number for that prefix, so every hierarchical
        /// level counts from its own start; for example "" and "2." count independently.
        /// </summary>
        private Hashtable counter = new Hashtable();
        /// <summary>
        /// Remembers the prefix in force when a split branch was pushed, so the branch can be
        /// numbered with the right prefix when it is popped later.
        /// </summary>
        private Hashtable prefixForFAObject = new Hashtable();
        /// <summary>
        /// True when numbers are queued instead of written at once; it starts as the opposite of
        /// manual confirmation and becomes true after a "for all" answer.
        /// </summary>
        private bool addToQueue;
        /// <summary>
        /// Set by a Canceled answer; every create method checks it on entry, so the rest of the
        /// walk unwinds without numbering more elements.
        /// </summary>
        private bool numberingCanceled;

        private ManuallyConfirmForm manuallyConfirmForm;

        private ElementNumberingForm elementNumberingForm;

        private bool recursive;
        private bool manuallyConfirmNumber;
        private String prefix;
        private ElementNumberingHelper.NumberingType type;
        private ElementNumberingHelper.NumberingFormat format;
        private ElementNumberingHelper.NumberingOrder order;
        private Color numberingColor;
        private ElementNumberingHelper.NumberingStyle style;

        private SystemDefinedAttributeEventHandler systemDefinedAttributeChangedEventHandler;
        private bool eventHandlersAdded = false;
        #endregion

        #region enums
        public enum NumberingLevel
        {
            Diagram = 0,
            ProcessLevel = 1,
            Selection = 2
        };

        /// <summary>
        /// ControlFlow follows sequence flows through FlowAnalyser; the other values are passed to
        /// ShapeToNumber, which decides the sort order of page shapes.
        /// </summary>
        public enum NumberingOrder
        {
            ControlFlow = 1,
            TopDown = 2,
            LeftToRight = 3,
            Selection = 4
        };

        public enum NumberingType
        {
            Flat = 1,
            Hierarchical = 2
        };

        public enum NumberingFormat
        {
            Normal = 1,
            RomanUpper = 2,
            RomanLower = 3,
            AlphabeticalUpper = 4,
            AlphabeticalLower = 5
        };

        /// <summary>
        /// NotShown is returned when no dialog was shown; SkipRemove removes the element's number
        /// instead of writing one; ForAll switches the rest of the run to queuing.
        /// </summary>
        public enum ManuallyConfirm
        {
            NotShown = 0,
            Canceled = 1,
            Current = 2,
            ForAll = 3,
            SkipRemove = 4
        }

        /// <summary>
        /// The member name is written into each number shape's Prop.numberingStyle, and
        /// CreateNumber rebuilds any shape whose stored name differs from the current style, so
        /// renaming a member rebuilds existing shapes.
        /// </summary>
        public enum NumberingStyle
        {
            Notes = 1,
            Brackets = 2,
            Alternate = 3,
            PM4 = 4
        }
        #endregion

        #region constructor
        /// <summary>
        /// The handler delegate is created once here so that AddEvents and RemoveEvents subscribe
        /// and unsubscribe the same instance.
        /// </summary>
        public ElementNumberingHelper(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
            this.systemDefinedAttributeChangedEventHandler = new SystemDefinedAttributeEventHandler(SystemDefinedAttributeChanged);
        }
        #endregion

        #region properties
        public int ElementTypesToNumber
        {
            set
            {
                this.elementTypesToNumber = value;
            }
            get
            {
                return elementTypesToNumber;
            }
        }

        public ManuallyConfirmForm ManuallyConfirmForm
        {
            set 
            {
                this.manuallyConfirmForm = value;
            }
            get 
            {
                return this.manuallyConfirmForm;
            }
        }

        /// <summary>
        /// Created on first use and then reused, so every ShowNumberingDialog call shows the same
        /// form instance.
        /// </summary>
        public ElementNumberingForm ElementNumberingForm
        {
            set
            {
                this.elementNumberingForm = value;
            }
            get
            {
                if (this.elementNumberingForm == null)
                {
                    this.elementNumberingForm = new ElementNumberingForm(this.visioDocument);
                }
                return this.elementNumberingForm;
            }
        }
        #endregion

        #region numbering dialog
        /// <summary>
        /// The whole dialog is skipped without a license for the feature; on OK the form starts the
        /// work, and the selection is cleared whatever the dialog returned.
        /// </summary>
        public void ShowNumberingDialog(NumberingLevel level)
        {
            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                ElementNumberingForm form = this.ElementNumberingForm;
                form.NumberingLevel = level;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    form.StartCreatingOrRemoveNumbers();
                }
                visioDocument.Window.DeselectAll();
            }
        }
        #endregion

        #region init options
        /// <summary>
        /// Sets the options for one run and clears all per-run state; without this call, counters
        /// and the handled-element lists from an earlier run would carry over.
        /// </summary>
        public void InitOptions(bool recursive, bool manuallyConfirmNumber, String prefix, int startingNumber,
            NumberingType type, NumberingFormat format, NumberingOrder order, Color numberingColor, NumberingStyle style)
        {
            this.recursive = recursive;
            this.manuallyConfirmNumber = manuallyConfirmNumber;
            this.prefix = prefix;
            this.type = type;
            this.format = format;
            this.order = order;
            this.numberingColor = numberingColor;
            this.style = style;

            this.counter = new Hashtable();
            // A starting number of 0 or less is raised to 1; for example startingNumber 5 with
            // prefix "A-" makes the first element "A-5".
            counter[prefix] = (startingNumber > 1 ? startingNumber : 1);

            this.alreadyNumberedElements = new ArrayList();
            this.alreadyAddedElementsToQueue = new ArrayList();
            this.listToNumber = new ArrayList();
            // In manual mode nothing is queued until the user answers "for all"; otherwise every
            // number goes straight into the queue.
            this.addToQueue = !manuallyConfirmNumber;
            this.numberingCanceled = false;
        }
        #endregion

        #region layer methods
        /// <summary>
        /// Reads the numbers layer's visibility from page 1 only and applies it to every page
        /// through the IsVisible setter; if the lookup fails, the cached value is left as it is.
        /// </summary>
        public void UpdateLayers()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            try
            {
                // Visio collections are 1-based, so Pages[1] is the first page; its FormulaU is
                // compared with the literal "1" that the setter writes.
                if (visioDocument.Document.Pages[1].Layers[ElementNumberingHelper.LAYER_NAME] != null)
                {
                    IsVisible = visioDocument.Document.Pages[1].Layers[ElementNumberingHelper.LAYER_NAME].get_CellsC(
                    (short)Visio.VisCellIndices.visLayerVisible).FormulaU.Equals("1");
                }
            }
            catch
            { 
                //Let all visible
            }
        }

        public bool IsVisible
        {
            get
            {
                return numbersVisible;
            }
            // Applies the value to the numbers layer of every page; a page where the layer lookup
            // throws is skipped and the loop goes on.
            set
            {
                if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                {
                    return;
                }

                this.numbersVisible = value;
                string str;
                foreach (Visio.Page page in visioDocument.Document.Pages)
                {
                    try
                    {
                        if (page.Layers[ElementNumberingHelper.LAYER_NAME] != null)
                        {
                            // The same "1" or "0" goes into the print cell too, so hidden numbers
                            // are also left out of printouts.
                            str = numbersVisible ? "1" : "0";
                            page.Layers[ElementNumberingHelper.LAYER_NAME].get_CellsC((short)Visio.VisCellIndices.visLayerVisible).
                                FormulaU = str;
                            page.Layers[ElementNumberingHelper.LAYER_NAME].get_CellsC((short)Visio.VisCellIndices.visLayerPrint).
                                FormulaU = str;
                        }
                    }
                    catch
                    {
                        //If none exists => don't set it's visibility
                    }
                }

                // The menu's toggle buttons show the new visibility state.
                VisioMenu.Instance.UpdatePressButtons();
            }
        }

        /// <summary>
        /// Returns null without a license; CreateNumber checks for null before adding a shape to
        /// the returned layer.
        /// </summary>
        public Visio.Layer CreateLayerForPage(Visio.IVPage page)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return null;
            }

            return page.Layers.Add(ElementNumberingHelper.LAYER_NAME);
        }
        #endregion

        #region create methods
        /// <summary>
        /// Numbers the whole diagram and then flushes the queue once; it depends on InitOptions
        /// having set order, type, prefix and counters.
        /// </summary>
        public void CreateNumberShapesForDiagram()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            if (order == ElementNumberingHelper.NumberingOrder.ControlFlow)
            {
                ArrayList collections = new ArrayList();
                // In control-flow order each pool contributes its process as one collection to
                // walk.
                foreach (BPMNPool pool in visioDocument.Diagram.GetPools())
                {
                    collections.Add(pool.GetProcess());
                }
                IBPMNGraphicalElementsCollection[] gec = (IBPMNGraphicalElementsCollection[])collections.ToArray(typeof(IBPMNGraphicalElementsCollection));

                String userDefinedPrefix = prefix;
                int flowObjectsCount = 0;
                // Counts the collections that hold flow objects, so hierarchical prefixes are only
                // introduced when more than one process has something to number.
                foreach (IBPMNGraphicalElementsCollection col in gec)
                {
                    if (col.ContainsFlowObjects())
                    {
                        flowObjectsCount++;
                    }
                }

                foreach (IBPMNGraphicalElementsCollection col in gec)
                {
                    // Each collection takes the next top-level number as its prefix; with prefix
                    // "" starting at 1 and two such pools, the pools are numbered under "1." and
                    // "2.".
                    if (type == NumberingType.Hierarchical && flowObjectsCount > 1)
                    {
                        userDefinedPrefix = prefix + GetNumberInRightFormat(GetNextNumber(prefix), format) + ".";
                    }
                    this.CreateNumberShapesForProcess(col, userDefinedPrefix);
                }
            }
            else
            {
                ICollection numbersForLevel;
                if (recursive)
                {
                    // In recursive mode only unreferenced levels are started here, because levels
                    // reached through collapsed subprocesses are numbered by the recursion in
                    // CreateNumberShapes.
                    numbersForLevel = visioDocument.VisioDocumentHelper.GetAllUnreferencedLogicalIds();
                }
                else
                {
                    numbersForLevel = visioDocument.VisioDocumentHelper.GetAllLogicalIds();
                }

                String userDefinedPrefix = prefix;
                foreach (String logicalId in numbersForLevel)
                {
                    // Same hierarchical rule as above: one top-level number per level, but only
                    // when more than one level exists.
                    if (type == NumberingType.Hierarchical && numbersForLevel.Count > 1)
                    {
                        userDefinedPrefix = prefix + GetNumberInRightFormat(GetNextNumber(prefix), format) + ".";
                    }
                    this.CreateNumberShapesForProcessLevel(logicalId, userDefinedPrefix, false);
                }
            }
            // The per-level calls pass initialCall false, so the queue is written only once, here.
            this.ProcessQueue();
        }

        /// <summary>
        /// Walks one process or subprocess in flow order, then numbers what the walk did not reach;
        /// the subprocess case comes from CreateNumberShapesForProcessLevel or the diagram walk.
        /// </summary>
        private void CreateNumberShapesForProcess(IBPMNGraphicalElementsCollection collection, String prefix)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            if (numberingCanceled)
            {
                return;
            }

            FlowAnalyser fa = new FlowAnalyser();
            Stack stack = new Stack();

            // The analyser builds a flow graph whose start node carries no element, so the walk
            // begins at its Next.
            FAStart faStart = fa.CreateFAFlow(collection);
            if (faStart != null)
            {
                CreateNumberShapesForFAObject(fa, faStart.Next, prefix, false, ref stack);
            }

            // Split branches left on the stack after the main walk are drained here, each with the
            // prefix recorded when it was pushed.
            while (stack.Count > 0)
            {
                FAObject o = (FAObject)stack.Pop();
                String curPrefix = (String)prefixForFAObject[o];

                CreateNumberShapesForFAObject(fa, o, curPrefix, false, ref stack);
            }
            // Closing pass: elements the flow walk skipped, such as split and merge objects or
            // unconnected shapes, get numbers after all flow-ordered ones; elements already
            // numbered are filtered out by AddElementToNumber.
            foreach (BPMNElement e in collection.GetGraphicalElements())
            {
                AddElementToNumber(e, prefix);
            }
        }

        /// <summary>
        /// Recursive depth-first walk of the flow graph; simple nodes are numbered and followed,
        /// splits push their branches in visual order, and merges wait until the sibling branches
        /// that feed them are done.
        /// </summary>
        private void CreateNumberShapesForFAObject(FlowAnalyser flowAnalyser, FAObject faObject, String prefix, bool initialCall, ref Stack stack)
        {
            if (faObject == null)
            {
                return;
            }
            if (numberingCanceled)
            {
                return;
            }

            if (faObject is FAFlowObject)
            {
                BPMNFlowObject bpmn = ((FAFlowObject)faObject).GetBPMNFlowObject();

                if (faObject is FASimple)
                {
                    FASimple faSimple = (FASimple)faObject;

                    // Checking the queued list stops the walk on cycles and on nodes reached again
                    // through a second path.
                    if (bpmn == null || this.alreadyAddedElementsToQueue.Contains(bpmn))
                    {
                        return;
                    }
                    // A throwaway sequence flow from the factory is used only to ask whether
                    // sequence flows are a selected type; a single incoming flow is numbered just
                    // before its target.
                    if (bpmn.GetIncomingSequenceFlows().Count == 1 && IsElementTypeSelectedToNumber(BPMNElementFactory.GetInstance().CreateSequenceFlow()))
                    {
                        BPMNSequenceFlow seq = (BPMNSequenceFlow)(new ArrayList(bpmn.GetIncomingSequenceFlows()))[0];
                        AddElementToNumber(seq, prefix);
                    }

                    AddElementToNumber(bpmn, prefix);

                    // Recursive mode steps into a selected subprocess right after numbering it, so
                    // its inner elements come before the elements that follow it.
                    if (IsElementTypeSelectedToNumber(bpmn) && (bpmn is BPMNSubProcess) && recursive)
                    {
                        FAStart start = flowAnalyser.CreateFAFlow((IBPMNGraphicalElementsCollection)(BPMNSubProcess)bpmn);
                        if (start != null)
                        {
                            String subProcessPrefix = prefix;
                            if (type == NumberingType.Hierarchical)
                            {
                                // AddElementToNumber has already advanced the counter past the
                                // subprocess's own number, so subtracting 1 gets that number back;
                                // for example, subprocess "3" leaves counter 4, giving prefix
                                // "3.".
                                subProcessPrefix = prefix + GetNumberInRightFormat(GetNextNumber(prefix, true) - 1, format) + ".";
                            }

                            CreateNumberShapesForFAObject(flowAnalyser, start.Next, subProcessPrefix, initialCall, ref stack);
                        }
                    }

                    // A single outgoing flow is numbered after the element and any subprocess
                    // contents, just before the walk moves to the next node.
                    if (bpmn.GetOutgoingSequenceFlows().Count == 1 && IsElementTypeSelectedToNumber(BPMNElementFactory.GetInstance().CreateSequenceFlow()))
                    {
                        BPMNSequenceFlow seq = (BPMNSequenceFlow)(new ArrayList(bpmn.GetOutgoingSequenceFlows()))[0];
                        AddElementToNumber(seq, prefix);
                    }

                    // Follows the chain by recursion, so call depth grows with the length of the
                    // flow path.
                    CreateNumberShapesForFAObject(flowAnalyser, faSimple.Next, prefix, initialCall, ref stack);
                }
                else if (faObject is FASplit)
                {
                    FASplit split = (FASplit)faObject;

                    // The sorted list is reversed before pushing so that the first branch ends on
                    // top; for example ordered [A, B, C] is pushed as C, B, A and A is popped and
                    // walked first.
                    ArrayList orderedList = SortNextFAObjectsByFASplit(split);
                    orderedList.Reverse();
                    foreach (FAObject o in orderedList)
                    {
                        stack.Push(o);
                        prefixForFAObject[o] = prefix;
                    }
                    // The first branch continues at once; the others stay on the stack for merges
                    // or for the drain loop in CreateNumberShapesForProcess.
                    FAObject obj = (FAObject)stack.Pop();
                    CreateNumberShapesForFAObject(flowAnalyser, obj, prefix, initialCall, ref stack);
                }
                else if (faObject is FAMerge)
                {
                    FAMerge merge = (FAMerge)faObject;

                    // Collects every single-input node on the chains that lead into this merge, so
                    // a pending sibling branch can be recognised on the stack.
                    ArrayList startingFAObjects = GetStartingFAObjectsOfFAMerge(merge);
                    // When the next pending branch also ends in this merge, it is walked first and
                    // the path after the merge is left to the last branch that arrives, so all
                    // branch elements are numbered before it.
                    if (stack.Count > 0 && startingFAObjects.Contains(stack.Peek()))
                    {
                        FAObject obj = (FAObject)stack.Pop();
                        CreateNumberShapesForFAObject(flowAnalyser, obj, prefix, initialCall, ref stack);
                    }
                    else
                    {
                        // No sibling branch is pending, so the walk goes on past the merge.
                        CreateNumberShapesForFAObject(flowAnalyser, merge.Next, prefix, initialCall, ref stack);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a branch node with its exit angle relative to the incoming direction so that
        /// ArrayList.Sort orders branches by angle.
        /// </summary>
        class FAObjectWithAngle : IComparable
        {
            private FAObject faObject;
            private double angle;
            public FAObject FaObject
            {
                get
                {
                    return this.faObject;
                }
            }
            public FAObjectWithAngle(FAObject faObject, double angle)
            {
                this.faObject = faObject;
                this.angle = angle;
            }

            #region IComparable Members

            /// <summary>
            /// Orders by ascending angle; comparing with any other type returns 0.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is FAObjectWithAngle)
                {
                    if (this.angle > ((FAObjectWithAngle)obj).angle)
                    {
                        return 1;
                    }
                    else if (this.angle < ((FAObjectWithAngle)obj).angle)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }

            #endregion
        }

        //for fasplits
        private ArrayList SortNextFAObjectsByFASplit(FASplit faSplit)
        {
            // Orders split branches by the angle at which each outgoing flow leaves, measured
            // against the mean incoming direction, and puts error branches last; without a flow
            // object the analyser's Next list is returned unsorted.
            ArrayList al = new ArrayList();
            ArrayList alTemp = new ArrayList();
            BPMNFlowObject bpmn = ((FAFlowObject)(faSplit)).GetBPMNFlowObject();
            if (bpmn == null)
            {
                return faSplit.Next;
            }

            //calculate exit angle
            double mx = 0;
            double my = 0;
            double incomingAngle;
            double outgoingAngle;
            
            // Directions are averaged as unit vectors rather than as raw degrees, so that for
            // example 350 and 10 average to 0 and not 180.
            foreach (BPMNSequenceFlow seq in bpmn.GetIncomingSequenceFlows())
            {
                PMShape1D s = (PMShape1D)((seq).PMShapes[0]);
                // The incoming angle is taken from the end of the connector back to its start; the
                // first PMShape of the flow is assumed to be its 1D connector.
                double angle = AngleHelper.CalculateAngle(s.End.X, s.End.Y, s.Start.X, s.Start.Y); //has got to be in this order. should be already connected
                mx += Math.Cos(angle * Math.PI / 180);
                my += Math.Sin(angle * Math.PI / 180);

            }
            // Atan2 gives -180 to 180 degrees; adding 360 to negative results brings the mean into
            // 0 to 360.
            incomingAngle = Math.Atan2(my, mx) * 180 / Math.PI;
            if (incomingAngle < 0) incomingAngle += 360;
            mx = 0;
            my = 0;

            int i = 0;
            foreach (BPMNSequenceFlow seq in bpmn.GetOutgoingSequenceFlows())
            {
                PMShape1D s = (PMShape1D)((seq).PMShapes[0]);
                // Outgoing flows are measured from start to end, the opposite sense of the
                // incoming ones.
                double angle = AngleHelper.CalculateAngle(s.Start.X, s.Start.Y, s.End.X, s.End.Y); //has got to be in this order. should be already connected
                mx += Math.Cos(angle * Math.PI / 180);
                my += Math.Sin(angle * Math.PI / 180);


                // Relative angle normalised to 0 to 360; for example incoming 180 and outgoing 90
                // give -90, stored as 270, while outgoing 270 gives 90 and sorts first.
                angle = angle - incomingAngle;
                if (angle < 0) angle += 360;

                // The i-th outgoing sequence flow is paired with NextFlow[i], so both must list
                // the branches in the same order.
                FAObjectWithAngle faa = new FAObjectWithAngle((FAObject)faSplit.NextFlow[i], angle);

                alTemp.Add(faa);
                i++;

            }
            outgoingAngle = Math.Atan2(my, mx) * 180 / Math.PI;
            if (outgoingAngle < 0) outgoingAngle += 360;

            // Ascending relative angle is the base order; when the mean outgoing direction lies
            // strictly between 135 and 315 degrees the order is reversed. Outgoing 90 and 270
            // cancel to Atan2(0,0) = 0, so no reversal.
            alTemp.Sort();
            if (outgoingAngle > 135 && outgoingAngle < 315)
            {
                alTemp.Reverse();
            }

            foreach (FAObjectWithAngle faa in alTemp)
            {
                al.Add(faa.FaObject);
            }

            // Error branches are appended unsorted after all normal branches.
            foreach (FAObject faObject in faSplit.NextError)
            {
                al.Add(faObject);
            }
            return al;
        }

        /// <summary>
        /// Walks back from each predecessor of the merge while nodes have a single input,
        /// collecting every node on those chains; the walk stops at the first node without a single
        /// input.
        /// </summary>
        private ArrayList GetStartingFAObjectsOfFAMerge(FAMerge faMerge)
        {
            ArrayList arrayList = new ArrayList();
            foreach (FAObject fa in faMerge.Prev)
            {
                FAObject next;
                for (next = fa; next is IFASingleInput; next = ((IFASingleInput)next).Prev)
                {
                    arrayList.Add(next);
                }
            }

            return arrayList;
        }

        /// <summary>
        /// Numbers one process level named by logical id, either in flow order or by sorting the
        /// shapes of its pages; initialCall decides whether the queue is flushed at the end.
        /// </summary>
        public void CreateNumberShapesForProcessLevel(String logicalId, String prefix, bool initialCall)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }


            if (numberingCanceled)
            {
                return;
            }

            if (order == ElementNumberingHelper.NumberingOrder.ControlFlow)
            {
                // An id with no matching subprocess is treated as the top level, whose process is
                // held by the invisible pool.
                BPMNSubProcess subProcess = visioDocument.ElementModel.GetSubProcessByLogicalId(logicalId);
                if (subProcess == null)
                {
                    CreateNumberShapesForProcess(visioDocument.Diagram.GetInvisiblePool().GetProcess(), prefix);
                }
                else
                {
                    CreateNumberShapesForProcess(subProcess, prefix);
                }
            }
            else
            {
                // Each page whose page-sheet logical id matches is numbered as its own sorted
                // list; pages that do not match give an empty list, which CreateNumberShapes
                // passes over.
                foreach (Visio.Page page in visioDocument.Document.Pages)
                {
                    ArrayList shapeToNumList = new ArrayList();
                    if (visioDocument.VisioDocumentHelper.
                    GetLogicalIdByPageSheet(page.PageSheet).Equals(logicalId))
                    {
                        foreach (Visio.Shape sh in page.Shapes)
                        {
                            // Each ShapeToNumber is built with the current order, which its sort
                            // comparison uses; shapes with no model element stay in the list and
                            // are skipped later.
                            ShapeToNumber shNum = new ShapeToNumber(this.order);
                            shNum.Shape = sh;
                            shNum.Element = visioDocument.ElementModel.GetElementByShapeId(sh.UniqueID[(short)Visio.VisUniqueIDArgs.visGetOrMakeGUID]);
                            shNum.NumberingColor = this.numberingColor;
                            shapeToNumList.Add(shNum);
                        }
                    }
                    shapeToNumList.Sort();
                    CreateNumberShapes(shapeToNumList, prefix, false);
                }
            }

            // Only a top-level call flushes the queue; nested calls leave it to their caller.
            if (initialCall)
            {
                this.ProcessQueue();
            }
        }

        /// <summary>
        /// Numbers a sorted shape list in order and recurses into collapsed subprocess pages and
        /// expanded subprocess contents; initialCall true marks a list chosen by the user, which
        /// changes how shapes inside expanded subprocesses are treated.
        /// </summary>
        public void CreateNumberShapes(ArrayList shapesToNumber, String prefix, bool initialCall)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            if (numberingCanceled)
            {
                return;
            }

            foreach (ShapeToNumber shapeToNumber in shapesToNumber)
            {
                // Shapes with no model element, such as decoration or number shapes, take no
                // number.
                if (shapeToNumber.Element == null)
                {
                    continue;
                }
                // On the first call a shape inside an expanded subprocess is skipped when the
                // subprocess itself is in the list, because the subprocess pass below numbers it;
                // deeper calls accept such shapes only when marked Force by that pass.
                if (shapeToNumber.Element.IsInsideSubProcess() && shapeToNumber.Element.GetContainingSubProcess().IsExpanded)
                {
                    if (initialCall)
                    {
                        bool subprocessIsContained = false;

                        foreach (ShapeToNumber shTonum in shapesToNumber)
                        {
                            if (shTonum.Element == shapeToNumber.Element.GetContainingSubProcess()) subprocessIsContained = true;
                        }
                        if (subprocessIsContained) continue;
                    }
                    else
                    {
                        if (!shapeToNumber.Force) continue;
                    }
                }


                // An element with several shapes, or one reached by several recursions, is
                // numbered once.
                if (alreadyAddedElementsToQueue.Contains(shapeToNumber.Element))
                {
                    continue;
                }
                alreadyAddedElementsToQueue.Add(shapeToNumber.Element);

                // The number is read without advancing, because whether the counter moves depends
                // on the branch taken below.
                int num = GetNextNumber(prefix, true);
                    shapeToNumber.NewNumber = prefix + GetNumberInRightFormat(num,format);
                    shapeToNumber.Format = this.ConvertNumberingFormatToString(this.format);

                    // Only selected types take a number, but the prefix from NewNumber is still
                    // used for subprocess children further down.
                    if (IsElementTypeSelectedToNumber(shapeToNumber.Element))
                    {
                        if (addToQueue)
                        {
                            AddShapeToNumberToQueue(shapeToNumber);
                            // Advancing after queuing gives the next element the next number; for
                            // example with counter["2."] = 3 this element is "2.3" and the next
                            // becomes "2.4".
                            GetNextNumber(prefix);
                        }
                        else if (manuallyConfirmNumber)
                        {
                            // Manual mode writes the number at once and asks the user; the answer
                            // decides whether the counter moves.
                            ManuallyConfirm m = CreateNumber(shapeToNumber, manuallyConfirmNumber);
                            if (m == ManuallyConfirm.ForAll)
                            {
                                addToQueue = true;
                                GetNextNumber(prefix);
                            }
                            else if (m == ManuallyConfirm.Canceled)
                            {
                                numberingCanceled = true;
                                return;
                            }
                            else if (m == ManuallyConfirm.SkipRemove)
                            {
                                // A skipped element normally frees its number for the next one,
                                // but in recursive hierarchical mode a subprocess still uses it as
                                // its children's prefix, so it is consumed to keep prefixes
                                // unique.
                                if (recursive && shapeToNumber.Element is BPMNSubProcess && 
                                    this.type == ElementNumberingHelper.NumberingType.Hierarchical)
                                {
                                    GetNextNumber(prefix);
                                }
                            }
                            else
                            {
                                GetNextNumber(prefix);
                            }
                        }
                    }
                    else
                    {
                        // Unselected subprocesses in recursive hierarchical mode still consume a
                        // number, because their children are numbered under NewNumber plus ".".
                        if (recursive && shapeToNumber.Element is BPMNSubProcess &&
                            this.type == ElementNumberingHelper.NumberingType.Hierarchical)
                        {
                            GetNextNumber(prefix);
                        }
                    }
                    if (recursive && shapeToNumber.Element is BPMNSubProcess &&
                        ((BPMNSubProcess)shapeToNumber.Element).IsCollapsed)
                    {
                        //if diagram consists of expanded subprocesses + collapsed subprocesses
                        //logical id of this subprocess doesn't exist yet (only the related Page Sheet is missing)
                        //in this case => don't create Numbers for it's child-elements
                        Visio.Shape spShape = visioDocument.VisioDocumentHelper.GetPageSheetBySubProcessShape(shapeToNumber.Shape);
                        if (spShape != null)
                        {
                            String subLogicalId = visioDocument.VisioDocumentHelper.GetLogicalIdByPageSheet(spShape);
                            // A collapsed subprocess's children live on the page sheet's own
                            // level; in hierarchical mode they count from 1 under the parent's
                            // number, so a child of "2.3" becomes "2.3.1".
                            if (subLogicalId != null && !subLogicalId.Equals(""))
                            {
                                String subProcessPrefix = prefix;
                                if (this.type == ElementNumberingHelper.NumberingType.Hierarchical)
                                {
                                    subProcessPrefix = shapeToNumber.NewNumber + ".";
                                }

                                CreateNumberShapesForProcessLevel(subLogicalId, subProcessPrefix, false);
                            }
                        }
                    }
                    if (recursive && shapeToNumber.Element is BPMNSubProcess 
                        && ((BPMNSubProcess)shapeToNumber.Element).IsExpanded)
                    {
                        //if sub process is expanded = not referenced => count elements in this order and than process
                        //the sub process logical flow
                        //the sub process numbering has to be calculated in following order:
                        //first add shapesToNumber in orders
                        //than process inner shapesToNumber in order
                        BPMNSubProcess subProcess = (BPMNSubProcess)shapeToNumber.Element;

                        String subProcessPrefix = prefix;
                        if (this.type == ElementNumberingHelper.NumberingType.Hierarchical)
                        {
                            subProcessPrefix = shapeToNumber.NewNumber + ".";
                        }

                        // Every shape of every inner element is marked Force so the nested call
                        // accepts it despite the expanded-subprocess rule at the top of the loop.
                        ArrayList subProcessShapeToNumList = new ArrayList();
                        foreach (BPMNElement ele in subProcess.GetGraphicalElements())
                        {
                            foreach (Visio.Shape sh in ele.Shapes)
                            {
                                ShapeToNumber shNum = new ShapeToNumber(this.order);
                                shNum.Shape = sh;
                                shNum.Element = ele;
                                shNum.Force = true;
                                shNum.NumberingColor = this.numberingColor;
                                shNum.Format = this.ConvertNumberingFormatToString(this.format);
                                subProcessShapeToNumList.Add(shNum);
                            }
                        }
                        subProcessShapeToNumList.Sort();
                        this.CreateNumberShapes(subProcessShapeToNumList, subProcessPrefix, false);
                    }
                
            }

            if (initialCall)
            {
                this.ProcessQueue();
            }
        }

        /// <summary>
        /// Entries are added only while a queue list exists.
        /// </summary>
        public void AddShapeToNumberToQueue(ShapeToNumber shapeToNumber)
        {
            if (this.listToNumber != null)
            {
                this.listToNumber.Add(shapeToNumber);
            }
        }

        /// <summary>
        /// Numbers one element found by the flow walk; all of its shapes share one number, and the
        /// counter moves once for the element, not once per shape.
        /// </summary>
        public void AddElementToNumber(BPMNElement bpmnElement, String prefix)
        {
            if (!IsElementTypeSelectedToNumber(bpmnElement))
            {
                return;
            }

            if (alreadyAddedElementsToQueue.Contains(bpmnElement))
            {
                return;
            }

            this.alreadyAddedElementsToQueue.Add(bpmnElement);

            // Reads the current value without advancing; the advance happens once after all shapes
            // are handled, or not at all after a SkipRemove answer.
            int maxNum = GetNextNumber(prefix, true);
            
            ArrayList al = new ArrayList();

            
            // An element can be drawn by several Visio shapes; each gets its own entry, marked
            // Force, with the same number.
            foreach (Visio.Shape sh in bpmnElement.Shapes)
            {
                ShapeToNumber shNum = new ShapeToNumber(order);
                shNum.Element = bpmnElement;
                shNum.Shape = sh;

                //ASSERT: we got a new number never used
                
                shNum.NewNumber = prefix + GetNumberInRightFormat(maxNum, format);
                shNum.Format = this.ConvertNumberingFormatToString(this.format);
                shNum.NumberingColor = this.numberingColor;
                
                shNum.Force = true;
                
                
                al.Add(shNum);
            }
            // Stays true unless a shape was skipped; after ForAll the remaining shapes of this
            // element go into the queue.
            bool setToNextNumber = true;
            foreach (ShapeToNumber shNum in al)
            {
                if (addToQueue)
                {
                    AddShapeToNumberToQueue(shNum);
                }
                else if (manuallyConfirmNumber)
                {
                    ManuallyConfirm m = CreateNumber(shNum, manuallyConfirmNumber);
                    if (m == ManuallyConfirm.ForAll)
                    {
                        addToQueue = true;
                    }
                    else if (m == ManuallyConfirm.Canceled)
                    {
                        numberingCanceled = true;
                    }
                    else if (m == ManuallyConfirm.SkipRemove)
                    {
                        // A skipped element's number is reused by the next element, except for a
                        // recursive hierarchical subprocess whose number its children use as a
                        // prefix.
                        if (!(recursive && bpmnElement is BPMNSubProcess &&
                            type == ElementNumberingHelper.NumberingType.Hierarchical))
                        {
                            setToNextNumber = false;
                        }
                    }
                }
            }

            // One advance per element, so with prefix "" and counter 4, an element with two shapes
            // gets "4" on both and the next element gets "5".
            if (setToNextNumber)
            {
                GetNextNumber(prefix);
            }
            
        }

        

        /// <summary>
        /// Writes the queued numbers; more than five entries go through a cancellable progress
        /// dialog driven by StepElementNumberer, five or fewer are written directly without
        /// confirmation.
        /// </summary>
        public void ProcessQueue()
        {
            if (this.listToNumber.Count > 5)
            {
                StepElementNumberer stepElementNumberer = new StepElementNumberer(this.listToNumber, this.visioDocument);
                ProgressForm progressForm = ProgressHelper.ShowProgress(stepElementNumberer, true, false,
                     CoreResourceHelper.Instance.GetStringValue("pm.elementnumbering.progress.form.caption"));
                // A cancel answer only ends this method; the queue list itself is left in place
                // until ClearQueue or InitOptions replaces it.
                if (progressForm.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }
            }
            else
            {
                if (listToNumber != null)
                {
                    foreach (ShapeToNumber shapeToNumber in listToNumber)
                    {
                        CreateNumber(shapeToNumber, false);
                    }
                }
            }
            
        }

        /// <summary>
        /// Replaces the queue with a new empty list, dropping entries not yet written.
        /// </summary>
        public void ClearQueue()
        {
            this.listToNumber = new ArrayList();
        }

        /// <summary>
        /// Writes one number: shows the confirmation form in manual mode, then for each shape of
        /// the element removes, reuses or rebuilds the number shape, stores the value in the NUMBER
        /// attribute and puts the shape on the numbers layer.
        /// </summary>
        public ManuallyConfirm CreateNumber(ShapeToNumber shapeToNumber, bool manuallyConfirmNumbers)
        {
            ManuallyConfirm mc = ManuallyConfirm.NotShown;

            SystemDefinedAttribute sda = shapeToNumber.Element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
            // The element's current value becomes OldNumber so the form can show old and new
            // numbers together.
            if (manuallyConfirmNumbers)
            {
                if (sda != null && sda.Value != null)
                {
                    shapeToNumber.OldNumber = sda.Value.ToString();
                }
                // A Canceled answer returns before any shape or attribute is changed; SkipRemove
                // removes the existing attribute right away.
                mc = ManuallyConfirmForm.SetShapeToNumber(shapeToNumber, visioDocument.VisioDocumentHelper);
                if (mc == ManuallyConfirm.Canceled)
                {
                    return mc;
                }
                else if (mc == ManuallyConfirm.SkipRemove)
                {
                    if (sda != null)
                    {
                        shapeToNumber.Element.RemoveSystemDefinedAttribute(sda);
                    }
                }
            }

            // The loop runs over every shape of the element, not just shapeToNumber.Shape, so all
            // shapes of one element carry the same number.
            foreach (Visio.Shape elementShape in shapeToNumber.Element.Shapes)
            {
                Visio.Shape numbershape = this.GetNumberShape(elementShape);

                bool deleteNumberShape = false;

                // If any layer the element shape belongs to is hidden, its number shape is deleted
                // instead of shown; Visio layer indexes are 1-based.
                for (short a = 1; a <= elementShape.LayerCount; a++)
                {
                    if (elementShape.get_Layer(a).get_CellsC((short)Visio.VisCellIndices.visLayerVisible).ResultIU == 0)
                    {
                        deleteNumberShape = true;
                        break;
                    }
                }

                // Hidden shapes and skipped elements lose their number shape and go on to the next
                // shape.
                if (deleteNumberShape || mc == ManuallyConfirm.SkipRemove)
                {
                    DeleteNumberShape(numbershape);
                    continue;
                }

                //check if numberingStyle is different from the original one. if so -> delete shape and create new one.
                string styleResult = String.Empty;

                if (numbershape != null)
                {
                    styleResult = VisioDocumentHelper.GetStringCustomProperty(numbershape, "Prop.numberingStyle");
                }

                // A shape with no number shape, or with a number shape made in another style, gets
                // a new one; the old one is deleted first so an element shape never holds two.
                if (numbershape == null || styleResult != style.ToString())
                {
                    if (numbershape != null)
                    {
                        DeleteNumberShape(numbershape);
                        numbershape = null;
                    }
                    
                    if (this.style == NumberingStyle.Notes)
                    {
                        numbershape = CreateNotesNumberShape(elementShape, shapeToNumber.Element);
                    }
                    else if (this.style == NumberingStyle.Brackets)
                    {
                        numbershape = CreateBracketsNumberShape(elementShape, shapeToNumber.Element);
                    }
                    else if (this.style == NumberingStyle.Alternate)
                    {
                        numbershape = CreateAlternateNumberShape(elementShape, shapeToNumber.Element);
                    }
                    else if (this.style == NumberingStyle.PM4)
                    {
                        numbershape = CreatePM4NumberShape(elementShape);
                    }
                }

                // The attribute is created only when a number shape will be filled, so skipped and
                // hidden shapes do not create one.
                if (sda == null)
                {
                    sda = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.NUMBER, shapeToNumber.Element);
                }
                
                
                // The format code from ConvertNumberingFormatToString is stored with the
                // attribute.
                sda.ChangeFormat(shapeToNumber.Format);

                if (numbershape != null)
                {
                    // Only the PM4 style takes the numbering color, as its fill; the other styles
                    // use fixed colors from their creation methods.
                    if (this.style == NumberingStyle.PM4)
                    {
                        ShapeUpdater.UpdateCustomPropertyWithoutQuotes(numbershape, "FillForegnd",
                        GetColorString(this.numberingColor));
                    }

                    //if sda has number = keep it
                    if (!alreadyNumberedElements.Contains(shapeToNumber.Element) || sda.Value == null)
                    {
                        // The first shape of an element in this run writes NewNumber; later shapes
                        // keep that value. An attribute with no value is filled every time.
                        sda.Value = shapeToNumber.NewNumber;
                        alreadyNumberedElements.Add(shapeToNumber.Element);

                    }
                    visioDocument.ShapeUpdater.SetShapeText(numbershape, sda.Value.ToString());

                    Visio.Layer layer = null;
                    try
                    {
                        // Looking up a layer that does not exist throws, so the exception is
                        // logged and the layer is created below.
                        layer = numbershape.ContainingPage.Layers[ElementNumberingHelper.LAYER_NAME];
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                        //Do nothing
                        //=> no layer exist => no exception needed
                    }

                    try
                    {
                        // CreateLayerForPage returns null without a license, in which case the
                        // shape is left off the layer.
                        if (layer == null)
                        {
                            layer = this.CreateLayerForPage(numbershape.ContainingPage);
                        }

                        if (layer != null)
                        {
                            layer.Add(numbershape, 1);
                        }
                    }
                    catch(Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                    }
                }
                else
                {
                    // No creator matched the style, so nothing can be shown; the method returns
                    // and any remaining shapes are left unchanged.
                    return mc;
                }
            }
            // Removes the attribute again after the loop for the skip case.
            if (mc == ManuallyConfirm.SkipRemove)
            {
                if (sda != null)
                {
                    shapeToNumber.Element.RemoveSystemDefinedAttribute(sda);
                }
            }
            return mc;
        }

        /// <summary>
        /// Builds a Visio color formula from the color's components; for example pure red gives
        /// "RGB(255,0,0)".
        /// </summary>
        private String GetColorString(Color c)
        {
            return "RGB(" + c.R + "," + c.G + "," + c.B + ")";
        }

        /// <summary>
        /// Refreshes number text only; missing number shapes are not created.
        /// </summary>
        public void UpdateNumberShapes(BPMNElement element)
        {
            this.UpdateNumberShapes(element, false);
        }

        /// <summary>
        /// Syncs the number shapes of an element with its NUMBER attribute; forceCreation also
        /// draws shapes for shapes that have a value but no number shape.
        /// </summary>
        public void UpdateNumberShapes(BPMNElement element, bool forceCreation)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            if (element == null)
            {
                return;
            }
            SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);

            foreach (Visio.Shape shape in element.Shapes)
            {
                Visio.Shape getNumberShape = GetNumberShape(shape);
                // Creation uses the preference color and the current style field, and goes through
                // CreateNumber without confirmation.
                if (sda != null && sda.Value != null && getNumberShape == null)
                {
                    if (forceCreation)
                    {
                        ShapeToNumber shNum = new ShapeToNumber();
                        shNum.Shape = shape;
                        shNum.Element = element;
                        shNum.Force = true;
                        shNum.NewNumber = sda.Value.ToString();
                        shNum.NumberingColor = Preferences.Instance.GetColor(Preferences.EntryId.NumberingColor);
                        this.CreateNumber(shNum, false);
                    }
                }
                // Existing number shapes only get their text refreshed; an attribute with no value
                // leaves them as they are.
                if (sda != null && sda.Value != null && getNumberShape != null)
                {
                    this.visioDocument.ShapeUpdater.SetShapeText(getNumberShape, sda.Value.ToString());
                }
            }
        }
        #endregion

        #region remove methods
        /// <summary>
        /// Clears numbers for the selected shapes; only the number shape inside each selected shape
        /// is deleted, although the whole element loses its attribute.
        /// </summary>
        public void RemoveNumberShapesForCurrentSelection(ICollection selection)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            foreach (Visio.Shape shape in selection)
            {
                // The visGetOrMakeGUID argument returns the shape's unique id, creating one when
                // the shape has none, and that id maps the shape to its element.
                BPMNElement element = this.visioDocument.ElementModel.GetElementByShapeId(shape.UniqueID[(short)Visio.VisUniqueIDArgs.visGetOrMakeGUID]);
                if (element != null)
                {
                    SystemDefinedAttribute attribute = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
                    if (attribute != null)
                    {
                        element.RemoveSystemDefinedAttribute(attribute);
                    }

                    Visio.Shape numberShape = this.GetNumberShape(shape);
                    this.DeleteNumberShape(numberShape);
                }
            }
        }

        /// <summary>
        /// Clears every number on the pages of one level: the numbers layer is rebuilt empty,
        /// visibility is re-read, and the number shapes and attributes of the level's objects are
        /// removed.
        /// </summary>
        public void RemoveNumberShapesForProcessLevel(String logicalId)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            foreach (Visio.Page p in this.visioDocument.Document.Pages)
            {
                String pageLogicalId = this.visioDocument.VisioDocumentHelper.GetLogicalIdByPageSheet(p.PageSheet);
                // The page-sheet logical id decides which pages belong to the level.
                if (pageLogicalId.Equals(logicalId))
                {
                    Visio.Layer l = null;
                    try
                    {
                        l = p.Layers[ElementNumberingHelper.LAYER_NAME];
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                        // Do nothing
                        // => no layer exist => no exception needed
                    }
                    if (l != null)
                    {
                        // Delete(0) removes the layer but keeps its member shapes; the number
                        // shapes themselves are deleted in the loop below.
                        l.Delete(0);
                    }
                    // An empty numbers layer is added back straight away, so later numbering finds
                    // the layer on this page.
                    p.Layers.Add(ElementNumberingHelper.LAYER_NAME);
                }
            }
            // The new layers take the visibility read from page 1, so all pages stay in step.
            this.UpdateLayers();

            // Number shapes are deleted before the attribute, and only BPMNElement objects have
            // shapes, while every object with a NUMBER attribute loses it.
            foreach (BPMNObject obj in this.visioDocument.VisioDocumentHelper.GetAllElementsByLogicalId(logicalId))
            {
                if (obj is BPMNElement)
                {
                    foreach (Visio.Shape shape in (obj as BPMNElement).Shapes)
                    {
                        this.DeleteNumberShape(this.GetNumberShape(shape));
                    }
                }
                SystemDefinedAttribute sda = obj.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
                if (sda != null)
                {
                    obj.RemoveSystemDefinedAttribute(sda);
                }
            }
        }

        /// <summary>
        /// Does the same as the level removal for every page and every element of the model.
        /// </summary>
        public void RemoveNumberShapesForWholeDiagram()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return;
            }

            foreach (Visio.Page page in visioDocument.Document.Pages)
            {
                Visio.Layer layer = null;
                try
                {
                    layer = page.Layers[ElementNumberingHelper.LAYER_NAME];
                }
                catch(Exception ex)
                {
                    PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                    //Do nothing
                    //=> no layer exist => no exception needed
                }
                if (layer !=null)
                {
                        // Delete(0) keeps the member shapes; they are deleted element by element
                        // below.
                        layer.Delete(0);
                }
                page.Layers.Add(ElementNumberingHelper.LAYER_NAME);
            }
            this.UpdateLayers();

            // Every element loses its number shapes and NUMBER attribute, whatever numbering run
            // created them.
            foreach (BPMNElement element in this.visioDocument.ElementModel.Elements)
            {
                foreach (Visio.Shape shape in element.Shapes)
                {
                    this.DeleteNumberShape(this.GetNumberShape(shape));
                }
                SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
                if (sda != null)
                {
                    element.RemoveSystemDefinedAttribute(sda);
                }
            }
        }

        /// <summary>
        /// Handles the deletion of a single number shape: when its parent element shape is not
        /// itself in the selection and no other number shape of the element is left, the element's
        /// NUMBER attribute is removed. Every exception is logged rather than thrown.
        /// </summary>
        public void RemoveNumberShape(Visio.Shape shape)
        {
            try
            {
                if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                {
                    return;
                }

                // The value 203 is the type tag FinishingNumberShape writes into Prop.id, so only
                // number shapes are handled here.
                if (VisioDocumentHelper.GetShapeTypeByShape(shape) == 203)
                {

                    Visio.Shape parent = (Visio.Shape)shape.Parent;
                    if (parent != null)
                    {
                        bool deleteAll = false;
                        // If the parent element shape is selected too, the whole element is being
                        // deleted, and its attribute is left alone.
                        foreach (Visio.Shape shTmp in visioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes())
                        {
                            if (shTmp == parent)
                            {
                                deleteAll = true;
                            }
                        }
                        // Other number shapes of the same element are counted; for example an
                        // element with two shapes keeps its number when only one of its number
                        // shapes is deleted.
                        if (!deleteAll)
                        {
                            BPMNElement element = this.visioDocument.ElementModel.GetElementByShapeId(parent.UniqueID[(short)Visio.VisUniqueIDArgs.visGetOrMakeGUID]);
                            int i = 0;
                            foreach (Visio.Shape sh in element.Shapes)
                            {
                                Visio.Shape se = GetNumberShape(sh);
                                if (se != null && se != shape)
                                {
                                    i++;
                                }
                            }
                            // No other number shape remains, so the stored value is removed as
                            // well.
                            if (i == 0)
                            {
                                element.RemoveSystemDefinedAttribute(element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER));
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                //not thrown all the times, so only write to logger and don't throw mb!
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
        }

        /// <summary>
        /// Number shapes are drawn on the element shape, so they are found among its direct
        /// sub-shapes by the type tag 203; the first match is returned, or null.
        /// </summary>
        public Visio.Shape GetNumberShape(Visio.Shape elementShape)
        {
                foreach (Visio.Shape sh in ((Visio.IVShape)elementShape).Shapes)
                {
                    int typeId = VisioDocumentHelper.GetShapeTypeId(sh);
                    if (typeId == 203)
                    {
                        return sh;
                    }
                }
                return null;
        }
        #endregion

        #region create number shape methods
        /// <summary>
        /// Builds the "Notes" number shape: the base rectangle plus lines and two corner arcs, each
        /// tied by formulas to the number shape's width and height so they stay in place as the
        /// text widens.
        /// </summary>
        public Visio.Shape CreateNotesNumberShape(Visio.Shape elementShape, BPMNElement element)
        {
            Visio.Shape numberShape = this.CreateInitialNumberShape(elementShape, element, "-0.5mm", "3.3mm");

            // Each line is created at zero size and then placed by formulas that name
            // numberShape.NameID, so its ends follow the number shape's size.
            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0", numberShape.NameID + "!Height*0",
                numberShape.NameID + "!Width", numberShape.NameID + "!Height*0", 0, 0.72, "RGB(166,166,166)");

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0", numberShape.NameID + "!Height*0",
                numberShape.NameID + "!Width*0", numberShape.NameID + "!Height-0.7mm", 90, 0.72, "RGB(166,166,166)");

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width", numberShape.NameID + "!Height*0",
                numberShape.NameID + "!Width", numberShape.NameID + "!Height-0.7mm", 90, 0.72, "RGB(166,166,166)");

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), "0.5mm", numberShape.NameID + "!Height",
                numberShape.NameID + "!Width-0.5mm", numberShape.NameID + "!Height", 0, 0.72, Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), "0.1mm", numberShape.NameID + "!Height-0.25mm",
                numberShape.NameID + "!Width-0.1mm", numberShape.NameID + "!Height-0.25mm", 0, 0.72, "RGB(255,223,94)");

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), "0mm", numberShape.NameID + "!Height-0.5mm",
                numberShape.NameID + "!Width", numberShape.NameID + "!Height-0.5mm", 0, 0.72, "RGB(255,204,0)");

            // The two quarter arcs round the corners; their heights of 0.2 and -0.2 mm bend them
            // in opposite directions, and the following UpdateLine calls place their ends.
            Visio.Shape edge = numberShape.DrawQuarterArc(0, 0, 0.1, 0.1, Visio.VisArcSweepFlags.visSWEEP_CCW);
            this.UpdateArc(edge, "Width*1", "Height*0", "Width*0.5", "Height*1",
                           "_ELLIPSE_THETA(-0.7854,1,0.0278,0.0058,Width,Height)", "_ELLIPSE_ECC(-0.7854,1,0.0278,0.0058,Width,Height,Geometry1.C2)", 0.2);
            this.UpdateLine(edge, "0.05mm", numberShape.NameID + "!Height-0.6mm", "0.5mm",
                numberShape.NameID + "!Height+0.05mm", 315, 0.72, Constants.ITP_COLOR);

            Visio.Shape edge2 = numberShape.DrawQuarterArc(0, 0, 0.1, 0.1, Visio.VisArcSweepFlags.visSWEEP_CCW);
            this.UpdateArc(edge2, "Width*1", "Height*0", "Width*0.5", "Height*1",
                           "_ELLIPSE_THETA(-0.7854,1,0.0278,0.0058,Width,Height)", "_ELLIPSE_ECC(-0.7854,1,0.0278,0.0058,Width,Height,Geometry1.C2)", -0.2);
            this.UpdateLine(edge2, numberShape.NameID + "!Width-0.05mm", numberShape.NameID + "!Height-0.6mm",
                numberShape.NameID + "!Width-0.5mm", numberShape.NameID + "!Height+0.05mm", 225, 0.72, Constants.ITP_COLOR);

            // The style name stored here is what CreateNumber compares to decide whether the shape
            // must be rebuilt.
            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(numberShape, "Prop.numberingStyle", ElementNumberingHelper.NumberingStyle.Notes.ToString());

            this.FinishingNumberShape(numberShape);
            return numberShape;
        }

        /// <summary>
        /// Builds the "Brackets" style: four diagonal lines, two at each end, meeting at half
        /// height and reaching 1.65 mm inward.
        /// </summary>
        public Visio.Shape CreateBracketsNumberShape(Visio.Shape elementShape, BPMNElement element)
        {
            Visio.Shape numberShape = this.CreateInitialNumberShape(elementShape, element, "-0.2mm", "3.3mm");

            // Left bracket: both lines start at the left edge at half height and end 1.65 mm in,
            // at the top and at the bottom.
            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0",
                numberShape.NameID + "!Height*0.5", "1.65mm", numberShape.NameID + "!Height*1", 315, 0.75,
                Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0",
                numberShape.NameID + "!Height*0.5", "1.65mm", numberShape.NameID + "!Height*0", 225, 0.75,
                Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*1",
                numberShape.NameID + "!Height*0.5", numberShape.NameID + "!Width*1-1.65mm",
                numberShape.NameID + "!Height*0", 135, 0.75, Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*1",
                numberShape.NameID + "!Height*0.5", numberShape.NameID + "!Width*1-1.65mm",
                numberShape.NameID + "!Height*1", 45, 0.75, Constants.ITP_COLOR);

            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(numberShape, "Prop.numberingStyle", ElementNumberingHelper.NumberingStyle.Brackets.ToString());

            this.FinishingNumberShape(numberShape);
            return numberShape;
        }

        /// <summary>
        /// Builds the "Alternate" style: grey top and bottom lines inset by 0.33 mm, colored 0.33
        /// mm end pieces and full-height side lines.
        /// </summary>
        public Visio.Shape CreateAlternateNumberShape(Visio.Shape elementShape, BPMNElement element)
        {
            Visio.Shape numberShape = this.CreateInitialNumberShape(elementShape, element, "-0.2mm", "2.8mm");

            // This overload passes pattern "23" to draw these grey lines in that line pattern; the
            // colored pieces below use the default pattern.
            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), "0.33mm", numberShape.NameID + "!Height*1",
                numberShape.NameID + "!Width*1-0.33mm", numberShape.NameID + "!Height*1", 0, 0.72, "RGB(217,217,217)", "23");

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), "0.33mm", numberShape.NameID + "!Height*0",
                numberShape.NameID + "!Width*1-0.33mm", numberShape.NameID + "!Height*0", 0, 0.72, "RGB(217,217,217)", "23");

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0",
                numberShape.NameID + "!Height*1", "0.33mm", numberShape.NameID + "!Height*1", 0, 0.75, Constants.ITP_COLOR);
            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0",
                numberShape.NameID + "!Height*0", "0.33mm", numberShape.NameID + "!Height*0", 0, 0.75, Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*1-0.33mm",
                numberShape.NameID + "!Height*1", numberShape.NameID + "!Width*1", numberShape.NameID + "!Height*1",
                0, 0.75, Constants.ITP_COLOR);
            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*1-0.33mm",
                numberShape.NameID + "!Height*0", numberShape.NameID + "!Width*1", numberShape.NameID + "!Height*0",
                0, 0.75, Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*0",
                numberShape.NameID + "!Height*1", numberShape.NameID + "!Width*0", numberShape.NameID + "!Height*0",
                90, 0.75, Constants.ITP_COLOR);

            UpdateLine(numberShape.DrawLine(0, 0, 0, 0), numberShape.NameID + "!Width*1",
                numberShape.NameID + "!Height*1", numberShape.NameID + "!Width*1",
                numberShape.NameID + "!Height*0", 90, 0.75, Constants.ITP_COLOR);

            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(numberShape, "Prop.numberingStyle", ElementNumberingHelper.NumberingStyle.Alternate.ToString());

            this.FinishingNumberShape(numberShape);
            return numberShape;
        }

        /// <summary>
        /// Creates the number rectangle shared by the Notes, Brackets and Alternate styles,
        /// positioned relative to the element by formulas and converted to a group so the style's
        /// lines become its sub-shapes.
        /// </summary>
        private Visio.Shape CreateInitialNumberShape(Visio.Shape elementShape, BPMNElement element, String txtPinY, String height)
        {
            // Drawn at zero size on the element shape; the formulas below set its real position
            // and size, which also makes it a sub-shape where GetNumberShape looks for it.
            Visio.Shape numberShape = elementShape.DrawRectangle(0, 0, 0, 0);

            // SetFormulas reads the key array in groups of three, one group per argument, in the
            // same order; 57 keys make 19 groups for the 19 arguments, so both arrays must change
            // together.
            Array formulaKeys = new short[]
                {1, 1, 0, 1, 1, 1, 1, 1, 6, 1, 1, 4, 1, 1, 5, 1, 1, 2, 1, 1, 3,
                 10, 0, 0, 10, 0, 1, 3, 0, 7, 1, 12, 1, 1, 15, 12, 1, 15, 1, 1, 15, 0,
                 1, 3, 0, 1, 3, 2, 1, 17, 9, 1, 2, 3, 1, 22, 1};

            // Position and angle formulas refer to the element shape by NameID, so the number
            // moves and turns with it; the width grows with the text and is held between 6.6 mm
            // and 40 mm.
            Array formulaArguments = new object[]
               {
                    GetNumberingShapePinX(elementShape, element),
                    GetNumberingShapePinY(elementShape, element),
                    (element is BPMNConnectingObject ? "-" + elementShape.NameID + "!Angle" : "0"),//angle, for adopting angle of next layer
                    GetNumberingShapeLocPinX(element),
                    GetNumberingShapeLocPinY(element),//loc pin y
                    "GUARD(MIN(40mm, MAX(6.6mm,TEXTWIDTH(TheText))))",
                    height,
                    "0", "1",
                    "7pt", txtPinY, "0", "1", "1",
                    "RGB(255,255,255)", "1", "8", "0.3mm", "1" };
            // Universal syntax makes Visio read the formulas in its locale-independent form, so
            // "7pt" and "0.3mm" parse the same in any UI language.
            numberShape.SetFormulas(ref formulaKeys, ref formulaArguments, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);

            // On Visio 2007 and later, two more cells are set to "1"; the inline comment marks
            // them as center and vertical-center format.
            if (VisioApplication.IsVisio2007OrHigher())
            {
                Array updates = new short[] { 1, 15, 18, 1, 15, 19 };
                Array argument2007 = new object[] { "1", "1" }; //format for center & vcenter

                numberShape.SetFormulas(ref updates, ref argument2007, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);
            }

            // Grouping comes before any DrawLine call, so the lines the style methods draw
            // afterwards land inside this group.
            numberShape.ConvertToGroup();

            return numberShape;
        }

        /// <summary>
        /// Brings the shape to the front, then tags it with type 203 in Prop.id, the fixed NameU
        /// and a shape version; the tag is what GetNumberShape and RemoveNumberShape look for, so
        /// every created number shape must pass through here.
        /// </summary>
        private void FinishingNumberShape(Visio.Shape numberShape)
        {
            numberShape.BringToFront();
            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(numberShape, "Prop.id", 203 + "");
            numberShape.NameU = SHAPE_NUMBER_NAMEU;
            ShapeUpdater.UpdateCustomProperty(numberShape, "Prop.shapeVersion", "500");

        }

        /// <summary>
        /// Chooses the anchor point of the number on the element: a connection point for
        /// connectors, the right edge less 2 mm for activities, swimlanes and groups, a fixed 2 mm
        /// for text annotations, the center otherwise.
        /// </summary>
        private String GetNumberingShapePinX(Visio.Shape elementShape, BPMNElement element)
        {
            if (element is BPMNConnectingObject)
            {
                if (element is BPMNSequenceFlow)
                {
                    return elementShape.NameID + "!Connections.X3";
                }
                else
                {
                    //for message flow and association
                    return elementShape.NameID + "!Connections.X1";
                }
            }
            // Combined with the "Width*1" local pin, the number's right edge sits 2 mm inside the
            // element's right edge.
            if (element is BPMNActivity || element is BPMNSwimlane || element is BPMNGroup)
            {
                return elementShape.NameID + "!Width*1-2mm";
            }
            // A text annotation takes the constant "2mm" with the "Width*0" local pin, so the
            // number's left edge sits 2 mm from the annotation's left.
            if (element is BPMNTextAnnotation)
            {
                return "2mm";
            }
            return elementShape.NameID + "!Width*0.5";
        }

        /// <summary>
        /// Connectors take the same connection point as in PinX; other elements anchor 0.3 mm above
        /// their top edge.
        /// </summary>
        private String GetNumberingShapePinY(Visio.Shape elementShape, BPMNElement element)
        {
            if (element is BPMNConnectingObject)
            {
                if (element is BPMNSequenceFlow)
                {
                    return elementShape.NameID + "!Connections.Y3";
                }
                else
                {
                    return elementShape.NameID + "!Connections.Y1";
                }
            }
            // With the "Height*0" local pin the number's bottom edge rests 0.3 mm above the
            // element's top.
            return elementShape.NameID + "!Height*1+0.3mm";
        }

        /// <summary>
        /// The local pin is the point on the number shape that is put on the anchor: the center for
        /// connectors, gateways, data objects and events, the right edge for activities, swimlanes
        /// and groups, the left edge otherwise.
        /// </summary>
        private String GetNumberingShapeLocPinX(BPMNElement element)
        {
            if ((element is BPMNConnectingObject ||
                 element is BPMNGateway || element is BPMNDataObject || element is BPMNEvent))
            {
                return "Width*0.5";
            }
            if (element is BPMNActivity || element is BPMNSwimlane || element is BPMNGroup)
            {
                return "Width*1";
            }

            return "Width*0";
        }

        /// <summary>
        /// Connectors center the number on their connection point; all others sit on its bottom
        /// edge.
        /// </summary>
        private String GetNumberingShapeLocPinY(BPMNElement element)
        {
            if (element is BPMNConnectingObject)
            {
                return "Height*0.5";
            }
            return "Height*0";
        }

        /// <summary>
        /// Sets seven formulas on an arc shape in one SetFormulas call; the height is given in
        /// millimetres and converted by VisioHelper.
        /// </summary>
        private void UpdateArc(Visio.Shape shape, string x, string y, string a, string b, string c, string d, double height)
        {
            Array formulaKeys = new short[] { 10, 2, 0, 10, 2, 1, 10, 2, 2,
			10, 2, 3, 10, 2, 4, 10, 2, 5, 1,1,3};

            Array formulaArguments = new object[] { x,y,a, b, c, d, VisioHelper.Instance.VisioMm(height)};

            shape.SetFormulas(ref formulaKeys, ref formulaArguments, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);
        }

        /// <summary>
        /// Same as the overload below with the line pattern "1".
        /// </summary>
        private void UpdateLine(Visio.Shape shape, String beginX, String beginY, String endX, String endY,
            double angle, double lineWeight, String lineColor)
        {

            UpdateLine(shape, beginX, beginY, endX, endY, angle, lineWeight, lineColor, "1");
        }

        /// <summary>
        /// Places a drawn line and sets its angle, weight, color and pattern in one SetFormulas
        /// call; weight, color and pattern are wrapped in GUARD so that Visio keeps those cells
        /// unchanged when the shape is edited.
        /// </summary>
        private void UpdateLine(Visio.Shape shape, String beginX, String beginY, String endX, String endY,
            double angle, double lineWeight, String lineColor, String linePattern)
        {

            Array keys = new short[] {1,4,0,1,4,1, //beginX,beginY
			        1,4,2,1,4,3, //endX,endY
                1,1,6, // angle
                1,2,0,1,2,1,1,2,2, // lineWeight
                1,17,9};

            // The nine arguments match the nine key triples in order; the angle and weight are
            // converted by VisioHelper into Visio's degree and point notation.
            Array args = new object[] { beginX, beginY, endX, endY, VisioHelper.Instance.VisioDegrees(angle), 
                                "GUARD(" + VisioHelper.Instance.VisioPoints(lineWeight) + ")" , "GUARD(" + lineColor + ")", "GUARD(" + linePattern + ")", "8"};

            shape.SetFormulas(ref keys, ref args, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);


        }


        /// <summary>
        /// Builds the PM4 style as one rectangle without grouping or extra lines; its anchor comes
        /// from CalculatePinX and CalculatePinY, and its fill color is set later by CreateNumber.
        /// </summary>
        public Visio.Shape CreatePM4NumberShape(Visio.Shape elementShape)
        {
            // Here 1D shapes are told apart by the Visio shape itself, not by the element type as
            // in the other styles.
            bool is1D = VisioDocumentHelper.Is1dShape(elementShape);
            Visio.Shape numberShape = elementShape.DrawRectangle(0, 0, 0, 0);

            Array formulaKeys = new short[]
                {1, 1,  0, 1, 1,  1, 1, 1,  6, 1, 1,
					   4, 1, 1,  5, 1, 1,  2, 1, 1,  3, 3, 0, 0, 3, 0, 7, 3, 0, 1, 
			    4, 0, 6, 1, 2, 2, 1, 2, 0, 1, 2, 1, 1, 2, 3, 1, 3, 0, 1, 3, 1, 1, 3, 2, 1, 17, 9};

            // The width follows the text between 10 mm and 30 mm, the height is the text height
            // less 2 mm but at least 4 mm; as with the other styles there are 19 key triples for
            // 19 arguments.
            Array formulaArguments = new object[]
               {
                    CalculatePinX(elementShape),
                    CalculatePinY(elementShape),
                    (is1D ? "-" + elementShape.NameID + "!Angle" : "0"),//angle, for adopting angle of next layer
                    (is1D ? "Width*0.5" : "Width*1"), (is1D ? "Height*0.5" : "Height*0"), //locPinX, locPinY
                    "MIN(30mm, MAX(10 mm,TEXTWIDTH(TheText)))",
                    "MAX(4mm, TEXTHEIGHT(TheText,TxtWidth) - 2mm)",
                    "0", "8pt", "0",
                    "1", "1", "0.24pt", "0", "2mm",
                    "RGB(204,255,204)",
                    "0", "1", "8" };
            numberShape.SetFormulas(ref formulaKeys, ref formulaArguments, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);

            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(numberShape, "Prop.numberingStyle", ElementNumberingHelper.NumberingStyle.PM4.ToString());

            this.FinishingNumberShape(numberShape);
            return numberShape;
        }

        /// <summary>
        /// Anchor X for the PM4 style: 1D shapes use connection point X3 when their shape type is 8
        /// and X1 otherwise; 2D shapes use their right edge.
        /// </summary>
        public static String CalculatePinX(Visio.Shape elementShape)
        {
            int shapeType = VisioDocumentHelper.GetShapeTypeByShape(elementShape);

            if (VisioDocumentHelper.Is1dShape(elementShape))
            {
                if (shapeType == 8)
                {
                    return elementShape.NameID + "!Connections.X3";
                }
                else
                {
                    return elementShape.NameID + "!Connections.X1"; ;
                }
            }
            return elementShape.NameID + "!Width*1";
        }

        /// <summary>
        /// Anchor Y for the PM4 style, following the same rule as CalculatePinX; 2D shapes use
        /// their top edge.
        /// </summary>
        public static String CalculatePinY(Visio.Shape elementShape)
        {
            int shapeType = VisioDocumentHelper.GetShapeTypeByShape(elementShape);

            if (VisioDocumentHelper.Is1dShape(elementShape))
            {
                if (shapeType == 8)
                {
                    return elementShape.NameID + "!Connections.Y3";
                }
                else
                {
                    return elementShape.NameID + "!Connections.Y1"; ;
                }
            }
            return elementShape.NameID + "!Height*1";
        }
        #endregion

        #region util methods
        /// <summary>
        /// Turns a counter value into its display form; decimal for Normal, NumberConverter for the
        /// Roman and alphabetical styles, with the lower variants lowercased using the "en"
        /// culture. An unknown format yields an empty string.
        /// </summary>
        private static String GetNumberInRightFormat(int number, ElementNumberingHelper.NumberingFormat format)
        {
            String formattedString = "";
            if (format == ElementNumberingHelper.NumberingFormat.Normal)
            {
                formattedString = number + "";
            }
            else if (format == ElementNumberingHelper.NumberingFormat.RomanUpper)
            {
                formattedString = NumberConverter.ConvertFromDecimalToRoman(number);
            }
            else if (format == ElementNumberingHelper.NumberingFormat.AlphabeticalUpper)
            {
                formattedString = NumberConverter.ConvertFromDecimalToAlphabetical((ulong)number);
            }
            else if (format == ElementNumberingHelper.NumberingFormat.RomanLower)
            {
                formattedString = NumberConverter.ConvertFromDecimalToRoman(number).ToLower(CultureInfo.CreateSpecificCulture ("en"));
            }
            else if (format == ElementNumberingHelper.NumberingFormat.AlphabeticalLower)
            {
                formattedString = NumberConverter.ConvertFromDecimalToAlphabetical((ulong)number).ToLower(CultureInfo.CreateSpecificCulture ("en"));
            }
            return formattedString;
        }

        /// <summary>
        /// Gives the one-character format code stored in the NUMBER attribute through ChangeFormat;
        /// an unknown format yields an empty string.
        /// </summary>
        public String ConvertNumberingFormatToString(ElementNumberingHelper.NumberingFormat numberingFormat)
        {
            if (numberingFormat == ElementNumberingHelper.NumberingFormat.AlphabeticalLower)
            {
                return "a";
            }
            else if (numberingFormat == ElementNumberingHelper.NumberingFormat.AlphabeticalUpper)
            {
                return "A";
            }
            else if (numberingFormat == ElementNumberingHelper.NumberingFormat.RomanLower)
            {
                return "i";
            }
            else if (numberingFormat == ElementNumberingHelper.NumberingFormat.RomanUpper)
            {
                return "I";
            }
            else if (numberingFormat == ElementNumberingHelper.NumberingFormat.Normal)
            {
                return "1";
            }
            return "";
        }

        /// <summary>
        /// A new selector is built from the ElementTypesToNumber value on every call, so a change
        /// to that value takes effect at once.
        /// </summary>
        private bool IsElementTypeSelectedToNumber(BPMNElement element)
        {
            BPMNElementTypeSelector st = new BPMNElementTypeSelector(this.elementTypesToNumber);
            return st.IsElementSelected(element);
        }

        private int GetNextNumber(String prefix)
        {
            return GetNextNumber(prefix, false);
        }

        /// <summary>
        /// Returns the current value for the prefix, starting at 1 for a new prefix, and stores
        /// value plus 1 unless noIncrement is set. For example, a first call for "3." returns 1 and
        /// leaves 2.
        /// </summary>
        private int GetNextNumber(String prefix, bool noIncrement)
        {
            int number = 1;
            if (counter.ContainsKey(prefix))
            {
                number = ((int)counter[prefix]);
            }
            if (!noIncrement)
            {
                counter[prefix] = (number + 1);
            }
            
            return number;
        }

        /// <summary>
        /// Deletes a number shape, ignoring null and any error from Delete.
        /// </summary>
        private void DeleteNumberShape(Visio.Shape numberShape)
        {
            if (numberShape == null)
            {
                return;
            }
            // On a visible document the before-delete handler is turned off around the deletion
            // and turned on again afterwards, so deletions made here do not run the document's
            // delete handling.
            if (this.visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)this.visioDocument).DisableBeforeShapeDeleteEventHandler();
            }
            try
            {
                numberShape.Delete();
            }
            catch
            {
            }
            if (this.visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument)this.visioDocument).EnableBeforeShapeDeleteEventHandler();
            }
        }
        #endregion

        #region events
        /// <summary>
        /// The flag prevents a second subscription, which would make each attribute change refresh
        /// the shapes twice.
        /// </summary>
        public void AddEvents(EventProvider eventProvider)
        {
            if (this.eventHandlersAdded)
            {
                return;
            }
            eventProvider.SystemDefinedAttributeValueChanged += this.systemDefinedAttributeChangedEventHandler;
            eventProvider.SystemDefinedAttributeRemoved += this.systemDefinedAttributeChangedEventHandler;
            this.eventHandlersAdded = true;
        }

        /// <summary>
        /// Unsubscribes only when subscribed, and clears the flag so AddEvents can subscribe again.
        /// </summary>
        public void RemoveEvents(EventProvider eventProvider)
        {
            if (!this.eventHandlersAdded)
            {
                return;
            }
            eventProvider.SystemDefinedAttributeValueChanged -= this.systemDefinedAttributeChangedEventHandler;
            eventProvider.SystemDefinedAttributeRemoved -= this.systemDefinedAttributeChangedEventHandler;
            this.eventHandlersAdded = false;
        }

        /// <summary>
        /// Both value changes and removals land here; only NUMBER attributes held by a BPMNElement
        /// cause a text refresh, and no number shapes are created.
        /// </summary>
        private void SystemDefinedAttributeChanged(SystemDefinedAttribute sda)
        {
            if (sda.AttrType == SystemDefinedAttribute.AttributeType.NUMBER)
            {
                object obj = sda.AttributeHolder;
                if (obj is BPMNElement)
                {
                    this.UpdateNumberShapes((BPMNElement)obj);
                }
            }

        }
        #endregion

        #region other methods

        /// <summary>
        /// Maps a style to its localized display name through resource keys; a style without a key
        /// yields an empty string.
        /// </summary>
        public static String GetLocalizedStringByStyle(ElementNumberingHelper.NumberingStyle numberingStyle)
        {
            String sRet = String.Empty;
            if (numberingStyle == ElementNumberingHelper.NumberingStyle.PM4)
            {
                sRet = CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.pm4");
            }
            else if (numberingStyle == ElementNumberingHelper.NumberingStyle.Notes)
            {
                sRet = CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.notes");
            }
            else if (numberingStyle == ElementNumberingHelper.NumberingStyle.Brackets)
            {
                sRet = CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.brackets");
            }
            else if (numberingStyle == ElementNumberingHelper.NumberingStyle.Alternate)
            {
                sRet = CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.alternate");
            }
            return sRet;
        }




        #endregion
    }

    
}
