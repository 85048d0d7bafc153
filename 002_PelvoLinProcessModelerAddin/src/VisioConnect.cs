using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using System.IO;
using System.Threading;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Addin.Preference;
using Preferences = PelvoLin.ProcessModeler.Addin.Preference.Preferences;
using PelvoLin.ProcessModeler.Common.Logger;
using Microsoft.Office.Interop.Visio;
using Microsoft.Win32;
using PelvoLin.ProcessModeler.Addin.License;
using PelvoLin.ProcessModeler.Addin.DocumentationWizard;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Transaction;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin
{
	[GuidAttribute("FA127A41-80BC-4113-8FBE-1F666435DDD8"), ProgId("PelvoLin.ProcessModeler.VisioConnect")]
	public class VisioConnect
	{
		private EApplication_DocumentOpenedEventHandler documentOpenedEventHandler;
		private EApplication_DocumentCreatedEventHandler documentCreatedEventHandler;
		private EApplication_BeforeDocumentCloseEventHandler beforeDocumentCloseEventHandler;
		private EApplication_VisioIsIdleEventHandler visioIsIdleEventHandler;
		private EApplication_WindowActivatedEventHandler windowActivatedEventHandler;
	  private EApplication_BeforeQuitEventHandler beforeQuitEventHandler;
    private static readonly Hashtable repositoryFolderDocumentDatas = new Hashtable();
    private static SplashScreenForm splashScreenForm = null;

    private static readonly object locker = new object();
	  private Document lastActiveDocument;
	  private bool createMenuWhenIdle;
    private bool recreateMenuWhenExitFullScreenMode;

    private bool processModelerDisabled = false;

	  private static void BeforeQuit(Microsoft.Office.Interop.Visio.Application app)
	  {
	    if (TransactionManager.Instance.HasTransactions)
	    {
        MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.information.transactions.running"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Information);
	      // Blocks quitting until every running transaction has finished; the message only tells
	      // the user why.
	      TransactionManager.Instance.WaitUntilTransactionsFinished();
	    }
	  }

    /// <summary>
    /// Copys the files from installation directory to applicationdatapath
    /// <remarks>Used if the user installed first time</remarks>
    /// </summary>
    private static void CopyProcessDocFiles()
    {
      DirectoryInfo sourceDir = new DirectoryInfo(VisioDocumentHelper.GetInstallPath().TrimEnd("\\".ToCharArray()) + @"\Templates\Process Documentation"); 
      DirectoryInfo destDir = new DirectoryInfo(VisioDocumentHelper.GetApplicationDataPath() + @"\Templates\Process Documentation");

      CopyDirectory(sourceDir, destDir, true);

      // The flag is cleared and stored only after the copy succeeds, so a failed copy is tried
      // again on the next start.
      Preferences.Instance.SetBool(Preferences.EntryId.FirstTimeCopy, false);
      Preferences.Instance.StoreToRegistry(Preferences.EntryId.FirstTimeCopy);
    }

    /// <summary>
    /// Copies all files of a directory to another directory
    /// </summary>
    /// <param name="srcPath">the source directory</param>
    /// <param name="destPath">the destination directory</param>
    /// <param name="recursive">true to copy the sub directories too</param>
    public static void CopyDirectory(DirectoryInfo srcPath, DirectoryInfo destPath, bool recursive)
    {
      if (!destPath.Exists)
        destPath.Create();

      // Existing files in the destination are overwritten.
      foreach (FileInfo file in srcPath.GetFiles())
        file.CopyTo(System.IO.Path.Combine(destPath.FullName, file.Name), true);

      if (recursive)
      {
        foreach (DirectoryInfo dir in srcPath.GetDirectories())
          CopyDirectory(dir, new DirectoryInfo(System.IO.Path.Combine(destPath.FullName, dir.Name)), recursive);
      }
    }

    #region Splashscreen

    /// <summary>
    /// Shows the splash screen (not modal: it closes itself after fading in and out)
    /// </summary>
    private static void ShowSplashScreen()
    {
      try
      {
        // No splash is shown while the application is hidden, or when its visibility cannot be
        // read at all.
        if (!VisioApplication.Instance.Visible)
        {
          return;
        }
      }
      catch
      {
        return; // visio not intialized
      }

      // The lock covers only the assignment. The form is not modal: its timer fades it in and out
      // and closes it while the host's message loop runs.
      lock (locker)
      {
        splashScreenForm = new SplashScreenForm();
      }
      splashScreenForm.ShowInTaskbar = false;

      splashScreenForm.Show();
    }

    #endregion

    #region Evants

    /// <summary>
    /// Visio has loaded the add-in: the application is taken for VisioApplication, the splash
    /// screen shows on a thread of its own while the start goes on, the process documentation
    /// templates are copied to the user's folder on the first start, and the handlers of Visio's
    /// document, window, idle and quit events are hooked. A start that fails leaves the add-in
    /// disabled, so the later calls of Visio do nothing.
    /// </summary>
    /// <param name="application">the Visio application</param>
    public void OnConnection(object application)
    {
      try
      {
        VisioApplication.Instance = (Microsoft.Office.Interop.Visio.Application)application;

        // The splash screen is shown on the host's thread: Mono's Windows Forms runs one UI thread,
        // and a form on a second one crashes it while both paint.
        ShowSplashScreen();

        if (Preferences.Instance.GetBool(Preferences.EntryId.FirstTimeCopy))
        {
          try
          {
            CopyProcessDocFiles();
          }
          catch (Exception e)
          {
            PMLogger.Instance.Log(e);
          }
        }

        documentCreatedEventHandler = new EApplication_DocumentCreatedEventHandler(DocumentCreated);
        documentOpenedEventHandler = new EApplication_DocumentOpenedEventHandler(DocumentOpened);
        beforeDocumentCloseEventHandler = new EApplication_BeforeDocumentCloseEventHandler(BeforeDocumentClose);
        visioIsIdleEventHandler = new EApplication_VisioIsIdleEventHandler(VisioIsIdle);
        windowActivatedEventHandler = new EApplication_WindowActivatedEventHandler(WindowActivated);
        beforeQuitEventHandler = new EApplication_BeforeQuitEventHandler(BeforeQuit);

        VisioApplication.Instance.DocumentCreated += documentCreatedEventHandler;
        VisioApplication.Instance.DocumentOpened += documentOpenedEventHandler;
        VisioApplication.Instance.BeforeDocumentClose += beforeDocumentCloseEventHandler;
        VisioApplication.Instance.VisioIsIdle += visioIsIdleEventHandler;
        VisioApplication.Instance.WindowActivated += windowActivatedEventHandler;
        VisioApplication.Instance.BeforeQuit += beforeQuitEventHandler;
      }
      catch (Exception e)
      {
        processModelerDisabled = true;
        PMLogger.Instance.Log(e);
      }
    }

    /// <summary>
    /// Every cleanup step has its own try block, so one failing step does not stop the steps after
    /// it.
    /// </summary>
    public void OnDisconnection()
	  {
      if (processModelerDisabled)
	      return;

	    try
	    {
        VisioApplication.Instance.DocumentCreated -= documentCreatedEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.DocumentOpened -= documentOpenedEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.BeforeDocumentClose -= beforeDocumentCloseEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.VisioIsIdle -= visioIsIdleEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.WindowActivated -= windowActivatedEventHandler;
      }
      catch (Exception) { }

      // remove all plugin specific files for each user
      try
      {
        FileManagement.RemoveAllFiles();
      }
      catch (Exception) { }

      // remove plugins menu
      try
      {
        VisioMenu.Instance.RemoveMainMenusAndToolbars();
      }
      catch (Exception) { }

      // close explorers
      try
      {
        RepositoryExplorerFactory.Instance.CloseAll();
        RepositoryImageList.Instance.Dispose();
      }
      catch (Exception) { }

      // save user settings
      try
      {
        UserView.Instance.SaveUserViewToTheTemplate();
      }
      catch (Exception) { }

      // close scratch document
      try
      {
        if (TemplateHelper.Instantiated)
          TemplateHelper.Instance.CloseDocument();
      }
      catch (Exception) { }
	  }

    public void OnAddInsUpdate(ref Array custom)
    {
     
    }

    public void OnStartupComplete(ref Array custom)
    {
      if (processModelerDisabled)
	      return;

      try
      {
        AddinLicenseHelper.Instance.UpdateEvaluationLicense();

        // At startup the menus are built only when no document is open; with documents open,
        // window activation and idle handling build them.
        if (VisioApplication.Instance.Documents.Count == 0)
          VisioMenu.Instance.CreateMainMenusAndToolbars();
      }
      catch (Exception e) {
      }
    }
     
    public void OnBeginShutdown(ref Array custom)
    {
      if (processModelerDisabled)
	      return;

	    try
	    {
	      VisioApplication.Instance.DocumentCreated -= documentCreatedEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.DocumentOpened -= documentOpenedEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.BeforeDocumentClose -= beforeDocumentCloseEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.VisioIsIdle -= visioIsIdleEventHandler;
      }
      catch (Exception) { }
      try
      {
        VisioApplication.Instance.WindowActivated -= windowActivatedEventHandler;
      }
      catch (Exception) { }

      // remove all plugin specific files for each user
      try
      {
        FileManagement.RemoveAllFiles();
      }
      catch (Exception) { }

      // remove plugins menu
      try
      {
        VisioMenu.Instance.RemoveMainMenusAndToolbars();
      }
      catch (Exception) { }

      // close explorers
      try
      {
        RepositoryExplorerFactory.Instance.CloseAll();
        RepositoryImageList.Instance.Dispose();
      }
      catch (Exception) { }
    }

    #endregion

    #region Events

    /// <summary>
    /// Handle the opening of the document
    /// </summary>
    /// <param name="doc">the document</param>
    private static void DocumentOpened(Document doc)
    {
      try
      {
        // Only documents in a visible application are tracked; anything else is ignored.
        if (doc.Application.Visible)
        {
          RepositoryDocument.Make(doc);

          // Documents without the version marker only get folder data attached, and the cached
          // entry is dropped once it has been handed to the active document.
          if (IsPMDocument(doc))
            VisibleVisioDocument.Make(VisioApplication.Instance, doc).DocumentOpened();
          else
          {
            // get the repository document        
            FolderDocumentData rd = GetRepositoryDocument(doc.FullName);

            // set in new active document factory
            if (rd != null && RepositoryDocument.ActiveDocumentInstance != null)
            {
              RepositoryDocument.ActiveDocumentInstance.FolderDocumentData = rd;

              RemoveRepositoryDocument(doc.FullName);
            }
          }
        }
      }
      catch (Exception e)
      {
        PMLogger.Instance.Log(e);
      }
    }

    private void DocumentCreated(Document doc)
    {
      try
      {
        if (doc.Application.Visible)
        {
          RepositoryDocument.Make(doc);

          if (IsPMDocument(doc))
            VisibleVisioDocument.Make(VisioApplication.Instance, doc).DocumentCreated();
        }
      }
      catch (Exception e)
      {
        PMLogger.Instance.ErrorLog(GetType(), e.Message);
        PMLogger.Instance.DebugLog(e);
      }
    }

    private void BeforeDocumentClose(Document doc)
    {
      try
      {
        if (!IsPMDocument(doc))
          RepositoryDocument.Remove(doc);

        // The closing document still counts here, so a count of one or less means the last
        // document is going away; the menus are dropped and rebuilt on the next idle pass.
        if (VisioApplication.Instance.Documents.Count <= 1)
        {
          VisioMenu.Instance.RemoveMainMenusAndToolbars();
          createMenuWhenIdle = true;
        }
      }
      catch (Exception e)
      {
        PMLogger.Instance.ErrorLog(GetType(), e.Message);
        PMLogger.Instance.DebugLog(e);
      }
    }

    private void WindowActivated(Window Window)
    {
      try
      {
        // Only page windows count; anchored or docked windows such as the violation list do not
        // trigger a menu rebuild.
        if (Window.SubType == (int)tagVisWinSubTypes.visSubTypePage)
        {
          if (VisibleVisioDocument.ActiveDocumentInstance != null)
            VisibleVisioDocument.ActiveDocumentInstance.LicenseChanged();
          else
            VisioMenu.Instance.CreateMainMenusAndToolbars();
          PMLogger.Instance.DebugLog("Active document changed -> " + Window.Document.FullName);
        }
      }
      catch (Exception e)
      {
        PMLogger.Instance.ErrorLog(GetType(), e.Message);
        PMLogger.Instance.DebugLog(e);
      }
    }

    private void VisioIsIdle(IVApplication app)
    {
      try
      {
        // While the active page window is in full screen the menus are left alone and a rebuild is
        // only flagged; the flag is served by the next idle pass after full screen ends.
        if (app.ActiveWindow != null && app.ActiveWindow.SubType == (int)tagVisWinSubTypes.visSubTypePage && VisibleVisioDocument.ActiveDocumentInstance != null && VisibleVisioDocument.ActiveDocumentInstance.IsFullScreen)
        {
          recreateMenuWhenExitFullScreenMode = true;
          return;
        }
        if (recreateMenuWhenExitFullScreenMode && app.ActiveWindow != null && app.ActiveWindow.SubType == (int)tagVisWinSubTypes.visSubTypePage && (VisibleVisioDocument.ActiveDocumentInstance == null || !VisibleVisioDocument.ActiveDocumentInstance.IsFullScreen))
        {
          VisioMenu.Instance.CreateMainMenusAndToolbars();
          recreateMenuWhenExitFullScreenMode = false;
          return;
        }
        // With no active document and no pending rebuild there is nothing to refresh, so the idle
        // pass ends here.
        if (app.ActiveDocument == null && !createMenuWhenIdle)
        {
          return;
        }
        // A rebuild requested by BeforeDocumentClose takes precedence over the active-document
        // check and is served even when no document is active.
        if (createMenuWhenIdle)
        {
          try
          {
            VisioMenu.Instance.CreateMainMenusAndToolbars();
          }
          catch { }
          createMenuWhenIdle = false;
        }
        else
        {
          // Menus are rebuilt at most once per change of active document, since this handler runs
          // on every idle cycle.
          if (lastActiveDocument == null || lastActiveDocument != app.ActiveDocument)
          {
            try
            {
              VisioMenu.Instance.CreateMainMenusAndToolbars();
            }
            catch { }
            lastActiveDocument = app.ActiveDocument;
          }
        }
      }
      catch { }
    }

    #endregion

    /// <summary>
    /// Checks wether the document is a PM template
    /// </summary>
    /// <param name="doc">the document</param>
    /// <returns>true if PM template</returns>
    public static bool IsPMDocument(Document doc)
    {
      try
      {
        string s = VisioDocumentHelper.GetStringCustomProperty(VisioDocumentHelper.GetMainPage(doc), "Prop.pmVersion");
        // Only the exact property value "2.0" counts; a missing page or property, or any failure
        // reading it, yields false.
        return s == "2.0"; // is a PM template
      }
      catch { }

      return false;
    }

    #region Repository Document Datas

    /// <summary>
    /// Removes the repository document from repository tables
    /// </summary>
    /// <param name="tempFilename">the filename of the document</param>
    public static void RemoveRepositoryDocument(string tempFilename)
    {
      repositoryFolderDocumentDatas.Remove(tempFilename);
    }

    /// <summary>
    /// Gets the repository document data from the repository tables
    /// </summary>
    /// <param name="tempFilename">the filename of the document</param>
    /// <returns></returns>
    public static FolderDocumentData GetRepositoryDocument(string tempFilename)
    {
      if (!repositoryFolderDocumentDatas.Contains(tempFilename))
      {
        try
        {
          // Folder data is looked up by the directory holding the file, but cached under the full
          // file name.
          FolderDocumentData documentData = FolderDocumentData.MakeFromFile(System.IO.Path.GetDirectoryName(tempFilename));

          if (documentData != null)
            repositoryFolderDocumentDatas[tempFilename] = documentData;
        }
        catch (Exception e)
        {
          PMLogger.Instance.Log(e);
        }
      }

      // Returns null when the path was not cached and no folder data could be made from its
      // directory; a failed lookup is not cached, so it is retried on the next call.
      return (FolderDocumentData)repositoryFolderDocumentDatas[tempFilename];
    }

    #endregion
  }
}
