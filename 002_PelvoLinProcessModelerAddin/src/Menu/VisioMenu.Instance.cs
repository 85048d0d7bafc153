using System.Windows.Forms;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.BPMNSpecification;

namespace PelvoLin.ProcessModeler.Addin.Menu
{         
	/// <summary>
	/// Handles the custom context menus.
	/// </summary>
	public partial class VisioMenu
	{

        #region Private Members

		#region singleton implementation

		private static VisioMenu instance = null;

		/// <summary>
		/// The one menu of the add-in, made on first use.
		/// </summary>
		public static VisioMenu Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new VisioMenu();
				}
				return instance;
			}
		}

		#endregion


		/// <summary>
		/// Determines whether an error should be displayed to the user if
		/// executing something in the context menu was not possible.
		/// If an error occurs once during a session it should not
		/// be shown for each execution.
		/// </summary>
		private static bool showErrorMessage = true;

        #endregion

        #region Public Methods

        /// <summary>
        /// Deletes the Actions section from the page sheet and from every top-level shape of each
        /// page in the active document. Only the shapes directly on a page are visited, so shapes
        /// nested inside groups keep their section.
        /// </summary>
        public static void RemoveOldContextMenuEntries()
        {
            foreach (Page page in VisibleVisioDocument.ActiveDocumentInstance.Document.Pages)
            {
                // remove the menu info from the page:
                if(page.PageSheet.get_SectionExists((short)VisSectionIndices.visSectionAction
                            , (short)VisExistsFlags.visExistsAnywhere) != 0)
                    page.PageSheet.DeleteSection((short)VisSectionIndices.visSectionAction);

                // remove the menu info from each shape:
                foreach (Shape shape in page.Shapes)
                {
                    // Same rule as for the page sheet: a shape without an Actions section is
                    // skipped.
                    if (shape.get_SectionExists((short)VisSectionIndices.visSectionAction
                            , (short)VisExistsFlags.visExistsAnywhere) != 0)
                        shape.DeleteSection((short)VisSectionIndices.visSectionAction);
                }
            }
        }

 
        #endregion

    }
}
