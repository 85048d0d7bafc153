/*
 * Entry points for reporting on one Visio document. It loads and saves report templates, either as
 * Base64-encoded XML stored in the drawing or as an external file, and validates a template file
 * before it is opened. It also starts a report for the whole diagram, the active process level or
 * the current selection. Each report start checks the reporting license feature, collects BPMN
 * elements and opens the report dialog modally. Failures are logged and shown in a message box
 * rather than thrown to the caller.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Collections;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Addin.Reporting.Grouping;
using PelvoLin.ProcessModeler.Addin.Reporting.Output;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/// <summary>
	/// Helper class for all Reporting functions.
	/// </summary>
	public class ReportingHelper
	{
		private VisioDocument visioDocument;

		#region Constructor

		public ReportingHelper( VisioDocument visioDocument )
		{
			this.visioDocument = visioDocument;
		}

		#endregion

		#region Properties
		#endregion

		#region Public Methods

		/// <summary>
		/// Loads RPReports from stencil or from file.
		/// </summary>
		/// <param name="location">Path of the file to load or null if the reports should be loaded from stencil file.</param>
		/// <returns>loaded reporting templates</returns>
		public RPReports LoadReports( string location )
		{
			// Created before the try block so the caller always gets an object back; when loading
			// fails, the error is shown and this object is returned as it stands.
			RPReports reports = new RPReports();

			try
			{
				if ( location == null )
				{
					// A null location means the reports stored in the drawing itself; a null or
					// empty stored string leaves the collection empty without any error.
					string xmlString = visioDocument.PMDrawing.Reports;

					if ( xmlString != null && xmlString.Length > 0 )
					{
						reports.LoadFromXmlBase64Encoded( xmlString );
					}
				}
				else
				{
					reports.LoadFromFile( location );
				}
			}
			catch ( Exception e )
			{
				PMLogger.Instance.ErrorLog( GetType(), e.Message );
				PMLogger.Instance.DebugLog( e );
				PMLogger.Instance.InfoLog( CoreResourceHelper.Instance.GetStringValue( "pm.reporting.input.error.title" ) );
				MessageBox.Show( e.Message, CoreResourceHelper.Instance.GetStringValue( "pm.reporting.input.error.title" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
			}

			return reports;
		}

        /// <summary>
        /// Saves RPReports to stencil or to file.
        /// </summary>
        /// <param name="reports">RPReports to save.</param>
        /// <param name="location">Path of the file to save or null if the reports should be saved to stencil file.</param>
        public void SaveReports(RPReports reports, string location)
        {
            try
            {
                // Mirrors LoadReports: a null location writes the Base64-encoded XML back into the
                // drawing, and any other location writes to that file.
                if (location == null)
                {
                    string xmlString = reports.GetXmlBase64Encoded();
                    visioDocument.PMDrawing.Reports = xmlString;
                }
                else
                {
                    reports.SaveToFile(location);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.reporting.output.error.title"));
                MessageBox.Show(e.Message, CoreResourceHelper.Instance.GetStringValue("pm.reporting.output.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

		/// <summary>
		/// Returns the configured reports file path, or null when that file does not exist.
		/// </summary>
		public string GetReportsPath()
		{
			string reportsPath = Preferences.Instance.GetReportsFile();
			if ( !File.Exists( reportsPath ) )
			{
				return null;
			}
			return reportsPath;
		}

		/// <summary>
		/// Validates in three stages, each showing its own error and returning false. The file must
		/// exist under the preference file path. It must then parse as XML whose root is "reports"
		/// with a "version" attribute. Finally that root must pass RPReports.CheckReportsVersion.
		/// </summary>
		public bool CheckReportsFile( string filename )
		{
			string xmlFile = Preferences.Instance.GetFilePath( filename );
			if ( !File.Exists( xmlFile ) )
			{
				MessageBox.Show( CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.notfound" ), CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.notfound.title" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}

			XmlDocument xmlDoc;
			try
			{
				xmlDoc = new XmlDocument();
				XmlTextReader xmlTextReader = new XmlTextReader( xmlFile );
				// With no resolver set, the reader does not fetch external resources referenced by
				// the document while loading.
				xmlTextReader.XmlResolver = null;
				xmlDoc.Load( xmlTextReader );
				xmlTextReader.Close();
				if ( xmlDoc.DocumentElement.Name != "reports" || !xmlDoc.DocumentElement.HasAttribute( "version" ) )
				{
					MessageBox.Show( CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error" ), CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error.title" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}
			}
			catch ( Exception e )
			{
				PMLogger.Instance.ErrorLog( GetType(), e.Message );
				PMLogger.Instance.DebugLog( e );
				PMLogger.Instance.InfoLog( CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error.title" ) );
				MessageBox.Show( CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error" ), CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error.title" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}

			try
			{
				// Runs after the structural check, so a file that is not a reports document gets
				// the generic error message, while a version problem shows the exception's own
				// message.
				RPReports.CheckReportsVersion( xmlDoc.DocumentElement );
			}
			catch ( Exception e )
			{
				PMLogger.Instance.ErrorLog( GetType(), e.Message );
				PMLogger.Instance.DebugLog( e );
				PMLogger.Instance.InfoLog( CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error.title" ) );
				MessageBox.Show( e.Message, CoreResourceHelper.Instance.GetStringValue( "pm.reporting.open.reports.error.title" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Creates a report for the elements of the active diagram.
		/// </summary>
		public void CreateReportForDiagram()
		{
			// Nothing happens when the license does not allow reporting; the report covers every
			// element of the diagram's element model and has no logical id.
			if ( LicenseManager.GetInstance().IsExecutable( GetFeature() ) )
			{
				CreateReportForElements( visioDocument.Diagram.ElementModel.Elements, CoreResourceHelper.Instance.GetStringValue( "pm.reporting.report.form.title.diagram" ), null );
			}
		}

		/// <summary>
		/// Creates a report for the elements of the active process level.
		/// </summary>
		public void CreateReportForActiveProcessLevel()
		{
			if ( LicenseManager.GetInstance().IsExecutable( GetFeature() ) )
			{
				// The logical id of the active page's page sheet is passed to the report form
				// together with that level's elements.
				CreateReportForElements( visioDocument.VisioDocumentHelper.GetAllElementsForActiveProcessLevel(), CoreResourceHelper.Instance.GetStringValue( "pm.reporting.report.form.title.processlevel" ), visioDocument.VisioDocumentHelper.GetLogicalIdByPageSheet( visioDocument.ActivePage.PageSheet ) );
			}
		}


		/// <summary>
		/// Creates a report for the shapes of the active diagram selection.
		/// </summary>
		public void CreateReportForSelection()
		{
			if ( LicenseManager.GetInstance().IsExecutable( GetFeature() ) )
			{
				// Shapes that do not map to a BPMN element are skipped, and an element reached
				// through several selected shapes is added only once.
				ArrayList elements = new ArrayList();
				// Each shape's unique ID is fetched, and one is created if the shape has none,
				// then used to look up the BPMN element.
				foreach ( Microsoft.Office.Interop.Visio.Shape shape in visioDocument.VisioDocumentHelper.GetSelectedShapes() )
				{
					// check if the shape is a BPMN element
					BPMNElement element = visioDocument.ElementModel.GetElementByShapeId( shape.get_UniqueID( (short)Microsoft.Office.Interop.Visio.VisUniqueIDArgs.visGetOrMakeGUID ) );
					if ( element != null && !elements.Contains( element ) )
					{
						elements.Add( element );
					}
				}

				CreateReportForElements( elements, CoreResourceHelper.Instance.GetStringValue( "pm.reporting.report.form.title.selectedelements" ), null );
			}
		}

		private void CreateReportForElements( ICollection elements, string caption, string logicalId )
		{
			// The form is shown modally and disposed once it closes, so each report run uses a new
			// form initialized with the elements, caption and optional logical id.
			ReportForm reportForm = new ReportForm( visioDocument );
			reportForm.Init( elements, caption, logicalId );
			reportForm.ShowDialog();
			reportForm.Dispose();
		}

		/// <summary>
		/// Return the feature required to export report.
		/// </summary>
		public Feature GetFeature()
		{
			// Every report-start method checks this feature against the license manager.
			return Feature.Reporting;
		}

		#endregion

	}
}
