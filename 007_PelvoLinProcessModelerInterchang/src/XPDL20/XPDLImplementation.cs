/*
 * Wraps an XPDL 2.0 package as an implementation record and relates its activities to the elements
 * of a BPMN diagram by external id. The document can come from stored implementation XML, from a
 * file loaded through MakeXpdlImplementation, or be passed in. When there is none, the lookups
 * return empty collections and ImportTo returns false. GetDirectImplementationElements pairs
 * diagram elements with matching activities and transitions, while
 * GetUnassignableImplementationElements reports activities that fit no diagram element.
 * CheckImportRules turns the unassignable activities into violation objects, each exposing a
 * display name, the source XML element and one localized rule description.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Xml;
   using PelvoLin.ProcessModeler.Core.ObjectModel;
   using PelvoLin.ProcessModeler.Core.Util;
   using PelvoLin.ProcessModeler.Core.Validation.Violations;
   using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

   public abstract class XPDLImportRuleViolation : ImportRuleViolation
   {
      /// <summary>
      /// Only UnassignableElement has its own text; any other rule type is described as a wrong
      /// task type.
      /// </summary>
      private XPDLImportRuleType ruleType;

      public XPDLImportRuleViolation(XPDLImportRuleType ruleType)
      {
         this.ruleType = ruleType;
      }

      public override ArrayList SubItems
      {
         get
         {
            // A fresh one-entry list is built on each read, holding the localized rule
            // description.
            ArrayList arrayList = new ArrayList();
            arrayList.Add(RuleTypeAsString);
            return arrayList;
         }
      }

      private string RuleTypeAsString
      {
         get
         {
            switch (ruleType)
            {
               case XPDLImportRuleType.UnassignableElement:
                  return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.rule.unassignalble.element");
               default:
                  return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.rule.wrong.task.type.activity");
            }
         }
      }
   }

   public class XPDLElementImportRuleViolation : XPDLImportRuleViolation
   {
      private XPDLImplementationElement xpdlImplementationElement;

      public XPDLElementImportRuleViolation(XPDLImplementationElement xpdlImplementationElement, XPDLImportRuleType ruleType) : base(ruleType)
      {
         this.xpdlImplementationElement = xpdlImplementationElement;
      }

      public override string Name
      {
         get
         {
            return xpdlImplementationElement.ToString();
         }
      }

      public override XmlElement XmlElement
      {
         get
         {
            return xpdlImplementationElement.XmlElement;
         }
      }
   }

   public class XPDLActivityImportRuleViolation : XPDLImportRuleViolation
   {
      private XPDLActivity xpdlActivity;

      public XPDLActivityImportRuleViolation(XPDLActivity xpdlActivity, XPDLImportRuleType ruleType) : base(ruleType)
      {
         this.xpdlActivity = xpdlActivity;
      }

      public override string Name
      {
         get
         {
            return xpdlActivity.NameAttr;
         }
      }

      public override XmlElement XmlElement
      {
         get
         {
            // The activity node itself is returned, so callers can locate the offending XML
            // directly.
            return xpdlActivity;
         }
      }
   }

   public class XPDLImplementation : Implementation
   {
      private XPDLDocument xpdlDocument;

      public XPDLImplementation(XmlElement implementationElement) : base(ImplementationTechnologie.XPDL20, implementationElement)
      {
         // Only a first child whose local name is Package is imported, deeply and into a new
         // document. Otherwise the record keeps no document and behaves as empty.
         if (implementationElement.FirstChild != null && implementationElement.FirstChild.LocalName.Equals("Package"))
         {
            xpdlDocument = new XPDLDocument();
            xpdlDocument.AppendChild(xpdlDocument.ImportNode(implementationElement.FirstChild, true));
         }
      }

      /// <summary>
      /// The record id is the package Id, or the empty string when the document has no package, and
      /// the version is fixed at 2.0.
      /// </summary>
      public XPDLImplementation(ImplementationState state, XPDLDocument xpdlDocument) : base(ImplementationTechnologie.XPDL20, state, "2.0", xpdlDocument.XpdlPackage != null ? xpdlDocument.XpdlPackage.Id : String.Empty)
      {
         this.xpdlDocument = xpdlDocument;   
      }

      public XPDLImplementation(ImplementationState state, string processId) : base(ImplementationTechnologie.XPDL20, state, "2.0", processId)
      {
      }

      public XPDLImplementation(XPDLImplementation other) : base(other)
      {
         // The copy receives the result of Clone rather than sharing the same document reference.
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

      public override bool ImplementationChanged(Implementation implementation)
      {
         // A non-XPDL record counts as changed, two empty records as unchanged and one empty side
         // as changed. Otherwise the documents themselves decide.
         if (!(implementation is XPDLImplementation))
         {
            return true;
         }
         XPDLDocument otherXPDLDocument = ((XPDLImplementation)implementation).xpdlDocument;
         if (this.xpdlDocument == null && otherXPDLDocument == null)
         {
            return false;
         }
         return this.xpdlDocument == null || otherXPDLDocument == null || this.xpdlDocument.ImplementationChanged(otherXPDLDocument);
      }

      public override ArrayList CheckImportRules(BPMNDiagram bpmnDiagram)
      {
         ArrayList arrayList = new ArrayList();
         if (this.xpdlDocument != null)
         {
            // Unassignable-element violations come first, followed by the document's own
            // import-rule violations; without a document the list stays empty.
            foreach (XPDLImplementationElement implementationElement in GetUnassignableImplementationElements(bpmnDiagram))
            {
               arrayList.Add(new XPDLElementImportRuleViolation(implementationElement, XPDLImportRuleType.UnassignableElement));
            }
            arrayList.AddRange(this.xpdlDocument.CheckImportRules(bpmnDiagram));
         }
         return arrayList;
      }

      public override void Validate(BPMNProcess bpmnProcess)
      {
         // A violation is added as soon as any direct implementation element survives the
         // assignable filter.
         if (this.xpdlDocument != null && GetAssignableImplementationElements(GetDirectImplementationElements(bpmnProcess.ElementModel.Diagram)).Count > 0)
         {
            bpmnProcess.AddViolation(TViolationCode.VPM400005);
         }
      }

      public override bool ImportTo(BPMNDiagram bpmnDiagram)
      {
         return this.xpdlDocument != null && this.xpdlDocument.ImportTo(bpmnDiagram);
      }

      public override Hashtable GetDirectImplementationElements(BPMNDiagram bpmnDiagram)
      {
         Hashtable hashtable = new Hashtable();
         if (this.xpdlDocument != null && this.xpdlDocument.XpdlPackage != null)
         {
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
               List<XPDLActivity> xpdlActivities;
               List<XPDLTransition> xpdlTransitions;
               // Each diagram element's external id is looked up in the package, yielding the
               // matching activities and transitions.
               this.xpdlDocument.XpdlPackage.GetImplementationElements(bpmnElement.GetExternalId(), out xpdlActivities, out xpdlTransitions);
               // An element is kept only when it has at least one matching activity and the
               // combined element counts as direct. Hashtable.Add throws if two diagram elements
               // share an external id.
               if (xpdlActivities.Count > 0)
               {
                  XPDLImplementationElement implementationElement = new XPDLImplementationElement(bpmnElement, xpdlActivities, xpdlTransitions);
                  if (implementationElement.IsDirectImplementationElement)
                  {
                     hashtable.Add(bpmnElement.GetExternalId(), implementationElement);
                  }
               }
            }
         }
         return hashtable;
      }

      public override ArrayList GetUnassignableImplementationElements(BPMNDiagram bpmnDiagram)
      {
         ArrayList arrayList = new ArrayList();
         if (this.xpdlDocument != null && this.xpdlDocument.XpdlPackage != null)
         {
            Hashtable hashtable = new Hashtable();
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
               // Indexer assignment lets a repeated id overwrite the earlier entry instead of
               // throwing, and only the set of ids is used below.
               hashtable[bpmnElement.GetExternalId()] = bpmnElement;
            }
            Hashtable assignableImplementationElements = GetAssignableImplementationElements(GetDirectImplementationElements(bpmnDiagram));
            // The descendant axis covers activities at every nesting depth in the package, with
            // the xpdl prefix resolved by the document's namespace manager.
            foreach (XPDLActivity xpdlActivity in this.xpdlDocument.XpdlPackage.SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Activity", "xpdl"), XpdlDocument.XpdlNamespaceManager))
            {
               string id = xpdlActivity.ImplementationId;
               // An activity is unassignable when its ImplementationId matches no diagram element
               // and no assignable element. For example, an activity with id A7 in a diagram
               // lacking A7 is reported.
               if (!hashtable.Contains(id) && !assignableImplementationElements.Contains(id))
               {
                  // No diagram element matched, so the element is built with a null BPMN side.
                  arrayList.Add(new XPDLImplementationElement(null, xpdlActivity));
               }
            }
         }
         return arrayList;
      }

      public override bool IsImplemented(BPMNElement bpmnElement)
      {
         // Always false for XPDL records, whatever element is passed.
         return false;
      }

      public static XPDLImplementation MakeXpdlImplementation(string filename)
      {
         // XmlDocument.Load throws on an unreadable file or malformed XML; a successful load
         // yields a record in the Import state.
         XPDLDocument xpdlDocument = new XPDLDocument();
         xpdlDocument.Load(filename);
         return new XPDLImplementation(ImplementationState.Import, xpdlDocument);
      }
   }
}
