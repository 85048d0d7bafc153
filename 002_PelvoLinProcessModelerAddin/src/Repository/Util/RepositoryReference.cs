/*
 * Finds the references that a BPMN object in a Visio document holds to repository documents, and
 * can rewrite those references to a chosen newer revision. RepositoryReference.Make inspects one
 * object and returns an ArrayList of reference objects: a sub-process diagram link, a task link,
 * an identical-element link, and one entry for each related-document attribute that resolves. Each
 * constructor records display text, images and the resolved DocumentData. It also sets NewRevision
 * from a head-revision lookup. A caller may change NewRevision and then call Store, which writes
 * the revision into the object's attribute and refreshes dependent names or related-document
 * records. Element links are stored as "guid;revision" strings split on ';', while
 * related-document values are parsed by RelatedDocumentHelper.
 */
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using static PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute;
using static PelvoLin.ProcessModeler.Core.ObjectModel.UserDefinedAttribute;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using System;
using System.Collections;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util {
	/// <summary>
	/// Common base for all reference kinds; its fields are read-only after construction except
	/// NewRevision, which Store implementations read back through UpdateReference.
	/// </summary>
	public abstract class RepositoryReference {
		#region variables
		
		private string referencing;
		
		/// <summary>
		/// Empty for element references; for related-document references it holds the attribute's
		/// qualified name, built with SEPARATOR.
		/// </summary>
		private string attribute;
		
		private Image referencingImage;
		
		private string refersTo;
		
		private DocumentData documentData;
		
		private Image referencedImage;
		
		/// <summary>
		/// Starts as the headRevision passed by the subclass constructor, which may be null when
		/// the element reference did not resolve.
		/// </summary>
		private Revision newRevision;
		
		private RelatedDocumentHelper relatedDocumentHelper;
		
		#endregion variables
		
		#region abstract
		
		/// <summary>
		/// Writes NewRevision into the owning BPMN object or attribute and refreshes whatever
		/// depends on that revision.
		/// </summary>
		public abstract void Store(VisioDocument visioDocument);
		#endregion abstract
		
		protected RepositoryReference(
				string referencing,
				string attribute,
				Image referencingImage,
				string refersTo, 
				DocumentData documentData,
				Image referencedImage,
				Revision headRevision,
				RelatedDocumentHelper relatedDocumentHelper)
			{
			this.referencing = referencing;
			this.attribute = attribute;
			this.referencingImage = referencingImage;
			this.refersTo = refersTo;
			this.documentData = documentData;
			this.referencedImage = referencedImage;
			this.newRevision = headRevision;
			this.relatedDocumentHelper = relatedDocumentHelper;
		}

		/// <summary>
		/// Does not throw: any exception is logged and shown, and the entries added before the
		/// failure are still returned.
		/// </summary>
		public static ArrayList Make(BPMNObject bpmnObject, 
		                             BPMNElementImageList bpmnImageList,
		                             VisioDocument visioDocument) {
			ArrayList list = new ArrayList();
			try {
				Document document = new Document();
					                    
				// One image of the referencing object is shared by every entry built for it.
				Image referencingImage = bpmnImageList.ImageList.Images[bpmnImageList.GetImageIndex(bpmnObject, visioDocument)];
				
				
				if (bpmnObject is BPMNSubProcess) {
					if (((BPMNSubProcess)bpmnObject).HasRepositoryProcessRef()) {
						BPMNAttribute bpmnAttribute = bpmnObject.GetAttributeByName("DiagramRef");
						// A sub-process entry needs a non-empty DiagramRef, but it is added even
						// when GetDocumentData returns null for an unresolved or malformed value.
						if (bpmnAttribute != null && bpmnAttribute.GetStringAttributeValue().Length > 0) {
							DocumentData documentData = RepositoryElementReference.GetDocumentData(document, bpmnAttribute.GetStringAttributeValue());
							
							list.Add(
									new RepositorySubProcessReference(
											(BPMNSubProcess)bpmnObject, 
											documentData, 
											referencingImage,
											bpmnImageList.ImageList.Images[bpmnImageList.GetImageIndex(((BPMNSubProcess)bpmnObject).GetSubProcessRef())],
											visioDocument.RelatedDocumentHelper));
						}
					}
				} else if (bpmnObject is BPMNTask && ((BPMNTask)bpmnObject).HasRepositoryTaskRef()) {
					
					// The sub-process and task branches exclude each other; the task link value
					// goes through ToString without an emptiness check.
					DocumentData documentData = RepositoryElementReference.GetDocumentData(
					document, bpmnObject.GetSystemDefinedAttributeByType(AttributeType.TASK_LINK).Value.ToString());
					list.Add(
							new RepositoryTaskReference(
									(BPMNTask)bpmnObject, 
									documentData, 
									referencingImage,
									visioDocument.RelatedDocumentHelper));
				} 
				
				// Checked independently of the branches above, so one object can yield both a
				// sub-process or task entry and an identical-element entry.
				SystemDefinedAttribute repositoryReferenceAttribute = bpmnObject.GetSystemDefinedAttributeByType(AttributeType.REPOSITORY_REFERENCE);
				if (repositoryReferenceAttribute != null) {
					DocumentData documentData = RepositoryElementReference.GetDocumentData(
							document, bpmnObject.GetSystemDefinedAttributeByType(AttributeType.REPOSITORY_REFERENCE).Value.ToString());
					list.Add(
							new RepositoryIdenticalReference(
									bpmnObject, 
									documentData, 
									referencingImage,
									visioDocument.RelatedDocumentHelper));
				} 
				
				// Related-document entries are collected only for objects that are not repository
				// elements themselves.
				if (!bpmnObject.IsRepositoryElement) {

					foreach(DictionaryEntry entry in RelatedDocumentHelper.GetAllRelatedDocumentAttributes(bpmnObject)) {
						// Non-string values are skipped, and unresolved documents are dropped
						// here, unlike the element references above.
						if (entry.Value is string) {
							DocumentData documentData = RepositoryRelDocReference.GetDocumentData(document, (string)entry.Value);
							if (documentData != null) { 
								Image image = RepositoryImageList.Instance.GetDocumentImage(documentData, false, false, false);
								// The key's type picks the subclass; keys of any other type add
								// nothing.
								if (entry.Key is BPMNAttribute) {
									list.Add(
											new RepositoryRelDocBpmnReference(
													(BPMNAttribute)entry.Key, 
													referencingImage,
		                                            documentData, 
		                                            image, 
		                                            visioDocument.RelatedDocumentHelper));
								} else if (entry.Key is UserDefinedAttribute) {
									list.Add(
											new RepositoryRelDocUdaReference(
													(UserDefinedAttribute)entry.Key, 
													referencingImage,
		                                            documentData, 
		                                            image, 
		                                            visioDocument.RelatedDocumentHelper));
								}
							}
						}
					}
				}
			} catch (Exception e) {
				// Only the message goes to the error log, while the full exception goes to the
				// debug log before it is shown to the user.
				PMLogger.Instance.ErrorLog(typeof(RepositoryReference), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
			return list;
		}
		
		public string Referencing {
			get { return referencing; }
		}
		
		public string Attribute {
			get { return attribute; }
		}
		
		public Image ReferencingImage { 
			get { return referencingImage; } 
		}
		
		public string RefersTo {
			get { return refersTo; }
		}
		
		public DocumentData DocumentData {
			get { return documentData; }
		}
		
		/// <summary>
		/// Null when the reference did not resolve to document data.
		/// </summary>
		public string ReferencedDocumentGuid {
			get { 
				if (documentData == null) {
					return null;
				}
				return documentData.Guid;
			}
		}
		
		public Image ReferencedImage {
			get { return referencedImage; }
		}
		
		/// <summary>
		/// Set this before Store to choose the revision that gets written.
		/// </summary>
		public Revision NewRevision {
			get { return newRevision; }
			set { this.newRevision = value; }
		}
		
		protected RelatedDocumentHelper RelatedDocumentHelper {
			get { return relatedDocumentHelper; }
		}
		
		/// <summary>
		/// Uses the same precedence as Make, but the identical-element case is reached only when
		/// neither link applies. Example: "abc;3" splits into two parts and gives new
		/// Revision("3"); a value with no ';' or with two of them gives null.
		/// </summary>
		public static Revision GetReferenceRevision(BPMNElement bpmnElement) {	 
			string val = null;
			if (bpmnElement is BPMNSubProcess && ((BPMNSubProcess)bpmnElement).HasRepositoryProcessRef()) {
				val = ((BPMNObject)bpmnElement).GetAttributeByName("DiagramRef").GetStringAttributeValue();
			} else if (bpmnElement is BPMNTask && ((BPMNTask)bpmnElement).HasRepositoryTaskRef()) {
				val = ((BPMNObject)bpmnElement).GetSystemDefinedAttributeByType(AttributeType.TASK_LINK).ValueAsString;
			} else if (bpmnElement.IsRepositoryIdentical) {
				val = ((BPMNObject)bpmnElement).GetSystemDefinedAttributeByType(AttributeType.REPOSITORY_REFERENCE).ValueAsString;
			}
			if (val != null) {
				string[] values = val.Split( new char[] {';'});
				if (values.Length == 2) {
					return new Revision(values[1]);
				}
			} 
			return null;	
		}	
		
		/// <summary>
		/// Empty string when GetReferenceRevision finds no parsable revision.
		/// </summary>
		public static string GetReferenceRevisionAsDisplayString(BPMNElement bpmnElement) {
			Revision revision = GetReferenceRevision(bpmnElement);
			if (revision != null) {
				return revision.DisplayRevision;
			}
			return string.Empty;
		} 
	}
	
	/// <summary>
	/// Base for links to a single repository element; Attribute is always empty, and NewRevision
	/// comes from the element's head revision.
	/// </summary>
	public abstract class RepositoryElementReference : RepositoryReference {
		#region variables

		private string elementGuid = string.Empty;
		#endregion variables
				
		public RepositoryElementReference(
				string referencing,
				Image referencingImage,
				string refersTo, 
				string elementGuid,
				DocumentData documentData,
				Image referencedImage,
				RelatedDocumentHelper relatedDocumentHelper)
			:base(referencing, string.Empty, referencingImage, 
					refersTo, documentData, referencedImage, 
					GetHeadRevision(elementGuid, documentData),
					relatedDocumentHelper) {
			// Assigned after the base constructor has already used elementGuid for the
			// head-revision lookup.
			this.elementGuid = elementGuid;
		}
			
		public string ElementGuid {
			get { return elementGuid; }
		}
		
		/// <summary>
		/// Returns null when the document is unresolved. If the lookup fails, it logs the error and
		/// falls back to a clone of the document's own revision, so the reference starts at its
		/// current revision.
		/// </summary>
		protected static Revision GetHeadRevision(string elementGuid, DocumentData documentData) {
			if (documentData == null || documentData.LnDocument == null) {
				return null;
			}
			try {
				Document document = new Document();
				DocumentData element = document.GetElementHeadRevision(elementGuid, documentData.LnDocument.DocumentId);
				return element.Revision;
			}catch (Exception e) {
				PMLogger.Instance.Log(e);
				return (Revision)documentData.Revision.Clone();
			}
		}
		
		/// <summary>
		/// Expects exactly two ';'-separated parts, guid then revision; it returns null for null
		/// input, any other part count, or a document that is not found.
		/// </summary>
		public static DocumentData GetDocumentData(Document document, string reference) {
			if (reference != null) {
				string[] values = reference.Split(new char[] {';'});
				if (values.Length == 2) {
					DocumentData refDocumentData = document.GetDocumentData(values[0], new Revision(values[1]), false);
					if (refDocumentData != null) {
						return refDocumentData;
					} 
				}
			}
			return null;
		}
		
		/// <summary>
		/// Keeps the guid part and replaces the revision with NewRevision.ToString(), so "abc;3"
		/// becomes "abc;" followed by the new revision. Strings in any other format come back
		/// unchanged, and NewRevision must be non-null for well-formed ones.
		/// </summary>
		protected string UpdateReference(string reference) {
			if (reference != null) {
				string[] values = reference.Split(new char[] {';'});
				if (values.Length == 2) {
					return String.Concat(values[0],';', NewRevision.ToString());
				}
			}
			return reference;
		}
	}
		
	
	/// <summary>
	/// Groups the sub-process and task links, which both point at a referenced BPMN element.
	/// </summary>
	public abstract class RepositoryBpmnReference : RepositoryElementReference {
		
		
		public RepositoryBpmnReference(
				string referencing,
				Image referencingImage,
				string refersTo, 
				string elementGuid,
				DocumentData documentData,
				Image referencedImage,
				RelatedDocumentHelper relatedDocumentHelper)
			:base(referencing, referencingImage, refersTo, 
					elementGuid, documentData, referencedImage,
					relatedDocumentHelper) {
		}
	}
	
	/// <summary>
	/// RefersTo and the element GUID are taken from the referenced sub-process, not from the
	/// referencing shape.
	/// </summary>
	public class RepositorySubProcessReference : RepositoryBpmnReference {
		
		private BPMNSubProcess bpmnSubProcess;

		public RepositorySubProcessReference(
				BPMNSubProcess bpmnSubProcess,
				DocumentData documentData,
				Image referencingImage,
				Image referencedImage,
				RelatedDocumentHelper relatedDocumentHelper)
			:base(bpmnSubProcess.DisplayText, referencingImage, bpmnSubProcess.GetSubProcessRef().DisplayText, 
					bpmnSubProcess.GetSubProcessRef().GetId(), documentData, referencedImage, relatedDocumentHelper) {
			this.bpmnSubProcess = bpmnSubProcess;
		}
		
		/// <summary>
		/// After DiagramRef is rewritten, it is split again to read the stored revision, so it must
		/// hold the "guid;revision" form. The element name at that revision is then copied into the
		/// referenced sub-process's Name attribute.
		/// </summary>
		public override void Store(VisioDocument visioDocument) {
			BPMNAttribute attribute = bpmnSubProcess.GetAttributeByName("DiagramRef");
			attribute.SetStringAttributeValue(UpdateReference(attribute.GetStringAttributeValue()));
			string[] values = attribute.GetStringAttributeValue().ToString().Split(new char[] {';'});
			Element elementUtil = new Element();
			string name = elementUtil.GetElementName(bpmnSubProcess.GetSubProcessRef().GetId(), new Revision(values[1]));
			BPMNAttribute nameAttributes = bpmnSubProcess.GetSubProcessRef().GetAttributeByName("Name");
			if (nameAttributes != null) {
				nameAttributes.SetStringAttributeValue(name);
			}			
		}
	}
	
	/// <summary>
	/// The same image is passed as both the referencing and the referenced image.
	/// </summary>
	public class RepositoryTaskReference : RepositoryBpmnReference {
		
		private BPMNTask bpmnTask;

		public RepositoryTaskReference(
				BPMNTask bpmnTask,
				DocumentData documentData,
				Image image,
				RelatedDocumentHelper relatedDocumentHelper)
			:base(bpmnTask.DisplayText, image, bpmnTask.GetTaskRef().DisplayText, 
					bpmnTask.GetTaskRef().GetId(), documentData, image, relatedDocumentHelper) {
			this.bpmnTask = bpmnTask;
		}
		
		/// <summary>
		/// As for sub-processes, but the fetched name is also written to the task's
		/// IDENTICAL_ELEMENT attribute before the referenced task's Name.
		/// </summary>
		public override void Store(VisioDocument visioDocument) {
			SystemDefinedAttribute attribute = ((BPMNObject)bpmnTask).GetSystemDefinedAttributeByType(AttributeType.TASK_LINK);
			attribute.Value = UpdateReference(attribute.Value.ToString());
			string[] values = attribute.Value.ToString().Split(new char[] {';'});
			Element elementUtil = new Element();
			string name = elementUtil.GetElementName(bpmnTask.GetTaskRef().GetId(), new Revision(values[1]));
			((BPMNObject)bpmnTask).GetSystemDefinedAttributeByType(AttributeType.IDENTICAL_ELEMENT).Value = name;
			BPMNAttribute nameAttribute = bpmnTask.GetTaskRef().GetAttributeByName("Name");
			if (nameAttribute != null) {
				nameAttribute.SetStringAttributeValue(name);
			}			
		}
	}
	
	/// <summary>
	/// Points at the repository copy of the object itself, so referencing and refersTo share its
	/// display text and its own id serves as the element GUID.
	/// </summary>
	public class RepositoryIdenticalReference : RepositoryElementReference {
		
		private BPMNObject bpmnObject;

		public RepositoryIdenticalReference(
				BPMNObject bpmnObject,
				DocumentData documentData,
				Image image,
				RelatedDocumentHelper relatedDocumentHelper)
			:base(bpmnObject.DisplayText, image, bpmnObject.DisplayText, 
					bpmnObject.GetId(), documentData, image, relatedDocumentHelper) {
			this.bpmnObject = bpmnObject;
		}
		
		/// <summary>
		/// Updates the reference, then reloads the element from the repository through a ref
		/// parameter, so element may end up as a different object from bpmnObject.
		/// </summary>
		public override void Store(VisioDocument visioDocument) {
			SystemDefinedAttribute attribute = bpmnObject.GetSystemDefinedAttributeByType(AttributeType.REPOSITORY_REFERENCE);
			attribute.Value = UpdateReference(attribute.Value.ToString());
			BPMNElement element = (BPMNElement)bpmnObject;
			RepositoryHelper repositoryHelper = new RepositoryHelper(visioDocument);
			repositoryHelper.LoadIdenticalFromRepository(ref element);
			// Always passes shape index 0, so the loop ends only when each IsIdenticalWith call
			// shrinks the original object's PMShapes until it is empty.
			while (((BPMNElement)bpmnObject).PMShapes.Count > 0) {	
				visioDocument.ObjectModelUpdater.IsIdenticalWith(((BPMNElement)bpmnObject).PMShapes[0], element);
			}
		}
	}
	
	/// <summary>
	/// Base for links from attributes to related repository documents; refersTo is the document's
	/// file name, so documentData must be non-null, which Make ensures by skipping unresolved
	/// entries.
	/// </summary>
	public abstract class RepositoryRelDocReference : RepositoryReference {
		
		protected const char SEPARATOR = '.';

		public RepositoryRelDocReference(
				string referencing,
				string attribute,
				Image referencingImage,
				DocumentData documentData,
				Image referencedImage,
				RelatedDocumentHelper relatedDocumentHelper)
			:base(referencing, attribute, referencingImage, 
					documentData.Filename, documentData, referencedImage,
					GetHeadRevision(documentData), relatedDocumentHelper) {
		}
		
		/// <summary>
		/// Looks up the head revision by the document's LnDocument id; on failure it logs without
		/// showing an error and falls back to a clone of the current revision.
		/// </summary>
		private static Revision GetHeadRevision(DocumentData documentData) {
			try {
				Document document = new Document();
				return document.GetHeadRevision(documentData.LnDocument.DocumentId);
			}catch (Exception e) {
				PMLogger.Instance.ErrorLog(typeof(RepositoryRelDocReference), e.Message);
				PMLogger.Instance.DebugLog(e);
				return (Revision)documentData.Revision.Clone();
			}
		}
		
		/// <summary>
		/// Unlike the element version, guid and revision parsing is done by RelatedDocumentHelper;
		/// null input or a missing document gives null.
		/// </summary>
		public static DocumentData GetDocumentData(Document document, string reference) {
			if (reference != null) {
				DocumentData refDocumentData = document.GetDocumentData(
						RelatedDocumentHelper.GetGUIDFromAttributeValue(reference), 
						RelatedDocumentHelper.GetRevisionFromAttributeValue(reference),
						false);
				if (refDocumentData != null) {
					return refDocumentData;
				} 
			}
			return null;
		}
		
		/// <summary>
		/// Fetches the repository data for NewRevision into a temporary file through a
		/// RelatedDocumentDO keyed by the current guid and revision. Only if that succeeds does it
		/// return a value built from the original guid and NewRevision. On failure it logs and
		/// shows the error and returns the original reference unchanged.
		/// </summary>
		protected string UpdateReference(string reference) {
			if (DocumentData != null && reference != null) {
				string guid = RelatedDocumentHelper.GetGUIDFromAttributeValue(reference);
				
				RelatedDocumentDO relatedDocument = new RelatedDocumentDO();
				relatedDocument.GUID = DocumentData.Guid;
				relatedDocument.Revision = DocumentData.Revision;
				
				try {
					relatedDocument.GetTemporaryFileFromRepository(
						new Document().GetDocumentData(DocumentData.Guid, NewRevision, false));
					return RelatedDocumentHelper.GetAttributeValueFromGUID(guid, NewRevision);
				} catch(Exception e) {
					PMLogger.Instance.Log(e);
					ExceptionUtil.Instance.ShowException(e);
				}
			}
			return reference;
		}
	}
	
	public class RepositoryRelDocBpmnReference : RepositoryRelDocReference {
		
		private BPMNAttribute attribute;
		
		public RepositoryRelDocBpmnReference(
				BPMNAttribute attribute,
				Image referencingImage,
				DocumentData documentData,
				Image referencedImage,
				RelatedDocumentHelper relatedDocumentHelper)
		:base(attribute.OwnerBPMNObject.DisplayText, attribute.GetFullQualifiedName(SEPARATOR, false),
		      referencingImage, documentData, referencedImage, relatedDocumentHelper) {
			this.attribute = attribute;
		}
		
		/// <summary>
		/// The attribute is parsed again after the update, so the helper's related-document record
		/// gets whichever revision was actually stored, new or unchanged.
		/// </summary>
		public override void Store(VisioDocument visioDocument) {
			attribute.SetStringAttributeValue(UpdateReference(attribute.GetStringAttributeValue()));
			RelatedDocumentDO relatedDocument = visioDocument.RelatedDocumentHelper.GetRelatedDocument(
					RelatedDocumentHelper.GetGUIDFromAttributeValue(attribute.GetStringAttributeValue()));
			if (relatedDocument != null) {
				relatedDocument.Revision = RelatedDocumentHelper.GetRevisionFromAttributeValue(attribute.GetStringAttributeValue());
			}
			visioDocument.RelatedDocumentHelper.UpdateRelatedDocument(relatedDocument);
		}
	}
	
	public class RepositoryRelDocUdaReference : RepositoryRelDocReference {
		
		private UserDefinedAttribute attribute;
		
		public RepositoryRelDocUdaReference(
				UserDefinedAttribute attribute,
				Image referencingImage,
				DocumentData documentData,
				Image referencedImage,
				RelatedDocumentHelper relatedDocumentHelper)
		:base(attribute.AttributeHolder.DisplayText, attribute.GetFullQualifiedName(SEPARATOR, false), 
				referencingImage, documentData, referencedImage, relatedDocumentHelper) {
			this.attribute = attribute;
		}
		
		/// <summary>
		/// Same flow as the BPMN attribute version, but the value is changed through ChangeValue
		/// and read back through Value.ToString().
		/// </summary>
		public override void Store(VisioDocument visioDocument) {
			attribute.ChangeValue(UpdateReference(attribute.Value.ToString()));
			RelatedDocumentDO relatedDocument = visioDocument.RelatedDocumentHelper.GetRelatedDocument(
					RelatedDocumentHelper.GetGUIDFromAttributeValue(attribute.Value.ToString()));
			if (relatedDocument != null) {
				relatedDocument.Revision = RelatedDocumentHelper.GetRevisionFromAttributeValue(attribute.Value.ToString());
			}
			visioDocument.RelatedDocumentHelper.UpdateRelatedDocument(relatedDocument);
		}
	}
}
