/*
 * Extends the attribute menu for BPMN elements with a go-to item. The item is offered only when
 * the element has at least one shape. When clicked, it asks the grid to navigate to the element
 * and passes whether it is a repository element.
 */
using System;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using ResourceHelper = PelvoLin.ProcessModeler.Common.Localization.ResourceHelper;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers {
	public class BPMNElementContextMenu : AttributeContextMenu {

		private BPMNElement bpmnElement;

		public BPMNElementContextMenu(AttributeRow attributeRow, BPMNElement bpmnElement) : base(attributeRow) {
			this.bpmnElement = bpmnElement;
		}

		protected override void AddSpecificMenuItems() {
			if (bpmnElement.Shapes.Count > 0) {
				MenuItems.Add(((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.goto"), new EventHandler(GoTo));
			}
		}

		protected void GoTo(object sender, EventArgs e) {
			AttributeRow.Grid.GoToElement(bpmnElement, ((BPMNObject) bpmnElement).IsRepositoryElement);
		}
	}
}
