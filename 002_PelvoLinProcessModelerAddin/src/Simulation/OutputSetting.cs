/*
 * Holds the output options of a simulation run (result format, tracing suppression, name
 * qualification, the Excel template choice and the CSV target path) and converts them to and from
 * an "Output" XML element. Make builds an instance from an element, keeping the field defaults for
 * anything it cannot read, and CreateXmlElement writes the same values back. Excel options sit in
 * an "Excel" child and the CSV path in a "Csv" child, so one output element carries the settings
 * for both formats.
 */
using System;
using System.Xml;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class OutputSetting
	{
		public OutputSetting()
		{
		}


		private SimulationOutputFormat outputFormat;
		public SimulationOutputFormat OutputFormat
		{
			get { return outputFormat; }
			set { outputFormat = value; }
		}

		/// <summary>
		/// Both tracing flags start as true, so an instance made from a null element or from an
		/// element without these attributes suppresses both kinds of tracing.
		/// </summary>
		private bool supressActivityTracing = true;
		public bool SupressActivityTracing
		{
			get { return supressActivityTracing; }
			set { supressActivityTracing = value; }
		}

		private bool supressInstanceTracing = true;
		public bool SupressInstanceTracing
		{
			get { return supressInstanceTracing; }
			set { supressInstanceTracing = value; }
		}
		

		private bool openInExcel = true;
		public bool OpenInExcel
		{
			get { return openInExcel; }
			set { openInExcel = value; }
		}


		private bool useDefaultExcelTemplate = true;
		public bool UseDefaultExcelTemplate
		{
			get { return useDefaultExcelTemplate; }
			set { useDefaultExcelTemplate = value; }
		}

		/// <summary>
		/// Empty-string defaults mean CreateXmlElement writes an empty attribute rather than
		/// leaving it out when nothing was set.
		/// </summary>
		private string userDefinedExcelFileName = String.Empty;
		public string UserDefinedExcelFileName
		{
			get { return userDefinedExcelFileName; }
			set { userDefinedExcelFileName = value; }
		}

		private string userDefinedExcelRepositoryGuid = String.Empty;
		public string UserDefinedExcelRepositoryGuid
		{
			get { return userDefinedExcelRepositoryGuid; }
			set { userDefinedExcelRepositoryGuid = value; }
		}

		/// <summary>
		/// Starts as a non-null Revision, but Make sets it to null when the stored attribute is
		/// present and empty, so readers must handle null.
		/// </summary>
		private Revision userDefinedExcelRepositoryRevision = new Revision();
		public Revision UserDefinedExcelRepositoryRevision
		{
			get { return userDefinedExcelRepositoryRevision; }
			set { userDefinedExcelRepositoryRevision = value; }
		}

		private string userDefinedCsvPath = String.Empty;
		public string UserDefinedCsvPath
		{
			get { return userDefinedCsvPath; }
			set { userDefinedCsvPath = value; }
		}


		private bool useFullQualifiedNames;
		public bool UseFullQualifiedNames
		{
			get { return useFullQualifiedNames; }
			set { useFullQualifiedNames = value; }
		}

		private bool isRepositoryTemplate;
		public bool IsRepositoryTemplate
		{
			get { return isRepositoryTemplate; }
			set { isRepositoryTemplate = value; }
		}



		/// <summary>
		/// Only Excel maps to "Excel", and every other value maps to "Csv", so CSV round-trips as
		/// "Csv".
		/// </summary>
		private static string OutputFormatToString(SimulationOutputFormat outputFormat)
		{
			switch(outputFormat)
			{
				case SimulationOutputFormat.Excel:
					return "Excel";
				default:
					return "Csv";
			}
		}

		/// <summary>
		/// The comparison is exact and case-sensitive, so "excel", "Csv" and any unknown text all
		/// give CSV.
		/// </summary>
		private static SimulationOutputFormat StringToOutputFormat(string stringOutputFormat)
		{
			if(stringOutputFormat=="Excel")
				return SimulationOutputFormat.Excel;
			else
				return SimulationOutputFormat.CSV;
		}
		


		
		/// <summary>
		/// A null element yields an instance with all defaults. Each read passes the private field
		/// by ref, so the helper writes straight into the new instance.
		/// </summary>
		public static OutputSetting Make(XmlElement outputElement)	
		{
			OutputSetting res = new OutputSetting();
			if(outputElement != null)
			{
				// Output Settings
				string outputFormat = null;
				// The format changes only when the helper reports a successful read, so a missing
				// Format attribute leaves the field unchanged.
				if (XmlHelper.Instance.ReadStringAttribute(outputElement, "Format", ref outputFormat))
				{
					res.outputFormat = StringToOutputFormat(outputFormat);
				}
				XmlHelper.Instance.ReadBoolAttribute(outputElement, "SupressActivityTracing", ref res.supressActivityTracing);
				XmlHelper.Instance.ReadBoolAttribute(outputElement, "SupressInstanceTracing", ref res.supressInstanceTracing);
				XmlHelper.Instance.ReadBoolAttribute(outputElement, "UseFullQualifiedNames", ref res.useFullQualifiedNames);
      
				// Excel Settings
				XmlElement excelElement = XmlHelper.Instance.GetElementByTagName(outputElement, "Excel");
				// The Excel and Csv children are optional, and a missing child leaves its fields
				// at their defaults.
				if (excelElement != null)
				{
					XmlHelper.Instance.ReadBoolAttribute(excelElement, "OpenInExcel", ref res.openInExcel);
					XmlHelper.Instance.ReadBoolAttribute(excelElement, "DefaultExcelTemplate", ref res.useDefaultExcelTemplate);
					XmlHelper.Instance.ReadStringAttribute(excelElement, "DefinedExcelFileName", ref res.userDefinedExcelFileName);
					XmlHelper.Instance.ReadStringAttribute(excelElement,"DefinedExcelRepositoryGuid",ref res.userDefinedExcelRepositoryGuid);
					string definedExcelRepositoryRevision = String.Empty;
					// Three cases apply: an absent attribute keeps the default new Revision(), an
					// empty one gives null, and any other text is passed to the Revision
					// constructor.
					if(XmlHelper.Instance.ReadStringAttribute(excelElement,"DefinedExcelRepositoryRevision",ref definedExcelRepositoryRevision))
					{
						res.userDefinedExcelRepositoryRevision=definedExcelRepositoryRevision!=String.Empty ? new Revision(definedExcelRepositoryRevision) : null;
					}
					XmlHelper.Instance.ReadBoolAttribute(excelElement,"IsRepositoryTemplate",ref res.isRepositoryTemplate);
				}
				
				// Csv Settings
				XmlElement csvElement = XmlHelper.Instance.GetElementByTagName(outputElement, "Csv");
				if (csvElement != null)
				{
					XmlHelper.Instance.ReadStringAttribute(csvElement, "DefinedCsvPath", ref res.userDefinedCsvPath);
				}
			}
			return res;
		}

		public XmlElement CreateXmlElement(XmlDocument xmlDocument)
		{
			// The returned element is created by the document but not attached to it, so the
			// caller must append it.
			XmlElement outputElement = xmlDocument.CreateElement("Output");
			
			// Output settings
			outputElement.SetAttribute("Format", OutputFormatToString(outputFormat));
			outputElement.SetAttribute("SupressActivityTracing", supressActivityTracing.ToString());
			outputElement.SetAttribute("SupressInstanceTracing", supressInstanceTracing.ToString());
			outputElement.SetAttribute("UseFullQualifiedNames", useFullQualifiedNames.ToString());

			// Excel Settings
			XmlElement excelElement = (XmlElement)outputElement.AppendChild(xmlDocument.CreateElement("Excel"));
			excelElement.SetAttribute("OpenInExcel", openInExcel.ToString());
			excelElement.SetAttribute("DefaultExcelTemplate", useDefaultExcelTemplate.ToString());
			excelElement.SetAttribute("DefinedExcelFileName", userDefinedExcelFileName);
			excelElement.SetAttribute("DefinedExcelRepositoryGuid", userDefinedExcelRepositoryGuid);
			// A null revision is written as an empty string, which Make turns back into null.
			excelElement.SetAttribute("DefinedExcelRepositoryRevision", userDefinedExcelRepositoryRevision==null ? String.Empty : userDefinedExcelRepositoryRevision.ToString());
			excelElement.SetAttribute("IsRepositoryTemplate",isRepositoryTemplate.ToString());

			// Csv Settings
			XmlElement csvElement = (XmlElement)outputElement.AppendChild(xmlDocument.CreateElement("Csv"));
			csvElement.SetAttribute("DefinedCsvPath", userDefinedCsvPath);
			return outputElement;
		}
	}
	
}
