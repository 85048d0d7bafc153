/*
 * Builds the BAM definition for a BPMN process. It makes one default view keyed by the pool's
 * external id, one activity for each element that has KPI attributes, and one activity for the
 * process itself, and it reuses any activity or view that already exists for an external id.
 * Update walks the graphical elements depth-first and collects process-instance timestamp
 * attributes as it goes. It hands those timestamps only to the process activity, so the element
 * walk must finish before that activity is built. Activity and activity-view names are made unique
 * last.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	public class BAMDefinition : BAMXmlElement
	{
		public BAMDefinition(BAMDocument document) : base(BAMConstants.ELEMENT_BAM_DEFINITION, document) { }

		/// <summary>
		/// Each read returns a fresh copy of DefinitionChildNameOrder, so a caller that changes the
		/// array leaves the static order intact.
		/// </summary>
		protected override string[] ChildNameOrder
		{
			get
			{
				ArrayList childNameOrderList = new ArrayList();
				childNameOrderList.AddRange(BAMDefinition.DefinitionChildNameOrder);
				return (string[])childNameOrderList.ToArray(typeof(string));
			}
		}

		public void Update(BPMNProcess bpmnProcess)
		{
			// A null process leaves the definition untouched.
			if (bpmnProcess != null)
			{
				BAMView defaultBamView = (BAMView)this.MakeOrGetByGuid(BAMConstants.ELEMENT_VIEW, bpmnProcess.Pool.GetExternalId());
				defaultBamView.NameAttr = bpmnProcess.GetName();

				ArrayList timestampSDAs = new ArrayList();

				UpdateElementActivitiesAndViews(bpmnProcess, ref timestampSDAs, defaultBamView);
				UdpateProcessActivityAndView(bpmnProcess, timestampSDAs, defaultBamView);

				this.EnsureUniqueChildNames(BAMConstants.ELEMENT_ACTIVITY);
				defaultBamView.EnsureUniqueChildNames(BAMConstants.ELEMENT_ACTIVITY_VIEW);
			}
		}

		private void UpdateElementActivitiesAndViews(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection, ref ArrayList timestampSDAs, BAMView defaultBamView)
		{
			foreach(BPMNElement bpmnElement in bpmnGraphicalElementsCollection.GetGraphicalElements())
			{
				UpdateElementActivityAndView(bpmnElement, ref timestampSDAs, defaultBamView);

				// A container gets its own activity first, and then its children are visited, so
				// nested elements at any depth are reached.
				if (bpmnElement is IBPMNGraphicalElementsCollection)
				{
					UpdateElementActivitiesAndViews((IBPMNGraphicalElementsCollection)bpmnElement, ref timestampSDAs, defaultBamView);
				}
			}
		}

		private void UpdateElementActivityAndView(BPMNElement bpmnElement, ref ArrayList timestampSDAs, BAMView defaultBamView)
		{
			if (bpmnElement != null && bpmnElement.CanHaveKPIs)
			{
				ArrayList kpiAttributes = bpmnElement.GetKPIAttributes();
				// An element with no KPI attributes gets no activity, but its timestamp attribute
				// is still collected below.
				if (kpiAttributes.Count > 0)
				{
					UpdateActivityAndView(bpmnElement, kpiAttributes, null, defaultBamView);
				}

				SystemDefinedAttribute processInstanceTimestampSDA = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ProcessInstanceTimestamp);

				if (processInstanceTimestampSDA != null)
				{
					timestampSDAs.Add(processInstanceTimestampSDA);
				}
			}
		}

		private void UdpateProcessActivityAndView(BPMNElement bpmnElement, ArrayList timestampSDAs, BAMView defaultBamView)
		{
			UpdateActivityAndView(bpmnElement, bpmnElement.GetKPIAttributes(), timestampSDAs, defaultBamView);
		}

		private void UpdateActivityAndView(BPMNElement bpmnElement, ArrayList kpiAttributes, ArrayList timestampSDAs, BAMView defaultBamView)
		{
			BAMActivity bamActivity = (BAMActivity)this.MakeOrGetByGuid(BAMConstants.ELEMENT_ACTIVITY, bpmnElement.GetExternalId());
			bamActivity.Update(bpmnElement, kpiAttributes, timestampSDAs);
			defaultBamView.Update(bamActivity);
		}
	
		private static string[] DefinitionChildNameOrder = {BAMConstants.ELEMENT_ACTIVITY, BAMConstants.ELEMENT_VIEW, BAMConstants.ELEMENT_CUBE, BAMConstants.ELEMENT_EXTENSION};
	}
}
