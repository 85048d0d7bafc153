/*
 * Starts Excel, PowerPoint and Word through COM interop and creates or opens documents in them,
 * handing the workbook, presentation or document back to the caller. Apart from the static version
 * checks and IsWordInstalled, all use goes through the lazily created Instance, and that singleton
 * is the only state the class keeps. Each Create...Application method logs a failure and returns
 * null, and the document methods check for that null before touching the application. Every call
 * starts a new Office instance, except the Word overloads that take an application. Errors are
 * caught and logged rather than thrown: Excel and PowerPoint fall back to a blank document when a
 * template or file fails, while Word gives null.
 */
using System;
using Office = Microsoft.Office.Core;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using System.Globalization;
using Excel = Interop.Excel;
using PowerPoint = Interop.PowerPoint;
using Word = Interop.Word;
using MSProject = Interop.MSProject;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class OfficeHelper
    {
        /// <summary>
        /// Created on the first read of Instance and reused from then on; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        private static OfficeHelper instance;
        private OfficeHelper()
        { }

        #region properties

        public static OfficeHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OfficeHelper();
                }
                return instance;
            }
        }

        #endregion

        #region Excel

        /// <summary>
        /// Starts a new Excel process on every call. If the COM class cannot be created, the
        /// exception is logged and null is returned, so callers must check the result; if only
        /// setting Visible fails, the started application is still returned.
        /// </summary>
        public Excel.Application CreateExcelApplication(bool visible)
        {
            Excel.Application app = null;
            try
            {
                app = new Excel.ApplicationClass();
                app.Visible = visible;
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
            }
            return app;
        }

        /// <summary>
        /// Private shortcut for a blank workbook, used by OpenExcelDocument as its fallback.
        /// </summary>
        private Excel.Workbook CreateNewExcelDocument()
        {
            return CreateNewExcelDocument(null);
        }

        /// <summary>
        /// Starts a visible Excel and adds one workbook, from the template when one is given and
        /// otherwise a blank worksheet workbook. A template that Excel rejects is logged and
        /// replaced by a blank workbook; if that second Add also throws, the outer catch logs it
        /// and null is returned.
        /// </summary>
        public Excel.Workbook CreateNewExcelDocument(string template)
        {
            Excel.Application app = null;
            Excel.Workbook workbook = null;

            try
            {
                app = CreateExcelApplication(true);
                if (app == null)
                    return null;

                try
                {
                    // Null and empty both mean no template; a name made only of spaces still
                    // counts as a template and goes to Add.
                    if (template != null && template != "")
                        workbook = app.Workbooks.Add(template);
                    else
                        workbook = app.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog(GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    workbook = app.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }

            return workbook;
        }

        /// <summary>
        /// Starts a visible Excel and loads filename into it. A null or empty filename adds nothing
        /// and returns null, and the Excel instance already started is not closed.
        /// </summary>
        public Excel.Workbook OpenExcelDocument(string filename)
        {
            Excel.Application app = null;
            Excel.Workbook workbook = null;

            try
            {
                app = CreateExcelApplication(true);
                if (app == null)
                    return null;

                try
                {
                    if (filename != null && filename != "")
                    {
                        // A template is added as a new workbook based on it, not opened for
                        // editing. The name is lowercased and trailing whitespace trimmed first,
                        // so "Plan.XLT " matches, while "Plan.xltx" does not end in .xlt and goes
                        // to Open.
                        if (filename.ToLower(CultureInfo.CreateSpecificCulture("en")).TrimEnd(null).EndsWith(".xlt"))
                            workbook = app.Workbooks.Add(filename);
                        else
                        {
                            // Only the file name is passed; the twelve Type.Missing values leave
                            // every other Open option at Excel's default.
                            workbook = app.Workbooks.Open(filename,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        }
                    }
                }
                catch (Exception e)
                {
                    PMLogger.Instance.Log(e);
                    // The fallback calls the parameterless overload, which starts a second Excel
                    // instance rather than reusing app.
                    workbook = CreateNewExcelDocument();
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
            }

            return workbook;
        }

        #endregion

        #region PowerPoint

        /// <summary>
        /// PowerPoint's Visible takes an MsoTriState rather than a bool, so visible is mapped to
        /// msoTrue or msoFalse before it is assigned.
        /// </summary>
        public PowerPoint.Application CreatePowerPointApplication(bool visible)
        {
            PowerPoint.Application app = null;
            try
            {
                app = new PowerPoint.ApplicationClass();
                Office.MsoTriState triState = Office.MsoTriState.msoFalse;
                if (visible)
                    triState = Office.MsoTriState.msoTrue;
                app.Visible = triState;
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            return app;
        }

        public PowerPoint.Presentation CreateNewPowerPointDocument()
        {
            return CreateNewPowerPointDocument(null);
        }

        public PowerPoint.Presentation CreateNewPowerPointDocument(string template)
        {
            PowerPoint.Application app = null;
            PowerPoint.Presentation presentation = null;

            try
            {
                app = CreatePowerPointApplication(true);
                if (app == null)
                    return null;

                try
                {
                    if (template != null && template != "")
                    {
                        // The arguments are FileName, ReadOnly, Untitled and WithWindow: the
                        // template opens writable, as an untitled copy, in its own window, so the
                        // result is not tied to the template's file.
                        presentation = app.Presentations.Open(template, 
                            Office.MsoTriState.msoFalse, 
                            Office.MsoTriState.msoTrue, 
                            Office.MsoTriState.msoTrue); 
                    }
                    else
                        presentation = app.Presentations.Add(Office.MsoTriState.msoTrue);
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog(GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    // Unlike the Excel fallback, this reuses app, so no second PowerPoint instance
                    // is started.
                    presentation = app.Presentations.Add(Office.MsoTriState.msoTrue);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            return presentation;
        }

        /// <summary>
        /// Opens filename itself for editing; unlike OpenExcelDocument, a null or empty name gives
        /// a new blank presentation instead of null.
        /// </summary>
        public PowerPoint.Presentation OpenPowerPointDocument(string filename)
        {
            PowerPoint.Application app = null;
            PowerPoint.Presentation presentation = null;

            try
            {
                app = CreatePowerPointApplication(true);
                if (app == null)
                    return null;

                try
                {
                    if (filename != null && filename != "")
                    {
                        // Untitled is msoFalse here, so the presentation keeps the path of
                        // filename, unlike the template case above.
                        presentation = app.Presentations.Open(filename,
                            Office.MsoTriState.msoFalse,
                            Office.MsoTriState.msoFalse,
                            Office.MsoTriState.msoTrue);
                    }
                    else
                        presentation = app.Presentations.Add(Office.MsoTriState.msoTrue);
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog(GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    presentation = app.Presentations.Add(Office.MsoTriState.msoTrue);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            return presentation;
        }

        #endregion

        #region Word
        public Word.Application CreateWordApplication(bool visible)
        {
            Word.Application app = null;
            try
            {
                app = new Word.ApplicationClass();
                app.Visible = visible;
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            return app;
        }

        public Word.Document CreateNewWordDocument()
        {
            return CreateNewWordDocument(string.Empty, true);
        }

        /// <summary>
        /// Null is turned into string.Empty so the boxed template passed to Word is never null.
        /// </summary>
        public Word.Document CreateNewWordDocument(string template, bool runVisible)
        {
            return CreateNewWordDocument(template ?? string.Empty, runVisible, null);
        }

        /// <summary>
        /// With an app given, the document is added to that running Word and the app's own
        /// visibility is left alone; otherwise a new Word is started with visibility runVisible.
        /// runVisible is also the Visible argument of Documents.Add. There is no blank-document
        /// fallback: any failure is logged and null is returned.
        /// </summary>
        public Word.Document CreateNewWordDocument(string template, bool runVisible, Word.Application app)
        {
            Word.Document newDoc = null;

            // Word's interop takes optional arguments by ref as object, so values are boxed into
            // locals and Missing.Value fills each option left at its default.
            object Nothing = Missing.Value;
            object tmpl = template;
            object visible = runVisible ? true : false;

            try
            {
                if (app != null)
                {
                    newDoc = app.Documents.Add(ref tmpl,
                        ref Nothing, ref Nothing, ref visible);
                }
                else
                {
                    Word.Application wapp = CreateWordApplication(runVisible);
                    if (wapp == null)
                        return null;

                    newDoc = wapp.Documents.Add(ref tmpl,
                        ref Nothing, ref Nothing, ref visible);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }

            return newDoc;
        }

        /// <summary>
        /// Opens into a Word the caller already holds; a null application returns null at once, and
        /// an Open error is logged and also yields null, with the application left running.
        /// </summary>
        public Word.Document OpenWordDocument(string filename, Word.Application wordApplication)
        {
            Word.Document doc = null;
            object Nothing = Missing.Value;

            try
            {
                if (wordApplication == null)
                    return null;

                object file = filename;

                // Only the file name is set; the eleven Missing arguments keep Word's defaults for
                // the remaining Open options.
                doc = wordApplication.Documents.Open(ref file, ref Nothing, ref Nothing, ref Nothing,
                    ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                    ref Nothing, ref Nothing);
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }

            return doc;
        }

        /// <summary>
        /// Starts a new visible Word and delegates to the overload above; if Word could not be
        /// started, that overload receives null and returns null.
        /// </summary>
        public Word.Document OpenWordDocument(string filename)
        {
            try
            {
                Word.Application wordApplication = CreateWordApplication(true);
                return this.OpenWordDocument(filename, wordApplication);
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            return null;
        }

        /// <summary>
        /// Determines whether version Word 2007 or later is running
        /// </summary>
        /// <param name="app">The application.</param>
        /// <returns>
        /// 	<c>true</c> if Word 2007 or new is running; otherwise, <c>false</c>.
        /// </returns>
        /// 
        public static bool IsWord2007OrNewer(Word.Application app)
        {
            if (app == null)
            {
                return false;
            }
            // Version is a string such as "12.0"; parsing with the invariant culture keeps the dot
            // as the decimal separator on machines whose culture uses a comma, so "12.0" gives 12
            // and passes, while "11.0" gives 11 and fails. The two methods below work the same
            // way.
            double version = Convert.ToDouble(app.Version, CultureInfo.InvariantCulture);
            return version >= 12;
        }

        /// <summary>
        /// Determines whether version Project 2007 or later is running
        /// </summary>
        /// <param name="app">The application.</param>
        /// <returns>
        /// 	<c>true</c> if Project 2007 or new is running; otherwise, <c>false</c>.
        /// </returns>
        /// 
        public static bool IsProject2007OrNewer(MSProject.Application app)
        {
            if (app == null)
            {
                return false;
            }
            double version = Convert.ToDouble(app.Version, CultureInfo.InvariantCulture);
            return version >= 12;
        }

        /// <summary>
        /// Determines whether version PowerPoint 2007 or later is running
        /// </summary>
        /// <param name="app">The application.</param>
        /// <returns>
        /// 	<c>true</c> if PowerPoint 2007 or new is running; otherwise, <c>false</c>.
        /// </returns>
        /// 
        public static bool IsPowerPoint2007OrNewer(PowerPoint.Application app)
        {
            if (app == null)
            {
                return false;
            }
            double version = Convert.ToDouble(app.Version, CultureInfo.InvariantCulture);
            return version >= 12;
        }

        /// <summary>
        /// Probes for Word by starting it through COM and quitting it at once without saving. Any
        /// exception, such as a COM class that is not registered, makes the result false, and each
        /// call starts and stops a Word process.
        /// </summary>
        public static bool IsWordInstalled()
        {
            try
            {
                object missVar = Missing.Value;
                object falseVar = false;

                Word.Application app = new Word.ApplicationClass();
                app.Quit(ref falseVar, ref missVar, ref falseVar);
            }
            catch { return false; }
            return true;
        }
        #endregion
    }
}
