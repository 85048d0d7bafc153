using System;
using System.Collections;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using Interop.Word;
using Microsoft.Win32;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
    /// <summary>
    /// Description of PoolPattern
    /// </summary>
    public class PoolPattern : DocumentPattern
    {
        /// <summary>
        /// string id for pool pattern
        /// </summary>
        public const string DOCPATTERN_POOL = "pool";

        /// <summary>
        /// whether to create a hierarchical structure of diagrams, pools, activities
        /// </summary>
        private bool hierarchical;

        /// <summary>
        /// whether to include incoming and outgoing messages of pools
        /// </summary>
        private bool messages;

        /// <summary>
        /// maps an elements ID to an outline level in word (corresponds to heading levels in word)
        /// </summary>
        private Hashtable outlineLevels = new Hashtable();

        /// <summary>
        /// constructor which reads pattern attributes from parameter table
        /// </summary>
        /// <param name="parameters">parameter table with attributes key=&lt;ID of the attribute&gt;,value=&lt;value of the atttribute&gt;</param>
        public PoolPattern(Hashtable parameters, VisioDocument visioDocument)
            : base(visioDocument)
        {
            this.parameters = parameters;
            ReadParameters(parameters);
        }

        /// <summary>
        /// This constructor leaves parameters unread and both flags false.
        /// </summary>
        public PoolPattern(VisioDocument visioDocument)
            : base(visioDocument)
        {
        }

        /// <summary>
        /// standard copy constructor
        /// </summary>
        /// <param name="other">the object to clone</param>
        public PoolPattern(PoolPattern other)
            : base(other)
        {
            // Only the two pool-specific flags are copied here. The outlineLevels table starts
            // empty in the clone.
            Hierarchical = other.Hierarchical;
            Messages = other.Messages;
        }

        public override string Name
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool"); }
        }

        /// <summary>
        /// Getter and Setter for hierarchical property
        /// </summary>
        public bool Hierarchical
        {
            get { return hierarchical; }
            set { hierarchical = value; }
        }

        /// <summary>
        /// Getter and Setter for messages property
        /// </summary>
        public bool Messages
        {
            get { return messages; }
            set { messages = value; }
        }

        /// <summary>
        /// Prepares an ArrrayList of all elements of the pool tree respecting the selected attributes and filters.
        /// </summary>
        /// <param name="elements">list of elements from which the selected elements are returned</param>
        /// <param name="currentOutlineLevel">the outline level of the elements in word</param>
        /// <returns>all selected elements of the include pools and all their children</returns>
        private ArrayList PrepareElements(ICollection elements, int currentOutlineLevel)
        {
            ArrayList returnList = new ArrayList();
            foreach (BPMNElement element in elements)
            {
                // outlineLevels doubles as a visited set. An element reached a second time, for
                // example through a pool and again from the caller's list, is skipped, so it is
                // written once and keeps the level of its first visit. The table is never cleared
                // in this class, so an element already seen in an earlier run on the same instance
                // is skipped too.
                if (!outlineLevels.ContainsKey(element.GetId()))
                {
                    //if element selected
                    if ((SelectedElementTypes == null)
                        || SelectedElementTypes.IsElementSelected(element))
                    {
                        //blindtext or
                        //no blindtext but element is numbered or element is pool
                        //(pools are never blindtext)
                        if (!(element is BPMNProcess)
                            && (!OnlyNumbered
                                || element.GetSystemDefinedAttributeByType(
                                       SystemDefinedAttribute.AttributeType.ID) != null
                                || element is BPMNPool)
                            )
                        {
                            //hidden or
                            //no hidden but visible or element is pool
                            //(pools are never hidden)
                            if (!OnlyVisible
                                || VisioDocument.VisioDocumentHelper.IsAnyShapeOfElementVisible(element)
                                || element is BPMNPool)
                            {
                                returnList.Add(element);

                                // The level is recorded before recursing, so ProcessElement can
                                // look it up later by ID. Every element that
                                // ProcessElement(BPMNElement) receives must have passed through
                                // here, or the cast of a missing entry fails.
                                outlineLevels.Add(element.GetId(), currentOutlineLevel);

                                //if recursive generate all children of pool
                                if (Recursive && element is BPMNPool)
                                {
                                    BPMNPool pool = (BPMNPool)element;
                                    // Pool children always go one level deeper, whatever
                                    // Hierarchical says. Only subprocess children depend on the
                                    // flag.
                                    int outlineLevel = currentOutlineLevel + 1;
                                    ArrayList poolElements =
                                        new ArrayList(pool.GetProcess().GetGraphicalElements());
                                    //sort possible child elements
                                    if (poolElements.Count > 0)
                                    {
                                        poolElements.Sort(SortComparer);

                                        ArrayList elementList =
                                            PrepareElements(poolElements, outlineLevel);
                                        if (elementList != null)
                                        {
                                            returnList.AddRange(elementList);
                                        }
                                    }
                                }
                                //if recursive generate all children of subprocess
                                if (Recursive && element is BPMNSubProcess)
                                {
                                    BPMNSubProcess subProcess = (BPMNSubProcess)element;
                                    // Without Hierarchical, subprocess children share their
                                    // subprocess's level. With a pool at level 1, a subprocess
                                    // inside is at 2, and its children are at 2 in flat mode and 3
                                    // in hierarchical mode.
                                    int outlineLevel = currentOutlineLevel;
                                    if (Hierarchical)
                                    {
                                        outlineLevel++;
                                    }
                                    ArrayList poolElements =
                                        new ArrayList(subProcess.GetGraphicalElements());
                                    //sort possible child elements
                                    if (poolElements.Count > 0)
                                    {
                                        poolElements.Sort(SortComparer);

                                        ArrayList elementList =
                                            PrepareElements(poolElements, outlineLevel);
                                        if (elementList != null)
                                        {
                                            returnList.AddRange(elementList);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // In hierarchical mode the depth-first order is kept so children stay under their pool
            // or subprocess. Otherwise the whole flat list is re-sorted with the same comparer, so
            // children of all pools at this level interleave by sort order.
            if (!Hierarchical)
            {
                returnList.Sort(SortComparer);
            }
            return returnList;
        }

        public override bool CreatePreviewDocumentation()
        {
            ArrayList elements = new ArrayList();

            elements.Add(BPMNElementFactory.GetInstance().CreatePool());
            elements.Add(BPMNElementFactory.GetInstance().CreateStartEvent());
            elements.Add(BPMNElementFactory.GetInstance().CreateIntermediateEvent());
            elements.Add(BPMNElementFactory.GetInstance().CreateEndEvent());
            elements.Add(BPMNElementFactory.GetInstance().CreateTask());
            elements.Add(BPMNElementFactory.GetInstance().CreateCollapsedSubProcess());
            elements.Add(BPMNElementFactory.GetInstance().CreateExpandedSubProcess());
            elements.Add(BPMNElementFactory.GetInstance().CreateGateway());
            elements.Add(BPMNElementFactory.GetInstance().CreateSequenceFlow());
            elements.Add(BPMNElementFactory.GetInstance().CreateMessageFlow());
            elements.Add(BPMNElementFactory.GetInstance().CreateTextAnnotation());
            elements.Add(BPMNElementFactory.GetInstance().CreateAssociation());
            elements.Add(BPMNElementFactory.GetInstance().CreateDataObject());
            elements.Add(BPMNElementFactory.GetInstance().CreateGroup());
            elements.Add(BPMNElementFactory.GetInstance().CreateLane());

            // The start offset and the offset after the new empty paragraph are kept so the
            // leading span can be hidden once the preview is written, and the range is moved back
            // to the start at the end.
            int patternBeginOffset = WordRange.Start;
            WordRange.InsertParagraphAfter();
            int patternInsertOffset = WordRange.End;
            // Collapsing the range to its end makes the next paste insert after the previous
            // content instead of replacing it. Every insertion below repeats this step for the
            // same reason.
            WordRange.Start = WordRange.End;

            if (elements != null && elements.Count > 0)
            {
                foreach (BPMNElement element in elements)
                {
                    //if element selected
                    if ((SelectedElementTypes == null)
                        || SelectedElementTypes.IsElementSelected(element))
                    {
                        // Preview levels are relative to the pattern's base OutlineLevel. Only the
                        // pool sits at the base, and every other sample element goes one level
                        // below it, mirroring the pool-and-children layout of the real output.
                        int outlineLevel = OutlineLevel;

                        //increment outline level except if the element itself is the pool
                        if (!(element is BPMNPool))
                            outlineLevel++;

                        try
                        {
                            VisioDocument.Doclets.CopyDocletAsRange(this,element);
                            WordRange.Paste();

                            UpdateOutlineLevel(WordRange.Duplicate, outlineLevel);
                            WordRange.Start = WordRange.End;
                        }
                        catch
                        {
                            WordRange.InsertAfter("<error during insertion of element>");
                            WordRange.Start = WordRange.End;
                        }

                        // The preview shows only one sample message flow under the incoming
                        // heading. The real output writes both an incoming and an outgoing
                        // section, and each one appears only when there are flows.
                        if (element is BPMNPool && Messages)
                        {
                            // The message heading sits one level below the pool and the flows a
                            // further level down. With the pool at 1, the heading is at 2 and the
                            // flows are at 3.
                            int childLevel = outlineLevel + 1;
                            WordRange.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool.incomingmessages");
                            SetOutlineLevel(WordRange, childLevel);
                            WordRange.InsertParagraphAfter();
                            WordRange.Start = WordRange.End;

                            try
                            {
                                VisioDocument.Doclets.CopyDocletAsRange(this,BPMNElementFactory.GetInstance().CreateMessageFlow());
                                WordRange.Paste();

                                UpdateOutlineLevel(WordRange.Duplicate, childLevel + 1);
                                WordRange.Start = WordRange.End;
                            }
                            catch
                            {
                                WordRange.InsertAfter("<error during insertion of element>");
                                WordRange.Start = WordRange.End;
                            }
                        }
                    }
                }
            }

            Range patternRange = WordRange.Duplicate;
            patternRange.Start = patternBeginOffset;
            patternRange.End = patternInsertOffset;
            // Only the span from the original start to the end of the inserted paragraph is
            // hidden. The preview content pasted after it stays visible.
            patternRange.Font.Hidden = 1;

            WordRange.Start = patternBeginOffset;

            return true;
        }

        public override bool CreateDocumentationForDiagram(BPMNDiagram diagram)
        {
            ArrayList elements = new ArrayList();

            foreach (BPMNElement element in VisioDocument.VisioDocumentHelper
                .GetAllElementsByDiagram(diagram, Recursive))
            {
                if (element is BPMNPool)
                {
                    elements.Add(element);
                }
            }

            // Pools are sorted before PrepareElements, so the hierarchical output, which is not
            // re-sorted at the top, still lists pools in comparer order.
            elements.Sort(SortComparer);

            // Only pools go into PrepareElements at the top level. Other elements can appear only
            // as recursive children of a pool when Recursive is set.
            ArrayList list = PrepareElements(elements, OutlineLevel);

            return ProcessElements(list);
        }

        public override bool CreateDocumentationForProcessLevel(string processLevelId)
        {
            ArrayList elements = new ArrayList();

            foreach (BPMNElement element in VisioDocument.VisioDocumentHelper
                .GetAllElementsByProcessLevel(processLevelId, Recursive))
            {
                if (element is BPMNPool)
                {
                    elements.Add(element);
                }
            }

            elements.Sort(SortComparer);

            ArrayList list = PrepareElements(elements, OutlineLevel);

            return ProcessElements(list);
        }

        public override bool CreateDocumentationForSelection(ArrayList list)
        {
            ArrayList elements = new ArrayList();

            foreach (BPMNElement element in VisioDocument.VisioDocumentHelper
                .GetAllElementsBySelection(list, Recursive))
            {
                if (element is BPMNPool)
                {
                    elements.Add(element);
                }
            }

            elements.Sort(SortComparer);

            ArrayList prepList = PrepareElements(elements, OutlineLevel);

            return ProcessElements(prepList);
        }

        /// <summary>
        /// Read parameters from parameter hashtable
        /// Overrides inherited method to add reading for additional pattern specific parameters
        /// <list type="bullet">
        /// <item><b>"Hierarchical"</b> - </item>
        /// <item><b>"Messages"</b> - </item>
        /// </list>
        /// </summary>
        /// <param name="parameters">hashtable containing the parameters to read</param>
        public override void ReadParameters(Hashtable parameters)
        {
            base.ReadParameters(parameters);

            // Keys are matched case-sensitively and only in lowercase. "Hierarchical" or
            // "Messages" written in another case is ignored. Both flags are set only when their
            // key is present, so an instance keeps its earlier value if a key is missing.
            foreach (string parameter in parameters.Keys)
            {
                //hierarchical flag pool pattern
                if (parameter.Equals("hierarchical"))
                {
                    Hierarchical = GetBoolByString(parameters[parameter]);
                }
                //messages flag pool pattern
                if (parameter.Equals("messages"))
                {
                    Messages = GetBoolByString(parameters[parameter]);
                }
            }
        }

        /// <summary>
        /// Writes the pattern to a string.
        /// Overrides inherited method to add wrting for additional pattern specific parameters
        /// <list type="bullet">
        /// <item><b>"Hierarchical"</b> - </item>
        /// <item><b>"Messages"</b> - </item>
        /// </list>
        /// </summary>
        /// <param name="writeErrors">Indicates whether ErrorCode and ErrorMessage should be outputted</param>
        public override string WriteToString(bool writeErrors)
        {
            // A flag is written only when it is true. A false flag is left out and reads back as
            // the default false. The token is ';'-separated and enclosed in "%%".
            string pattern = "%%PATTERN;type=pool;" +
                             base.WriteToString(writeErrors);
            if (Hierarchical)
            {
                pattern += "hierarchical=" + Hierarchical.ToString().ToLower() + ";";
            }
            if (Messages)
            {
                pattern += "messages=" + Messages.ToString().ToLower() + ";";
            }

            //remove last delimiter an finish pattern
            pattern = pattern.TrimEnd(";".ToCharArray()) + "%%";

            return pattern;
        }

        /// <summary>
        /// Processes an element.
        /// </summary>
        /// <param name="element">the element which is to be processed</param>
        public override void ProcessElement(BPMNElement element)
        {
            try
            {
                VisioDocument.Doclets.CopyDocletAsRange(this,element);
                WordRange.Paste();
                
                // SubstituteAttributes runs once by default. When the expand-attribute-variables
                // preference is on, it runs a second time, so variables produced by the first pass
                // are also replaced.
                VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);

                if (Preferences.Instance.GetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables))
                {
                    VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);
                }

                // The cast throws when the element has no entry in outlineLevels. The catch below
                // reports it, and the rest of this element, including its messages, is skipped.
                UpdateOutlineLevel(WordRange.Duplicate, (int)outlineLevels[element.GetId()]);
                WordRange.Start = WordRange.End;

                //if element is a pool display incoming and outgoing messages if set to do so
                if (element is BPMNPool && Messages)
                {
                    BPMNPool pool = (BPMNPool)element;
                    // Message headings go one level below the pool and each flow one level further
                    // down. With the pool at 2, the headings are at 3 and the flows at 4.
                    int childLevel = (int)outlineLevels[pool.GetId()] + 1;

                    //incoming
                    ICollection msgFlowsIncoming = pool.GetIncomingMessageFlows();
                    // A section heading is written only when the pool has flows in that direction,
                    // so no empty "incoming" or "outgoing" heading appears.
                    if (msgFlowsIncoming.Count > 0)
                    {
                        WordRange.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool.incomingmessages");
                        SetOutlineLevel(WordRange, childLevel);
                        WordRange.InsertParagraphAfter();
                        WordRange.Start = WordRange.End;

                        foreach (BPMNMessageFlow msgFlow in msgFlowsIncoming)
                        {
                            // Message flows use the overload with an explicit level, because they
                            // were never put into outlineLevels by PrepareElements.
                            ProcessElement(msgFlow, childLevel+1);
                        }
                    }

                    //outgoing
                    ICollection msgFlowsOutgoing = pool.GetOutgoingMessageFlows();
                    if (msgFlowsOutgoing.Count > 0)
                    {
                        WordRange.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool.outgoingmessages");
                        SetOutlineLevel(WordRange, childLevel);
                        WordRange.InsertParagraphAfter();
                        WordRange.Start = WordRange.End;

                        foreach (BPMNMessageFlow msgFlow in msgFlowsOutgoing)
                        {
                            ProcessElement(msgFlow, childLevel+1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionUtil.Instance.ShowException(ex);
            }
        }

        /// <summary>
        /// Processes an element.
        /// </summary>
        /// <param name="element">the element which is to be processed</param>
        /// <param name="outlineLevel">modified outline level for element</param>
        private void ProcessElement(BPMNElement element, int outlineLevel)
        {
            try
            {
                VisioDocument.Doclets.CopyDocletAsRange(this,element);
                WordRange.Paste();
                VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);

                UpdateOutlineLevel(WordRange.Duplicate, outlineLevel);
                WordRange.Start = WordRange.End;
            }
            catch
            {
                // A failed insertion is logged, and a visible error marker is written in its
                // place, so the document shows which entry is missing. A failure to write the
                // marker is only logged, so one bad element never stops the rest.
                PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert element for Activity Pattern: " + element.GetName());
                try
                {
                    WordRange.InsertAfter("<error during insertion of element>");
                    WordRange.Start = WordRange.End;
                }
                catch
                {
                    PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert anything for Activity Pattern: " + element.GetName());
                }

            }
        }

        /// <summary>
        /// Sets the outline level of a given range.
        /// </summary>
        /// <param name="range">the range whose outline level should be set</param>
        /// <param name="level">the level to set, an integer value between 1 (Heading 1) and 9 (Heading 9)</param>
        private void SetOutlineLevel(Range range, int level)
        {
            //start with text
            if (range.Paragraphs.OutlineLevel == WdOutlineLevel.wdOutlineLevelBodyText)
                range.Paragraphs.OutlinePromote();

            //promote if necessary
            while ((int)range.Paragraphs.OutlineLevel > level)
                range.Paragraphs.OutlinePromote();

            //demote if necessary
            while ((int)range.Paragraphs.OutlineLevel < level)
                range.Paragraphs.OutlineDemote();
        }
        
        public override DocumentPattern Clone()
        {
            return new PoolPattern(this);
        }
    }
}
