using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// An element of a diagram that shapes show (pool, lane, flow object, connecting object,
	/// artifact): its shapes, the element model it is in, the collection (process or
	/// sub-process) that holds it and the connecting objects that start or end at it.
	/// </summary>
	public abstract class BPMNElement : BPMNObject
	{
		private BPMNElementModel elementModel;
		private List<PMShape> pmShapes = new List<PMShape>();
		private IBPMNGraphicalElementsCollection graphicalParent;
		private ArrayList incoming = new ArrayList();
		private ArrayList outgoing = new ArrayList();
		private BPMNDiagram exportDiagramRef;

		protected BPMNElement(string typeName) : base(typeName)
		{
		}

		public override BPMNElementModel ElementModel
		{
			get { return elementModel; }
		}

		internal void SetElementModel(BPMNElementModel model)
		{
			elementModel = model;
		}

		#region Shapes

		/// <summary>The shapes (PMShape) that show the element.</summary>
		public List<PMShape> PMShapes
		{
			get { return pmShapes; }
		}

		/// <summary>The Visio shapes of the element's shapes.</summary>
		public ArrayList Shapes
		{
			get
			{
				ArrayList shapes = new ArrayList();
				foreach (PMShape pmShape in pmShapes)
					if (pmShape.Shape != null)
						shapes.Add(pmShape.Shape);
				return shapes;
			}
		}

		/// <summary>Adds a shape of the element; the shape's Element becomes this element.</summary>
		public void AddPMShape(PMShape pmShape)
		{
			if (!pmShapes.Contains(pmShape))
				pmShapes.Add(pmShape);
			pmShape.Element = this;
		}

		public void RemovePMShape(PMShape pmShape)
		{
			pmShapes.Remove(pmShape);
		}

		public void ClearPMShapes()
		{
			pmShapes.Clear();
		}

		/// <summary>The shapes show the text: it becomes the value of the display attribute (the name).</summary>
		public void UpdateDisplayText(string text)
		{
			BPMNAttribute display = GetDisplayAttribute();
			if (display != null && display.GetStringAttributeValue() != (text ?? string.Empty))
				display.SetStringAttributeValue(text);
		}

		/// <summary>The text by which another element's attribute refers to the element: its display text.</summary>
		public string ReferenceText
		{
			get { return DisplayText; }
		}

		/// <summary>The text the shapes show: the display text.</summary>
		public virtual string TextDisplayedOnShape
		{
			get { return IsUnnamed() ? string.Empty : DisplayText; }
		}

		#endregion

		#region Containment

		/// <summary>The process or sub-process that holds the element; null when none does.</summary>
		public IBPMNGraphicalElementsCollection GraphicalParent
		{
			get { return graphicalParent; }
		}

		internal void SetGraphicalParent(IBPMNGraphicalElementsCollection parent)
		{
			graphicalParent = parent;
		}

		public BPMNSubProcess GetContainingSubProcess()
		{
			return graphicalParent as BPMNSubProcess;
		}

		public bool IsInsideSubProcess()
		{
			return graphicalParent is BPMNSubProcess;
		}

		#endregion

		#region Connections

		internal void AddIncoming(BPMNConnectingObject connector)
		{
			if (!incoming.Contains(connector))
				incoming.Add(connector);
		}

		internal void RemoveIncoming(BPMNConnectingObject connector)
		{
			incoming.Remove(connector);
		}

		internal void AddOutgoing(BPMNConnectingObject connector)
		{
			if (!outgoing.Contains(connector))
				outgoing.Add(connector);
		}

		internal void RemoveOutgoing(BPMNConnectingObject connector)
		{
			outgoing.Remove(connector);
		}

		private ArrayList Select(ArrayList connectors, Type type)
		{
			ArrayList result = new ArrayList();
			foreach (BPMNConnectingObject connector in connectors)
				if (type.IsInstanceOfType(connector))
					result.Add(connector);
			return result;
		}

		public ArrayList GetIncomingSequenceFlows()
		{
			return Select(incoming, typeof(BPMNSequenceFlow));
		}

		public ArrayList GetOutgoingSequenceFlows()
		{
			return Select(outgoing, typeof(BPMNSequenceFlow));
		}

		/// <summary>The incoming and outgoing sequence flows.</summary>
		public ArrayList GetAllSequenceFlows()
		{
			ArrayList result = GetIncomingSequenceFlows();
			result.AddRange(GetOutgoingSequenceFlows());
			return result;
		}

		public int CountIncomingSequenceFlows()
		{
			return GetIncomingSequenceFlows().Count;
		}

		public int CountOutgoingSequenceFlows()
		{
			return GetOutgoingSequenceFlows().Count;
		}

		public ArrayList GetIncomingMessageFlows()
		{
			return Select(incoming, typeof(BPMNMessageFlow));
		}

		public ArrayList GetOutgoingMessageFlows()
		{
			return Select(outgoing, typeof(BPMNMessageFlow));
		}

		/// <summary>The associations that start or end at the element.</summary>
		public ArrayList GetAllAssociations()
		{
			ArrayList result = Select(incoming, typeof(BPMNAssociation));
			foreach (BPMNAssociation association in Select(outgoing, typeof(BPMNAssociation)))
				if (!result.Contains(association))
					result.Add(association);
			return result;
		}

		#endregion

		#region Repository

		/// <summary>
		/// The diagram an export took the element from when it is not the exported diagram's own
		/// (an element of a repository diagram that a reference brings in); null otherwise.
		/// </summary>
		public BPMNDiagram ExportDiagramRef
		{
			get { return exportDiagramRef; }
			set { exportDiagramRef = value; }
		}

		/// <summary>Whether the element is identical to an element of the repository (REPOSITORY_REFERENCE "guid;revision").</summary>
		public bool IsRepositoryIdentical
		{
			get
			{
				SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.REPOSITORY_REFERENCE);
				return sda != null && sda.ValueAsString.Length > 0;
			}
		}

		/// <summary>Repository elements: identicals and the elements an export brings in from repository diagrams.</summary>
		public override bool IsRepositoryElement
		{
			get { return base.IsRepositoryElement || exportDiagramRef != null; }
		}

		/// <summary>
		/// The revision of the repository document the element refers to, as shown ("00001.00002"
		/// is "1.2"): that of a sub-process's DiagramRef, of a task's TaskRef, or of an identical's
		/// REPOSITORY_REFERENCE (each "guid;revision"); empty when there is none.
		/// </summary>
		public string GetReferenceRevisionAsDisplayString()
		{
			string reference = null;
			if (this is BPMNSubProcess && ((BPMNSubProcess)this).HasRepositoryProcessRef())
			{
				BPMNAttribute diagramRef = GetAttributeByName("DiagramRef");
				reference = diagramRef != null ? diagramRef.GetStringAttributeValue() : null;
			}
			else if (this is BPMNTask && ((BPMNTask)this).HasRepositoryTaskRef())
				reference = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TaskRef).ValueAsString;
			else if (IsRepositoryIdentical)
				reference = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.REPOSITORY_REFERENCE).ValueAsString;
			if (reference == null)
				return string.Empty;
			string[] values = reference.Split(';');
			if (values.Length < 2)
				return string.Empty;
			string display = string.Empty;
			foreach (string part in values[1].Split('.'))
			{
				int number;
				if (!int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					return values[1];
				display += (display.Length > 0 ? "." : "") + number.ToString(CultureInfo.InvariantCulture);
			}
			return display;
		}

		#endregion

		#region External id, KPIs and simulation

		/// <summary>Gives the element an external id (its id) when it has none.</summary>
		public virtual void AddExternalId()
		{
			string externalId = GetExternalId();
			if (externalId == null || externalId.Length == 0)
				SetExternalId(GetId().Length > 0 ? GetId() : Guid.NewGuid().ToString());
		}

		/// <summary>Whether the element carries KPI values (activities and intermediate events that are no timers).</summary>
		public virtual bool CanHaveKPIs
		{
			get { return false; }
		}

		/// <summary>
		/// Brings the KPI attributes in line with the element: one that can have KPIs has a
		/// duration (with active and wait time) and a cost; one that can not has none.
		/// </summary>
		public virtual void UpdateKPIs()
		{
			SystemDefinedAttribute duration = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
			SystemDefinedAttribute cost = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPICost);
			if (CanHaveKPIs)
			{
				if (duration == null)
					SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.KPIDuration, this);
				if (cost == null)
					SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.KPICost, this);
			}
			else
			{
				if (duration != null)
					RemoveSystemDefinedAttribute(duration);
				if (cost != null)
					RemoveSystemDefinedAttribute(cost);
			}
		}

		/// <summary>The key figures of the element: its user- and system-defined attributes (children included) whose format marks them as KPIs.</summary>
		public ArrayList GetKPIAttributes()
		{
			ArrayList result = new ArrayList();
			foreach (UserDefinedAttribute uda in GetUserDefinedAttributesCollection())
				AddKPIAttributes(uda, result);
			foreach (SystemDefinedAttribute sda in GetSystemDefinedAttributesWithChilds())
				if (sda.Format != null && sda.Format.IsKPI)
					result.Add(new KpiAttribute(sda));
			return result;
		}

		private static void AddKPIAttributes(UserDefinedAttribute uda, ArrayList result)
		{
			if (uda.Format != null && uda.Format.IsKPI)
				result.Add(new KpiAttribute(uda));
			foreach (UserDefinedAttribute child in uda.GetChildsCollection())
				AddKPIAttributes(child, result);
		}

		/// <summary>The probability (percent) with which the simulation takes the element; Double.MinValue when none is set.</summary>
		public double GetSimulationProbability()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);
			if (sda == null || sda.Value == null)
				return double.MinValue;
			return Convert.ToDouble(sda.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>Sets the simulation probability (percent); Double.MinValue removes it.</summary>
		public void SetSimulationProbability(double probability)
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);
			if (probability == double.MinValue)
			{
				if (sda != null)
					RemoveSystemDefinedAttribute(sda);
			}
			else if (sda == null)
				SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Simulation_Probability, this, probability);
			else
				sda.Value = probability;
		}

		public string GetSimulationProbabilityString()
		{
			return GetSimulationProbabilityString(GetSimulationProbability());
		}

		/// <summary>A probability as the element shows it ("50.00 %"); empty for Double.MinValue (none set).</summary>
		public string GetSimulationProbabilityString(double probability)
		{
			if (probability == double.MinValue)
				return string.Empty;
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);
			AttributeFormat format = sda != null && sda.Format != null ? sda.Format : new AttributeFormat(null, AttributeFormat.FormatType.Percent);
			return format.ValueToString(probability);
		}

		#endregion

		#region Removal

		/// <summary>The elements that go when this one is removed: what it holds.</summary>
		internal virtual ArrayList GetDependentElements()
		{
			return new ArrayList();
		}

		/// <summary>
		/// Cuts the element loose from its container and its relations before it leaves the model;
		/// the connecting objects at it stay, without this end (their shapes stay on the page and
		/// are joined again to what they are glued to).
		/// </summary>
		internal virtual void Detach()
		{
			if (graphicalParent != null)
				graphicalParent.RemoveGraphicalElement(this);
			foreach (BPMNConnectingObject connector in new ArrayList(incoming))
				connector.RemoveTarget();
			foreach (BPMNConnectingObject connector in new ArrayList(outgoing))
				connector.RemoveSource();
		}

		#endregion
	}
}
