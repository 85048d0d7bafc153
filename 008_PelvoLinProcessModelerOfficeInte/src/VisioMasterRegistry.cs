/*
 * Loads four stencil files embedded in the assembly into a Visio instance and maps Office shape
 * kinds to masters in them. Autoshape types, connector types and the MiscShapeType values each
 * have their own Hashtable. GetMaster routes an OfficeImportMasterId by its runtime class to the
 * matching private lookup. It returns null for unmapped kinds and for other id classes. If a
 * stencil resource is missing, that stencil's mappings are skipped and those lookups also return
 * null. Stencils exposes every stencil document that was opened.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using System.Reflection;

using Microsoft.Office.Interop.Visio;

using Office = Microsoft.Office.Core;

using PelvoLin.ProcessModeler.Common.Util;

#endregion

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
	#region VisioMasterRegistry class

	public class VisioMasterRegistry
	{
		#region MiscShapeType enumeration

		/// <summary>
		/// Used as the keys of miscToMasterShape; OfficeImportMiscShapeType carries one of these
		/// values.
		/// </summary>
		public enum MiscShapeType
		{
			TextBox,
			Cell,
			Lane
		}

		#endregion

		#region Members

		/// <summary>
		/// Keys are boxed enum values, and a boxed enum only equals a value of the same enum type.
		/// A connector type therefore can never match an autoshape entry, even with the same
		/// numeric value.
		/// </summary>
		private Hashtable autoShapeToMasterShape = new Hashtable();
		private Hashtable connectorToMasterShape = new Hashtable();
		private Hashtable miscToMasterShape = new Hashtable();
		private ArrayList stencils = new ArrayList();

		#endregion

		#region Constructor

        /// <summary>
        /// Each stencil is loaded on its own; a null document means its resource was missing, and
        /// only that stencil's block of mappings below is skipped.
        /// </summary>
        public VisioMasterRegistry(IVInvisibleApp visApp)
		{
			Document stdDoc = LoadStencil(visApp, "Standard.vsx");
			Document flowDoc = LoadStencil(visApp, "Flowchart.vsx");
			Document connDoc = LoadStencil(visApp, "Connector.vsx");
			Document miscDoc = LoadStencil(visApp, "Misc.vsx");

			if (stdDoc != null)
			{
				// Masters are looked up by unique ID string. Each key is added once, because
				// Hashtable.Add throws on a repeated key.
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeRectangle, stdDoc.Masters["{0048B69F-000D-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeParallelogram, stdDoc.Masters["{008122E6-0000-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeTrapezoid, stdDoc.Masters["{00817B76-0002-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeDiamond, stdDoc.Masters["{000D739A-0004-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeRoundedRectangle, stdDoc.Masters["{000E430F-0005-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeOctagon, stdDoc.Masters["{0016FEB8-0010-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeIsoscelesTriangle, stdDoc.Masters["{00822DAF-0003-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeRightTriangle, stdDoc.Masters["{0031102E-0006-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeOval, stdDoc.Masters["{00C4CF8B-0009-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeHexagon, stdDoc.Masters["{003948DB-0008-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeCross, stdDoc.Masters["{003A7C1B-000B-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeRegularPentagon, stdDoc.Masters["{003CDC62-000C-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeCan, stdDoc.Masters["{0084A7C7-0011-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeCube, stdDoc.Masters["{015506FA-0016-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeBevel, stdDoc.Masters["{01561F6F-0014-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFoldedCorner, stdDoc.Masters["{00B25B5C-0013-0000-8E40-00608CF305B2}"]);
			}

			if (flowDoc != null)
			{
				// Flowchart masters go into the same table as the standard shapes; their keys are
				// different autoshape types, so the two blocks cannot collide.
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartProcess, flowDoc.Masters["{016C13CB-0000-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartAlternateProcess, flowDoc.Masters["{016CA30B-0002-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartDecision, flowDoc.Masters["{016CD537-0003-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartData, flowDoc.Masters["{016D9B65-0004-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartPredefinedProcess, flowDoc.Masters["{016DE501-0005-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartInternalStorage, flowDoc.Masters["{016E1D47-0006-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartDocument, flowDoc.Masters["{01572064-0007-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartMultidocument, flowDoc.Masters["{0168B2AF-0008-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartTerminator, flowDoc.Masters["{016A44B9-0009-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartPreparation, flowDoc.Masters["{016BA821-000A-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartManualInput, flowDoc.Masters["{016FF544-000B-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartManualOperation, flowDoc.Masters["{01734E61-000C-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartConnector, flowDoc.Masters["{01766C8A-000F-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartOffpageConnector, flowDoc.Masters["{0084AB32-0010-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartCard, flowDoc.Masters["{017954DC-0011-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartPunchedTape, flowDoc.Masters["{017A494F-0012-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartSummingJunction, flowDoc.Masters["{017D7300-0013-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartOr, flowDoc.Masters["{017EE82B-0014-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartCollate, flowDoc.Masters["{0182777C-0015-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartSort, flowDoc.Masters["{01835CCB-0016-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartExtract, flowDoc.Masters["{01845024-0017-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartMerge, flowDoc.Masters["{0184B69E-0018-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartStoredData, flowDoc.Masters["{0186AD3E-0019-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartDelay, flowDoc.Masters["{01876BEB-001A-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartSequentialAccessStorage, flowDoc.Masters["{01884FA4-001B-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartMagneticDisk, flowDoc.Masters["{0189BB0B-001C-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartDirectAccessStorage, flowDoc.Masters["{018BEB49-001D-0000-8E40-00608CF305B2}"]);
				autoShapeToMasterShape.Add(Office.MsoAutoShapeType.msoShapeFlowchartDisplay, flowDoc.Masters["{018C87E6-001E-0000-8E40-00608CF305B2}"]);
			}

			if (connDoc != null)
			{
				// Three connector kinds are mapped; any other MsoConnectorType gets null from
				// GetMaster.
				connectorToMasterShape.Add(Office.MsoConnectorType.msoConnectorStraight, connDoc.Masters["{1FF0897B-0017-0000-8E40-00608CF305B2}"]);
				connectorToMasterShape.Add(Office.MsoConnectorType.msoConnectorElbow, connDoc.Masters["{1FF07259-0000-0000-8E40-00608CF305B2}"]);
				connectorToMasterShape.Add(Office.MsoConnectorType.msoConnectorCurve, connDoc.Masters["{008724FC-0003-0000-8E40-00608CF305B2}"]);
			}

			if (miscDoc != null)
			{
				// One entry for each of the three MiscShapeType values.
				miscToMasterShape.Add(MiscShapeType.TextBox, miscDoc.Masters["{009028A9-0000-0000-8E40-00608CF305B2}"]);
				miscToMasterShape.Add(MiscShapeType.Cell, miscDoc.Masters["{00906FA5-0002-0000-8E40-00608CF305B2}"]);
				miscToMasterShape.Add(MiscShapeType.Lane, miscDoc.Masters["{00380791-0003-0000-8E40-00608CF305B2}"]);
			}
		}

		#endregion

		#region Private methods

        /// <summary>
        /// Copies an embedded stencil to a temporary file and opens it in Visio. The resource name
        /// is the fixed namespace prefix plus stencilName, so "Flowchart.vsx" is read from
        /// "PelvoLin.ProcessModeler.OfficeInterface.Import.Stencils.Flowchart.vsx".
        /// </summary>
        private Document LoadStencil(IVInvisibleApp visApp, string stencilName)
		{
			// The temporary path is requested before the resource is checked, so it is obtained
			// even when the method returns null.
			string file = FileManagement.GetTemporaryFile(stencilName, true);

			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PelvoLin.ProcessModeler.OfficeInterface.Import.Stencils." + stencilName);
			
			if(stream != null)
			{
				StreamWriter writer = new StreamWriter(file);
				StreamReader reader = new StreamReader(stream);

				// The whole resource is read into memory and written to the temporary file; both
				// streams are closed before Visio opens the file.
				writer.Write(reader.ReadToEnd());

				writer.Close();
				reader.Close();

				Document doc = visApp.Documents.Add(file);

				// Every opened stencil is kept here so callers can reach it through Stencils.
				stencils.Add(doc);

				return doc;
			}

			// A missing resource is not an error here; the constructor then skips that stencil's
			// mappings.
			return null;
		}

		#endregion

		#region Public interface

        /// <summary>
        /// Only one branch can match, because the three id classes are sibling subclasses. For
        /// example, an OfficeImportConnectorType holding msoConnectorElbow takes the second branch.
        /// An id of any other subclass, or a null id, returns null.
        /// </summary>
        public Master GetMaster(OfficeImportMasterId officeImportMasterId)
		{
			if(officeImportMasterId is OfficeImportAutoShapeType)
			{
				return GetMaster(((OfficeImportAutoShapeType)officeImportMasterId).AutoShapeType);
			}
			else if(officeImportMasterId is OfficeImportConnectorType)
			{
				return GetMaster(((OfficeImportConnectorType)officeImportMasterId).ConnectorType);
			}
			else if(officeImportMasterId is OfficeImportMiscShapeType)
			{
				return GetMaster(((OfficeImportMiscShapeType)officeImportMasterId).MiscShapeType);
			}

			return null;
		}

        private Master GetMaster(Office.MsoAutoShapeType autoShapeType)
		{
			// Returns null for an unmapped type such as msoShapeHeart, and also for every
			// autoshape type when Standard.vsx and Flowchart.vsx were both missing.
			if(autoShapeToMasterShape.Contains(autoShapeType))
			{
                return (Master)autoShapeToMasterShape[autoShapeType];
			}

			return null;
		}

        private Master GetMaster(Office.MsoConnectorType connectorType)
		{
			if(connectorToMasterShape.Contains(connectorType))
			{
                return (Master)connectorToMasterShape[connectorType];
			}

			return null;
		}

        private Master GetMaster(MiscShapeType miscType)
		{
			if(miscToMasterShape.Contains(miscType))
			{
                return (Master)miscToMasterShape[miscType];
			}

			return null;
		}

		#endregion

		#region Properties

		public ICollection Stencils
		{
			get
			{
				// Returns the live list, not a copy, so callers see the same documents that the
				// constructor opened.
				return stencils;
			}
		}

		#endregion
	}

	#endregion
}
