using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// Brings the attributes that follow from the drawing in line with it: which process or
	/// sub-process holds an element and in which pool a flow object is (the innermost expanded
	/// sub-process or pool whose shape holds its shape, the sub-process whose process level the
	/// page is, else the diagram's main pool), the parents of lanes, the activity an
	/// intermediate event sits on, the gates of gateways (one for each outgoing sequence flow),
	/// the input and output sets of activities (the data objects associated with them), and the
	/// values that formulas compute. Once it has updated an element of a model it recomputes
	/// the formulas of the model whenever a user- or system-defined attribute changes.
	/// </summary>
	public class AttributeUpdater
	{
		public static readonly AttributeUpdater Instance = new AttributeUpdater();

		private const int MAXIMUM_RECALCULATION_PASSES = 10;

		private ArrayList eventProviders = new ArrayList();
		private SystemDefinedAttributeEventHandler systemDefinedAttributeValueChanged;
		private CollectionEventHandler userDefinedAttributesChanged;
		private bool recalculating;

		private AttributeUpdater()
		{
			systemDefinedAttributeValueChanged = new SystemDefinedAttributeEventHandler(SystemDefinedAttributeValueChanged);
			userDefinedAttributesChanged = new CollectionEventHandler(UserDefinedAttributesChanged);
		}

		#region Events

		private void AddEvents(BPMNElementModel model)
		{
			EventProvider eventProvider = model.EventProvider;
			if (eventProviders.Contains(eventProvider))
				return;
			eventProviders.Add(eventProvider);
			eventProvider.SystemDefinedAttributeValueChanged += systemDefinedAttributeValueChanged;
			eventProvider.BpmnAttributesChanged += userDefinedAttributesChanged;
		}

		/// <summary>Stops listening to the model of the event provider (its document closes).</summary>
		public void RemoveEvents(EventProvider eventProvider)
		{
			if (eventProvider == null)
				return;
			eventProvider.SystemDefinedAttributeValueChanged -= systemDefinedAttributeValueChanged;
			eventProvider.BpmnAttributesChanged -= userDefinedAttributesChanged;
			eventProviders.Remove(eventProvider);
		}

		private void SystemDefinedAttributeValueChanged(SystemDefinedAttribute sda)
		{
			BPMNObject holder = sda.AttributeHolder;
			if (holder != null && holder.ElementModel != null)
				RecalculateFormulas(holder.ElementModel);
		}

		private void UserDefinedAttributesChanged(ICollection attributes)
		{
			foreach (object attribute in attributes)
			{
				BPMNAttribute bpmnAttribute = attribute as BPMNAttribute;
				if (bpmnAttribute != null && bpmnAttribute.OwnerBPMNObject != null && bpmnAttribute.OwnerBPMNObject.ElementModel != null)
				{
					RecalculateFormulas(bpmnAttribute.OwnerBPMNObject.ElementModel);
					return;
				}
			}
		}

		#endregion

		#region Updating

		/// <summary>
		/// Updates the attributes of the shape's element. With updateRelated also those of the
		/// elements whose attributes depend on it: the shapes that a pool, lane or sub-process
		/// holds, the ends of a connecting object, the connecting objects of an element; and the
		/// formulas of the model.
		/// </summary>
		public void UpdateElement(PMShape pmShape, bool updateRelated)
		{
			if (pmShape == null || pmShape.Element == null || pmShape.Element.ElementModel == null)
				return;
			BPMNElement element = pmShape.Element;
			BPMNElementModel model = element.ElementModel;
			AddEvents(model);
			UpdateContainment(pmShape);
			UpdateElementAttributes(element);
			if (!updateRelated)
				return;
			if (element is BPMNSwimlane || element is BPMNSubProcess)
			{
				foreach (PMShape other in ShapesOfPage(pmShape))
				{
					if (other != pmShape && other.Element != null && other.Element != element && Inside(other, pmShape))
					{
						UpdateContainment(other);
						UpdateElementAttributes(other.Element);
					}
				}
			}
			UpdateRelatedAttributes(element);
			RecalculateFormulas(model);
		}

		/// <summary>Updates the shapes: swimlanes and sub-processes first, so the others find their containers.</summary>
		public void UpdateShapes(ICollection shapes, bool updateRelated)
		{
			if (shapes == null)
				return;
			ArrayList containers = new ArrayList();
			ArrayList others = new ArrayList();
			foreach (PMShape pmShape in shapes)
			{
				if (pmShape == null || pmShape.Element == null)
					continue;
				if (pmShape.Element is BPMNSwimlane || pmShape.Element is BPMNSubProcess)
					containers.Add(pmShape);
				else
					others.Add(pmShape);
			}
			containers.Sort(new AreaComparer());
			foreach (PMShape pmShape in containers)
				UpdateElement(pmShape, false);
			foreach (PMShape pmShape in others)
				UpdateElement(pmShape, false);
			if (!updateRelated)
				return;
			Hashtable models = new Hashtable();
			foreach (PMShape pmShape in containers)
				models[pmShape.Element.ElementModel] = true;
			foreach (PMShape pmShape in others)
				models[pmShape.Element.ElementModel] = true;
			foreach (BPMNElementModel model in models.Keys)
				if (model != null)
					RecalculateFormulas(model);
		}

		/// <summary>Updates the shapes of the pages (e.g. of a process level that a sub-process opens or no longer opens).</summary>
		public void UpdatePages(ICollection pages)
		{
			UpdatePages(pages, true);
		}

		public void UpdatePages(ICollection pages, bool updateRelated)
		{
			if (pages == null)
				return;
			ArrayList shapes = new ArrayList();
			foreach (PMPage pmPage in pages)
				shapes.AddRange(pmPage.PMShapes);
			UpdateShapes(shapes, updateRelated);
		}

		/// <summary>Updates the shapes of all pages of the drawing.</summary>
		public void UpdateDiagram(PMDrawing pmDrawing, bool updateRelated)
		{
			if (pmDrawing != null)
				UpdatePages(pmDrawing.PMPages, updateRelated);
		}

		/// <summary>
		/// The shape's element has left the model: the gateways and activities of the model get
		/// their gates and input and output sets back in line, and the formulas are recomputed.
		/// </summary>
		public void RemoveElement(PMShape pmShape)
		{
			if (pmShape == null || pmShape.Element == null || pmShape.Element.ElementModel == null)
				return;
			BPMNElementModel model = pmShape.Element.ElementModel;
			foreach (BPMNElement element in new ArrayList(model.Elements))
				if (element is BPMNGateway || element is BPMNActivity)
					UpdateElementAttributes(element);
			RecalculateFormulas(model);
		}

		private void UpdateElementAttributes(BPMNElement element)
		{
			if (element is BPMNGateway)
				UpdateGatesForGateway((BPMNGateway)element);
			if (element is BPMNActivity)
				UpdateInputsAndOutputsAttributeForActivity((BPMNActivity)element);
			SystemDefinedAttribute duration = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
			if (duration != null)
				duration.RecalculateKPIDuration();
		}

		/// <summary>The ends of a connecting object, and the ends of the connecting objects at an element.</summary>
		private void UpdateRelatedAttributes(BPMNElement element)
		{
			ArrayList connectors = new ArrayList();
			if (element is BPMNConnectingObject)
				connectors.Add(element);
			else
			{
				connectors.AddRange(element.GetAllSequenceFlows());
				connectors.AddRange(element.GetAllAssociations());
			}
			foreach (BPMNConnectingObject connector in connectors)
			{
				if (connector.GetSource() != null && connector.GetSource() != element)
					UpdateElementAttributes(connector.GetSource());
				if (connector.GetTarget() != null && connector.GetTarget() != element)
					UpdateElementAttributes(connector.GetTarget());
			}
		}

		#endregion

		#region Containment

		private static ICollection ShapesOfPage(PMShape pmShape)
		{
			return pmShape.PMPage != null ? (ICollection)pmShape.PMPage.PMShapes : new ArrayList();
		}

		/// <summary>Whether the shape lies in the container: inside its bounds, or (for a swimlane) with its centre on it.</summary>
		private static bool Inside(PMShape pmShape, PMShape container)
		{
			if (pmShape == container)
				return false;
			if (container.Contains(pmShape))
				return true;
			PMShapeSwimlane swimlane = container as PMShapeSwimlane;
			return swimlane != null && swimlane.LazyContains(pmShape);
		}

		private static float Area(PMShape pmShape)
		{
			PMShape2D shape2D = pmShape as PMShape2D;
			return shape2D != null ? shape2D.Size.Width * shape2D.Size.Height : 0;
		}

		/// <summary>Orders shapes by their area, largest first.</summary>
		private class AreaComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return Area((PMShape)y).CompareTo(Area((PMShape)x));
			}
		}

		/// <summary>The innermost (smallest) shape of the page that holds the shape and whose element passes the test.</summary>
		private static PMShape FindContainer(PMShape pmShape, Predicate<BPMNElement> test)
		{
			PMShape found = null;
			float area = Area(pmShape);
			foreach (PMShape candidate in ShapesOfPage(pmShape))
			{
				if (candidate == pmShape || candidate.Element == null || candidate.Element == pmShape.Element || !test(candidate.Element))
					continue;
				if (Area(candidate) <= area || !Inside(pmShape, candidate))
					continue;
				if (found == null || Area(candidate) < Area(found))
					found = candidate;
			}
			return found;
		}

		/// <summary>The innermost lane whose shape holds the shape; null when no lane does.</summary>
		public BPMNLane GetParentLane(PMShape pmShape)
		{
			if (pmShape == null)
				return null;
			PMShape lane = FindContainer(pmShape, delegate(BPMNElement e) { return e is BPMNLane; });
			return lane != null ? (BPMNLane)lane.Element : null;
		}

		private static void UpdateContainment(PMShape pmShape)
		{
			BPMNElement element = pmShape.Element;
			BPMNElementModel model = element.ElementModel;
			if (element is BPMNProcess)
				return;
			if (element is BPMNPool)
			{
				BPMNPool pool = (BPMNPool)element;
				if (!pool.HasProcess())
					pool.SetProcess(BPMNElementFactory.GetInstance().CreateProcess());
				model.AddElement(pool.GetProcess());
				return;
			}
			if (element is BPMNLane)
			{
				UpdateLaneParent(pmShape);
				return;
			}

			PMShape container = FindContainer(pmShape, delegate(BPMNElement e)
			{
				return (e is BPMNSubProcess && ((BPMNSubProcess)e).IsExpanded) || (e is BPMNPool && !((BPMNPool)e).MainPool);
			});
			IBPMNGraphicalElementsCollection holder;
			BPMNPool flowObjectPool;
			if (container != null && container.Element is BPMNSubProcess)
			{
				holder = (BPMNSubProcess)container.Element;
				flowObjectPool = ((BPMNSubProcess)container.Element).GetPool();
			}
			else if (container != null)
			{
				BPMNPool pool = (BPMNPool)container.Element;
				if (!pool.HasProcess())
				{
					pool.SetProcess(BPMNElementFactory.GetInstance().CreateProcess());
					model.AddElement(pool.GetProcess());
				}
				holder = pool.GetProcess();
				flowObjectPool = pool;
			}
			else
			{
				PMShape levelSubProcess = pmShape.PMDrawing != null && pmShape.PMPage != null ? pmShape.PMDrawing.GetCollSubProcessByPMPage(pmShape.PMPage) : null;
				if (levelSubProcess != null && levelSubProcess.Element is BPMNSubProcess && levelSubProcess.Element != element)
				{
					holder = (BPMNSubProcess)levelSubProcess.Element;
					flowObjectPool = ((BPMNSubProcess)levelSubProcess.Element).GetPool();
				}
				else
				{
					BPMNPool mainPool = model.Diagram.GetInvisiblePool();
					holder = mainPool.GetProcess();
					flowObjectPool = mainPool;
				}
			}
			if (element.GraphicalParent != holder && !(holder is BPMNSubProcess && IsWithin((BPMNSubProcess)holder, element)))
				holder.AddGraphicalElement(element);
			if (element is BPMNFlowObject && ((BPMNFlowObject)element).GetPool() != flowObjectPool)
				((BPMNFlowObject)element).SetPool(flowObjectPool);
			if (element is BPMNSubProcess)
				foreach (BPMNElement child in ((BPMNSubProcess)element).GetGraphicalElementsIncludingChilds())
					if (child is BPMNFlowObject)
						((BPMNFlowObject)child).SetPool(flowObjectPool);
			if (element is BPMNIntermediateEvent)
				UpdateBoundary(pmShape);
		}

		/// <summary>Whether the sub-process is the element or lies (at any depth) in it.</summary>
		private static bool IsWithin(BPMNSubProcess subProcess, BPMNElement element)
		{
			for (BPMNElement current = subProcess; current != null; current = current.GraphicalParent as BPMNElement)
				if (current == element)
					return true;
			return false;
		}

		private static void UpdateLaneParent(PMShape pmShape)
		{
			BPMNLane lane = (BPMNLane)pmShape.Element;
			PMShape parent = FindContainer(pmShape, delegate(BPMNElement e) { return e is BPMNSwimlane; });
			if (parent == null)
				return;
			if (parent.Element is BPMNLane)
			{
				if (lane.GetParentLane() != parent.Element)
					lane.SetParentLane((BPMNLane)parent.Element);
			}
			else if (lane.GetParentLane() != null || lane.GetParentPool() != parent.Element)
				lane.SetParentPool((BPMNPool)parent.Element);
		}

		/// <summary>An intermediate event whose shape lies across the border of an activity's shape is attached to it.</summary>
		private static void UpdateBoundary(PMShape pmShape)
		{
			BPMNIntermediateEvent intermediateEvent = (BPMNIntermediateEvent)pmShape.Element;
			PMShape2D eventShape = pmShape as PMShape2D;
			if (eventShape == null)
				return;
			BPMNActivity attachedTo = null;
			foreach (PMShape candidate in ShapesOfPage(pmShape))
			{
				PMShape2D activityShape = candidate as PMShape2D;
				if (activityShape == null || !(candidate.Element is BPMNActivity))
					continue;
				if (activityShape.IntersectsWith(eventShape) && !eventShape.IsContainedIn(activityShape) && !activityShape.IsContainedIn(eventShape))
				{
					attachedTo = (BPMNActivity)candidate.Element;
					break;
				}
			}
			if (attachedTo == intermediateEvent.GetTarget())
				return;
			if (attachedTo != null)
				intermediateEvent.SetTarget(attachedTo);
			else
				intermediateEvent.RemoveTarget();
		}

		#endregion

		#region Gates, inputs and outputs

		/// <summary>
		/// The gateway gets one gate for each outgoing sequence flow (gates of flows that are gone
		/// are removed); the gate of the default flow becomes the default gate.
		/// </summary>
		public void UpdateGatesForGateway(BPMNGateway gateway)
		{
			BPMNAttribute gates = gateway.GetAttributeByName("Gates");
			if (gates == null)
				return;
			ArrayList flows = gateway.GetOutgoingSequenceFlows();
			ArrayList values = gates.GetAttributeValuesCollection();
			for (int i = values.Count - 1; i >= 0; i--)
			{
				BPMNGate gate = values[i] as BPMNGate;
				if (gate == null || !gate.HasOutgoingSequenceFlow() || !flows.Contains(gate.GetOutgoingSequenceFlow()))
					gates.RemoveAttributeValue(i);
			}
			foreach (BPMNSequenceFlow flow in flows)
			{
				if (gateway.GetGateBySequenceFlow(flow) != null)
					continue;
				BPMNGate gate = (BPMNGate)BPMNElementFactory.GetInstance().CreateSupporingType("Gate");
				gate.SetOutgoingSequenceFlow(flow);
				BPMNAttribute gateId = gate.GetAttributeByName("GateId");
				if (gateId != null)
					gateId.SetStringAttributeValue(Guid.NewGuid().ToString());
				BPMNAttribute flowRef = gate.GetAttributeByName("OutgoingSequenceFlowRef");
				if (flowRef != null)
					flowRef.SetAttributeValue(flow);
				gates.AddAttributeValue(gate);
			}
			BPMNAttribute defaultGate = gateway.GetAttributeByNameIfConditionsFulfilled("DefaultGate");
			if (defaultGate == null)
				return;
			BPMNGate defaultFlowGate = null;
			foreach (BPMNSequenceFlow flow in flows)
				if (flow.IsConditionTypeDefault())
					defaultFlowGate = gateway.GetGateBySequenceFlow(flow);
			if (defaultFlowGate == null)
				defaultGate.ClearAttributeValues();
			else if (defaultGate.GetAttributeValue() != defaultFlowGate)
				defaultGate.SetAttributeValue(defaultFlowGate);
		}

		/// <summary>
		/// The activity's input set holds the data objects associated towards the activity, its
		/// output set those associated from it (inputs and outputs of data objects no longer
		/// associated are removed; an empty set goes).
		/// </summary>
		public void UpdateInputsAndOutputsAttributeForActivity(BPMNActivity activity)
		{
			ArrayList inputs = new ArrayList();
			ArrayList outputs = new ArrayList();
			foreach (BPMNAssociation association in activity.GetAllAssociations())
			{
				if (association.GetTarget() == activity && association.GetSource() is BPMNDataObject && !inputs.Contains(association.GetSource()))
					inputs.Add(association.GetSource());
				else if (association.GetSource() == activity && association.GetTarget() is BPMNDataObject && !outputs.Contains(association.GetTarget()))
					outputs.Add(association.GetTarget());
			}
			UpdateArtifactSets(activity.GetAttributeByName("InputSets"), "ArtifactInputs", "PropertyInputs", inputs);
			UpdateArtifactSets(activity.GetAttributeByName("OutputSets"), "ArtifactOutputs", "PropertyOutputs", outputs);
		}

		private static void UpdateArtifactSets(BPMNAttribute sets, string artifactsName, string propertiesName, ArrayList artifacts)
		{
			if (sets == null)
				return;
			ArrayList missing = new ArrayList(artifacts);
			ArrayList setValues = sets.GetAttributeValuesCollection();
			for (int i = setValues.Count - 1; i >= 0; i--)
			{
				BPMNSupportingType set = setValues[i] as BPMNSupportingType;
				BPMNAttribute setArtifacts = set != null ? set.GetAttributeByName(artifactsName) : null;
				if (setArtifacts == null)
					continue;
				ArrayList values = setArtifacts.GetAttributeValuesCollection();
				for (int j = values.Count - 1; j >= 0; j--)
				{
					object artifact = ArtifactOf(values[j]);
					if (artifact == null || !missing.Contains(artifact))
						setArtifacts.RemoveAttributeValue(j);
					else
						missing.Remove(artifact);
				}
				BPMNAttribute setProperties = set.GetAttributeByName(propertiesName);
				if (values.Count == 0 && (setProperties == null || setProperties.GetAttributeValuesCollection().Count == 0) && missing.Count == 0)
					sets.RemoveAttributeValue(i);
			}
			if (missing.Count == 0)
				return;
			BPMNSupportingType target = setValues.Count > 0 ? (BPMNSupportingType)setValues[0] : null;
			if (target == null)
			{
				target = BPMNElementFactory.GetInstance().CreateSupporingType(sets.TypeRefName);
				sets.AddAttributeValue(target);
			}
			BPMNAttribute targetArtifacts = target.GetAttributeByName(artifactsName);
			if (targetArtifacts == null)
				return;
			foreach (BPMNArtifact artifact in missing)
			{
				BPMNSupportingType input = BPMNElementFactory.GetInstance().CreateSupporingType(targetArtifacts.TypeRefName);
				BPMNAttribute artifactRef = input.GetAttributeByName("ArtifactRef");
				if (artifactRef != null)
					artifactRef.SetAttributeValue(artifact);
				targetArtifacts.AddAttributeValue(input);
			}
		}

		/// <summary>The artifact an ArtifactInput or ArtifactOutput refers to.</summary>
		private static object ArtifactOf(object artifactInputOrOutput)
		{
			BPMNSupportingType value = artifactInputOrOutput as BPMNSupportingType;
			BPMNAttribute artifactRef = value != null ? value.GetAttributeByName("ArtifactRef") : null;
			return artifactRef != null ? artifactRef.GetAttributeValue() : null;
		}

		#endregion

		#region Formulas

		/// <summary>
		/// Every user- and system-defined attribute of the model (diagram and elements) that has a
		/// formula gets the value the formula computes; passes repeat while values change, so
		/// formulas that use computed values follow. A formula that can not be computed leaves
		/// its value as it is.
		/// </summary>
		private void RecalculateFormulas(BPMNElementModel model)
		{
			if (recalculating || model == null)
				return;
			recalculating = true;
			try
			{
				ArrayList holders = new ArrayList(model.Elements);
				if (model.Diagram != null)
					holders.Add(model.Diagram);
				for (int pass = 0; pass < MAXIMUM_RECALCULATION_PASSES; pass++)
				{
					bool changed = false;
					foreach (BPMNObject holder in holders)
					{
						foreach (UserDefinedAttribute uda in holder.GetUserDefinedAttributesCollection())
							changed |= Recalculate(uda);
						foreach (SystemDefinedAttribute sda in holder.GetSystemDefinedAttributesWithChilds())
							changed |= Recalculate(sda);
					}
					if (!changed)
						break;
				}
			}
			finally
			{
				recalculating = false;
			}
		}

		private static bool Recalculate(UserDefinedAttribute uda)
		{
			bool changed = false;
			foreach (UserDefinedAttribute child in uda.GetChildsCollection())
				changed |= Recalculate(child);
			if (uda.Format == null || uda.Format.Formula == null)
				return changed;
			try
			{
				double value = uda.Format.Formula.Parse();
				object old = uda.Value;
				uda.ChangeValue(value);
				return changed || !object.Equals(old, uda.Value);
			}
			catch (System.Exception)
			{
				return changed;
			}
		}

		private static bool Recalculate(SystemDefinedAttribute sda)
		{
			if (sda.Format == null || sda.Format.Formula == null)
				return false;
			try
			{
				double value = sda.Format.Formula.Parse();
				object old = sda.Value;
				sda.Value = value;
				return !object.Equals(old, sda.Value);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		#endregion
	}
}
