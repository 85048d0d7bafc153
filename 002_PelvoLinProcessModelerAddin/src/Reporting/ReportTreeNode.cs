/*
 * Builds a WinForms tree of reporting targets, where each node wraps a target from the reporting
 * registry and shows its localized name and an icon from the reporting image list. CreateTree
 * fills a TreeView with root nodes, either by merging the BPMN, system and user root lists entry
 * by entry or by taking one named list. The static Make overloads pick the node subclass from the
 * runtime type of each target. Children are built lazily: a node with any allowed children first
 * gets a single placeholder child, and Load replaces it with real nodes, optionally sorted by
 * name. Each node carries an image list, user view and user-view flag, which Load passes to every
 * child it creates; while the flag is set, children are filtered against the user view.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Preference;
using Lang = PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper;
using NUICommon = PelvoLin.ProcessModeler.Addin.ImageLists.ReportingImageList;
using ObjectModel = PelvoLin.ProcessModeler.Core.ObjectModel;
using Target = PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/* -------------------------------------------------------------------
	 * Node Classes 
	 * ------------------------------------------------------------------- 
	 */ 
	public abstract class TargetTreeNode : TreeNode, IComparer
	{
		/// <summary>
		/// Only stores the shared settings. The subclasses' static Make methods call Init
		/// afterwards, and Init reads these fields through GetPossibleChildren.
		/// </summary>
		public TargetTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive)
		{
			this.reportingImageList = reportingImageList;
			this.userView = userView;
			this.userViewActive = userViewActive;
		}

		private NUICommon reportingImageList;
		private UserView userView;
		/// <summary>
		/// When true, the subclasses' GetPossibleChildren drops any child the user view does not
		/// contain; when false, every possible child is listed.
		/// </summary>
		private bool userViewActive;

		/// <summary>
		/// Returns a new list of child targets, already filtered by the user view when it is
		/// active. InitBase calls it to decide on the placeholder, and Load calls it to build the
		/// real children.
		/// </summary>
		protected abstract ArrayList GetPossibleChildren();

		/* -------------------------------------------------------------------
		 * Properties
		 * -------------------------------------------------------------------
		 */ 
		public UserView UserView
		{
			get 
			{ 
				return userView; 
			}
		}

		/// <summary>
		/// Changing this affects only children built by later Load calls; existing child nodes keep
		/// the value they were created with.
		/// </summary>
		public bool UserViewActive
		{
			get
			{
				return userViewActive;
			}
			set
			{
				userViewActive = value;
			}
		}

		/* -------------------------------------------------------------------
		 * Init
		 * -------------------------------------------------------------------
		 */
		protected void InitBase(Target.RPTarget target)
		{
			// Text und ImageIndex laden
			this.Text = target.LocalizedName;
			InitImageIndex(target);

			// Dummy falls eigene Inhalte vorhanden sind
			if (GetPossibleChildren().Count > 0)
				AddDummy();
		}

		/* -------------------------------------------------------------------
		 * Load
		 * -------------------------------------------------------------------
		 */
		public void Load(bool sorted)
		{
			// Alten Inhalt entfernen
			this.Nodes.Clear();

			// Kind-Objekte holen und ggf. sortieren
			ArrayList possibleChildren = GetPossibleChildren();
			// Clearing first removes the placeholder and any earlier children, so a repeated call
			// rebuilds the children instead of adding duplicates. Sorting uses this node as the
			// IComparer, so entries are ordered by localized name.
			if (sorted)
				possibleChildren.Sort(this);

			// Kind-Knoten anhängen
			foreach (Target.RPTarget target in possibleChildren)
				Nodes.Add(Make(target, reportingImageList, UserView, UserViewActive));
		}

		/* -------------------------------------------------------------------
		 * Dummy
		 * -------------------------------------------------------------------
		 */
		protected void AddDummy()
		{
			// The placeholder text is the literal "null". The placeholder only gives the node a
			// child so the TreeView can show it as expandable before Load builds the real
			// children, and Collapse keeps the placeholder hidden.
			Nodes.Add("null");
			Collapse();
		}

		/* -------------------------------------------------------------------
		 * Compare
		 * -------------------------------------------------------------------
		 */
		public int Compare(object x, object y)
		{
			// Only pairs of targets are compared, by localized name with String.Compare. For
			// example, "Activity" sorts before "Gateway". Any pair involving a non-target counts
			// as equal.
			if ((x is Target.RPTarget) && (y is Target.RPTarget))
				return String.Compare(((Target.RPTarget)x).LocalizedName, ((Target.RPTarget)y).LocalizedName);
			else
				return 0;
		}

		/* -------------------------------------------------
		 * Private Helper
		 * -------------------------------------------------
		 */ 
		
		// Image-Index setzen
		private void InitImageIndex(int imageIndex)
		{
			// Both indices get the same value so the icon does not change when the node is
			// selected.
			this.ImageIndex = imageIndex;
			this.SelectedImageIndex = imageIndex;
		}

		// Image-Index ermitteln (target ist Element oder Attribut)
		private void InitImageIndex(Target.RPTarget target)
		{
			// Element targets take their icon from the wrapped BPMN object, and the
			// common-properties object is checked before real BPMN elements. Attribute and
			// element-type targets get one fixed icon per kind. A target that matches no branch,
			// or an element whose object is neither kind, keeps the node's current image index.
			if (target is Target.RPElement)
			{
				ObjectModel.BPMNObject bpmnObject = ((Target.RPElement)target).BpmnObject;

				if (bpmnObject is Target.RPCommonBPMNObject)  // allgemeine Elementeigenschaft
					InitImageIndex(this.reportingImageList.AttributeCommon);
				else if (bpmnObject is ObjectModel.BPMNElement)
					InitImageIndex(this.reportingImageList.GetImageIndex((ObjectModel.BPMNElement)bpmnObject));
			}
			else if (target is Target.RPAttribute)
				InitImageIndex(this.reportingImageList.AttributeBpmn); // BPMN-Attribut
			else if (target is Target.RPSystemDefinedAttribute)
				InitImageIndex(this.reportingImageList.AttributeSystem); // System-Attribut
			else if (target is Target.RPUserDefinedAttribute)
				InitImageIndex(this.reportingImageList.AttributeUser); // User-Attribut
			else if (target is Target.RPElementType)
				InitImageIndex(this.reportingImageList.AttributeElementType);
		}
		
		/* -------------------------------------------------------------------
		 * Statische Methoden 
		 * -------------------------------------------------------------------
		 */
		public static void CreateTree(TreeView targetTreeView, NUICommon reportingImageList,
			string rootTargetType, bool selectedOnly, UserView userView, bool userViewActive)
		{
			// Alte entfernen
			targetTreeView.Nodes.Clear();

			//Listen mit Wurzeln ermitteln 
			if (rootTargetType == null)
			{
				// Listen mit Wurzeln
				ArrayList targetsBpmn = Target.RPTargetRegistry.Instance.GetTargets(selectedOnly).RootTargetList("Bpmn");
				ArrayList targetsSystem = Target.RPTargetRegistry.Instance.GetTargets(selectedOnly).RootTargetList("System");
				// The loop below takes entry i from each of the three lists and builds one node
				// from the triple. It therefore relies on the lists being parallel: the system and
				// user lists must be at least as long as the BPMN list and must hold matching
				// entries at the same positions.
				ArrayList targetsUser = Target.RPTargetRegistry.Instance.GetTargets(selectedOnly).RootTargetList("User");

				// Listen zusammenführen, wobei die drei gleich sind
				for (int i = 0; i < targetsBpmn.Count; i++)
					targetTreeView.Nodes.Add(
						Make((Target.RPRootTarget)targetsBpmn[i],
						     (Target.RPRootTarget)targetsSystem[i],
							 (Target.RPRootTarget)targetsUser[i],
						reportingImageList, userView, userViewActive)
						);
			}
			else
			{
				// With a named root type, only that list is used. Each root becomes a node backed
				// by a single target kind, and the other two slots stay null.
				ArrayList targets = Target.RPTargetRegistry.Instance.GetTargets(selectedOnly).RootTargetList(rootTargetType);
				foreach (Target.RPRootTarget rootTarget in targets)
					targetTreeView.Nodes.Add(Make(rootTarget, reportingImageList, userView, userViewActive));
			}
		}

		// Knoten im Wurzelbereich erzeugen: Wurzelelemente/Typen
		protected static TargetTreeNode Make(Target.RPRootTarget rootTargetBPMN, Target.RPRootTarget rootTargetSystem,
			Target.RPRootTarget rootTargetUser, NUICommon reportingImageList, UserView userView, bool userViewActive)
		{
			// An element root needs all three targets to be of the matching element kinds. An
			// element-type root needs all three to be element types, but only the system one is
			// used for the node. Any other combination yields null.
			if ((rootTargetBPMN is Target.RPElementBPMN) &&
				(rootTargetSystem is Target.RPElementSystem) &&
				(rootTargetUser is Target.RPElementUser))
				return ElementTreeNode.Make(
					(Target.RPElementBPMN)rootTargetBPMN, (Target.RPElementSystem)rootTargetSystem,
					(Target.RPElementUser)rootTargetUser, reportingImageList, userView, userViewActive);
			else if ((rootTargetBPMN is Target.RPElementType) &&
				(rootTargetSystem is Target.RPElementType) &&
				(rootTargetUser is Target.RPElementType))
				return ElementTypeTreeNode.Make(
					(Target.RPElementType)rootTargetSystem, reportingImageList, userView, userViewActive);
			else
				return null;
		}

		// Knoten im Wurzelbereich erzeugen: Wurzelelement/Typen
		protected static TargetTreeNode Make(Target.RPRootTarget rootTarget, NUICommon reportingImageList, 
			UserView userView, bool userViewActive)
		{
			// Puts the single root into the matching slot of ElementTreeNode.Make and passes null
			// for the other two, so the element node lists children of that one kind only. An
			// unknown root type gives null.
			if (rootTarget is Target.RPElementBPMN)
				return ElementTreeNode.Make((Target.RPElementBPMN)rootTarget, null, null, reportingImageList, userView, userViewActive);
			else if (rootTarget is Target.RPElementSystem)
				return ElementTreeNode.Make(null, (Target.RPElementSystem)rootTarget, null, reportingImageList, userView, userViewActive);
			else if (rootTarget is Target.RPElementUser)
				return ElementTreeNode.Make(null, null, (Target.RPElementUser)rootTarget, reportingImageList, userView, userViewActive);
			else if (rootTarget is Target.RPElementType)
				return ElementTypeTreeNode.Make((Target.RPElementType)rootTarget, reportingImageList, userView, userViewActive);
			else
				return null;
		}

		// Knoten normaleer (nicht im Wurzelbereich) Elemente/Attribute erzeugen
		protected static TargetTreeNode Make(Target.RPTarget target, NUICommon reportingImageList, 
			UserView userView, bool userViewActive)
		{
			// Builds nodes below the root level. This overload has no branch for element targets,
			// so those and any unknown type give null. When a target matches several branches, the
			// order of the type checks decides the node class.
			if (target is Target.RPAttribute)
				return AttributeTreeNode.Make((Target.RPAttribute)target, reportingImageList, userView, userViewActive);
			else if (target is Target.RPUserDefinedAttribute)
				return UserDefinedAttributeTreeNode.Make(
					(Target.RPUserDefinedAttribute)target, reportingImageList, userView, userViewActive);
			else if (target is Target.RPSystemDefinedAttribute)
				return SystemDefinedAttributeTreeNode.Make(
					(Target.RPSystemDefinedAttribute)target, reportingImageList, userView, userViewActive);
			else if (target is Target.RPElementType)
				return ElementTypeTreeNode.Make((Target.RPElementType)target, reportingImageList, userView, userViewActive);
			else
				return null;
		}
	}
	/** 
	 * Der Knoten für Elemente
	 */ 
	public class ElementTreeNode : TargetTreeNode
	{
		/// <summary>
		/// Instances come only from the static Make, which runs Init right after construction.
		/// </summary>
		protected ElementTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive) : 
			base(reportingImageList, userView, userViewActive)
		{
		}

		/// <summary>
		/// Each of these that stays null contributes no children in GetPossibleChildren.
		/// </summary>
		private Target.RPElementBPMN bpmnElement = null;
		private Target.RPElementSystem systemElement = null;
		private Target.RPElementUser userElement = null;

		public Target.RPElementBPMN ElementBPMN
		{
			get 
			{
				return bpmnElement;
			}
		}

		public Target.RPElementSystem ElementSystem
		{
			get 
			{
				return systemElement;
			}
		}

		public Target.RPElementUser ElementUser
		{
			get 
			{
				return userElement;
			}
		}

		protected void Init(Target.RPElementBPMN bpmnElement, Target.RPElementSystem systemElement, 
			Target.RPElementUser userElement)
		{
			// The fields are assigned before InitBase because InitBase calls GetPossibleChildren,
			// which reads them to decide on the placeholder.
			this.bpmnElement = bpmnElement;
			this.systemElement = systemElement;
			this.userElement = userElement;

			// The node's text and icon come from the first non-null target in the order BPMN,
			// system, user. Init needs at least one of them, since InitBase and the check below
			// dereference the chosen target.
			Target.RPElement element = bpmnElement;
			if (element == null)
				element = systemElement;
			if (element == null)
				element = userElement;

			InitBase(element);
			// For the common-properties object, a fixed resource string replaces the target's
			// localized name.
			if (element.BpmnObject is Target.RPCommonBPMNObject)
				Text = Lang.Instance.GetStringValue("pm.reporting.node.object.common");
		}
	
		/// <summary>
		/// Collects the allowed attributes of each present target in the order BPMN, system, user,
		/// with no merging or deduplication across the three groups. While the user view is active,
		/// each group is filtered by its own user-view check.
		/// </summary>
		protected override ArrayList GetPossibleChildren()
		{
			ArrayList possibleChildren = new ArrayList();

			// BPMN
			if (bpmnElement != null)
				foreach (Target.RPAttribute element in ((Target.RPTarget)bpmnElement).GetPossibleChildAttributes())
					if (!UserViewActive || UserView.IsBPMNAttributeInUserView(element.BpmnAttribute))
						possibleChildren.Add(element);

			// System
			if (systemElement != null)
				foreach (Target.RPSystemDefinedAttribute element in ((Target.RPTarget)systemElement).GetPossibleChildAttributes())
					if (!UserViewActive || UserView.IsSystemDefinedAttributeInUserView(element.SystemDefinedAttribute))
						possibleChildren.Add(element);

			// User
			if (userElement != null)
				foreach (Target.RPUserDefinedAttribute element in ((Target.RPTarget)userElement).GetPossibleChildAttributes())
					if (!UserViewActive || UserView.IsUserDefinedAttributeInUserView(element.UserDefinedAttribute))
						possibleChildren.Add(element);

			return possibleChildren;
		}

		public static ElementTreeNode Make(Target.RPElementBPMN bpmnElement, Target.RPElementSystem systemElement, Target.RPElementUser userElement, 
			NUICommon reportingImageList, UserView userView, bool userViewActive)
		{
			ElementTreeNode node = new ElementTreeNode(reportingImageList, userView, userViewActive);
			node.Init(bpmnElement, systemElement, userElement);
			return node;
		}
	}

	/**
	 * Wenn ein Knoten selektierbar ist, muss er seinen RootTarget bereitstellen
	 */ 
	public abstract class SelectableTargetTreeNode : TargetTreeNode
	{
		/// <summary>
		/// Only forwards the settings. Subclasses provide Target, the wrapped target itself, and
		/// RootTarget, a target rebuilt with its path from the tree root.
		/// </summary>
		public SelectableTargetTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive) 
			: base(reportingImageList, userView, userViewActive)
		{
		}

		/// <summary>
		/// The attribute subclasses compute this on each read. They return null when the chain of
		/// attribute nodes does not end at an element node holding a target of the same kind.
		/// </summary>
		public abstract Target.RPRootTarget RootTarget { get; }

		// Helper
		public abstract Target.RPTarget Target { get; }
	}
	/**
	 * Der Typed TreeNode für Attribute
	 */ 
	public class AttributeTreeNode : SelectableTargetTreeNode
	{
		protected AttributeTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive) 
			: base(reportingImageList, userView, userViewActive)
		{
		}

		private Target.RPAttribute attribute;

		public Target.RPAttribute Attribute
		{
			get 
			{ 
				return attribute; 
			}
		}

		/// <summary>
		/// Returns the stored attribute as is, whereas RootTarget builds new objects on every read.
		/// </summary>
		public override Target.RPTarget Target
		{
			get { return attribute; }
		}

		public override Target.RPRootTarget RootTarget
		{
			get 
			{
				// Hier wird 'von unten zur Wurzel' ein RootTarget zusammengesetzt
				Target.RPAttribute rootTarget = new Target.RPAttribute(this.Attribute.BpmnAttribute);

				AttributeTreeNode node = this;
				// The loop wraps the chain from the inside out. For attribute C under B under A
				// under element node E, it yields C, then B(C), then A(B(C)). The return below
				// then builds an element from E's BPMN object with A(B(C)) as its child. The loop
				// stops at the first parent that is not an attribute node.
				while (node.Parent is AttributeTreeNode)
				{
					node = (AttributeTreeNode)node.Parent;
					// Each step creates a target for the parent's BPMN attribute and passes the
					// chain built so far as its child.
					rootTarget = new Target.RPAttribute(node.Attribute.BpmnAttribute, rootTarget);
				}

				// Wurzel-Element (nicht Attribut) an Attribut anhängen
				if ((node.Parent is ElementTreeNode) && (((ElementTreeNode)node.Parent).ElementBPMN != null))
					return new Target.RPElementBPMN(
						((ElementTreeNode)node.Parent).ElementBPMN.BpmnObject, rootTarget);
				else
					return null;
			}
		}

		protected void Init(Target.RPAttribute attribute)
		{
			// The field is set before InitBase, which calls GetPossibleChildren and reads it.
			this.attribute = attribute;
			InitBase(attribute);
		}

		protected override ArrayList GetPossibleChildren()
		{
			ArrayList possibleChildren = new ArrayList();

			// Keeps each child attribute only if the user view is inactive or contains that
			// child's BPMN attribute.
			foreach (Target.RPAttribute element in ((Target.RPTarget)attribute).GetPossibleChildAttributes())
				if (!UserViewActive || UserView.IsBPMNAttributeInUserView(element.BpmnAttribute))
					possibleChildren.Add(element);

			return possibleChildren;
		}
	
		/// <summary>
		/// Factory that runs Init right after construction. Every concrete node class here uses
		/// this same two-step pattern.
		/// </summary>
		public static AttributeTreeNode Make(Target.RPAttribute attribute, NUICommon reportingImageList,
			UserView userView, bool userViewActive)
		{
			AttributeTreeNode node = new AttributeTreeNode(reportingImageList, userView, userViewActive);
			node.Init(attribute);
			return node;
		}
	}

	/**
	 * Der Typed TreeNode für benutzerdefinierte Attribute
	 */ 	
	public class UserDefinedAttributeTreeNode : SelectableTargetTreeNode
	{
		protected UserDefinedAttributeTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive) 
			: base(reportingImageList, userView, userViewActive)
		{
		}

		private Target.RPUserDefinedAttribute userDefinedAttribute;

		public Target.RPUserDefinedAttribute UserDefinedAttribute
		{
			get 
			{ 
				return userDefinedAttribute;
			}
		}

		public override Target.RPTarget Target
		{
			get 
			{ 
				return userDefinedAttribute;
			}
		}

		public override Target.RPRootTarget RootTarget
		{
			get 
			{
				// Hier wird 'von unten zur Wurzel' ein RootTarget zusammengesetzt
				Target.RPUserDefinedAttribute rootTarget =
					new Target.RPUserDefinedAttribute(this.UserDefinedAttribute.UserDefinedAttribute);

				UserDefinedAttributeTreeNode node = this;
				// Uses the same bottom-up chaining as AttributeTreeNode, but for user-defined
				// attributes. The result is attached to the element node's user target, so a chain
				// under a node without one gives null.
				while (node.Parent is UserDefinedAttributeTreeNode)
				{
					node = (UserDefinedAttributeTreeNode)node.Parent;
					rootTarget = new Target.RPUserDefinedAttribute(node.UserDefinedAttribute.UserDefinedAttribute, rootTarget);
				}

				// Wurzel-Element (nicht Attribut) an Attribut anhängen
				if ((node.Parent is ElementTreeNode) && (((ElementTreeNode)node.Parent).ElementUser != null))
					return new Target.RPElementUser(
						((ElementTreeNode)node.Parent).ElementUser.BpmnObject, rootTarget);
				else
					return null;
			}
		}

		protected void Init(Target.RPUserDefinedAttribute userDefinedAttribute)
		{
			this.userDefinedAttribute = userDefinedAttribute;
			InitBase(userDefinedAttribute);
		}

		protected override ArrayList GetPossibleChildren()
		{
			ArrayList possibleChildren = new ArrayList();

			// Unlike the BPMN attribute node, children come from the attribute's
			// GetPossibleChildren rather than GetPossibleChildAttributes, and they are filtered by
			// the user-defined check.
			foreach (Target.RPUserDefinedAttribute userDefinedTarget in userDefinedAttribute.GetPossibleChildren())
				if (!UserViewActive || UserView.IsUserDefinedAttributeInUserView(userDefinedTarget.UserDefinedAttribute))
					possibleChildren.Add(userDefinedTarget);

			return possibleChildren;
		}
	
		public static UserDefinedAttributeTreeNode Make(Target.RPUserDefinedAttribute userDefinedAttribute, 
			NUICommon reportingImageList, UserView userView, bool userViewActive)
		{
			UserDefinedAttributeTreeNode node = new UserDefinedAttributeTreeNode(reportingImageList, userView, userViewActive);
			node.Init(userDefinedAttribute);
			return node;
		}
	}

	/**
	 * Der Typed TreeNode für systemdefinierte Attribute
	 */ 
	public class SystemDefinedAttributeTreeNode : SelectableTargetTreeNode
	{
		protected SystemDefinedAttributeTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive) 
			: base(reportingImageList, userView, userViewActive)
		{
		}

		private Target.RPSystemDefinedAttribute systemDefinedAttribute;

		public Target.RPSystemDefinedAttribute SystemDefinedAttribute
		{
			get 
			{ 
				return systemDefinedAttribute;
			}
		}

		public override Target.RPTarget Target
		{
			get 
			{ 
				return systemDefinedAttribute;
			}
		}

		public override Target.RPRootTarget RootTarget
		{
			get 
			{
				// Hier wird 'von unten zur Wurzel' ein RootTarget zusammengesetzt
				Target.RPSystemDefinedAttribute rootTarget =
					new Target.RPSystemDefinedAttribute(this.SystemDefinedAttribute.SystemDefinedAttribute);

				SystemDefinedAttributeTreeNode node = this;
				// Uses the same bottom-up chaining for system-defined attributes. The result is
				// attached to the element node's system target, and null is returned when that
				// target is absent.
				while (node.Parent is SystemDefinedAttributeTreeNode)
				{
					node = (SystemDefinedAttributeTreeNode)node.Parent;
					rootTarget = 
						new Target.RPSystemDefinedAttribute(node.SystemDefinedAttribute.SystemDefinedAttribute, rootTarget);
				}

				// Wurzel-Element (nicht Attribut) an Attribut anhängen
				if ((node.Parent is ElementTreeNode) && (((ElementTreeNode)node.Parent).ElementSystem != null))
					return new Target.RPElementSystem(
						((ElementTreeNode)node.Parent).ElementSystem.BpmnObject, rootTarget);
				else
					return null;
			}
		}

		protected void Init(Target.RPSystemDefinedAttribute systemDefinedAttribute)
		{
			this.systemDefinedAttribute = systemDefinedAttribute;
			InitBase(systemDefinedAttribute);
		}

		protected override ArrayList GetPossibleChildren()
		{
			ArrayList possibleChildren = new ArrayList();

			// Children come from the attribute's GetPossibleChildren and are filtered by the
			// system-defined check while the user view is active.
			foreach (Target.RPSystemDefinedAttribute systemDefinedTarget in systemDefinedAttribute.GetPossibleChildren())
				if (!UserViewActive || UserView.IsSystemDefinedAttributeInUserView(systemDefinedTarget.SystemDefinedAttribute))
					possibleChildren.Add(systemDefinedTarget);

			return possibleChildren;
		}
	
		public static SystemDefinedAttributeTreeNode Make(Target.RPSystemDefinedAttribute systemDefinedAttribute, 
			NUICommon reportingImageList, UserView userView, bool userViewActive)
		{
			SystemDefinedAttributeTreeNode node = new SystemDefinedAttributeTreeNode(reportingImageList, userView, userViewActive);
			node.Init(systemDefinedAttribute);
			return node;
		}
	}

	/**
	 * Der Typed TreeNode für Elementtypen
	 */ 
	public class ElementTypeTreeNode : SelectableTargetTreeNode
	{
		protected ElementTypeTreeNode(NUICommon reportingImageList, UserView userView, bool userViewActive) : 
			base(reportingImageList, userView, userViewActive)
		{
		}

		private Target.RPElementType elementType;

		public Target.RPElementType ElementType
		{
			get 
			{
				return elementType;
			}
		}

		public override Target.RPTarget Target
		{
			get 
			{
				return elementType;
			}
		}
		
		public override Target.RPRootTarget RootTarget
		{
			get 
			{
				// An element type is already a root target, so it is returned directly without
				// walking the parent nodes.
				return elementType;
			}
		}

		protected void Init(Target.RPElementType elementType)
		{
			this.elementType = elementType;
			InitBase(elementType);
		}

		/// <summary>
		/// Always returns an empty list, so InitBase adds no placeholder and Load leaves the node
		/// without children. Element-type nodes are therefore always leaves.
		/// </summary>
		protected override ArrayList GetPossibleChildren()
		{
			// Bugfix 1911
			// Im System können keine Dokumentelement-Typen ausgewählt werden.
			// Die Kategorie/Dokumentelement-Hierarchie gibt es nur im ÖBPM-System.
			ArrayList possibleChildren = new ArrayList();			
			return possibleChildren; 
		}

		public static ElementTypeTreeNode Make(Target.RPElementType elementType, NUICommon reportingImageList,
			UserView userView, bool userViewActive)
		{
			ElementTypeTreeNode node = new ElementTypeTreeNode(reportingImageList, userView, userViewActive);
			node.Init(elementType);
			return node;
		}
	}
}
