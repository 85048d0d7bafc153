/*
 * A mutable record for one element search hit. It holds the matched element's name, type and GUID,
 * and the BPD document that contains it: GUID, name, revision, version, file name, author and last
 * change. It also holds the containing folder, the grants string and whether the element is
 * referenced. It has only get/set properties and no logic, so whoever builds a result fills the
 * fields one at a time. Until they are set, strings and the revision are null, FolderId is -1 and
 * IsReferenced is false.
 */
using System;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
    /// <summary>
    /// Description of ElementSearchResult.
    /// </summary>
    public class ElementSearchResult
    {
        private string   elementName = null;
        private string   elementType = null;
        private string   elementGuid = null;

        private string   bpdGuid = null;
        private string   bpdName = null;
        private Revision bpdRevision = null;
        private string   bpdVersion = null;
        private string   bpdFilename = null;
        private string   bpdAuthor = null;
        /// <summary>
        /// DateTime is a value type, so it is never null. If it is never set it holds
        /// DateTime.MinValue.
        /// </summary>
        private DateTime bpdModifiedOn;
        private string   bpdModifiedBy = null;

        /// <summary>
        /// Starts at -1 so an unset folder can be told apart from a folder id that was assigned.
        /// </summary>
        private int       folderId = -1;
        private string    folderFullName = null;
        /// <summary>
        /// Kept as free text and not checked against the access codes in Constants.
        /// </summary>
        private string    grants = null;
        
        private bool      isReferenced = false;

        public string ElementName
        {
            get { return elementName; }
            set { elementName = value; }
        }

        public string ElementType
        {
            get { return elementType; }
            set { elementType = value; }
        }

        public string ElementGuid
        {
            get { return elementGuid; }
            set { elementGuid = value; }
        }

        public string BpdGuid
        {
            get { return bpdGuid; }
            set { bpdGuid = value; }
        }

        public string BpdName
        {
            get { return bpdName; }
            set { bpdName = value; }
        }

        public Revision BpdRevision
        {
            get { return bpdRevision; }
            set { bpdRevision = value; }
        }

        public string BpdVersion
        {
            get { return bpdVersion; }
            set { bpdVersion = value; }
        }

        public string BpdFilename
        {
            get { return bpdFilename; }
            set { bpdFilename = value; }
        }

        public string BpdAuthor
        {
            get { return bpdAuthor; }
            set { bpdAuthor = value; }
        }

        public DateTime BpdModifiedOn
        {
            get { return bpdModifiedOn; }
            set { bpdModifiedOn = value; }
        }

        public string BpdModifiedBy
        {
            get { return bpdModifiedBy; }
            set { bpdModifiedBy = value; }
        }

        public int FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }

        public string FolderFullName
        {
            get { return folderFullName; }
            set { folderFullName = value; }
        }

        public string Grants
        {
            get { return grants; }
            set { grants = value; }
        }
        
        public bool IsReferenced
        {
            get { return isReferenced; }
            set { isReferenced = value; }
        }

        /// <summary>
        /// Every value is set through the property setters after construction.
        /// </summary>
        public ElementSearchResult() {}
    }
}
