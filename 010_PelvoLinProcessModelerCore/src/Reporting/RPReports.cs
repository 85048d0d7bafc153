using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Reporting
{
	/// <summary>
	/// A set of report definitions by name, kept in a drawing (Base64 of UTF-8 XML) or in a file.
	/// The XML's root is "reports" with the version of the format.
	/// </summary>
	public class RPReports
	{
		public const string Version = "2.0";

		// Definitions in the order they were added; the names are unique.
		private ArrayList reports = new ArrayList();

		/// <summary>
		/// The names of the reports, in their order.
		/// </summary>
		public ICollection GetReportNames
		{
			get
			{
				ArrayList names = new ArrayList();
				foreach (RPReport report in reports)
				{
					names.Add(report.Name);
				}
				return names;
			}
		}

		public bool ReportNameExists(string name)
		{
			return Find(name) != null;
		}

		/// <summary>
		/// The report of the given name (the kept definition, not a copy), null if none has it.
		/// </summary>
		public RPReport GetReport(string name)
		{
			return Find(name);
		}

		/// <summary>
		/// Adds a copy of the report; a report of the same name is replaced.
		/// </summary>
		public void AddReport(RPReport report)
		{
			RPReport existing = Find(report.Name);
			if (existing != null)
			{
				reports[reports.IndexOf(existing)] = report.Clone();
			}
			else
			{
				reports.Add(report.Clone());
			}
		}

		/// <summary>
		/// Replaces the report of the old name by a copy of the given one, in the same place. A
		/// different report that already has the new name is removed.
		/// </summary>
		public void ChangeReport(string oldName, RPReport report)
		{
			RPReport old = Find(oldName);
			if (old == null)
			{
				AddReport(report);
				return;
			}
			RPReport sameName = Find(report.Name);
			if (sameName != null && sameName != old)
			{
				reports.Remove(sameName);
			}
			reports[reports.IndexOf(old)] = report.Clone();
		}

		public void RemoveReport(string name)
		{
			RPReport report = Find(name);
			if (report != null)
			{
				reports.Remove(report);
			}
		}

		private RPReport Find(string name)
		{
			foreach (RPReport report in reports)
			{
				if (report.Name == name)
				{
					return report;
				}
			}
			return null;
		}

		public XmlDocument ToXml()
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
			XmlElement root = document.CreateElement("reports");
			root.SetAttribute("version", Version);
			document.AppendChild(root);
			foreach (RPReport report in reports)
			{
				root.AppendChild(report.ToXml(document));
			}
			return document;
		}

		/// <summary>
		/// Replaces the reports by those of the document; throws if its root is not a reports
		/// element of a known version.
		/// </summary>
		public void LoadFromXml(XmlDocument document)
		{
			XmlElement root = document.DocumentElement;
			if (root == null || root.Name != "reports")
			{
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.reporting.open.reports.error"));
			}
			CheckReportsVersion(root);
			reports.Clear();
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node is XmlElement && node.Name == "report")
				{
					AddReport(RPReport.FromXml((XmlElement) node));
				}
			}
		}

		public string GetXmlBase64Encoded()
		{
			MemoryStream stream = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				ToXml().Save(writer);
			}
			return Convert.ToBase64String(stream.ToArray());
		}

		public void LoadFromXmlBase64Encoded(string base64)
		{
			LoadFromXml(LoadDocument(new UTF8Encoding().GetString(Convert.FromBase64String(base64))));
		}

		public void SaveToFile(string fileName)
		{
			ToXml().Save(fileName);
		}

		public void LoadFromFile(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			using (XmlTextReader reader = new XmlTextReader(fileName))
			{
				reader.XmlResolver = null;
				document.Load(reader);
			}
			LoadFromXml(document);
		}

		private static XmlDocument LoadDocument(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(xml.TrimStart('\uFEFF'));
			return document;
		}

		/// <summary>
		/// Throws an ArgumentException with a message for the user when the reports element
		/// carries no version or a version this format cannot read (another major version).
		/// </summary>
		public static void CheckReportsVersion(XmlElement reportsElement)
		{
			string version = reportsElement == null ? null : reportsElement.GetAttribute("version");
			if (version == null || version.Length == 0 || version.Split('.')[0] != Version.Split('.')[0])
			{
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.reporting.input.version.unknown"));
			}
		}
	}
}
