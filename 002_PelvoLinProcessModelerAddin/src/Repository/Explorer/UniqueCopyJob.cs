/*
 * Copies the given explorer items into the target folder as unique copies, and runs as the job of
 * an AdvancedProgessForm. RunJob opens one global database operation and starts one invisible
 * Visio instance, then handles each item. A folder item first has its folder structure copied, and
 * then each document in it is copied into the new folder chosen for it. A document item has its
 * head document copied directly. Any failure or cancel rolls the whole operation back, and
 * Successful reports the outcome once the dialog has closed.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Implements an <see cref="IProgressJob"/> which copies objects to another folder.
	/// </summary>
	public class UniqueCopyJob : IProgressJob
	{
		private readonly TransportTargetFolder targetFolder;
		private readonly ArrayList items;
		/// <summary>
		/// Starts true and turns false when an item fails CanCopy, is skipped as its own ancestor,
		/// or the catch rolls back.
		/// </summary>
		private bool successful = true;

		public UniqueCopyJob(TransportTargetFolder targetFolder, ArrayList items)
		{
			this.targetFolder = targetFolder;
			this.items = items;
		}

		public void RunJob(AdvancedProgessForm progress)
		{
			InvisibleAppClass visioApplication = null;
			try
			{
				progress.SetProgress();

				// Opened before any copy so the catch can undo every copy made so far; the finally
				// always closes it.
				DBAccess.Instance.BeginGlobalOperation();
				string progressText = CoreResourceHelper.Instance.GetStringValue("pmr.createuniquecopy");
				progress.SetInfo(string.Empty);

				if (progress.UserCanceled)
				{
					// A cancel is raised as an exception, so it takes the same rollback path as a
					// real error.
					throw new Exception(progress.CancelText);
				}

				// A single hidden Visio instance serves every document copy and is quit in
				// finally, even after an error.
				visioApplication = new InvisibleAppClass();
				progress.SetProgress();

				foreach (ExplorerTransportItem item in this.items)
				{
					if (progress.UserCanceled)
					{
						throw new Exception(progress.CancelText);
					}

					if (item.CanCopy(this.targetFolder))
					{
						progress.SetProgress();

						// int.MaxValue as DocumentId marks a folder item; any other value names
						// one document.
						if (item.DocumentId == int.MaxValue)
						{
							// A folder cannot be copied into its own subtree.
							if (item.FolderId != this.targetFolder.FolderId && this.targetFolder.HasAncestor(item.FolderId))
							{
								this.successful = false;
								continue;
							}

							// CopyFolderAndGetDocuments fills this with each source DocumentData
							// as key and, as value, the id of the copied folder that document must
							// go into.
							Hashtable documents = new Hashtable();
							FolderData folderData = FolderData.GetFolder(item.FolderId);
							progress.SetInfo(progressText.Replace("{0}", folderData.FullName));
							(new Folder()).CopyFolderAndGetDocuments(folderData, this.targetFolder.FolderId, ref documents);
							progress.SetProgress();

							foreach (DictionaryEntry document in documents)
							{
								if (progress.UserCanceled)
								{
									throw new Exception(progress.CancelText);
								}

								DocumentData sourceDocumentData = (DocumentData) document.Key;
								int targetFolderId = (int) document.Value;
								progress.SetInfo(progressText.Replace("{0}", sourceDocumentData.Filename));
								(new Folder()).UniqueCopyDocument(visioApplication, item.FolderId, sourceDocumentData, targetFolderId);
								progress.SetProgress();
							}
						}
						else
						{
							if (progress.UserCanceled)
							{
								throw new Exception(progress.CancelText);
							}

							DocumentData doc = (new Code.Document()).GetHeadDocumentData(item.DocumentId);
							progress.SetInfo(progressText.Replace("{0}", doc.Filename));
							(new Folder()).UniqueCopyDocument(visioApplication, item.FolderId, doc, this.targetFolder.FolderId);
							progress.SetProgress();
						}
					}
					else
					{
						this.successful = false;
					}
				}
			}
			catch (Exception exception)
			{
				PMLogger.Instance.Log(exception);
				DBAccess.Instance.RollbackActiveGlobalOperation();
				progress.ShowException(CoreResourceHelper.Instance.GetStringValue("pm.error"), exception);
				this.successful = false;
			}
			finally
			{
				if (visioApplication != null)
				{
					visioApplication.Quit();
				}

				DBAccess.Instance.CloseGlobalOperation();
			}
		}

		public bool ReportsProgress
		{
			get { return false; }
		}

		public bool Successful
		{
			get { return this.successful; }
		}

	}

}
