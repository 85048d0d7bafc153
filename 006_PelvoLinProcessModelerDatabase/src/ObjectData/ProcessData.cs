/*
 * Wraps a process element's ElementData and derives the display name, process and pool GUIDs, and
 * the owning document from it. The pool, which is the root element, is fetched lazily through
 * ElementQuery.GetRootElementData and cached. UpdateRevision reloads the process element against a
 * given document and clears that cache so the pool is fetched again. Two instances are equal when
 * both the process GUID and the document match, and the hash code combines the same two values.
 */
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Queries;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
    public class ProcessData
    {
        private ElementData processElementData;
        private ElementData poolElementData;
        
        public ProcessData(ElementData processElementData)
        {
            this.processElementData = processElementData;
        }
        
        public virtual string Name
        {
            get
            {
                // Uses the first non-empty name among process, pool and localized "unnamed". For
                // example, a process name "" with pool name "Sales" gives "Sales". Reaching the
                // pool check can trigger the root-element query.
                if (processElementData.Name != null && processElementData.Name.Length > 0)
                    return processElementData.Name;

                if (PoolElementData.Name != null && PoolElementData.Name.Length > 0)
                    return PoolElementData.Name;

                return CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed");
            }
        }

        public virtual string ProcessGuid
        {
            get { return processElementData.Guid; }
        }

        public virtual string PoolGuid
        {
            get { return PoolElementData.Guid; }
        }

        public virtual DocumentData DocumentData
        {
            get { return processElementData.DocumentData; }
        }

        public virtual void UpdateRevision(DocumentData documentData)
        {
            // A null document leaves both the element and the cached pool unchanged.
            if (documentData == null)
                return;

            // replace element data with up-to-date revision
            processElementData = new ElementQuery().GetElementData(documentData, processElementData.Guid);
            // The cached pool belonged to the old element, so it is cleared and fetched again on
            // next use.
            poolElementData = null;
        }

        private ElementData PoolElementData
        {
            get
            {
                if (poolElementData == null)
                {
                    // The query runs only while the cache is null, so repeated reads reuse one
                    // result until UpdateRevision clears it.
                    poolElementData = new ElementQuery().GetRootElementData(processElementData);
                }
                return poolElementData;
            }
        }
        
        public override bool Equals(object obj)
        {
            if (obj is ProcessData)
            {
                ProcessData p2 = (ProcessData)obj;
                // Compares the GUID strings by value and the documents through DocumentData's own
                // Equals.
                return this.ProcessGuid.Equals(p2.ProcessGuid) && this.DocumentData.Equals(p2.DocumentData);
            }
            return false;
        }
        
        /// <summary>
        /// Combines the hashes of guid and document, so equal instances hash alike
        /// in hash tables.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Null parts count as 0, and unchecked lets the product wrap instead of throwing.
                // For example, a GUID hash of 2 and a document hash of 5 give 2*31+5 = 67.
                int hash = ProcessGuid == null ? 0 : ProcessGuid.GetHashCode();
                return hash * 31 + (DocumentData == null ? 0 : DocumentData.GetHashCode());
            }
        }
    }
}
