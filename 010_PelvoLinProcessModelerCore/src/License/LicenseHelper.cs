using System;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// Licence checks of functions that hang on more than one feature (import and export of
	/// diagrams and implementations).
	/// </summary>
	public class LicenseHelper
	{
		private static LicenseHelper instance;

		private LicenseHelper()
		{
		}

		public static LicenseHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LicenseHelper();
				}
				return instance;
			}
		}

		private static bool IsExecutable(Feature feature)
		{
			return LicenseManager.GetInstance().IsExecutable(feature);
		}

		/// <summary>
		/// Export to an implementation technology (BPEL, XPDL, XLANG/s).
		/// </summary>
		public bool IsImplementationExportExecutable()
		{
			return IsExecutable(Feature.BPELExport) || IsExecutable(Feature.XPDLExport) || IsExecutable(Feature.XLANGSExport);
		}

		/// <summary>
		/// Import from an implementation technology (BPEL, XPDL, XLANG/s).
		/// </summary>
		public bool IsImplementationImportExecutable()
		{
			return IsExecutable(Feature.BPELImport) || IsExecutable(Feature.XPDLImport) || IsExecutable(Feature.XLANGSImport);
		}

		public bool IsImplementationImportExportExecutable()
		{
			return IsImplementationExportExecutable() || IsImplementationImportExecutable();
		}

		/// <summary>
		/// Export as HTML pages, which comes with the process documentation.
		/// </summary>
		public bool IsHtmlExportExecutable()
		{
			return IsExecutable(Feature.ProcessDoc);
		}

		/// <summary>
		/// Any export: implementation, simple XML or HTML; for a whole diagram also the SOX risk
		/// control export.
		/// </summary>
		public bool IsExportExecutable(bool diagram)
		{
			return IsImplementationExportExecutable()
				|| IsExecutable(Feature.XMLExport)
				|| IsHtmlExportExecutable()
				|| (diagram && IsExecutable(Feature.RiskControl));
		}

		/// <summary>
		/// Import of a process into the diagram: from an implementation technology.
		/// </summary>
		public bool IsProcessImportExecutable()
		{
			return IsImplementationImportExecutable();
		}

		/// <summary>
		/// Import of a whole diagram: from an implementation technology, simple XML or Office.
		/// </summary>
		public bool IsDiagramImportExecutable()
		{
			return IsProcessImportExecutable() || IsExecutable(Feature.XMLImport) || IsExecutable(Feature.OfficeImport);
		}

		/// <summary>
		/// Any import or export.
		/// </summary>
		public bool IsImportExportExecutable()
		{
			return IsExportExecutable(true) || IsDiagramImportExecutable();
		}
	}
}
