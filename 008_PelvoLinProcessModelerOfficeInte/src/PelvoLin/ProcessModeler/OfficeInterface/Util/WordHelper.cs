/*
 * Wraps Word automation for creating, opening, closing and searching documents behind one shared,
 * lazily created instance. CreateWordApplication starts Word, copies its as-you-type grammar and
 * spelling settings into the two properties, then switches both off in Word.
 * GetTemporaryWordApplication caches one such instance, hidden; the path-only OpenWordDocument
 * uses it, and CloseTemporaryWordApplication quits and clears it. Find scans the paragraphs of a
 * range case-insensitively for text running from a prefix to a suffix. FindAll calls Find
 * repeatedly, starting each new search at the end of the previous match.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Globalization;
using Interop.Word;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.OfficeInterface.Util
{
	/// <summary>
	/// Summary description for WordHelper.
	/// </summary>
	public class WordHelper
	{
		private static WordHelper instance = null;
		/// <summary>
		/// Cached hidden Word instance shared by GetTemporaryWordApplication, the path-only
		/// OpenWordDocument and CloseTemporaryWordApplication. It is null until first requested and
		/// again after a successful Quit.
		/// </summary>
		private Application tempWordApp;
		/// <summary>
		/// Holds the value read from the most recently created Word instance before
		/// CreateWordApplication turned it off; each new instance overwrites it.
		/// </summary>
		private bool checkGrammarAsYouType;
		private bool checkSpellingAsYouType;

		private WordHelper()
		{
		}

		public static WordHelper Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new WordHelper();
				}
				return instance;
			}
		}


		/// <summary>
		/// Die CheckGrammarAsYouType Option auslesen/ändern.
		/// </summary>
		public bool CheckGrammarAsYouType
		{
			get
			{
				return checkGrammarAsYouType;
			}
			set
			{
				checkGrammarAsYouType = value;
			}
		}

		/// <summary>
		/// Die CheckSpellingAsYouType Option auslesen/ändern.
		/// </summary>
		public bool CheckSpellingAsYouType
		{
			get
			{
				return checkSpellingAsYouType;
			}
			set
			{
				checkSpellingAsYouType = value;
			}
		}

		/// <summary>
		/// Liefert eine WordApplication, die aber nicht sichtbar zu machen ist.
		/// </summary>
		/// <returns></returns>
		public Application GetTemporaryWordApplication()
		{
			// If CreateWordApplication returned null, nothing is cached and the next call tries
			// again.
			if(tempWordApp == null)
			{
				tempWordApp = CreateWordApplication();
				if(tempWordApp != null)
				{
					tempWordApp.Visible = false;
				}
			}
			return tempWordApp;
		}

		/// <summary>
		/// Schließt eine durch GetTemporaryWordApplication() erstellte WordApplicaton.
		/// </summary>
		public void CloseTemporaryWordApplication()
		{
			try
			{
				if(tempWordApp != null)
				{
					object mv = Missing.Value;
					object sc = false;
					// SaveChanges is false, so unsaved documents in this instance are discarded.
					// If Quit throws, the exception is swallowed and the field keeps its old
					// reference.
					tempWordApp.Quit(ref sc, ref mv, ref mv);
					tempWordApp = null;
				}
			}
			catch{}
		}

		/// <summary>
		/// Erstellt eine neue Word-Anwendung.
		/// </summary>
		/// <returns>Eine neue Word-Anwendung.</returns>
		public Application CreateWordApplication()
		{
			Application wordApp = null;
			try
			{
				wordApp = new Interop.Word.ApplicationClass();
				if(wordApp != null)
				{
					// Word interne Option sichern
					CheckGrammarAsYouType = wordApp.Options.CheckGrammarAsYouType;
					CheckSpellingAsYouType = wordApp.Options.CheckSpellingAsYouType;

					// Word könnte sonst hängen
					wordApp.Options.CheckGrammarAsYouType = false;
					wordApp.Options.CheckSpellingAsYouType = false;
				}
			}
			catch(Exception exc)
			{
                // On failure the error is logged and null is returned. If the instance was created
                // before the options access failed, that instance is returned instead.
                PMLogger.Instance.ErrorLog(exc.Message);
                PMLogger.Instance.ErrorLog(exc);
			}
			return wordApp;
		}


		public Document CreateNewWordDocument(Application wordApp, string pathOfTemplate)
		{
			return CreateNewWordDocument(wordApp, pathOfTemplate, false);
		}


		public Document CreateNewWordDocument(Application wordApp, string pathOfTemplate, bool invisible)
		{
			object oPathOfTemplate = pathOfTemplate;
			object oMissing = Missing.Value;
			object oInvisible = Missing.Value;
			// oInvisible holds Missing.Value and fills the document-type slot; the fourth
			// argument, Visible, is the inverse of invisible.
			object oVisible = !invisible;

			if(wordApp == null)
				return null;

			Document wordDoc = wordApp.Documents.Add(ref oPathOfTemplate, ref oMissing, ref oInvisible, ref oVisible);
		
			return wordDoc;
		}


		public Document OpenWordDocument(string path, bool readOnly)
		{
			return OpenWordDocument(GetTemporaryWordApplication(), path, readOnly);
		}

		public Document OpenWordDocument(Application wordApp, string path, bool readOnly)
		{
			return OpenWordDocument(wordApp, path, readOnly, false);
		}

		public Document OpenWordDocument(Application wordApp, string path, bool readOnly, bool visible)
		{
			object oMissing = System.Type.Missing;
			object oReadOnly = readOnly;
			object oPath = path;
			object oVisible = visible;

			if(wordApp == null)
				return null;

			// The twelfth positional argument is Visible; every argument other than path,
			// read-only and Visible uses Word's defaults.
			Document doc = wordApp.Documents.Open(
				ref oPath,
				ref oMissing, 
				ref oReadOnly, 
				ref oMissing, 
				ref oMissing, 
				ref oMissing, 
				ref oMissing, 
				ref oMissing, 
				ref oMissing, 
				ref oMissing, 
				ref oMissing, 
				ref oVisible);

			// Sets the visibility of the whole application, not only this document, so opening
			// with visible false also hides an application that was shown.
			wordApp.Visible = visible;

			return doc;
		}

		public void CloseWordDocument(Document doc)
		{
			try
			{
				object mv = Missing.Value;
				// All close options are left to Word. Any exception, including one from a null
				// doc, is swallowed.
				doc.Close(ref mv, ref mv, ref mv);
			}
			catch{}
		}


		public Interop.Word.Range Find(Interop.Word.Range range, string prefix, string suffix)
		{
			// Working copy whose End stays at range.End until a match is found, so the suffix
			// search below can run past the paragraph's end.
			Interop.Word.Range rngFromPrefix = range.Duplicate;
			foreach(Paragraph para in range.Paragraphs)
			{
				Interop.Word.Range rngParaHidden = para.Range.Duplicate;
				// Hidden characters are counted in the text. The paragraph is clipped to the
				// search range so that partial first and last paragraphs are searched only inside
				// it.
				rngParaHidden.TextRetrievalMode.IncludeHiddenText = true;
				if (rngParaHidden.Start < range.Start)
				{
					rngParaHidden.Start = range.Start;
				}
				if (rngParaHidden.End > range.End)
				{
					rngParaHidden.End = range.End;
				}
                string completeParaText = rngParaHidden.Text;
                if (completeParaText != null && !completeParaText.Equals(""))
                {
                    // Only the first prefix occurrence in each paragraph is tried, with both sides
                    // lowercased using the en culture. For paragraph text 'Name: <<Foo>>' and
                    // prefix '<<', x is 6.
                    int x = completeParaText.ToLower(CultureInfo.CreateSpecificCulture("en")).IndexOf(prefix.ToLower(CultureInfo.CreateSpecificCulture("en")));
                    if (x >= 0)
                    {
                        rngFromPrefix.Start = rngParaHidden.Start + x;
                        Interop.Word.Range rngToSuffix = rngFromPrefix.Duplicate;
                        // The suffix search starts just after the prefix and runs to the end of
                        // the search range; in the example the text starts 'Foo>>' and x becomes
                        // 3.
                        rngToSuffix.Start = rngFromPrefix.Start + prefix.Length;
                        completeParaText = rngToSuffix.Text;
                        if (completeParaText != null && !completeParaText.Equals(""))
                        {
                            x = completeParaText.ToLower(CultureInfo.CreateSpecificCulture("en")).IndexOf(suffix.ToLower(CultureInfo.CreateSpecificCulture("en")));
                            if (x >= 0)
                            {
                                // End is the suffix search start plus x plus the suffix length:
                                // paragraph start + 8 + 3 + 2, so the match covers '<<Foo>>'.
                                rngFromPrefix.End = (rngToSuffix.Start + x) + suffix.Length;
                                // A match spanning several paragraphs is rejected: End is restored
                                // to range.End and the next paragraph is tried.
                                if (rngFromPrefix.Paragraphs.Count <= 1)
                                {
                                    return rngFromPrefix;
                                }
                                rngFromPrefix.End = range.End;
                            }
                        }
                    }
                }
			}
			// Null when no paragraph yields a prefix and suffix pair inside a single paragraph.
			return null;
		}

		public ICollection FindAll(Interop.Word.Range range, string prefix, string suffix)
		{
			ArrayList coll = new ArrayList();

			// A copy, so moving its start leaves the caller's range unchanged.
			Interop.Word.Range rngSearchRange = range.Duplicate;
			Interop.Word.Range rngFound = Find(rngSearchRange, prefix, suffix);

			while(rngFound != null)
			{
				coll.Add(rngFound);
				// Each new search begins at the end of the last match and ends at the original
				// range end. The list holds Word Range objects in document order and is empty when
				// nothing matches.
				rngSearchRange.Start = rngFound.End;
				rngSearchRange.End = range.End;
				rngFound = Find(rngSearchRange, prefix, suffix);
			}
			return coll;
		}
	}
}
