/*
 * Builds Word documentation for BPMN diagrams by turning each process and its nested flow objects
 * into pasted template snippets (doclets). CreateDocumentationForDiagram collects processes in
 * flow order and optionally re-sorts them. PrepareElements then flattens them depth-first into the
 * insertion order and records an outline level per element id. The prepared list goes to
 * ProcessElements, and ProcessElement inserts one element at WordRange, reading the level that
 * PrepareElements stored, so preparation must run before insertion.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Common.Localization;
using Word = Interop.Word;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
    public class ProcessPattern : DocumentPattern
    {
        public const string DOCPATTERN_PROCESS = "process";

        /// <summary>
        /// Static, so it is shared by every ProcessPattern instance; a doclet is added only if it
        /// is not already listed.
        /// </summary>
        private static List<Word.Document> doclets = new List<Word.Document>();

        /// <summary>
        /// Maps element id to outline level; PrepareElements also uses it as a visited set, so an
        /// element reached twice is kept only at its first level.
        /// </summary>
        private Hashtable outlineLevels = new Hashtable();

        public ProcessPattern(Hashtable parameters, VisioDocument visioDocument) : base(visioDocument)
        {
            this.parameters = parameters;
            ReadParameters(parameters);
        }

        /// <summary>
        /// Used by Clone; the copy gets its own empty outlineLevels table from the field
        /// initializer.
        /// </summary>
        public ProcessPattern(ProcessPattern other) : base(other)
        { }

        public override string Name
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.process"); }
        }

        /// <summary>
        /// Reports success without producing any preview output.
        /// </summary>
        public override bool CreatePreviewDocumentation()
        {
            return true;
        }

        public override bool CreateDocumentationForDiagram(BPMNDiagram diagram)
        {
            ArrayList processList = new ArrayList();
            // Flow order is the default ordering; it is replaced only when a Sort expression is
            // set.
            BPMNElementCollection sortedElements = diagram.ElementModel.GetSortedElementsByFlow();

            foreach (BPMNElement element in sortedElements)
            {
                if (element is BPMNProcess)
                    processList.Add(element);
            }
            if (Sort.Length > 0)
                processList.Sort(SortComparer);

            // OutlineLevel is the level of the top processes; their children get one level deeper.
            ArrayList preparedElements = this.PrepareElements(processList, this.OutlineLevel);
            return this.ProcessElements(preparedElements);
        }

        /// <summary>
        /// Process-level documentation is accepted but produces nothing.
        /// </summary>
        public override bool CreateDocumentationForProcessLevel(string processLevelId)
        {
            return true;
        }

        /// <summary>
        /// Selection documentation is likewise accepted without output.
        /// </summary>
        public override bool CreateDocumentationForSelection(System.Collections.ArrayList list)
        {
            return true;
        }
      

        public override void ProcessElement(BPMNElement element)
        {
            try
            {
                VisioDocument.Doclets.ResetDoclets();

                // Only tasks and processes reach here from PrepareElements, so the template name
                // is never the empty fallback in that path.
                Word.Document doclet = VisioDocument.Doclets.GetDoclet(WordDocument.Application, GetDocletFileName(element));
                if (!doclets.Contains(doclet))
                    doclets.Add(doclet);
                VisioDocument.Doclets.CopyWordDocumentAsRange(doclet);

                WordRange.Paste();
                VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);

                if (Preferences.Instance.GetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables))
                {
                    // A second pass expands attribute values that themselves contain attribute
                    // variables.
                    VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);
                }

                // Unboxing fails if the id was never prepared; the catch below then writes
                // placeholder text instead.
                UpdateOutlineLevel(WordRange.Duplicate, (int)outlineLevels[element.GetId()]);
                // The paste leaves WordRange spanning the inserted content; collapsing it to its
                // end makes the next element go after this one instead of replacing it.
                WordRange.Start = WordRange.End;
            }
            catch
            {
                PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert element for Process Pattern: " + element.GetName());
                // Nested so that a Word failure while writing the placeholder is only logged and
                // never leaves the method.
                try
                {
                    WordRange.InsertAfter("<error during insertion of element>");
                    WordRange.Start = WordRange.End;
                }
                catch
                {
                    PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert anything for Process Pattern: " + element.GetName());
                }
            }
        }

        private static string GetDocletFileName(BPMNElement element)
        {
            string fileName = VisioDocumentHelper.GetInstallPath();
            if (element is BPMNProcess)
            {
				fileName += @"Templates\RiskControl\Doclets\process.rtf";
            }
            else if (element is BPMNTask)
                fileName += @"Templates\RiskControl\Doclets\task.rtf";
            else
                return string.Empty;
            return fileName;
        }

        /// <summary>
        /// Example: process P at level 1 holding tasks A and B yields [P, A, B] with levels P=1,
        /// A=2, B=2. A subprocess's children keep the subprocess's own level instead of going one
        /// deeper.
        /// </summary>
        private ArrayList PrepareElements(ICollection elements, int currentOutlineLevel)
        {
            ArrayList retVal = new ArrayList();
            foreach (BPMNElement element in elements)
            {
                if (outlineLevels.ContainsKey(element.GetId()))
                    continue;

                if (element is BPMNTask || element is BPMNProcess)
                    retVal.Add(element);

                // Recorded even for elements left out of the result, such as events, so they are
                // still marked as visited.
                outlineLevels.Add(element.GetId(), currentOutlineLevel);

                if (element is BPMNProcess)
                {
                    BPMNProcess process = (BPMNProcess)element;
                    int newOutlineLevel = currentOutlineLevel + 1;
                    ArrayList flowObjects = new ArrayList(process.GetGraphicalElementsSortedByControlFlow());
                    if (flowObjects.Count > 0)
                    {
                        if (Sort.Length > 0)
                            flowObjects.Sort(SortComparer);
                        ArrayList addme = PrepareElements(flowObjects, newOutlineLevel);
                        if (addme != null)
                            retVal.AddRange(addme);
                    }
                }

                if (element is BPMNSubProcess)
                {
                    BPMNSubProcess subOrSpecial = (BPMNSubProcess)element;
                    int newOutlineLevel = currentOutlineLevel;
                    ArrayList flowObjects = new ArrayList(subOrSpecial.GetGraphicalElementsSortedByControlFlow());
                    if (flowObjects.Count > 0)
                    {
                        if (Sort.Length > 0)
                            flowObjects.Sort(SortComparer);
                        ArrayList addme = PrepareElements(flowObjects, newOutlineLevel);
                        if (addme != null)
                            retVal.AddRange(addme);
                    }
                }
            }
            return retVal;
        }

        public override string WriteToString(bool writeErrors)
        {
            // Example: if the base writes "a=1;", the trailing semicolon is trimmed and the result
            // is "%%PATTERN;type=process;a=1%%"; an empty base gives "%%PATTERN;type=process%%".
            string result = "%%PATTERN;type=process;" + base.WriteToString(false);
            result = result.TrimEnd(";".ToCharArray()) + "%%";
            return result;
        }

        public override DocumentPattern Clone()
        {
            return new ProcessPattern(this);
        }
    }
}
