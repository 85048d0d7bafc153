/*
 * Fills Word documentation templates ("doclets") with values taken from a BPMN model drawn in
 * Visio. LoadAndResetDoclets installs a table of doclet file paths indexed by pattern and element
 * type, with the default table as a per-cell fallback. GetDoclet opens each doclet file lazily and
 * caches it by path until ResetDoclets closes them all, so a load or reset must happen before the
 * first GetDoclet call. CopyDocletAsRange puts a doclet's content on the clipboard.
 * SubstituteAttributes scans a range for %%type.element.attribute;parameters%% variables, parses
 * each with SplitVariable and hands it to the Bpmn, System or User substitution methods, which
 * write text, tables, pasted Visio pictures, RTF content or embedded files. The clipboard is
 * shared working space: Visio selections and temporary RTF documents pass through it before being
 * pasted into Word.
 */
namespace PelvoLin.ProcessModeler.Addin.Documentation
{
    using System;
    using System.Data;
    using System.Collections;
    using System.Globalization;
    using System.IO;

    using Visio = Microsoft.Office.Interop.Visio;
    using Word = Interop.Word;
    using Excel = Interop.Excel;
    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
    using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
    using PelvoLin.ProcessModeler.Core.Util;
    using PelvoLin.ProcessModeler.Addin.Util;
    using PelvoLin.ProcessModeler.Addin.Preference;
    using PelvoLin.ProcessModeler.Addin.Repository;
    using PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl;
    using PelvoLin.ProcessModeler.Core.Reporting.Target;
    using PelvoLin.ProcessModeler.Common.Logger;
    using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
    using PelvoLin.ProcessModeler.OfficeInterface.Util;
    using PelvoLin.ProcessModeler.Database.ObjectData;
    using PelvoLin.ProcessModeler.Database.Transport;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer;

    /// <summary>
    /// Holds the doclet file tables and the cache of opened doclet documents for one Visio
    /// document, and performs every variable substitution for that document.
    /// </summary>
    public class Doclets
	{
		/// <summary>
		/// Source of every helper used here (documentation, numbering, shape text, RTF and
		/// related-document helpers) and of the Visio window whose selection is copied for
		/// graphics.
		/// </summary>
		private VisioDocument visioDocument;

		/// <summary>
		/// Doclet file paths indexed as [pattern index, element type index]; a null cell falls back
		/// to the same cell of defaultDocletFiles.
		/// </summary>
		private string[,] docletFiles;
		/// <summary>
		/// Reloaded on every LoadAndResetDoclets(string[,]) call, so a caller-supplied table still
		/// gets cell-by-cell defaults.
		/// </summary>
		private string[,] defaultDocletFiles;
		/// <summary>
		/// Cache from resolved file path to opened Word.Document; it stays null until ResetDoclets
		/// first runs, so GetDoclet needs a prior load or reset.
		/// </summary>
		private Hashtable doclets;
		/// <summary>
		/// Static, so every Doclets instance draws bookmark suffixes from the same generator.
		/// </summary>
		private static readonly Random bookmarkRandom = new Random();

		/// <summary>
		/// Only stores the document; no doclet table and no cache exist yet, so one of the
		/// LoadAndResetDoclets overloads has to run before doclets are requested.
		/// </summary>
		public Doclets(VisioDocument visioDocument)
		{
            this.visioDocument = visioDocument;
        }

        /// <summary>
        /// Loads the document pattern and doclet file definitions from the visio 
        /// document preferences  or, if they are empty, from the pagelevel
        /// preferences.
        /// </summary>
        public void LoadAndResetDoclets()
        {
            //
            // Load the doclets and doclet file definitions from the visio document preferences
            // or, if they are not set, from the pagelevel preferences
            //
            LoadAndResetDoclets(Preferences.Instance.GetString(Preferences.EntryId.ProcessDocFile));
        }

        /// <summary>
        /// Loads and resets doclet definitions from a given filename.
        /// </summary>
        /// <param name="filePathToLoad">The path of the file that contains the doclet definitions.</param>
        public void LoadAndResetDoclets(string filePathToLoad)
        {
            // Stays null when the file check rejects the path or reading the definitions yields
            // null; both cases lead to the default table below.
            string[,] fileDefinitions = null;

            //
            // Try to load the doclet file definitions from the file with the given filename.
            //
            if (visioDocument.DocumentationHelper.CheckProcessDocFile(filePathToLoad, false))
            {
                // Definitions are read only after CheckProcessDocFile has accepted the path.
                fileDefinitions = visioDocument.DocumentationHelper.GetProcessDocDefinitions(filePathToLoad, true);
            }

            if (fileDefinitions == null)
            {
                //
                // If it was not possible to load them
                // then use the default doclet file definitions
                //
                fileDefinitions = visioDocument.DocumentationHelper.GetDefaultProcessDocDefinitions();
            }
            
            //
            // Load and reload the doclet file definitions
            //
            LoadAndResetDoclets(fileDefinitions);
        }

        /// <summary>
        /// Loads the specified doclet file definitions and resets the loaded doclets.
        /// </summary>
        /// <param name="docletFiles">The doclet file definitions that should be pre-loaded.</param>
        public void LoadAndResetDoclets(string[,] docletFiles)
        {
            //
            // Load the new doclet file definitions
            //
            this.docletFiles = docletFiles;
            // Fetched again on each load so that GetDoclet can fill any null cell of the
            // programmed table from it.
            this.defaultDocletFiles = visioDocument.DocumentationHelper.GetDefaultProcessDocDefinitions();

            //
            // Forget the doclets
            //
            this.ResetDoclets();
        }

		/// <summary>
		/// Reset all loaded word document doclets.
		/// </summary>
		public void ResetDoclets()
		{
            // On the very first call nothing is cached yet; later calls close every cached
            // document with SaveChanges set to false, so changes made inside a doclet are not
            // written back to its file.
            if (doclets != null)
            {
                foreach (Word.Document doc in doclets.Values)
                {
                    // A failing Close is logged and the loop continues, so every cached document
                    // still gets a close attempt.
                    try
                    {
                        object missingCloseArgument = System.Reflection.Missing.Value;
                        object wdDoNotSaveChanges = false;
                        doc.Close(ref wdDoNotSaveChanges, ref missingCloseArgument, ref missingCloseArgument);
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                    }
                }
            }

            // The cache is replaced even when some closes failed, so those documents are no longer
            // reachable through GetDoclet.
            this.doclets = new Hashtable();
		}

		/// <summary>
		/// Returns the doclet to the given filename. If it's not loaded yet, it
		/// will be loaded.
		/// </summary>
		/// <param name="wordApp">The word application instance.</param>
        /// <param name="filename">The path to the doclet word document file.</param>
        /// <returns>The document instance or null if the doclet couldn't be loaded</returns>
        public Word.Document GetDoclet(Word.Application wordApp, string filename)
        {
            // When the path is null or missing, only its file name is kept and looked up in the
            // DocletsDir folder next to the fallback process doc file; for a missing
            // "C:\a\Task.doc" and a fallback file in "D:\pm", a DocletsDir of "Doclets" gives
            // "D:\pm\Doclets\Task.doc".
            string filePathToLoad = filename;
            if (filePathToLoad == null || !File.Exists(filePathToLoad)) {

                //
                // Try to use the doclet from the fallback folder
                //
                string dirProcessDocFileFallback = Path.GetDirectoryName(Preferences.Instance.GetFallbackProcessDocFile());
                // A null filename gives a null file name part, so the built path ends in the
                // separator and names a folder, which File.Exists rejects and the method returns
                // null.
                string DocletFileFallback = dirProcessDocFileFallback + "\\" + visioDocument.DocumentationHelper.DocletsDir + "\\" + Path.GetFileName(filePathToLoad);
                if (!File.Exists(DocletFileFallback))
                {
                    //
                    // There is no doclet !
                    //
                    return null;
                }
                else
                {
                    filePathToLoad = DocletFileFallback;
                }
            }

            Word.Document wordDoc = null;

            // The key is the resolved path, so a doclet reached through the fallback folder is
            // cached under the fallback path, and repeated calls return the same open document.
            if (doclets.ContainsKey(filePathToLoad))
            {
                wordDoc = (Word.Document)doclets[filePathToLoad];
            }

            if (wordDoc == null)
            {
                // Only successful opens are cached; a path that cannot be opened is tried again on
                // every call.
                wordDoc = WordHelper.Instance.OpenWordDocument(wordApp, filePathToLoad, true);
                if (wordDoc != null)
                {
                    this.doclets.Add(filePathToLoad, wordDoc);
                }
            }

            return wordDoc;
        }

