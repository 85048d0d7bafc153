/*
 * Holds one persisted element with its guid, name, type, referencability flag and modification
 * stamps. Three child collections (element attributes, root attributes and document element
 * references) are read through DBAccess.Instance.Initialize, which gets this element and the
 * matching backing list. The element carries two document links: a plain DocumentData field set by
 * a constructor, and an abstract LnDocument that each subclass maps to its own document type. Name
 * normalizes empty input to null, so a stored name is either null or non-empty.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Description of ElementData.
	/// </summary>
	public abstract class ElementData: CommonMembers
	{
		#region Public constructors
		public ElementData()
		{
			// The parameterless constructor creates all three backing lists before any collection
			// property hands them to Initialize.
			lazyRootElementList = new ArrayList();
			lazyElementReferenceList = new ArrayList();
            lazyElementRefList = new ArrayList();
		}

        public ElementData(DocumentData documentData)
        {
            this.documentData = documentData;
        }
		#endregion

		#region Private class members
		private int id_element;
		protected string guid;
		protected string name;
		protected string type;
		protected int is_referencable;
		private IList lazyRootElementList;
		private IList lazyElementReferenceList;
        private IList lazyElementRefList;
        private DocumentData documentData;

		private DateTime modifiedOn; 
		private string modifiedBy;
		#endregion

		#region Public properties
        /// <summary>
        /// Separate from LnDocument; setting one does not change the other.
        /// </summary>
        public virtual DocumentData DocumentData
        {
            get { return documentData; }
            set { documentData = value; }
        }

        public abstract DocumentData LnDocument { get; set; }

        public virtual int ElementId
		{
			get { return id_element; }
			set { id_element = value; }
		}

		public virtual string Guid
		{
			get { return guid; }
			set { guid = value; }
		}
		
		public virtual string Name
		{
			get { return name; }
			set 
            {
                // Null and "" both end up as null, e.g. Name = "" then Name returns null.
                if (value != null && value != String.Empty)
                {
				    name = value;
                }
                else
                {
                    name = null;
                }
			}
		}

		public virtual int IsReferencable
		{
			get { return is_referencable; }
			set { is_referencable = value; }
		}

		public virtual string Type
		{
			get { return type; }
			set { type = value; }
		}
		
		public override DateTime ModifiedOn
		{
			get { return modifiedOn; }
			set { modifiedOn = value; }
		} 

		public override string ModifiedBy
		{
			get { return modifiedBy; }
			set { modifiedBy = value; }
		}


		public IList ElementAttributes
		{
			// ElementAttributes is backed by lazyElementReferenceList, not a list named for
			// attributes.
			get { return DBAccess.Instance.Initialize(this, lazyElementReferenceList); }
		}

		public IList RootAttributes
		{
			// RootAttributes is backed by lazyRootElementList.
			get { return DBAccess.Instance.Initialize(this,lazyRootElementList); }
		}

        //The list for linking elements inside the document with elements outside of the document
        public IList DocumentElementReferences
        {
            get { return DBAccess.Instance.Initialize(this, lazyElementRefList); }
        }
		#endregion Public properties

		#region Protected properties
		/// <summary>
		/// These accessors expose the same fields the public collections read, so a list assigned
		/// here is the one later passed to Initialize.
		/// </summary>
		protected virtual IList LazyElementReferenceList 
		{ 
			get { return lazyElementReferenceList; }
			set { lazyElementReferenceList = value; }
		}

		protected virtual IList LazyRootElementList 
		{ 
			get { return lazyRootElementList; }
			set { lazyRootElementList = value; }
		}

        protected virtual IList LazyElementRefList
        {
            get { return lazyElementRefList; }
            set { lazyElementRefList = value; }
        }
        #endregion
	}
}
