/*
 * Holds one reference record as plain values: its own guid, the guid and revision string of the
 * referenced document, a referenced guid and modification stamps. Subclasses tie the record to a
 * document and an element through the abstract LnDocument and LnElement properties. No property
 * checks its input, so empty or null guids and revisions are kept exactly as given.
 */
using System;

using PelvoLin.ProcessModeler.Common.Logger;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Summary description for DocumentElementRefData.
	/// </summary>
	public abstract class DocumentElementRefData : CommonMembers
	{
		/// <summary>
		/// Protected, so instances exist only through subclasses that implement the two Ln*
		/// references.
		/// </summary>
		protected DocumentElementRefData()
		{
		}

		#region Protected attributes
		protected int id_document_element_ref;
		protected string reference_guid;
		protected string document_guid_referenced;
		protected string referenced_revision;
		protected string referenced_guid;
		protected DateTime modified_on;
		protected string modified_by;
		#endregion

		#region Public properties
		public virtual int DocumentElementReferenceId
		{
			get { return id_document_element_ref; }
			set { id_document_element_ref = value; }
		}

		public virtual string ReferenceGuid
		{
			get { return reference_guid; }
			set { reference_guid = value;}
		}

		public virtual string DocumentGuidReferenced
		{
			get { return document_guid_referenced; }
			set { document_guid_referenced = value;}
		}

		public virtual string ReferencedRevision
		{
			get { return referenced_revision; }
			set { referenced_revision = value;}
		}

		public virtual string ReferencedGuid
		{
			get { return referenced_guid; }
			set { referenced_guid = value;}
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
		

		public abstract DocumentData LnDocument { get; set;}

		public abstract ElementData LnElement { get; set;}
		#endregion
		
	}
}
