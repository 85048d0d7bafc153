/*
 * A modal editor for one sequence flow's name, condition type and expression, shown with a
 * read-only list of other flows below them. The caller creates it, then calls Init with the three
 * captions and the flows to list, then sets FlowName, ConditionType and FlowExpression. After OK
 * the caller reads those properties back. Init must come before the ConditionType setter, because
 * Init clears the choices and so also drops a selection made earlier. The expression box is
 * enabled only while the chosen condition type is "Expression".
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// The large editor of a sequence flow's condition: its name, condition type and expression in
	/// a resizable window, beside the other outgoing flows of the same gateway or activity.
	/// </summary>
	public class EditSequenceFlowForm : Form
	{
		private readonly Label labelName = new Label();
		private readonly TextBox textBoxName = new TextBox();
		private readonly Label labelConditionType = new Label();
		private readonly ComboBox comboBoxConditionType = new ComboBox();
		private readonly Label labelExpression = new Label();
		private readonly TextBox textBoxExpression = new TextBox();
		private readonly ListView listViewFlows = new ListView();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();

		public EditSequenceFlowForm()
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			ClientSize = new Size(520, 400);

			labelName.SetBounds(10, 10, 120, 20);
			textBoxName.SetBounds(135, 8, 375, 20);
			textBoxName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			labelConditionType.SetBounds(10, 38, 120, 20);
			comboBoxConditionType.SetBounds(135, 36, 200, 20);
			comboBoxConditionType.DropDownStyle = ComboBoxStyle.DropDownList;
			// This runs on every change of the selected index, including changes made through the
			// ConditionType setter. It compares with the non-localized value "Expression".
			comboBoxConditionType.SelectedIndexChanged += delegate { textBoxExpression.Enabled = ConditionType == "Expression"; };
			labelExpression.SetBounds(10, 66, 500, 20);
			textBoxExpression.SetBounds(10, 88, 500, 150);
			textBoxExpression.Multiline = true;
			textBoxExpression.ScrollBars = ScrollBars.Both;
			textBoxExpression.AcceptsReturn = true;
			// Anchored on all four sides, so the expression box takes all the extra space when the
			// window is resized.
			textBoxExpression.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			listViewFlows.SetBounds(10, 246, 500, 110);
			listViewFlows.View = View.Details;
			listViewFlows.FullRowSelect = true;
			// Anchored to the bottom but not the top, so the flow list keeps its 110-pixel height
			// and moves with the lower edge.
			listViewFlows.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(354, 366, 75, 24);
			buttonOK.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(435, 366, 75, 24);
			buttonCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;

			Controls.AddRange(new Control[] { labelName, textBoxName, labelConditionType, comboBoxConditionType, labelExpression, textBoxExpression, listViewFlows, buttonOK, buttonCancel });
			// AcceptsReturn is set on the expression box, so Enter there adds a new line;
			// elsewhere Enter presses OK.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Sets the captions (the localized names of the attributes) and lists the other sequence
		/// flows with their names, condition types and expressions; the condition types to choose
		/// from are those that the flows' ConditionType attribute allows.
		/// </summary>
		public void Init(string nameCaption, string conditionTypeCaption, string expressionCaption, ICollection sequenceFlows)
		{
			// The window title reuses the name caption.
			Text = nameCaption;
			labelName.Text = nameCaption;
			labelConditionType.Text = conditionTypeCaption;
			labelExpression.Text = expressionCaption;
			listViewFlows.Columns.Add(nameCaption, 160);
			listViewFlows.Columns.Add(conditionTypeCaption, 100);
			listViewFlows.Columns.Add(expressionCaption, 230);

			// The choices are cleared before the null check. With null flows there are no choices,
			// and a later ConditionType setter adds only its own value.
			comboBoxConditionType.Items.Clear();
			if (sequenceFlows == null)
			{
				return;
			}
			foreach (BPMNSequenceFlow flow in sequenceFlows)
			{
				BPMNAttribute conditionType = flow.GetAttributeByName("ConditionType");
				// The choices come only from the first flow that has a ConditionType attribute.
				// Once the combo has items, the Count check stops later flows from adding theirs
				// again.
				if (conditionType != null && comboBoxConditionType.Items.Count == 0)
				{
					foreach (string allowed in conditionType.GetAllowedValues())
					{
						comboBoxConditionType.Items.Add(allowed);
					}
				}
				// A flow without a Name attribute gets an empty name cell.
				ListViewItem item = new ListViewItem(flow.GetAttributeByName("Name") != null ? flow.GetAttributeByName("Name").GetStringAttributeValue() : string.Empty);
				item.SubItems.Add(conditionType != null ? conditionType.GetStringAttributeValue() : string.Empty);
				item.SubItems.Add(GetExpression(flow));
				listViewFlows.Items.Add(item);
			}
		}

		private static string GetExpression(BPMNSequenceFlow flow)
		{
			BPMNAttribute expression = flow.GetAttributeByName("ConditionExpression");
			// The expression text is the ExpressionBody of the supporting type held in
			// ConditionExpression. If either attribute is missing, or the value is some other
			// type, the cell is empty.
			if (expression == null || !(expression.GetAttributeValue() is BPMNSupportingType))
			{
				return string.Empty;
			}
			BPMNAttribute body = ((BPMNSupportingType)expression.GetAttributeValue()).GetAttributeByName("ExpressionBody");
			return body != null ? body.GetStringAttributeValue() : string.Empty;
		}

		public string FlowName
		{
			get { return textBoxName.Text; }
			set { textBoxName.Text = value; }
		}

		/// <summary>The name (not the localized one) of the condition type chosen.</summary>
		public string ConditionType
		{
			// Returns null while nothing is selected.
			get { return comboBoxConditionType.SelectedItem as string; }
			set
			{
				// A value that is not among the choices is added as the last item, so it can still
				// be shown as selected. A null value clears the selection.
				if (value != null && !comboBoxConditionType.Items.Contains(value))
				{
					comboBoxConditionType.Items.Add(value);
				}
				comboBoxConditionType.SelectedItem = value;
			}
		}

		public string FlowExpression
		{
			get { return textBoxExpression.Text; }
			set { textBoxExpression.Text = value; }
		}
	}
}
