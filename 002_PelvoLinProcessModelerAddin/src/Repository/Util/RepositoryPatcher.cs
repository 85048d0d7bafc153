/*
 * Applies one-time data patches to the repository database. Patch reads the repository version,
 * trims it and hands it to each patch in array order. A patch runs only when its target version
 * matches and no registry value under Repository\Patches holds its id. A successful patch writes
 * its description into that value so later calls skip it, while a failed one logs an error and
 * stays eligible next time. The patches update or delete rows in the TDocument, TDocumentRe and
 * TDocumentHi tables and their element and element-reference counterparts.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util {
    public class RepositoryPatcher
    {
        private RepositoryPatcher() { }
        
        /// <summary>
        /// Creates the single instance on first access and returns that same object on every later
        /// access.
        /// </summary>
        public static RepositoryPatcher Instance{
            get{
                if(instance==null){
                    instance = new RepositoryPatcher();
                }
                return instance;
            }
        }
        
        private static RepositoryPatcher instance;
        /// <summary>
        /// Patches run in this array order, and all three target repository version 2.2.803.
        /// </summary>
        private RepositoryPatch [] repositoryPatches=new RepositoryPatch[] {
            new RepositoryPatch_803_001(),
            new RepositoryPatch_803_002(),
            new RepositoryPatch_803_003()
        };
        
        public void Patch(){
            AccessQuery query=new AccessQuery();
            // Trimming strips padding so the value can exactly equal a patch's version string such
            // as "2.2.803".
            string repVersion=((string)query.GetRepositoryVersion()).Trim();
            foreach(RepositoryPatch patch in repositoryPatches){
                patch.Patch(query,repVersion);
            }
        }
        #region RepositoryPatch
        private abstract class RepositoryPatch{
            private string id;
            private string description;
            private string repositoryVersion;
            /// <summary>
            /// Each patch's id is appended to this path, giving a value such as
            /// Repository\Patches\803.001.
            /// </summary>
            private const string REGISTRY_REPOSITORY_PATCHES ="Repository\\Patches";
            
            /// <summary>
            /// Subclasses return true on success, and only then does the public overload record the
            /// patch as applied.
            /// </summary>
            protected abstract bool Patch(AccessQuery query);
            public RepositoryPatch(string id,string description,string repositoryVersion){
                this.id=id;
                this.description = description;
                this.repositoryVersion=repositoryVersion;
            }
            
            public void Patch(AccessQuery query,string repositoryVersion){
                // Example: with repository version "2.2.803" and no value at
                // Repository\Patches\803.001, patch 803.001 runs. Once that value is written,
                // every later call skips it.
                if(this.repositoryVersion==repositoryVersion && RegistryHelper.GetValueData(REGISTRY_REPOSITORY_PATCHES+"\\"+id)==null){
                    if(Patch(query)){
                        RegistryHelper.SetValue(REGISTRY_REPOSITORY_PATCHES+"\\"+id,description);
                        PMLogger.Instance.InfoLog("Patch "+id+ " has been applied to the repository");
                    }
                    else{
                        PMLogger.Instance.ErrorLog("Applying Patch "+id+" failed");
                    }
                }
            }
        }
        #endregion
        
        #region RepositoryPatch_803_001
        private class RepositoryPatch_803_001 : RepositoryPatch{
            
            public RepositoryPatch_803_001():base("803.001","Updates all revision with 1 into 00001","2.2.803"){
                
            }
            
            protected override bool Patch(AccessQuery query){
                try{
                    
                    // Only the exact text '1' matches, so values such as '01' are left unchanged.
                    // Rerunning finds no '1' rows left, so repeating the patch changes nothing.
                    string sql = "update "+TDocument.TableName+" set revision = '00001' where revision = '1'";
                    DBAccess.Instance.ExecuteSimpleQuery(sql);

                    sql = "update "+TDocumentRe.TableName +" set revision = '00001' where revision = '1'";
                    DBAccess.Instance.ExecuteSimpleQuery(sql);
                    
                    sql = "update "+TDocumentHi.TableName +" set revision = '00001' where revision = '1'";
                    DBAccess.Instance.ExecuteSimpleQuery(sql);

                    return true;
                }catch{
                    return false;
                }
            }
        }
        #endregion
        #region RepositoryPatch_803_002
        private class RepositoryPatch_803_002 : RepositoryPatch{
            public RepositoryPatch_803_002():base("803.002","Updates the is_referencable flag of all Processes to true","2.2.803"){
                
            }
            
            protected override bool Patch(AccessQuery query){
                try{
                    // The same update runs on all three element tables, and repeating it leaves
                    // rows already set to 1 unchanged.
                    string sql = "update "+TElement.TableName +" set is_referencable = 1 where type = 'Process'";
                    DBAccess.Instance.ExecuteSimpleQuery(sql);

                    sql = "update "+TElementRe.TableName +" set is_referencable = 1 where type = 'Process'";
                    DBAccess.Instance.ExecuteSimpleQuery(sql);
                    
                    sql = "update "+TElementHi.TableName +" set is_referencable = 1 where type = 'Process'";
                    DBAccess.Instance.ExecuteSimpleQuery(sql);                    

                    return true;
                }catch{
                    return false;
                }
            }
        }
        #endregion
        #region RepositoryPatch_803_003
        private class RepositoryPatch_803_003 : RepositoryPatch{
            
            /// <summary>
            /// Holds the first row seen of each group of equal rows for the table being processed.
            /// </summary>
            private ArrayList unique;
            /// <summary>
            /// Holds the DocumentElementReferenceId of every later row in a group, which the second
            /// pass deletes.
            /// </summary>
            private ArrayList abandoned;
            public RepositoryPatch_803_003():base("803.003","Removes double document_element_ref entries","2.2.803"){
                unique=new ArrayList();
                abandoned=new ArrayList();
            }
            
            
            
            protected override bool Patch(AccessQuery query){
                try{
                    // Each query selects every row of its entity type, with the type's name placed
                    // after "from".
                    string hibernateQuery = "from "+typeof(TDocumentElementRef);
                    string hibernateQueryRe = "from "+typeof(TDocumentElementRefRe);
                    string hibernateQueryHi = "from "+typeof(TDocumentElementRefHi);
                    
                    // Each table is cleaned in its own global operation, so if a later table
                    // throws, deletions already closed for earlier tables are not rolled back by
                    // this method.
                    DeleteDoubleEntries(DBAccess.Instance.ExecuteHibernateQuery(hibernateQuery));
                    DeleteDoubleEntries(DBAccess.Instance.ExecuteHibernateQuery(hibernateQueryRe));
                    DeleteDoubleEntries(DBAccess.Instance.ExecuteHibernateQuery(hibernateQueryHi));

                    return true;
                }catch{
                    return false;
                }
            }
            
            /// <summary>
            /// LnDocument and LnElement are compared as object references, so rows match only when
            /// they hold the same instances. The four guid and revision fields are compared with
            /// ==.
            /// </summary>
            private bool AreEqual(object obj1, object obj2){
                PelvoLin.ProcessModeler.Database.ObjectData.DocumentElementRefData d1 = (PelvoLin.ProcessModeler.Database.ObjectData.DocumentElementRefData)obj1;
                PelvoLin.ProcessModeler.Database.ObjectData.DocumentElementRefData d2 = (PelvoLin.ProcessModeler.Database.ObjectData.DocumentElementRefData)obj2;
                if((object)d2.LnDocument==(object)d1.LnDocument && (object)d2.LnElement == (object)d1.LnElement && d2.ReferencedGuid==d1.ReferencedGuid && d2.ReferencedRevision==d1.ReferencedRevision && d2.ReferenceGuid==d1.ReferenceGuid && d2.DocumentGuidReferenced==d1.DocumentGuidReferenced){
                    return true;
                }
                return false;
            }
            
            /// <summary>
            /// This is a linear scan over unique, so the first pass takes time quadratic in the
            /// number of rows.
            /// </summary>
            private bool ContainsObject(object obj){
                foreach(object o in unique){
                    if(AreEqual(obj,o)){
                        return true;
                    }
                }
                return false;
            }
            
            
            /// <summary>
            /// The first pass keeps the first entry of each equal group in query order and records
            /// the ids of later entries. The second pass deletes those entries. Both passes run
            /// inside one global operation, and any exception rolls it back and is rethrown.
            /// </summary>
            private void DeleteDoubleEntries(IList references){
                // Both lists are cleared because the same patch object processes all three tables
                // in turn.
                unique.Clear();
                abandoned.Clear();
                try{
                    DBAccess.Instance.BeginGlobalOperation();
                    foreach(object obj in references){
                        if(!ContainsObject(obj)){
                            unique.Add(obj);
                        }else{
                            // Example: for rows A, B and C where B equals A, unique ends as [A, C]
                            // and abandoned as [B's id].
                            abandoned.Add(((DocumentElementRefData)obj).DocumentElementReferenceId);
                        }
                    }
                    
                    foreach(object obj in references){
                        DocumentElementRefData data = (DocumentElementRefData)obj;
                        // Rows are selected for deletion by id, not by object, in a separate pass
                        // after all duplicates are known.
                        if(abandoned.Contains(data.DocumentElementReferenceId)){
                            DBAccess.Instance.Delete(data);
                        }
                    }
                    // The operation is closed only after both passes finish without an exception.
                    DBAccess.Instance.CloseGlobalOperation();
                }catch{
                    // Rolling back and rethrowing makes the caller's catch return false, so the
                    // patch is not marked as applied.
                    DBAccess.Instance.RollbackActiveGlobalOperation();
                    throw;
                }
            }
            
        }
        #endregion
    }
}
