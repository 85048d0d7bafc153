/*
 * Turns a Visio document into pictures inside a Word document, as one document pattern that can be
 * written out and read back as a parameter string. ReadParameters and WriteToString share the keys
 * "sheets" and "ignoretitleblock". A sheet list from either ReadParameters or a copy limits which
 * pages ProcessElement exports, and a set IgnoreTitleBlock drops each page's title block from the
 * copy. ProcessElement uses the clipboard to copy every chosen page from Visio and paste it into
 * the Word range as a metafile, restores the page that was active before, and then empties the
 * clipboard.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio;
using System.Windows.Forms;
using Clipboard=System.Windows.Forms.Clipboard;
using Font=Interop.Word.Font;
using WdPasteDataType=Interop.Word.WdPasteDataType;
using Page=Microsoft.Office.Interop.Visio.Page;
using Shape=Microsoft.Office.Interop.Visio.Shape;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
	public class GraphicsPattern : DocumentPattern
	{
		/// <summary>
		/// Value of the "type" entry that WriteToString puts at the head of the serialized pattern
		/// string.
		/// </summary>
		public const string DOCPATTERN_GRAPHICS = "graphics";

	    private BPMNDiagram diagram;
        private string processLevelId;
        private ArrayList selection;

        private ArrayList visioSheets;
        private bool ignoreTitleblock = false;

        /// <summary>
        /// Keeps the raw table and at once fills IgnoreTitleBlock and the sheet list from it
        /// through ReadParameters.
        /// </summary>
        public GraphicsPattern(Hashtable parameters, VisioDocument visioDocument)
            : base(visioDocument)
        {
            this.parameters = parameters;

            ReadParameters(parameters);
        }

        public GraphicsPattern(VisioDocument visioDocument) : base(visioDocument)
        {
        }

        /// <summary>
        /// Used by Clone; the sheet list is the same ArrayList instance as the source's, so
        /// changing the list's contents in one pattern shows up in the other.
        /// </summary>
        public GraphicsPattern(GraphicsPattern other) : base(other)
        {
            IgnoreTitleBlock = other.IgnoreTitleBlock;
            VisioSheets = other.VisioSheets;
        }

        public override string Name
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.graphics"); }
        }

        public ArrayList VisioSheets
        {
            get { return visioSheets; }
            set { visioSheets = value; }
        }

        public bool IgnoreTitleBlock
        {
            get { return ignoreTitleblock; }
            set { ignoreTitleblock = value; }
        }

        /// <summary>
        /// Reports success without writing anything to the document.
        /// </summary>
        public override bool CreatePreviewDocumentation()
        {
            return true;
        }

        /// <summary>
        /// The diagram is only stored; the list handed to ProcessElements holds a single new task
        /// whose display text is the pattern's localized name.
        /// </summary>
        public override bool CreateDocumentationForDiagram(BPMNDiagram diagram)
        {
            this.diagram = diagram;

            BPMNElement exampleElement = BPMNElementFactory.GetInstance().CreateTask();
            exampleElement.UpdateDisplayText(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.graphics"));

            ArrayList elements = new ArrayList();
            elements.Add(exampleElement);

            return ProcessElements(elements);
        }

        public override bool CreateDocumentationForProcessLevel(string processLevelId)
        {
            this.processLevelId = processLevelId;

            BPMNElement exampleElement = BPMNElementFactory.GetInstance().CreateTask();
            exampleElement.UpdateDisplayText(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.graphics"));

            ArrayList elements = new ArrayList();
            elements.Add(exampleElement);

            return ProcessElements(elements);
        }


		public override bool CreateDocumentationForSelection(ArrayList list)
		{
			this.selection = list;

			BPMNElement exampleElement = BPMNElementFactory.GetInstance().CreateTask();
			exampleElement.UpdateDisplayText(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.graphics"));

			ArrayList elements = new ArrayList();
			elements.Add(exampleElement);

			return ProcessElements(elements);
		}

		/// <summary>
		/// Keys are matched exactly, so "Sheets" or "IgnoreTitleBlock" are ignored; a null "sheets"
		/// value leaves any earlier sheet list as it was.
		/// </summary>
		public override void ReadParameters(Hashtable parameters)
		{
			base.ReadParameters(parameters);

			foreach (string key in parameters.Keys)
			{
                if (key.Equals("ignoretitleblock"))
				{
					IgnoreTitleBlock = GetBoolByString(parameters[key]);
				}
                else if (key.Equals("sheets"))
                {
                    if(parameters[key] != null)
                    {
                        // Each comma-separated entry becomes a 1-based page number. For example
                        // "1,3,x,0" gives [1, 3]: "x" fails Convert.ToInt32 and is logged, and 0
                        // is dropped by the positive check. An empty value ends in an empty list,
                        // which exports every page.
                        string[] pages = parameters[key].ToString().Split(",".ToCharArray());
                        visioSheets = new ArrayList();

                        foreach (string page in pages)
                        {
                            try
                            {
                                int pageIndex = Convert.ToInt32(page);
                                if(pageIndex > 0)
                                {
                                    visioSheets.Add(pageIndex);
                                }
                            }
                            catch(Exception e)
                            {
                                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                                PMLogger.Instance.DebugLog(e);
                            }
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Builds the form that ReadParameters parses, e.g. sheets [1,3] and IgnoreTitleBlock true
		/// give "%%PATTERN;type=graphics;sheets=1,3;ignoretitleblock=true;" followed by the base
		/// entries. Trailing semicolons are then trimmed and "%%" is appended. An empty sheet list
		/// and a false flag are both left out.
		/// </summary>
		public override String WriteToString(bool writeErrors)
		{
			String result = "%%PATTERN;type=" + DOCPATTERN_GRAPHICS + ";";

            if(visioSheets != null && visioSheets.Count > 0)
            {
                result += "sheets=";
                foreach (int page in visioSheets)
                {
                    result += page + ",";
                }
                result = result.TrimEnd(",".ToCharArray());
                result += ";";
            }

		    if(ignoreTitleblock)
			{
                result += "ignoretitleblock=" + ignoreTitleblock.ToString().ToLower() + ";";
			}

			result += base.WriteToString(writeErrors);
			result = result.TrimEnd(";".ToCharArray()) + "%%";

			return result;
		}

		/// <summary>
		/// The element argument is not used; all pages of the Visio document are walked in order,
		/// with sheetCounter giving each page's 1-based position to check against the sheet list.
		/// </summary>
		public override void ProcessElement(BPMNElement element)
		{
            try
            {
                IVPage activePage = VisioDocument.ActivePage;
                int sheetCounter = 0;

                foreach (Page page in VisioDocument.Document.Pages)
                {
                    sheetCounter++;

                    // A page is taken when the list is null or empty, or when it holds the page's
                    // position; with list [2] and three pages, only the second page is exported.
                    if(((visioSheets != null) && (visioSheets.Count > 0) && visioSheets.Contains(sheetCounter)) || (visioSheets == null) || (visioSheets.Count <= 0))
                    {
                        VisioDocument.VisioDocumentHelper.SelectPage(page, false);
                        VisioDocument.Window.SelectAll();

                        if (IgnoreTitleBlock)
                        {
                            Shape titleBlock = VisioDocument.SimpleTitleBlock.GetTitleBlockByPage(page);

                            if (titleBlock != null)
                            {
                                // Select-all has already picked up the title block, so it is
                                // deselected here to keep it out of the copy.
                                VisioDocument.Window.Select(titleBlock, (short)VisSelectArgs.visDeselect);
                            }
                        }

                        VisioDocument.Window.Copy();

                        object missing = System.Reflection.Missing.Value;
                        Object pasteType = WdPasteDataType.wdPasteMetafilePicture;
                        Object itemIdx = 0;

                        try
                        {
                            // Pastes the clipboard as a metafile picture; if this fails, a text
                            // marker is inserted so the page still has a placeholder in Word.
                            WordRange.PasteSpecial(ref missing, ref missing, ref itemIdx, ref missing, ref pasteType, ref missing, ref missing);
                        }
                        catch (Exception ex)
                        {
                            PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                            PMLogger.Instance.DebugLog(ex);

                            PMLogger.Instance.InfoLog("<unable to insert picture>");
                            WordRange.InsertAfter("<unable to insert picture>");
                        }

                        // insert new paragraph (otherwise shape loses formatting (bug))
                        WordRange.InsertParagraphAfter();
                        WordRange.Font.Hidden = 0;
                        // Collapses the range to its end so that the next page, or the next
                        // pattern, is inserted after this picture rather than over it.
                        WordRange.Start = WordRange.End;
                    }
                }

                // Gives the user back the page that was active before the loop selected others.
                VisioDocument.VisioDocumentHelper.SelectPage(activePage, true);

                System.Windows.Forms.Clipboard.SetDataObject("", true); // CLEAR IT!
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);

                // On failure the range is still collapsed so that later output does not overwrite
                // what was already inserted.
                WordRange.Start = WordRange.End;
            }
		}

        public override DocumentPattern Clone()
        {
            return new GraphicsPattern(this);
        }
	}
}
