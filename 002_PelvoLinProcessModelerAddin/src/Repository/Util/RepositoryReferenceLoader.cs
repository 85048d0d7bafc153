/*
 * Pulls elements that a package's diagrams reference from repository documents into the local
 * pools so they can be exported together. ImportReferences is the entry point: it walks each
 * diagram's repository references, resolving each document reference to a diagram through a cache
 * kept on this instance, and then merges in the content of stored documents that contain the same
 * pool. The repositoryReferences list works as a queue: the task, subprocess and collection
 * importers append newly found references to it while the index loop over it is still running, so
 * chains of references are followed to their end. AddRepositoryElement adds elements to a pool's
 * element model and skips any whose id is already there.
 */
using System;
using PelvoLin.ProcessModeler.Database; 
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using System.Collections;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>Export the reference singularities of a repository.</summary>
	/// <remarks>Use this with the interchange class IReferenceLoader.</remarks>
	public class RepositoryReferenceLoader : IReferenceLoader
	{
		#region Fiels

		/// <summary>
		/// Database document used to look up the document data and binary XML for each document
		/// reference.
		/// </summary>
		Document document = new Document();

		ImplementationManager implementationManager;

		/// <summary>
		/// Cache from document reference string to the diagram built from it; a reference whose
		/// document data is not found is not cached, so it is looked up again on each request.
		/// </summary>
		Hashtable repositoryDiagrams = new Hashtable();

		/// <summary>
		/// Work list for the diagram being processed, reassigned by ImportReferences(BPMNDiagram)
		/// and appended to by the import methods while that loop runs over it.
		/// </summary>
		ArrayList repositoryReferences;

		#endregion

		#region Init

        /// <summary>Imports all dependend repository elements of the given diagram.</summary>
		public void ImportReferences(ImplementationManager implementationManager)
		{
			// Kept in a field because GetRepositoryDiagram filters external implementations by its
			// technology and the diagram importers read its package.
			this.implementationManager = implementationManager;
			if (implementationManager == null || implementationManager.ImplementationPackage == null)
                return;
			// Implementations are collected only when a document is first loaded into the cache,
			// so a document cached by an earlier call on this instance adds none after this clear.
			implementationManager.ExternalImplementations.Clear();
			foreach (BPMNDiagram diagram in implementationManager.ImplementationPackage.Diagrams)
            {
                ImportReferences(diagram);
            }
			// Runs after every diagram has been processed; documents loaded for references stay in
			// the cache and are reused here.
			foreach (BPMNPool pool in implementationManager.ImplementationPackage.GetPools(implementationManager.IncludeEmptyPools))
			{
				ImportIdenticals(pool);
			}
		}

		/// <summary>
		/// Returns the cached diagram for a document reference, loading it on first use. On load it
		/// also adds to ExternalImplementations each implementation of the document that matches
		/// the manager's technology and has content. It returns null when no document data is
		/// found, or when loading fails before the diagram is cached, because the Hashtable indexer
		/// yields null for a missing key.
		/// </summary>
		private BPMNDiagram GetRepositoryDiagram(string documentReference)
		{
			if (!repositoryDiagrams.Contains(documentReference))
			{
				try
				{
					DocumentData documentData = RepositoryElementReference.GetDocumentData(document, documentReference);
					if (documentData != null)
					{
						DocumentBinaryXmlData docData = document.GetDocumentBinaryXmlData(documentData);
						repositoryDiagrams.Add(documentReference, docData.CreateDiagram());
						// get external implementations
						DiagramImplementations contentCollection = DiagramImplementations.MakeFromXml(docData.XmlBacksyncNode);
						if (contentCollection != null)
							foreach (Implementation content in contentCollection.Implementations)
								if (content.Technologie == implementationManager.ImplementationTechnologie && content.HasImplementationContent)
									implementationManager.ExternalImplementations.Add(content);
					}
					else
						return null;
				}
				catch (Exception e) { PMLogger.Instance.DebugLog(e); }
			}

			return (BPMNDiagram) repositoryDiagrams[documentReference];
		}

        /// <summary>Imports the repository references of the given diagram.</summary>
		/// <param name="diagram">Specifies the diagram.</param>
		private void ImportReferences(BPMNDiagram diagram)
		{
			if (diagram == null)
				return;

			// Reassigning the field makes this list the shared queue that ImportTask,
			// ImportReferedTask and ImportGraphicalElementsCollection append to.
			repositoryReferences = implementationManager.ImplementationPackage.GetRepositoryReferences(diagram);
			// Count is read on every pass because the list grows during the loop: a list that
			// starts with 2 references and gains 1 queued task runs 3 passes. A foreach would
			// throw once the list is modified.
			for (int i = 0; i < repositoryReferences.Count; i++)
			{
				// Stays empty for entries that are neither tasks nor subprocesses, and such
				// entries are not imported below.
				string documentReference = string.Empty;	
				// A task names its document in the DocumentReference attribute of the task it
				// refers to, and a subprocess names it in its own DiagramRef attribute.
				if (repositoryReferences[i] is BPMNTask)
					documentReference = ((BPMNTask)repositoryReferences[i]).GetTaskRef().GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.DocumentReference).Value.ToString();
				else if (repositoryReferences[i] is BPMNSubProcess)
					documentReference = ((BPMNSubProcess)repositoryReferences[i]).GetAttributeByName("DiagramRef").GetStringAttributeValue();

				BPMNDiagram repositoryDiagram = GetRepositoryDiagram(documentReference);
				if (repositoryDiagram != null)
				{					
					if (repositoryReferences[i] is BPMNTask)
						ImportTask((BPMNTask)repositoryReferences[i], repositoryDiagram.ElementModel);						
					else if (repositoryReferences[i] is BPMNSubProcess)
						ImportSubProcess((BPMNSubProcess)repositoryReferences[i], repositoryDiagram.ElementModel);										
				}
			}
		}

		/// <summary>
		/// Finds the referenced task in the repository model by the id of the current task
		/// reference. If it is new to the pool, it becomes the reference, is placed in the
		/// containing subprocess or else in the pool's process, and its own reference is followed.
		/// Otherwise the reference is pointed at the copy already in the local model, so one id
		/// maps to one element.
		/// </summary>
		private void ImportTask(BPMNTask refTask, BPMNElementModel repositoryElementModel)
		{
			BPMNTask repositoryTask = (BPMNTask) repositoryElementModel.GetElementById(refTask.GetTaskRef().GetId());
			if (repositoryTask != null)
			{
				bool added = AddRepositoryElement(repositoryTask, refTask.GetPool());
				if (added)
				{
					refTask.SetTaskRef(repositoryTask);

					if (refTask.GetContainingSubProcess() != null)
						refTask.GetContainingSubProcess().AddGraphicalElement(repositoryTask);
					else
						refTask.GetPool().GetProcess().AddGraphicalElement(repositoryTask);
				}
				else
				{
					refTask.SetTaskRef((BPMNTask) refTask.ElementModel.GetElementById(repositoryTask.GetId()));
				}

				if (added)
					ImportReferedTask(repositoryTask);
			}
		}


		/// <summary>
		/// Follows a task's own reference. A repository reference is queued for the running loop in
		/// ImportReferences, which loads its document; a local reference is resolved at once in the
		/// task's own element model.
		/// </summary>
		private void ImportReferedTask(BPMNTask refTask)
		{
			if (refTask.HasRepositoryTaskRef())
				repositoryReferences.Add(refTask);
			else if (refTask.HasTaskRef())
				ImportTask(refTask, refTask.ElementModel);
		}

		/// <summary>
		/// The reference can point to a subprocess or to a whole process in the repository diagram.
		/// A subprocess has its inner elements imported and is then added or matched like a task. A
		/// process is not copied: it gets a DocumentReference attribute holding the repository
		/// diagram reference and becomes the process reference.
		/// </summary>
		private void ImportSubProcess(BPMNSubProcess refSubProcess, BPMNElementModel repositoryElementModel)
		{
			BPMNElement repositoryElement = repositoryElementModel.GetElementById(refSubProcess.GetSubProcessRef().GetId());
			if (repositoryElement is BPMNSubProcess)
			{
				BPMNSubProcess repositorySubProcess = (BPMNSubProcess) repositoryElement;

				// Inner elements are imported first, so they reach the pool's model even when the
				// subprocess itself is already there.
				ImportGraphicalElementsCollection(repositorySubProcess, refSubProcess.GetPool());

				if (AddRepositoryElement(repositorySubProcess, refSubProcess.GetPool()))
				{
					refSubProcess.SetSubProcessRef(repositorySubProcess);

					if (refSubProcess.GetContainingSubProcess() != null)
						refSubProcess.GetContainingSubProcess().AddGraphicalElement(repositorySubProcess);
					else
						refSubProcess.GetPool().GetProcess().AddGraphicalElement(repositorySubProcess);
				}
				else
				{
					refSubProcess.SetSubProcessRef((BPMNSubProcess) refSubProcess.ElementModel.GetElementById(repositorySubProcess.GetId()));
				}
			}
			else if (repositoryElement is BPMNProcess)
			{
				// The attribute is created when missing so that the value can be set on the next
				// line.
				if (repositoryElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.DocumentReference) == null)
					repositoryElement.AddSystemDefinedAttribute(new SystemDefinedAttribute(SystemDefinedAttribute.AttributeType.DocumentReference));
				repositoryElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.DocumentReference).Value = repositoryElementModel.Diagram.GetRepositoryDiagramRef();					
				refSubProcess.SetProcessRef((BPMNProcess) repositoryElement);
			}
		}
		
		/// <summary>
		/// Finds documents that contain the same pool and merges their pool content into this pool;
		/// nothing happens when the pool is null or the database server is unavailable.
		/// </summary>
		private void ImportIdenticals(BPMNPool originalPool)
		{
			if (originalPool == null)
				return;

			// only connect if server is online
			if ( !PelvoLin.ProcessModeler.Database.DBAccess.CheckServerAvailability() )
				return;

			ArrayList documentReferences = new ArrayList();

			// TwinIds holds a document guid and a revision separated by ';', as the split below
			// reads it. That value is itself the first document to load, followed by documents
			// that reference the pool in that revision, except the pool's own diagram.
			SystemDefinedAttribute attTwinIds = originalPool.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TwinIds);
			if (attTwinIds != null && attTwinIds.Value != null && attTwinIds.Value.ToString() != string.Empty)
			{
				documentReferences.Add(attTwinIds.Value.ToString());

				string[] twinIds = attTwinIds.Value.ToString().Split(';');

				foreach (ReferencingElement referencingElement in new Element().GetReferencingElements(twinIds[0], new Revision(twinIds[1]), originalPool.GetId()))
					if (referencingElement.DocumentGuid != originalPool.ElementModel.Diagram.GetId())
						documentReferences.Add(referencingElement.DocumentGuid + ';' + referencingElement.DocumentRevision);
			}
			else
			{
				// Without twin ids, every document that references the pool is used, in the same
				// guid;revision form that GetRepositoryDiagram takes.
				foreach (ReferencingElement referencingElement in new Element().GetReferencingElements(originalPool))
					documentReferences.Add(referencingElement.DocumentGuid + ';' + referencingElement.DocumentRevision);
			}

			foreach (string documentReference in documentReferences)
			{
				BPMNDiagram repositoryDiagram = GetRepositoryDiagram(documentReference);
				if (repositoryDiagram != null)
				{
					// The twin pool is found by the original pool's id.
					BPMNElement element = repositoryDiagram.ElementModel.GetElementById(originalPool.GetId());
					if (element is BPMNPool)
						ImportIdentical(originalPool, (BPMNPool) element);				
				}
			}
		}

		/// <summary>
		/// Imports the twin process's nested content into the original pool's model, then adds the
		/// twin's top-level graphical elements to the original process.
		/// </summary>
		private void ImportIdentical(BPMNPool originalPool, BPMNPool identicalPool)
		{
			ImportGraphicalElementsCollection(identicalPool.GetProcess(), originalPool);
			foreach (BPMNElement element in identicalPool.GetProcess().GetGraphicalElements())
				originalPool.GetProcess().AddGraphicalElement(element);
		}

		/// <summary>
		/// Imports every graphical element of a collection into the pool, depth first: a
		/// subprocess's referenced subprocess and its own children are imported before the
		/// subprocess itself is added. Subprocesses that refer to a repository process are queued
		/// for ImportReferences, and each task newly added has its reference followed.
		/// </summary>
		private void ImportGraphicalElementsCollection(IBPMNGraphicalElementsCollection graphicalElementsCollection, BPMNPool pool)
		{			
			foreach (BPMNElement graphicalElement in graphicalElementsCollection.GetGraphicalElements())
			{
				// import all referenced subprocesses
				if (graphicalElement is BPMNSubProcess)
				{
					if (((BPMNSubProcess) graphicalElement).HasRepositoryProcessRef())
					{
						repositoryReferences.Add(graphicalElement);
					}
					else if (((BPMNSubProcess) graphicalElement).HasSubProcessRef())
					{
						if (((BPMNSubProcess) graphicalElement).GetSubProcessRef() is BPMNSubProcess)
							ImportGraphicalElementsCollection((BPMNSubProcess) ((BPMNSubProcess) graphicalElement).GetSubProcessRef(), pool);
					}

					ImportGraphicalElementsCollection((BPMNSubProcess) graphicalElement, pool);
				}

				// add the element
				if (AddRepositoryElement(graphicalElement, pool))
					if (graphicalElement is BPMNTask)
						ImportReferedTask((BPMNTask) graphicalElement);
			}
		}

		/// <summary>Adds the given repository element to the given pool.</summary>
		/// <returns>
		/// Returns true if the repository element was successfully added
		/// and false if the repository element was already in the process.
		/// </returns>
		private bool AddRepositoryElement(BPMNElement repositoryElement, BPMNPool pool)
		{
			// An element whose id is already in the pool's model is left out and false is
			// returned, which callers use to link to the existing copy instead.
			if (pool.ElementModel.GetElementById(repositoryElement.GetId()) == null)
			{
				if (repositoryElement is BPMNFlowObject)
					((BPMNFlowObject) repositoryElement).SetExportPool(pool);

				// Records the diagram the element came from, read from its own model before it is
				// added to the pool's model.
				repositoryElement.ExportDiagramRef = repositoryElement.ElementModel.Diagram;
				pool.ElementModel.AddElement(repositoryElement);
				return true;
			}
			else
				return false;
		}
		#endregion
}
}
