/*
 * Turns a Visio BPMN diagram into a Word process document and manages the XML definition files
 * that say which doclet file documents which element type under which pattern. A run starts at one
 * of the CreateDocumentationFor* entry points. The entry point records the target and its
 * CreateLevel, and CreateDocumentation then does the work in order: show the options dialog, load
 * doclets, open the template in Word, substitute attribute variables, run every document pattern
 * found in %%PATTERN ...%% markers, refresh fields and tables, and optionally save. The canceled
 * flag is set by the wait dialog and checked between steps; a check that finds it set throws to
 * unwind the run. Definition files are read into and written from a 6 by 16 string grid, indexed
 * by pattern index and ElementType value. CheckProcessDocFile records the file that
 * ConvertToNewVersion later rewrites.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.OfficeInterface.Util;

using Microsoft.Office.Interop.Visio;

using Interop.Word;
using Word = Interop.Word;
using Application = Interop.Word.Application;
using Document = Interop.Word.Document;
using ApplicationClass = Interop.Word.ApplicationClass;
using _Application = Interop.Word._Application;
using _Document = Interop.Word._Document;
using System.Xml;


namespace PelvoLin.ProcessModeler.Addin.Documentation
{
	/// <summary>
	/// Holds the state of one documentation run at a time (target, Word instance, cancel flag,
	/// saved page and selection), so the fields below are shared between CreateDocumentation, its
	/// helpers and FinalizeProcessDoc.
	/// </summary>
	public class DocumentationHelper
	{
		/// <summary>
		/// Which part of the model a run documents; set by the three public entry points and handed
		/// to the options dialog before it is shown.
		/// </summary>
		public enum CreateLevel
		{
			Diagram,
			ProcessLevel,
			Selection
		}

		/// <summary>
		/// The numeric values double as column indices in the doclet definition grid and as keys
		/// for display names, XML names and images, so changing a value moves data between columns;
		/// column 0 is not used by any member.
		/// </summary>
		public enum ElementType
		{
			StartEvent = 1,
			IntermediateEvent = 2,
			EndEvent = 3,
			Task = 4,
			SubProcessCollapsed = 5,
			SubProcessExpanded = 6,
			Gateway = 7,
			SequenceFlow = 8,
			MessageFlow = 9,
			TextAnnotation = 10,
			Association = 11,
			DataObject = 12,
			Group = 13,
			Pool = 14,
			Lane = 15,
		}

		/// <summary>
		/// Process Documentation file
		/// </summary>
		private static string processDocFile = string.Empty;
		/// <summary>
		/// Source of the diagram, the doclet store, the active page and the selection used
		/// throughout a run.
		/// </summary>
		private VisioDocument visioDocument;

		/// <summary>
		/// Prefix and suffix are both "%%", so a pattern marker reads %%PATTERN ...%% and any other
		/// variable reads %%...%%.
		/// </summary>
		public const string VARIBLE_PREFIX = "%%";
		public const string VARIBLE_SUFFIX = "%%";

		// For the version type converting
		private int version;
		/// <summary>
		/// Lower-case folder name compared with the directory part of a doclet entry in
		/// ConvertToNewVersion; entries already under this folder are treated as converted.
		/// </summary>
		private const string DOCLETS = "doclets";

		/// <summary>
		/// Created lazily by the CreateDocumentationForm property; the same instance is reused for
		/// every later run of this helper.
		/// </summary>
		private CreateDocumentationForm createDocumentationForm;

		private BPMNDiagram diagram;
		private string processLevelId;
		private ArrayList selection;
		private CreateLevel createLevel;
		/// <summary>
		/// Set only by the wait dialog's Canceled event; reset at the start and end of
		/// CreateDocumentation and checked between steps and inside GetPatterns.
		/// </summary>
		private bool canceled = false;
		/// <summary>
		/// Overwritten by each GetWordApplication call and set back to null once Word has been quit
		/// after saving, so FinalizeProcessDoc only shows a Word instance that is still open.
		/// </summary>
		private Application wordApp = null;
		/// <summary>
		/// Tells FinalizeProcessDoc whether the Visio event handlers were switched off and must be
		/// switched back on.
		/// </summary>
		private bool eventsDisabled = false;
		/// <summary>
		/// Page and shape selection captured before patterns run, restored by FinalizeProcessDoc
		/// afterwards.
		/// </summary>
		private ArrayList currentSelection = null;
		private IVPage currentPage = null;

		/// <summary>
		/// Reset to true at the start of every GetProcessDocDefinitions call and set to false when
		/// any referenced doclet file cannot be found.
		/// </summary>
		private bool fileValid = true;

		/// <summary>
		/// Name of the folder, beside a definition file, into which doclet files are gathered by
		/// ConvertToNewVersion and CopyFilesToNewLocation.
		/// </summary>
		private const string docletsDirName = "Doclets";
		public string DocletsDir { get { return docletsDirName; } }


		/// <summary>
		/// The helper keeps the document for its lifetime; all runs and file conversions go through
		/// it.
		/// </summary>
		public DocumentationHelper(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
		}

		/// <summary>
		/// Set by CheckProcessDocFile to the last dotted part of the file's version attribute, e.g.
		/// "2.2.815" gives 815.
		/// </summary>
		public int Version
		{
			set { version = value; }
			get { return version; }
		}

		/// <summary>
		/// Read after GetProcessDocDefinitions to learn whether every doclet file was found.
		/// </summary>
		public bool FileValid
		{
			set { fileValid = value; }
			get { return fileValid; }
		}

		/// <summary>
		/// Asking for this creates the options dialog if it does not exist yet.
		/// </summary>
		public string DocumentBase
		{
			get { return CreateDocumentationForm.DocumentBase; }
		}

		/// <summary>
		/// Lazy creation means the dialog is built on first use and then kept, whichever member
		/// touches it first.
		/// </summary>
		private CreateDocumentationForm CreateDocumentationForm
		{
			get
			{
				if (createDocumentationForm == null)
				{
					createDocumentationForm = new CreateDocumentationForm();
				}
				return createDocumentationForm;
			}
		}

		/// <summary>
		/// Create documentation for a diagram.
		/// </summary>
		public void CreateDocumentationForDiagram()
		{
			// The diagram is taken from the document at call time; any exception that escapes
			// CreateDocumentation is discarded here, whereas the other two entry points let it
			// propagate.
			this.createLevel = CreateLevel.Diagram;
			this.diagram = this.visioDocument.Diagram;
			try
			{
				CreateDocumentation();
			}
            catch
            {
            }
		}

		/// <summary>
		/// Create documentation for a process level.
		/// </summary>
		/// <param name="logicalId">Logical id of the element of the visio master that represents a initial element of documentation</param>
		public void CreateDocumentationForProcessLevel(string logicalId)
		{
			// Only the logical id is stored; the pattern resolves it to elements when
			// CreateDocumentationForProcessLevel runs.
			this.createLevel = CreateLevel.ProcessLevel;
			this.processLevelId = logicalId;
			CreateDocumentation();
		}

		/// <summary>
		/// Create documentation for a selection.
		/// </summary>
		/// <param name="selectedShapes">List of selected visio shapes</param>
		public void CreateDocumentationForSelection(ArrayList selectedShapes)
		{
			// The list is kept by reference in the selection field and passed unchanged to each
			// pattern.
			this.createLevel = CreateLevel.Selection;
			selection = selectedShapes;
			CreateDocumentation();
		}

		/// <summary>
		/// Builds a work description for an implementation package from the risk-control template:
		/// the package is wrapped in an EmptyImplementationManager whose Diagram is used for
		/// attribute substitution, and only ProcessPattern markers are executed.
		/// </summary>
		public void CreateWorkDescription(ImplementationPackage implementationPackage, bool exportRepositoryReferences)
		{
			// Without the risk-control license feature the method returns without showing
			// anything.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.RiskControl)) return;

			EmptyImplementationManager emptyImplementationManager;
			if (exportRepositoryReferences)
			{
				// Show wait cursor
				Cursor.Current = Cursors.WaitCursor;
				emptyImplementationManager = new EmptyImplementationManager(implementationPackage,
					new Repository.Util.RepositoryReferenceLoader());
				// Set cursor as default arrow
				Cursor.Current = Cursors.Default;
			}
			else
			{
				emptyImplementationManager = new EmptyImplementationManager(implementationPackage, null);
			}
			
			// May throw RepositoryException when a repository template cannot be fetched, or
			// return an empty string when a file-system template is missing.
			string templateFullFilename = GetTemplatePath();

			// On failure GetWordApplication has already shown an error, so the null check below
			// just stops.
			GetWordApplication();

			if (wordApp == null) return;

			var doc = WordHelper.Instance.CreateNewWordDocument(wordApp, templateFullFilename);
			// Bookmarks are turned into plain variables first so that the substitution and pattern
			// search below can see their markers.
			UpdateBookmarks(doc);

			// Walking StoryRanges, not just the main text, lets variables in headers, footers and
			// other stories be replaced too.
			foreach (Word.Range range in doc.StoryRanges)
			{
                visioDocument.Doclets.SubstituteAttributes(doc, range, emptyImplementationManager.Diagram, false);
			}

			DocumentPattern[] patterns = GetPatterns(doc);
			foreach (DocumentPattern pattern in patterns)
			{
				// Patterns of any other kind found in the template are created but skipped here.
				if (pattern is ProcessPattern)
				{
					((ProcessPattern)pattern).CreateDocumentationForDiagram(emptyImplementationManager.Diagram);
				}
			}

			// Doclets are reset once the patterns are done, as at the end of every run.
			visioDocument.Doclets.ResetDoclets();
			
			if (wordApp != null)
			{
				wordApp.Visible = true;
				wordApp.Activate();
			}
		}

		/// <summary>
		/// Resolves the risk-control template: a repository reference is fetched into a temporary
		/// file, a file-system reference is used as an absolute path if it exists and otherwise
		/// looked up below the install folder.
		/// </summary>
		private static string GetTemplatePath()
		{
			FileReference reference = Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlWorkDescTemplateFile);

			string templateFullFilename;
			if (reference.IsRepositoryReference)
			{
				templateFullFilename = reference.GetTemporaryRepositoryFile();
				// A null temporary file means the repository document could not be fetched; this
				// is logged and raised as RepositoryException.
				if (templateFullFilename == null)
				{
					PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
					throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"));
				}
			}
			else
			{
				templateFullFilename = reference.FileSystemRef;

				if (File.Exists(templateFullFilename))
				{
					FileInfo fileInfo = new FileInfo(templateFullFilename);
					// FullName turns a path that exists relative to the working directory into an
					// absolute one for Word.
					templateFullFilename = fileInfo.FullName;
				}
				else
				{
					// Backslashes are trimmed on both sides so exactly one separator joins them,
					// e.g. "Templates\\wd.dot" becomes "<install>\\Templates\\wd.dot".
					templateFullFilename = VisioDocumentHelper.GetInstallPath().TrimEnd("\\".ToCharArray()) + @"\" + templateFullFilename.TrimStart(@"\".ToCharArray());
					if (!File.Exists(templateFullFilename))
					{
						// An empty string means the template exists in neither place.
						return String.Empty;
					}
				}
			}

			return templateFullFilename;
		}

		/// <summary>
		/// Preview documentation.
		/// </summary>
		/// <param name="documentBase">Path and filename of the word compatible documnet</param>
		/// <param name="doclets">Array containg doclet-definitons</param>
		/// <param name="patternIndex">The index of the selected pattern, -1 if no pattern is selected</param>
		public void PreviewDocumentation(string documentBase, string[,] doclets, int patternIndex)
		{
			// With no template given, the default process documentation template below the install
			// folder is used.
			if (documentBase.Equals(""))
			{
				documentBase = VisioDocumentHelper.GetInstallPath().TrimEnd("\\".ToCharArray()) + @"\Templates\Process Documentation\default.dot";
			}
			GetWordApplication();
			if (wordApp == null) return;

			Document doc = WordHelper.Instance.CreateNewWordDocument(wordApp, documentBase);
			UpdateBookmarks(doc);
			// Doclets come from the given array rather than a definition file, and are reset again
			// after the preview.
			visioDocument.Doclets.LoadAndResetDoclets(doclets);
			DocumentPattern[] patterns = GetPatterns(doc);
			foreach (DocumentPattern pattern in patterns)
			{
				// Only the first pattern marker whose pattern index equals patternIndex produces a
				// preview; the loop stops there.
				if (pattern != null && GetPatternIndexByPattern(pattern) == patternIndex)
				{
					pattern.CreatePreviewDocumentation();
					break;
				}
			}
			visioDocument.Doclets.ResetDoclets();
			if (wordApp != null)
			{
				wordApp.Visible = true;
				wordApp.Activate();
			}
		}

		/// <summary>
		/// Create a documentation
		/// </summary>
		private void CreateDocumentation()
		{
			// Per-run state is cleared so a cancel flag, Word instance or selection from a
			// previous run cannot leak into this one.
			this.canceled = false;
			this.wordApp = null;
			this.eventsDisabled = false;
			this.currentSelection = null;
			// The dialog must know the level before it is shown.
			this.CreateDocumentationForm.CreateLevel = createLevel;
			// Nothing is generated unless the dialog is confirmed with OK.
			if (CreateDocumentationForm.ShowDialog() == DialogResult.OK)
			{
				// Declared here so that an error closes the wait dialog that is up.
				WaitForm waitForm = null;
				try
				{

					// Doclets are loaded from the definition file chosen in the dialog.
					visioDocument.Doclets.LoadAndResetDoclets(this.CreateDocumentationForm.ProcessDocFile);
					GetWordApplication();
					// This return leaves before events are disabled or page and selection are
					// captured, so FinalizeProcessDoc is not reached.
					if (wordApp == null) return;

                    waitForm = new WaitForm(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.init.wait.form.title"), CoreResourceHelper.Instance.GetStringValue("pm.processdoc.init.wait.form.desc"));
					// The handler only sets canceled; each later check turns that into a thrown
					// exception.
					waitForm.Canceled += new CanceledEventHandler(waitForm_Canceled);
					if (wordApp != null)
					{
						waitForm.ShowWaitDialog();
					}

					if (canceled)
					{
						// A bare exception is used only to unwind to the catch below, which skips
						// the error message when canceled is set.
						throw new System.Exception();
					}

					// Page-turn, selection-changed and attribute-explorer handlers are switched
					// off before the diagram is walked; the flag makes FinalizeProcessDoc switch
					// them on again.
					DisableEvents();
					this.eventsDisabled = true;
					// Active page and selection are recorded now so they can be restored after
					// patterns have run.
					this.currentPage = visioDocument.ActivePage;
					currentSelection = this.visioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes();

					if (canceled)
					{
						throw new System.Exception();
					}

					DocumentData docData = null;
					// Used only to attach the close listener below.
					Repository.Code.Document document = new Repository.Code.Document();
					Document doc = WordHelper.Instance.CreateNewWordDocument(wordApp, CreateDocumentationForm.DocumentBase);
					UpdateBookmarks(doc);

					// Document data exists only when the dialog has a repository folder document
					// selected.
					if (this.CreateDocumentationForm.FolderDocumentData != null)
					{
						docData = this.CreateDocumentationForm.FolderDocumentData.DocumentData;
					}

					// The close listener is attached only when the result will not be saved here
					// and the repository document is of the Word type.
					if (!this.CreateDocumentationForm.SaveDocument && docData != null && docData.Type == PelvoLin.ProcessModeler.Database.Constants.DOCUMENT_TYPE_WORD)
					{
						document.AddCloseListenerToWordDocument(doc, docData);
					}

					if (canceled)
					{
						throw new System.Exception();
					}

					// Every story is substituted, and when the expand-attribute-variables
					// preference is on, a second pass with extra flags runs over the same range.
					foreach (Word.Range range in doc.StoryRanges)
					{
						visioDocument.Doclets.SubstituteAttributes(doc, range, visioDocument.Diagram, false);

						if (Preferences.Instance.GetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables))
						{
							visioDocument.Doclets.SubstituteAttributes(doc, range, visioDocument.Diagram, false, false, true);
						}

						if (canceled)
						{
							throw new System.Exception();
						}
					}
					// Patterns are searched after substitution, over the whole document content.
					DocumentPattern[] patterns = GetPatterns(doc);

					// The wait dialog is closed before patterns run and a second one is opened for
					// the finalize stage.
					waitForm.CloseWaitDialog();
					foreach (DocumentPattern pattern in patterns)
					{
						if (pattern != null)
						{
							// Each pattern method returns false to signal a cancel, which is
							// stored in canceled and thrown below.
							if (createLevel == CreateLevel.Diagram)
							{
								canceled = !pattern.CreateDocumentationForDiagram(diagram);
							}
							else
								if (createLevel == CreateLevel.ProcessLevel)
								{
									canceled = !pattern.CreateDocumentationForProcessLevel(processLevelId);
								}
								else if (createLevel == CreateLevel.Selection)
								{
									canceled = !pattern.CreateDocumentationForSelection(selection);
								}

							if (canceled)
							{
								throw new System.Exception();
							}

							PMLogger.Instance.DevelopLog("ProcessDoc Pattern executed: " + pattern.Name);
						}
					}

					// A fresh wait dialog is used for the finalize stage and gets its own Canceled
					// subscription.
					waitForm = new WaitForm(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.finalize.wait.form.title"), CoreResourceHelper.Instance.GetStringValue("pm.processdoc.finalize.wait.form.desc"));
					waitForm.Canceled += new CanceledEventHandler(waitForm_Canceled);
					waitForm.ShowWaitDialog();

					// The main text is updated first; headers, footers and other stories follow in
					// the loop below.
					doc.Fields.Update();

					// Update fields in headers and footers
					foreach (Word.Range range in doc.StoryRanges)
					{
						range.Fields.Update();
						if (canceled)
						{
							throw new System.Exception();
						}
					}
					PMLogger.Instance.DevelopLog("ProcessDoc Fields updated");

					// Tables of contents, authorities and figures are refreshed in that order
					// after fields, with a cancel check after each table.
					foreach (Word.TableOfContents table in doc.TablesOfContents)
					{
						table.Update();
						if (canceled)
						{
							throw new System.Exception();
						}
					}
					PMLogger.Instance.DevelopLog("ProcessDoc TOCs updated");

					foreach (Word.TableOfAuthorities table in doc.TablesOfAuthorities)
					{
						table.Update();
						if (canceled)
						{
							throw new System.Exception();
						}
					}
					PMLogger.Instance.DevelopLog("ProcessDoc TOAs updated");

					foreach (Word.TableOfFigures table in doc.TablesOfFigures)
					{
						table.Update();
						if (canceled)
						{
							throw new System.Exception();
						}
					}
					PMLogger.Instance.DevelopLog("ProcessDoc TOFs updated");

					waitForm.CloseWaitDialog();

					#region save document

					// When saving, the target is a temporary file named after the repository
					// document if one was chosen in the dialog; otherwise the user picks a file.
					if (this.CreateDocumentationForm.SaveDocument)
					{
						string saveFilename = null;

                        if (this.CreateDocumentationForm.FolderDocumentData != null && docData != null)
						{
                            saveFilename = FileManagement.GetTemporaryFile(docData.Filename, true);
						}
						else
						{
							SaveFileDialog dialog = new SaveFileDialog();
							// The filter offers .docx for Word 2007 or newer and .doc for older
							// versions.
							if (OfficeHelper.IsWord2007OrNewer(doc.Application))
							{
								dialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.docx") + "|*.docx";
							}
							else
							{
								dialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.doc") + "|*.doc";
							}
							if (dialog.ShowDialog() == DialogResult.OK)
							{
								saveFilename = dialog.FileName;
							}
						}

						// Missing.Value fills the optional COM parameters of SaveAs and Quit.
						object missing = System.Reflection.Missing.Value;
						object saveFilenameObject = saveFilename;

						// If the user cancelled the save dialog nothing is saved here, but Word is
						// still quit below.
						if (saveFilename != null)
						{
							doc.SaveAs(ref saveFilenameObject, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
							// For repository documents the save form is shown owned by the Word
							// window through OfficeHWND; any exception from it is ignored.
							if (docData != null)
							{
								OfficeHWND officeHWND = new OfficeHWND();
								officeHWND.WordApplication = doc.Application;

								try
								{
									SaveForm saveForm = new SaveForm(docData, saveFilename.ToString(), officeHWND);
									saveForm.ShowDialog(officeHWND);
								}
								catch
								{}
							}
						}

						// Spell and grammar checking options are set back to the values WordHelper
						// holds before Word is quit.
						wordApp.Options.CheckGrammarAsYouType = WordHelper.Instance.CheckGrammarAsYouType;
						wordApp.Options.CheckSpellingAsYouType = WordHelper.Instance.CheckSpellingAsYouType;

						wordApp.Quit(ref missing, ref missing, ref missing);
						// Clearing the field stops FinalizeProcessDoc from showing the Word
						// instance that has just been quit.
						wordApp = null;
					}

					#endregion
				}
				catch (System.Exception e)
				{
					// Any failure or cancel closes the open wait dialog; an error message is shown
					// only when the run was not canceled by the user.
					if (waitForm != null)
					{
						waitForm.CloseWaitDialog();
					}
					if (!canceled)
					{
						ExceptionUtil.Instance.ShowException(e);
					}
				}

				// Runs after success, after a cancel and after an error that was caught, restoring
				// the Visio state and showing Word when it is still open.
				FinalizeProcessDoc();
				canceled = false;
			}
		}

		/// <summary>
		/// Only a VisibleVisioDocument has these handlers; for other documents this does nothing.
		/// </summary>
		private void DisableEvents()
		{
			if (visioDocument is VisibleVisioDocument)
			{
				((VisibleVisioDocument)visioDocument).DisableWindowTurnedToPageEventHandler();
				((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
				((VisibleVisioDocument)visioDocument).DisableAttributeExplorerEvents();
			}
		}

		/// <summary>
		/// Counterpart of DisableEvents, called from FinalizeProcessDoc only when eventsDisabled is
		/// set.
		/// </summary>
		private void EnableEvents()
		{
			if (visioDocument is VisibleVisioDocument)
			{
				((VisibleVisioDocument)visioDocument).EnableWindowTurnedToPageEventHandler();
				((VisibleVisioDocument)visioDocument).EnableSelectionChangedEventHandler();
				((VisibleVisioDocument)visioDocument).EnableAttributeExplorerEvents();
			}
		}

		/// <summary>
		/// Restores handlers, then the page, then the shape selection, resets doclets, and brings
		/// an unsaved Word document to the front.
		/// </summary>
		private void FinalizeProcessDoc()
		{
			if (this.eventsDisabled)
			{
				EnableEvents();
			}
			if (currentPage != null)
			{
				// The page is selected before the shapes so the recorded shapes are reselected on
				// it.
				visioDocument.VisioDocumentHelper.SelectPage(currentPage, true);
			}
			if (currentSelection != null)
			{
				visioDocument.VisioDocumentHelper.SelectShapes(currentSelection);
			}
			visioDocument.Doclets.ResetDoclets();
			if (wordApp != null)
			{
				wordApp.Visible = true;
				wordApp.Activate();

        // The same spell and grammar options restored before a quit are applied here to the Word
        // instance left open.
        wordApp.Options.CheckGrammarAsYouType = WordHelper.Instance.CheckGrammarAsYouType;
        wordApp.Options.CheckSpellingAsYouType = WordHelper.Instance.CheckSpellingAsYouType;
			}
		}

		/// <summary>
		/// Get the word application.
		/// </summary>
		private void GetWordApplication()
		{
			// Callers must check wordApp for null afterwards; on failure the user has already seen
			// the "Word not installed" message.
			wordApp = WordHelper.Instance.CreateWordApplication();
			if (wordApp == null)
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.wordnotinstalled"), CoreResourceHelper.Instance.GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		///  Returns all document patterns in a word document.
		/// </summary>
		/// <param name="doc">Word document</param>
		public DocumentPattern[] GetPatterns(Document doc)
		{
			// Collects pattern objects in document order from every %%PATTERN...%% match;
			// DocumentPattern.Create may return null for a marker it does not recognise, and such
			// markers are skipped.
			ArrayList patterns = new ArrayList();
			// A duplicate range is searched so the search does not move doc.Content itself.
			Word.Range range = doc.Content.Duplicate;
			foreach (Word.Range tmpRange in WordHelper.Instance.FindAll(range, VARIBLE_PREFIX + "PATTERN", VARIBLE_SUFFIX))
			{
				if (canceled)
				{
					throw new System.Exception();
				}

				// Only variables which have the exact content "%%PATTERN name="GenericListPattern" parameter="values"%%"
				// will be taken into account.
				if (tmpRange.Paragraphs.Count == 1 && tmpRange.Text != null)
				{
					DocumentPattern docPattern = DocumentPattern.Create(tmpRange.Text, doc, tmpRange, visioDocument);
					if (docPattern != null)
					{
						patterns.Add(docPattern);
					}
				}
			}
			return (DocumentPattern[])patterns.ToArray(typeof(DocumentPattern));
		}

		/// <summary>
		/// Parse variable
		/// </summary>
		/// <param name="variable">name="GenericListPattern"</param>
		public static Hashtable GetParameters(string variable)
		{
			// Parses "key=value;key=value" text into a hashtable. Keys are trimmed and
			// lower-cased; values are trimmed of spaces and of straight and typographic quotes.
			// For example, name="GenericListPattern"; Parameter = “values” gives
			// name→GenericListPattern and parameter→values.
			Hashtable parameters = new Hashtable();

			string[] arrayString = variable.Split(";".ToCharArray());
			foreach (string curentString in arrayString)
			{
				string curentValue = null;
				string curentKey;
				// "> 0" means a segment starting with "=" is taken whole as a key with no value.
				if (curentString.IndexOf("=") > 0)
				{
					curentKey = curentString.Substring(0, curentString.IndexOf("="));
					curentKey = curentKey.Trim();
					curentKey = curentKey.ToLower(CultureInfo.CreateSpecificCulture("en"));

					curentValue = curentString.Substring(curentString.IndexOf("=") + 1);
					if (curentValue != null)
					{
						curentValue = curentValue.Trim();
						curentValue = curentValue.Trim("\"".ToCharArray());
						// Each quote kind is trimmed in turn, so mixed pairs such as „x“ are also
						// stripped.
						curentValue = curentValue.Trim(((char)8220).ToString().ToCharArray()); //“
						curentValue = curentValue.Trim(((char)8221).ToString().ToCharArray()); //”
						curentValue = curentValue.Trim(((char)8222).ToString().ToCharArray()); //„
					}
				}
				else
				{
					// A segment without "=" becomes a key whose value is null.
					curentKey = curentString;
					curentKey = curentKey.Trim();
					curentKey = curentKey.ToLower(CultureInfo.CreateSpecificCulture("en"));
				}
				// Empty segments, such as the one after a trailing ";", are skipped; a repeated
				// key makes Hashtable.Add throw.
				if (curentKey != null && !curentKey.Equals(""))
				{
					parameters.Add(curentKey, curentValue);
				}
			}
			return parameters;
		}

		#region Process Documentation File Handling

		/// <summary>
		/// For every bookmark whose name starts with "pm20_", the bookmark's contents are replaced
		/// by the first %%...%% variable found inside them, made visible, and the bookmark is
		/// removed. This turns hidden markers inside such bookmarks into plain text that
		/// substitution and GetPatterns can find.
		/// </summary>
		private static void UpdateBookmarks(_Document doc)
		{
			if (doc != null)
			{
				foreach (Bookmark bookmark in doc.Bookmarks)
				{
					if (bookmark.Name.StartsWith("pm20_"))
					{
						Word.Range bookmarkRange = bookmark.Range;
						// Hidden text must be included or Text would not return a hidden marker.
						bookmarkRange.TextRetrievalMode.IncludeHiddenText = true;

						Word.Range findPreviewRange = null;
						// A pattern marker is searched with its full "%%PATTERN" start; any other
						// text starting with "%%" is searched as a general variable.
						if (bookmarkRange.Text != null && bookmarkRange.Text.StartsWith(VARIBLE_PREFIX + "PATTERN"))
						{
							findPreviewRange = WordHelper.Instance.Find(bookmarkRange.Duplicate, VARIBLE_PREFIX + "PATTERN", VARIBLE_SUFFIX);
						}
						else if (bookmarkRange.Text != null && bookmarkRange.Text.StartsWith(VARIBLE_PREFIX))
						{
							findPreviewRange = WordHelper.Instance.Find(bookmarkRange.Duplicate, VARIBLE_PREFIX, VARIBLE_SUFFIX);
						}

						if (findPreviewRange != null && findPreviewRange.Text != null)
						{
							string previewText = findPreviewRange.Text;
							object missing = System.Reflection.Missing.Value;
							// The whole bookmark range is cleared before the found marker is
							// written back, so any other text in the bookmark is dropped.
							bookmarkRange.Delete(ref missing, ref missing);
							bookmarkRange.Text = previewText;
							bookmarkRange.Font.Hidden = 0;
						}

						try
						{
							// Removal errors are ignored so one failing bookmark does not stop the
							// others.
							bookmark.Delete();
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Check file and convert if neccessary
		/// </summary>
		/// <returns>true if correct, false if no correct version</returns>
		public bool CheckProcessDocFile(bool askForConversion)
		{
			// Checks the definition file chosen in the options dialog, resolved through
			// Preferences.
			return CheckProcessDocFile(GetProcessDocumentationFullPath(), askForConversion);
		}

		/// <summary>
		/// Check file and convert if neccessary
		/// </summary>
		/// <returns>true if correct, false if no correct version</returns>
		public bool CheckProcessDocFile(string filename, bool askToConvert)
		{
			// The resolved path is stored in the static processDocFile, which ConvertToNewVersion
			// later reads, so the check must come before a conversion.
			processDocFile = Preferences.Instance.GetFilePath(filename);

			// This test succeeds only when Preferences returns null, which is shown as file not
			// found.
			if (processDocFile == null &&  processDocFile!= String.Empty)
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.notfound"), CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.notfound.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			XmlDocument userDocument;
			try
			{
				userDocument = new XmlDocument();
				// A null resolver stops the XML loader from fetching external DTDs or entities.
				userDocument.XmlResolver = null;
				// The XML is loaded from filename as passed in, not from the resolved path.
				userDocument.Load(filename);

// ReSharper disable once PossibleNullReferenceException
				if (userDocument.DocumentElement.Name != "processdocumentation" || !userDocument.DocumentElement.HasAttribute("version"))
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error"),
						CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error.title") , MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error"),
					CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			string versonString;
			try
			{
				versonString = userDocument.DocumentElement.GetAttribute("version");
				// Only the part after the last dot is parsed, e.g. "2.2.815" gives 815; a version
				// without a dot is parsed whole, and a non-number ends in the error message below.
				Version = Convert.ToInt32(versonString.Substring(versonString.LastIndexOf(".") + 1));

				// Accepted versions are 414 to 815 inclusive; newer files get their own message.
				if (Version > 815)
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.newerversion"),
						CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.newerversion.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				if (Version < 414)
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error"),
						CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error"), CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Convert your processdoc to the newest version.
		/// </summary>
		public void ConvertToNewVersion()
		{
			// Flags for the overwrite dialog: once the user answers Yes, later conflicts are
			// copied silently; after No, they are left alone.
			bool yesToAll = false;
			bool noToAll = false;

			// Works on the file recorded by the last CheckProcessDocFile call; with none recorded
			// nothing happens.
			if (processDocFile != String.Empty)
			{
// ReSharper disable once PossibleNullReferenceException
				string directory = Path.GetDirectoryName(processDocFile);
				// Doclets are gathered in a folder beside the definition file.
				string doclets = directory + @"\" + DocletsDir;
				if (!Directory.Exists(doclets))
				{
					Directory.CreateDirectory(doclets);
				}
				// If reading fails, the grid is null; the resulting exception is swallowed below
				// and the null check then skips saving.
				string[,] doc = GetProcessDocDefinitions(processDocFile, false);
				try
				{
// ReSharper disable once ForCanBeConvertedToForeach
					for (int i = 0; i < doc.Length; i++)
					{
						for (int j = 0; j < doc.GetLength(1); j++)
						{
							string docletFile = doc[i, j];
							if (docletFile != null)
							{
								string filename = String.Empty;
// ReSharper disable once PossibleNullReferenceException
								string @file = directory + @"\doclets\" + Path.GetFileName(docletFile);

								FileInfo docFile = new FileInfo(docletFile);
								// Source resolution: an entry whose directory exists is used as a
								// full path; an entry with another directory is taken relative to
								// the definition file; an entry already under "doclets" is left
								// alone (filename stays empty); a bare file name is taken relative
								// to the definition file.
								if (Directory.Exists(docFile.Directory.FullName) && Path.GetDirectoryName(docletFile) != String.Empty)
								{
									filename = docFile.FullName;
								}
								else if (Path.GetDirectoryName(docletFile) != String.Empty)
								{
									if (!Path.GetDirectoryName(docletFile).Equals(DOCLETS))
									{
										filename = directory + "\\" + docletFile;
									}
								}
								else
								{
									filename = directory + "\\" + docletFile;
								}
								if (!filename.Equals(String.Empty))
								{
									try
									{
										// When a source and its target are the same path, no copy
										// and no dialog happen and both all-flags are cleared.
										if (File.Exists(file))
										{
											if (yesToAll)
											{
												if (filename != file)
												{
												File.Copy(filename, file, true);
												}
											}
											else
												if (!noToAll)
												{
													OverwriteDocletForm form = new OverwriteDocletForm(Path.GetFileName(docletFile), true);
													DialogResult result = DialogResult.None;
													if (filename != file)
													{
														result = form.ShowDialog();
														// OK or Yes copies this file; Yes also sets
														// yes-to-all, No sets no-to-all.
														if (result == DialogResult.OK || result == DialogResult.Yes)
														{
															File.Copy(filename, file, true);
														}
													}
													yesToAll = result == DialogResult.Yes;
													noToAll = result == DialogResult.No;
												}
										}
										else
										{
											if (filename != file)
											{
											File.Copy(filename, file);
											}
										}
										// The entry is rewritten to "doclets\\name" even when the
										// user declined to overwrite, as long as no exception
										// occurred.
										doc[i, j] = "doclets\\" + Path.GetFileName(docletFile);
									}
									catch
									{
										// ignore
									}
								}
							}
						}
					}
				}
				catch (System.Exception)
				{
					// ignore
				}
				if (doc != null)
				{
					// Saving writes version 815, so a later CheckProcessDocFile on this file no
					// longer offers conversion.
					SaveProcessDocDefinitions(doc, processDocFile);
				}
			}
		}

		/// <summary>
		/// Resolves the dialog's chosen definition file through Preferences.
		/// </summary>
		public string GetProcessDocumentationFullPath()
		{
			if (CreateDocumentationForm != null)
			{
				return Preferences.Instance.GetFilePath(this.CreateDocumentationForm.ProcessDocFile);
			}

			return Preferences.Instance.GetProcessDocFile();
		}

		/// <summary>
		/// Reads the fallback definition file from Preferences, used when the chosen file fails its
		/// check.
		/// </summary>
		public string[,] GetDefaultProcessDocDefinitions()
		{
			return GetProcessDocDefinitions(Preferences.Instance.GetFallbackProcessDocFile());
		}

		/// <summary>
		/// These overloads read the configured definition file and store doclet paths as written
		/// unless absolutePath is true.
		/// </summary>
		public string[,] GetProcessDocDefinitions()
		{
			return GetProcessDocDefinitions(Preferences.Instance.GetProcessDocFile());
		}

		public string[,] GetProcessDocDefinitions(bool absolutePath)
		{
			return GetProcessDocDefinitions(Preferences.Instance.GetProcessDocFile(), absolutePath);
		}


		public string[,] GetProcessDocDefinitions(string processDocFileName)
		{
			return GetProcessDocDefinitions(processDocFileName, false);
		}

		
		/// <summary>
		/// Reads a definition file into a 6 by 16 grid: the row is the pattern index from the
		/// parent pattern's type, the column the ElementType value of the doclet's element-type.
		/// Returns null and shows an error when the file cannot be read; missing doclet files are
		/// reported together and leave their cells null.
		/// </summary>
		public string[,] GetProcessDocDefinitions(string processDocFileName, bool absolutePath)
		{
			string[,] result = new string[6, 16];
			Boolean filesNotFound = false;
			int allFiles = 0;
			
			int filesNotFoundCount = 0;

			// fileValid is reset here, so FileValid describes only the most recent read.
			fileValid = true;

			ArrayList errorfiles = new ArrayList();

			try
			{
				XmlDocument processDocXml = new XmlDocument();
				processDocXml.XmlResolver = null;
				FileInfo fileInfo = new FileInfo(processDocFileName);

				try
				{
					// Catch URISyntaxError if it's a fullpath and contains invalid characters
					processDocXml.Load(fileInfo.FullName);
				}
				catch (System.Exception exception)
				{
					// A load failure is only logged here; the missing root then raises an
					// exception that the outer catch turns into the error message and a null
					// result.
					PMLogger.Instance.Log(exception);
				}

// ReSharper disable once PossibleNullReferenceException
				XmlNodeList docletNodes = processDocXml.DocumentElement.GetElementsByTagName("doclet");
				foreach (XmlNode docletNode in docletNodes)
				{
					string elementType = docletNode.Attributes.GetNamedItem("element-type").Value;
					BPMNElement bpmnElement = BPMNElementFactory.GetInstance().CreateElementType(elementType);

					if (bpmnElement != null || elementType.Equals("*"))
					{
// ReSharper disable once PossibleNullReferenceException
						int elementTypeIndex = GetElementTypeIndex(bpmnElement);
						// A doclet is stored only when its type maps to a column and its parent
						// element has a type attribute.
						if (elementTypeIndex >= 0 && docletNode.ParentNode.Attributes.GetNamedItem("type") != null)
						{
							int patternIndex = GetPatternIndexByXmlPatternName(docletNode.ParentNode.Attributes.GetNamedItem("type").Value);
							// allFiles counts stored doclets, and its value at a miss is the
							// number shown after "#" in the error list.
							allFiles++;

							string filename = docletNode.Attributes.GetNamedItem("filename").Value;
							string filenameCorrected = string.Empty;

							// filename for relative paths
							if (!File.Exists(filename))
							{
								filenameCorrected = fileInfo.DirectoryName.TrimEnd("\\".ToCharArray()) + @"\" + filename.TrimStart(@"\".ToCharArray());
								if (!File.Exists(filenameCorrected))
								{
									errorfiles.Add("\r\n- " + filename + " #" + allFiles);
									filename = null;
									filesNotFoundCount++;
									filesNotFound = true;
								}
							}
							if (filename != null)
							{
								string finalFilename;
								// With absolutePath the full path of whichever candidate exists is
								// stored; otherwise the path is kept as written in the file.
								if (absolutePath)
								{
									FileInfo finalFilenameAsFileInfo;
									if (filenameCorrected != String.Empty)
									{
										finalFilenameAsFileInfo = new FileInfo(filenameCorrected);
									}
									else
									{
										finalFilenameAsFileInfo = new FileInfo(filename);
									}
									finalFilename = finalFilenameAsFileInfo.FullName;
								}
								else
								{
									finalFilename = filename;
								}
								// A later doclet for the same pattern and element type overwrites
								// an earlier one.
								result[patternIndex, elementTypeIndex] = finalFilename;
							}
						}
					}
				}
			}
			catch
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error"),
					CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}

			if (filesNotFound)
			{
				string message = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.files.not.found.title");
				// The message template's placeholders take the counts and file name, e.g. 2 of 10
				// doclets missing, followed by the list of missing files.
				message = message.Replace("%NR%", filesNotFoundCount.ToString());
				message = message.Replace("%TOTAL%", allFiles.ToString());
				message = message.Replace("%FILE%", processDocFileName.ToString());
				foreach (string str in errorfiles)
				{
					message += str;
				}
				MessageBox.Show(message, CoreResourceHelper.Instance.GetStringValue("pm.processdoc.open.file.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				fileValid = false;
			}

			return result;
		}

		/// <summary>
		/// Get dcoelts defined in a ProcessDoc file.
		/// </summary>
		/// <param name="file">Filepath of ProcessDoc file</param>
		/// <returns>Array with defined doclets and on the position 0,0 the filepath of the ProcessDoc file</returns>
		public string[,] GetDocletsFromPath(string file)
		{
			// Same as the two-argument overload without offering conversion.
			return GetDocletsFromPath(file, false);
		}

		/// <summary>
		/// Get dcoelts defined in a ProcessDoc file
		/// </summary>
		/// <param name="file">Filepath of ProcessDoc file</param>
		/// <returns>Array with defined doclets and on the position 0,0 the filepath of the ProcessDoc file</returns>
		public string[,] GetDocletsFromPath(string file, bool askToConvert)
		{
			// Checks the file, reads its doclets, and offers conversion when the file is older
			// than version 815; if the check fails, the fallback definitions are returned instead.
			// Returns null when there is no Visio document.
			string[,] doclets = null;
			if (visioDocument != null && visioDocument.DocumentationHelper.CheckProcessDocFile(Preferences.Instance.GetFilePath(file), askToConvert))
			{
				doclets = visioDocument.DocumentationHelper.GetProcessDocDefinitions(Preferences.Instance.GetFilePath(file));
				if (visioDocument.DocumentationHelper.Version < 815)
				{
					// Conversion is offered only when asked for and every doclet file was found.
					if (askToConvert && visioDocument.DocumentationHelper.FileValid)
					{
						DialogResult result = MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.convert"), CoreResourceHelper.Instance.GetStringValue("pm.processdoc.processdoc"), MessageBoxButtons.YesNo, MessageBoxIcon.Information);
						if (result == DialogResult.Yes)
						{
							// The grid returned was read before conversion, so it still holds the
							// old paths.
							visioDocument.DocumentationHelper.ConvertToNewVersion();
						}
					}
				}
			}
			else if (visioDocument != null)
			{
				doclets = visioDocument.DocumentationHelper.GetDefaultProcessDocDefinitions();
			}
			return doclets;
		}

		/// <summary>
		/// Writes the grid as XML: a root with version "2.2.815", one pattern element for each row
		/// that has an XML name, and one doclet element for each non-empty cell whose column has an
		/// XML element name. A row with no doclets still gets an empty pattern element.
		/// </summary>
		public bool SaveProcessDocDefinitions(string[,] docletFiles, string processDocFile)
		{
			XmlDocument processDocXml = new XmlDocument();
			XmlElement processDoc = processDocXml.CreateElement("processdocumentation");
			processDoc.SetAttribute("version", "2.2.815");
			processDocXml.AppendChild(processDoc);

// ReSharper disable once ForCanBeConvertedToForeach
			for (int pattern = 0; pattern < docletFiles.Length; pattern++)
			{
				string patternName = GetPatternForXmlByIndex(pattern);
				if (patternName != null)
				{
					XmlElement patternElement = processDocXml.CreateElement("pattern");
					patternElement.SetAttribute("type", patternName);
					// Columns start at 1, matching the lowest ElementType value.
					for (int elementType = 1; elementType < docletFiles.GetLength(1); elementType++)
					{
						string docletFile = docletFiles[pattern, elementType];
						if (docletFile != null && !docletFile.Equals(""))
						{
							string elementTypeName = GetElementTypeForXmlByIndex(elementType);
							if (elementTypeName != null)
							{
								XmlElement docletElement = processDocXml.CreateElement("doclet");
								docletElement.SetAttribute("element-type", elementTypeName);
								docletElement.SetAttribute("filename", docletFile);
								patternElement.AppendChild(docletElement);
							}
						}
					}
					processDoc.AppendChild(patternElement);
				}
			}
			try
			{
				// The path is resolved through Preferences when possible, otherwise used as given;
				// any save error is shown and reported as false.
				string filepath = Preferences.Instance.GetFilePath(processDocFile);
				if (filepath != null)
				{
					processDocXml.Save(filepath);
				}
				else
				{
					processDocXml.Save(processDocFile);
				}
			}
			catch (System.Exception e)
			{
				ExceptionUtil.Instance.ShowException(e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps the type attribute of a pattern element to a pattern index; names are compared
		/// case-sensitively and anything else maps to Patterns.None.
		/// </summary>
		public int GetPatternIndexByXmlPatternName(string name)
		{
			// After Processdoc 2.0 extensions
			if (name.Equals("generic"))
			{
				return (int)DocumentPattern.Patterns.GenericListPattern;
			}
			if (name.Equals("activity"))
			{
				return (int)DocumentPattern.Patterns.ActivityPattern;
			}
			if (name.Equals("pool"))
			{
				return (int)DocumentPattern.Patterns.PoolPattern;
			}
			if (name.Equals("lane"))
			{
				return (int)DocumentPattern.Patterns.LanePattern;
			}
			if (name.Equals("graphics"))
			{
				return (int)DocumentPattern.Patterns.GraphicsPattern;
			}
			// ProcessDoc 2.0
			return (int)DocumentPattern.Patterns.None;
		}

		/// <summary>
		/// Same mapping as above, keyed by the runtime type of a pattern object.
		/// </summary>
		public int GetPatternIndexByPattern(DocumentPattern pattern)
		{
			// After Processdoc 2.0 extensions
			if (pattern is GenericListPattern)
			{
				return (int)DocumentPattern.Patterns.GenericListPattern;
			}
            if (pattern is ActivityPattern)
			{
				return (int)DocumentPattern.Patterns.ActivityPattern;
			}
            if (pattern is PoolPattern)
			{
				return (int)DocumentPattern.Patterns.PoolPattern;
			}
            if (pattern is LanePattern)
			{
				return (int)DocumentPattern.Patterns.LanePattern;
			}
            if (pattern is GraphicsPattern)
			{
				return (int)DocumentPattern.Patterns.GraphicsPattern;
			}
			// ProcessDoc 2.0
			return (int)DocumentPattern.Patterns.None;
		}

		/// <summary>
		/// Matches localized pattern names from the resources exactly; anything else maps to
		/// Patterns.None.
		/// </summary>
		public int GetPatternIndexByDisplayPatternName(String name)
		{
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.generic")))
			{
				return (int)DocumentPattern.Patterns.GenericListPattern;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.activity")))
			{
				return (int)DocumentPattern.Patterns.ActivityPattern;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool")))
			{
				return (int)DocumentPattern.Patterns.PoolPattern;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.lane")))
			{
				return (int)DocumentPattern.Patterns.LanePattern;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.graphics")))
			{
				return (int)DocumentPattern.Patterns.GraphicsPattern;
			}
			return (int)DocumentPattern.Patterns.None;
		}

		/// <summary>
		/// Inverse of GetPatternIndexByXmlPatternName; null tells SaveProcessDocFile to skip the
		/// row.
		/// </summary>
		public string GetPatternForXmlByIndex(int index)
		{
			if (index == (int)DocumentPattern.Patterns.GenericListPattern)
			{
				return "generic";
			}
			if (index == (int)DocumentPattern.Patterns.ActivityPattern)
			{
				return "activity";
			}
			if (index == (int)DocumentPattern.Patterns.PoolPattern)
			{
				return "pool";
			}
			if (index == (int)DocumentPattern.Patterns.LanePattern)
			{
				return "lane";
			}
			if (index == (int)DocumentPattern.Patterns.GraphicsPattern)
			{
				return "graphics";
			}
			return null;
		}

		/// <summary>
		/// Get the element type index for the element.
		/// </summary>
		public int GetElementTypeIndex(BPMNObject bpmnObject)
		{
			// Maps a BPMN object to its grid column, or -1 for null or an unknown kind.
			if (bpmnObject is BPMNStartEvent)
			{
				return (int)ElementType.StartEvent;
			}
			if (bpmnObject is BPMNIntermediateEvent)
			{
				return (int)ElementType.IntermediateEvent;
			}
			if (bpmnObject is BPMNEndEvent)
			{
				return (int)ElementType.EndEvent;
			}
			// Sub-processes are tested before tasks, and IsCollapsed splits them into two separate
			// columns.
			if (bpmnObject is BPMNSubProcess)
			{
				if (((BPMNSubProcess)bpmnObject).IsCollapsed)
				{
					return (int)ElementType.SubProcessCollapsed;
				}
				return (int)ElementType.SubProcessExpanded;
			}
			if (bpmnObject is BPMNTask)
			{
				return (int)ElementType.Task;
			}
			if (bpmnObject is BPMNGateway)
			{
				return (int)ElementType.Gateway;
			}

			if (bpmnObject is BPMNPool)
			{
				return (int)ElementType.Pool;
			}
			if (bpmnObject is BPMNLane)
			{
				return (int)ElementType.Lane;
			}

			if (bpmnObject is BPMNDataObject)
			{
				return (int)ElementType.DataObject;
			}
			if (bpmnObject is BPMNTextAnnotation)
			{
				return (int)ElementType.TextAnnotation;
			}
			if (bpmnObject is BPMNGroup)
			{
				return (int)ElementType.Group;
			}

			if (bpmnObject is BPMNSequenceFlow)
			{
				return (int)ElementType.SequenceFlow;
			}
			if (bpmnObject is BPMNMessageFlow)
			{
				return (int)ElementType.MessageFlow;
			}
			if (bpmnObject is BPMNAssociation)
			{
				return (int)ElementType.Association;
			}

			return -1;
		}

		/// <summary>
		/// Get the element type for the friendly name.
		/// </summary>
		public int GetElementTypeIndexByDisplayName(string name)
		{
            // Matches localized element names exactly against the resource strings; -1 means no
            // match.
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start")))
			{
				return (int)ElementType.StartEvent;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate")))
			{
				return (int)ElementType.IntermediateEvent;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end")))
			{
				return (int)ElementType.EndEvent;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed")))
			{
				return (int)ElementType.SubProcessCollapsed;
			}

            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded")))
			{
				return (int)ElementType.SubProcessExpanded;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task")))
			{
				return (int)ElementType.Task;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway")))
			{
				return (int)ElementType.Gateway;
			}

            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool")))
			{
				return (int)ElementType.Pool;
			}
			if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane")))
			{
				return (int)ElementType.Lane;
			}

            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject")))
			{
				return (int)ElementType.DataObject;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation")))
			{
				return (int)ElementType.TextAnnotation;
			}
			if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.artifact.group")))
			{
				return (int)ElementType.Group;
			}

            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence")))
			{
				return (int)ElementType.SequenceFlow;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.connecting.message")))
			{
				return (int)ElementType.MessageFlow;
			}
            if (name.Equals(CoreResourceHelper.Instance.GetStringValue("shape.artifact.association")))
			{
				return (int)ElementType.Association;
			}

			return -1;
		}

		/// <summary>
		/// Localized name for a grid column, or null for an index outside ElementType.
		/// </summary>
		public string GetElementTypeDisplayNameByIndex(int index)
		{
			if (index == (int)ElementType.StartEvent)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start");
			}
			if (index == (int)ElementType.IntermediateEvent)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate");
			}
			if (index == (int)ElementType.EndEvent)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end");
			}
			if (index == (int)ElementType.Task)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task");
			}
			if (index == (int)ElementType.SubProcessCollapsed)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed");
			}

			if (index == (int)ElementType.SubProcessExpanded)
			{
				return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded");
			}
			if (index == (int)ElementType.Gateway)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway");
			}
			if (index == (int)ElementType.SequenceFlow)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence");
			}
			if (index == (int)ElementType.MessageFlow)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.connecting.message");
			}

			if (index == (int)ElementType.TextAnnotation)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation");
			}
			if (index == (int)ElementType.Association)
			{
				return CoreResourceHelper.Instance.GetStringValue("shape.artifact.association");
			}
			if (index == (int)ElementType.DataObject)
			{
				return CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject");
			}
			if (index == (int)ElementType.Group)
			{
				return CoreResourceHelper.Instance.GetStringValue("shape.artifact.group");
			}

			if (index == (int)ElementType.Pool)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool");
			}
			if (index == (int)ElementType.Lane)
			{
                return CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane");
			}

			return null;
		}

		/// <summary>
		/// Any index not matched above, including 0 or -1, falls through to the lane image.
		/// </summary>
		public int GetImageIndexByIndex(int index, BPMNElementImageList elementImageList)
		{
			if (index == (int)ElementType.StartEvent)
			{
				return elementImageList.StartEvent;
			}
			if (index == (int)ElementType.IntermediateEvent)
			{
				return elementImageList.IntermediateEvent;
			}
			if (index == (int)ElementType.EndEvent)
			{
				return elementImageList.EndEvent;
			}
			if (index == (int)ElementType.Task)
			{
				return elementImageList.Task;
			}
			if (index == (int)ElementType.SubProcessCollapsed)
			{
				return elementImageList.SubProcessCollapsed;
			}
			if (index == (int)ElementType.SubProcessExpanded)
			{
				return elementImageList.SubProcessExpanded;
			}
			if (index == (int)ElementType.Gateway)
			{
				return elementImageList.Gateway;
			}
			if (index == (int)ElementType.SequenceFlow)
			{
				return elementImageList.SequenceFlow;
			}
			if (index == (int)ElementType.MessageFlow)
			{
				return elementImageList.MessageFlow;
			}
			if (index == (int)ElementType.TextAnnotation)
			{
				return elementImageList.TextAnnotation;
			}
			if (index == (int)ElementType.Association)
			{
				return elementImageList.Association;
			}
			if (index == (int)ElementType.DataObject)
			{
				return elementImageList.DataObject;
			}
			if (index == (int)ElementType.Group)
			{
				return elementImageList.Group;
			}
			if (index == (int)ElementType.Pool)
			{
				return elementImageList.Pool;
			}
            return elementImageList.Lane;
		}

		/// <summary>
		/// XML element-type names come from the Name of a freshly created factory element, so they
		/// follow the factory; the two sub-process columns use fixed names instead.
		/// </summary>
		public string GetElementTypeForXmlByIndex(int index)
		{
			if (index == (int)ElementType.StartEvent)
			{
				return BPMNElementFactory.GetInstance().CreateStartEvent().Name;
			}
			if (index == (int)ElementType.IntermediateEvent)
			{
				return BPMNElementFactory.GetInstance().CreateIntermediateEvent().Name;
			}
			if (index == (int)ElementType.EndEvent)
			{
				return BPMNElementFactory.GetInstance().CreateEndEvent().Name;
			}
			if (index == (int)ElementType.Task)
			{
				return BPMNElementFactory.GetInstance().CreateTask().Name;
			}
			if (index == (int)ElementType.SubProcessCollapsed)
			{
				return "Collapsed-Sub-Process";
			}
			if (index == (int)ElementType.SubProcessExpanded)
			{
				return "Expanded-Sub-Process";
			}
			if (index == (int)ElementType.Gateway)
			{
				return BPMNElementFactory.GetInstance().CreateGateway().Name;
			}
			if (index == (int)ElementType.SequenceFlow)
			{
				return BPMNElementFactory.GetInstance().CreateSequenceFlow().Name;
			}
			if (index == (int)ElementType.MessageFlow)
			{
				return BPMNElementFactory.GetInstance().CreateMessageFlow().Name;
			}
			if (index == (int)ElementType.Association)
			{
				return BPMNElementFactory.GetInstance().CreateAssociation().Name;
			}
			if (index == (int)ElementType.DataObject)
			{
				return BPMNElementFactory.GetInstance().CreateDataObject().Name;
			}
			if (index == (int)ElementType.TextAnnotation)
			{
				return BPMNElementFactory.GetInstance().CreateTextAnnotation().Name;
			}
			if (index == (int)ElementType.Group)
			{
				return BPMNElementFactory.GetInstance().CreateGroup().Name;
			}
			if (index == (int)ElementType.Pool)
			{
				return BPMNElementFactory.GetInstance().CreatePool().Name;
			}
			if (index == (int)ElementType.Lane)
			{
				return BPMNElementFactory.GetInstance().CreateLane().Name;
			}
			return null;
		}

		/// <summary>
		/// Return pattern friendly name. 
		/// </summary>
		public static string GetPatternFriendlyName(DocumentPattern.Patterns patern)
		{
			// Localized name of a pattern, or an empty string for None and any other value.
			switch (patern)
			{
				case DocumentPattern.Patterns.GenericListPattern:
                    return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.pattern.generic");
				case DocumentPattern.Patterns.ActivityPattern:
                    return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.pattern.activity");
				case DocumentPattern.Patterns.LanePattern:
                    return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.pattern.lane");
				case DocumentPattern.Patterns.PoolPattern:
                    return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.pattern.pool");
				case DocumentPattern.Patterns.GraphicsPattern:
                    return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.pattern.graphics");
			}
			return String.Empty;
		}


		/// <summary>
		/// Matches the text against the enum names case-insensitively; unknown text gives
		/// GenericListPattern.
		/// </summary>
		public static DocumentPattern.Patterns GetPatternByString(string pattern)
		{
			foreach (string currentPattern in Enum.GetNames(typeof(DocumentPattern.Patterns)))
			{
				if (currentPattern.ToLower().Equals(pattern.ToLower()))
				{
					return (DocumentPattern.Patterns)Enum.Parse(typeof(DocumentPattern.Patterns), currentPattern);
				}
			}
			return DocumentPattern.Patterns.GenericListPattern;
		}

		#endregion

		#region Event handling

		/// <summary>
		/// Event handler for event canceled;
		/// </summary>
		private void waitForm_Canceled()
		{
			// Only sets the flag; the run stops at the next cancel check.
			canceled = true;
		}

		#endregion

		#region ProcessDoc Version 2 Handling

		/// <summary>
		/// Overloads method for transition to new ProcessDoc Version. Wil prevent replace all files.
		/// </summary>
		/// <param name="doclets"></param>
		/// <param name="oldPdx"></param>
		/// <param name="newPdx"></param>
		public void CopyFilesToNewLocation(string[,] doclets, string oldPdx, string newPdx)
		{
			// Always asks the user before overwriting existing doclets.
			CopyFilesToNewLocation(doclets, oldPdx, newPdx, true);
		}

		/// <summary>
		/// Copies every doclet in the grid into the Doclets folder beside newPdx, taking a path
		/// that does not exist as relative to oldPdx's folder. When the answer is No, existing
		/// targets are kept. Errors on single files are ignored, and the grid entries themselves
		/// are not changed here.
		/// </summary>
		public void CopyFilesToNewLocation(string[,] doclets, string oldPdx, string newPdx, bool showOverwriteDialog)
		{
			DialogResult result = DialogResult.Yes;
			if (showOverwriteDialog)
			{
				result = MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.overwrite"), CoreResourceHelper.Instance.GetStringValue("pm.processdoc.processdoc"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			}

// ReSharper disable once PossibleNullReferenceException
			string directory = Path.GetDirectoryName(newPdx) + @"\" + DocletsDir;
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			try
			{
// ReSharper disable once ForCanBeConvertedToForeach
				for (int i = 0; i < doclets.Length; i++)
				{
					// Column 0 is skipped, matching SaveProcessDocDefinitions.
					for (int j = 1; j < doclets.GetLength(1); j++)
					{
						string filename = doclets[i, j];
						if (filename != null && !filename.Equals(""))
						{
							string docletFile;
							if (File.Exists(filename))
							{
								docletFile = filename;
							}
							else
							{
// ReSharper disable once PossibleNullReferenceException
								docletFile = Path.GetDirectoryName(oldPdx) + @"\" + filename.TrimStart(@"\".ToCharArray());
							}
// ReSharper disable once PossibleNullReferenceException
							string @file = directory + @"\" + Path.GetFileName(filename);

							try
							{
								if (result == DialogResult.No && File.Exists(file))
								{
									continue;
								}
								// A file already at its target path is not copied onto itself.
								if (docletFile != file)
								{
									File.Copy(docletFile, file, true);
								}
							}
							catch { }
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		///  Defines if a given filename is the currently defined default file.
		/// </summary>
		public static bool IsDefaultProcessDocFile(string file)
		{
			// Both paths are made absolute through FileInfo and compared with ordinal string
			// equality, so paths that differ only in letter case count as different; a null from
			// either lookup gives false.
			string defaultFile = Preferences.Instance.GetDefaultProcessDocFile();
			string filePath = Preferences.Instance.GetFilePath(file);

			if (defaultFile != null && filePath != null)
			{
				FileInfo defaultFileInfo = new FileInfo(defaultFile);
				FileInfo fileInfo = new FileInfo(filePath);

				if (defaultFileInfo.FullName.Equals(fileInfo.FullName))
				{
					return true;
				}

				return false;
			}

			return false;
		}

		#endregion
	}
}
