/*
 * Extends XmlDocument so that a single XPDL package document links the BPMN model to its XPDL and
 * carnot XML. The CreateElement override turns elements in the XPDL and carnot namespaces into
 * typed wrappers, which the lookup helpers later cast. Update creates or refreshes the package
 * from an ImplementationManager. ImportTo copies XPDL and carnot data back onto BPMN elements,
 * matched by external id. The removal and attribute-change handlers delete the nodes tied to one
 * BPMN element. Split, merge, change detection and conversion delegate to XPDLPackage, while a
 * name-suffix registry and a carnot oid registry with a counter hold state shared across calls.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
    public class XPDLDocument : XmlDocument
    {
        #region Constructors

        public XPDLDocument() : base()
        {
            
        }

        #endregion

        #region XPDLDocument Infos

        /// <summary>
        /// The manager is dereferenced for the position registry, so it must not be null. A new
        /// PositionHelperRegistry is built on every call, and the flags stored here stay in force
        /// until the next Update.
        /// </summary>
        public void Update(ImplementationManager implementationManager, bool extAttrBPMN, bool extAttrSDA, bool extAttrUDA, bool carnotSupport, bool carnotChangeOrientation)
        {    
            this.implementationManager = implementationManager;

            this.extAttrBPMN = extAttrBPMN;
            this.extAttrSDA = extAttrSDA;
            this.extAttrUDA = extAttrUDA;

            this.carnotSupport = carnotSupport;

            this.positionHelperRegistry = new PositionHelperRegistry(implementationManager.ImplementationPackage, carnotChangeOrientation);
          
            XPDLPackage xpdlPackage = this.XpdlPackage;
            
            if (xpdlPackage != null)
            {                
                // Only when a package already exists is the oid registry rebuilt from the carnot
                // elements present, so newly generated oids skip the ones in use. A newly created
                // package leaves the registry as it was.
                UpdateCarnotObjectIdRegistry();
            }            
            else
            {
                // When there is no package yet, a new one is created and appended as the document
                // element.
                xpdlPackage = new XPDLPackage(this, false);
                this.AppendChild(xpdlPackage);
            }

            // Runs on both paths, so an existing package and a new one are filled from the same
            // implementation package.
            xpdlPackage.Update(this.implementationManager.ImplementationPackage);
        }

        public bool ExtAttrBPMN
        {
            get { return this.extAttrBPMN; }
        }

        public bool ExtAttrSDA
        {
            get { return this.extAttrSDA; }
        }

        public bool ExtAttrUDA
        {
            get { return this.extAttrUDA; }
        }

        /// <summary>
        /// Update sets this flag, and CreateElement also sets it to true whenever it meets an
        /// element in the carnot namespace.
        /// </summary>
        public bool CarnotSupport
        {
            get { return this.carnotSupport; }
        }

        /// <summary>
        /// Created once on first use and bound to this document's NameTable. The "xpdl" and
        /// "carnot" prefixes it registers are the ones every XPath query in this class uses.
        /// </summary>
        public XmlNamespaceManager XpdlNamespaceManager
        {
            get
            {
                if (this.xpdlNamespaceManager == null)
                {
                    this.xpdlNamespaceManager = new XmlNamespaceManager(this.NameTable);
                    this.xpdlNamespaceManager.AddNamespace("xpdl", "http://www.wfmc.org/2002/XPDL1.0");
                    this.xpdlNamespaceManager.AddNamespace("carnot", "http://www.carnot.ag/xpdl/3.1");
                }

                return this.xpdlNamespaceManager;
            }
        }

        public XPDLPackage XpdlPackage
        {
            get
            {
                // Holds only when the root element was created as an XPDLPackage wrapper. A
                // foreign root, or no root at all, yields null.
                if (this.DocumentElement is XPDLPackage)
                {
                    return (XPDLPackage)this.DocumentElement;
                }

                return null;
            }

            set
            {
                // RemoveAll with no argument is XmlNode's version, so the XML declaration and
                // comments are dropped along with the old root.
                this.RemoveAll();
                this.AppendChild(value);
            }
        }

        /// <summary>
        /// Finds the XPDL Activity whose Id equals the element's external id. Returns null when
        /// there is no package or no such activity.
        /// </summary>
        public XPDLApplication GetApplication(BPMNElement bpmnElement)
        {
            if (this.XpdlPackage == null)
            {
                return null;
            }

            XPDLActivity xpdlActivity = (XPDLActivity)GetXpdlElementById("Activity", bpmnElement.GetExternalId());

            if (xpdlActivity != null)
            {
                return xpdlActivity.GetApplication();
            }

            return null;
        }

        public PositionHelperRegistry PositionHelperRegistry
        {
            get { return this.positionHelperRegistry; }
        }
        
        /// <summary>
        /// Returns null until Update has supplied a manager.
        /// </summary>
        public FARegistry GetFlowAnalyserRegistry(BPMNElement bpmnElement) 
        {
            if (this.implementationManager != null) 
            {
                return this.implementationManager.GetFlowAnalyserRegistry(bpmnElement);
            }
            return null;
        }

        #endregion

        #region Overrides


        /// <summary>
        /// Always reports the XPDL namespace, whatever the root element is.
        /// </summary>
        public override string NamespaceURI
        {
            get
            {
                return "http://www.wfmc.org/2002/XPDL1.0";
            }

        }

        /// <summary>
        /// XmlDocument calls this while loading and while creating nodes, so parsed elements in the
        /// XPDL and carnot namespaces become wrapper instances. If a factory returns null for an
        /// unknown local name, a plain XmlElement is created instead. Any element in the carnot
        /// namespace turns carnotSupport on, even when no wrapper is made, so loading a file with
        /// carnot content enables the carnot import pass.
        /// </summary>
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            XmlElement xmlElement = null;

            if (namespaceURI.Equals("http://www.wfmc.org/2002/XPDL1.0"))
            {
                xmlElement = XPDLElement.CreateElement(localName, this);
            }
            else if (namespaceURI.Equals("http://www.carnot.ag/xpdl/3.1"))
            {
                xmlElement = CarnotElement.CreateElement(localName, this);
                this.carnotSupport = true;
            }
            
            if (xmlElement == null)
            {
                xmlElement = base.CreateElement(prefix, localName, namespaceURI);
            }

            return xmlElement;
        }


        /// <summary>
        /// Only the root is deep-imported into a fresh XPDLDocument, and ImportNode rebuilds the
        /// nodes through the new document's CreateElement. The declaration, comments, manager,
        /// flags and registries are not carried over.
        /// </summary>
        public override XmlNode Clone()
        {
            XPDLDocument xpdlDocument = new XPDLDocument();
            xpdlDocument.AppendChild(xpdlDocument.ImportNode(this.DocumentElement, true));

            return xpdlDocument;
        }

        /// <summary>
        /// Resolves the id through the implementation package, and returns null when no manager has
        /// been set.
        /// </summary>
        public BPMNElement BpmnElement(String id)
        {
            if (this.implementationManager != null)
            {
                return this.implementationManager.ImplementationPackage.GetElementById(id);
            }
            return null;
        }

        #endregion

        #region API       

        /// <summary>
        /// First reduces the document to the package alone, which removes any declaration or
        /// comment left from an earlier load or save. It then puts a fresh declaration, using the
        /// encoding's WebName such as "utf-8", and the constant comment in front of the root.
        /// Without a package, InsertBefore gets a null reference node and so appends both.
        /// </summary>
        public void Save(String filename, Encoding encoding)
        {
            XPDLPackage xpdlPackage = this.XpdlPackage;
            this.RemoveAll();

            if (xpdlPackage != null)
            {
                this.AppendChild(xpdlPackage);
            }

            this.InsertBefore(this.CreateXmlDeclaration("1.0", encoding.WebName, null), this.DocumentElement);
            this.InsertBefore(this.CreateComment(Constants.XML_COMMENT), this.DocumentElement);

            StreamWriter writer = new StreamWriter(filename, false, encoding);
            base.Save(writer);
            writer.Close();
        }
       
        #endregion

        #region Utils

        /// <summary>
        /// Maps the Id attribute to the element for every XPDL element with this local name.
        /// Elements without an Id, and nodes that are not XPDLElement wrappers, are skipped. Two
        /// elements with the same Id make Hashtable.Add throw ArgumentException.
        /// </summary>
        private Hashtable CreateIdToXpdlRegistry(String xpdlElementName)
        {
            Hashtable hashTable = new Hashtable();
            XmlNodeList xpdlElements = this.DocumentElement.SelectNodes("//" + XmlNameUtil.Instance.Name(xpdlElementName, "xpdl"), this.XpdlNamespaceManager);
            
            for (int i = 0; i < xpdlElements.Count; i++)
            {
                if (xpdlElements[i] is XPDLElement && ((XPDLElement)xpdlElements[i]).HasAttribute("Id"))
                {
                    hashTable.Add(((XPDLElement)xpdlElements[i]).Id, xpdlElements[i]);                  
                }
            }

            return hashTable;
        }

        /// <summary>
        /// Each value is either a single CarnotElement, for a plain Id, or a nested Hashtable from
        /// index to element, for indexed Ids grouped under the id that XmlElementWrapper extracts.
        /// Callers must therefore test each value with "is" before casting. A repeated plain Id, or
        /// a repeated index under one id, makes Add throw.
        /// </summary>
        private Hashtable CreateIdToCarnotRegistry(String carnotElementName)
        {
            Hashtable hashTable = new Hashtable();
            XmlNodeList carnotElements = GetCarnotElements(carnotElementName);
            
            for (int i = 0; i < carnotElements.Count; i++)
            {
                if (carnotElements[i] is CarnotElement && ((CarnotElement)carnotElements[i]).HasAttribute("Id"))
                {
                    String id = ((CarnotElement)carnotElements[i]).GetAttribute("Id");

                    if (XmlElementWrapper.IsIndexedId(id))
                    {
                        String bpmnExternalId =  XmlElementWrapper.GetIdOfIndexedId(id);
                        
                        if (!hashTable.Contains(bpmnExternalId))
                        {
                            hashTable.Add(bpmnExternalId, new Hashtable());
                        }

                        ((Hashtable) hashTable[bpmnExternalId]).Add(XmlElementWrapper.GetIndexOfIndexedId(id), carnotElements[i]);  
                    }
                    else
                    {
                        hashTable.Add(id, carnotElements[i]);
                    }
                    
                }
            }

            return hashTable;
        }

        private XmlNodeList GetXpdlElements(String xpdlElementName)
        {
            return this.DocumentElement.SelectNodes("//" + XmlNameUtil.Instance.Name(xpdlElementName, "xpdl"), this.XpdlNamespaceManager);
        }

        /// <summary>
        /// Returns the first descendant of the root with this local name and a matching Id
        /// attribute, or null when there is none. The id is quoted through ToXPathLiteral, so
        /// quotes in it cannot break the expression.
        /// </summary>
        public XPDLElement GetXpdlElementById(String xpdlElementName, String id)
        {
            String xpathExpression = "descendant::" + XmlNameUtil.Instance.Name(xpdlElementName, "xpdl") + "[@Id=" + ToXPathLiteral(id) + "]";
            return (XPDLElement)this.DocumentElement.SelectSingleNode(xpathExpression, this.XpdlNamespaceManager);
        }

        /// <summary>
        /// XPath 1.0 string literals cannot escape quotes, so the quote character is chosen from
        /// the one the value lacks. A value containing both is split with concat. Example: a'b"c
        /// gives concat('a',"'",'b"c'). A null value becomes the empty literal.
        /// </summary>
        private static String ToXPathLiteral(String value)
        {
            if (value == null)
            {
                return "''";
            }

            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }

            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }

            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Searches the whole document for elements with this local name in the carnot namespace.
        /// </summary>
        public XmlNodeList GetCarnotElements(String carnotElementName)
        {           
            return this.DocumentElement.SelectNodes("//" + XmlNameUtil.Instance.Name(carnotElementName, "carnot"), this.XpdlNamespaceManager);
        }

        /// <summary>
        /// Matches every element in the carnot namespace, whatever its local name.
        /// </summary>
        public XmlNodeList GetCarnotElements()
        {           
            return this.DocumentElement.SelectNodes("//carnot:*", this.XpdlNamespaceManager);
        }

        /// <summary>
        /// Keeps one counter per base name, starting at 1. Calling it twice with "Data" returns
        /// "Data1" and then "Data2". The document itself is never checked, so uniqueness holds only
        /// among names issued since the last ResetNameRegistry.
        /// </summary>
        public String MakeUniqueName(String name)
        {
            int nameIndex = 0;

            if (this.nameIndexRegistry.Contains(name))
            {
                nameIndex = (int) this.nameIndexRegistry[name];
            }

            nameIndex++;
            this.nameIndexRegistry[name] = nameIndex;
            return name + nameIndex.ToString();
        }

        public void ResetNameRegistry()
        {
            this.nameIndexRegistry.Clear();
        }

        /// <summary>
        /// Clearing also resets the counter to 0, so GetNextUniqueCarnotObjectId starts scanning
        /// again from the lowest free oid.
        /// </summary>
        private void UpdateCarnotObjectIdRegistry()
        {
            ClearCarnotObjectIdRegistry();

            XmlNodeList carnotElements = GetCarnotElements();

            foreach (CarnotElement carnotElement in carnotElements)
            {
                RegisterCarnotObjectId(carnotElement.GetOid());
            }
        }

        /// <summary>
        /// The hashtable serves as a set, with oids as keys and null values. An oid of -1 is never
        /// registered.
        /// </summary>
        public void RegisterCarnotObjectId(int oid)
        {
            if (oid != -1)
            {
                this.carnotObjectIdRegistry[oid] = null;
            }
        }

        public bool IsCarnotObjectIdRegistered(int oid)
        {
            return this.carnotObjectIdRegistry.Contains(oid);
        }

        /// <summary>
        /// Scans upward from currentUniqueId past every registered oid, then registers and returns
        /// the first free one. Example: with {0,1,3} registered and the counter at 0, it returns 2,
        /// and the next call skips 2 and 3 to return 4.
        /// </summary>
        public int GetNextUniqueCarnotObjectId()
        {
            while (IsCarnotObjectIdRegistered(this.currentUniqueId))
            {
                this.currentUniqueId++;
            }

            RegisterCarnotObjectId(this.currentUniqueId);

            return this.currentUniqueId;
        }

        public void ClearCarnotObjectIdRegistry()
        {
            this.carnotObjectIdRegistry.Clear();
            this.currentUniqueId = 0;
        }
        #endregion

        #region Import
        
        /// <summary>
        /// An empty list means no rule was violated. Only wrong-task-type findings are collected
        /// here.
        /// </summary>
        public ArrayList CheckImportRules(BPMNDiagram bpmnDiagram)
        {
            ArrayList ruleViolations = new ArrayList();
            ruleViolations.AddRange(GetWrongTaskTypeActivities(bpmnDiagram));
            
            return ruleViolations;
        }

        /// <summary>
        /// A BPMN task is checked only when an XPDL Activity shares its external id, carnot support
        /// is on and the activity has the "CarnotExt" extended attribute. A violation is recorded
        /// when the carnot activity's Implementation attribute differs from the value that
        /// CarnotActivity.GetImplementation derives from the task. A missing Implementation
        /// attribute records nothing.
        /// </summary>
        private ArrayList GetWrongTaskTypeActivities(BPMNDiagram bpmnDiagram)
        {
            ArrayList ruleViolations = new ArrayList();

            
            Hashtable idToXpdlRegistry = CreateIdToXpdlRegistry("Activity");

            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
                if (bpmnElement is BPMNTask && idToXpdlRegistry.Contains(((BPMNObject) bpmnElement).GetExternalId()))
                {
                    XPDLActivity xpdlActivity = (XPDLActivity) idToXpdlRegistry[((BPMNObject) bpmnElement).GetExternalId()];

                    if (CarnotSupport && xpdlActivity.HasExtendedAttribute("CarnotExt"))
                    {
                        CarnotActivity carnotActivity = xpdlActivity.MakeOrGetCarnotActivity();

                        if (carnotActivity.HasAttribute("Implementation"))
                        {
                            if (!carnotActivity.GetAttribute("Implementation").Equals(CarnotActivity.GetImplementation((BPMNTask) bpmnElement)))
                            {
                                ruleViolations.Add(new XPDLActivityImportRuleViolation(xpdlActivity, XPDLImportRuleType.WrongTaskTypeActivity));
                            }
                        }                       
                    }       
                }
            }

            return ruleViolations;
        }

        /// <summary>
        /// Works in two passes over the diagram's elements: first the XPDL transitions and
        /// applications, then, only with carnot support, triggers, event handlers and carnot
        /// activities. The result ANDs every import result and is true when nothing was imported.
        /// Because &amp;= does not short-circuit, every import still runs after one returns false.
        /// </summary>
        public bool ImportTo(BPMNDiagram bpmnDiagram)
        {
            bool isComplete = true;
            Hashtable transitionsReg = CreateIdToXpdlRegistry("Transition");
            Hashtable activitiesReg = CreateIdToXpdlRegistry("Activity");
            Hashtable applicationsReg = CreateIdToXpdlRegistry("Application");
            
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
                if (bpmnElement is BPMNSequenceFlow && transitionsReg.Contains(((BPMNObject) bpmnElement).GetExternalId()))
                {
                    isComplete &= ((XPDLTransition) transitionsReg[((BPMNObject) bpmnElement).GetExternalId()]).Import((BPMNSequenceFlow) bpmnElement);
                }

                if (bpmnElement is BPMNFlowObject && activitiesReg.Contains(((BPMNObject) bpmnElement).GetExternalId()))
                {
                    BPMNAttribute bpmnAttribute = ((BPMNObject)bpmnElement).GetAttributeByNameIfConditionsFulfilled("Implementation");

                    // The activity registry is keyed by Id and looked up by external id, so this
                    // tests whether an Application has the same Id as the element. In that case
                    // the element's Implementation attribute becomes "Other".
                    if (bpmnAttribute != null && applicationsReg.Contains(((XPDLActivity) activitiesReg[((BPMNObject) bpmnElement).GetExternalId()]).Id)) 
                    {
                        bpmnAttribute.SetStringAttributeValue("Other");
                    }        
                }
            }

            // True when Update enabled it or when loading created any carnot-namespace element.
            if (CarnotSupport)
            {
                Hashtable eventHandlersReg = CreateIdToCarnotRegistry("EventHandler");
                Hashtable triggersReg = CreateIdToCarnotRegistry("Trigger");
                Hashtable carnotActivitiesReg = CreateIdToCarnotRegistry("Activity");

                foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
                {
                    // A trigger entry is either a single CarnotTrigger or a table of indexed
                    // triggers; each indexed one is imported together with its index.
                    if (bpmnElement is BPMNStartEvent && triggersReg.Contains(((BPMNObject)bpmnElement).GetExternalId()))
                    {
                        if (triggersReg[((BPMNObject)bpmnElement).GetExternalId()] is CarnotTrigger)
                        {
                            isComplete &= ((CarnotTrigger)triggersReg[((BPMNObject)bpmnElement).GetExternalId()]).Import((BPMNStartEvent)bpmnElement);
                        }
                        else if (triggersReg[((BPMNObject)bpmnElement).GetExternalId()] is Hashtable)
                        {
                            foreach (DictionaryEntry triggers in (Hashtable)triggersReg[((BPMNObject)bpmnElement).GetExternalId()])
                            {
                                isComplete &= ((CarnotTrigger)triggers.Value).Import((BPMNStartEvent)bpmnElement, (int) triggers.Key);
                            }
                        }     
                    }
                    
                    if (bpmnElement is BPMNIntermediateEvent && eventHandlersReg.Contains(((BPMNObject)bpmnElement).GetExternalId()))
                    {      
                        if (eventHandlersReg[((BPMNObject)bpmnElement).GetExternalId()] is CarnotEventHandler)
                        {
                            isComplete &= ((CarnotEventHandler)eventHandlersReg[((BPMNObject)bpmnElement).GetExternalId()]).Import((BPMNIntermediateEvent)bpmnElement);
                        }
                        else if (eventHandlersReg[((BPMNObject)bpmnElement).GetExternalId()] is Hashtable)
                        {
                            foreach (DictionaryEntry eventHandlers in (Hashtable)eventHandlersReg[((BPMNObject)bpmnElement).GetExternalId()])
                            {
                                isComplete &= ((CarnotEventHandler)eventHandlers.Value).Import((BPMNIntermediateEvent)bpmnElement, (int) eventHandlers.Key);
                            }
                        }    
                    }

                    // Carnot activity Ids are assumed plain here, so the entry is cast straight to
                    // CarnotActivity.
                    if (bpmnElement is BPMNActivity && carnotActivitiesReg.Contains(((BPMNObject)bpmnElement).GetExternalId()))
                    {
                        isComplete &= ((CarnotActivity)carnotActivitiesReg[((BPMNObject)bpmnElement).GetExternalId()]).Import((BPMNActivity)bpmnElement);
                    }
                }
            }

            return isComplete;
        }
        #endregion

        #region RemoveAll

        /// <summary>
        /// Does nothing without a package. A sequence flow removes its transitions, and a flow
        /// object removes its activity, application and helper variable, plus its triggers when it
        /// is a start event. A lane removes its participant, and other element types are ignored.
        /// </summary>
        public void RemoveAll(BPMNElement bpmnElement)
        {
            if (this.XpdlPackage == null)
            {
                return;
            }

            if (bpmnElement is BPMNSequenceFlow)
            {
                RemoveTransitions((BPMNSequenceFlow)bpmnElement);
            }
            else if (bpmnElement is BPMNFlowObject)
            {
                if (bpmnElement is BPMNStartEvent)
                {
                    RemoveTriggers((BPMNStartEvent)bpmnElement);
                }

                RemoveActivity((BPMNFlowObject)bpmnElement);
                RemoveApplication((BPMNFlowObject)bpmnElement);
                RemoveHelperVariable((BPMNFlowObject)bpmnElement);
            }
            else if (bpmnElement is BPMNLane)
            {
                RemoveParticipant((BPMNLane)bpmnElement);
            }
        }

        private void RemoveTransitions(BPMNSequenceFlow bpmnSequenceFlow)
        {
            // Loops over every Transitions container found, so a matching transition is removed
            // wherever it appears.
            XmlNodeList transitions = GetXpdlElements("Transitions");

            for (int i = 0; i < transitions.Count; i++)
            {                
                ((XPDLTransitions)transitions[i]).RemoveTransition(bpmnSequenceFlow);
            }
        }

        private void RemoveTriggers(BPMNStartEvent bpmnStartEvent)
        {
            XmlNodeList triggers = GetCarnotElements("Triggers");

            for (int i = 0; i < triggers.Count; i ++)
            {
                ((CarnotTriggers)triggers[i]).RemoveTriggers(bpmnStartEvent);                
            }
        }

        /// <summary>
        /// The carnot registry is rebuilt on each call. Nothing happens unless this event's
        /// triggers are indexed, that is, stored as a table. The trigger at the given index is
        /// removed, and with decrementFollowingIds every higher index moves down by one. Example:
        /// indices 0, 1 and 2 with index 1 removed leave 0 and 1.
        /// </summary>
        private void RemoveTrigger(BPMNStartEvent bpmnStartEvent, int index, bool decrementFollowingIds)
        {
            Hashtable triggersIdToXpdlRegistry = CreateIdToCarnotRegistry("Trigger");

            if (triggersIdToXpdlRegistry.Contains(bpmnStartEvent.GetExternalId()) && triggersIdToXpdlRegistry[bpmnStartEvent.GetExternalId()] is Hashtable)
            {
                Hashtable triggers = (Hashtable)triggersIdToXpdlRegistry[bpmnStartEvent.GetExternalId()];

                foreach (int key in triggers.Keys)
                {
                    if (key == index)
                    {
                        ((CarnotTrigger)triggers[key]).ParentNode.RemoveChild((CarnotTrigger)triggers[key]);
                    }
                    else if (key > index)
                    {
                        if (decrementFollowingIds)
                        {
                            ((CarnotTrigger)triggers[key]).DecrementIndexedId();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same steps as RemoveTrigger, applied to the indexed event handlers of an
        /// intermediate event.
        /// </summary>
        private void RemoveEventHandler(BPMNIntermediateEvent bpmnIntermediateEvent, int index, bool decrementFollowingIds)
        {
            Hashtable triggersIdToXpdlRegistry = CreateIdToCarnotRegistry("EventHandler");

            if (triggersIdToXpdlRegistry.Contains(bpmnIntermediateEvent.GetExternalId()) && triggersIdToXpdlRegistry[bpmnIntermediateEvent.GetExternalId()] is Hashtable)
            {
                Hashtable eventHandlers = (Hashtable)triggersIdToXpdlRegistry[bpmnIntermediateEvent.GetExternalId()];

                foreach (int key in eventHandlers.Keys)
                {
                    if (key == index)
                    {
                        ((CarnotEventHandler)eventHandlers[key]).ParentNode.RemoveChild((CarnotEventHandler)eventHandlers[key]);
                    }
                    else if (key > index)
                    {
                        if (decrementFollowingIds)
                        {
                            ((CarnotEventHandler)eventHandlers[key]).DecrementIndexedId();
                        }
                    }
                }
            }
        }

        private void RemoveActivity(BPMNFlowObject bpmnFlowObject)
        {
            XmlNodeList activities = GetXpdlElements("Activities");

            for (int i = 0; i < activities.Count; i++)
            {
                ((XPDLActivities)activities[i]).RemoveActivity(bpmnFlowObject);
            }
        }

        private void RemoveApplication(BPMNFlowObject bpmnFlowObject)
        {
            XmlNodeList applications = GetXpdlElements("Applications");

            for (int i = 0; i < applications.Count; i++)
            {
                ((XPDLApplications)applications[i]).RemoveApplication(bpmnFlowObject);
            }
        }

        private void RemoveHelperVariable(BPMNFlowObject bpmnFlowObject)
        {
            XmlNodeList dataFields = GetXpdlElements("DataFields");

            for (int i = 0; i < dataFields.Count; i++)
            {
                ((XPDLDataFields)dataFields[i]).RemoveFlowControlHelperVariable(bpmnFlowObject);
            }
        }

        private void RemoveParticipant(BPMNLane bpmnLane)
        {
            XmlNodeList participants = GetXpdlElements("Participants");

            for (int i = 0; i < participants.Count; i++)
            {
                ((XPDLParticipants)participants[i]).RemoveParticipant(bpmnLane);
            }

        }
        #endregion

        #region Position 
        /// <summary>
        /// Does nothing without a package; otherwise every carnot Diagrams container resets the
        /// positions it holds for this element.
        /// </summary>
        public void ResetCarnotPosition(BPMNElement bpmnElement)
        {
            if (this.XpdlPackage == null)
            {
                return;
            }

            XmlNodeList diagrams = GetCarnotElements("Diagrams");

            for (int i = 0; i < diagrams.Count; i++)
            {
                ((CarnotDiagrams)diagrams[i]).ResetPositions(bpmnElement);
            }
        }

        /// <summary>
        /// Resets all positions in every carnot Diagrams container; does nothing without a package.
        /// </summary>
        public void ResetCarnotPositions()
        {
            if (this.XpdlPackage == null)
            {
                return;
            }

            XmlNodeList diagrams = GetCarnotElements("Diagrams");

            for (int i = 0; i < diagrams.Count; i++)
            {
                ((CarnotDiagrams)diagrams[i]).ResetPositions();
            }
        }
        #endregion

        #region BPMNAttributeHandler

        /// <summary>
        /// Maps an attribute change to the removal of the XPDL and carnot nodes it invalidates. A
        /// change to the event's own Trigger, a gateway's GatewayType or ExclusiveType, or a task's
        /// TaskType discards everything for the element through RemoveAll. A change to
        /// EventDetailType removes only the trigger or handler whose index equals the attribute's
        /// position among its handler's attributes, without renumbering the rest.
        /// </summary>
        public void BpmnAttributeChanged(BPMNAttribute bpmnAttribute)
        {
            if (this.XpdlPackage == null || bpmnAttribute == null)
            {
                return;
            }

            if (bpmnAttribute.OwnerBPMNObject is BPMNStartEvent)
            {
                if (bpmnAttribute.AttributeHandler is BPMNStartEvent && bpmnAttribute.Name.Equals("Trigger"))
                {
                    RemoveAll((BPMNStartEvent)bpmnAttribute.OwnerBPMNObject);
                }
                else if (bpmnAttribute.AttributeHandler is BPMNEventDetail && bpmnAttribute.Name.Equals("EventDetailType"))
                {
                    BPMNAttribute[] attributes = bpmnAttribute.AttributeHandler.GetAttributes();
                    
                    for (int i = 0; i < attributes.Length; i++) 
                    {
                        if (attributes[i] == bpmnAttribute)
                        {
                            RemoveTrigger((BPMNStartEvent)bpmnAttribute.OwnerBPMNObject, i, false);
                        }
                    }
                }
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNIntermediateEvent)
            {
                if (bpmnAttribute.AttributeHandler is BPMNIntermediateEvent && bpmnAttribute.Name.Equals("Trigger"))
                {
                    RemoveAll((BPMNIntermediateEvent)bpmnAttribute.OwnerBPMNObject);
                }
                else if (bpmnAttribute.AttributeHandler is BPMNEventDetail && bpmnAttribute.Name.Equals("EventDetailType"))
                {
                    BPMNAttribute[] attributes = bpmnAttribute.AttributeHandler.GetAttributes();

                    for (int i = 0; i < attributes.Length; i++)
                    {
                        if (attributes[i] == bpmnAttribute)
                        {
                            RemoveEventHandler((BPMNIntermediateEvent)bpmnAttribute.OwnerBPMNObject, i, false);
                        }
                    }
                }
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNGateway)
            {               
                if (bpmnAttribute.Name.Equals("GatewayType") || bpmnAttribute.Name.Equals("ExclusiveType"))
                {
                    RemoveAll((BPMNGateway)bpmnAttribute.OwnerBPMNObject);
                }
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNTask && bpmnAttribute.Name.Equals("TaskType"))
            {
                RemoveAll((BPMNTask)bpmnAttribute.OwnerBPMNObject);
            }

            // Runs after the branches above and independently of them, so any flow object whose
            // Implementation changes also loses its XPDL Application.
            if (bpmnAttribute.OwnerBPMNObject is BPMNFlowObject && bpmnAttribute.Name.Equals("Implementation"))
            {
                RemoveApplication((BPMNFlowObject)bpmnAttribute.OwnerBPMNObject);
            }
        }

        /// <summary>
        /// Runs when one value is removed from a multi-valued Trigger attribute. The matching
        /// indexed trigger or event handler is deleted, and the later ones are renumbered by
        /// passing true. Owners that are not BPMNElements, a null attribute and a missing package
        /// are ignored.
        /// </summary>
        public void BpmnAttributeValueRemoved(BPMNAttribute bpmnAttribute, int index)
        {
            if (this.XpdlPackage == null || bpmnAttribute == null || !(bpmnAttribute.OwnerBPMNObject is BPMNElement))
            {
                return;
            }

            if (bpmnAttribute.OwnerBPMNObject is BPMNStartEvent)
            {                
                if (bpmnAttribute.Name.Equals("Trigger"))
                {                    
                    RemoveTrigger((BPMNStartEvent)bpmnAttribute.OwnerBPMNObject, index, true);
                }    
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNIntermediateEvent)
            {
                if (bpmnAttribute.Name.Equals("Trigger"))
                {
                    RemoveEventHandler((BPMNIntermediateEvent)bpmnAttribute.OwnerBPMNObject, index, true);
                }
            }
        }
        #endregion

        #region Split

        /// <summary>
        /// Never returns null: without a package the result is an empty ArrayList.
        /// </summary>
        public ICollection Split()
        {
            if (this.XpdlPackage != null)
            {
                return this.XpdlPackage.Split();
            }

            return new ArrayList();
        }
        #endregion

        #region Merge

        /// <summary>
        /// The XpdlPackage setter clears the whole document, so earlier content, declaration and
        /// comments are replaced by the merged package.
        /// </summary>
        public void Merge(ICollection xpdlDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
        {            
            this.XpdlPackage =  new XPDLPackage(xpdlDocuments, manualXmlMergeHandler, this);
        }

        /// <summary>
        /// Does nothing when there is no package to merge into.
        /// </summary>
        public void MergeTemplate(XPDLDocument template, IManualXmlMergeHandler manualXmlMergeHandler)
        {
            if (this.XpdlPackage != null)
            {
                this.XpdlPackage.MergeTemplate(template, manualXmlMergeHandler);
            }
        }
        #endregion


        #region Check for changes

        /// <summary>
        /// A null document counts as changed. Two documents without packages count as unchanged,
        /// and only one lacking a package counts as changed. Otherwise the packages decide.
        /// </summary>
        public bool ImplementationChanged(XPDLDocument xpdlDocument)
        {
            if (xpdlDocument == null)
            {
                return true;
            }

            if (this.XpdlPackage == null && xpdlDocument.XpdlPackage == null)
            {
                return false;
            }
            
            if (this.XpdlPackage == null || xpdlDocument.XpdlPackage == null)
            {
                return true;
            }

            return this.XpdlPackage.ImplementationChanged(xpdlDocument.XpdlPackage);
        }
       
        #endregion

        #region Convert 

        /// <summary>
        /// Always returns a new diagram of the extended edition, marked as XPDL-implemented. It is
        /// filled from the package when one exists and is otherwise left empty.
        /// </summary>
        public BPMNDiagram ConvertInto(bool xorMarkerVisible)
        {
            BPMNDiagram bpmnDiagram = BPMNElementFactory.GetInstance().CreateDiagram(DiagramEdition.Extended);       
            bpmnDiagram.UpdateImplementation().SetXPDL();
            
            if (this.XpdlPackage != null)
            {
                this.XpdlPackage.ConvertInto(bpmnDiagram, xorMarkerVisible);
            }

            return bpmnDiagram;            
        }

        #endregion

        #region Member Variables

        private ImplementationManager implementationManager;
       
        /// <summary>
        /// Maps each base name to the last suffix MakeUniqueName issued for it.
        /// </summary>
        private Hashtable nameIndexRegistry = new Hashtable();

        /// <summary>
        /// These three flags stay false until Update sets them.
        /// </summary>
        private bool extAttrBPMN = false;
        private bool extAttrSDA = false;
        private bool extAttrUDA = false;

        private bool carnotSupport;
        /// <summary>
        /// Set of carnot oids in use; only the keys matter.
        /// </summary>
        private Hashtable carnotObjectIdRegistry = new Hashtable();
        /// <summary>
        /// Lowest candidate for the next generated oid; reset to 0 whenever the registry is
        /// cleared.
        /// </summary>
        private int currentUniqueId = 0;

        private PositionHelperRegistry positionHelperRegistry;
        private XmlNamespaceManager xpdlNamespaceManager;

        #endregion
    }
}
