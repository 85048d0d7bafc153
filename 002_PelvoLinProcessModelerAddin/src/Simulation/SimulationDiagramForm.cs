/*
 * Lists the diagram's activities, intermediate events and sequence flows, each with its KPI
 * duration, KPI cost and simulation probability, and lets the user open one element's dialog from
 * the list. The constructor builds the layout and fills the list once. A row selection turns the
 * Edit button on, and both Edit and a double-click go to one handler. That handler shows the
 * element dialog modally, then rebuilds every row from the element model and reselects the row at
 * the same index. Each row keeps its element in Tag, which is how a row leads back to the model
 * object.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// The simulation settings of the whole diagram at a glance: every activity, intermediate
	/// event and sequence flow with its KPI duration, KPI cost and probability. A double-click
	/// (or Edit) opens the element's own simulation dialog; the list shows the changes.
	/// </summary>
	public class SimulationDiagramForm : Form
	{
		/// <summary>
		/// The document whose Diagram.ElementModel supplies the rows; it is also handed to every
		/// element dialog this form opens.
		/// </summary>
		private readonly VisibleVisioDocument visibleVisioDocument;
		private readonly ListView listViewElements = new ListView();
		private readonly Button buttonEdit = new Button();
		private readonly Button buttonClose = new Button();

		public SimulationDiagramForm(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;

			Text = CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.form.title");
			ClientSize = new System.Drawing.Size(620, 380);
			ShowInTaskbar = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;

			listViewElements.View = View.Details;
			listViewElements.FullRowSelect = true;
			listViewElements.HideSelection = false;
			listViewElements.MultiSelect = false;
			listViewElements.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewElements.SetBounds(10, 10, 600, 325);
			listViewElements.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.column.element"), 180, HorizontalAlignment.Left);
			listViewElements.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.column.type"), 120, HorizontalAlignment.Left);
			listViewElements.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.column.duration"), 100, HorizontalAlignment.Left);
			listViewElements.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.column.cost"), 90, HorizontalAlignment.Left);
			listViewElements.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.column.probability"), 90, HorizontalAlignment.Left);
			// A double-click reaches the same handler as the Edit button, so that handler checks
			// the selection itself.
			listViewElements.DoubleClick += new EventHandler(buttonEdit_Click);
			listViewElements.SelectedIndexChanged += new EventHandler(listViewElements_SelectedIndexChanged);

			buttonEdit.Text = CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.edit");
			buttonEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonEdit.SetBounds(450, 345, 75, 25);
			// Starts disabled because FillList leaves no row selected;
			// listViewElements_SelectedIndexChanged turns it on.
			buttonEdit.Enabled = false;
			buttonEdit.Click += new EventHandler(buttonEdit_Click);
			buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.simulation.diagram.close");
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.SetBounds(535, 345, 75, 25);
			buttonClose.DialogResult = DialogResult.OK;

			Controls.Add(listViewElements);
			Controls.Add(buttonEdit);
			Controls.Add(buttonClose);
			// buttonClose is also the CancelButton, so Escape clicks it too, and the dialog then
			// returns OK as well.
			CancelButton = buttonClose;

			FillList();
		}

		private void FillList()
		{
			// Painting stays suspended while the rows are rebuilt; the finally block resumes it
			// even if reading an attribute throws.
			listViewElements.BeginUpdate();
			try
			{
				// Clearing first lets the call after an edit rebuild the list instead of appending
				// rows to it.
				listViewElements.Items.Clear();
				foreach (BPMNElement element in visibleVisioDocument.Diagram.ElementModel.Elements)
				{
					// Any other element type is skipped; the rows follow the order of the model's
					// Elements collection.
					if (!(element is BPMNActivity || element is BPMNIntermediateEvent || element is BPMNSequenceFlow))
					{
						continue;
					}
					ListViewItem item = new ListViewItem(element.DisplayText);
					item.SubItems.Add(element.LocalizedName);
					item.SubItems.Add(ValueOf(element, SystemDefinedAttribute.AttributeType.KPIDuration));
					item.SubItems.Add(ValueOf(element, SystemDefinedAttribute.AttributeType.KPICost));
					item.SubItems.Add(ValueOf(element, SystemDefinedAttribute.AttributeType.Simulation_Probability));
					// buttonEdit_Click reads the element back from this Tag.
					item.Tag = element;
					listViewElements.Items.Add(item);
				}
			}
			finally
			{
				listViewElements.EndUpdate();
			}
		}

		private static string ValueOf(BPMNElement element, SystemDefinedAttribute.AttributeType type)
		{
			// An element without the attribute gets an empty cell instead of an exception.
			SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(type);
			return sda == null ? string.Empty : sda.ToString();
		}

		private void listViewElements_SelectedIndexChanged(object sender, EventArgs e)
		{
			// MultiSelect is off, so the count is 0 or 1 and Edit is on exactly while a row is
			// selected.
			buttonEdit.Enabled = listViewElements.SelectedItems.Count == 1;
		}

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			if (listViewElements.SelectedItems.Count != 1)
			{
				return;
			}
			BPMNElement element = (BPMNElement) listViewElements.SelectedItems[0].Tag;
			// The dialog is disposed when it closes, whatever it returns.
			using (SimulationElementForm form = new SimulationElementForm(visibleVisioDocument, element))
			{
				form.ShowDialog(this);
			}
			// The index is read before FillList, because clearing the items drops the selection.
			int index = listViewElements.SelectedIndices[0];
			FillList();
			// The list is rebuilt after any close of the dialog, and the check keeps the
			// reselection in range if the list got shorter. For example, with index 4 and only 4
			// rows after the rebuild, no row is selected.
			if (index < listViewElements.Items.Count)
			{
				listViewElements.Items[index].Selected = true;
			}
		}
	}
}
