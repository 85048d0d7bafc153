/*
 * Parses a user-written pattern string into a concrete documentation pattern, holds the settings
 * all patterns share, and writes generated output into a Word range. Create strips the surrounding
 * markers and splits the text into a parameter table. It repairs a misspelled type key or value,
 * picks the subclass, then runs CheckForTypos and attaches the Word document and range.
 * ReadParameters turns the table into typed settings, and WriteToString turns them back into
 * key=value pairs joined by semicolons, optionally replaying recorded typo errors. Subclasses
 * gather elements and call ProcessElements, which runs a step generator under a progress dialog,
 * hides the starting block, autofits tables and adds a bookmark.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Globalization;
using Interop.Word;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin;


namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
    /// <summary>
    /// Abstract base class for the different document patterns.
    /// </summary>
    public abstract class DocumentPattern
    {
        /// <summary>
        /// A list of available document patterns.
        /// </summary>
        /// <remarks>This enumeration can be used to look up
        /// all available document patterns in the <c>DocumentationHelper
        /// </c> class.
        /// </remarks>
        public enum Patterns { GenericListPattern = 1, ActivityPattern = 2, PoolPattern = 3, 
                               LanePattern = 4, GraphicsPattern = 5, None = 0 }

        /// <summary>
        /// Set only by the constructors and never through a setter, so a pattern stays bound to the
        /// diagram document it was built with.
        /// </summary>
        private VisioDocument visioDocument;
        /// <summary>
        /// Both Word references stay null until assigned; Create sets them after construction, and
        /// ProcessElements needs both, for writing and for the bookmark.
        /// </summary>
        private global::Interop.Word.Document wordDoc;
        private global::Interop.Word.Range wordRange;
        private string description;
        /// <summary>
        /// Built lazily by SortComparer and then reused; nothing in this class clears it, so
        /// assigning Sort later does not change a comparer that already exists.
        /// </summary>
        private RPComparer sortComparer;
        /// <summary>
        /// Null means no element filter was given; ReadParameters replaces it with a fresh selector
        /// when it reads an elementfilter key.
        /// </summary>
        private BPMNElementTypeSelector selectedElementTypes;

        private bool onlyNumbered;
        private bool onlyVisible;

        private bool recursive = false;

        private bool tableautofit = false;
        private bool tableautofitcontent = false;

        /// <summary>
        /// Starts as an empty array rather than null, so SortComparer and GetSortingTargets can
        /// iterate it before any sort parameter has been read.
        /// </summary>
        private SortCriteria[] sort = new SortCriteria[0];

        /// <summary>
        /// Defaults to 1; WriteToString emits outlinelevel only for values above this default.
        /// </summary>
        private int outlineLevel = 1;
        /// <summary>
        /// One generator shared by all patterns, so bookmark numbers come from a single sequence
        /// rather than from separately seeded instances.
        /// </summary>
        private static readonly Random bookmarkRandom = new Random();
        
        /// <summary>
        /// Member names are the exact key spellings: ReadParameters compares keys with ToString()
        /// of these members, and CheckForTypos offers the names as corrections, so renaming a
        /// member changes which key users must write.
        /// </summary>
        public enum ParameterKeys { type, description, recursive, elementfilter, sort, 
                                    onlyvisible, onlynumbered, tableautofit, 
                                    tableautofitcontent, outlinelevel, hierarchical,
                                    messages, ignoretitleblock, sheets }

        /// <summary>
        /// Accepted values of the type parameter; Create compares them ignoring case and also uses
        /// their names as typo candidates.
        /// </summary>
        public enum PatternTypes { generic, activity, pool, lane, graphics, process }

        /// <summary>
        /// Only the names matter: when a boolean value fails to convert, CheckForTypos uses True
        /// and False as suggestions, so a suggestion comes back capitalized.
        /// </summary>
        public enum BoolType { True, False }

        public enum TypoType { Key, Value }

        /// <summary>
        /// Holds PatternKeyError and PatternValueError entries; in this class it is assigned only
        /// by CheckForTypos, so it is null until that has run.
        /// </summary>
        protected System.Collections.ArrayList patternErrors;



        /// <summary>
        /// Constructs a new <c>DocumentPattern</c> object with the given Visio document
        /// </summary>
        /// <param name="visioDocument">A currently loaded Visio document
        /// </param>
        protected DocumentPattern(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

        /// <summary>
        /// Constructs a copy of the given document pattern
        /// </summary>
        /// <param name="other"/>
        protected DocumentPattern(DocumentPattern other)
        {
            // Copies settings by reference, so the Sort array and the Word objects are shared with
            // the source. Parameters, PatternErrors and the cached comparer are not copied; the
            // copy builds its own comparer from the shared Sort array on first use.
            this.visioDocument = other.VisioDocument;
            this.OnlyNumbered = other.OnlyNumbered;
            this.OnlyVisible = other.OnlyVisible;
            this.OutlineLevel = other.OutlineLevel;
            this.WordDocument = other.WordDocument;
            this.WordRange = other.WordRange;
            this.TableAutoFit = other.TableAutoFit;
            this.TableAutoFitContent = other.TableAutoFitContent;
            this.Recursive = other.Recursive;
            this.Sort = other.Sort;
            this.Description = other.Description;
            this.SelectedElementTypes = other.SelectedElementTypes;
        }

        /// <summary>
        /// The Visio document
        /// </summary>
        public VisioDocument VisioDocument
        {
            get
            {
                return visioDocument;
            }
        }

        /// <summary>
        /// The Word Document
        /// </summary>
        public global::Interop.Word.Document WordDocument
        {
            get
            {
                return wordDoc;
            }
            set
            {
                wordDoc = value;
            }
        }

        /// <summary>
        /// The Word Range
        /// </summary>
        public global::Interop.Word.Range WordRange
        {
            get
            {
                return wordRange;
            }
            set
            {
                wordRange = value;
            }
        }

        /// <summary>
        /// The name of the DocumentPattern
        /// </summary>
        public virtual string Name
        {
            get
            {
                // Subclasses override this. ProcessElements uses it as the progress dialog title,
                // so the base value leaves only the description in the title.
                return "";
            }
        }

        /// <summary>
        /// The heading of this DocumentPattern instance, i.e. a user-defined
        /// string to be put as heading/title at the beginning of the list of
        /// shapes.
        /// </summary>
        /// <value>A character string representing the heading.</value>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// The sorting criteria array
        /// </summary>
        public SortCriteria[] Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
            }
        }

        /// <summary>
        /// A <c>Comparer</c> to compare objects of class <c>TableRow</c>
        /// regarding on the <c>Sort</c> value set for this pattern.
        /// </summary>
        public RPComparer SortComparer
        {
            get
            {
                // On first read, each criterion whose name RPRootTarget.MakeTarget resolves
                // becomes one sort column, in the given order; names that resolve to null are
                // skipped without any error.
                if (sortComparer == null)
                {
                    ArrayList table = new ArrayList();
                    foreach (SortCriteria sc in Sort)
                    {
                        RPRootTarget line = RPRootTarget.MakeTarget(sc.Sort);
                        if (line != null)
                        {
                            RPSort s = new RPSort();
                            // The order follows the criterion's Ascending property; whenever it is
                            // false the column sorts descending.
                            if (sc.Ascending)
                            {
                                s.Order = RPSort.SortOrder.Ascending;
                            }
                            else
                            {
                                s.Order = RPSort.SortOrder.Descending;
                            }
                            // The column is created without a parent column collection and only
                            // carries the target and its sort order into RPComparer.
                            RPColumn column = new RPColumn(line, (RPColumns)null);
                            column.Sort = s;
                            table.Add(column);
                        }
                    }
                    sortComparer = new RPComparer(table);
                }
                return sortComparer;
            }
        }

        /// <summary>
        /// The Word outline level
        /// </summary>
        public int OutlineLevel
        {
            get
            {
                return outlineLevel;
            }
            set
            {
                outlineLevel = value;
            }
        }


        /// <summary>
        /// The selector defining which element types are selected.
        /// </summary>
        /// <value>An instance of <c>BPMNElementTypeSelector</c>,
        /// or <c>null</c>. A value of <c>null</c> means that all
        /// elements types are selected.
        /// </value>
        public BPMNElementTypeSelector SelectedElementTypes
        {
            get
            {
                return selectedElementTypes;
            }
            set
            {
                selectedElementTypes = value;
            }
        }

        public bool OnlyNumbered
        {
            get
            {
                return onlyNumbered;
            }
            set
            {
                onlyNumbered = value;
            }
        }

        public bool OnlyVisible
        {
            get
            {
                return onlyVisible;
            }
            set
            {
                onlyVisible = value;
            }
        }

        public bool Recursive
        {
            get
            {
                return recursive;
            }
            set
            {
                recursive = value;
            }
        }

        public bool TableAutoFit
        {
            get
            {
                return tableautofit;
            }
            set
            {
                tableautofit = value;
            }
        }

        /// <summary>
        /// Sets the parameter table
        /// </summary>
        public Hashtable Parameters
        {
            get
            {
                return parameters;
            }

            set
            {
                parameters = value;
            }
        }

        public bool TableAutoFitContent 
        {
            get
            {
                return tableautofitcontent;
            }
            set
            {
                tableautofitcontent = value;
            }
        }
        
        public System.Collections.ArrayList PatternErrors 
        {
            get
            {
                return patternErrors;
            }
        }

        protected Hashtable parameters;

        /// <summary>
        /// Reads user-defined parameters from a hash table
        /// </summary>
        /// <param name="parameters">The hash table with the parameters</param>
        /// <remarks>Implementing classes should override this method to
        /// react on parameters specific for them.
        /// </remarks>
        public virtual void ReadParameters(Hashtable parameters)
        {
            // Keys are matched case-sensitively against the lowercase ParameterKeys names. Keys
            // not handled here, type among them, are ignored by this method and left for subclass
            // overrides.
            foreach (string key in parameters.Keys)
            {
                if (key.Equals(ParameterKeys.description.ToString()))
                {
                    // A null description value leaves the previous Description unchanged.
                    if (parameters[key] != null)
                    {
                        Description = parameters[key].ToString();

                        // Strips quote characters from both ends, one kind per step: straight
                        // quotes first, then the three typographic kinds, so a value written as
                        // “Tasks” ends up as Tasks. Quotes inside the text are kept.
                        Description = Description.Trim("\"".ToCharArray());
                        Description = Description.Trim("“".ToCharArray());
                        Description = Description.Trim("”".ToCharArray());
                        Description = Description.Trim("„".ToCharArray());

                    }
                }
                else if (key.Equals(ParameterKeys.elementfilter.ToString()))
                {
                    try
                    {
                        // Each comma-separated entry is handed to the selector as a name or
                        // number. If one throws, the exception is logged and the new selector,
                        // already assigned, keeps the entries selected before it.
                        string[] values = parameters[key].ToString().Split(",".ToCharArray());
                        selectedElementTypes = new BPMNElementTypeSelector();
                        foreach (string value in values)
                        {
                            selectedElementTypes.SelectByElementTypeNameOrNumber(value);
                        }
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                    }
                }
                else if (key.Equals(ParameterKeys.sort.ToString()))
                {
                    try
                    {
                        // Example: "Name [desc], Id" yields two criteria, Name marked descending
                        // and Id with its text unchanged and no flag set by this loop. If anything
                        // throws, Sort keeps its previous value.
                        string[] values = parameters[key].ToString().Split(",".ToCharArray());
                        ArrayList sortParams = new ArrayList();
                        foreach (string tableDef in values)
                        {
                            SortCriteria sortC = new SortCriteria();
                            string tmpDef = tableDef.Trim();
                            sortC.Sort = tmpDef;
                            // The suffix test ignores case, so "[DESC]" also counts; the suffix is
                            // cut off by its length and the rest trimmed.
                            if (tmpDef.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith("[desc]".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                            {
                                sortC.Descending = true;
                                sortC.Sort = tmpDef.Substring(0, tmpDef.Length - "[desc]".Length).Trim();   //remove [Desc]
                            }
                            else if (tmpDef.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith("[asc]".ToLower(CultureInfo.CreateSpecificCulture("en"))))
                            {
                                sortC.Ascending = true;
                                sortC.Sort = tmpDef.Substring(0, tmpDef.Length - "[asc]".Length).Trim();   //remove [Asc]
                            }
                            sortParams.Add(sortC);
                        }
                        Sort = (SortCriteria[])sortParams.ToArray(typeof(SortCriteria));
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                    }
                }
                else if (key.Equals(ParameterKeys.outlinelevel.ToString()))
                {
                    try
                    {
                        if (parameters[key] != null)
                        {
                            // A non-numeric value makes Convert.ToInt32 throw; the error is logged
                            // and the previous level, 1 by default, remains.
                            outlineLevel = Convert.ToInt32(parameters[key].ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                    }

                }
                else if (key.Equals(ParameterKeys.onlyvisible.ToString()))
                {
                    // Each flag becomes true only for the text "true"; see GetBoolByString.
                    onlyVisible = GetBoolByString(parameters[key]);
                }
                else if (key.Equals(ParameterKeys.onlynumbered.ToString()))
                {
                    onlyNumbered = GetBoolByString(parameters[key]);
                }
                else if (key.Equals(ParameterKeys.recursive.ToString()))
                {
                    recursive = GetBoolByString(parameters[key]);
                }
                else if (key.Equals(ParameterKeys.tableautofit.ToString()))
                {
                    tableautofit = GetBoolByString(parameters[key]);
                }
                else if (key.Equals(ParameterKeys.tableautofitcontent.ToString()))
                {
                    tableautofitcontent = GetBoolByString(parameters[key]);
                }
            }
        }

        /// <summary>
        /// Returns true only for a string that reads "true" after trimming, in any letter case.
        /// Null, any other text and non-string objects such as a boxed bool all give false.
        /// </summary>
        protected static bool GetBoolByString(object obj)
        {
            //false default value 
            if (obj == null || !(obj is string))
            {
                return false;
            }

            string strVal = obj.ToString();
            
            if (strVal.Trim().ToLower(CultureInfo.CreateSpecificCulture("en")).Equals("true"))
            {
                return true;
            }
            else 
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the document pattern in a string (Except errors!)
        /// </summary>
        public virtual string WriteToString()
        {
            return WriteToString(false);
        }

        /// <summary>
        /// Writes the document pattern in a string
        /// </summary>
        /// <param name="writeErrors">Whether to write errors or not</param>
        public virtual string WriteToString(bool writeErrors)
        {
            // Builds key=value; pairs in a fixed order, then drops the trailing semicolon.
            // Example: Description "Tasks", one criterion Name marked descending and OutlineLevel
            // 2 produce description="Tasks";sort=Name[desc];outlinelevel=2.
            string result = "";
            // An empty or null description is omitted, and flags that are false are not written,
            // so only settings that differ from their defaults appear.
            if (description != null && !description.Equals(""))
            {
                result = result + ParameterKeys.description + "=\"" + description + "\";";
            }
            if (Sort != null && Sort.Length > 0)
            {
                // Only Descending is written back as a suffix; any other criterion is written by
                // its name alone.
                result += ParameterKeys.sort + "=";
                foreach (SortCriteria sortC in Sort)
                {
                    result += sortC.Sort;
                    if (sortC.Descending)
                    {
                        result += "[desc]";
                    }
                    result += ",";
                }
                // TrimEnd removes the comma left after the last criterion before the pair is
                // closed with a semicolon.
                result = result.TrimEnd(",".ToCharArray());
                result += ";";
            }
            if (OutlineLevel > 1)
            {
                result = result + ParameterKeys.outlinelevel + "=" + OutlineLevel + ";";
            }
            if (OnlyNumbered)
            {
                // Booleans are written in lowercase, which is the "true" text GetBoolByString
                // accepts when the string is read back.
                result = result + ParameterKeys.onlynumbered + "=" + OnlyNumbered.ToString().ToLower() + ";";
            }
            if (OnlyVisible)
            {
                result = result + ParameterKeys.onlyvisible + "=" + OnlyVisible.ToString().ToLower() + ";";
            }
            if (Recursive)
            {
                result = result + ParameterKeys.recursive + "=" + Recursive.ToString().ToLower() + ";";
            }
            if (TableAutoFit)
            {
                result = result + ParameterKeys.tableautofit + "=" + TableAutoFit.ToString().ToLower() + ";";
            }
            if (TableAutoFitContent)
            {
                result = result + ParameterKeys.tableautofitcontent + "=" + TableAutoFitContent.ToString().ToLower() + ";";
            }

            // The filter is written only when a selector exists, does not select everything and
            // has selected numbers; each selected type is written by its
            // DocumentationHelper.ElementType name followed by a comma.
            if (!object.ReferenceEquals(SelectedElementTypes, null) && !SelectedElementTypes.AllSelected &&
                SelectedElementTypes.SelectedNumbers.Count>0)
            {
                result += ParameterKeys.elementfilter + "=";
                if (SelectedElementTypes.StartEvent)
                {
                    result += DocumentationHelper.ElementType.StartEvent + ",";
                }
                if (SelectedElementTypes.IntermediateEvent)
                {
                    result += DocumentationHelper.ElementType.IntermediateEvent + ",";
                }
                
                if (SelectedElementTypes.EndEvent)
                {
                    result += DocumentationHelper.ElementType.EndEvent + ",";
                }
                if (SelectedElementTypes.Task)
                {
                    result += DocumentationHelper.ElementType.Task + ",";
                }
                if (SelectedElementTypes.SubProcessCollapsed)
                {
                    result += DocumentationHelper.ElementType.SubProcessCollapsed + ",";
                }
                if (SelectedElementTypes.SubProcessExpanded)
                {
                    result += DocumentationHelper.ElementType.SubProcessExpanded + ",";
                }
                if (SelectedElementTypes.Gateway)
                {
                    result += DocumentationHelper.ElementType.Gateway + ",";
                }
                if (SelectedElementTypes.Group)
                {
                    result += DocumentationHelper.ElementType.Group + ",";
                }
                if (SelectedElementTypes.SequenceFlow)
                {
                    result += DocumentationHelper.ElementType.SequenceFlow + ",";
                }
                if (SelectedElementTypes.MessageFlow)
                {
                    result += DocumentationHelper.ElementType.MessageFlow + ",";
                }
                if (SelectedElementTypes.TextAnnotation)
                {
                    result += DocumentationHelper.ElementType.TextAnnotation + ",";
                }
                if (SelectedElementTypes.Association)
                {
                    result += DocumentationHelper.ElementType.Association + ",";
                }
                if (SelectedElementTypes.DataObject)
                {
                    result += DocumentationHelper.ElementType.DataObject + ",";
                }
                if (SelectedElementTypes.Gateway)
                {
                    result += DocumentationHelper.ElementType.Gateway + ",";
                }
                if (SelectedElementTypes.Pool)
                {
                    result += DocumentationHelper.ElementType.Pool + ",";
                }
                if (SelectedElementTypes.Lane)
                {
                    result += DocumentationHelper.ElementType.Lane + ",";
                }
                result = result.TrimEnd(",".ToCharArray());
                result += ";";
            }
            // Needs CheckForTypos to have run first, since patternErrors is assigned there.
            if (writeErrors)
            {
                foreach (object o in patternErrors)
                {
                    if (o is PatternKeyError)
                    {
                        // For a misspelled key, the key as the user wrote it and its raw value
                        // from parameters are appended as a separate pair, because ReadParameters
                        // never recognised that key.
                        PatternKeyError err = (PatternKeyError)o;
                        result += err.FoundVal + "=" + parameters[err.FoundVal] + ";";
                    }
                    else
                    {
                        PatternValueError err = (PatternValueError)o;
                        // For a bad value, the pair whose text contains KeyValFixed is located and
                        // the text between its '=' and the next ';' is swapped for FoundVal; if
                        // KeyValFixed does not occur in the result, nothing changes.
                        if (result.Contains(err.KeyValFixed))
                        {
                            int indexOfKey = result.IndexOf(err.KeyValFixed);
                            int start = result.IndexOf('=', indexOfKey);
                            int end = result.IndexOf(';', indexOfKey);
                            string contents = result.Substring(start + 1, end - start - 1);
                            result = result.Replace(contents, err.FoundVal);
                        }
                    }
                }
            }
            // Removes the separator after the last pair, so an empty pattern gives an empty
            // string.
            result = result.TrimEnd(";".ToCharArray());
            return result;
        }

        /// <summary>
        /// Factory Method to create a document pattern from a string
        /// </summary>
        /// <param name="docPatternVariable">The user string in the format
        /// as defined for a document pattern in ProcessMaker.
        /// </param>
        /// <param name="wordDoc"> Word Document
        /// </param>
        /// <param name="wordRange"> Word Range to output the generated documentation
        /// </param>
        /// <returns>A new instance of <c>DocumentPattern</c>,
        /// or <c>null</c> in case of incorrectly formatted user 
        /// strings.
        /// </returns>
        public static DocumentPattern Create(string docPatternVariable,
            Document wordDoc, global::Interop.Word.Range wordRange, VisioDocument visioDocument)
        {
            DocumentPattern result = null;

            // Null or empty input returns null before any parsing.
            if (docPatternVariable == null || docPatternVariable.Length == 0)
            {
                return result;
            }

            string defaultString = docPatternVariable;

            // Example: %%PATTERN.type=activity;description="Tasks"%% is reduced to
            // type=activity;description="Tasks": the prefix is removed ignoring case, then the
            // closing %%, then one leading dot, with trims around it.
            if (defaultString.ToLower(CultureInfo.CreateSpecificCulture("en")).StartsWith("%%PATTERN".ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                defaultString = defaultString.Substring("%%PATTERN".Length);
            }
            if (defaultString.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith("%%".ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                defaultString = defaultString.Substring(0, defaultString.Length - "%%".Length);
            }

            defaultString = defaultString.Trim();
            if (defaultString.StartsWith("."))
            {
                defaultString = defaultString.Substring(".".Length);
            }
            defaultString = defaultString.Trim();

            // DocumentationHelper.GetParameters turns the remaining text into the key/value table
            // that every later step reads.
            Hashtable parameters = DocumentationHelper.GetParameters(defaultString);            

            // When no key is exactly "type", the first key within edit distance 2 of it, such as
            // "tpye" at distance 2, is renamed to "type" and keeps its value; Hashtable order
            // decides which key is first. With no such key, Create returns null.
            if (parameters[ParameterKeys.type.ToString()] == null)  //Type parameter not set very badly: try to determine
            {
                object bestMatch = null;
                foreach (DictionaryEntry d in parameters)
                {
                    string key = Convert.ToString(d.Key).ToLower(CultureInfo.CreateSpecificCulture("en"));
                    if (GetLevenshteinDistance(ParameterKeys.type.ToString(), key) < 3)
                    {
                        bestMatch = d.Key;
                        break;
                    }
                }
                if (bestMatch == null)
                {
                    return null;
                }
                else
                {
                    object o = parameters[bestMatch];
                    // The entry is removed only after the loop has ended, so the table is not
                    // changed while it is being enumerated.
                    parameters.Remove(bestMatch);
                    parameters.Add(ParameterKeys.type.ToString(), o);                     
                }
            }
            // The type value is checked against PatternTypes. "Activity" misses the exact,
            // case-sensitive name lookup but has distance 0 in lowercase, so it becomes
            // "activity"; a value with no candidate within distance 2 becomes "%%", which matches
            // no branch below, so Create returns null.
            string type = CheckStringTypo(Convert.ToString(parameters[ParameterKeys.type.ToString()]),typeof(PatternTypes));
            if (type != String.Empty && type != Convert.ToString(parameters[ParameterKeys.type.ToString()]))
            {
                parameters[ParameterKeys.type.ToString()] = type;
            }



            // Each branch compares ignoring case and hands the parameter table, not the original
            // string, to the subclass constructor.
            string strType = parameters[ParameterKeys.type.ToString()].ToString();
            if (strType.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals(PatternTypes.generic.ToString().ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                result = new GenericListPattern(parameters, visioDocument);
            }
            else if (strType.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals(PatternTypes.activity.ToString().ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                result = new ActivityPattern(parameters, visioDocument);
            }
            else if (strType.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals(PatternTypes.pool.ToString().ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                result = new PoolPattern(parameters, visioDocument);
            }
            else if (strType.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals(PatternTypes.lane.ToString().ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                result = new LanePattern(parameters, visioDocument);
            }
            else if (strType.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals(PatternTypes.graphics.ToString().ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                result = new GraphicsPattern(parameters, visioDocument);
                
            }
            else if (strType.ToLower(CultureInfo.CreateSpecificCulture("en")).Equals(PatternTypes.process.ToString().ToLower(CultureInfo.CreateSpecificCulture("en"))))
            {
                result = new ProcessPattern(parameters, visioDocument);
            }

            // CheckForTypos reads the protected parameters field rather than this local table, so
            // it sees whatever that field holds after construction; the Word objects are attached
            // last.
            if (result != null)
            {
                result.CheckForTypos();
                result.WordDocument = wordDoc;
                result.WordRange = wordRange;
            }

            return result;
        }

        protected void CheckForTypos()
        {
            // Starts a new error list on every call, so errors from an earlier check do not
            // accumulate.
            patternErrors = new System.Collections.ArrayList();
            
            foreach (DictionaryEntry de in parameters)
            {
                // Each key is corrected against ParameterKeys; a key that differs from its
                // correction is recorded as a PatternKeyError holding both spellings. A key with
                // no candidate within distance 2 comes back as "%%" and its value is not checked
                // further.
                string typoCheckedKey = CheckStringTypo(Convert.ToString(de.Key),typeof(ParameterKeys));
                if (typoCheckedKey != Convert.ToString(de.Key)||typoCheckedKey == String.Empty)
                {
                    patternErrors.Add(new PatternKeyError(Convert.ToString(de.Key), typoCheckedKey));         
                }
                if (typoCheckedKey != null && typoCheckedKey != String.Empty && typoCheckedKey != "%%")
                {
                    ParameterKeys key = (ParameterKeys) Enum.Parse(typeof(ParameterKeys), typoCheckedKey);
                    // Values of type and description are free text and are not checked.
                    if (typoCheckedKey == ParameterKeys.type.ToString() || typoCheckedKey == ParameterKeys.description.ToString())
                    {
                        continue;
                    }
                    else if (typoCheckedKey == ParameterKeys.recursive.ToString() ||
                     typoCheckedKey == ParameterKeys.onlyvisible.ToString() ||
                     typoCheckedKey == ParameterKeys.onlynumbered.ToString() ||
                     typoCheckedKey == ParameterKeys.tableautofit.ToString() ||
                     typoCheckedKey == ParameterKeys.hierarchical.ToString() ||
                     typoCheckedKey == ParameterKeys.ignoretitleblock.ToString())
                    {
                        // Convert.ToBoolean accepts "true" and "false" in any case, so only text
                        // it rejects is compared with the BoolType names. Example: "ture" becomes
                        // "True" at distance 2 and is recorded with that suggestion; "yes" has no
                        // name within distance 2 and is recorded with "%%".
                        try
                        {
                            Convert.ToBoolean(de.Value);
                        } 
                        catch
                        {
                            string typo = CheckStringTypo(Convert.ToString(de.Value), typeof(BoolType));
                            if (typo == String.Empty || typo != Convert.ToString(de.Value))
                            {
                                patternErrors.Add(new PatternValueError(ParameterKeys.ignoretitleblock.ToString(),
                    Convert.ToString(de.Key), typoCheckedKey, Convert.ToString(de.Value), typo));
                            }
                        }
                    }
                    else if (typoCheckedKey == ParameterKeys.elementfilter.ToString())
                    {
                        // Entries are trimmed, checked one by one against ElementTypeNumber and
                        // rejoined with commas; the rebuilt list is compared with the original,
                        // spaces removed and case ignored, and any difference is recorded with the
                        // rebuilt list as the suggestion.
                        string[] values = Convert.ToString(de.Value).Split(',');
                        string newVal = String.Empty;
                        foreach (string val in values)
                        {
                            string trimmedVal = val.Trim();
                            string elemTypo = CheckStringTypo(trimmedVal,typeof(BPMNElementTypeSelector.ElementTypeNumber));
                            if (elemTypo != Convert.ToString(de.Value))
                            {
                                newVal += elemTypo + ",";
                            }
                            else
                            {
                                newVal += trimmedVal;
                            }
                        }
                        newVal = newVal.Trim(',');
                        
                        if (newVal.ToLower(CultureInfo.CreateSpecificCulture("en")) != Convert.ToString(de.Value).Replace(" ",String.Empty).ToLower(CultureInfo.CreateSpecificCulture("en")))
                        {
                            patternErrors.Add(new PatternValueError(ParameterKeys.elementfilter.ToString(),
                            Convert.ToString(de.Key), typoCheckedKey, Convert.ToString(de.Value), newVal));
                        }

                    } 
                    else if (typoCheckedKey == ParameterKeys.sort.ToString())
                    {
                        // For each entry an [asc] or [desc] suffix is taken off, the rest is
                        // matched against all registered report target names, and the suffix is
                        // put back. Example: if "Name" is the first registered target within
                        // distance 2, "nmae[desc]" rebuilds as "Name[desc]"; that still differs
                        // from the original after lowercasing, so an error is recorded.
                        string[] values = Convert.ToString(de.Value).Split(',');
                        if (values.Length>0 && values[0] == String.Empty)
                        {
                            values[0] = ",";
                        }
                        string newVal = String.Empty;
                        string postPended = String.Empty;
                        foreach (string val in values)
                        {
                            string trimmedVal = val.Trim();
                            if (trimmedVal.Contains("[asc]"))
                            {
                                postPended = "[asc]";
                            }
                            else if (trimmedVal.Contains("[desc]"))
                            {
                                postPended = "[desc]";
                            }
                            if (postPended != String.Empty && trimmedVal.Contains(postPended))
                            {
                                trimmedVal = trimmedVal.Replace(postPended, String.Empty);
                            }
                            string typo = CheckStringTypo(trimmedVal, RPTargetRegistry.Instance.AllTargets);
                            newVal += (typo != trimmedVal ? typo : trimmedVal) + postPended + ",";
                            postPended = String.Empty;
                        }
                        newVal = newVal.Trim(',');

                        // An empty rebuilt value is recorded as an error by itself, apart from the
                        // mismatch test below.
                        if (newVal == String.Empty)
                        {
                            patternErrors.Add(new PatternValueError(ParameterKeys.sort.ToString(),
                        Convert.ToString(de.Key), typoCheckedKey, Convert.ToString(de.Value), newVal));
                        }
                        else if (newVal.ToLower(CultureInfo.CreateSpecificCulture("en")) != Convert.ToString(de.Value).Replace(" ", String.Empty).ToLower(CultureInfo.CreateSpecificCulture("en")))
                        {
                            patternErrors.Add(new PatternValueError(ParameterKeys.sort.ToString(),
                       Convert.ToString(de.Key), typoCheckedKey, Convert.ToString(de.Value), newVal));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// A case-insensitive exact match returns the key as written, in its own casing; otherwise
        /// the first list entry within distance 2 is returned, or "%%" when there is none.
        /// </summary>
        private static string CheckStringTypo(string key, List<string> values)
        {
           foreach (string entry in values)
            {
                if ((entry.ToLower(CultureInfo.CreateSpecificCulture("en")) == key.ToLower(CultureInfo.CreateSpecificCulture("en"))))
                {
                    return key;
                   
                }
            }
            return DetermineTypo(key, values.ToArray());
        }




        /// <summary>
        /// Unlike the list overload, the exact lookup here is case-sensitive, so a differently
        /// cased name goes on to DetermineTypo, which returns the enum's own spelling.
        /// </summary>
        private static string CheckStringTypo(string key, Type enumType) 
        {

            if (enumType == typeof(BPMNElementTypeSelector.ElementTypeNumber))
            {
                // The pattern is not anchored, so any key containing a digit from 1 to 9 takes
                // this branch. Text that is not a whole number makes Convert.ToInt32 throw and
                // yields "%%", and a number is kept only if it equals a defined ElementTypeNumber
                // value.
                Regex r = new Regex("0*[1-9][0-9]*");
                if (r.IsMatch(key))
                {
                    try
                    {
                        int numVal = Convert.ToInt32(key);
                        foreach (BPMNElementTypeSelector.ElementTypeNumber o in Enum.GetValues(typeof (BPMNElementTypeSelector.ElementTypeNumber)))
                        {
                            if (numVal == (int) o)
                            {
                                return key;
                               
                            }
                        }
                        return "%%";
                    }
                    catch
                    {
                        return "%%";
                    }
                }
            }
            // Names are compared exactly and case-sensitively before any distance is computed.
            int toCheck = Array.IndexOf(Enum.GetNames(enumType), key);
            if (toCheck == -1)
            {
                return DetermineTypo(key, Enum.GetNames(enumType));
            }
            return key;
        }

        

        /// <summary>
        /// Compares in lowercase and returns the first candidate in array order whose distance is
        /// below 3, not necessarily the closest one; "%%" is the marker callers receive when
        /// nothing is close enough.
        /// </summary>
        private static string DetermineTypo(string key, string[] vals)
        {
            
            foreach (string entry in vals)
            {

                int lDist = GetLevenshteinDistance(key.ToLower(CultureInfo.CreateSpecificCulture("en")),entry.ToLower(CultureInfo.CreateSpecificCulture("en")));
                if (lDist < 3)
                {
                    return entry.Trim();
                }
            }
            return "%%";

        }

        public abstract DocumentPattern Clone();

        public abstract bool CreatePreviewDocumentation();

        /// <summary>
        /// Creates the document documentation for a given diagram.
        /// Must be overridden by inheriting classes
        /// </summary>
        /// <param name="diagram">A diagram object defining the
        /// part of the document to process.</param>
        /// <returns>true for success, false for error</returns>
        public abstract bool CreateDocumentationForDiagram(BPMNDiagram diagram);
        public abstract bool CreateDocumentationForProcessLevel(string processLevelId);
        public abstract bool CreateDocumentationForSelection(ArrayList list);

        /// <summary>
        /// Process the given element. Must be overidden by inheriting classes.
        /// </summary>
        /// <param name="element"></param>
        public abstract void ProcessElement(BPMNElement element);

        /// <summary>
        /// Generates the documentation for the given elements into the Word range
        /// </summary>
        /// <param name="elements">The elements to document</param>
        /// <returns>false if the user cancelled, otherwise true</returns>
        protected virtual bool ProcessElements(ICollection elements)
        {
            // Records where the range starts, adds a paragraph mark after it and records the new
            // end, then collapses WordRange to that end so it starts empty after the existing
            // text.
            int start = wordRange.Start;
            wordRange.InsertParagraphAfter();
            int end = wordRange.End;
            WordRange.Start = WordRange.End;

            // With no elements the generator and dialog are skipped, but the block is still hidden
            // and bookmarked.
            if (elements != null && elements.Count > 0)
            {
                StepDocumentationGenerator gen = new StepDocumentationGenerator(elements, this);

                  // The title is Name, plus ": " and the description when one is set, for example
                  // "Activities: Tasks" when Name returns "Activities".
                  string progressFormTitle = Name;
                  if (Description != null && !Description.Equals(""))
                  {
                    progressFormTitle += ": " + Description;
                  }
                  ProgressForm p =
                     ProgressHelper.ShowProgress(gen, true, false, progressFormTitle);

                  // Cancelling returns false at once: the block is not hidden, tables are not
                  // fitted and no bookmark is added.
                  if (p.ShowDialog() == DialogResult.Cancel)
                  {
                      return false;
                  }
            }

            // hide entire block
            global::Interop.Word.Range hidden = WordRange.Duplicate;
            // The duplicate covers only start to end, the text the range held on entry plus the
            // added paragraph mark, and that span gets hidden font.
            hidden.Start = start;
            hidden.End = end;
            hidden.Font.Hidden = 1;
            
            // WordRange is widened back to the recorded start, so the autofit and bookmark steps
            // below cover the hidden block together with the rest of the range.
            WordRange.Start = start;


            // TableAutoFit wins when both flags are set: tables are fitted to the window width,
            // otherwise, if the content flag is set, to their content.
            if (TableAutoFit)
            {
                foreach (global::Interop.Word.Table table in wordRange.Tables)
                {
                    table.AutoFitBehavior(global::Interop.Word.WdAutoFitBehavior.wdAutoFitWindow);
                }
            }
            else if(TableAutoFitContent)
            {
                foreach (global::Interop.Word.Table table in wordRange.Tables)
                {
                    table.AutoFitBehavior(global::Interop.Word.WdAutoFitBehavior.wdAutoFitContent);
                }
            }

            // Bookmarks.Add takes the range by reference as an object, so a duplicate of WordRange
            // is boxed first; the name is a fixed prefix plus a random non-negative number.
            object r = WordRange.Duplicate;
            WordDocument.Bookmarks.Add("pm20_" + bookmarkRandom.Next().ToString(), ref r);

            return true;
        }

        /// <summary>
        /// Updates the Outline Level of a Word range
        /// </summary>
        /// <param name="range"> Word range</param>
        /// <param name="outlineLevelValue"> Outline Level value</param>
        protected virtual void UpdateOutlineLevel(global::Interop.Word.Range range, int
            outlineLevelValue)
        {
            // Starts at 10, the body-text value, and lowers it to the smallest outline level found
            // among the range's paragraphs.
            int miniDocumentOutlineLevel = 10; //left side of document

            IEnumerator minMaxIt = range.Paragraphs.GetEnumerator();

            while (minMaxIt.MoveNext())
            {
                global::Interop.Word.Paragraph para =
                    (global::Interop.Word.Paragraph)
                    minMaxIt.Current;

                if ((int)para.OutlineLevel < miniDocumentOutlineLevel)
                {
                    miniDocumentOutlineLevel = (int)para.OutlineLevel;
                }
            }

            int toOutlineLevel = outlineLevelValue;
         
            // Example: if the shallowest paragraph is level 1 and outlineLevelValue is 3, delta is
            // 2. A delta of zero or less leaves the range untouched, so headings are demoted but
            // never promoted.
            int delta = toOutlineLevel - miniDocumentOutlineLevel;

            if (delta > 0)
            {
                IEnumerator foreachenum = range.Paragraphs.GetEnumerator();
                while (foreachenum.MoveNext())
                {
                    global::Interop.Word.Paragraph para =
                        (global::Interop.Word.Paragraph)foreachenum.Current;

                    // A paragraph is demoted delta times only when its level is below 9 minus
                    // delta; with delta 2, levels 1 to 6 move down two, while levels 7 and above,
                    // body text included, stay as they are.
                    if ((int)para.OutlineLevel < 9 - delta)
                    {
                        for (int x = 0; x < delta; x++)
                        {
                            para.OutlineDemote();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Receives all Targets from all sorting Criteria
        /// </summary>
        /// <returns></returns>
        public Hashtable GetSortingTargets()
        {
            // Maps each resolvable sort target to its criterion; names that MakeTarget cannot
            // resolve are skipped, as in SortComparer.
            Hashtable sortedTargets = new Hashtable();
            foreach (SortCriteria sc in sort)
            {
                string value = sc.Sort;
                RPRootTarget target = RPRootTarget.MakeTarget(value);
                if (target != null)
                {
                    sortedTargets.Add(target, sc);
                }
            }
            return sortedTargets;
        }

        /// <summary>
        /// Edit distance counting single-character inserts, deletes and substitutions, each costing
        /// 1. Null input throws, and an empty string returns the other string's length.
        /// </summary>
        public static int GetLevenshteinDistance(String s, String t)
        {
            if ((s == null) || (t == null))
            {
                throw new Exception("Strings must not be null");
            }
            int n = s.Length;
            int m = t.Length;

            if (n == 0) return m;
            if (m == 0) return n;

            // Keeps only two rows: p is the previous row and d the row being filled, swapped after
            // each character of t, so memory grows with the length of s alone.
            int[] p = new int[n + 1];
            int[] d = new int[n + 1];
            int[] _d;

            int i, j;
            char tJ;
            int cost;

            for (i = 0; i <= n; i++) p[i] = i;

            for (j = 1; j <= m; j++)
            {
                tJ = t[j - 1];
                d[0] = j;

                for (i = 1; i <= n; i++)
                {
                    cost = s[i - 1] == tJ ? 0 : 1;
                    // Each cell takes the cheapest of an insert, a delete, or a match or
                    // substitution. Example: "tpye" against "type" gives 2, two substitutions,
                    // which passes the below-3 tests used for typo matching.
                    d[i] = Math.Min(Math.Min(d[i - 1] + 1, p[i] + 1), p[i - 1] + cost);
                }

                _d = p;
                p = d;
                d = _d;
            }

            // After the last swap p holds the final row, and its last cell is the distance between
            // the two strings.
            return p[n];
        }
    }
}
