using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Collections;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
    /// <summary>
    /// Class for a XPDL implementation element.
    /// </summary>
    public class XPDLImplementationElement : ImplementationElement
    {
        /// <summary>
        /// XPDL implementation activities.
        /// </summary>
        List<XPDLActivity> xpdlActivities = new List<XPDLActivity>();

        /// <summary>
        /// XPDL implementation transitions.
        /// </summary>
        List<XPDLTransition> xpdlTransitions = new List<XPDLTransition>();

        /// <summary>
        /// Initializes a new instance of the <see cref="XPDLImplementationElement"/> class.
        /// </summary>
        /// <param name="bpmnElement">BPMN element.</param>
        /// <param name="implementationActivities">XPDL implementation activities.</param>
        /// <param name="implementationTransitions">XPDL implementation transitions.</param>
        public XPDLImplementationElement(BPMNElement bpmnElement, List<XPDLActivity> implementationActivities, List<XPDLTransition> implementationTransitions)
            : base(bpmnElement, AssignState.AssignedFix)
        {
            // The given lists are stored as they are, not copied, so the caller and this element
            // share them.
            this.xpdlActivities = implementationActivities;
            this.xpdlTransitions = implementationTransitions;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="XPDLImplementationElement"/> class.
        /// </summary>
        /// <param name="bpmnElement">BPMN element.</param>
        /// <param name="xpdlActivity">XPDL activity.</param>
        public XPDLImplementationElement(BPMNElement bpmnElement, XPDLActivity xpdlActivity)
            : base(bpmnElement, AssignState.AssignedFix)
        {
            // A single activity starts a group; pre- and post-assignable neighbours can be added
            // around it later.
            this.xpdlActivities.Add(xpdlActivity);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XPDLImplementationElement"/> class.
        /// </summary>
        /// <param name="xpdlActivity">XPDL activity.</param>
        /// <param name="assignState">Assign state.</param>
        protected XPDLImplementationElement(XPDLActivity xpdlActivity, AssignState assignState)
            : base(null, assignState)
        {
            this.xpdlActivities.Add(xpdlActivity);
        }

        #region ImplementationElement Members

        /// <summary>
        /// Gets the XPDL activity.
        /// </summary>
        public XPDLActivity XpdlActivity
        {
            get
            {
                // Returns an activity only when the group holds exactly one; returns null for an
                // empty group and for a grouped one.
                if (xpdlActivities.Count != 1)
                {
                    return null;
                }
                return xpdlActivities[0];
            }
        }

        /// <summary>
        /// Indicates whether multiple elements are relevant from an implementation perspective.
        /// </summary>
        public bool MultipleElements
        {
            get { return xpdlActivities.Count > 1; }
        }

        /// <summary>
        /// Gets an XmlElement instance that represents an XPDL element.
        /// </summary>
        public override XmlElement XmlElement
        {
            get
            {
                // A single activity is returned as is. A group is wrapped in a new activities
                // container made of deep copies, so editing the returned element does not change
                // the real activities.
                if (this.XpdlActivity != null)
                {
                    return XpdlActivity;
                }

                if (xpdlActivities.Count > 0)
                {     
                    XPDLDocument xpdlDocument = new XPDLDocument();
                    XPDLActivities activities = new XPDLActivities(xpdlDocument, false);
                    foreach (XPDLActivity xpdlActivity in xpdlActivities)
                    {
                        activities.AppendChild(xpdlDocument.ImportNode(xpdlActivity, true));
                    }
                    return activities;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the Name of the ImplementationElement. The value is getting from XPDL.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get
            {
                if (XpdlActivity != null)
                {
                    // Grouped or empty elements have no single name and return the empty string.
                    return XpdlActivity.NameAttr;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the unique Id a certain ImplementationElement.
        /// </summary>
        /// <value>The id.</value>
        public override string Id
        {
            get
            {
                if (xpdlActivities.Count > 0)
                {
                    // The first activity's ImplementationId stands for the whole group, because
                    // AddPreAssign and AddPostAssign stamp this Id on every member.
                    return xpdlActivities[0].ImplementationId;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the image of the implementation element.
        /// </summary>
        /// <value>The image.</value>
        public override Image Image
        {
            get { return XPDLImageList.Instance.GetImage(this); }
        }

        /// <summary>
        /// Gets the type of an ImplementationElement.
        /// </summary>
        public override string Type
        {
            get { return XPDLImageList.Instance.GetType(this); }
        }

        /// <summary>
        /// Gets a value indicating whether the specified element is visible.
        /// </summary>
        /// <value>True, if element is visible, otherwise false.</value>
        public override bool IsVisible
        {
            get
            {
                return this.xpdlActivities.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specified element is a direct implementation element.
        /// </summary>
        /// <value>True, if element is a direct implementation element, otherwise false.</value>
        public override bool IsDirectImplementationElement
        {
            get { return this.BpmnElement != null; }
        }

        /// <summary>
        /// Gets the assigned ImplementationElements from a collection.
        /// </summary>
        /// <returns>Collection of assigned implementation elements.</returns>
        public override ICollection GetAssignedElements()
        {
            ArrayList assignedXpdlElements = new ArrayList();
            // In a group, each member is wrapped as Assigned and points back to this element
            // through AssignedTo. Otherwise one AssignedFix wrapper is made for the single
            // activity, or for null when the list is empty.
            if (MultipleElements)
            {
                foreach (XPDLActivity xpdlActivity in xpdlActivities)
                {
                    XPDLImplementationElement element = new XPDLImplementationElement(xpdlActivity, AssignState.Assigned);
                    element.AssignedTo = this;
                    assignedXpdlElements.Add(element);
                }
            }
            else
            {
                assignedXpdlElements.Add(new XPDLImplementationElement(this.XpdlActivity, AssignState.AssignedFix));
            }

            return assignedXpdlElements;
        }

        /// <summary>
        /// Gets the pre-assignable ImplementationElements by a collection.
        /// </summary>
        /// <param name="directImplementationElements">Direct implementation elements.</param>
        /// <param name="implementationGuidRegistry">Implementation guid registry.</param>
        /// <returns>Collection of pre-assignable elements.</returns>
        public override ICollection GetPreAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry)
        {
            ArrayList preAssignableXpdlElements = new ArrayList();
            if (xpdlActivities.Count > 0)
            {
                // Walks backwards from the first activity. Each step is inserted at index 0, so
                // the list ends in flow order, earliest first. For A -> B -> C with C first, the
                // result is [A, B].
                XPDLActivity preAssignableXpdlActivity = GetPreAssignable(xpdlActivities[0]);
                while (preAssignableXpdlActivity != null)
                {
                    preAssignableXpdlElements.Insert(0, new XPDLImplementationElement(preAssignableXpdlActivity, AssignState.Unassigned));
                    preAssignableXpdlActivity = GetPreAssignable(preAssignableXpdlActivity);
                }
            }

            return preAssignableXpdlElements;
        }

        /// <summary>
        /// Gets the post-assignable ImplementationElements by a collection.
        /// </summary>
        /// <param name="directImplementationElements">Direct implementation elements.</param>
        /// <param name="implementationGuidRegistry">Implementation guid registry.</param>
        /// <returns>Collection of post-assignable elements.</returns>
        public override ICollection GetPostAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry)
        {
            ArrayList postAssignableElements = new ArrayList();
            if (xpdlActivities.Count > 0)
            {
                // Walks forwards from the last activity and appends, so the list is already in
                // flow order.
                XPDLActivity postAssignableXpdlActivity = GetPostAssignable(xpdlActivities[xpdlActivities.Count - 1]);
                while (postAssignableXpdlActivity != null)
                {
                    postAssignableElements.Add(new XPDLImplementationElement(postAssignableXpdlActivity, AssignState.Unassigned));
                    postAssignableXpdlActivity = GetPostAssignable(postAssignableXpdlActivity);
                }
            }

            return postAssignableElements;
        }

        /// <summary>
        /// Adds a pre-assignable implementation elements.
        /// </summary>
        /// <param name="preAssignableElements">Collection of to be added pre-assignable elements.</param>
        /// <returns>True, if element already contains assign ref.</returns>
        public override bool AddPreAssignable(ArrayList preAssignableElements)
        {
            AddPreAssign(preAssignableElements);
            // The return value is true only while the element still holds a single activity after
            // the add, meaning nothing was grouped.
            return !MultipleElements;
        }

        /// <summary>
        /// Moves the to be assigned elements from a collection.
        /// </summary>
        /// <param name="assignedElements">Collection of to be assigned elements.</param>
        public override void MoveToPreAssignable(ArrayList assignedElements)
        {
            RemoveFromCollection(assignedElements);
        }

        /// <summary>
        /// Adds the post assignable elements.
        /// </summary>
        /// <param name="postAssignableElements">Collection of to be added post-assignable elements.</param>
        public override bool AddPostAssignable(ArrayList postAssignableElements)
        {
            AddPostAssign(postAssignableElements);
            return !MultipleElements;
        }

        /// <summary>
        /// Moves to post assignable elements.
        /// </summary>
        /// <param name="assignedElements">The assigned elements.</param>
        public override void MoveToPostAssignable(ArrayList assignedElements)
        {
            RemoveFromCollection(assignedElements);
        }

        /// <summary>
        /// Removes elements from a collection.
        /// </summary>
        /// <param name="implementationElements">Collection of elements which should be removed.</param>
        private void RemoveFromCollection(ArrayList implementationElements)
        {
            foreach (ImplementationElement implementationElement in implementationElements)
            {
                // Entries without exactly one activity are ignored. Transitions are removed before
                // the activity's ImplementationId is cleared, because RemoveTransitions matches on
                // that id.
                if (implementationElement is XPDLImplementationElement && ((XPDLImplementationElement)implementationElement).XpdlActivity != null)
                {
                    this.RemoveTransitions(((XPDLImplementationElement)implementationElement).XpdlActivity);
                    
                    ((XPDLImplementationElement)implementationElement).XpdlActivity.ImplementationId = string.Empty;
                    this.xpdlActivities.Remove(((XPDLImplementationElement)implementationElement).XpdlActivity);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the pre-assignable XPDLactivity in process flow.
        /// </summary>
        /// <param name="xpdlActivity">XPDL activity.</param>
        /// <returns>Pre-assignable XPDL activity.</returns>
        private static XPDLActivity GetPreAssignable(XPDLActivity xpdlActivity)
        {
            XmlNodeList incomingTransitions = xpdlActivity.GetIncomingTransitions();
            // A neighbour is taken into the group only if the path is a plain chain. There must be
            // exactly one unconditional incoming transition, and its source must have exactly one
            // outgoing transition and no ImplementationId yet. Branches, joins and activities
            // already in another group stop the walk.
            if (incomingTransitions != null && incomingTransitions.Count == 1)
            {
                XPDLTransition xpdlIncomingTransition = (XPDLTransition)incomingTransitions[0];
                if (HasNoCondition(xpdlIncomingTransition))
                {
                    XPDLActivity preAssignable = xpdlIncomingTransition.GetSourceActivity();
                    if (preAssignable != null && preAssignable.GetOutgoingTransitions().Count == 1 && !preAssignable.HasImplementationId)
                    {
                        return preAssignable;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the post-assignable XPDLactivity in process flow.
        /// </summary>
        /// <param name="xpdlActivity">XPDL activity.</param>
        /// <returns>Post-assignable XPDL activity.</returns>
        private static XPDLActivity GetPostAssignable(XPDLActivity xpdlActivity)
        {
            XmlNodeList outgoingTransitions = xpdlActivity.GetOutgoingTransitions();
            if (outgoingTransitions != null && outgoingTransitions.Count == 1)
            {
                XPDLTransition xpdlOutgoingTransition = (XPDLTransition)outgoingTransitions[0];
                if (HasNoCondition(xpdlOutgoingTransition))
                {
                    XPDLActivity postAssignable = xpdlOutgoingTransition.GetTargetActivity();
                    // This mirrors GetPreAssignable in the forward direction, checking the single
                    // outgoing transition and the target's single incoming transition.
                    if (postAssignable != null && postAssignable.GetIncomingTransitions().Count == 1 && !postAssignable.HasImplementationId)
                    {
                        return postAssignable;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether has a condition in xpdl.
        /// </summary>
        /// <param name="xpdlTransition">XPDL transition.</param>
        /// <returns>True, if transition has no condition.</returns>
        private static  bool HasNoCondition(XPDLTransition xpdlTransition)
        {
            // A transition counts as unconditional when it has no condition, or when its condition
            // is of the CONDITION type and its text is empty or exactly "TRUE". The comparison is
            // case-sensitive, and an OTHERWISE or exception condition stops grouping.
            return xpdlTransition.Condition == null ||
                   xpdlTransition.Condition.IsConditionTypeCondition &&
                  (xpdlTransition.Condition.InnerText == string.Empty || xpdlTransition.Condition.InnerText == "TRUE");
        }

        /// <summary>
        /// Adds the pre assign.
        /// </summary>
        /// <param name="preAssignableElements">Collection of pre-assignable elements.</param>
        private void AddPreAssign(ArrayList preAssignableElements)
        {
            // The list is in flow order and is iterated backwards with Insert(0), so after the
            // loop the group keeps that order in front of the existing activities.
            for (int i = preAssignableElements.Count - 1; i >= 0; i--)
            {
                XPDLActivity preAssignableXpdlActivity = ((XPDLImplementationElement)preAssignableElements[i]).XpdlActivity;
                // The id is stamped before AddTransitions runs, and this.Id comes from the current
                // first activity, so every member shares one id.
                preAssignableXpdlActivity.ImplementationId = this.Id;
                this.xpdlActivities.Insert(0, preAssignableXpdlActivity);
                this.AddTransitions(preAssignableXpdlActivity);
            }
        }
        
        /// <summary>
        /// Adds the post assign.
        /// </summary>
        /// <param name="postAssignableElements">Collection of post-assignable elements.</param>
        private void AddPostAssign(ArrayList postAssignableElements)
        {
            for (int i = 0; i < postAssignableElements.Count; i++)
            {
                XPDLActivity postAssignableXpdlActivity = ((XPDLImplementationElement)postAssignableElements[i]).XpdlActivity;
                postAssignableXpdlActivity.ImplementationId = this.Id;
                this.xpdlActivities.Add(postAssignableXpdlActivity);
                this.AddTransitions(postAssignableXpdlActivity);
            }
        }

        /// <summary>
        /// Gets the transitions for an XPDL activity.
        /// </summary>
        /// <param name="xpdlActivity">XPDL activity.</param>
        /// <returns>XPDL transitions.</returns>
        private static List<XPDLTransition> GetTransitions(XPDLActivity xpdlActivity)
        {
            List<XPDLTransition> transitions = new List<XPDLTransition>();

            foreach (XPDLTransition incoming in xpdlActivity.GetIncomingTransitions())
            {
                transitions.Add(incoming);
            }

            foreach (XPDLTransition outgoing in xpdlActivity.GetOutgoingTransitions())
            {
                transitions.Add(outgoing);
            }

            return transitions;
        }
        
        /// <summary>
        /// Adds the transitions.
        /// </summary>
        /// <param name="assign">The assign.</param>
        private void AddTransitions(XPDLActivity assign)
        {
            foreach (XPDLTransition xpdlTransition in GetTransitions(assign))
            {
                // A transition that already carries an ImplementationId is left to the group that
                // owns it, so one transition is never claimed twice.
                if (!xpdlTransition.HasImplementationId)
                {
                    xpdlTransition.ImplementationId = this.Id;
                    xpdlTransitions.Add(xpdlTransition);
                }
            }
        }

        /// <summary>
        /// Removes the transitions.
        /// </summary>
        /// <param name="unassign">The unassign.</param>
        private void RemoveTransitions(XPDLActivity unassign)
        {
            foreach (XPDLTransition xpdlTransition in GetTransitions(unassign))
            {
                // Only transitions stamped with the activity's current id are removed. The caller
                // clears that id only after this call.
                if (xpdlTransition.ImplementationId == unassign.ImplementationId)
                {
                    xpdlTransitions.Remove(xpdlTransition); 
                    xpdlTransition.ImplementationId = string.Empty;
                }
            }
        }
    }
}
