using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Util;

using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	///   Helper class to create a unique copy of a diagram
	/// </summary>
	public class UniqueCopyHelper
	{
		private static UniqueCopyHelper instance;

		/// <summary>
		///   Private Constructor
		/// </summary>
		private UniqueCopyHelper()
		{
		}

		/// <summary>
		///   Returns the singleton instance of this class
		/// </summary>
		/// <returns></returns>
		public static UniqueCopyHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UniqueCopyHelper();
				}
				return instance;
			}
		}

		/// <summary>
		///   Creates a unique copy of a given visible visio document
		/// </summary>
		/// <param name="visibleVisioDocument">Document to copy</param>
		public void CreateUniqueCopyOf(VisibleVisioDocument visibleVisioDocument)
		{
			// checking params
			if (visibleVisioDocument == null)
			{
				return;
			}

			// request saving if document is not saved
			if (!visibleVisioDocument.Document.Saved)
			{
				// show message box
				DialogResult result = MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.interaction.savediagram"),
				                                      CoreResourceHelper.Instance.GetStringValue("pm.interaction.savediagram.title"),
				                                      MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

				// cancel/no aborts the copy
				if (result != DialogResult.Yes)
				{
					return;
				}

				// saving diagram
				try
				{
					visibleVisioDocument.Document.Save();
				}
				catch
				{
					// If Save throws, this falls back to the editor's own save command, which may
					// still leave the document unsaved.
					visibleVisioDocument.Application.DoCmd((short) Microsoft.Office.Interop.Visio.VisUICmds.visCmdFileSave);
				}
			}

			// do nothing if not saved until now
			if (!visibleVisioDocument.Document.Saved)
			{
				// Saving can still fail or be cancelled in the save command, and the copy is built
				// only from the saved file.
				return;
			}

			// create copies of all temp related documents
			SaveTempRelatedDocuments(visibleVisioDocument);

			// create new document based on the saved diagram
			visibleVisioDocument.Application.Documents.Add(visibleVisioDocument.Document.FullName);
		}

		/// <summary>
		///   Request new unique ids for all elements of this diagram
		/// </summary>
		/// <param name="visioDocument"></param>
		public void CreateUniqueIDsForAllElements(VisioDocument visioDocument)
		{
			// checking parameters
			if (visioDocument == null || visioDocument.Diagram == null)
			{
				return;
			}

			// create new id for whole diagram
			visioDocument.Diagram.CreateNewID();

			// map of old to new event link ids
			Hashtable linkIdMap = new Hashtable();

			// iterate over all elements
			foreach (BPMNElement element in visioDocument.Diagram.ElementModel.Elements)
			{
				// Repository-identical elements keep their ids, so their shapes are left
				// untouched.
				if (!element.IsRepositoryIdentical)
				{
					// create new ids
					element.CreateNewID();

					// update shape's data property
					foreach (Microsoft.Office.Interop.Visio.Shape shape in element.Shapes)
					{
						// The shape's data property must carry the new id to stay matched to its
						// element.
						ShapeUpdater.UpdateCustomProperty(shape, "Prop.data", element.GetId());
					}
				}

				// handle event link ids
				if (element is BPMNEvent)
				{
					CreateUniqueLinkIdForEvent((BPMNEvent) element, ref linkIdMap);
				}

				// reset RequestedByNY attribute for unique copy
				SystemDefinedAttribute attrib = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.RequestedByNY);
				if (attrib != null)
				{
					// The copy must not carry over the request marker.
					attrib.Value = string.Empty;
				}
			}
		}

		/// <summary>
		///   Creates copies in temp for all related documents of this diagram
		/// </summary>
		/// <param name="visioDocument"></param>
		private void SaveTempRelatedDocuments(VisioDocument visioDocument)
		{
			// iterate over related documents
			foreach (RelatedDocumentDO relatedDoc in visioDocument.RelatedDocumentHelper.GetAllRelatedDocuments(visioDocument.Diagram))
			{
				// create clone of related document
				RelatedDocumentDO clone = relatedDoc.Clone();
				if (clone.LocalFilename != null)
				{
					clone.GetTemporaryFileFromLocal();
				}
				else
				{
					// Without a local file, the temporary copy comes from the repository document.
					clone.GetTemporaryFileFromRepository(RepositoryDocument.Get(visioDocument.Document));
				}
				RelatedDocumentHelper.AddTempRelatedDocument(clone);
			}
		}

		/// <summary>
		///   Creates new unique link ids for all links starting at this event
		/// </summary>
		/// <param name="bpmnEvent"></param>
		/// <param name="idMap"></param>
		private void CreateUniqueLinkIdForEvent(BPMNEvent bpmnEvent, ref Hashtable idMap)
		{
			// get actual link id
			string id = bpmnEvent.GetLinkID();
			// A null or empty link id means the event is not linked, so it keeps its value and
			// nothing is added to the map.
			if (id == null || string.Empty.Equals(id))
			{
				return;
			}

			string newId = Guid.NewGuid().ToString();

			// check if this id is already remapped
			if (idMap.ContainsKey(id))
			{
				// Every event sharing an old link id gets the same new id, so linked events stay
				// paired with each other in the copy while no longer matching the source diagram.
				newId = (string) idMap[id];
			}
			else
			{
				// The first event seen with a given old id sets the new id that later events with
				// that id will reuse.
				idMap[id] = newId;
			}

			// set new link id
			bpmnEvent.SetLinkID(newId);
		}
	}
}
