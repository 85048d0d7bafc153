/*
 * Builds a reference tree rooted at one repository document and, in update mode, updates the
 * referenced documents to their head revisions inside a database global operation. The Type given
 * at construction decides which document data is loaded for a reference (branch head or exact
 * revision) and which repository permission applies. UpdateToHeadRevisions shows a modal progress
 * form with this tree as its job, and RunJob runs DoUpdateToHeadRevisions. That step starts an
 * invisible Visio application and a global operation and passes the work to the root node; on any
 * exception it logs, rolls back, reports and marks the tree unsuccessful.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using Microsoft.Office.Interop.Visio;
using Document=PelvoLin.ProcessModeler.Addin.Repository.Code.Document;
using ResourceHelper=PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    /// <summary>
    /// This class will create a reference tree for repository documents,
    /// which can be used in managing references between documents
    /// </summary>
    public class RepositoryReferenceTree:IProgressJob
    {
        #region Enums

        public enum Type
        {
            ViewActualReferences,
            UpdateToHeadRevision
        }

        #endregion

        private readonly RepositoryBpdReferenceNode rootNode;
        private readonly Type type;
        /// <summary>
        /// One Document instance serves both to load data for references and to open documents from
        /// nodes.
        /// </summary>
        private readonly Document document=new Document();
        /// <summary>
        /// Starts true and is set false only by a failed update, so a tree whose update did nothing
        /// still reports success.
        /// </summary>
        private bool successful=true;

        public RepositoryReferenceTree(DocumentData documentData,Type type)
        {
            // The type must be set before LoadDocumentData runs, because that method reads it.
            this.type=type;

            var repositoryDocumentReference=new RepositoryDocumentReference(documentData.Guid,documentData.Revision);
            LoadDocumentData(repositoryDocumentReference);

            // The root node is created after loading, so its DocumentData is available at once.
            rootNode=new RepositoryBpdReferenceNode(this,repositoryDocumentReference);
        }

        #region Properties

        public Document Document
        {
            get
            {
                return document;
            }
        }

        public RepositoryBpdReferenceNode RootNode
        {
            get
            {
                return rootNode;
            }
        }

        public Type TreeType
        {
            get
            {
                return type;
            }
        }

        public RepositoryFunction PermissionFunction
        {
            get
            {
                // Update mode needs the UpdateToHeadRevision permission, and viewing needs only
                // Open.
                if(type==Type.UpdateToHeadRevision)
                {
                    return RepositoryFunction.UpdateToHeadRevision;
                }
                return RepositoryFunction.Open;
            }
        }

        public void RunJob(AdvancedProgessForm progressForm)
        {
            DoUpdateToHeadRevisions(progressForm);
        }

        public bool ReportsProgress
        {
            get
            {
                return false;
            }
        }

        public bool Successful
        {
            get
            {
                return successful;
            }
        }

        #endregion

        #region Methods

        public void LoadDocumentData(RepositoryDocumentReference repositoryDocumentReference)
        {
            // In update mode the branch head is loaded, so a reference whose revision differs from
            // that head becomes updatable; otherwise the exact referenced revision is loaded.
            if(type==Type.UpdateToHeadRevision)
            {
                repositoryDocumentReference.DocumentData=document.GetBranchHeadDocumentDataByGuidAndRevision(repositoryDocumentReference.Guid,repositoryDocumentReference.Revision);
            }
            else
            {
                repositoryDocumentReference.DocumentData=document.GetDocumentDataByGuidAndRevision(repositoryDocumentReference.Guid,repositoryDocumentReference.Revision);
            }
        }

        public void UpdateToHeadRevisions(IWin32Window owner)
        {
            var progress=new AdvancedProgessForm(this,ResourceHelper.Instance.GetStringValue("pmr.update.references"),string.Empty,VisioApplication.IsVisio2007OrHigher());
            // ShowDialog blocks until the form closes, and the form is disposed after that.
            progress.ShowDialog(owner);
            progress.Dispose();
        }


        private void DoUpdateToHeadRevisions(AdvancedProgessForm progress)
        {
            // In view mode, or when the root reports no outdated references, nothing runs and
            // Successful stays true.
            if(type==Type.UpdateToHeadRevision&&rootNode.ContainsNoneHeadRevisionReferences)
            {
                // The invisible Visio instance is passed to the root node for the document work
                // and is quit in the finally block, even on failure.
                var vApp=new InvisibleApp();
                progress.SetProgress();
                try
                {
                    DBAccess.Instance.BeginGlobalOperation();

                    progress.SetProgress();
                    // A cancel after the global operation has begun is turned into an exception,
                    // so it takes the same rollback path as a failure.
                    if(progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    rootNode.UpdateToHeadRevisions(vApp,progress);
                }
                catch(Exception ex)
                {
                    progress.SetProgress();
                    PMLogger.Instance.Log(ex);
                    successful=false;
                    // The rollback happens here, and CloseGlobalOperation in the finally block
                    // runs on both success and failure.
                    DBAccess.Instance.RollbackActiveGlobalOperation();
                    ExceptionUtil.Instance.ShowException(ex);
                }
                finally
                {
                    vApp.Quit();

                    DBAccess.Instance.CloseGlobalOperation();
                }
            }
        }

        public void OpenDocument(RepositoryReferenceNode repositoryReferenceNode)
        {
            // A node whose data could not be loaded is ignored.
            if(repositoryReferenceNode.DocumentData!=null)
            {
                document.OpenDocument(repositoryReferenceNode.DocumentData,true);
            }
        }

        #endregion
    }
}