        /// <summary>
        /// Returns the programmed doclet from the doclet file definitions. If it's not loaded yet, it
        /// will be loaded.
        /// </summary>
        /// <param name="wordApp">The word application instance.</param>
        /// <param name="patternIndex">The index of the document pattern in the doclet file definitions.</param>
        /// <param name="elementTypeIndex">The index of the element type in the doclet file definitions.</param>
        /// <returns>The document instance</returns>
        private Word.Document GetDoclet(Word.Application wordApp, int patternIndex, int elementTypeIndex)
        {
            // A null cell in the programmed table is replaced by the default table's cell at the
            // same indices; if that is null too, the string overload's fallback lookup receives
            // null.
            string filenameToLoad = this.docletFiles[patternIndex, elementTypeIndex];
            if (filenameToLoad == null) {
                filenameToLoad = this.defaultDocletFiles[patternIndex, elementTypeIndex];
            }

            return this.GetDoclet(wordApp, filenameToLoad);
        }

        /// <summary>
        /// Copies the programmed doclet for the given pattern and BPMNElement as whole range
        /// to the clipboard so that it can be pasted in any other word document.
        /// </summary>
        /// <param name="pattern">The document pattern instance.</param>
        /// <param name="bpmnObject">The BPMN element instance.</param>
        public void CopyDocletAsRange(DocumentPattern pattern, BPMNObject bpmnObject)
        {
            // A null pattern returns before touching the clipboard, unlike a missing doclet, which
            // ends with an empty clipboard.
            if (pattern == null) {
                return;
            }

            // The Word application is taken from the pattern's own document, so the doclet opens
            // in the same Word instance that later receives the paste.
            Word.Document doclet = this.GetDoclet(pattern.WordDocument.Application,
                visioDocument.DocumentationHelper.GetPatternIndexByPattern(pattern),
                visioDocument.DocumentationHelper.GetElementTypeIndex(bpmnObject));
            // If no doclet could be loaded this receives null, and the clipboard is set to an
            // empty string.
            this.CopyWordDocumentAsRange(doclet);
        }

        /// <summary>
        /// Copies the contents of the given word document as whole range to the clipboard.
        /// </summary>
        /// <param name="app">Word application instance.</param>
        /// <param name="filename">Word document.</param>
        public void CopyWordDocumentAsRange(Word.Application app, string filename)
        {
            this.CopyWordDocumentAsRange(app, filename, false);
        }

        /// <summary>
        /// Opens, copies and optionally closes; closing is used for temporary files whose content
        /// only has to survive on the clipboard, as InsertRTFDocument does.
        /// </summary>
        public void CopyWordDocumentAsRange(Word.Application app, string filename, bool closeAfterCopy)
        {
            // If the open fails, doc is null and the copy below leaves an empty string on the
            // clipboard.
            Word.Document doc = WordHelper.Instance.OpenWordDocument(app, filename, true);
            this.CopyWordDocumentAsRange(doc);
            if (closeAfterCopy)
            {
                WordHelper.Instance.CloseWordDocument(doc);
            }
        }

        /// <summary>
        /// Copies the contents of the given word document as whole range to the clipboard.
        /// </summary>
        /// <param name="doc">Word document.</param>
        public void CopyWordDocumentAsRange(Word.Document doc)
        {
            if (doc == null)
            {
                // Indicate that, the cliboard is empty
                System.Windows.Forms.Clipboard.SetDataObject("", true);
                return;
            }

            // The content range ends with the document's final paragraph mark; moving the end back
            // one character leaves that mark out of the copy, so pasting does not add an extra
            // paragraph.
            Word.Range range = doc.Content;
            object unitCharacter = Word.WdUnits.wdCharacter;
            object minusOne = -1;
            range.MoveEnd(ref unitCharacter, ref minusOne);
            range.Copy();
        }

