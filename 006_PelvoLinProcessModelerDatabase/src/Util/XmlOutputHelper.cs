/*
 * Stores a BPMN diagram in the database as element, attribute, hyperlink and cross-reference rows,
 * and answers lookups for related-document attribute values. SaveXmlOutput renders the diagram to
 * XML and saves each /bpmn/element it can match to a model element. It then walks the diagram,
 * element, user and system attribute sections, recursing into sub-attributes and hyperlinks, and
 * finally writes the element references it collected. All lookup tables and the query object are
 * static, so the constructor must run before any save, and each SaveXmlOutput resets the per-save
 * tables. Element-typed attributes resolve their targets through the table filled in the first
 * pass.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Database.Util
{


    #region class XmlOutputHelper

    public class XmlOutputHelper
    {
        /// <summary>
        /// Returns the static query object; it is shared by all helpers and replaced whenever a new
        /// helper is constructed.
        /// </summary>
        public XmlOutputQuery GetXmlOutputQuery()
        {
            return xmlOuputQuery;
        }

        /// <summary>
        /// Die im Konstruktor erzeugten Hashtabellen erlauben ein schnelles 
        /// Nachschlagen von Daten bei der Generierung der XML-Ausgabe.
        /// </summary>
        public XmlOutputHelper()
        {
            // Every construction overwrites the static tables and query object, so all helpers and
            // the static save methods use whatever the latest constructor built.
            xmlOuputQuery = new XmlOutputQuery();

            int index = 1;

            // Maps each element type name to a consecutive number, from Process = 1 up to
            // Association = 21; the last entry uses index without incrementing it. The save code
            // only tests membership: an attribute whose type is one of these names is treated as a
            // link to another element.
            elementTypes = new Hashtable();
            elementTypes.Add("Process", index++);
            elementTypes.Add("FlowObject", index++);
            elementTypes.Add("Event", index++);
            elementTypes.Add("StartEvent", index++);
            elementTypes.Add("EndEvent", index++);
            elementTypes.Add("IntermediateEvent", index++);
            elementTypes.Add("Activity", index++);
            elementTypes.Add("Sub-Process", index++);
            elementTypes.Add("Task", index++);
            elementTypes.Add("Gateway", index++);
            elementTypes.Add("Swimlane", index++);
            elementTypes.Add("Pool", index++);
            elementTypes.Add("Lane", index++);
            elementTypes.Add("Artifact", index++);
            elementTypes.Add("DataObject", index++);
            elementTypes.Add("TextAnnotation", index++);
            elementTypes.Add("Group", index++);
            elementTypes.Add("ConnectingObject", index++);
            elementTypes.Add("SequenceFlow", index++);
            elementTypes.Add("MessageFlow", index++);
            elementTypes.Add("Association", index);

            // The indexer overwrites, so repeated names keep the same value and the table ends
            // with six keys, with both Date and DateTime mapping to ValueType.Date. An attribute
            // type missing from this table and from elementTypes causes the attribute to be
            // dropped.
            attributeTypesToValueType = new Hashtable();
            attributeTypesToValueType["String"] = XmlOutputQuery.ValueType.String;
            attributeTypesToValueType["Integer"] = XmlOutputQuery.ValueType.Integer;
            attributeTypesToValueType["Date"] = XmlOutputQuery.ValueType.Date;
            attributeTypesToValueType["Boolean"] = XmlOutputQuery.ValueType.Boolean;

            attributeTypesToValueType["String"] = XmlOutputQuery.ValueType.String;
            attributeTypesToValueType["Integer"] = XmlOutputQuery.ValueType.Integer;
            attributeTypesToValueType["Float"] = XmlOutputQuery.ValueType.Float;
            attributeTypesToValueType["Boolean"] = XmlOutputQuery.ValueType.Boolean;
            attributeTypesToValueType["DateTime"] = XmlOutputQuery.ValueType.Date;
            attributeTypesToValueType["String"] = XmlOutputQuery.ValueType.String;
        }

        /// <summary>
        /// Import des vom Diagramm generierten XML-Strings (simple-xmlx) in die Datenbank
        /// </summary>
        /// <param name="documentData">Dokument</param>
        /// <param name="diagram">gesamtes Diagramm</param>
        public void SaveXmlOutput(DocumentData documentData, BPMNDiagram diagram)
        {
            // alte Beziehungszuordnungen entfernen bevor neue xml Elemente geschrieben werden
            documentData.RemoveElementRelation();
            SimpleXmlOutput simpleXmlOutput = new SimpleXmlOutput();
            XmlNode xmlDiagramNode = simpleXmlOutput.GetXmlDiagramNode(diagram, true, true);
            
            // Aufbau des Hashtabellen für ein schnelles Nachschlagen bei der Generierung der XML-Ausgabe
            references = new Hashtable();
            // These three tables are reset on every save. references holds one Reference per
            // referencing element GUID, and referencingElements keeps those GUIDs in first-seen
            // order because the Hashtable does not preserve order.
            referencingElements = new ArrayList();
            
            // First pass: elements must be saved and registered before any attribute is processed,
            // because element-typed attributes look up their targets in elements; this way an
            // attribute that points to an element appearing later in the XML still resolves.
            XmlNodeList elementNodes = xmlDiagramNode.SelectNodes("/bpmn/element");
            elements = new Hashtable();

            // Elemente verarbeiten und Informationen in der DB sichern
            foreach (XmlNode elementNode in elementNodes)
            {
                // Every element node must carry a type attribute, otherwise this throws
                // NullReferenceException.
                string elementType = elementNode.Attributes["type"].Value;
                
                // The GUID is the value of the first child whose name attribute is Id. If no such
                // child exists, the GUID stays empty and the element is not registered in
                // elements, so its attributes are skipped in the second pass.
                string elementGuid = string.Empty;
                foreach (XmlNode childNode in elementNode.ChildNodes)
                {
                    // A child node without a name attribute makes this throw
                    // NullReferenceException.
                    if (childNode.Attributes["name"].Value == "Id")
                    {
                        elementGuid = childNode.Attributes["value"].Value;
                        break;
                    }
                }

                BPMNElement model = ((BPMNObject)diagram).ElementModel.GetElementById(elementGuid);

                // Nodes without a matching model element are neither saved nor registered, so
                // their attributes are later saved with a null root element.
                if (model != null)
                {
                    // treeObject is true for artifacts (groups included), activities, lanes,
                    // processes and pools other than the main pool; every other element, including
                    // the main pool, is saved with false.
                    bool treeObject = false;

                    if (model is BPMNArtifact)
                    {
                        //Artefakte.die Gruppe wird auch als Artefakt modelliert...
                        treeObject = true;
                    }
                    else if (model is BPMNActivity)
                    {
                        treeObject = true;
                    }
                    else if (model is BPMNLane)
                    {
                        treeObject = true;
                    }
                    else if (model is BPMNPool && !((BPMNPool)model).MainPool)
                    {
                        treeObject = true;
                    }
                    else if (model is BPMNProcess)
                    {
                        treeObject = true;
                    }

                    string elementName = ((BPMNObject)model).GetDisplayAttribute().GetStringAttributeValue();
                    // Names longer than TElement.NameMaxLength are cut so that, with a limit of N,
                    // only the first N characters are kept; a null name is passed on unchanged.
                    if (elementName != null && elementName.Length > TElement.NameMaxLength)
                    {
                        elementName = elementName.Substring(0, TElement.NameMaxLength);
                    }

                    TElement tElement = xmlOuputQuery.SaveElementToDatabaseQuery(documentData, elementName, elementType, treeObject, elementGuid);

                    // Hashtable.Add throws ArgumentException if two saved elements carry the same
                    // GUID.
                    if (elementGuid != string.Empty)
                    {
                        elements.Add(elementGuid, tElement);
                    }
                }
            }

            //Diagrammattribute verarbeiten
            XmlNodeList attributeNodes = xmlDiagramNode.SelectNodes("/bpmn/attribute");
            // Diagram-level attributes have no root element and an empty GUID, so no references
            // are collected from them.
            SaveAttributes(documentData, attributeNodes, null, null, XmlOutputQuery.Category.DiagramBPMN, string.Empty);

            // Second pass over the same nodes, now that every linkable element is in elements. A
            // GUID whose model was not found yields null from the Hashtable, so those attributes
            // are stored without a root element and contribute no references.
            foreach (XmlNode elementNode in elementNodes)
            {
                string elementGuid = string.Empty;
                foreach (XmlNode childNode in elementNode.ChildNodes)
                {
                    if (childNode.Attributes["name"].Value == "Id")
                    {
                        elementGuid = childNode.Attributes["value"].Value;
                        break;
                    }
                }

                if (elementGuid != string.Empty)
                {
                    SaveAttributes(documentData, elementNode.SelectNodes("attribute"), (TElement)elements[elementGuid], null, XmlOutputQuery.Category.ElementBPMN, elementGuid);
                }
            }

            //Benutzerdefinierte Attribute des Diagramms verarbeiten
            attributeNodes = xmlDiagramNode.SelectNodes("/user/attribute");
            SaveAttributes(documentData, attributeNodes, null, null, XmlOutputQuery.Category.User, string.Empty);

            //Benutzerdefinierte Attribute von Elementen verarbeiten
            attributeNodes = xmlDiagramNode.SelectNodes("/user/element-ref");
            foreach (XmlNode elementNode in attributeNodes)
            {
                // A ref-id that is absent from elements gives a null root, which also turns off
                // reference collection for that node's attributes.
                string elementGuid = elementNode.Attributes["ref-id"].Value;
                SaveAttributes(documentData, elementNode.SelectNodes("attribute"), (TElement)elements[elementGuid], null, XmlOutputQuery.Category.User, elementGuid);
            }

            //Fest definierte Attribute des Diagramms verarbeiten
            attributeNodes = xmlDiagramNode.SelectNodes("/system/attribute");
            SaveAttributes(documentData, attributeNodes, null, null, XmlOutputQuery.Category.System, string.Empty);

            //Fest definierte Attribute von Elementen verarbeiten
            attributeNodes = xmlDiagramNode.SelectNodes("/system/element-ref");
            foreach (XmlNode elementNode in attributeNodes)
            {
                // Same handling as the user element references, but with the System category.
                string elementGuid = elementNode.Attributes["ref-id"].Value;
                SaveAttributes(documentData, elementNode.SelectNodes("attribute"), (TElement)elements[elementGuid], null, XmlOutputQuery.Category.System, elementGuid);
            }

            //Verweise speichern
            foreach (string id in referencingElements)
            {
                // Iterating the list rather than the Hashtable writes the references in the order
                // their elements were first seen.
                if (references.ContainsKey(id))
                {
                    Reference reference = (Reference)references[id];

                    // A reference is written only if it has a referencing element and GUID, a
                    // target element GUID, a document GUID and a revision. A DiagramRef without a
                    // matching ProcessRef, TaskRef or DiagramIdentical leaves the target GUID
                    // empty and is dropped.
                    if (reference.IsValid)
                    {
                        xmlOuputQuery.InsertDocumentElementReferenceQuery(documentData, reference.ReferencingElement, reference.ReferencingGuid, reference.ReferencedDocumentGuid,
                            reference.ReferencedDocumentRevision.ToString(), reference.ReferencedGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Stored as its integer value, False = 0 and True = 1, when an attribute row is written.
        /// </summary>
        public enum ValueBool { False, True }

        /// <summary>
        /// Walks a list of attribute nodes. For top-level attributes of a known element (root
        /// present, GUID non-empty), it first collects process and cross-document references into
        /// the static references table, then saves each node through the single-node overload.
        /// Recursive calls for sub-attributes pass an empty GUID, so only top-level attributes feed
        /// references.
        /// </summary>
        private static void SaveAttributes(DocumentData document, XmlNodeList xmlNodeList, ElementData rootElement, TAttribute parentAttribute, XmlOutputQuery.Category category, string elementGuid)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                //Gruppenverweise in die Verweistabelle hinzufügen. BPMNDDokButtons werden auch als Referenz verwendet !!!! 
                if (rootElement != null && elementGuid.Length > 0)
                {
                    string name = xmlNode.Attributes["name"].Value;
                    string type = xmlNode.Attributes["type"].Value;
                    string value = xmlNode.Attributes["value"] != null ? xmlNode.Attributes["value"].Value : string.Empty;

                    // Values have the form documentGuid;revision, so A;b gives document GUID A and
                    // Revision("b"). A non-empty value without a semicolon throws
                    // IndexOutOfRangeException at splittName[1], and a later matching attribute on
                    // the same element overwrites the document and revision.
                    if (name == "DiagramRef" || name == "DiagramRef" || name == "DiagramIdentical")
                    {
                        if (value.Length > 0)
                        {
                            Reference reference;

                            // One Reference per referencing element: a later attribute of the same
                            // element updates the existing entry instead of adding a second one.
                            if (references.ContainsKey(elementGuid))
                            {
                                reference = (Reference)references[elementGuid];
                            }
                            else
                            {
                                reference = new Reference(rootElement, elementGuid);
                                references.Add(elementGuid, reference);
                                referencingElements.Add(elementGuid);
                            }

                            // <Name;Revision-Kleinzeichen>
                            string[] splittName = value.Split(';');
                            reference.ReferencedDocumentGuid = splittName[0];
                            reference.ReferencedDocumentRevision = new Revision(splittName[1]);

                            // For DiagramIdentical, the referencing element's own GUID also
                            // becomes the target element GUID.
                            if (name == "DiagramIdentical")
                            {
                                reference.ReferencedGuid = elementGuid;
                            }
                        }
                    }

                    // ProcessRef on a Process or Sub-Process attribute sets the target GUID even
                    // when the value is empty, while TaskRef on a Task sets it only for a
                    // non-empty value; an empty target leaves the Reference invalid.
                    if ((name == "ProcessRef" && type == "Sub-Process") ||
                         (name == "ProcessRef" && type == "Process") ||
                         (name == "TaskRef" && type == "Task" && value.Length > 0))
                    {
                        Reference reference;

                        if (references.ContainsKey(elementGuid))
                        {
                            reference = (Reference)references[elementGuid];
                        }
                        else
                        {
                            reference = new Reference(rootElement, elementGuid);
                            references.Add(elementGuid, reference);
                            referencingElements.Add(elementGuid);
                        }

                        reference.ReferencedGuid = value;
                    }
                }

                // Every node is saved, whether or not it produced a reference.
                SaveAttributes(document, xmlNode, rootElement, parentAttribute, category);
            }
        }

        /// <summary>
        /// Saves one attribute node and, recursively, its hyperlinks and sub-attributes. The type
        /// attribute decides the path: an element type name makes the node a link to a saved
        /// element, a known value type is parsed into the matching typed slot, and any other type
        /// drops the node together with all its children. Unused slots keep the values set below
        /// (Int32.MaxValue, DateTime.MaxValue, decimal.MaxValue, ValueBool.False, empty string) and
        /// are passed to the insert as they are.
        /// </summary>
        private static void SaveAttributes(DocumentData document, XmlNode xmlNode, ElementData rootElement, TAttribute parentAttribute, XmlOutputQuery.Category category)
        {
            string name = xmlNode.Attributes["name"].Value;
            string type = xmlNode.Attributes["type"].Value;
            string value = xmlNode.Attributes["value"] != null ? xmlNode.Attributes["value"].Value : string.Empty;
            string format = xmlNode.Attributes["format"] != null ? xmlNode.Attributes["format"].Value : string.Empty;

            TElement attributeLink = null;
            XmlOutputQuery.ValueType valueType = XmlOutputQuery.ValueType.Unknown;
            string attributeValueString = string.Empty;
            int attributeValueInteger = Int32.MaxValue;
            DateTime attributeValueDate = DateTime.MaxValue;
            ValueBool attributeValueBoolean = ValueBool.False;
            decimal attributeValueFloat = decimal.MaxValue;
            string attributeValueGuid = null;

            // Element links: the value is the target element's GUID, and the value type stays
            // Unknown. If the target was not saved in the first pass, the attribute and its
            // children are skipped.
            if (elementTypes.Contains(type))
            {
                //Verweise zu anderen Elementen
                attributeValueString = value;

                if (elements.ContainsKey(value))
                {
                    attributeLink = (TElement)elements[value];
                }
                else
                {
                    return;
                }
            }
            else if (attributeTypesToValueType.Contains(type))
            {
                valueType = (XmlOutputQuery.ValueType)attributeTypesToValueType[type];

                switch (valueType)
                {
                    case XmlOutputQuery.ValueType.Unknown:
                        break;

                    case XmlOutputQuery.ValueType.String:
                        attributeValueString = value;
                        break;

                    case XmlOutputQuery.ValueType.Integer:
                        // An empty value gives Int32.MaxValue. Convert.ToInt32 throws
                        // FormatException for non-numeric text and OverflowException for
                        // out-of-range values, and neither is caught here.
                        attributeValueInteger = value.Length > 0 ? Convert.ToInt32(value) : Int32.MaxValue;
                        break;

                    case XmlOutputQuery.ValueType.Date:
                        // The PMDateTime string format is tried first, then Convert.ToDateTime
                        // under the current culture. If that throws, the error is logged and the
                        // text is parsed as dd.MM.yyyy HH:mm:ss in the invariant culture, which
                        // throws if it fails too. An empty value that PMDateTime does not accept
                        // yields DateTime.MaxValue.
                        PMDateTime pmDateTime = PMDateTime.MakeFromPMDateTimeString(value);
                        if (pmDateTime != null)
                        {
                            attributeValueDate = pmDateTime.DateTime;
                        }
                        else
                        {
                            try
                            {
                                attributeValueDate = value.Length > 0 ? Convert.ToDateTime(value) : DateTime.MaxValue;
                            }
                            catch (Exception e)
                            {
                                PMLogger.Instance.Log(e);
                                attributeValueDate = DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            }   
                        }                        
                        break;

                    case XmlOutputQuery.ValueType.Boolean:
                        // Only the exact strings "True" and "False" are recognised; any other
                        // text, including lower-case true, stays False.
                        if (value == Boolean.TrueString)
                        {
                            attributeValueBoolean = ValueBool.True;
                        }
                        else if (value == Boolean.FalseString)
                        {
                            attributeValueBoolean = ValueBool.False;
                        }
                        break;

                    case XmlOutputQuery.ValueType.Float:
                        // Parsed with Convert.ToDecimal under the current culture, so the decimal
                        // separator follows the machine setting; an empty value gives
                        // decimal.MaxValue.
                        attributeValueFloat = value.Length > 0 ? Convert.ToDecimal(value) : decimal.MaxValue;
                        break;
                }
            }
            else
            {
                // Types unknown to both tables are not stored, and neither are their hyperlinks or
                // sub-attributes.
                return;
            }

            //guids speichern um referenzen zu markieren 
            if (attributeValueString != null && attributeValueString != "")
            {
                // Only element links and String attributes fill attributeValueString, so only they
                // can yield a GUID. Plain GUIDs and related-document values are normalised, and
                // anything else gives null.
                attributeValueGuid = GetGuidFromAttributeValue(attributeValueString);
            }

            //Attribute eintragen-->
            parentAttribute = xmlOuputQuery.InsertAttributeToDatabaseQuery(document, attributeLink, rootElement, parentAttribute,
                Convert.ToInt32(category), name, type, format, attributeValueGuid, Convert.ToInt32(valueType), attributeValueString, true,
                attributeValueInteger, attributeValueDate, Convert.ToInt32(attributeValueBoolean), attributeValueFloat, Int32.MaxValue);
            //<--Attribute eintragen

            if (xmlNode.SelectNodes("hyperlink") != null)
            {
                //Links verarbeiten
                SaveHyperlinks(xmlNode.SelectNodes("hyperlink"), parentAttribute, category);
            }

            // The attribute just inserted becomes the parent of its sub-attributes, and the empty
            // GUID keeps nested attributes out of reference collection.
            if (xmlNode.SelectNodes("attribute") != null)
            {
                //Unterattribute verarbeiten
                SaveAttributes(document, xmlNode.SelectNodes("attribute"), rootElement, parentAttribute, category, "");
            }
        }

        /// <summary>
        /// Writes one hyperlink row per node under the given attribute, reading address and desc,
        /// each treated as empty when missing; a node with both empty is skipped.
        /// </summary>
        private static void SaveHyperlinks(XmlNodeList xmlNodeList, AttributeData attribute, XmlOutputQuery.Category category)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                string hRef = string.Empty;
                string title = string.Empty;

                if (xmlNode.Attributes["address"] != null)
                {
                    hRef = xmlNode.Attributes["address"].Value;
                }
                if (xmlNode.Attributes["desc"] != null)
                {
                    title = xmlNode.Attributes["desc"].Value;
                }

                if (hRef != string.Empty || title != string.Empty)
                {
                    xmlOuputQuery.InsertHyperlinkToDatabaseQuery(attribute, Convert.ToInt32(category), hRef, title);
                }
            }
        }

        /// <summary>
        /// Returns a GUID string in Guid.ToString's lower-case hyphenated form. That is the value
        /// itself if StringHelper.IsGuid accepts it, the embedded document GUID for a
        /// related-document value, and null otherwise. new Guid throws if the extracted text is
        /// null or is not a GUID.
        /// </summary>
        private static string GetGuidFromAttributeValue(string attributeValue)
        {
            if (attributeValue == null)
            {
                return null;
            }

            System.Guid guid;
            if (StringHelper.IsGuid(attributeValue, out guid))
            {
                return guid.ToString();
            }
            else if (BPMNObject.IsRelatedDocument(attributeValue))
            {
                guid = new System.Guid(GetGUIDFromAttributeValue(attributeValue));
                return guid.ToString();
            }
            return null;
        }

        /// <summary>
        /// For a related-document value, removes the &lt;RelatedDoc; prefix and every &gt;, then
        /// keeps the text before the first semicolon when that semicolon is past position 0; for
        /// example &lt;RelatedDoc;X;Y&gt; becomes X;Y and then X. Other values return null, and any
        /// exception is logged and the value reached so far is returned.
        /// </summary>
        public static string GetGUIDFromAttributeValue(string attributeValue)
        {
            string result = null;
            try
            {
                if (BPMNObject.IsRelatedDocument(attributeValue))
                {
                    result = attributeValue.Replace("<RelatedDoc;", "");
                    result = result.Replace(">", "");
                    int i = result.IndexOf(";");

                    if (i > 0)
                    {
                        result = result.Substring(0, i);
                    }
                }
            }

            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
            }
            return result;
        }


        /// <summary>
        /// Builds the lookup key for a related-document attribute and lets the query resolve it.
        /// The key is the owner's element GUID (null for the diagram itself), a preferred category
        /// and the attribute's name path. BPMN attributes give a one-name path with DiagramBPMN or
        /// ElementBPMN. User-defined attributes use the User category and split FullQualifiedName
        /// at underscores, so A_B gives [A, B]. Any other object is passed on with a null GUID, the
        /// Unknown category and an empty path.
        /// </summary>
        public string GetRelatedDocumentAttributeValue(int documentId, object attribute)
        {
            String elementGuid = null;
            XmlOutputQuery.Category preferredCategory = XmlOutputQuery.Category.Unknown;
            ArrayList names = new ArrayList();

            if (attribute is BPMNAttribute)
            {
                BPMNAttribute bpmnAttribute = (BPMNAttribute)attribute;

                if (bpmnAttribute.OwnerBPMNObject is BPMNDiagram)
                {
                    elementGuid = null;
                    preferredCategory = XmlOutputQuery.Category.DiagramBPMN;
                    names.Add(bpmnAttribute.Name);

                }
                else if (bpmnAttribute.OwnerBPMNObject is BPMNElement)
                {
                    elementGuid = bpmnAttribute.OwnerBPMNObject.GetId();
                    preferredCategory = XmlOutputQuery.Category.ElementBPMN;
                    names.Add(bpmnAttribute.Name);
                }
            }
            else if (attribute is UserDefinedAttribute)
            {
                UserDefinedAttribute userDefinedAttribute = (UserDefinedAttribute)attribute;

                if (userDefinedAttribute.AttributeHolder is BPMNDiagram)
                {
                    elementGuid = null;
                }
                else if (userDefinedAttribute.AttributeHolder is BPMNElement)
                {
                    elementGuid = userDefinedAttribute.AttributeHolder.GetId();
                }

                preferredCategory = XmlOutputQuery.Category.User;
                char[] separator = { '_' };
                names.AddRange(userDefinedAttribute.FullQualifiedName.Split(separator));
            }
            return xmlOuputQuery.GetRelatedDocumentAttributeValueQuery(documentId,
            elementGuid, preferredCategory, names);
        }

        #region class Reference

        /// <summary>
        /// Gathers one element's outgoing reference while its attributes are read: the referencing
        /// side is fixed at construction, and the target side starts empty until attributes fill
        /// it.
        /// </summary>
        private class Reference
        {
            readonly ElementData referenceElement;
            readonly string referenceGuid;
            string referencedGuid;
            string referencedDocumentGuid;
            Revision referencedDocumentRevision;

            public Reference(ElementData element, string elementGuid)
            {
                referenceElement = element;
                referenceGuid = elementGuid;
                referencedGuid = string.Empty;
                referencedDocumentGuid = string.Empty;
                referencedDocumentRevision = null;
            }

            public bool IsValid
            {
                get
                {
                    return (referenceElement != null) && (referenceGuid != string.Empty) && (referencedGuid.Length > 0) &&
                                (referencedDocumentGuid.Length > 0) && (referencedDocumentRevision != null);
                }
            }

            public ElementData ReferencingElement
            {
                get
                {
                    return referenceElement;
                }
            }

            public string ReferencingGuid
            {
                get
                {
                    return referenceGuid;
                }
            }

            public string ReferencedGuid
            {
                get
                {
                    return referencedGuid;
                }
                set
                {
                    referencedGuid = value;
                }
            }

            public string ReferencedDocumentGuid
            {
                get
                {
                    return referencedDocumentGuid;
                }
                set
                {
                    referencedDocumentGuid = value;
                }
            }

            public Revision ReferencedDocumentRevision
            {
                get
                {
                    return referencedDocumentRevision;
                }
                set
                {
                    referencedDocumentRevision = value;
                }
            }
        }

        #endregion class Reference

        #region Data

        /// <summary>
        /// Static state shared by all instances. elementTypes and attributeTypesToValueType are
        /// refilled by each constructor, while elements (GUID to saved TElement), references and
        /// referencingElements are reset at the start of each SaveXmlOutput and read by the static
        /// save methods.
        /// </summary>
        static Hashtable elementTypes;
        static Hashtable attributeTypesToValueType;
        static Hashtable elements;
        static Hashtable references;
        static ArrayList referencingElements;
        static XmlOutputQuery xmlOuputQuery;

        #endregion Data
    }

    #endregion class XmlOutputHelper
}
