using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.ComponentModel;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Documentation;
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard
{
	/// <summary>
	/// A Singleton object that handles all progress checks for creating templates
	/// </summary>
	public partial class TemplateHelper
	{
        /// <summary>
        /// Seconds. ReadOutPatterns polls every 100 ms, so it gives up after 15 * 1000 / 100 = 150
        /// polls.
        /// </summary>
        const int TIMEOUT_VALUE = 15;

        /// <summary>
        /// The word application that holds the pattern work document
        /// </summary>
        private Interop.Word.Application wordApp;

        /// <summary>
        /// The documents waiting to be loaded
        /// </summary>
        private readonly Stack openStack;

        /// <summary>
        /// The timer that loads the waiting documents
        /// </summary>
        private readonly Timer loaderTimer;

        /// <summary>
        /// True, while the documents are being closed
        /// </summary>
        private bool quit;

        private bool createTemporary;

        /// <summary>
        /// The word document that is not used for creating patterns
        /// </summary>
        private Interop.Word.Document dirtyWorkDocument;

        /// <summary>
        /// The word document the patterns are read from
        /// </summary>
        private Interop.Word.Document patternWorkDocument;

        /// <summary>
        /// The background worker reading out the patterns
        /// </summary>
        private readonly BackgroundWorker patternReadWorker = new BackgroundWorker();

        private static TemplateHelper instance = null;

        private static bool instantiated = false;

        #region Events
        /// <summary>
        /// A delegate to inform the Template Wizard form that the state of the word
        /// document changed from visible to invisible and otherwise.
        /// </summary>
        /// <param name="visible">true, if the word document is now visible</param>
        public delegate void WordVisibilityChanged(bool visible);

        /// <summary>
        /// A delegate to inform the Template Wizard form that a word document became
        /// available with this name
        /// </summary>
        /// <param name="path">The path the document has</param>
        public delegate void WordTemplateClicked(String path);

        /// <summary>
        /// A delegate that informs about the end of the readout of the documentation patterns
        /// </summary>
        /// <param name="patterns">The found patterns</param>
        public delegate void PatternReadoutFinishedEvent(PelvoLin.ProcessModeler.Addin.Documentation.Patterns.DocumentPattern[] patterns);

        /// <summary>
        /// A delegate notifying that the readout process of the documentation patterns has begun
        /// </summary>
        public delegate void PatternReadoutStartedEvent();

        public event WordVisibilityChanged OnVisibilityChanged;
        public event WordTemplateClicked OnTemplateClicked;
        public event PatternReadoutFinishedEvent OnPatternReadoutFinished;
        public event PatternReadoutStartedEvent OnPatternReadoutStarted;
        #endregion

        #region private TemplateHelper methods for invoking events
        protected void VisibilityChanged(bool visible)
        {
            if (OnVisibilityChanged != null)
            {
                OnVisibilityChanged(visible);
            }
        }

        protected void TemplateClicked(string path)
        {
            if (OnTemplateClicked != null)
            {
                OnTemplateClicked(path);
            }
        }

        protected void PatternReadoutfinished(DocumentPattern[] patterns)
        {
            if (OnPatternReadoutFinished != null)
            {
                OnPatternReadoutFinished(patterns);
            }
        }

        protected void PatternReadoutStarted()
        {
            if (OnPatternReadoutStarted != null)
            {
                OnPatternReadoutStarted();
            }
        }
        #endregion

        /// <summary>
		/// Creates the TemplateHelper singleton
		/// </summary>
		private TemplateHelper()
		{
            // Set first, so Instantiated is true even if Word could not be started.
            instantiated = true;
            // A stack, so the latest requested path is loaded before older ones.
            openStack = Stack.Synchronized(new Stack(1));

            //start a loader to handle the incoming documents
            loaderTimer = new Timer(new TimerCallback(RunningTimer));
            // The first tick runs at once, then every 200 ms on a thread-pool thread.
            loaderTimer.Change(0, 200);


            //start a background thread to read patterns out of the documents
            patternReadWorker.DoWork += new DoWorkEventHandler(ReadOutPatterns);
            patternReadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ReadOutPatternsCompleted);
            patternReadWorker.WorkerSupportsCancellation = true;

            try
            {
                if (dirtyWorkDocument == null)
                {
                    // Word failures are swallowed, so construction always completes.
                    // dirtyWorkDocument may stay null, and the DirtyWorkDocument getter then tries
                    // again.
                    dirtyWorkDocument = OfficeHelper.Instance.CreateNewWordDocument("", false);
                }

                if (dirtyWorkDocument != null)
                {
                    dirtyWorkDocument.Application.Visible = false;
                }
            }
            catch { }
        }

		/// <summary>
		/// Access the TemplateHelper singleton (construction on first use)
		/// </summary>
		public static TemplateHelper Instance
		{
			get
			{
				// Created on first access and kept. CloseDocument does not clear this field.
				if (instance == null)
				{
					instance = new TemplateHelper();
				}
				return instance;
			}
		}

        /// <summary>
        /// Gets the singleton instance of the documenation helper wich
        /// is used to extract the patterns
        /// </summary>
        private PelvoLin.ProcessModeler.Addin.Documentation.DocumentationHelper documentationHelper = 
            new PelvoLin.ProcessModeler.Addin.Documentation.DocumentationHelper(null);

        /// <summary>
        /// Used to determine if we are still loading a template
        /// </summary>
        private object loading = false;

        /// <summary>
        /// Holds the path of the last opened docuemnt
        /// </summary>
        private string lastOpenedPath = string.Empty;

        /// <summary>
        /// Hold true, if the template wizard window was closed by the user and the
        /// word document is about to become invisible
        /// </summary>
        public bool closedByUser = true;

        /// <summary>
        /// The temporary filename of the processmodeler
        /// </summary>
        string temporaryName = string.Empty;

        /// <summary>
        /// Creats the empty template
        /// </summary>
        /// <param name="dir">The name of the new template</param>
        internal void CreateBlankTemplate(string dir)
        {
            // Set before LoadDocument, so the wait below blocks until loading is set back to
            // false.
            loading = true;

            LoadDocument(string.Empty);

            //wait for loading
            while ((bool)loading)
            {
            }           

            //save the new document
            SaveChangesAs(dir);

            //clean up
            object miss = System.Reflection.Missing.Value;
            // Passed as Close's SaveChanges argument, so documents are closed without saving.
            object loadEvents = false;
            object outside = false;

            try
            {
                // Closes every document in this Word instance. The first exception ends the loop
                // silently.
                foreach (Interop.Word.Document doc in wordApp.Documents)
                {
                    // Marked as saved so Close neither prompts nor writes again after
                    // SaveChangesAs.
                    doc.Saved = true;
                    doc.Close(ref loadEvents, ref miss, ref outside);
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the doclets of the current docuemnt to the given destinationDir
        /// </summary>
        /// <param name="pdxFile">The current process model</param>
        /// <param name="destinationDir">The new location of the doclets</param>
        public void CopyDoclets(FileInfo pdxFile, DirectoryInfo destinationDir)
        {
            DocumentationHelper y = new PelvoLin.ProcessModeler.Addin.Documentation.DocumentationHelper(null);
            String [,] filesToMove = y.GetProcessDocDefinitions(pdxFile.FullName);

            // The target keeps the model's file name, e.g. C:\a\Model.pdx copied to D:\out gives
            // D:\out\Model.pdx.
            y.CopyFilesToNewLocation(filesToMove, pdxFile.FullName, destinationDir.FullName + "\\" + Path.GetFileName(pdxFile.FullName), false);
        }

        /// <summary>
        /// Gets the used Word Document ending -
        /// it depends on the Office version
        /// </summary>
        /// <returns></returns>
        public string GetWordTemplateEnding()
        {
            // Without a Word instance, ".dot" is assumed.
            if (this.wordApp == null)
                return ".dot";

            if (OfficeHelper.IsWord2007OrNewer(this.wordApp))
                return ".dotx";
            else
                return ".dot";
        }

		/// <summary>
		/// Checks if the TemplateHelper has already been instantiated
		/// </summary>
		/// <returns>True, if instantiated</returns>
		public static bool Instantiated
		{
			get
			{
                return instantiated;
			}
		}

        #region Event Handler from the loader Timer
        /// <summary>
		/// Checks alle 200 millisecs. if we are allowed to open a new document
		/// because no other document is under construction
		/// </summary>
		/// <param name="state">Timer state passed from .net win32</param>
		private void RunningTimer(object state)
		{
			// Ticks arriving while CloseDocument runs do nothing.
			if (quit) return;

			//pop a new document to load it -> will load it
			if (openStack.Count > 0 && !((bool)loading))
			{
				if (loading != null)
				{
					if (!((bool)loading))
					{
                        // Pops only while no load is running, so one document loads at a time. The
                        // most recently pushed path is loaded first.
                        string path = null;
                        bool popped = false;
                        lock (openStack.SyncRoot)
                        {
                            if (openStack.Count > 0)
                            {
                                path = (string) openStack.Pop();
                                popped = true;
                            }
                        }
                        if (popped)
                            LoadDocument(path);
					}
				}
			}
		}

        /// <summary>
        /// Gets the hand over data from the background thread and
        /// launches the OnPatternReadoutFinished event
        /// </summary>
        /// <param name="sender">the instance</param>
        /// <param name="e">event data: data from the background thread</param>
        private void ReadOutPatternsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Handlers receive null when the readout timed out without a result, and an empty
            // array when it was cancelled.
            PatternReadoutfinished((DocumentPattern[])e.Result);
        }

        /// <summary>
        /// Background thread for pattern readout that gets the patterns and hands them over
        /// to the window
        /// </summary>
        /// <param name="sender">the instance</param>
        /// <param name="e">event data (must be checked periodically to determine if event must terminate)</param>
        private void ReadOutPatterns(object sender, DoWorkEventArgs e)
        {
            DocumentPattern[] patterns = null;

            int passedTime = 0;
            while (patterns == null)
            {
                Thread.Sleep(100);
                passedTime += 100;

                if (this.patternReadWorker.CancellationPending)
                {
                    // An empty array, not null, so the loop ends at once and cancellation is
                    // distinguishable from a timeout.
                    patterns = new DocumentPattern[0];
                }
                else
                {
                    try
                    {
                        //is there currently no document under construction?
                        if (openStack.Count == 0 && !(bool)loading && wordApp.Documents.Count != 0 && patternWorkDocument != null)
                        {
                            PMLogger.Instance.Log("Reading out pattern from the word document");
                            patterns = documentationHelper.GetPatterns(patternWorkDocument);
                        }
                    }
                    catch { }
                }

                //break after the timeout in any case
                if (System.Convert.ToInt32(passedTime / 1000) >= TIMEOUT_VALUE)
                    break;
            }

            //remember last result
            lastPatterns = patterns;

            //hand the result back to the calling thread
            e.Result = patterns;
        }
        #endregion

        #region Event Handler for Word document
        private static DocumentPattern[] lastPatterns = new DocumentPattern[0];

        /// <summary>
        /// Handles a quit event from word
        /// </summary>
		private void WordQuit()
		{
            // The reference is dropped, and the last path is queued so the loader timer opens it
            // again. An empty string stands for a blank document.
            wordApp = null;

			if (lastOpenedPath != string.Empty)
			{
                openStack.Push(lastOpenedPath);
			}
			else
			{
                openStack.Push(string.Empty);
			}
		}

        /// <summary>
        /// Handles a document opened event from word
        /// </summary>
        /// <param name="Doc">The opened template document</param>
        private void DocumentOpen(Interop.Word.Document Doc)
        {
            // Hides the wizard's Word only after the user closed the window and the reopened
            // document is the last opened path. Needs wordApp to be set.
            if (closedByUser && wordApp.ActiveDocument.FullName == lastOpenedPath)
            {
                VisibilityChanged(false);
            }
        }

        /// <summary>
        /// Saves changes to the current document
        /// </summary>
		public void SaveChanges()
		{
			try
			{
                // Does nothing without a pattern document. Save errors are swallowed.
                if (this.WordDocument != null)
                {
                    this.WordDocument.Save();
                }
            }
			catch {}
        }

        /// <summary>
        /// Gets the last read patterns from the word document
        /// </summary>
        public DocumentPattern[] LastPatterns
        {
            get
            {
                return lastPatterns;
            }
        }

        /// <summary>
        /// Saves the word document to the given path
        /// </summary>
        /// <param name="path"></param>
		public void SaveChangesAs(string path)
		{
            if (this.WordDocument != null)
            {
                object missing = System.Reflection.Missing.Value;

                object savepath = path; 
                // Nothing is saved for a null path. The other arguments take Word's defaults.
                if (path != null)
                {
                    this.WordDocument.SaveAs(ref savepath, ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing);
                }
            }
        }

        /// <summary>
        /// Handles a document close event from word
        /// </summary>
		private void DocumentClose()
		{
			// Requeues the last path only while Word still holds more than one document.
			if (wordApp != null && wordApp.Documents.Count > 1)
			{	
				if (lastOpenedPath != string.Empty)
				{
					openStack.Push(lastOpenedPath);
				}
				else
				{
					openStack.Push(string.Empty);
				}
			}
		}
        #endregion

        /// <summary>
        /// Resets the environment and closes all windows
        /// </summary>
        public void Reset()
        {
            this.CloseDocument();
        }

        /// <summary>
        /// Sets the temporary filename of the ProcessModeler
        /// </summary>
        public string TemporaryName
        {
            set
            {
                this.temporaryName = value;
            }
        }

		/// <summary>
		/// Gets true, if the pattern work document is not visible anywhere
		/// </summary>
        public bool RunningInvisible
		{
            get
            {
                // Requires patternWorkDocument to be set. Any visible window makes this false.
                foreach (Interop.Word.Window w in this.patternWorkDocument.Windows)
                {
                    if (w.Visible)
                    {
                        return false;
                    }
                }

                return true;
            }
		}

        /// <summary>
        /// Gets or sets the latest opened processmodeler template path
        /// </summary>
        public string LastOpenedPath
        {
            get
            {
                return lastOpenedPath;
            }
            set
            {
                lastOpenedPath = value;
            }
        }

        /// <summary>
        /// Pushs a document to open to pattern and document loader without
        /// active event (used when window gets opened by callbacks)
        /// </summary>
        /// <param name="fullPath">The template to open</param>
        public void SetDocument(string fullPath)
        {
            this.SetDocument(fullPath, false);
        }

        /// <summary>
        /// Opens a document via two loading queues for pattern and document
        /// </summary>
        /// <param name="fullPath">The document path on the hard drive</param>
        /// <param name="activateEvent">True to activate the template window (callback for user choice)</param>
        public void SetDocument(string fullPath, bool activateEvent)
        {
            // Only for a path other than the current document. OpenWrite creates a missing file
            // without truncating an existing one. Any I/O exception propagates before the path is
            // queued.
            if (WordDocument == null || (WordDocument != null && fullPath != this.WordDocument.FullName))
            {
                FileInfo fi = new FileInfo(fullPath);
                FileStream fs = fi.OpenWrite();
                fs.Close();
            }

            // Cleared so DocumentOpen does not hide Word when this document opens.
            closedByUser = false;

            // Duplicate paths are not queued twice. The comparison is case-sensitive, so the same
            // file with different casing is queued again.
            if (!openStack.Contains(fullPath))
                openStack.Push(fullPath);

            // Started again after CloseDocument stopped it. The first tick comes one period later,
            // so a load does not hold the file while the call that follows at once (the wizard's
            // Next after a double-click) opens it for writing.
            loaderTimer.Change(200, 200);
            

            if (activateEvent)
                TemplateClicked(fullPath);
        }

        /// <summary>
        /// Closes the open templates in word and sets the singleton instance properties
        /// to null
        /// </summary>
        public void CloseDocument()
        {
            //kill timer
            try
            {
                // Stopped first so no new load starts during shutdown. SetDocument starts the
                // timer again, so queued paths are loaded afterwards.
                loaderTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch { }

            quit = true;

            object dontsave = false;
            object missing = System.Reflection.Missing.Value;
            object passAllEvents = false;
           
            //cancel pattern worker
            try
            {
                // Allowed because WorkerSupportsCancellation is set in the constructor. The worker
                // sees the request on its next poll.
                this.patternReadWorker.CancelAsync();
            }
            catch { }


            //remember the application instance for later operation
            try
            {
                Interop.Word.Application app = this.wordApp;
                if (app != null)
                {
                        if (patternWorkDocument != null)
                        {
                            // Saved is set to true and SaveChanges is false, so edits are
                            // discarded without a prompt.
                            patternWorkDocument.Saved = true;
                            patternWorkDocument.Close(ref dontsave, ref missing, ref passAllEvents);
                        }

                        // Quits Word only when no documents are left open in it.
                        if (app.Documents.Count == 0)
                        {
                            app.Quit(ref dontsave,ref missing, ref passAllEvents);

				            PMLogger.Instance.Log("Template wizard word document quited");
                        }
                }

            }
            catch
            {
                quit = false;
            }

            //close all remaining template instances
            try
            {
                if (dirtyWorkDocument != null)
                {
                    // Taken before Close, since the closed document can no longer be used to reach
                    // its application.
                    Interop.Word.Application app = this.dirtyWorkDocument.Application;
                    dirtyWorkDocument.Saved = true;
                    dirtyWorkDocument.Close(ref dontsave, ref missing, ref passAllEvents);

                    if (app.Documents.Count == 0)
                    {
                        // Same rule as above: this Word instance is quit only when it holds no
                        // documents.
                        app.Quit(ref dontsave, ref missing, ref passAllEvents);
                    }

                    dirtyWorkDocument = null;
                }
            }
            catch
            {
                quit = false;
            }

            //reset all variables
            loading = false;
            // Reset at the end, so quit is true only while this method runs.
            quit = false;
        }
        
		/// <summary>
		/// Gets the word document that is not creating patterns
		/// </summary>
        public Interop.Word.Document DirtyWorkDocument
		{
			get
			{
                if (dirtyWorkDocument == null)
                {
                    // Recreated lazily after CloseDocument cleared it, or after the constructor
                    // failed to create it.
                    dirtyWorkDocument = OfficeHelper.Instance.CreateNewWordDocument("", false);
                }
                return dirtyWorkDocument;
			}
		}

        /// <summary>
        /// Gets the word document that is opened by the Template Wizard
        /// </summary>
        public Interop.Word.Document WordDocument
        {
            get
            {
                if (wordApp == null)
                {
                    return null;
                }

                // Null unless Word holds at least one document and the pattern document is set.
                if (wordApp.Documents.Count != 0 && patternWorkDocument != null)
                {
                    return patternWorkDocument;
                }
                else
                {
                    return null;
                }
            }
        }

		/// <summary>
		/// Gets or sets the createTemporary property
		/// </summary>
		public bool CreateTemporaryFile
		{
			get
			{
				return createTemporary;
			}
			set
			{
				createTemporary = value;
			}
		}

        public void StopWorker()
        {
            this.patternReadWorker.CancelAsync();
        }

        public void GetPatterns()
        {
            PatternReadoutStarted();
            // Raises the started event first. RunWorkerAsync throws if a readout is still running.
            this.patternReadWorker.RunWorkerAsync();
        }
    }
}