        /// <summary>
        /// Splits a doclet variable of the form %%type.element.attribute;parameters%% into its parts.
        /// </summary>
        /// <param name="variable">The variable text including the delimiters.</param>
        /// <param name="attributeType">The attribute type (bpmn, system or user).</param>
        /// <param name="elementType">The element type.</param>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="parameters">The parameters of the variable.</param>
        /// <returns>True if the variable is a valid doclet variable, else false.</returns>
        private bool SplitVariable(string variable, ref string attributeType, ref string elementType, ref string attributeName, ref Hashtable parameters)
        {
            // Any exception while splitting is logged and reported as an invalid variable.
            try
            {
                // Five characters is the shortest form that can hold three dot-separated parts,
                // such as "a.b.c".
                if (variable == null || variable.Length < 5)
                {
                    return false;
                }

                // Both delimiters are optional and stripped independently, so "%%a.b.c" and
                // "a.b.c%%" are parsed like "%%a.b.c%%".
                string content = variable.Trim();
                if (content.StartsWith("%%"))
                {
                    content = content.Substring(2);
                }
                if (content.EndsWith("%%"))
                {
                    content = content.Substring(0, content.Length - 2);
                }

                // For "%%User.Task.Owner.Name;default=none%%" the content is
                // "User.Task.Owner.Name;default=none", the name section is "User.Task.Owner.Name",
                // and nameParts has four entries.
                string[] sections = content.Split(';');
                string[] nameParts = sections[0].Split('.');
                if (nameParts.Length < 3)
                {
                    return false;
                }

                // Type and element are trimmed and lower-cased with the English culture, so they
                // compare with the lower-case literals used in SubstituteAttributes; the attribute
                // name keeps its case.
                attributeType = nameParts[0].Trim().ToLower(CultureInfo.CreateSpecificCulture("en"));
                elementType = nameParts[1].Trim().ToLower(CultureInfo.CreateSpecificCulture("en"));

                // Everything after the second dot is joined again with dots, so in the example
                // above attributeName becomes "Owner.Name".
                string[] attributeParts = new string[nameParts.Length - 2];
                for (int i = 2; i < nameParts.Length; i++)
                {
                    attributeParts[i - 2] = nameParts[i].Trim();
                }
                attributeName = string.Join(".", attributeParts);

                // Only the types bpmn, system and user are accepted; for any other the ref outputs
                // may already be set while false is returned.
                if (!attributeType.Equals("Bpmn".ToLower(CultureInfo.CreateSpecificCulture("en"))) &&
                    !attributeType.Equals("System".ToLower(CultureInfo.CreateSpecificCulture("en"))) &&
                    !attributeType.Equals("User".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                {
                    return false;
                }

                // The parameters are parsed from the whole content, name section included, and are
                // assigned only on this success path.
                parameters = DocumentationHelper.GetParameters(content);
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Substitutes the doclet variables in the given word document range with the
        /// values of the given BPMN element.
        /// </summary>
        /// <param name="doc">The word document.</param>
        /// <param name="range">The range in the word document that contains the variables.</param>
        /// <param name="bpmnObject">The BPMN element instance.</param>
        /// <param name="unhide">If set to true, it will unhide the whole range else not.</param>
        /// <returns>The given range.</returns>
        public Word.Range SubstituteAttributes(Word.Document doc, Word.Range range, BPMNObject bpmnObject, bool unhide)
        {
            // Bookmarks are created only when the object is the diagram itself; for every other
            // object the variable text is replaced outright.
            bool createBookmark = bpmnObject is BPMNDiagram;
            return this.SubstituteAttributes(doc, range, bpmnObject, unhide, createBookmark, false);
        }

        /// <summary>
        /// Substitutes the doclet variables in the given word document range with the
        /// values of the given BPMN element.
        /// </summary>
        /// <param name="doc">The word document.</param>
        /// <param name="range">The range in the word document that contains the variables.</param>
        /// <param name="bpmnObject">The BPMN element instance.</param>
        /// <param name="unhide">If set to true, it will unhide the whole range else not.</param>
        /// <param name="createBookmark">(Optional) Creates a word bookmark that contains the substituted variable.
        /// This option extends the given range by one character.</param>
        /// <param name="secondExtract">(Optional) Extracts one more character after the variable
        /// assuming that it is an empty character of the range that has been extended with the
        /// bookmark creation. This parameter has to be true on second and further calls to
        /// extract other variables with the same range, otherwise the bookmark won't be
        /// found.</param>
        /// <returns>The given range.</returns>
        public Word.Range SubstituteAttributes(Word.Document doc, Word.Range range, BPMNObject bpmnObject, bool unhide, bool createBookmark, bool secondExtract)
        {
            // Unhiding and searching work on a duplicate, and the caller's range object is what
            // the method returns.
            Word.Range dummyRange = range.Duplicate;
            if (unhide)
            {
                // Unhiding happens before the search because hidden matches are skipped below.
                dummyRange.Font.Hidden = 0;
            }
            
            // Each match spans from an opening "%%" to the next closing "%%", delimiters included.
            foreach (Word.Range item in WordHelper.Instance.FindAll(dummyRange, "%%", "%%"))
            {
                // Matches that cross a paragraph boundary or contain hidden text are skipped;
                // variables kept hidden by an earlier bookmarked substitution are therefore not
                // substituted twice unless unhide cleared them.
                if (item.Paragraphs.Count == 1 && item.Font.Hidden == 0)
                {
                    // The variable text is read before any edit, so the parse below still sees the
                    // full match even after the end is trimmed.
                    string variable = item.Text, attributeType = "", elementType = "", attributeName = "";
                    Hashtable parameters = null;
                    if (secondExtract)
                    {
                        // In the second-extract mode the match is shortened by one character at
                        // its end; that character is removed after substitution further down.
                        item.End = item.End - 1;
                    }
                    bool addinDoclet = this.SplitVariable(variable, ref attributeType, ref elementType, ref attributeName, ref parameters);
                    if (addinDoclet)
                    {
                        // Without a bookmark the variable text is cleared first; with one it stays
                        // and the Substitute methods hide it, so the bookmark can hold both the
                        // variable and its value.
                        if (!createBookmark)
                        {
                            item.Text = "";
                        }
                        BPMNObject obj;
                        // Element "*" or the object's own name binds to the given object, the
                        // diagram's name binds to the diagram, and any other name leaves the match
                        // without a value.
                        if (elementType.Equals("*"))
                        {
                            obj = bpmnObject;
                        }
                        else if (elementType.Equals(bpmnObject.Name.ToLower(CultureInfo.CreateSpecificCulture("en"))))
                        {
                            obj = bpmnObject;
                        }
                        else if (elementType.Equals(visioDocument.Diagram.Name.ToLower(CultureInfo.CreateSpecificCulture("en"))))
                        {
                            obj = visioDocument.Diagram;
                        }
                        else
                        {
                            continue;
                        }

                        if (attributeType.Equals("Bpmn".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                        {
                            // The attribute names ElementType and Graphics are compared
                            // case-insensitively and handled here rather than looked up as
                            // attributes.
                            if (attributeName.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals("ElementType".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                            {
                                item.Text = obj.LocalizedName;
                            }
                            else if (attributeName.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals("Graphics".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                            {
                                // Graphics are pasted only for elements with at least one shape;
                                // anything else has its text cleared.
                                if (obj is BPMNElement && ((BPMNElement)obj).Shapes.Count > 0)
                                {
                                    // ignoretext hides the shape text of any element, while
                                    // ignoreoutertext hides it only for events, sequence flows,
                                    // message flows, gateways and data objects.
                                    bool ignoretext = parameters.ContainsKey("ignoretext".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                                        ignoreoutertext = parameters.ContainsKey("ignoreoutertext".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                                        expand = parameters.ContainsKey("expand".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                                        ignoreobjecttext = ignoretext || (ignoreoutertext &&
                                             (obj is BPMNEvent ||
                                             obj is BPMNSequenceFlow ||
                                             obj is BPMNMessageFlow ||
                                             obj is BPMNGateway ||
                                             obj is BPMNDataObject));

                                    bool ignorenumber = parameters.ContainsKey("ignorenumber".ToLower(CultureInfo.CreateSpecificCulture("en")));

                                    // Subprocess content is pulled in only when the expand
                                    // parameter is present; otherwise the subprocess is copied as
                                    // a single shape. A subprocess that is neither expanded nor
                                    // collapsed gets nothing pasted here.
                                    if (obj is BPMNSubProcess && !expand.Equals(false))
                                    {
                                        BPMNSubProcess subProcess = (BPMNSubProcess)obj;
                                        if (subProcess.IsExpanded)
                                        {
                                            this.CopyPasteExpandedSubProcessWithContent(item, subProcess, ignoreobjecttext, ignorenumber);
                                        }
                                        else if (subProcess.IsCollapsed)
                                        {
                                            this.CopyPasteCollapsedSubProcessWithContent(item, subProcess, ignoreobjecttext, ignorenumber);
                                        }
                                    }
                                    else
                                    {
                                        this.CopyPasteShapeWithNumber(item, (BPMNElement)obj, ignoreobjecttext, ignorenumber);
                                    }
                                }
                                else
                                {
                                    item.Text = "";
                                }
                            }
                            else
                            {
                                // Any other Bpmn attribute name is resolved through the object's
                                // condition-aware lookup; a null result ends up as empty text in
                                // SubstituteBPMNAttribute.
                                BPMNAttribute attr = obj.GetAttributeByNameIfConditionsFulfilled(attributeName, true);
                                this.SubstituteBPMNAttribute(doc, item, attr, parameters, createBookmark);
                            }
                        }
                        else if (attributeType.Equals("System".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                        {
                            // The attribute name is converted to a system attribute type first,
                            // and the object returns its attribute of that type.
                            SystemDefinedAttribute attr = obj.GetSystemDefinedAttributeByType(SystemDefinedAttribute.NameToType(attributeName, true));
                            this.SubstituteSDAttribute(doc, item, attr, parameters, createBookmark);
                        }
                        else if (attributeType.Equals("User".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                        {
                            // An empty or "*" attribute name inserts one table holding all
                            // user-defined attributes of the object.
                            if (attributeName.Equals("") || attributeName.Equals("*"))
                            {
                                this.SubstituteUDAttribute(doc, item, obj, parameters, createBookmark);
                            }
                            else
                            {
                                // A named user attribute is resolved through a reporting target;
                                // "Owner.Name" becomes the target path "User.*.Owner.Name".
                                attributeName = "User.*." + attributeName;
                                RPElementUser target = (RPElementUser)RPRootTarget.MakeTarget(attributeName);
                                UserDefinedAttribute attr = (UserDefinedAttribute)target.GetAttributeValue(obj);
                                this.SubstituteUDAttribute(doc, item, attr, parameters, createBookmark);
                            }
                        }
                        // Deletes the one character right after the substituted item, the
                        // character that was trimmed off the match above.
                        if (secondExtract)
                        {
                            Word.Range r = item.Duplicate;
                            r.Start = r.End;
                            r.End = r.End + 1;
                            r.Text = "";
                        }
                    }
                }
            }

            // The caller's range object is returned; the substitutions themselves were made
            // through the matches found in the duplicate.
            return range;
        }

        /// <summary>
        /// Pastes a picture of the element's first shape into the Word range, together with its
        /// number shape and boundary event shapes when these are separate shapes and numbers are
        /// not suppressed.
        /// </summary>
        private void CopyPasteShapeWithNumber(Word.Range r, BPMNElement bpmnElement, bool ignoretext, bool ignorenumber)
        {
            ArrayList shapes = new ArrayList();
            Visio.Shape first = (Visio.Shape)bpmnElement.Shapes[0];
            string tmpText = "";
            // The shape text is blanked only for the copy and put back afterwards, so the Visio
            // drawing ends with its original text.
            if (ignoretext)
            {
                tmpText = first.Text;
                visioDocument.ShapeUpdater.SetShapeText(first, "");
            }
            shapes.Add(first);
            // A number shape that lives inside the first shape is already part of it, so only a
            // separate number shape is added.
            Visio.Shape numberShape = visioDocument.ElementNumberingHelper.GetNumberShape(first);
            if (numberShape != null && numberShape.ContainingShape != first)
            {
                shapes.Add(numberShape);
            }
            // Boundary connections of an activity are added only when they consist of exactly one
            // shape.
            if (bpmnElement is BPMNActivity)
            {
                //
                // Include the boundary events
                //
                foreach (BPMNElement boundaryFlow in ((BPMNActivity)bpmnElement).GetActivityBoundaryConnectionsCollection())
                {
                    if (boundaryFlow.Shapes.Count == 1)
                    {
                        shapes.Add(boundaryFlow.Shapes[0]);
                    }
                }
            }
            // With ignorenumber this branch copies only the first shape, so boundary events are
            // left out too, not just the number.
            if (shapes.Count == 1 || ignorenumber)
            {
                first.Copy(Visio.VisCutCopyPasteCodes.visCopyPasteNormal);
            }
            else
            {
                // Several shapes are copied as one window selection, which remains selected in
                // Visio afterwards.
                visioDocument.VisioDocumentHelper.SelectShapes(shapes, false);
                visioDocument.Window.Selection.Copy(Visio.VisCutCopyPasteCodes.visCopyPasteNormal);
            }
            if (ignoretext)
            {
                visioDocument.ShapeUpdater.SetShapeText(first, tmpText);
            }
            // The text is restored before pasting; the picture comes from what is already on the
            // clipboard.
            this.PasteAsMetafilePicture(r);
        }

        /// <summary>
        /// Pastes a picture of an expanded subprocess with every shape its model shape contains on
        /// the same page, plus their number shapes and the subprocess's boundary events.
        /// </summary>
        private void CopyPasteExpandedSubProcessWithContent(Word.Range r, BPMNSubProcess subProcess, bool ignoretext, bool ignorenumber)
        {
            Visio.Shape subProcessShape = (Visio.Shape)subProcess.Shapes[0];
            // A missing shape or model shape returns without pasting, leaving the range as the
            // caller prepared it.
            if (subProcessShape == null)
            {
                return;
            }
            // The model shape is found by the Visio shape's unique ID; visGetOrMakeGUID creates an
            // ID for a shape that has none.
            PMShape subProcessPMShape = visioDocument.PMDrawing.GetPMShapeByShapeId(subProcessShape.get_UniqueID((Int16)Visio.VisUniqueIDArgs.visGetOrMakeGUID));
            if (subProcessPMShape == null)
            {
                return;
            }
            string tmpText = string.Empty;
            if (ignoretext)
            {
                tmpText = subProcessShape.Text;
                visioDocument.ShapeUpdater.SetShapeText(subProcessShape, string.Empty);
            }
            // The page holding the subprocess is shown first so that window selection applies to
            // its shapes.
            visioDocument.VisioDocumentHelper.SelectPage(subProcessShape.ContainingPage, true);
            visioDocument.Window.Select(subProcessShape, (Int16)Visio.VisSelectArgs.visSelect);
            Visio.Shape numberShape = visioDocument.ElementNumberingHelper.GetNumberShape(subProcessShape);
            // ignorenumber suppresses only the subprocess's own number; number shapes of contained
            // shapes are always selected below.
            if (!ignorenumber && numberShape != null)
            {
                visioDocument.Window.Select(numberShape, (Int16)Visio.VisSelectArgs.visSelect);
            }

            // Each shape on the page is tested against the subprocess's model shape; the
            // subprocess itself is excluded because it was selected above.
            foreach (Visio.Shape item in subProcessShape.ContainingPage.Shapes)
            {
                PMShape itemPMShape = visioDocument.PMDrawing.GetPMShapeByShapeId(item.get_UniqueID((Int16)Visio.VisUniqueIDArgs.visGetOrMakeGUID));
                if (subProcessPMShape != itemPMShape && subProcessPMShape.Contains(itemPMShape))
                {
                    visioDocument.Window.Select(item, (Int16)Visio.VisSelectArgs.visSelect);
                    numberShape = visioDocument.ElementNumberingHelper.GetNumberShape(item);
                    if (numberShape != null)
                    {
                        visioDocument.Window.Select(numberShape, (Int16)Visio.VisSelectArgs.visSelect);
                    }
                }
            }

            foreach (BPMNElement boundaryFlow in ((BPMNActivity)subProcess).GetActivityBoundaryConnectionsCollection())
            {
                if (boundaryFlow.Shapes.Count == 1)
                {
                    visioDocument.Window.Select((Visio.Shape)boundaryFlow.Shapes[0], (Int16)Visio.VisSelectArgs.visSelect);
                }
            }

            // Copies everything selected so far as one clipboard item.
            visioDocument.Window.Selection.Copy(Visio.VisCutCopyPasteCodes.visCopyPasteNormal);
            if (ignoretext)
            {
                visioDocument.ShapeUpdater.SetShapeText(subProcessShape, tmpText);
            }
            this.PasteAsMetafilePicture(r);
        }

        private void CopyPasteCollapsedSubProcessWithContent(Word.Range r, BPMNSubProcess subProcess, bool ignoretext, bool ignorenumber)
        {
            if (subProcess.LogicalSheetId == null || subProcess.LogicalSheetId == string.Empty)
            {
                // The subprocess has no associated logical page id - this means that it is not the graphical
                // reference of a diagram in the same model - so do a normal copy
                this.CopyPasteShapeWithNumber(r, subProcess, ignoretext, ignorenumber);
                return;
            }
            
            // The page is matched by its logical id; with no matching page nothing is pasted, and
            // each matching page is pasted in turn.
            foreach (PMPage page in visioDocument.PMDrawing.PMPages)
            {
                if (page.LogicalId == subProcess.LogicalSheetId)
                {
                    //
                    // We found the page, so lets select all shapes on it and copy them
                    //
                    visioDocument.VisioDocumentHelper.SelectPage(page.Page, true);
                    // Selects every shape on the referenced page so the whole diagram becomes one
                    // picture.
                    visioDocument.Window.SelectAll();

                    //
                    // Try to get the title block shape
                    //
                    Visio.Shape titleBlockShape = visioDocument.SimpleTitleBlock.GetTitleBlockByPage(page.Page);
                    if (titleBlockShape != null)
                    {
                        //
                        // The title block is removed from the selection so that
                        // it is not included in the copy paste
                        //
                        visioDocument.Window.Select(titleBlockShape, (short)Visio.VisSelectArgs.visDeselect);
                    }

                    visioDocument.Window.Selection.Copy(Visio.VisCutCopyPasteCodes.visCopyPasteNormal);
                    // The paste collapses the range to its end, so a further matching page is
                    // pasted after this picture.
                    this.PasteAsMetafilePicture(r);
                }
            }
        }

        /// <summary>
        /// Pastes the clipboard into the range as a metafile picture; on failure a placeholder text
        /// is written instead.
        /// </summary>
        private void PasteAsMetafilePicture(Word.Range r)
        {
            try
            {
                object missing = System.Reflection.Missing.Value;
                object wdPasteMetafilePicture = Word.WdPasteDataType.wdPasteMetafilePicture;
                // The third argument is Placement, and 0 places the picture inline with the text.
                object wdFormatOriginalFormatting = 0;
                r.PasteSpecial(ref missing, ref missing, ref wdFormatOriginalFormatting, ref missing, ref wdPasteMetafilePicture, ref missing, ref missing);
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                PMLogger.Instance.InfoLog("<unable to insert picture>");
                try
                {
                    r.InsertAfter("<unable to insert picture>");
                    r.InsertParagraphAfter();
                }
                catch
                {
                    // Try to avoid copy&past of invalid enhancedmetafiles, because it just causes
                    // an unavoidable (one that cannot be caught) exception in Word 2003
                }
            }
            finally
            {
                //
                // Collapse the range to its end so it cannot resize itself and include the next variable into the pasted objects.
                //
                r.Start = r.End;
            }
        }

        /// <summary>
        /// Writes one BPMN attribute into the range: its name, type or description when the
        /// matching parameter is present, otherwise its value as text, table, RTF, related document
        /// or default.
        /// </summary>
        private void SubstituteBPMNAttribute(Word.Document doc, Word.Range range, BPMNAttribute attribute, Hashtable parameters, bool createBookmark)
        {
            // The modes are checked in the order name, type, description, value, so "name" wins
            // when several parameters are given.
            bool doName = parameters.ContainsKey("name".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doType = parameters.ContainsKey("type".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doDesc = parameters.ContainsKey("description".ToLower(CultureInfo.CreateSpecificCulture("en")));
            string defaultValue = null;
            if (parameters.ContainsKey("default".ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                defaultValue = (string)parameters["default".ToLower(CultureInfo.CreateSpecificCulture("en"))];
            }
            // The variable's original bounds are kept because the bookmark at the end must start
            // at s and the value begins at e.
            int s = range.Start;
            int e = range.End;

            // With a bookmark the variable text is hidden and the range collapsed to its end, so
            // the value is written after the hidden variable.
            if (createBookmark)
            {
                range.Font.Hidden = 1;
                range.Start = range.End;
            }
            //
            // Replace tags with real values
            //
            if (attribute == null)
            {
                range.Text = "";
            }
            else if (doName)
            {
                range.Text = attribute.LocalizedName;
            }
            else if (doType)
            {
                string type = attribute.TypeRefName;
                range.Text = type;
            }
            else if (doDesc)
            {
                if (attribute.LocalizedSpecDesc != null)
                {
                    range.Text = attribute.LocalizedSpecDesc;
                }
                else
                {
                    range.Text = "";
                }
            }
            else
            {
                // Trigger and Result attributes of an event are written as the event's simple
                // detail type rather than as their stored value.
                if (attribute.OwnerBPMNObject is BPMNEvent && (attribute.Name == "Trigger" || attribute.Name == "Trigger" || attribute.Name == "Result"))
                {
                    InsertAttributeValue(((BPMNEvent)attribute.OwnerBPMNObject).GetSimpleEventDetailType(), range);
                }
                else if (attribute.Cardinality.Max > 1 && attribute.GetAttributeValuesCollection().Count > 0)
                {
                    bool showBorders = parameters.ContainsKey("showborder".ToLower(CultureInfo.CreateSpecificCulture("en")));

                    object missing = System.Type.Missing;
                    Word.Table table = doc.Tables.Add(range, attribute.GetAttributeValuesCollection().Count, 3, ref missing, ref missing);
                    // After column 1 is merged, Cell(1, 1) addresses the merged cell, which
                    // receives the name.
                    Word.Column col = table.Columns.Item(1);
                    col.Cells.Merge();
                    table.Cell(1, 1).Range.Text = attribute.LocalizedName;

                    int ctr = 1;
                    foreach (IBPMNAttributeValue value in attribute.GetAttributeValuesCollection())
                    {
                        table.Cell(ctr, 2).Range.Text = "[" + ctr + "]";

                        this.InsertAttributeValue(value.ToString(0, "\t"), table.Cell(ctr, 3).Range);

                        ctr++;
                    }
                    // Borders come only from the showborder parameter; the table is then fitted to
                    // the window width.
                    if (showBorders)
                    {
                        table.Borders.Enable = 1;
                    }
                    else
                    {
                        table.Borders.Enable = 0;
                    }
                    table.AutoFitBehavior(Word.WdAutoFitBehavior.wdAutoFitWindow);
                }
                else
                {
                    // An empty Name falls back to display text: a process uses its pool's display
                    // text, any other element its own.
                    string value = attribute.ToString(0, "\t");
					if (value == String.Empty && attribute.Name == "Name" && attribute.AttributeHandler is BPMNProcess) {
						value = ((BPMNProcess)attribute.AttributeHandler).Pool.DisplayText;
					} else if (value == String.Empty && attribute.Name == "Name" && attribute.AttributeHandler is BPMNElement) {
				        value = ((BPMNElement)attribute.AttributeHandler).DisplayText;
					}
                    // A referenced RTF value is replaced by the actual RTF string before its kind
                    // is checked below.
                    if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(value))
                    {
                        value = visioDocument.ReferencedRTFHelper.GetRTFString(attribute.OwnerBPMNObject, value);
                    }

                    // The value is tested as RTF first, then as a related document, then for
                    // emptiness with a default, and only then written as plain text.
                    if (BPMNObject.IsRTFValue(value))
                    {
                        // RichTextFormat
                        this.InsertRTFDocument(doc, value, ref range);
                    }
                    else if (BPMNObject.IsRelatedDocument(value))
                    {
                        // Related Document
                        RelatedDocumentDO relatedDoc = visioDocument.RelatedDocumentHelper.GetRelatedDocument(RelatedDocumentHelper.GetGUIDFromAttributeValue(value));
                        this.InsertRelatedDocument(relatedDoc, ref range);
                    }
                    else if (String.IsNullOrEmpty(value) && defaultValue != null)
                    {
                        // Default
                        this.InsertAttributeValue(defaultValue, range);
                    }
                    else
                    {
                        // Plain Text
                        this.InsertAttributeValue(value, range);
                    }
                }
            }

            // The bookmark is rebuilt from the saved bounds: the start moves to e so only the
            // value is unhidden, then back to s so the bookmark spans the hidden variable and the
            // value.
            if (createBookmark)
            {
                range.Start = e;
                range.Font.Hidden = 0;
                range.Start = s;
                object node = range.Duplicate;
                // The name gets a random suffix so that repeated substitutions do not collide.
                // One shared Random is used, so calls in quick succession get different numbers.
                doc.Bookmarks.Add("pm20_diagram_" + bookmarkRandom.Next(), ref node);
            }
            else
            {
                // Without a bookmark the whole range is unhidden so the inserted value shows even
                // if the doclet text was hidden.
                range.Font.Hidden = 0;
            }
        }

        /// <summary>
        /// Writes one system-defined attribute into the range, with the same name, type,
        /// description and default handling as SubstituteBPMNAttribute plus hyperlink lists and
        /// risk/control tables.
        /// </summary>
        private void SubstituteSDAttribute(Word.Document doc, Word.Range range, SystemDefinedAttribute attribute, Hashtable parameters, bool createBookmark)
        {
            bool doName = parameters.ContainsKey("name".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doType = parameters.ContainsKey("type".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doDesc = parameters.ContainsKey("description".ToLower(CultureInfo.CreateSpecificCulture("en")));
            string defaultValue = null;
            if (parameters.ContainsKey("default".ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                defaultValue = (string)parameters["default".ToLower(CultureInfo.CreateSpecificCulture("en"))];
            }
            int s = range.Start;
            int e = range.End;

            if (createBookmark)
            {
                range.Font.Hidden = 1;
                range.Start = range.End;
            }
            //
            // Replace tags with real values
            //
            if (attribute == null)
            {
                range.Text = "";
            }
            else if (doName)
            {
                range.Text = attribute.LocalizedName;
            }
            else if (doType)
            {
                range.Text = attribute.ValType;
            }
            else if (doDesc)
            {
                if (attribute.LocalizedDescription != null)
                {
                    range.Text = attribute.LocalizedDescription;
                }
                else
                {
                    range.Text = "";
                }
            }
            else if (attribute.AttrType == SystemDefinedAttribute.AttributeType.Hyperlink)
            {
                // Hyperlinks are written without extra leading paragraphs; the returned range
                // replaces the local one so the bookmark below ends after the links.
                if (attribute.GetHyperlinksCollection().Count > 0)
                {
                    range = InsertHyperlinks(doc, range, attribute.GetHyperlinksCollection(),false);
                }
                else
                {
                    range.Text = "";
                }
            }
            else if (attribute.AttrType == SystemDefinedAttribute.AttributeType.RCMatrix)
            {
                // The attribute's string form is parsed as XML; each risk takes one row per
                // control, or one row when it has none, so risk A with three controls and risk B
                // with none give 3 + 1 = 4 rows.
                try
                {
                    System.Xml.XmlDocument xmlElement = new System.Xml.XmlDocument();
                    xmlElement.InnerXml = attribute.ToString();
                    System.Xml.XmlNodeList risks = xmlElement.GetElementsByTagName("risk");
                    int risksCount = 0;
                    foreach (System.Xml.XmlNode riskNode in risks)
                    {
                        risksCount++;
                        if (((System.Xml.XmlElement)riskNode).GetElementsByTagName("control").Count > 0)
                        {
                            risksCount += ((System.Xml.XmlElement)riskNode).GetElementsByTagName("control").Count - 1;
                        }
                    }

                    //
                    // Risk/Control Matrix is represented as a table
                    //
                    object missing = System.Type.Missing;
                    // Columns are risk id, risk text, control id and control text.
                    Word.Table table = doc.Tables.Add(range, risksCount, 4, ref missing, ref missing);

                    //
                    // Write all risks and controls
                    //
                    int rowCtr = 0;					
                    foreach (System.Xml.XmlNode riskNode in risks)
                    {
                        string riskId = riskNode.Attributes["id"].Value;
                        // The risk id goes into the next free row, which is also the row of its
                        // first control.
                        table.Cell(++rowCtr, 1).Range.Text = riskId;
                        try
                        {
                            // The risk text is looked up by id; any failure or empty value leaves
                            // column 2 empty.
                            RiskControlData rd = new RiskControl(RiskControlData.Type.Risk).GetRiskControlDataById(riskId);
                            if (rd.Values.Count >= 1 && rd.Values[0] is TRiskRiskAttribute &&
                                !string.IsNullOrEmpty(((TRiskRiskAttribute)rd.Values[0]).Val))
                            {
                                table.Cell(rowCtr, 2).Range.Text = ((TRiskRiskAttribute)rd.Values[0]).DisplayVal;
                            }
                        }
                        catch { }
						
                        if (riskNode is System.Xml.XmlElement)
                        {
                            System.Xml.XmlNodeList controls = ((System.Xml.XmlElement)riskNode).GetElementsByTagName("control");
                            // A risk with several controls has its id and text cells merged down
                            // over all its control rows; for A in row 1 with three controls, rows
                            // 1 to 3 are merged.
                            if (controls.Count >= 2)
                            {
                                table.Cell(rowCtr, 1).Merge(table.Cell(rowCtr + controls.Count - 1, 1));
                                table.Cell(rowCtr, 2).Merge(table.Cell(rowCtr + controls.Count - 1, 2));
                            }
                            if (controls.Count > 0)
                            {
                                // Stepping back one row makes the first control's pre-increment
                                // land on the risk's own row, so A's controls fill rows 1, 2 and
                                // 3.
                                rowCtr--;
                            }

                            foreach (System.Xml.XmlNode controlNode in controls)
                            {
                                string controlId = controlNode.Attributes["id"].Value;
                                
                                table.Cell(++rowCtr, 3).Range.Text = controlId;
                                try
                                {
                                    // The control text is looked up like the risk text, and a
                                    // failure leaves column 4 empty.
                                    RiskControlData cd = new RiskControl(RiskControlData.Type.Control).GetRiskControlDataById(controlId);
                                    if (cd.Values.Count >= 1 && cd.Values[0] is TControlControlAttribute &&
                                        !string.IsNullOrEmpty(((TControlControlAttribute)cd.Values[0]).Val))
                                    {
                                        table.Cell(rowCtr, 4).Range.Text = ((TControlControlAttribute)cd.Values[0]).DisplayVal;
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                    // With showborder the table gets gray single inner lines and no outer border;
                    // without it the borders are left as the new table has them.
                    if (parameters.ContainsKey("showborder".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                    {
                        table.Borders.Enable = 1;
                        table.Borders.OutsideLineStyle = Word.WdLineStyle.wdLineStyleNone;
                        table.Borders.InsideLineStyle = Word.WdLineStyle.wdLineStyleSingle;
                        table.Borders.OutsideColor = Word.WdColor.wdColorGray30;
                        table.Borders.InsideColor = Word.WdColor.wdColorGray30;
                    }
                }
                catch
                {
                    range.Text = "<unable to insert risk/control>";
                }
            }
            else if (String.IsNullOrEmpty(attribute.ToString()) && defaultValue != null)
            {
                // Default
                this.InsertAttributeValue(defaultValue, range);
            }
            else
            {
                this.InsertAttributeValue(attribute.ToString(), range);
            }

            if (createBookmark)
            {
                range.Start = e;
                range.Font.Hidden = 0;
                range.Start = s;
                object node = range.Duplicate;
                doc.Bookmarks.Add("pm20_diagram_" + bookmarkRandom.Next(), ref node);
            }
            else
            {
                range.Font.Hidden = 0;
            }
        }

        /// <summary>
        /// Writes all user-defined attributes of an object as one nested table, one row per
        /// attribute or child and one extra column for values.
        /// </summary>
        private void SubstituteUDAttribute(Word.Document doc, Word.Range range, BPMNObject bpmnObject, Hashtable parameters, bool createBookmark)
        {            
            bool showBorders = parameters.ContainsKey("showborder".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                hyperlinks = parameters.ContainsKey("hyperlinks".ToLower(CultureInfo.CreateSpecificCulture("en")));
            string defaultValue = null;
            if (parameters.ContainsKey("default".ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                defaultValue = (string)parameters["default".ToLower(CultureInfo.CreateSpecificCulture("en"))];
            }
            int s = range.Start;
            int e = range.End;

            if (createBookmark)
            {
                range.Font.Hidden = 1;
                range.Start = range.End;
            }
            //
            // Replace tags with real values
            //
            if (bpmnObject == null || bpmnObject.GetUserDefinedAttributesCollection().Count == 0)
            {

                    if (defaultValue != null)
                    {
                        range.Text = defaultValue;
                    }
                    else
                    {
                        range.Text = "";
                    }
            }
            else
            {
                try
                {
                    // Rows are the sum of all nodes, columns the deepest level plus one; an
                    // attribute A with a single child B gives 2 rows and 2 + 1 = 3 columns.
                    int entries = 0, deepestLevel = 0;
                    foreach (UserDefinedAttribute uda in bpmnObject.GetUserDefinedAttributesCollection())
                    {
                        entries += this.CountUDAEntries(uda);
                        int curDeep = this.GetDeepestUDALevel(uda) + 1;
                        if (curDeep > deepestLevel)
                        {
                            deepestLevel = curDeep;
                        }
                    }

                    object missing = System.Type.Missing;
                    Word.Table table = doc.Tables.Add(range, entries, deepestLevel, ref missing, ref missing);
                    int tempCtr = 0;
                    foreach (UserDefinedAttribute uda in bpmnObject.GetUserDefinedAttributesCollection())
                    {
                        // InsertUDAInTable returns the last row it filled, so the next top-level
                        // attribute starts one row below; a first tree of two rows makes the
                        // second start in row 3.
                        tempCtr = this.InsertUDAInTable(doc, uda, table, 1, tempCtr + 1, deepestLevel, hyperlinks, defaultValue);
                    }
                    if (showBorders)
                    {
                        table.Borders.Enable = 1;
                    }
                    else
                    {
                        table.Borders.Enable = 0;
                    }
                    table.AutoFitBehavior(Word.WdAutoFitBehavior.wdAutoFitWindow);
                }
                catch (Exception excep)
                {
                    PMLogger.Instance.ErrorLog(GetType(), excep.Message);
                    PMLogger.Instance.DebugLog(excep);
                    PMLogger.Instance.InfoLog("<unable to insert table>");
                    range.Text = "<unable to insert table>";
                }
            }

            if (createBookmark)
            {
                range.Start = e;
                range.Font.Hidden = 0;
                range.Start = s;
                object node = range.Duplicate;
                doc.Bookmarks.Add("pm20_diagram_" + bookmarkRandom.Next(), ref node);
            }
            else
            {
                range.Font.Hidden = 0;
            }
        }

        /// <summary>
        /// Writes one user-defined attribute: its qualified name, type or description, a nested
        /// table of it and its children with the recursive parameter, or its value with optional
        /// hyperlinks.
        /// </summary>
        private void SubstituteUDAttribute(Word.Document doc, Word.Range range, UserDefinedAttribute attribute, Hashtable parameters, bool createBookmark)
        {
            bool doName = parameters.ContainsKey("name".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doType = parameters.ContainsKey("type".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doDesc = parameters.ContainsKey("description".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                doHyper = parameters.ContainsKey("hyperlinks".ToLower(CultureInfo.CreateSpecificCulture("en"))),
                recursive = parameters.ContainsKey("recursive".ToLower(CultureInfo.CreateSpecificCulture("en")));
            string defaultValue = null;
            if (parameters.ContainsKey("default".ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                defaultValue = (string)parameters["default".ToLower(CultureInfo.CreateSpecificCulture("en"))];
            }
            int s = range.Start;
            int e = range.End;

            if (createBookmark)
            {
                range.Font.Hidden = 1;
                range.Start = range.End;
            }
            //
            // Replace tags with real values
            //
            if (attribute == null)
            {
                range.Text = "";
            }
            else if (doName)
            {
                range.Text = attribute.SimpleFullQualifiedName;
            }
            else if (doType)
            {
                range.Text = attribute.Type;
            }
            else if (doDesc)
            {
                if (attribute.Description != null)
                {
                    range.Text = attribute.Description;
                }
                else
                {
                    range.Text = "";
                }
            }
            else if (recursive)
            {
                try
                {
                    bool showBorders = parameters.ContainsKey("showborder".ToLower(CultureInfo.CreateSpecificCulture("en")));
                    
                    // Table size follows the same rule as for all attributes of an object, applied
                    // to this attribute's own tree.
                    int entries = this.CountUDAEntries(attribute);
                    int deepestLevel = this.GetDeepestUDALevel(attribute) + 1;
                    
                    object missing = System.Type.Missing;
                    Word.Table table = doc.Tables.Add(range, entries, deepestLevel, ref missing, ref missing);

                    // The attribute is written starting at row 1 in the first column.
                    this.InsertUDAInTable(doc, attribute, table, 1, 1, deepestLevel, doHyper, defaultValue);
                    
                    if (showBorders)
                    {
                        table.Borders.Enable = 1;
                    }
                    else
                    {
                        table.Borders.Enable = 0;
                    }
                    table.AutoFitBehavior(Word.WdAutoFitBehavior.wdAutoFitWindow);
                }
                catch (Exception excep)
                {
                    PMLogger.Instance.ErrorLog(GetType(), excep.Message);
                    PMLogger.Instance.DebugLog(excep);
                    PMLogger.Instance.InfoLog("<unable to insert table>");
                    range.Text = "<unable to insert table>";
                }
            }
            else
            {
                // The value goes through the same checks as in SubstituteBPMNAttribute: referenced
                // RTF, RTF, related document, default, plain text.
                string value = attribute.ToString();
                if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(value))
                {
                    value = visioDocument.ReferencedRTFHelper.GetRTFString(attribute.AttributeHolder, value);
                }

                if (BPMNObject.IsRTFValue(value))
                {
                    this.InsertRTFDocument(doc, value, ref range);
                }
                else if (BPMNObject.IsRelatedDocument(value))
                {
                    RelatedDocumentDO relatedDoc = visioDocument.RelatedDocumentHelper.GetRelatedDocument(RelatedDocumentHelper.GetGUIDFromAttributeValue(value));
                    this.InsertRelatedDocument(relatedDoc, ref range);
                }
                else if (String.IsNullOrEmpty(value) && defaultValue != null)
                {
                    this.InsertAttributeValue(defaultValue, range);
                }
                else
                {
                    this.InsertAttributeValue(value, range);
                }
                // Hyperlinks are appended after the value with two paragraph breaks before them;
                // the returned range is kept so the bookmark covers the links too.
                if (doHyper && attribute.GetHyperlinksCollection().Count > 0)
                {
                    range = InsertHyperlinks(doc, range, attribute.GetHyperlinksCollection(),true);
                }
            }

            if (createBookmark)
            {
                range.Start = e;
                range.Font.Hidden = 0;
                range.Start = s;
                object node = range.Duplicate;
                doc.Bookmarks.Add("pm20_diagram_" + bookmarkRandom.Next(), ref node);
            }
            else
            {
                range.Font.Hidden = 0;
            }
        }

        /// <summary>
        /// Counts the attribute and all its descendants, one table row each; a root with two
        /// children, one of which has its own child, gives 4.
        /// </summary>
        private int CountUDAEntries(UserDefinedAttribute uda)
        {
            int counter = 1;
            foreach(UserDefinedAttribute child in uda.GetChildsCollection())
            {
                counter += this.CountUDAEntries(child);
            }
            return counter;
        }

        /// <summary>
        /// Returns the depth counting the node itself, so a leaf gives 1 and a chain root, child,
        /// grandchild gives 3.
        /// </summary>
        private int GetDeepestUDALevel(UserDefinedAttribute uda)
        {
            int maxLevel = 0;
            foreach (UserDefinedAttribute child in uda.GetChildsCollection())
            {
                int curDepth = this.GetDeepestUDALevel(child);
                if (curDepth > maxLevel)
                {
                    maxLevel = curDepth;
                }
            }
            return maxLevel + 1;
        }

        /// <summary>
        /// Writes the name into the column matching the nesting level and the value into the last
        /// column, then recurses into children on the following rows one level deeper, returning
        /// the last row written.
        /// </summary>
        private int InsertUDAInTable(Word.Document doc, UserDefinedAttribute uda, Word.Table table, int level, int row, int numberOfColumns, bool hyperlinks, string defaultValue)
        {
            table.Cell(row, level).Range.Text = uda.Name;

            // An empty value is replaced by the default if one was given, otherwise the value cell
            // is cleared.
            if (uda.ToString() != string.Empty)
            {
                string value = uda.ToString();
                if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(value))
                {
                    value = visioDocument.ReferencedRTFHelper.GetRTFString(uda.AttributeHolder, value);
                }

                if (BPMNObject.IsRTFValue(value))
                {
                    Word.Range rtfRange = table.Cell(row, numberOfColumns).Range;
                    this.InsertRTFDocument(doc, value, ref rtfRange);
                }
                else if (BPMNObject.IsRelatedDocument(value))
                {
                    // The related document id is read from the attribute's raw string rather than
                    // from the resolved value.
                    RelatedDocumentDO relatedDoc = visioDocument.RelatedDocumentHelper.GetRelatedDocument(RelatedDocumentHelper.GetGUIDFromAttributeValue(uda.ToString()));
                    Word.Range relatedDocRange = table.Cell(row, numberOfColumns).Range;
                    this.InsertRelatedDocument(relatedDoc, ref relatedDocRange);
                }
                else
                {
                    this.InsertAttributeValue(value, table.Cell(row, numberOfColumns).Range);
                }

            }
            else if (defaultValue != null)
            {
                table.Cell(row, numberOfColumns).Range.Text = defaultValue;
            }
            else
            {
                table.Cell(row, numberOfColumns).Range.Text = "";
            }
            if (hyperlinks && uda.GetHyperlinksCollection().Count > 0)
            {
                this.InsertHyperlinks(doc, table.Cell(row, numberOfColumns).Range, uda.GetHyperlinksCollection(),true);
            }

            // Merging runs after the value is written because it reduces the row's cell count,
            // after which Cell(row, numberOfColumns) would no longer address the value cell. With
            // three columns, level 1 merges columns 1 and 2, and level 2 merges column 2 alone.
            object objStart = table.Cell(row, level).Range.Start;
            object objEnd = table.Cell(row, numberOfColumns - 1).Range.End;
            Word.Range rangeMerge = doc.Range(ref objStart, ref objEnd);
            rangeMerge.Cells.Merge();

            foreach (UserDefinedAttribute child in uda.GetChildsCollection())
            {
                row = this.InsertUDAInTable(doc, child, table, level + 1, row + 1, numberOfColumns, hyperlinks, defaultValue);
            }

            return row;
        }

        /// <summary>
        /// Appends each hyperlink as its own paragraph linked to its URI and returns the range
        /// after the last link.
        /// </summary>
        private Word.Range InsertHyperlinks(Word.Document doc, Word.Range range, ICollection hyperlinks, bool insertTwoParagraphs)
        {
            object unit = Word.WdUnits.wdCharacter;
            object minusOne = -1;
            // Two paragraph breaks separate the links from a value already in the range.
            if (insertTwoParagraphs)
            {
                range.InsertParagraphAfter();
                range.InsertParagraphAfter();
            }
            // A table cell range ends with the end-of-cell mark "\a"; moving the end back one
            // character keeps the insertion inside the cell.
            if (range.Text != null && range.Text.EndsWith("\a"))
            {
                range.MoveEnd(ref unit, ref minusOne);
            }
            foreach (Hyperlink hyper in hyperlinks)
            {
                // Each link is written at the current end, a paragraph break is added, and the end
                // is moved back one so the hyperlink covers only the link text.
                range.Start = range.End;
                range.Text = hyper.ToString();
                range.InsertParagraphAfter();
                range.MoveEnd(ref unit, ref minusOne);
                object missing = System.Type.Missing;
                object address = hyper.URI;
                doc.Hyperlinks.Add(range, ref address, ref missing, ref missing, ref missing, ref missing);
                object two = 2;
                // The end is pushed forward two characters before collapsing, so the next link
                // starts beyond this one.
                range.MoveEnd(ref unit, ref two);
                range.Start = range.End;
            }
            // With at least one link, the range is widened back one character and that character
            // deleted before the range is returned.
            if (hyperlinks.Count > 0)
            {
                range.Start = range.Start - 1;
                range.Text = null;
            }

            return range;
        }
		
		/// <summary>
		/// In numbered or bulleted paragraphs and in headings, each "\r\n" becomes a space, so
		/// "a\r\nb" is written as "a b" and does not split into several list items or headings;
		/// body text keeps the breaks.
		/// </summary>
		private void InsertAttributeValue(string value, Word.Range range) {
            
			if (range.ListFormat.ListType != Word.WdListType.wdListNoNumbering ||
			    range.Paragraphs.OutlineLevel != Word.WdOutlineLevel.wdOutlineLevelBodyText)
			    {
                    value = value.Replace("\r\n", " ");
			    }
			
			range.Text = value;
		}
    
		/// <summary>
		/// Inserts the file of a related document into the range: Word documents as content, any
		/// other type as an embedded OLE object; a null document leaves the range unchanged.
		/// </summary>
		private void InsertRelatedDocument(RelatedDocumentDO relatedDoc, ref Word.Range range)
        {
            try
            {
                if (relatedDoc != null)
                {
                    // Get the file temporarily
                    if (relatedDoc.TemporaryFilename == null)
                    {
                        if (relatedDoc.LocalFilename != null)
                        {
                            relatedDoc.GetTemporaryFileFromLocal();
                        }
                        else
                        {
                            relatedDoc.GetTemporaryFileFromRepository(RepositoryDocument.Get(visioDocument.Document));
                        }
                    }
                    
                    if (File.Exists(relatedDoc.TemporaryFilename))
                    {   
                        // The story length before insertion is kept so the range can be widened
                        // afterwards by exactly what was inserted.
                        int storycount = range.StoryLength;
                        
                        if (Repository.Code.Document.IsWordDocumentType(relatedDoc.DocumentType)) {
                            object missing = System.Reflection.Missing.Value;
                            range.InsertFile(relatedDoc.TemporaryFilename, ref missing, ref missing, ref missing, ref missing);
                        } else {
                            object missing = System.Reflection.Missing.Value;
                            object embcType = relatedDoc.TemporaryFilename;
                            object embcVal = System.Reflection.Missing.Value;
                            object embcLinkType = range;
                            // The eighth argument is the Range where the object is placed, and
                            // embcType carries the file name.
                            range.InlineShapes.AddOLEObject(ref embcVal, ref embcType, ref missing, ref missing, ref missing, ref missing, ref missing, ref embcLinkType);
                        }
                        // Widening by the growth in story length makes the range cover the
                        // inserted content; a story growing from 100 to 160 characters moves the
                        // end forward by 60, which the caller's bookmark then covers.
                        range.End = range.End + (range.StoryLength - storycount);
                    }
                    else
                    {
                        // A temporary file that does not exist is reported as text in the range.
                        range.Text = "<unable to load related document '" + relatedDoc.TemporaryFilename + "'>";
                    }
                }
            }
            catch (Exception excep)
            {
                PMLogger.Instance.ErrorLog(GetType(), excep.Message);
                PMLogger.Instance.DebugLog(excep);
                PMLogger.Instance.InfoLog("<unable to insert related document>");
                // Any failure while fetching or inserting is logged and replaced by a placeholder
                // text.
                range.Text = "<unable to insert related document>";
            }
        }

        /// <summary>
        /// Turns an RTF string into formatted Word content by writing it to a temporary file,
        /// copying that file's content through the clipboard and pasting it into the range;
        /// whatever was on the clipboard is overwritten.
        /// </summary>
        private void InsertRTFDocument(Word.Document doc, string rtfData, ref Word.Range range)
        {
            try
            {
                //
                // Create a temporary rtf document file
                //
                string filenameToLoad = Path.GetTempFileName();
                FileStream fs = File.Create(filenameToLoad);
                // ASCII encoding writes one byte per character, so the byte count equals
                // rtfData.Length.
                fs.Write(System.Text.Encoding.ASCII.GetBytes(rtfData), 0, rtfData.Length);
                fs.Close();

                //
                // Copy text to cliboard
                //
                CopyWordDocumentAsRange(doc.Application, filenameToLoad, true);

                //
                // Paste the clipboard to the given range
                // With Word's "normal formatting behavior"
                //
                range.Paste();

                //
                // Clear the clipboard
                //
                System.Windows.Forms.Clipboard.SetDataObject("", true);

                //
                // Delete temporary document file
                //
                File.Delete(filenameToLoad);
            }
            catch (Exception excep)
            {
                PMLogger.Instance.ErrorLog(GetType(), excep.Message);
                // A failure is logged only, leaving the range without a value.
                PMLogger.Instance.DebugLog(excep);
            }
        }
	}
}
