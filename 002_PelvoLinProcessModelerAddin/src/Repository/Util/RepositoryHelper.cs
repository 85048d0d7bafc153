using System;
using System.Windows.Forms;
using System.Globalization;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Common.Localization;
using static PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Common.Logger;

using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Repository.Code;


namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    public class RepositoryHelper
    {
        private const string CONFIRM_OVERWRITE_REVISION = "pm.confirm.overwrite.revision";

        private VisioDocument visioDocument;

        public RepositoryHelper( VisioDocument visioDocument )
        {
            this.visioDocument = visioDocument;
        }

        /// <summary>
        /// Check if the current document contains another element with the same ID from the repository. 
        /// If such elements already exist with another revision, show a message box to let user confirm whether he wants to 
        /// set the repository. 
        /// If user selects "OK", the element to be linked will be set to identical with the element from the repository.
        /// There may be several these kind of pmshape, all of them will be identical with the target. 
        /// If user selects "Cancel", nothing happen and return this method.
        /// </summary>
        /// <param name="pmShape"></param>
        /// <param name="selectedElement"></param>
        /// <param name="captionText"></param>
        public DialogResult SetRespositoryIdentical(PMShape pmShape, BPMNElement selectedElement, String captionText)
        {
            if (selectedElement == null)
            {
                return DialogResult.None;
            }

            BPMNElement targetElement = selectedElement;
            string targetElementId=targetElement.GetId();

            //Check if the document contains a BPMnElement with the same ID from repository. 
            //If duplication found, show a warning dialog, 
            //If so, set these pmshape identical with it.
            BPMNElement elementInCurrentDocument = visioDocument.ElementModel.GetElementById(targetElementId);
            // The revision comparison runs only when the document already holds an element with
            // this ID that has a Revision attribute; in every other case the element is loaded
            // fresh from the repository.
            if (elementInCurrentDocument != null && elementInCurrentDocument.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Revision) != null)
            {
                // get the revisions
                string revisionFromElementInCurrentDocument =
                    elementInCurrentDocument.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Revision).Value.ToString();
                // The target is taken to carry a Revision attribute; if it has none, Value is read
                // on null and a NullReferenceException follows.
                string revisionFromTargetElement =
                   targetElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Revision).Value.ToString();


                // Same revision as in the document: the element already there is reused and no
                // repository load or dialog is needed.
                if (revisionFromTargetElement == revisionFromElementInCurrentDocument)//dasselbe Model schon vorhanden
                {
                    targetElement = elementInCurrentDocument;
                }
                else//andere Revision wird geladen
                {
                    // A stored revision value is split on ';' and only the second part is shown to
                    // the user, so a value with no ';' throws an IndexOutOfRangeException here.
                    string revisionFromElementInCurrentDocumentString = new Revision(revisionFromElementInCurrentDocument.Split(';')[1]).DisplayRevision;
                    string revisionFromTargetElementString = new Revision(revisionFromTargetElement.Split(';')[1]).DisplayRevision;


                    //all affected shapes?
                    bool allAffectedShapesSelected = false;
                    // No confirmation is asked when the shape being linked already belongs to the
                    // element in the document; the dialog appears only when other shapes would be
                    // switched to the other revision.
                    foreach (PMShape shape in elementInCurrentDocument.PMShapes)
                    {
                        if (pmShape.Equals(shape))
                        {
                            allAffectedShapesSelected = true;
                            break;
                        }
                    }

                    // The || stops early, so the message box is shown only when the shape was not
                    // found among the element's shapes.
                    if (   allAffectedShapesSelected||
                            ( 
                                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue(CONFIRM_OVERWRITE_REVISION).Replace("{0}", revisionFromElementInCurrentDocumentString).Replace("{1}", revisionFromTargetElementString),
                                 captionText, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK
                            )
                        
                        )
                    {
                        LoadIdenticalFromRepository(ref targetElement);

                        // Linking each shape to the loaded element removes it from the old
                        // element's PMShapes, so index 0 moves on to the next shape each time; if
                        // a call left the shape in the list, this loop would never end.
                        while (elementInCurrentDocument.PMShapes.Count > 0)
                        {
                            visioDocument.ObjectModelUpdater.IsIdenticalWith(elementInCurrentDocument.PMShapes[0], targetElement);
                        }
                        // Every shape of the replaced element is linked here; the given shape is
                        // linked as well when it was not among them.
                        if (!allAffectedShapesSelected)
                        {
                            visioDocument.ObjectModelUpdater.IsIdenticalWith(pmShape, targetElement);
                        }
                        return DialogResult.OK;
                    }
                    else
                    {
                        // Cancel leaves every shape unchanged and returns None, the same result as
                        // a null selection.
                        return DialogResult.None;
                    }
                }
            }
            else
            {
                LoadIdenticalFromRepository(ref targetElement);
            }

            //Set the selected pmshape with the element from repository
            visioDocument.ObjectModelUpdater.IsIdenticalWith(pmShape, targetElement);            
            return DialogResult.OK;
        }
        


        /// <summary>
        /// This overload has an empty body and does nothing.
        /// </summary>
        public void SetRespositoryIdentical( BPMNElement selectedElement )
        {
        }
        /// <summary>
        /// Update the element in the current document, set all attributes according to the element form Repository
        /// For intern use only
        /// </summary>
        /// <param name="element">Element is to be modified, indeed a new element will be created from repository, the id being the same</param>
        public void LoadIdenticalFromRepository(ref BPMNElement element)
        {
            // Errors are logged and shown but not rethrown, so the caller carries on with whatever
            // element state the failure left.
            try
            {
                // The element passed by ref may be replaced with a new instance with the same ID;
                // callers must keep using the returned reference.
                Repository.Code.Element repositoryService = new Code.Element();
                repositoryService.GetElementAttributesForIdentical(ref element);
                this.visioDocument.RelatedDocumentHelper.LoadRelatedDocumentFromRepository(element);
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog( typeof(RepositoryHelper), e.Message );
                PMLogger.Instance.DebugLog( e );

                ExceptionUtil.Instance.ShowException(e);
            }
        }


        public static void SaveBackToRepository( Visio.Document doc )
        {
            try
            {
                RepositoryDocument fileInformation = RepositoryDocument.Get( doc );

                // Check if it is a repository documen

                if (fileInformation != null && fileInformation.FolderDocumentData != null)
                {
                    // A null visible document counts as not locked for export, and is passed to
                    // SaveForm as a null VisioDocument.
                    VisibleVisioDocument visibleDocument = VisibleVisioDocument.GetInstance( doc, false );

                    // Check rights
                            
                    MainMenuAccessPermission documentAccessPermission = new MainMenuAccessPermission(
                        fileInformation, visibleDocument != null && visibleDocument.ExportImplementationLocked, true );

                    if (documentAccessPermission.HasPermission( RepositoryFunction.Save ))
                    {
                        // no need for saving if the file was not changed

                        if (new Document().GetDocumentBinaryContentChecksum( fileInformation.DocumentData )
                            != RelatedDocumentHelper.GetSHA1CheckSum( doc.FullName ))
                        {
                            // Question if Save back to repository is wanted

                            if (MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.question.savetorepository"),
                                    CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question)== DialogResult.Yes)
                            {
                                SaveForm saveForm = new SaveForm( fileInformation, (VisioDocument) visibleDocument,
                                    true );

                                // With AlwaysCreateNewRevision set, the save form saves a new
                                // revision directly and never appears.
                                if (Configuration.AlwaysCreateNewRevision)
                                {
                                    saveForm.SaveToNewRevisionWithoutShowingDialog();
                                }
                                else
                                {
                                    saveForm.ShowDialog();
                                }
                            }
                        }
                    }
                }
            }
            catch( Exception e )
            {
                PMLogger.Instance.ErrorLog( e.Message );
                PMLogger.Instance.DebugLog( e );

                ExceptionUtil.Instance.ShowException( e );
            }
        }

        public static void AddVsdFileExtensionIfNotVisioFormat(ref string filename)
        {
            // The check ignores case, so "Plan.VSD" keeps its name, while a name ending in any
            // other extension, such as "plan.vsdx", becomes "plan.vsdx.vsd".
            if (!filename.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith(".vsd") && !filename.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith(".vdx") &&
                !filename.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith(".vst") && !filename.ToLower(CultureInfo.CreateSpecificCulture("en")).EndsWith(".vtx"))
            {
                filename = filename + ".vsd";
            }
        }
    }
}
