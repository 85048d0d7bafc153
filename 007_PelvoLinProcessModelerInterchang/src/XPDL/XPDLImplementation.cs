/*
 * Holds an imported XPDL package document as the implementation of a BPMN process and relates its
 * activities to diagram elements. The document is set by a constructor, copied by Clone and
 * dropped by DeleteContent. When it is null, Name falls back to a resource text, ImportTo returns
 * false and the lookup and check methods return empty results. GetDirectImplementationElements
 * matches diagram elements to package activities by external id, and its result feeds both
 * GetUnassignableImplementationElements and Validate.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.Util;
    using PelvoLin.ProcessModeler.Core.Validation.Violations;
    using PelvoLin.ProcessModeler.Interchange.XPDL.Core;
    using Implementation = PelvoLin.ProcessModeler.Interchange.Implementation;

    public class XPDLImplementation : Implementation
    {
        /// <summary>
        /// Null when no package was found, or after DeleteContent; the members that read it check
        /// for null first.
        /// </summary>
        private XPDLDocument xpdlDocument;

        public XPDLImplementation(XmlElement /*!*/ implementationElement)
            : base(ImplementationTechnologie.XPDL10, implementationElement)
        {
            // Content is kept only when its first child is a Package element. That element is
            // imported with its descendants into a new XPDLDocument; otherwise the document stays
            // null.
            if (implementationElement.FirstChild != null && implementationElement.FirstChild.LocalName.Equals("Package"))
            {
                this.xpdlDocument = new XPDLDocument();
                this.xpdlDocument.AppendChild(this.xpdlDocument.ImportNode(implementationElement.FirstChild, true));
            }
        }

        /// <summary>
        /// The process id given to the base is the package Id, or an empty string when the document
        /// has no package.
        /// </summary>
        public XPDLImplementation(ImplementationState state, XPDLDocument /*!*/ xpdlDocument)
            : base(ImplementationTechnologie.XPDL10, state, "1.0", xpdlDocument.XpdlPackage != null ? xpdlDocument.XpdlPackage.Id : string.Empty)
        {
            this.xpdlDocument = xpdlDocument;
        }

        public XPDLImplementation(ImplementationState state, string /*!*/ processId)
            : base(ImplementationTechnologie.XPDL10, state, "1.0", processId)
        {
        }

        public XPDLImplementation(XPDLImplementation /*!*/ other)
            : base(other)
        {
            // The copy receives the result of the document's Clone() rather than the same
            // reference, and stays null when there is no document.
            this.xpdlDocument = other.xpdlDocument != null ? (XPDLDocument)other.xpdlDocument.Clone() : null;
        }

        public override Implementation Clone()
        {
            return new XPDLImplementation(this);
        }

        public override string Name
        {
            get
            {
                // Uses the package's name attribute; without a document or package it returns the
                // localized unnamed text.
                if (this.xpdlDocument != null && this.xpdlDocument.XpdlPackage != null)
                {
                    return this.xpdlDocument.XpdlPackage.NameAttr;
                }
                return CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed");
            }
        }

        protected override XmlElement ImplementationContent
        {
            get
            {
                if (this.xpdlDocument != null)
                {
                    return this.xpdlDocument.DocumentElement;
                }
                return null;
            }
        }

        protected override void DeleteContent()
        {
            this.xpdlDocument = null;
        }

        public XPDLDocument XpdlDocument
        {
            get
            {
                return this.xpdlDocument;
            }
        }

        /// <summary>
        /// An implementation of any other type counts as changed. Two null documents are unchanged,
        /// exactly one null document is a change, and otherwise the two documents are compared with
        /// each other.
        /// </summary>
        public override bool ImplementationChanged(Implementation implementation)
        {
            if (!(implementation is XPDLImplementation))
            {
                return true;
            }
            XPDLDocument d = ((XPDLImplementation)implementation).xpdlDocument;
            if (this.xpdlDocument == null && d == null)
            {
                return false;
            }
            return this.xpdlDocument == null || d == null || this.xpdlDocument.ImplementationChanged(d);
        }

        /// <summary>
        /// Adds one UnassignableElement violation for each package activity that no diagram element
        /// accounts for, then appends the document's own rule violations. Without a document the
        /// list is empty.
        /// </summary>
        public override ArrayList CheckImportRules(BPMNDiagram /*!*/ bpmnDiagram)
        {
            ArrayList list = new ArrayList();
            if (this.xpdlDocument != null)
            {
                // Check elements not assignable to BPMN elements
                foreach (XPDLImplementationElement e in this.GetUnassignableImplementationElements(bpmnDiagram))
                {
                    list.Add(new XPDLElementImportRuleViolation(e, XPDLImportRuleType.UnassignableElement));
                }
                // Check document elements
                list.AddRange(this.xpdlDocument.CheckImportRules(bpmnDiagram));
            }
            return list;
        }

        public override void Validate(BPMNProcess /*!*/ bpmnProcess)
        {
            // The violation is added when the document has at least one assignable direct
            // implementation element for the process's diagram.
            if (this.xpdlDocument != null && this.GetAssignableImplementationElements(this.GetDirectImplementationElements(bpmnProcess.ElementModel.Diagram)).Count > 0)
            {
                bpmnProcess.AddViolation(TViolationCode.XpdlInvalidProcessImport);
            }
        }

        public override bool ImportTo(BPMNDiagram /*!*/ bpmnDiagram)
        {
            return this.xpdlDocument != null && this.xpdlDocument.ImportTo(bpmnDiagram);
        }

        /// <summary>
        /// Asks the package for the activities and transitions that belong to each diagram
        /// element's external id. An element is included only if at least one activity was found
        /// and the wrapper reports it as a direct implementation. Keys are external ids, and
        /// Hashtable.Add throws ArgumentException if two included elements share one.
        /// </summary>
        public override Hashtable GetDirectImplementationElements(BPMNDiagram /*!*/ bpmnDiagram)
        {
            Hashtable hashtable = new Hashtable();
            if (this.xpdlDocument != null && this.xpdlDocument.XpdlPackage != null)
            {
                foreach (BPMNElement e in bpmnDiagram.ElementModel.Elements)
                {
                    List<XPDLActivity> activities;
                    List<XPDLTransition> transitions;
                    this.xpdlDocument.XpdlPackage.GetImplementationElements(e.GetExternalId(), out activities, out transitions);
                    if (activities.Count > 0)
                    {
                        var implementationElement = new XPDLImplementationElement(e, activities, transitions);
                        if (implementationElement.IsDirectImplementationElement)
                        {
                            hashtable.Add(e.GetExternalId(), implementationElement);
                        }
                    }
                }
            }
            return hashtable;
        }

        public override ArrayList GetUnassignableImplementationElements(BPMNDiagram /*!*/ bpmnDiagram)
        {
            ArrayList list = new ArrayList();
            if (this.xpdlDocument != null && this.xpdlDocument.XpdlPackage != null)
            {
                Hashtable elementIdHashtable = new Hashtable(); // Key: externalId; Value: BPMNElement
                foreach (BPMNElement e in bpmnDiagram.ElementModel.Elements)
                {
                    elementIdHashtable[e.GetExternalId()] = e;
                }

                Hashtable activityHashtable = this.GetAssignableImplementationElements(this.GetDirectImplementationElements(bpmnDiagram)); // Hashtable with directly implemented activities
                // An activity is reported when its ImplementationId matches neither a diagram
                // element's external id nor a key of the assignable table. For example, with
                // diagram ids A and B and activities implementing A and C, only the activity for C
                // is listed, wrapped without a BPMN element.
                foreach (XPDLActivity activity in this.xpdlDocument.XpdlPackage.SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Activity", "xpdl"), XpdlDocument.XpdlNamespaceManager))
                {
                    // Activities referenced directly in XPDL
                    string activityId = activity.ImplementationId;
                    if (!elementIdHashtable.Contains(activityId) && !activityHashtable.Contains(activityId))
                    {
                        list.Add(new XPDLImplementationElement(null, activity));
                    }
                }
            }
            return list;
        }

        public override bool IsImplemented(BPMNElement bpmnElement)
        {
            return false;
        }

        #region Factory Methods

        /// <summary>
        /// XmlResolver is set to null before Load, so external resources the file refers to are not
        /// resolved. Load throws if the file is missing or is not well-formed XML. The result is
        /// marked as an Import.
        /// </summary>
        public static XPDLImplementation MakeXpdlImplementation(string /*!*/ filename)
        {
            var xpdlDocument = new XPDLDocument();
            xpdlDocument.XmlResolver = null;
            xpdlDocument.Load(filename);
            return new XPDLImplementation(ImplementationState.Import, xpdlDocument);
        }

        #endregion Factory Methods
    }
}
