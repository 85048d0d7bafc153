/*
 * Abstract base for an element that can be linked to another implementation element, tracking both
 * the link and an AssignState. Assign acts only from Unassigned and Unassign only from Assigned;
 * both go through AssigneTo, which sets the link and the state together. AssignedFix counts as
 * assigned for IsAssigned, yet blocks both Assign and Unassign. Subclasses supply the XML element,
 * naming, display and the pre- and post-assignable collections.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;
using PelvoLin.ProcessModeler.Core.ObjectModel;


namespace PelvoLin.ProcessModeler.Interchange {

    public abstract class ImplementationElement {

        private AssignState assignState;
        private BPMNElement bpmnElement;
        private ImplementationElement assignedTo;

        public ImplementationElement(BPMNElement bpmnElement, AssignState assignState) {
            this.bpmnElement = bpmnElement;
            this.assignState = assignState;
        }

        public abstract XmlElement XmlElement { get; }

        public abstract string Name { get; }
        public abstract string Id { get; }
        public abstract string Type { get; }

        public abstract Image Image { get; }

        public abstract bool IsVisible { get; }
        
        public abstract bool IsDirectImplementationElement { get; }

        public BPMNElement BpmnElement { get { return this.bpmnElement; } }

        public AssignState AssignState { get { return this.assignState; } }

        /// <summary>
        /// The setter only replaces the link and leaves assignState as it was, unlike AssigneTo,
        /// which updates both.
        /// </summary>
        public ImplementationElement AssignedTo {
            set {
                assignedTo = value;
            } get {
                return assignedTo;
            }
        }

        public abstract ICollection GetAssignedElements();
        public abstract ICollection GetPreAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry);
        public abstract ICollection GetPostAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry);

        /// <summary>
        /// Does nothing unless the state is Unassigned, so an element already assigned, or in
        /// AssignedFix, keeps its current target.
        /// </summary>
        public void Assign(ImplementationElement assigneTo) {
            if (CanAssign) {
                AssigneTo(assigneTo);
            }
        }

        public void Unassign() {
            if (CanUnassign) {
                AssigneTo(null);
            }
        }

        /// <summary>
        /// Derives the state from the argument: null gives Unassigned and any other value gives
        /// Assigned, so AssignedFix is never produced here.
        /// </summary>
        protected void AssigneTo(ImplementationElement assigneTo) {
            this.assignedTo = assigneTo;
            this.assignState = assigneTo == null ? AssignState.Unassigned : AssignState.Assigned;
        }

        public bool CanAssign { get { return this.assignState == AssignState.Unassigned; } }
        public bool CanUnassign { get { return this.assignState == AssignState.Assigned; } }

        public bool IsAssigned { get { return this.assignState == AssignState.Assigned || this.assignState == AssignState.AssignedFix; } }

        public abstract bool AddPreAssignable(ArrayList preAssignableElements);

        public abstract void MoveToPreAssignable(ArrayList assignedElements);

        public abstract bool AddPostAssignable(ArrayList postAssignableElements);

        public abstract void MoveToPostAssignable(ArrayList assignedElements);

        /// <summary>
        /// Example: Type "Task" with Name "Review" gives "Task: Review"; a null or empty Name gives
        /// just "Task".
        /// </summary>
        public override string ToString() {
            string result = Type;
            if (Name != null && !Name.Equals(string.Empty)) {
                result += ": " + Name;
            }
            return result;
        }
    }
}
