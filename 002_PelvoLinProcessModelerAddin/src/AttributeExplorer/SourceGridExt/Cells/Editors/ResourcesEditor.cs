/*
 * Handles a Resource-type system attribute whose holder is a BPMNActivity by opening the scenario
 * helper's performer assignment form for the activity's shapes.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
	public class ResourcesEditor : AttributeEditor
	{
		private ScenarioHelper scenarioHelper;

		public ResourcesEditor(ScenarioHelper scenarioHelper, ValueAttributeRow valueAttributeRow) : base(valueAttributeRow)
		{
			this.scenarioHelper = scenarioHelper;
		}

		protected override void Edit(SystemDefinedAttribute systemDefinedAttribute)
		{
			// Without a helper, or for any other type or holder, nothing happens.
			if (scenarioHelper != null)
			{
				if (systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Resource && (systemDefinedAttribute.AttributeHolder is BPMNActivity))
				{
					this.StartExternalEdit();
					try
					{
						BPMNActivity bpmnActivity = (BPMNActivity) systemDefinedAttribute.AttributeHolder;
						// The activity's PMShapes are passed as a new ArrayList; no cell value is
						// set, and EndExternalEdit gets false.
						scenarioHelper.ShowPerformerAssignForm(new ArrayList(bpmnActivity.PMShapes));
					}
					finally
					{
						this.EndExternalEdit(false);
					}
				}
			}
		}
	}
}
