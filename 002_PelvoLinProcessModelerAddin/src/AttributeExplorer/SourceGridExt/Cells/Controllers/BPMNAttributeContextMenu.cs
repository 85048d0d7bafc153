/*
 * Context menu for one BPMN attribute row. It offers a go-to item for a single-valued object
 * reference whose element has shapes, creates child nodes for base and supporting types, and edits
 * string values in a dialog. GoTo asks the grid to navigate to the referenced element. It flags a
 * repository override when that element is the repository reference of the owning task or
 * subprocess.
 */
using System;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.BPMNSpecification;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
	public class BPMNAttributeContextMenu : AttributeContextMenu
	{
		private BPMNAttribute bpmnAttribute;

		public BPMNAttributeContextMenu(AttributeRow attributeRow, BPMNAttribute bpmnAttribute)
			: base(attributeRow)
		{
			this.bpmnAttribute = bpmnAttribute;
		}

		protected override void AddSpecificMenuItems()
		{
			// Was the value an element
			if ((bpmnAttribute.Type == BPMNType.BPMNObject) && 
				(bpmnAttribute.Cardinality.Max == 1) &&
				(bpmnAttribute.GetAttributeValuesCollection().Count == 1) && 
				(((BPMNElement) bpmnAttribute.GetAttributeValue()).Shapes.Count > 0))
			{
				MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.goto"), new EventHandler(GoTo));
			}
		}

		public override void AddChildNode()
		{
			// Do not add a child node, if this is a complex type
			if (bpmnAttribute.Type == BPMNType.BaseType)
			{
				AttributeRow.AddChildNode(BPMNElementFactory.GetInstance().CreateBasicType(bpmnAttribute.TypeRefName));
			}
			else
				if (bpmnAttribute.Type == BPMNType.SupportingType)
				{
					AttributeRow.AddChildNode(BPMNElementFactory.GetInstance().CreateSupporingType(bpmnAttribute.TypeRefName));
				}
		}

		protected void GoTo(object sender, System.EventArgs e)
		{
			// If the value is not a BPMNElement, the menu item does nothing.
			if (bpmnAttribute.GetAttributeValue() is BPMNElement)
			{
				bool overrideRepository = false;

				BPMNElement bpmn = (BPMNElement) bpmnAttribute.GetAttributeValue();

                // The override is set only when the value is the task's own repository task
                // reference.
                if (bpmnAttribute.AttributeHandler is BPMNTask && 
                    ((BPMNTask)bpmnAttribute.AttributeHandler).IsRepositoryReference() &&
                    (bpmn == ((BPMNTask)bpmnAttribute.AttributeHandler).GetTaskRef()))
                {
                    overrideRepository = true;
                }

                if (bpmnAttribute.AttributeHandler is BPMNSubProcess &&
                    ((BPMNSubProcess)bpmnAttribute.AttributeHandler).HasRepositoryProcessRef() &&
                    (bpmn == ((BPMNSubProcess)bpmnAttribute.AttributeHandler).GetSubProcessRef()))
                {
                    overrideRepository = true;
                }

                AttributeRow.Grid.GoToElement(bpmn, overrideRepository);
			}
		}

		#region String Specialized

		protected override void EditString(object sender, System.EventArgs e)
		{
			EditTextForm editTextForm = new EditTextForm(AttributeRow.Grid.VisibleVisioDocument);
			// The dialog is seeded with the current value, or the default value if none is set.
			editTextForm.SetData(this.bpmnAttribute.OwnerBPMNObject, bpmnAttribute.LocalizedName, (string)this.bpmnAttribute.GetValueOrDefaultValue(), null, null, false, false, bpmnAttribute.TypeRefName);
			// The grid is told a dialog is open before it is shown. The finally block reports it
			// closed even if the dialog throws.
			AttributeRow.Grid.ExternalDialogOpened();

			try
			{
				if (editTextForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// Only OK writes the new text and reloads the row. Cancelling leaves the
					// attribute unchanged.
					bpmnAttribute.ANValue = editTextForm.AttributeText;

					AttributeRow.ReloadValue();
				}
			}
			finally
			{
                AttributeRow.Grid.ExternalDialogClosed();
			}
			editTextForm.Dispose();
		}
		#endregion
	}
}
