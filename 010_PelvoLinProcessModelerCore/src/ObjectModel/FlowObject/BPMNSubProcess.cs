/*
 * Models a sub-process whose kind comes from the text of its SubProcessType attribute, with an
 * empty text counting as embedded. One flag holds the collapsed or expanded state, and
 * LogicalSheetId links a collapsed sub-process to the pages of its level; PMDrawing matches pages
 * to sub-processes by that id in both directions. References to another sub-process or to a
 * process are plain fields. The child elements sit in a GraphicalElements collection that every
 * graphical-element method hands its work to, and GetDependentElements adds those children to the
 * base class's list.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>
	/// A sub-process: embedded (it holds its own elements), reusable (it calls a process) or a
	/// reference to another sub-process; shown collapsed or expanded.
	/// </summary>
	public class BPMNSubProcess : BPMNActivity, IBPMNGraphicalElementsCollection
	{
		public const string SUBPROCESSTYPE_EMBEDDED = "Embedded";
		public const string SUBPROCESSTYPE_REUSABLE = "Reusable";
		public const string SUBPROCESSTYPE_REFERENCE = "Reference";

		/// <summary>
		/// Built in the constructor with this sub-process passed in, so the list, nesting and
		/// control-flow sorting all come from that one collection.
		/// </summary>
		private GraphicalElements graphicalElements;
		/// <summary>
		/// IsCollapsed and IsExpanded both read and write this flag, so they are always opposite;
		/// it starts false, so a new sub-process is expanded.
		/// </summary>
		private bool isCollapsed;
		/// <summary>
		/// Starts empty; PMDrawing treats a null or empty id as opening no page.
		/// </summary>
		private string logicalSheetId = string.Empty;
		private BPMNSubProcess subProcessRef;
		private BPMNProcess processRef;

		public BPMNSubProcess() : base("Sub-Process")
		{
			graphicalElements = new GraphicalElements(this);
		}

		public bool IsCollapsed
		{
			get { return isCollapsed; }
			set { isCollapsed = value; }
		}

		public bool IsExpanded
		{
			get { return !isCollapsed; }
			set { isCollapsed = !value; }
		}

		/// <summary>
		/// The logical id of the page that shows the collapsed sub-process's level; empty while it
		/// has none (as a detached level leaves it).
		/// </summary>
		public string LogicalSheetId
		{
			get { return logicalSheetId; }
			set { logicalSheetId = value; }
		}

		private string SubProcessType
		{
			get { return GetAttributeText("SubProcessType"); }
		}

		public bool IsEmbedded()
		{
			// Reusable and Reference need their exact text, while an empty type also counts as
			// embedded, so a sub-process whose attribute has no text is embedded.
			return SubProcessType == SUBPROCESSTYPE_EMBEDDED || SubProcessType.Length == 0;
		}

		public bool IsReusable()
		{
			return SubProcessType == SUBPROCESSTYPE_REUSABLE;
		}

		public bool IsReference()
		{
			return SubProcessType == SUBPROCESSTYPE_REFERENCE;
		}

		public bool IsATransaction
		{
			get { BPMNAttribute a = GetAttributeByName("IsATransaction"); return a != null && a.GetBoolAttributeValue(); }
			set { SetAttributeText("IsATransaction", value ? "true" : "false"); }
		}

		public bool IsAdHoc
		{
			// Unlike IsATransaction, AdHoc is true only when its attribute's conditions are
			// fulfilled as well as its value being true.
			get { BPMNAttribute a = GetAttributeByName("AdHoc"); return a != null && a.ConditionsFulfilled() && a.GetBoolAttributeValue(); }
			set { SetAttributeText("AdHoc", value ? "true" : "false"); }
		}

		#region References

		public BPMNSubProcess GetSubProcessRef()
		{
			return subProcessRef;
		}

		public bool HasSubProcessRef()
		{
			return subProcessRef != null;
		}

		/// <summary>Makes the sub-process refer to another; refused (ArgumentException) for itself.</summary>
		public void SetSubProcessRef(BPMNSubProcess subProcess)
		{
			if (subProcess == this)
				throw new ArgumentException("A sub-process can not refer to itself.");
			subProcessRef = subProcess;
		}

		public void RemoveSubProcessRef()
		{
			subProcessRef = null;
		}

		public BPMNProcess GetProcessRef()
		{
			return processRef;
		}

		public bool HasProcessRef()
		{
			return processRef != null;
		}

		public void SetProcessRef(BPMNProcess process)
		{
			processRef = process;
		}

		/// <summary>Whether the sub-process calls a process of the repository (system-defined attribute BPMN_REF).</summary>
		public bool HasRepositoryProcessRef()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.BPMN_REF);
			return sda != null && sda.ValueAsString.Length > 0;
		}

		/// <summary>Whether the DiagramRef attribute names a diagram.</summary>
		public bool HasDiagramRef()
		{
			BPMNAttribute a = GetAttributeByNameIfConditionsFulfilled("DiagramRef");
			return a != null && a.GetStringAttributeValue().Length > 0;
		}

		#endregion

		#region Graphical elements

		public ArrayList GetGraphicalElements()
		{
			return graphicalElements.List;
		}

		public void AddGraphicalElement(BPMNElement element)
		{
			// Holding itself is refused here, matching the self-reference check in
			// SetSubProcessRef.
			if (element == this)
				throw new ArgumentException("A sub-process can not hold itself.");
			graphicalElements.Add(element);
		}

		public void RemoveGraphicalElement(BPMNElement element)
		{
			graphicalElements.Remove(element);
		}

		public void ClearGraphicalElements()
		{
			graphicalElements.Clear();
		}

		public bool ContainsFlowObjects()
		{
			return graphicalElements.ContainsFlowObjects();
		}

		public ArrayList GetGraphicalElementsIncludingChilds()
		{
			return graphicalElements.IncludingChilds();
		}

		public ArrayList GetGraphicalElementsSortedByControlFlow()
		{
			return graphicalElements.SortedByControlFlow();
		}

		internal override ArrayList GetDependentElements()
		{
			ArrayList result = base.GetDependentElements();
			// Children go after the base elements and are skipped when already there, so each
			// element appears once; base [A, B] with children [B, C] gives [A, B, C].
			foreach (BPMNElement element in graphicalElements.List)
				if (!result.Contains(element))
					result.Add(element);
			return result;
		}

		#endregion
	}
}
