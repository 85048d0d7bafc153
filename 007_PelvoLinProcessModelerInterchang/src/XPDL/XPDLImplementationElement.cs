/*
 * Tracks which XPDL activities and transitions stand for one diagram element, and grows or shrinks
 * that set along unbranched chains of the activity graph. The Get…Assignable methods walk from the
 * first or last owned activity to neighbours that have no implementation id yet. The Add… and
 * MoveTo… methods then claim or release those activities, stamping or clearing ImplementationId on
 * each activity and on its links, with the first activity's id as the shared value.
 * XmlElementWrapper is a shared XmlElement base with null-tolerant child insertion and helpers for
 * ids of the form "id:index".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.XPDL;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL {
    public class XPDLImplementationElement : ImplementationElement {
        private List<XPDLActivity> xpdlActivities = new List<XPDLActivity>();
        private List<XPDLTransition> xpdlTransitions = new List<XPDLTransition>();

        /// <summary>
        /// The caller's lists replace the field initialisers by reference, so later claims and
        /// releases change those same lists.
        /// </summary>
        public XPDLImplementationElement(BPMNElement bpmnElement, List<XPDLActivity> implementationActivities, List<XPDLTransition> implementationTransitions) : base(bpmnElement, AssignState.AssignedFix) {
            xpdlActivities = implementationActivities;
            xpdlTransitions = implementationTransitions;
        }

        public XPDLImplementationElement(BPMNElement bpmnElement, XPDLActivity xpdlActivity) : base(bpmnElement, AssignState.AssignedFix) {
            xpdlActivities.Add(xpdlActivity);
        }

        /// <summary>
        /// Builds the single-activity wrappers handed out by the assign methods; they have no
        /// diagram element, so IsDirectImplementationElement is false for them.
        /// </summary>
        protected XPDLImplementationElement(XPDLActivity xpdlActivity, AssignState assignState)
            : base(null, assignState)
        {
            xpdlActivities.Add(xpdlActivity);
        }

        /// <summary>
        /// Null both when no activity is owned and when several are, so callers can treat a
        /// non-null value as the one activity.
        /// </summary>
        public XPDLActivity XpdlActivity { get { return xpdlActivities.Count == 1 ? xpdlActivities[0] : null; } }

        public bool MultipleElements { get { return xpdlActivities.Count > 1; } }

        public override XmlElement XmlElement {
            get {
                if (XpdlActivity != null)
                    return XpdlActivity;

                // Several activities are shown as deep copies under a throwaway Activities
                // container in a new document; the activities in the owned list are not moved.
                if (xpdlActivities.Count > 0) {
                    XPDLDocument xpdlDocument = new XPDLDocument();
                    XPDLActivities xpdlActivityBossDummy = new XPDLActivities(xpdlDocument, false);
                    foreach (XPDLActivity xpdlActivity in xpdlActivities) {
                        xpdlActivityBossDummy.AppendChild(xpdlDocument.ImportNode(xpdlActivity, true));
                    }
                    return xpdlActivityBossDummy;
                }
                return null;
            }
        }
        public override string Name {
            get {
                if (XpdlActivity != null)
                    return XpdlActivity.NameAttr;
                return String.Empty;
            }
        }

        /// <summary>
        /// Every owned activity carries the same ImplementationId, so the first one's id stands for
        /// the whole group; empty when the list is empty.
        /// </summary>
        public override string Id {
            get {
                if (xpdlActivities.Count > 0)
                    return xpdlActivities[0].ImplementationId;
                return String.Empty;
            }
        }
        public override Image Image { get { return XPDLImageList.Instance.GetImage(this); } }

        public override string Type { get { return XPDLImageList.Instance.GetType(this); } }

        public override bool IsVisible { get { return xpdlActivities.Count > 0; } }
        
        public override bool IsDirectImplementationElement { get { return BpmnElement != null; } }

        /// <summary>
        /// With several activities each gets its own Assigned wrapper pointing back here; with one
        /// or none a single AssignedFix wrapper of XpdlActivity is returned.
        /// </summary>
        public override ICollection GetAssignedElements() {
            ArrayList result = new ArrayList();
            if (MultipleElements) {
                foreach (XPDLActivity xpdlActivity in xpdlActivities) {
                    XPDLImplementationElement assigned = new XPDLImplementationElement(xpdlActivity, AssignState.Assigned);
                    assigned.AssignedTo = this;
                    result.Add(assigned);
                }
            } else {
                result.Add(new XPDLImplementationElement(XpdlActivity, AssignState.AssignedFix));
            }
            return result;
        }

        /// <summary>
        /// Walks backward and inserts each find at the front, so the result runs from the farthest
        /// activity to the nearest, e.g. chain A→B→first gives [A, B].
        /// </summary>
        public override ICollection GetPreAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry) {
            ArrayList result = new ArrayList();
            if (xpdlActivities.Count > 0) {
                XPDLActivity implementationActivity = GetPreAssignable(xpdlActivities[0]);
                while (implementationActivity != null) {
                    result.Insert(0, new XPDLImplementationElement(implementationActivity, AssignState.Unassigned));
                    implementationActivity = GetPreAssignable(implementationActivity);
                }
            }
            return result;
        }

        /// <summary>
        /// Walks forward from the last owned activity and appends, so the result runs from the
        /// nearest activity outwards.
        /// </summary>
        public override ICollection GetPostAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry) {
            ArrayList result = new ArrayList();
            if (xpdlActivities.Count > 0) {
                XPDLActivity implementationActivity = GetPostAssignable(xpdlActivities[xpdlActivities.Count - 1]);
                while (implementationActivity != null) {
                    result.Add(new XPDLImplementationElement(implementationActivity, AssignState.Unassigned));
                    implementationActivity = GetPostAssignable(implementationActivity);
                }
            }
            return result;
        }

        /// <summary>
        /// The return value is decided by whether several activities were owned before the new ones
        /// are added: true when at most one was.
        /// </summary>
        public override bool AddPreAssignable(ArrayList preAssignableElements) {
            if (MultipleElements) {
                AddPreAssign(preAssignableElements);
                return false;
            } else {
                AddPreAssign(preAssignableElements);
                return true;
            }
        }

        public override void MoveToPreAssignable(ArrayList assignedElements) {
            RemoveFromCollection(assignedElements);
        }

        public override bool AddPostAssignable(ArrayList postAssignableElements) {
            if (MultipleElements) {
                AddPostAssign(postAssignableElements);
                return false;
            } else {
                AddPostAssign(postAssignableElements);
                return true;
            }
        }

        public override void MoveToPostAssignable(ArrayList assignedElements) {
            RemoveFromCollection(assignedElements);
        }

        /// <summary>
        /// Only single-activity wrappers are handled. Links must be released before the activity's
        /// id is cleared, because RemoveTransitions matches links against that id.
        /// </summary>
        private void RemoveFromCollection(ArrayList implementationElements) {
            foreach (ImplementationElement implementationElement in implementationElements) {
                if (implementationElement is XPDLImplementationElement
                    && ((XPDLImplementationElement)implementationElement).XpdlActivity != null) {
                    RemoveTransitions(((XPDLImplementationElement)implementationElement).XpdlActivity);
                    ((XPDLImplementationElement)implementationElement).XpdlActivity.ImplementationId = String.Empty;
                    xpdlActivities.Remove(((XPDLImplementationElement)implementationElement).XpdlActivity);
                }
            }
        }

        /// <summary>
        /// A predecessor qualifies only on a straight, unconditional path: exactly one link into
        /// this activity, that link without a real condition, the source with exactly one outgoing
        /// link and no implementation id yet. Otherwise the walk stops with null.
        /// </summary>
        private static XPDLActivity GetPreAssignable(XPDLActivity xpdlActivity) {
            XmlNodeList incomingTransitions = xpdlActivity.GetIncomingTransitions();
            if (incomingTransitions != null && incomingTransitions.Count == 1) {
                XPDLTransition incomingTransition = (XPDLTransition)incomingTransitions[0];
                if (HasNoCondition(incomingTransition)) {
                    XPDLActivity preAssignable = incomingTransition.GetSourceActivity();

                    if (preAssignable.GetOutgoingTransitions().Count == 1) {
                        if ( !preAssignable.HasImplementationId) {

                            return preAssignable;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of GetPreAssignable: one unconditional outgoing link to a target that has exactly
        /// one incoming link and no implementation id yet.
        /// </summary>
        private static XPDLActivity GetPostAssignable(XPDLActivity xpdlActivity) {
            XmlNodeList outgoingTransitions = xpdlActivity.GetOutgoingTransitions();
            if (outgoingTransitions != null && outgoingTransitions.Count == 1) {
                XPDLTransition outgoingTransition = (XPDLTransition)outgoingTransitions[0];
                if (HasNoCondition(outgoingTransition)) {
                    XPDLActivity postAssignable = outgoingTransition.GetTargetActivity();

                    if (postAssignable.GetIncomingTransitions().Count == 1) {
                        if ( !postAssignable.HasImplementationId) {

                            return postAssignable;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a link counts as unconditional when it has no
        /// Condition, or when its Condition is of type Condition with empty text or the literal
        /// "TRUE".
        /// </summary>
        private static bool HasNoCondition(XPDLTransition xpdlTransition) {
            return xpdlTransition.Condition == null ||
                xpdlTransition.Condition.IsConditionTypeCondition
                && (xpdlTransition.Condition.InnerText == String.Empty || xpdlTransition.Condition.InnerText == "TRUE");
        }

        /// <summary>
        /// Runs from the end and inserts at the front, which keeps the list's order: [A, B] before
        /// [C] gives [A, B, C]. Id is read from the first owned activity, and the one just inserted
        /// gets that same value, so Id stays unchanged through the loop.
        /// </summary>
        private void AddPreAssign(ArrayList preAssignableElements) {
            for (int i = preAssignableElements.Count - 1; i >= 0; i--) {
                XPDLActivity assign = ((XPDLImplementationElement)preAssignableElements[i]).XpdlActivity;
                assign.ImplementationId = Id;
                xpdlActivities.Insert(0, assign);
                AddTransitions(assign);
            }
        }

        /// <summary>
        /// Appends in list order, so the nearest successor follows the current last activity.
        /// </summary>
        private void AddPostAssign(ArrayList postAssignableElements) {
            for (int i = 0; i < postAssignableElements.Count; i++) {
                XPDLActivity assign = ((XPDLImplementationElement)postAssignableElements[i]).XpdlActivity;
                assign.ImplementationId = Id;
                xpdlActivities.Add(assign);
                AddTransitions(assign);
            }
        }

        /// <summary>
        /// Incoming links first, then outgoing; a link between two activities of the same group is
        /// returned for each of them.
        /// </summary>
        private static List<XPDLTransition> GetTransitions(XPDLActivity xpdlActivity) {
            List<XPDLTransition> result = new List<XPDLTransition>();
            foreach (XPDLTransition incomingTransition in xpdlActivity.GetIncomingTransitions()) {
                result.Add(incomingTransition);
            }
            foreach (XPDLTransition outgoingTransition in xpdlActivity.GetOutgoingTransitions()) {
                result.Add(outgoingTransition);
            }
            return result;
        }

        /// <summary>
        /// Links that already carry an id, for example one shared with a neighbour already in the
        /// group, are not claimed a second time.
        /// </summary>
        private void AddTransitions(XPDLActivity assign) {
            foreach (XPDLTransition transition in GetTransitions(assign)) {
                if ( !transition.HasImplementationId) {
                    transition.ImplementationId = Id;
                    xpdlTransitions.Add(transition);
                }
            }
        }

        /// <summary>
        /// Only links carrying this activity's own id are dropped from the list. Their id on the
        /// element itself is cleared as well.
        /// </summary>
        private void RemoveTransitions(XPDLActivity unassign) {
            // Matches against the activity's id while it is still set; a link owned by another
            // group keeps its id and stays in that group's list.
            foreach (XPDLTransition transition in GetTransitions(unassign)) {
                if (transition.ImplementationId == unassign.ImplementationId) {
                    transition.ImplementationId = String.Empty;
                    xpdlTransitions.Remove(transition);
                }
            }
        }
    }


    /// <summary>
    /// Shared XmlElement base owned by an XPDLDocument; it adds null-tolerant child insertion and
    /// the "id:index" helpers.
    /// </summary>
    public class XmlElementWrapper : XmlElement {
        public const string IndexedIdSeparator = ":";
        public const string IndexedNameSeparator = ":";

        public XmlElementWrapper(string elementName, string elementLocalName, string namespaceURI, XPDLDocument document)
            : base(elementName, elementLocalName, namespaceURI, document) {
        }

        public XPDLDocument XpdlDocument {
            get { return (XPDLDocument)OwnerDocument; }
        }

        /// <summary>
        /// A null child is ignored and null returned instead of passing it to the base XmlNode,
        /// which would throw.
        /// </summary>
        public override XmlNode AppendChild(XmlNode newChild) {
            return (newChild != null) ? base.AppendChild(newChild) : null;
        }

        /// <summary>
        /// Sets the child's text before attaching it; null in gives null out.
        /// </summary>
        public XmlNode AppendChild(XmlNode newChild, string innerText) {
            if (newChild != null) {
                newChild.InnerText = innerText;
                return base.AppendChild(newChild);
            }
            return null;
        }

        public override XmlNode PrependChild(XmlNode newChild) {
            return (newChild != null) ? base.PrependChild(newChild) : null;
        }

        /// <summary>
        /// A negative index means not indexed, so the name comes back unchanged; ("Task", 2) gives
        /// "Task:2".
        /// </summary>
        public static string MakeIndexedName(string name, int index) {
            if (index < 0)
                return name;
            return name + IndexedNameSeparator + index.ToString();
        }

        public static string MakeIndexedId(string id, int index) {
            if (index < 0)
                return id;
            return id + IndexedIdSeparator + index.ToString();
        }

        /// <summary>
        /// Any separator makes an id count as indexed, including a separator with nothing after it.
        /// </summary>
        public static bool IsIndexedId(string indexedId) {
            return indexedId != null && indexedId.IndexOf(IndexedIdSeparator) >= 0;
        }

        /// <summary>
        /// Parses everything after the first separator: "P1:3" gives 3. A non-numeric tail is
        /// logged and yields -1, and so does an id that is not indexed.
        /// </summary>
        public static int GetIndexOfIndexedId(string indexedId) {
            if (IsIndexedId(indexedId)) {
                int startIndex = indexedId.IndexOf(IndexedIdSeparator) + 1;
                try {
                    return Convert.ToInt32(indexedId.Substring(startIndex, indexedId.Length - startIndex));
                }
                catch (Exception ex) {
                    PMLogger.Instance.ErrorLog(typeof(XmlElementWrapper), ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                }
            }
            return -1;
        }

        /// <summary>
        /// Text before the first separator, e.g. "P1:3" gives "P1"; an id without a separator is
        /// returned whole.
        /// </summary>
        public static string GetIdOfIndexedId(string indexedId) {
            return IsIndexedId(indexedId) ? indexedId.Substring(0, indexedId.IndexOf(IndexedIdSeparator)) : indexedId;
        }

        /// <summary>
        /// "P1:3" gives "P1:2". At "P1:0" the index becomes -1, so MakeIndexedId returns plain
        /// "P1". An unparsable tail also ends as plain "P1", because -1 - 1 is still negative.
        /// </summary>
        public static string DecrementIndexedId(string indexedId) {
            return IsIndexedId(indexedId) ? MakeIndexedId(GetIdOfIndexedId(indexedId), GetIndexOfIndexedId(indexedId) - 1) : indexedId;
        }

        public void RemoveCarnotObjectIds() {
            // Matches the Oid attribute on this element and on every descendant element, using the
            // document's XPDL namespace manager.
            string xPath = "descendant-or-self::*/@Oid";
            XmlNodeList carnotElementsWithObjectIds = SelectNodes(xPath, XpdlDocument.XpdlNamespaceManager);
            foreach (XmlAttribute carnotElementWithObjectId in carnotElementsWithObjectIds) {
                // Oid attributes are removed only from Carnot vendor elements; those on other
                // elements stay.
                if (carnotElementWithObjectId.OwnerElement is CarnotElement)
                    carnotElementWithObjectId.OwnerElement.RemoveAttributeNode(carnotElementWithObjectId);
            }
        }
    }
}
