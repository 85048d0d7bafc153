using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>An activity (task or sub-process): loop type, border events and compensation.</summary>
	public abstract class BPMNActivity : BPMNFlowObject
	{
		public const string LOOPTYPE_NONE = "None";
		public const string LOOPTYPE_STANDARD = "Standard";
		public const string LOOPTYPE_MULTIINSTANCE = "MultiInstance";

		protected BPMNActivity(string typeName) : base(typeName)
		{
		}

		/// <summary>Activities carry KPI values (duration, cost).</summary>
		public override bool CanHaveKPIs
		{
			get { return true; }
		}

		/// <summary>Whether the activity does not loop; set true, it loops no more.</summary>
		public bool IsLoopTypeNone
		{
			get
			{
				string loopType = GetAttributeText("LoopType");
				return loopType == LOOPTYPE_NONE || loopType.Length == 0;
			}
			set
			{
				if (value)
					SetAttributeText("LoopType", LOOPTYPE_NONE);
			}
		}

		/// <summary>Whether the activity loops while its loop condition holds; set true, it does.</summary>
		public bool IsLoopTypeStandard
		{
			get { return GetAttributeText("LoopType") == LOOPTYPE_STANDARD; }
			set
			{
				if (value)
					SetAttributeText("LoopType", LOOPTYPE_STANDARD);
			}
		}

		/// <summary>Whether the activity runs as several instances; set true, it does.</summary>
		public bool IsLoopTypeParallel
		{
			get { return GetAttributeText("LoopType") == LOOPTYPE_MULTIINSTANCE; }
			set
			{
				if (value)
					SetAttributeText("LoopType", LOOPTYPE_MULTIINSTANCE);
			}
		}

		#region Resources

		/// <summary>Gives the activity the Resource attribute that keeps its performer assignments, when it has none.</summary>
		public void AddResourceSDA()
		{
			if (GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Resource) == null)
				SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Resource, this, EncodePerformerAssignments());
		}

		/// <summary>
		/// Makes the performer assignments those that the Resource attribute keeps, resolved against
		/// the simulation scenarios of the diagram's drawing (after the scenarios are loaded).
		/// </summary>
		public void GetPerformerAssignmentsFromResourceSdaValue()
		{
			SystemDefinedAttribute resource = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Resource);
			BPMNDiagram diagram = ElementModel != null ? ElementModel.Diagram : null;
			if (resource == null || diagram == null)
				return;
			SetPerformerAssignments(DecodePerformerAssignments(resource.ValueAsString, diagram.PMDrawing));
		}

		#endregion

		/// <summary>
		/// A reference to another activity (a task's TaskRef, a sub-process's SubProcessRef) shows
		/// the name that the IDENTICAL_ELEMENT attribute keeps for the activity referred to: that
		/// activity takes the name.
		/// </summary>
		public void UpdateActivityRefName()
		{
			BPMNActivity referred = null;
			if (this is BPMNTask)
				referred = ((BPMNTask)this).GetTaskRef();
			else if (this is BPMNSubProcess)
				referred = ((BPMNSubProcess)this).GetSubProcessRef();
			SystemDefinedAttribute name = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.IDENTICAL_ELEMENT);
			if (referred == null || name == null || name.ValueAsString.Length == 0)
				return;
			BPMNAttribute nameAttribute = referred.GetAttributeByName("Name");
			if (nameAttribute != null && nameAttribute.GetStringAttributeValue() != name.ValueAsString)
				nameAttribute.SetStringAttributeValue(name.ValueAsString);
		}

		/// <summary>The intermediate events attached to the activity's border; with onlyCompensation only those of type compensation.</summary>
		public ArrayList GetBorderIntermediateEvents(bool onlyCompensation)
		{
			ArrayList result = new ArrayList();
			if (ElementModel == null)
				return result;
			foreach (BPMNElement element in ElementModel.Elements)
			{
				BPMNIntermediateEvent ie = element as BPMNIntermediateEvent;
				if (ie != null && ie.GetTarget() == this && (!onlyCompensation || ie.IsEventTypeCompensation))
					result.Add(ie);
			}
			return result;
		}

		public bool HasCompensationBorderIntermediateEvents()
		{
			return GetBorderIntermediateEvents(true).Count > 0;
		}

		/// <summary>The events attached to the activity's border.</summary>
		public ArrayList GetActivityBoundaryConnectionsCollection()
		{
			return GetBorderIntermediateEvents(false);
		}

		public bool HasActivityBoundaryConnections()
		{
			return GetBorderIntermediateEvents(false).Count > 0;
		}

		/// <summary>
		/// Whether the activity compensates another: an association leads to it from a
		/// compensation event attached to an activity's border.
		/// </summary>
		public bool IsCompensation()
		{
			foreach (BPMNAssociation association in GetAllAssociations())
			{
				BPMNIntermediateEvent source = association.GetSource() as BPMNIntermediateEvent;
				if (source != null && association.GetTarget() == this && source.IsEventTypeCompensation && source.HasTarget())
					return true;
			}
			return false;
		}

		/// <summary>The compensation events at the border and the activities they lead to.</summary>
		public void GetCompensationActivities(out ArrayList compensationEvents, out ArrayList compensationActivities)
		{
			compensationEvents = GetBorderIntermediateEvents(true);
			compensationActivities = new ArrayList();
			foreach (BPMNIntermediateEvent ie in compensationEvents)
				foreach (BPMNAssociation association in ie.GetAllAssociations())
					if (association.GetSource() == ie && association.GetTarget() is BPMNActivity && !compensationActivities.Contains(association.GetTarget()))
						compensationActivities.Add(association.GetTarget());
		}
	}
}
