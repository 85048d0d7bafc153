// Stands in for Interop.PmDsoFile (the COM interop of the DSOFile component that reads and writes
// the summary properties of Office files): the properties are those of an Office Open XML file's
// package (its core and extended properties), read and written with System.IO.Packaging.
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml;

namespace Interop.PmDsoFile
{
	/// <summary>How a file is opened.</summary>
	public enum dsoFileOpenOptions
	{
		dsoOptionDefault = 0,
		dsoOptionDontAutoCreate = 1,
		dsoOptionUseMBCStringsForNewSets = 2,
		dsoOptionOpenReadOnlyIfNoWriteAccess = 4
	}

	/// <summary>The summary properties of the open file.</summary>
	public class SummaryProperties
	{
		private readonly Package package;
		private readonly bool readOnly;

		internal SummaryProperties(Package package, bool readOnly)
		{
			this.package = package;
			this.readOnly = readOnly;
		}

		public string Title
		{
			get { return package.PackageProperties.Title ?? string.Empty; }
			set { CheckWritable(); package.PackageProperties.Title = value; }
		}

		public string Subject
		{
			get { return package.PackageProperties.Subject ?? string.Empty; }
			set { CheckWritable(); package.PackageProperties.Subject = value; }
		}

		public string Author
		{
			get { return package.PackageProperties.Creator ?? string.Empty; }
			set { CheckWritable(); package.PackageProperties.Creator = value; }
		}

		/// <summary>The company: the Company element of the extended properties (docProps/app.xml).</summary>
		public string Company
		{
			get
			{
				XmlDocument app = ReadExtendedProperties();
				XmlNode company = app == null ? null : app.SelectSingleNode("/*[local-name()='Properties']/*[local-name()='Company']");
				return company == null ? string.Empty : company.InnerText;
			}
			set
			{
				CheckWritable();
				PackagePart part = FindExtendedPropertiesPart();
				XmlDocument app = ReadExtendedProperties();
				if (part == null || app == null)
				{
					throw new InvalidOperationException("The file has no extended properties.");
				}
				XmlNode company = app.SelectSingleNode("/*[local-name()='Properties']/*[local-name()='Company']");
				if (company == null)
				{
					company = app.CreateElement("Company", app.DocumentElement.NamespaceURI);
					app.DocumentElement.AppendChild(company);
				}
				company.InnerText = value;
				using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
				{
					app.Save(stream);
				}
			}
		}

		private void CheckWritable()
		{
			if (readOnly)
			{
				throw new UnauthorizedAccessException("The file is open read-only.");
			}
		}

		private PackagePart FindExtendedPropertiesPart()
		{
			foreach (PackageRelationship relationship in package.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties"))
			{
				Uri uri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), relationship.TargetUri);
				if (package.PartExists(uri))
				{
					return package.GetPart(uri);
				}
			}
			return null;
		}

		private XmlDocument ReadExtendedProperties()
		{
			PackagePart part = FindExtendedPropertiesPart();
			if (part == null)
			{
				return null;
			}
			XmlDocument document = new XmlDocument();
			using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Read))
			{
				document.Load(stream);
			}
			return document;
		}
	}

	/// <summary>A file whose summary properties are read or written between Open and Close.</summary>
	public class OleDocumentPropertiesClass
	{
		private Package package;
		private bool readOnly;

		/// <summary>
		/// Opens the file; with readOnly, or with the option to fall back to read-only where the
		/// file cannot be written, for reading only.
		/// </summary>
		public void Open(string fileName, bool readOnly, dsoFileOpenOptions options)
		{
			bool writable = !readOnly;
			if (writable && (options & dsoFileOpenOptions.dsoOptionOpenReadOnlyIfNoWriteAccess) != 0
				&& (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
			{
				writable = false;
			}
			package = writable
				? Package.Open(fileName, FileMode.Open, FileAccess.ReadWrite)
				: Package.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			this.readOnly = !writable;
		}

		/// <summary>The summary properties of the open file.</summary>
		public SummaryProperties SummaryProperties
		{
			get { return package == null ? null : new SummaryProperties(package, readOnly); }
		}

		/// <summary>Writes the changed properties into the file.</summary>
		public void Save()
		{
			if (readOnly)
			{
				throw new UnauthorizedAccessException("The file is open read-only.");
			}
			package.Flush();
		}

		/// <summary>
		/// Closes the file. A package writes its changes when it closes, so the changes made since
		/// the last Save are written as well, whether saveBeforeClose is set or not.
		/// </summary>
		public void Close(bool saveBeforeClose)
		{
			if (package != null)
			{
				package.Close();
				package = null;
			}
		}
	}
}
