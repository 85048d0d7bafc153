/*
 * Holds a document's package: its id, the backsync XML text and change stamps, tied to one owning
 * document through the abstract LnDocument. Save passes the object to DBAccess.Instance.
 * CopyPackageData loads the source package from the current, restore or history store, chosen by
 * the owning document's Location. It builds and saves a package of the target document's location,
 * copies each package-process row of the source document into the target's store, and finally
 * evicts the loaded source from the session.
 */
using System;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// <para>Purpose    : Package class for Document Objects</para>
	/// </summary>
	public abstract class DocumentPackageData : CommonMembers
	{
		/// <summary>
		/// generated unique id
		/// </summary>
		protected int                   id_document_package;
		/// <summary>
		/// package storage for documents
		/// </summary>
		protected string                xml_backsync;
		/// <summary>
		/// last_change
		/// </summary>
		protected DateTime              modified_on;
		/// <summary>
		/// last_change
		/// </summary>
		protected string                modified_by;

		/// <summary>
		/// super object
		/// </summary>
		public abstract DocumentData LnDocument
		{
			get;
			set;
		}

		public virtual int DocumentPackageId
		{
			get
			{
				return id_document_package;
			}
			set
			{
				id_document_package = value;
			}
		}

		public virtual string XmlBacksync
		{
			get
			{
				return xml_backsync;
			}
			set
			{
				xml_backsync = value;
			}
		}

		public override DateTime ModifiedOn
		{
			get
			{
				return modified_on;
			}
			set
			{
				modified_on = value;
			}
		}

		public override string ModifiedBy
		{
			get
			{
				return modified_by;
			}
			set
			{
				modified_by = value;
			}
		}

		/// <summary>
		/// New packages made here are always of the current-location type, with a fresh TDocument
		/// and empty XML from TDocumentPackage's parameterless constructor.
		/// </summary>
		public static DocumentPackageData CreateNewPackageData()
		{
			return new TDocumentPackage();
		}

		public void Save()
		{
			DBAccess.Instance.Save( this );
		}

		public void CopyPackageData( DocumentData targetDocumentData )
		{
			// The source is re-read by DocumentPackageId from the class that matches this
			// package's document location; any location other than Current or Restore falls
			// through to the history class.
			DocumentPackageData sourcePackageData =
				LnDocument.Location == DocumentLocation.Current ?
					(DocumentPackageData) DBAccess.Instance.Get( typeof(TDocumentPackage), DocumentPackageId ) :
				LnDocument.Location == DocumentLocation.Restore ?
					(DocumentPackageData) DBAccess.Instance.Get( typeof(TDocumentPackageRe), DocumentPackageId ) :
					(DocumentPackageData) DBAccess.Instance.Get( typeof(TDocumentPackageHi), DocumentPackageId );
			// A null source XML is stored as an empty string in the copy.
			string xmlBacksync = sourcePackageData.XmlBacksync == null ? string.Empty : sourcePackageData.XmlBacksync;
			// Necessary to save TDocumentPackage first, since the package must be visible for the session used by NHibernate (in the method CopyDocumentProcessData)
			DocumentPackageData targetPackageData;
			if ( targetDocumentData.Location == DocumentLocation.Current )
			{
				targetPackageData = new TDocumentPackage( targetDocumentData, xmlBacksync );
			}
			else if ( targetDocumentData.Location == DocumentLocation.Restore )
			{
				targetPackageData = new TDocumentPackageRe( targetDocumentData, xmlBacksync );
			}
			else
			{
				targetPackageData = new TDocumentPackageHi( targetDocumentData, xmlBacksync );
			}

			targetPackageData.Save();
			CopyPackageProcessData( sourcePackageData, targetDocumentData );
			// Runs only after the copied rows have been saved; evicting detaches the loaded source
			// from the NHibernate session, so it is no longer tracked there.
			DBAccess.Instance.Evict( sourcePackageData );
		}

		private static void CopyPackageProcessData( DocumentPackageData sourcePackageData, DocumentData targetDocumentData )
		{
			// Copy package processes
			PackageProcessData packageProcessData;
			// Each process row of the source document becomes a new object of the target
			// location's type. It points at the target document, gets the three process
			// identifiers copied over and is saved one at a time.
			foreach ( PackageProcessData sourcePackageProcessData in sourcePackageData.LnDocument.PackageProcesses )
			{
				if ( targetDocumentData.Location == DocumentLocation.Current )
				{
					packageProcessData = new TDocumentPackageProcess();
				}
				else if ( targetDocumentData.Location == DocumentLocation.Restore )
				{
					packageProcessData = new TDocumentPackageProcessRe();
				}
				else
				{
					packageProcessData = new TDocumentPackageProcessHi();
				}
				packageProcessData.LnDocument                  = targetDocumentData;
				packageProcessData.ProcessDocumentGuid         = sourcePackageProcessData.ProcessDocumentGuid;
				packageProcessData.ProcessDocumentRevisionString = sourcePackageProcessData.ProcessDocumentRevisionString;
				packageProcessData.ProcessGuid                 = sourcePackageProcessData.ProcessGuid;
				DBAccess.Instance.Save( packageProcessData );
			}
		}
	}
}
