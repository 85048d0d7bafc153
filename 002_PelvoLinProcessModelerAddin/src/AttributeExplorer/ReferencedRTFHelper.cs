/*
 * Moves rich-text (RTF) attribute values out of the attribute strings of a Visio-based process
 * model. Each RTF value is replaced by a marker of the form "<ReferencedRTF;guid>". The text
 * itself is kept either in the document's RTF buffer or, compressed, in hidden custom-property
 * cells named RTF_PROP plus the guid. The diagram, the main pool and its process keep their RTF in
 * the buffer while editing: StoreDocumentReferences writes it compressed to the first page's
 * sheet, and UpdateDiagramRTFReferenceOnLoad moves it back into the buffer. Element RTF goes
 * compressed into the first shape of the element, or of the pool for a process. GetRTFString
 * resolves a marker through the buffer and then the cells; the other methods convert, copy, remove
 * or rename cells and rewrite markers in attributes and nested user-defined attributes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    public class ReferencedRTFHelper
    {
        /// <summary>
        /// Document whose RTF buffer, pages and shape updater every method reads and writes; it is
        /// set once by the constructor.
        /// </summary>
        private VisioDocument visioDocument;

        /// <summary>
        /// Name prefix of the custom-property cells that hold RTF; the guid is appended, and
        /// ".Invisible" or ".Label" are appended for the companion cells.
        /// </summary>
        public const string RTF_PROP = "Prop.RTFReference_";

        // maximal name for cells in ShapeSheet is 32 chars
        private const int RTF_CELL_LIMITATION_ONE = 17;
        /// <summary>
        /// Lookups and removals also try the guid cut to its first 17 or 18 characters, so cells
        /// written under either shortened name are still found or deleted. Any guid passed to
        /// GetRTF or RemoveRTF must therefore be at least 18 characters long, or Substring throws.
        /// </summary>
        private const int RTF_CELL_LIMITATION_TWO = 18;

        public ReferencedRTFHelper(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

        #region Properties

        /// <summary>
        /// Returns a different value on every read, so read it once per reference. A Guid in
        /// default format has 36 characters; its four dashes become underscores, giving a name-safe
        /// key in 8_4_4_4_12 hex groups.
        /// </summary>
        private string NEW_REFERENCE_GUID
        {
            get
            {
                return Guid.NewGuid().ToString().Replace("-", "_");
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Accepts either a marker "&lt;ReferencedRTF;guid&gt;" or a bare guid, and returns
        /// uncompressed RTF, or null when nothing is stored. The lookup order is buffer first, then
        /// shape or page cells. Whatever is found is written back to the buffer, so the next call
        /// for the same key is served from memory.
        /// </summary>
        public string GetRTFString(BPMNObject selectedObject, string reference)
        {
            string result = reference;

            // if attribute contains "<ReferencedRTF;GUID>" instead of raw RTF
            if (IsReferencedRTF(result))
            {
                // Strips the marker down to the guid, which is the key used by both the buffer and
                // the cell names.
                result = GetGUIDFromAttributeValue(reference);
            }

            // acces RTF from buffer
            string val = System.Convert.ToString(visioDocument.RTFBuffer.GetFromBuffer(selectedObject, result, true));

            // attribute was not found in buffer, so try to load it from shape -> need to search trough whole process
            if (val.Equals(string.Empty))
            {
                // Convert.ToString of a missing buffer entry gives an empty string, which sends
                // the search to the Visio cells.
                val = LoadRTFFromShape(selectedObject, result);
            }

            // invalid value
            if (val == null || val.Equals(string.Empty))
            {
                return null;
            }

            // Cells hold "length;base64" text produced by CompressRTFString, while the buffer
            // holds plain RTF. Anything not starting with {\rtf1 is therefore taken to be
            // compressed.
            if (!IsRTFValue(val))
            {
                val = DecompressRTFString(val);
            }

            // and update buffer
            visioDocument.RTFBuffer.AddToBuffer(selectedObject, result, val);
            return val;
        }

        /// <summary>
        /// Loads the RTF from a shape. If the attributes is not found,
        /// it will return null or an empty string. The given bpmnObject is used to check if it's a diagram of a process,
        /// to know where we can find the ShapeSheet of the main process.
        /// </summary>
        /// <param name="bpmnObject"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        private string LoadRTFFromShape(BPMNObject bpmnObject, string guid)
        {
            string rtf = string.Empty;

            // if selected object is diagram get ShapeSheet of page, otherwise use elements PMShapes Collection
            if (bpmnObject is BPMNDiagram || (bpmnObject is BPMNPool && ((BPMNPool)bpmnObject).MainPool) || (bpmnObject is BPMNProcess && ((BPMNProcess)bpmnObject).Pool.MainPool))
            {
                // Diagram-level content may sit on any page sheet, so every page is tried in order
                // until one yields a non-empty value.
                foreach (Microsoft.Office.Interop.Visio.Page page in visioDocument.Document.Pages)
                {
                    rtf = GetRTF(page.PageSheet, guid);
                    if (rtf != null && !rtf.Equals(string.Empty))
                    {
                        break;
                    }
                }
            }
            else if (bpmnObject is BPMNElement)
            {
                BPMNElement element = (BPMNElement)bpmnObject;

                // if process is selected, search in pool containing the found process, to avoid search trough whole visio document
                if (bpmnObject is BPMNProcess)
                {
                    // A process has no cells of its own for RTF; SetRTFString writes them on the
                    // pool's shapes, so the search goes there.
                    element = ((BPMNProcess)bpmnObject).Pool;
                }

                foreach (PMShape shape in element.PMShapes)
                {
                    rtf = GetRTF(shape.Shape, guid);
                    if (rtf != null && !rtf.Equals(string.Empty))
                    {
                        break;
                    }
                }
            }

            // If no search ran, this is the initial empty string. Otherwise it is the last GetRTF
            // result, which may be null.
            return rtf;
        }

        /// <summary>
        /// Store RTF into reference string and into ShapeSheet
        /// </summary>
        /// <param name="currentlySelectedObject"></param>
        /// <param name="temp"></param>
        /// <param name="referencedRTFGuid"></param>
        /// <param name="storeInBuffer"></param>
        /// <returns></returns>
        public string SetRTFString(BPMNObject currentlySelectedObject, string temp, string referencedRTFGuid, bool storeInBuffer)
        {
            string referenceGuid = string.Empty;
            string originalContent = temp;

            try
            {
                // A caller-supplied guid keeps an existing reference, so its cells are overwritten
                // in place. An empty one makes a fresh reference.
                if (referencedRTFGuid != string.Empty)
                {
                    referenceGuid = referencedRTFGuid;
                }
                else
                {
                    referenceGuid = NEW_REFERENCE_GUID;
                }

                // Diagram-level objects always go to the buffer, because their cells are written
                // only later by StoreDocumentReferences. Elements are buffered only on request.
                // The buffer receives the uncompressed text, since compression happens further
                // down.
                if (storeInBuffer || currentlySelectedObject is BPMNDiagram ||
                    (currentlySelectedObject is BPMNPool && ((BPMNPool)currentlySelectedObject).MainPool) ||
                    (currentlySelectedObject is BPMNProcess && ((BPMNProcess)currentlySelectedObject).Pool.MainPool))
                {
                    visioDocument.RTFBuffer.AddToBuffer(currentlySelectedObject, referenceGuid, temp);
                }

                if (currentlySelectedObject is BPMNDiagram || (currentlySelectedObject is BPMNPool && ((BPMNPool)currentlySelectedObject).MainPool) ||
                    (currentlySelectedObject is BPMNProcess && ((BPMNProcess)currentlySelectedObject).Pool.MainPool))
                {
                    // Diagram-level content stops here without touching any shape.
                    return "<ReferencedRTF;" + referenceGuid + ">";
                }

                if (currentlySelectedObject is BPMNElement)
                {
                    // for process, access to the ShapeSheet of the pool, which has all shapes
                    BPMNElement currentlySelectedElement = (BPMNElement)currentlySelectedObject;
                    if (currentlySelectedElement is BPMNProcess)
                        currentlySelectedElement = ((BPMNProcess)currentlySelectedElement).Pool;

                    // Content that is already compressed or plain text is written as it is; only
                    // raw RTF is compressed.
                    if (IsRTFValue(temp))
                    {
                        PMLogger.Instance.DevelopLog("	Compression started -> " + temp.Length + " byte");
                        temp = CompressRTFString(temp);
                        PMLogger.Instance.DevelopLog("	Compression finished -> " + temp.Length + " byte");
                    }

                    System.Collections.Generic.List<PMShape> shapes = currentlySelectedElement.PMShapes;
                    if (shapes != null && shapes.Count > 1)
                    {
                        // Starts at index 1 so the content for this guid ends up on the first
                        // shape only. For an element with three shapes, the cells are cleared on
                        // shapes[1] and shapes[2], and shapes[0] receives the content. A failure
                        // on one shape is ignored so the others are still cleared.
                        for (int i = 1; i < shapes.Count; i++)
                        {
                            try
                            {
                                RemoveRTF(shapes[i].Shape, referenceGuid);
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (shapes != null && shapes.Count > 0)
                    {
                        PMShape shape = shapes[0];
                        PMLogger.Instance.DevelopLog("	Write content to cell");
                        // Passing true deletes any cells under the full or shortened name before
                        // writing.
                        SetRTF(shape.Shape, referenceGuid, temp, true);	//if document from version before 4.0, remove half finished entries
                        PMLogger.Instance.DevelopLog("	Content written to cell");
                    }
                }
                // An element without shapes, or an object that is neither an element nor
                // diagram-level, still gets a marker, even though nothing was written to a cell.
                return "<ReferencedRTF;" + referenceGuid + ">";
            }
            catch (Exception ex)
            {
                PMLogger.Instance.DevelopLog("GUID: " + referenceGuid);

                if (currentlySelectedObject is BPMNDiagram)
                {
                    PMLogger.Instance.DevelopLog("BPMNDiagram: " + currentlySelectedObject.GetName());
                }
                else
                {
                    PMLogger.Instance.DevelopLog("BPMNElement: " + currentlySelectedObject.GetName());
                }

                PMLogger.Instance.DevelopLog("Reference: " + referencedRTFGuid);
                PMLogger.Instance.Log(ex);
                // On any failure the caller gets back the text it passed in, so assigning the
                // result leaves the attribute's value as it was.
                return originalContent;
            }
        }

        /// <summary>
        /// Update all RTF references of a diagram on load event
        /// </summary>
        /// <param name="obj"></param>
        public void UpdateDiagramRTFReferenceOnLoad(BPMNObject obj)
        {
            // Top-level attributes are handled directly. User-defined attributes go through
            // UpdateReferences so that their nested children are converted too.
            foreach (BPMNAttribute attr in obj.GetAttributesCollection())
            {
                UpdateRTFReferences(obj, attr);
            }

            foreach (UserDefinedAttribute uda in obj.GetUserDefinedAttributesCollection())
            {
                UpdateReferences(obj, uda);
            }
        }

        /// <summary>
        /// Converts one raw-RTF attribute into a marker under a newly generated guid and stores the
        /// marker as the attribute's value. The owner is cast to BPMNElement, so an attribute owned
        /// by the diagram itself makes the cast throw.
        /// </summary>
        public void UpdateSingleRTF(object attribute)
        {
            if (attribute is BPMNAttribute)
            {
                BPMNAttribute bpmnAttribute = (BPMNAttribute)attribute;
                BPMNElement bpmnElement = (BPMNElement)bpmnAttribute.OwnerBPMNObject;
                bpmnAttribute.SetStringAttributeValue(SetRTFString(bpmnElement, bpmnAttribute.GetStringAttributeValue(), string.Empty, false));
                return;
            }

            if (attribute is UserDefinedAttribute)
            {
                UserDefinedAttribute uda = (UserDefinedAttribute)attribute;
                BPMNElement element = (BPMNElement)uda.AttributeHolder;
                uda.ChangeValue(SetRTFString(element, System.Convert.ToString(uda.Value), string.Empty, false));
            }
        }

        /// <summary>
        /// Iterate trough child nodes.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="uda"></param>
        private void UpdateReferences(BPMNObject obj, UserDefinedAttribute uda)
        {
            // Children are handled before their parent.
            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                UpdateReferences(obj, childUda);
            }

            UpdateRTFReferences(obj, uda);
        }

        /// <summary>
        /// Iterate through a given attribute and check if an RTF string must be converted into a reference.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="attr"></param>
        private void UpdateRTFReferences(BPMNObject obj, object attr)
        {
            try
            {
                // For a BPMNAttribute this reads GetValueOrDefaultValue, so a default value that
                // is raw RTF is converted as well.
                object val = GetAttributeValue(attr);

                if (val != null && val is string)
                {
                    // if value is RTF text, convert it to reference
                    if (IsRTFValue(val))
                    {
                        PMLogger.Instance.DevelopLog("Compressing RTF for:" + (obj is BPMNElement ? ((BPMNElement)obj).Name : "Diagram"));
                        // A fresh guid is passed explicitly, so SetRTFString never reuses an
                        // existing key for raw content.
                        string newReference = NEW_REFERENCE_GUID;
                        PMLogger.Instance.DevelopLog("Conversion started");
                        string result = SetRTFString(obj, System.Convert.ToString(val), newReference, false);
                        PMLogger.Instance.DevelopLog("Conversion ended");
                        SetAttributeValue(attr, result);
                    }
                    // if value contains reference and is diagram, we must move reference from the visio cell 'Prop.RTFReference...' 
                    // into the buffer
                    else if (IsReferencedRTF(System.Convert.ToString(val)) && obj is BPMNDiagram)
                    {
                        // get RTF and decompress it
                        string guid = GetGUIDFromAttributeValue(System.Convert.ToString(val));
                        // The reference was written to a page sheet by StoreDocumentReferences; it
                        // is read back here, decompressed, deleted from the cells and kept only in
                        // the buffer while the document is open.
                        string rtfVal = LoadRTFFromShape(obj, guid);

                        if (!IsRTFValue(rtfVal))
                        {
                            rtfVal = DecompressRTFString(rtfVal);
                        }

                        // remove RTF from the first page
                        RemoveRTF(visioDocument.Document.Pages[1].PageSheet, guid);

                        // and store in buffer
                        visioDocument.RTFBuffer.AddToBuffer(obj, guid, rtfVal);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged per attribute and not rethrown, so one bad value does not stop
                // the load loop.
                PMLogger.Instance.ErrorLog(typeof(ReferencedRTFHelper), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
        }

        /// <summary>
        /// Mehod that finds RTF references and safe them into cells of the main diagram
        /// </summary>
        public void StoreDocumentReferences()
        {
            // Collects markers from the diagram, the invisible pool and that pool's process. Each
            // buffered value is compressed and written to the first page sheet, which is Pages[1]
            // because Visio page collections are 1-based. This is the counterpart of the diagram
            // branch in UpdateRTFReferences.
            ArrayList references = new ArrayList();
            references.AddRange(GetAllReferences(visioDocument.Diagram));
            references.AddRange(GetAllReferences(visioDocument.Diagram.GetInvisiblePool()));
            references.AddRange(GetAllReferences(visioDocument.Diagram.GetInvisiblePool().GetProcess()));

            foreach (string reference in references)
            {
                try
                {
                    // get RTF and compress it
                    string rtfVal = System.Convert.ToString(visioDocument.RTFBuffer.GetFromBuffer(visioDocument.Diagram, reference, true));
                    rtfVal = CompressRTFString(rtfVal);
                    // Uses the overload that does not delete old cells first; UpdateCustomProperty
                    // is relied on to overwrite a cell of the same name.
                    SetRTF(visioDocument.Document.Pages[1].PageSheet, reference, rtfVal);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Copies the RTF content from another shape to the first shape in the shape collection of the given element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="shapeToCopyFrom"></param>
        public void CopyRTFContentFromShapeSheet(BPMNElement element, PMShape shapeToCopyFrom)
        {
            CopyRTFContentFromShapeSheet(element, shapeToCopyFrom, true);
        }

        /// <summary>
        /// Copies every referenced RTF of the element from the given shape into one of the
        /// element's own shapes. With createNewGuid the copy gets a fresh guid, and the element's
        /// markers are rewritten to point at it.
        /// </summary>
        public void CopyRTFContentFromShapeSheet(BPMNElement element, PMShape shapeToCopyFrom, bool createNewGuid)
        {
            Microsoft.Office.Interop.Visio.Shape shape = element.PMShapes[0].Shape;

            // copy into main pm shape
            if (shape == shapeToCopyFrom.Shape)
            {
                // When the source is the element's first shape, the second shape becomes the
                // target; the element then needs at least two shapes.
                shape = element.PMShapes[1].Shape;
            }


            foreach (string reference in GetAllReferences(element))
            {
                string result = CopyRTF(shapeToCopyFrom.Shape, shape, reference, createNewGuid);

                // A null result means the source shape had no cell for that reference, so the
                // markers are left alone.
                if (createNewGuid && result != null)
                {
                    UpdateReferenceInformation(element, reference, result);
                }
            }
        }

        /// <summary>
        /// Copy rtf from source to destination element.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        public void CopyRTFContent(BPMNElement src, BPMNElement dest)
        {
            // For each reference of src and each of its shapes, the old cells on dest's first
            // shape are deleted, the content is copied under a new guid, and dest's markers equal
            // to the old reference are rewritten to the new one. Shapes without that cell return
            // null and change nothing.
            Microsoft.Office.Interop.Visio.Shape destShape = dest.PMShapes[0].Shape;

            foreach (string reference in GetAllReferences(src))
            {
                foreach (PMShape srcShape in src.PMShapes)
                {
                    RemoveRTF(destShape, reference);
                    string result = CopyRTF(srcShape.Shape, destShape, reference);
                    if (result != null)
                    {
                        UpdateReferenceInformation(dest, reference, result);
                    }
                }
            }
        }

        /// <summary>
        /// Remove all RTF references of the given element.
        /// </summary>
        /// <param name="element"></param>
        public void RemoveAllRTFReferences(BPMNElement element)
        {
            RemoveRTF(element);
        }

        /// <summary>
        /// Children first. Any value still holding raw RTF is turned into a marker with a new guid,
        /// so no plain RTF stays in the attribute.
        /// </summary>
        public void RemovePlainRTFFromUda(BPMNObject obj, UserDefinedAttribute uda)
        {
            // set for childs
            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                RemovePlainRTFFromUda(obj, childUda);
            }

            string val = System.Convert.ToString(uda.Value);

            // remove remaining RTF content
            if (IsRTFValue(val))
            {
                uda.ChangeValue(SetRTFString(obj, val, string.Empty, false));
            }
        }

        /// <summary>
        /// Removes the given attribute value from visio shape - if the given
        /// attribute contains a RTF value
        /// </summary>
        /// <param name="attribute"></param>
        public void RemoveRTFFromAttribute(UserDefinedAttribute attribute)
        {
            // need to store owner object here because of multiple recursion thread access
            BPMNObject owner = attribute.AttributeHolder;

            foreach (UserDefinedAttribute childUda in attribute.GetChildsCollection())
            {
                RemoveRTFFromAttribute(childUda);
            }

            if (IsReferencedRTF(System.Convert.ToString(attribute.Value)))
            {
                RemoveSingleRTFReference(owner, GetGUIDFromAttributeValue(System.Convert.ToString(attribute.Value)));
            }
        }

        private void RemoveRTF(BPMNElement bpmnElement)
        {
            foreach (string val in GetAllReferences(bpmnElement))
            {
                RemoveSingleRTFReference(bpmnElement, val);
            }
        }

        /// <summary>
        /// Always drops the buffer entry. Cells are removed from every shape only for elements; for
        /// other objects only the buffer is cleared.
        /// </summary>
        public void RemoveSingleRTFReference(BPMNObject bpmnObject, string guid)
        {
            visioDocument.RTFBuffer.RemoveFromBuffer(guid);

            if (bpmnObject is BPMNElement)
            {
                foreach (PMShape shape in ((BPMNElement)bpmnObject).PMShapes)
                {
                    RemoveRTF(shape.Shape, guid);
                }
            }
        }

        /// <summary>
        /// Clears the element's references from this one shape only; the buffer and the element's
        /// other shapes keep their content.
        /// </summary>
        public void RemoveRTFReferencesFromShape(PMShape shape)
        {
            ArrayList references = GetAllReferences(shape.Element);

            foreach (string reference in references)
            {
                RemoveRTF(shape.Shape, reference);
            }
        }

        /// <summary>
        /// The reverse of conversion: children first, each marker is replaced by its full RTF text.
        /// When nothing is stored, the value becomes null.
        /// </summary>
        public void ClipboardUdaRTFReferences(UserDefinedAttribute uda)
        {
            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                ClipboardUdaRTFReferences(childUda);
            }

            BPMNObject obj = uda.AttributeHolder;

            string val = System.Convert.ToString(uda.Value);

            if (IsReferencedRTF(val))
            {
                uda.ChangeValue(GetRTFString(obj, GetGUIDFromAttributeValue(val)));
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Return a string collection of all references of an bpmn object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private ArrayList GetAllReferences(BPMNObject obj)
        {
            // Guids of every marker in the object's top-level attributes and in all user-defined
            // attributes at any depth. Duplicates are kept, and raw RTF values are skipped.
            ArrayList result = new ArrayList();

            GetAllBPMNReferences(GetBPMNCollection(obj), result);

            foreach (UserDefinedAttribute attr in GetUDACollection(obj))
            {
                string val = System.Convert.ToString(attr.Value);
                if (IsReferencedRTF(val))
                {
                    result.Add(GetGUIDFromAttributeValue(val));
                }
            }

            return result;
        }

        private void GetAllBPMNReferences(ICollection collection, ArrayList arr)
        {
            foreach (BPMNAttribute attr in collection)
            {
                string val = System.Convert.ToString(attr.GetStringAttributeValue());
                if (IsReferencedRTF(val))
                {
                    arr.Add(GetGUIDFromAttributeValue(val));
                }
            }
        }

        /// <summary>
        /// Return all UDAs as ICollection.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private ICollection GetUDACollection(BPMNObject obj)
        {
            ICollection uDAs = obj.GetUserDefinedAttributesCollection();

            ArrayList result = new ArrayList();

            // Flattens the tree of user-defined attributes. GetAllUdaAttributes adds children
            // before their parent, so each parent follows its descendants.
            foreach (UserDefinedAttribute uda in uDAs)
            {
                GetAllUdaAttributes(uda, result);
            }

            return result;
        }

        /// <summary>
        /// Add recursepidly all UDAs to a ArroyList
        /// </summary>
        /// <param name="uda"></param>
        /// <param name="container"></param>
        private void GetAllUdaAttributes(UserDefinedAttribute uda, ArrayList container)
        {
            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                GetAllUdaAttributes(childUda, container);
            }

            container.Add(uda);
        }

        /// <summary>
        /// Get the right collection.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private ICollection GetBPMNCollection(BPMNObject obj)
        {
            return obj.GetAttributesCollection();
        }

        #endregion Private Methods

        #region Public Functions

        /// <summary>
        /// Any object is tested by its ToString text, trimmed and lower-cased. For example, "
        /// {\RTF1\ansi..." counts as RTF, while null or "hello" does not.
        /// </summary>
        public bool IsRTFValue(object val)
        {
            if (val == null)
            {
                return false;
            }

            return (val.ToString().ToLower(CultureInfo.CreateSpecificCulture("en")).Trim().StartsWith(@"{\rtf1"));
        }

        /// <summary>
        /// Needs both the exact case-sensitive prefix and the closing '&gt;'.
        /// "&lt;ReferencedRTF;abc&gt;" matches; "&lt;referencedrtf;abc&gt;" and
        /// "&lt;ReferencedRTF;abc" do not.
        /// </summary>
        public bool IsReferencedRTF(string attributeValue)
        {
            if (attributeValue != null && attributeValue.StartsWith("<ReferencedRTF;") && attributeValue.EndsWith(">"))
            {
                return true;
            }

            return false;
        }

        public string GetReferencedRTFAsSimpleText(UserDefinedAttribute uda)
        {
            string text = string.Empty;

            try
            {
                // The attribute's ToString text is the starting value and is also returned when it
                // is not a marker or when any step below throws.
                text = ((object)uda).ToString();

                if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(text))
                {
                    string rtf = visioDocument.ReferencedRTFHelper.GetRTFString(uda.AttributeHolder, text);

                    if (rtf != null)
                    {
                        // The RTF text is turned into bytes with Encoding.ASCII, which maps
                        // characters above 127 to '?'. The shared RichTextBox parses those bytes,
                        // and its Text property gives the plain text without formatting.
                        MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(rtf));
                        richTextBox.LoadFile(stream, RichTextBoxStreamType.RichText);
                        text = richTextBox.Text;
                        stream.Close();
                    }
                }
            }
            catch
            {
                // do nothing!
            }

            return text;
        }

        public string GetReferencedRTFAsSimpleText(BPMNAttribute attribute)
        {
            string text = string.Empty;

            try
            {
                text = ((object)attribute).ToString();

                // Same steps as the overload for user-defined attributes, with the owning object
                // taken from OwnerBPMNObject.
                if (visioDocument.ReferencedRTFHelper.IsReferencedRTF(text))
                {
                    string rtf = visioDocument.ReferencedRTFHelper.GetRTFString(attribute.OwnerBPMNObject, text);

                    if (rtf != null)
                    {
                        MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(rtf));
                        richTextBox.LoadFile(stream, RichTextBoxStreamType.RichText);
                        text = richTextBox.Text;
                        stream.Close();
                    }
                }
            }
            catch
            {
                // do nothing!
            }

            return text;
        }

        /// <summary>
        /// Returns null for anything that is not a marker. Example: "&lt;ReferencedRTF;abc;x&gt;"
        /// loses its prefix to become "abc;x&gt;", loses its '&gt;' to become "abc;x", and is cut
        /// at the first ';' to give "abc".
        /// </summary>
        public string GetGUIDFromAttributeValue(string attributeValue)
        {
            string result = null;

            try
            {
                if (IsReferencedRTF(attributeValue))
                {
                    result = attributeValue.Replace("<ReferencedRTF;", "");
                    result = result.Replace(">", "");

                    if (result.IndexOf(";") > 0)
                    {
                        result = result.Substring(0, result.IndexOf(";"));
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Only values equal to "&lt;ReferencedRTF;oldGuid&gt;" are replaced. A marker with an
        /// extra ";..." part, or for another guid, stays unchanged. Top-level attributes are
        /// handled here; user-defined ones are handled recursively below.
        /// </summary>
        private void UpdateReferenceInformation(BPMNObject obj, string oldGuid, string newGuid)
        {
            ICollection bpmnAttrCollection = obj.GetAttributesCollection();
            ICollection udaCollection = obj.GetUserDefinedAttributesCollection();

            string referenceSignature = "<ReferencedRTF;" + oldGuid + ">";
            string newReferenceSignature = "<ReferencedRTF;" + newGuid + ">";


            // update references
            foreach (BPMNAttribute attr in bpmnAttrCollection)
            {
                string val = attr.GetStringAttributeValue();
                if (val != null)
                {
                    if (IsReferencedRTF(val) && val == referenceSignature)
                    {
                        attr.SetStringAttributeValue(newReferenceSignature);
                    }
                }
            }

            foreach (UserDefinedAttribute uda in udaCollection)
            {
                UpdateUDAReferenceInformation(uda, referenceSignature, newReferenceSignature);
            }
        }

        /// <summary>
        /// Children first; the same exact-match rule as for top-level attributes applies.
        /// </summary>
        private void UpdateUDAReferenceInformation(UserDefinedAttribute uda, string oldReference, string newReference)
        {
            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                UpdateUDAReferenceInformation(childUda, oldReference, newReference);
            }

            string val = System.Convert.ToString(uda.Value);

            if (val != null && IsReferencedRTF(val))
            {
                if (val == oldReference)
                {
                    uda.ChangeValue(newReference);
                }
            }
        }

        /// <summary>
        /// The output is "&lt;original length&gt;;&lt;base64 of compressed bytes&gt;". For example,
        /// a 1200-character RTF becomes "1200;" followed by base64. The length prefix lets
        /// Compression.Decompress size its output.
        /// </summary>
        private string CompressRTFString(string val)
        {
            int origSize = val.Length;
            byte[] compressed = Compression.Compress(val);
            val = Convert.ToBase64String(compressed);
            val = origSize + ";" + val;
            return val;
        }

        private string DecompressRTFString(string val)
        {
            // extract original size
            int pos = val.IndexOf(";");
            // Expects the "length;data" form. A value without ';' gives IndexOf -1, and Substring
            // then throws.
            int origSize = Convert.ToInt32(val.Substring(0, pos));

            // get decompressable RTF
            pos++;
            val = val.Substring(pos);

            // "0;" or "1200;" with nothing after it returns an empty string without decompressing.
            if (val != string.Empty)
            {
                byte[] compressed = Convert.FromBase64String(val);
                val = Compression.Decompress(compressed, origSize);
            }

            return val;
        }

        /// <summary>
        /// Any object that is not a BPMNAttribute is cast to UserDefinedAttribute, so other types
        /// throw InvalidCastException.
        /// </summary>
        private void SetAttributeValue(object attr, object value)
        {
            if (attr is BPMNAttribute)
            {
                ((BPMNAttribute)attr).SetStringAttributeValue(System.Convert.ToString(value));
            }
            else
            {
                ((UserDefinedAttribute)attr).ChangeValue(System.Convert.ToString(value));
            }
        }

        /// <summary>
        /// Unknown attribute types return null, which UpdateRTFReferences treats as nothing to
        /// convert.
        /// </summary>
        private object GetAttributeValue(object attr)
        {
            object result;

            if (attr is BPMNAttribute)
            {
                result = ((BPMNAttribute)attr).GetValueOrDefaultValue();
            }
            else if (attr is UserDefinedAttribute)
            {
                result = ((UserDefinedAttribute)attr).Value;
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Deletes the cell under the full name and under both shortened names, so content is
        /// removed whichever name it was written with.
        /// </summary>
        private void RemoveRTF(Microsoft.Office.Interop.Visio.Shape shape, string guid)
        {
            // remove cells with custom property
            visioDocument.ShapeUpdater.RemoveCustomProperty(shape, RTF_PROP + guid);

            // remove cells with custom property (guid cut down to 17 or 18 chars, to fit the 32 char limitation)
            visioDocument.ShapeUpdater.RemoveCustomProperty(shape, RTF_PROP + guid.Substring(0, RTF_CELL_LIMITATION_ONE));
            visioDocument.ShapeUpdater.RemoveCustomProperty(shape, RTF_PROP + guid.Substring(0, RTF_CELL_LIMITATION_TWO));
        }

        private string CopyRTF(Microsoft.Office.Interop.Visio.Shape src, Microsoft.Office.Interop.Visio.Shape dest, string guid)
        {
            return CopyRTF(src, dest, guid, true);
        }

        /// <summary>
        /// Reads the content from src under guid and writes it to dest, either under the same guid
        /// or under a fresh one when newGuid is set. The cells for the target name are cleared
        /// first. Returns the guid used on dest, or null when src has no content.
        /// </summary>
        private string CopyRTF(Microsoft.Office.Interop.Visio.Shape src, Microsoft.Office.Interop.Visio.Shape dest, string guid,
            bool newGuid)
        {
            string g = guid;

            if (newGuid)
            {
                g = string.Empty;
            }

            return SetRTF(dest, g, GetRTF(src, guid), true);
        }

        protected void MoveRTF(Microsoft.Office.Interop.Visio.Shape src, Microsoft.Office.Interop.Visio.Shape dest, string guid)
        {
            // The copy keeps the key, and the removal uses the same one, so the content ends up
            // under the same name on dest.
            CopyRTF(src, dest, guid, false);
            RemoveRTF(src, guid);
        }

        /// <summary>
        /// Falls back from the full name to the 17- and 18-character prefixes. Returns null if none
        /// of the three cells exists.
        /// </summary>
        private string GetRTF(Microsoft.Office.Interop.Visio.Shape shape, string guid)
        {
            string result = VisioDocumentHelper.GetStringCustomProperty(shape, RTF_PROP + guid);

            if (result == null) //might be cell name is restricted to 17 character
            {
                result = VisioDocumentHelper.GetStringCustomProperty(shape, RTF_PROP + guid.Substring(0, RTF_CELL_LIMITATION_ONE));
            }

            if (result == null) //might be 18 character, VISIO has a bug
            {
                result = VisioDocumentHelper.GetStringCustomProperty(shape, RTF_PROP + guid.Substring(0, RTF_CELL_LIMITATION_TWO));
            }

            return result;
        }

        public string SetRTF(Microsoft.Office.Interop.Visio.Shape shape, string guid, string content)
        {
            return SetRTF(shape, guid, content, false);
        }

        /// <summary>
        /// An empty guid is replaced by a fresh one. Null content writes nothing and returns null.
        /// Otherwise the returned guid is the key the content was stored under, and callers use it
        /// to build or rewrite markers.
        /// </summary>
        public string SetRTF(Microsoft.Office.Interop.Visio.Shape shape, string guid, string content, bool tryToRemoveExistingProp)
        {
            if (guid == string.Empty)
            {
                guid = NEW_REFERENCE_GUID;
            }

            if (content != null)
            {
                // write RTF and properties to visio cells
                SetCellProperty(shape, guid, content, tryToRemoveExistingProp);
            }
            else
            {
                return null;
            }

            return guid;
        }

        /// <summary>
        /// Each reference uses three cells: the value, an Invisible flag written without quotes so
        /// it is a formula rather than text, and a label.
        /// </summary>
        private void SetCellProperty(Microsoft.Office.Interop.Visio.Shape shape, string guid, string val, bool tryToRemoveExistingProp)
        {
            // remove last element (while updating RTF, after COPY / PASTE
            if (tryToRemoveExistingProp)
            {
                RemoveRTF(shape, guid);
            }

            // add cell with custom property
            ShapeUpdater.UpdateCustomProperty(shape, RTF_PROP + guid, val);

            // make hidden
            ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, RTF_PROP + guid + ".Invisible", "true");

            // add label
            ShapeUpdater.UpdateCustomProperty(shape, RTF_PROP + guid + ".Label", "RTF Content");
        }

        /// <summary>
        /// Example: a 2500-character value gives GetRTFLength 2. With a factor of 1.5 that is 3.0,
        /// so 3 seconds. Convert.ToInt32 rounds halves to even, so 2.5 becomes 2.
        /// </summary>
        public int GetEstimatedSecondsToConvert(object attribute, double factor)
        {
            return System.Convert.ToInt32(GetRTFLength(attribute) * factor);
        }

        /// <summary>
        /// Integer division by 1000 means values under 1000 characters count as 0. Types other than
        /// the two attribute kinds also give 0.
        /// </summary>
        public int GetRTFLength(object attribute)
        {
            int length = 0;

            if (attribute is BPMNAttribute)
            {
                length = ((BPMNAttribute)attribute).GetStringAttributeValue().Length;
            }
            else if (attribute is UserDefinedAttribute)
            {
                length = System.Convert.ToString(((UserDefinedAttribute)attribute).Value).Length;
            }

            return length / 1000;
        }

        /// <summary>
        /// Scans every element in the element model and returns its top-level attributes and nested
        /// user-defined attributes that still hold raw RTF. The returned list mixes BPMNAttribute
        /// and UserDefinedAttribute objects.
        /// </summary>
        public ArrayList GetAttributesToConvert()
        {
            ArrayList result = new ArrayList();

            foreach (BPMNElement element in visioDocument.ElementModel.Elements)
            {
                foreach (BPMNAttribute bpmnAttribute in GetBPMNCollection(element))
                {
                    if (IsRTFValue(bpmnAttribute.GetStringAttributeValue()))
                    {
                        result.Add(bpmnAttribute);
                    }
                }

                foreach (UserDefinedAttribute uda in GetUDACollection(element))
                {
                    if (IsRTFValue(System.Convert.ToString(uda.Value)))
                    {
                        result.Add(uda);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only minutes and seconds are shown, each padded to two digits, and whole hours are
        /// dropped. For example, 125 gives "02m05s", and 3725 (62 minutes and 5 seconds) also gives
        /// "02m05s".
        /// </summary>
        public string GetTimeAsString(int sec)
        {
            long l = sec;
            int seconds = (int)(l % 60);
            int minutes = (int)((l / 60) % 60);

            string strSeconds = (seconds < 10 ? "0" : "") + seconds;
            string strMinutes = (minutes < 10 ? "0" : "") + minutes;

            return strMinutes + "m" + strSeconds + "s";
        }

        #endregion Public Functions

        /// <summary>
        /// One control shared by every helper instance. Each conversion replaces its content
        /// through LoadFile before reading Text.
        /// </summary>
        static RichTextBox richTextBox = new RichTextBox();
    }
}
