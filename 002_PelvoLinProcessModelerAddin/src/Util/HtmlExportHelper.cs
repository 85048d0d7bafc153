/*
 * Builds an HTML index page for an export by filling a template file with package-level and
 * per-document values, and adjusts links and Visio Save-as-Web settings around that export.
 * createIndexFile reads the template (detecting its byte-order mark) and the CSS file, fixes the
 * charset meta tag in SetEncoding, then expands placeholders in getHtmlCodeToInsert before writing
 * index.html in the requested encoding. The CSS text is kept in a field, so createIndexFile must
 * load it before getHtmlCodeToInsert runs. PostCorrections rewrites .htm links in exported
 * subfolders, and FillInSettings copies form choices onto a Visio web-page settings object.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Logger;

using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.SaveAsWeb;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class HtmlExportHelper
    {
        private const string META_ENTRY = "<meta";
        private const string HEAD_END_TAG = "</head>";
        /// <summary>
        /// %CHARSET% is replaced with the encoding's WebName, for example "utf-8" for UTF-8, to
        /// produce a complete meta tag.
        /// </summary>
        private const string META_CONTENT = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=%CHARSET%\">";

        /// <summary>
        /// Holds DocumentInfo objects; each one produces one expanded copy of the template's loop
        /// section.
        /// </summary>
        private ArrayList documentInfos = new ArrayList();
        private DocumentInfo pkgInfo = new DocumentInfo();
        /// <summary>
        /// Filled by createIndexFile from the file named by the package's %%css%% value and
        /// substituted for %%css%% in getHtmlCodeToInsert; stays empty when that file does not
        /// exist.
        /// </summary>
        private string cssContent = string.Empty;

        public HtmlExportHelper()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packageInfo">Package infos</param>
        /// <param name="documentInfos">Document infos</param>
        public HtmlExportHelper(DocumentInfo packageInfo, ArrayList documentInfos)
        {
            this.documentInfos = documentInfos;
            pkgInfo = packageInfo;
        }

        /// <summary>
        /// Erstellt die Indexdatei des HTML-Exports
        /// </summary>
        /// <param name="path">Pfad des Dokumentes</param>
        /// <param name="encoding"></param>
        public void createIndexFile(string path, Encoding encoding)
        {
            // Get path to template
            string HTMLTemplatePackage = Preferences.Instance.GetHtmlExportTemplateFile();

            String htmlContent = string.Empty;

            // Encoding, falls die Datei BOMs hat
            Encoding fileEncoding = HTMLTemplatePackage != string.Empty ? GetFileEncoding(HTMLTemplatePackage) : Encoding.Default;
            Encoding textEncoding = encoding;

            if (HTMLTemplatePackage != string.Empty)
            {
                TextReader tr = null;

                if (File.Exists(HTMLTemplatePackage))
                {
                    tr = new StreamReader(HTMLTemplatePackage, fileEncoding);
                    htmlContent = tr.ReadToEnd();
                    tr.Close();
                }
            }

            // The CSS file is read with the caller's encoding, not with a detected one, because it
            // is inserted as text into output written in that encoding.
            if (File.Exists(pkgInfo.getString("%%css%%")))
            {
                TextReader tr = null;

                if (File.Exists(pkgInfo.getString("%%css%%")))
                {
                    tr = new StreamReader(pkgInfo.getString("%%css%%"), encoding);
                    cssContent = tr.ReadToEnd();
                    tr.Close();
                }
            }

            if (htmlContent != string.Empty)
            {
                // SetEncoding runs before placeholder expansion, so the meta tag written to
                // index.html declares the same charset the file is written in.
                htmlContent = SetEncoding(htmlContent, encoding);

                try
                {
                    // An images folder next to the template is copied into path\images with
                    // overwrite, so relative image links in the template still resolve in the
                    // export.
                    if (Directory.Exists(Path.GetDirectoryName(HTMLTemplatePackage) + "\\images"))
                    {
                        // Bilder kopieren
                        DirectoryInfo dir = Directory.CreateDirectory(path + "\\images");
                        string[] files = Directory.GetFiles(Path.GetDirectoryName(HTMLTemplatePackage) + "\\images", "*.*");
                        foreach (string sourceFile in files)
                            File.Copy(sourceFile, dir.FullName + "\\" + Path.GetFileName(sourceFile), true);
                    }

                    // Ausgabestrom öffnen
                    byte[] fileContent = fileEncoding.GetBytes(getHtmlCodeToInsert(htmlContent));
                    // The expanded text is encoded with the template's encoding, converted
                    // byte-wise to the target encoding, decoded again and written with a writer
                    // for that target encoding.
                    byte[] convertedFileContent = Encoding.Convert(fileEncoding, textEncoding, fileContent);
                    // "index.html" is appended directly to path, so path must already end with a
                    // directory separator.
                    StreamWriter sw = new StreamWriter(path + "index.html", false, textEncoding);
                    sw.Write(textEncoding.GetString(convertedFileContent));
                    sw.Close();
                }
                catch (Exception e)
                {
                    // Failures while copying images or writing index.html are only logged; the
                    // caller gets no exception.
                    PMLogger.Instance.ErrorLog(GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                }
            }
            else
            {
                // Without template content a placeholder page with a hint is written instead of
                // index.html.
                FileInfo fInfo = new FileInfo(path + "no_template_found.html");
                StreamWriter w = fInfo.CreateText();
                w.Write("<html>No template found. Please check your Process Modeler settings!</html>");
                w.Close();
            }
        }

        /// <summary>
        /// Makes the document declare the given encoding: an existing meta tag is swapped for
        /// META_CONTENT, and without any meta tag one is inserted before &lt;/head&gt;.
        /// </summary>
        private string SetEncoding(string content, Encoding encoding)
        {
            string retVal = content;

            // Only the first "<meta" occurrence is considered; later meta tags are left untouched.
            int metaEntryIndex = retVal.IndexOf(META_ENTRY);

            if (metaEntryIndex >= 0)
            {
                // The scan from just after "<meta" stops at the first '>' and keeps the index
                // after it, so metaTag covers the whole tag including '>'.
                int metaEntryEndIndex = 0;

                // <meta> alle Zeichen bis zum schließenden Tag des <meta>-Tags holen
                for (int i = metaEntryIndex + META_ENTRY.Length; i < retVal.Length; ++i)
                {
                    string character = retVal.Substring(i, 1);
                    if (character.Equals(">"))
                    {
                        metaEntryEndIndex = i + 1;
                        break;
                    }
                }
                // <meta> tag
                string metaTag = retVal.Substring(metaEntryIndex, metaEntryEndIndex - metaEntryIndex);

                // Every occurrence of that exact tag text is replaced, not only the first.
                retVal = retVal.Replace(metaTag, META_CONTENT.Replace("%CHARSET%", encoding.WebName));

                // Attributwert "charset" suchen
                int charsetIndex = metaTag.IndexOf("charset=");

                int charsetEndIndex = 0;
                if (charsetIndex >= 0)
                {
                    // 8 is the length of "charset=". A leading quote is skipped. The value ends at a
                    // space, ';' or quote found within the next 12 characters.
                    int valueIndex = charsetIndex + 8;
                    if (metaTag.Substring(valueIndex, 1).Equals("\""))
                        ++valueIndex;
                    for (int i = valueIndex; i < valueIndex + 12; ++i)
                    {
                        string character = metaTag.Substring(i, 1);
                        if (character.Equals(" ") || character.Equals(";") || character.Equals("\"")) 
                        {
                            charsetEndIndex = i;
                            break;
                        }
                    }
                    // vorhandenen Wert holen
                    string charsetValue = metaTag.Substring(valueIndex, charsetEndIndex - valueIndex);
                    // Wert ersetzen
                    string replacedCharsetValue = charsetValue.Replace(charsetValue, encoding.WebName);
                    string replacedMetaTag = metaTag.Replace(charsetValue, replacedCharsetValue);
                    retVal = retVal.Replace(metaTag, replacedMetaTag);
                }
                else
                {
                    return retVal;
                }
            }
            else
            {
                // The new meta tag goes directly in front of </head>, inside the head element.
                retVal = retVal.Insert(content.IndexOf(HEAD_END_TAG), META_CONTENT.Replace("%CHARSET%", encoding.WebName));
            }

            return retVal;
        }

        /// <summary>
        /// Returns the template with placeholders filled in: package values apply to the whole
        /// page, and the text between %%begin.loop%% and %%end.loop%% is repeated once per document
        /// with that document's values.
        /// </summary>
        private string getHtmlCodeToInsert(string htmlContent)
        {
            string scriptPart = string.Empty;

            // Any failure, for example a template without both loop markers so Substring gets a
            // negative index, is logged and yields an empty string.
            try
            {
                // Convert %%loop.anything%% to lower case -> needed for Regex
                htmlContent = ConvertToLower(htmlContent);

                // Find scipt part
                int beginOfScriptPartIndex = htmlContent.IndexOf("%%begin.loop%%");
                int endOfScriptPartIndex = htmlContent.IndexOf("%%end.loop%%");
                string replacedScript = string.Empty;
                // The offset 16 skips the 14-character %%begin.loop%% marker plus two further
                // characters, such as a CRLF line break after it.
                string scriptContent = htmlContent.Substring((beginOfScriptPartIndex + 16), (endOfScriptPartIndex - beginOfScriptPartIndex - 16));

                // Single process info
                Hashtable pkgSectionInfos = pkgInfo.Infos;
                // Values are HTML-encoded before insertion; %%css%% is skipped here because the
                // stylesheet is inserted as raw text further down.
                foreach (string key in pkgSectionInfos.Keys)
                {
                    if (key != "%%css%%")
                        htmlContent = htmlContent.Replace(key, HttpUtility.HtmlEncode(pkgSectionInfos[key].ToString()));
                }

                // Process infos of existing usecases
                foreach (DocumentInfo docInfo in documentInfos)
                {
                    // The loop text is taken before package keys are replaced, so keys that appear
                    // only in the package info stay unreplaced in each document's copy.
                    string singleDocumentScript = scriptContent;

                    foreach (string key in docInfo.Infos.Keys)
                        singleDocumentScript = singleDocumentScript.Replace(key, HttpUtility.HtmlEncode(docInfo.Infos[key].ToString()));

                    replacedScript += singleDocumentScript;
                }

                // The CSS goes in after HTML-encoding of the other values, so its characters such
                // as '>' stay unescaped.
                htmlContent = htmlContent.Replace("%%css%%", cssContent);

                // Script-Teil ersetzen
                string beforeScript = htmlContent.Substring(0, htmlContent.IndexOf("%%begin.loop%%"));
                string scriptPartToInsert = replacedScript;
                // 12 is the length of %%end.loop%%, so afterScript starts right after the closing
                // marker.
                int endOfScriptIndex = (htmlContent.IndexOf("%%end.loop%%") + 12);
                string afterScript = htmlContent.Substring(endOfScriptIndex);

                // The original loop section is dropped and replaced by the concatenated document
                // copies; leftover markers are removed as well.
                scriptPart = (beforeScript + scriptPartToInsert + afterScript).Replace("%%begin.loop%%", "");
                scriptPart = scriptPart.Replace("%%end.loop%%", "");
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                scriptPart = string.Empty;
            }

            return scriptPart;
        }

        /// <summary>
        /// Lowercases every placeholder of the form %%letters.letters%%, for example %%Loop.Title%%
        /// becomes %%loop.title%%, so they match keys regardless of the case used in the template.
        /// </summary>
        private string ConvertToLower(string htmlContent)
        {
            MatchCollection matches;
            string test = htmlContent;
            ArrayList keyList = new ArrayList();
            int[] globalFoundIndices = new int[1000];

            // Only ASCII letters are allowed on both sides of the dot; placeholders with digits or
            // underscores are not matched and keep their case.
            Regex regex = new Regex("%%[a-zA-Z]*\\.[a-zA-Z]*%%");
            matches = regex.Matches(htmlContent);

            for (int i = 0; i < matches.Count; i++)
            {
                keyList.Add(matches[i].Value);
                globalFoundIndices[i] = matches[i].Index;
            }

            foreach (string key in keyList)
            {
                // Replace covers every occurrence of the matched text, so repeated placeholders
                // are handled by their first match.
                test = test.Replace(key, key.ToLower());
            }

            return test;
        }

        /// <summary>
        /// Returns the encoding of the given file
        /// </summary>
        /// <param name="FileName">The file</param>
        /// <returns>The possible encoding, or the current Encoding if none was found</returns>
        private Encoding GetFileEncoding(string FileName)
        {
            // Checks the file's start for the byte-order marks of UTF-16 big endian (FE FF),
            // UTF-16 little endian (FF FE) and UTF-8 (EF BB BF), returning the first that matches.
            Encoding encReturn = null;

            FileInfo file = new FileInfo(FileName);
            FileStream fs = null;

            try
            {
                fs = file.OpenRead();

                Encoding[] aEncodings = { Encoding.BigEndianUnicode, Encoding.Unicode, Encoding.UTF8 };
                for (int i = 0; (encReturn == null) && (i < aEncodings.Length); i++)
                {
                    // The stream is rewound before each candidate because the previous comparison
                    // has consumed bytes.
                    fs.Position = 0;
                    byte[] aPreamble = aEncodings[i].GetPreamble();
                    bool bPreamble = true;
                    for (int j = 0; bPreamble && (j < aPreamble.Length); j++)
                    {
                        // ReadByte returns -1 at end of file, which never equals a preamble byte,
                        // so a file shorter than the mark does not match.
                        bPreamble = aPreamble[j] == fs.ReadByte();
                    }

                    if (bPreamble)
                    {
                        encReturn = aEncodings[i];
                    }
                }
            }
            catch (IOException e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }

            if (encReturn == null)
            {
                // Files without a recognised mark, or that could not be read, are treated as
                // Encoding.Default.
                encReturn = Encoding.Default;
            }

            return encReturn;
        }

        #region Die Methode aktualisiert die Links
        /// <summary>
        /// the method actualises the symbolics links of the HTML-Export
        /// </summary>
        /// <param name="exportFolder"></param>
        public static void PostCorrections(string exportFolder)
        {
            // Only the direct subfolders of exportFolder are processed; HTML files in the folder
            // itself and in deeper levels are not touched.
            DirectoryInfo di = new DirectoryInfo(exportFolder);
            DirectoryInfo[] subDirectories = di.GetDirectories();
            StreamWriter write;
            StreamReader sr;

            // Walk through the subfolders
            foreach (DirectoryInfo dir in subDirectories)
            {
                DirectoryInfo objFolder = new DirectoryInfo(dir.FullName);
                // The pattern *.htm* takes both .htm and .html files.
                FileInfo[] aryFiles = objFolder.GetFiles("*.htm*");

                foreach (FileInfo f in aryFiles)
                {
                    // Filename of the currently loaded file.
                    string pathfile = f.DirectoryName + @"\" + f.Name;

                    // Read the file.
                    sr = new StreamReader(File.Open(pathfile, FileMode.Open));
                    string alltext = sr.ReadToEnd();

                    // Together the two replacements turn every ".htm", including the first part of
                    // ".html", into ".html"; for example "a.htm" and "a.html" both end as
                    // "a.html".
                    alltext = alltext.Replace(".html", ".htm");
                    alltext = alltext.Replace(".htm", ".html");
                    sr.Close();

                    // FileMode.Create truncates the file before the rewritten text is written
                    // back.
                    write = new StreamWriter(File.Open(pathfile, FileMode.Create));
                    write.Write(alltext);
                    write.Close();
                }
            }
        }
        #endregion Ende Methode "PostCorrections"

        /// <summary>
        /// Transfers the Save-as-Web form choices onto the Visio settings object; settings the form
        /// leaves unselected are not reset and keep their prior values.
        /// </summary>
        public static void FillInSettings(SaveAsWebSettingsForm webSettings, IVisWebPageSettings settings, string finalPath)
        {
            // A SilentMode of 1 runs the Visio web export without showing its own dialogs.
            settings.SilentMode = 1;
            settings.TargetPath = finalPath;      // report destination

            // Radiobuttons
            settings.PriFormat = webSettings.PrimaryFormat;

            // Checkbuttons
            if (webSettings.ProvideAlternateFormat)
            {
                // The alternate format is switched on and set only when the form asks for it.
                settings.AltFormat = 1;
                settings.SecFormat = webSettings.SecondaryFormat;
            }

            settings.DispScreenRes = webSettings.DispScreenRes;

            // SourceTextboxen
            if (!webSettings.ExportAllPages)
            {
                // A page range is set only for a partial export; for all pages StartPage and
                // EndPage stay as they were.
                settings.StartPage = webSettings.StartPage;
                settings.EndPage = webSettings.EndPage;
            }

            // Weitere Settings
            settings.NavBar = webSettings.UseGoToPage;
            settings.PanAndZoom = webSettings.UsePanAndZoom;
            settings.PropControl = webSettings.UseDetails;
            settings.Search = webSettings.UseSearchPage;
            settings.Stylesheet = webSettings.StyleSheet;
            settings.StoreInFolder = webSettings.OrganiseSupportingFiles;
        }
    }
}
