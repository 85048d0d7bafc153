/*
 * Edits one BPMN sequence flow through a name box, a condition-type drop-down and an expression
 * box. Init stores the flow and its sibling flows, then LoadFromSequenceFlow caches the Name,
 * ConditionType and ExpressionBody attributes and fills the controls from them. Every edit goes
 * through OnDataChanged, which sets hasChanged and raises DataChanged. Save copies the control
 * values back into the cached attributes only after such a change. UpdateLabels and the Edit
 * button read the cached attributes, so Init must run before either is used.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// User Control for editing <see cref="BPMNSequenceFlow" />.
    /// </summary>
    public class SequenceFlowControl : UserControl
    {
        /// <summary>
        /// Occurs when data has changed.
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        /// <summary>
        /// Both set by Init; sequenceFlows is only handed on to the edit dialog.
        /// </summary>
        private BPMNSequenceFlow sequenceFlow;
        private ICollection sequenceFlows;
        /// <summary>
        /// Cached by LoadFromSequenceFlow so that Save writes into the same attribute objects that
        /// were read.
        /// </summary>
        private BPMNAttribute nameAttr;
        private BPMNAttribute conditionTypeAttr;
        /// <summary>
        /// Set only when the flow's ConditionExpression attribute holds a value; Save skips it
        /// while it is null.
        /// </summary>
        private BPMNAttribute expressionAttr;
        /// <summary>
        /// Set by OnDataChanged and read by Save; no shown code resets it.
        /// </summary>
        private bool hasChanged = false;
        private TextBox textBoxExpression;
        private ComboBox comboBoxConditionType;
        private Button buttonEdit;
        private TextBox textBoxName;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// This class is used to represent <see cref="BPMNSequenceFlow" />
        /// condition allowed values.
        /// </summary>
        public class ConditionType
        {
            /// <summary>
            /// Raw allowed value, compared with the attribute's stored value and written back by
            /// Save.
            /// </summary>
            private string name;
            /// <summary>
            /// Display text only; ComboBox shows it through ToString.
            /// </summary>
            private string localizedName;

            /// <summary>
            /// Initialize a new <see cref="ConditionType" /> object.
            /// </summary>
            /// <param name="name">Condition type name.</param>
            /// <param name="localizedName">Condition type user friendly name.</param>
            public ConditionType(string name, string localizedName)
            {
                this.name = name;
                this.localizedName = localizedName;
            }

            /// <summary>
            /// Is this condition based on An Expression.
            /// </summary>
            /// <value><b>true</b> if this condition type requires an expression value.</value>
            public bool IsExpressionCondition
            {
                get
                {
                    // Case-sensitive exact match, so only the raw value "Expression" makes the
                    // expression box visible.
                    return name.Equals("Expression");
                }
            }

            /// <summary>
            /// Get condition type name.
            /// </summary>
            /// <value>Condition type name.</value>
            public string Name
            {
                get
                {
                    return name;
                }
            }

            /// <summary>
            /// Get string representation of condition type.
            /// </summary>
            /// <value>Condition type user friendly name.</value>
            public override string ToString()
            {
                return localizedName;
            }
        }

        /// <summary>
        /// Initialize a new <see cref="SequenceFlowControl" />
        /// instance.
        /// </summary>
        public SequenceFlowControl()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        /// <summary>
        /// Initialize this control with provided values.
        /// </summary>
        /// <param name="sequenceFlow">Sequence Flow object.</param>
        /// <param name="sequenceFlows">Existing sequence flow objects for the same activity.</param>
        public void Init(BPMNSequenceFlow sequenceFlow, ICollection sequenceFlows)
        {
            // Both fields must be stored before loading, because LoadFromSequenceFlow reads
            // sequenceFlow.
            this.sequenceFlow = sequenceFlow;
            this.sequenceFlows = sequenceFlows;
            LoadFromSequenceFlow();
        }

        private void LoadFromSequenceFlow()
        {
            // The Name attribute is dereferenced without a check, so the flow must have one.
            nameAttr = sequenceFlow.GetAttributeByName("Name");
            textBoxName.Text = nameAttr.GetStringAttributeValue();

            conditionTypeAttr = sequenceFlow.GetAttributeByName("ConditionType");
            if (conditionTypeAttr != null)
            {
                // Allowed values and localized allowed values are paired by index: the i-th raw
                // value gets the i-th localized label.
                for (int i = 0; i < conditionTypeAttr.GetAllowedValuesCollection().Count; i++)
                {
                    int index = comboBoxConditionType.Items.Add(
                        new ConditionType(conditionTypeAttr.GetAllowedValues()[i], 
                        (string)conditionTypeAttr.GetLocalizedAllowedValues()[i]));
                    // When the stored value equals the second allowed value, the item added at
                    // index 1 is selected. If nothing matches, no item is selected and
                    // UpdateControls later hides the expression box.
                    if (conditionTypeAttr.GetStringAttributeValue().Equals(conditionTypeAttr.GetAllowedValues()[i]))
                    {
                        // Setting SelectedIndex raises SelectedIndexChanged, which runs the same
                        // handler as a user choice.
                        comboBoxConditionType.SelectedIndex = index;
                    }
                }
            }

            BPMNAttribute expressionTypeAttr = sequenceFlow.GetAttributeByName("ConditionExpression");
            if (expressionTypeAttr != null)
            {
                // The condition expression is a supporting type that carries the expression text
                // in its own ExpressionBody attribute.
                IBPMNAttributeValue attrValue = expressionTypeAttr.GetAttributeValue();
                if (attrValue != null)
                {
                    expressionAttr = ((BPMNSupportingType)attrValue).GetAttributeByName("ExpressionBody");
                    textBoxExpression.Text = expressionAttr.GetStringAttributeValue();
                }
            }

            // Sets the expression box's initial visibility from whatever item, if any, was
            // selected above.
            UpdateControls();
        }

        /// <summary>
        /// Update dialog label to correspond to displayed <see cref="BPMNSequenceFlow" />
        /// attribute labels.
        /// </summary>
        /// <param name="labelName">Sequense flow name label.</param>
        /// <param name="labelConditionType">Condition type label.</param>
        /// <param name="labelExpression">Expression label.</param>
        public void UpdateLabels(Label labelName, Label labelConditionType, Label labelExpression)
        {
            // Needs all three attributes cached by Init, because it copies their localized names
            // into the caller's labels.
            labelName.Text = nameAttr.LocalizedName;
            labelConditionType.Text = conditionTypeAttr.LocalizedName;
            labelExpression.Text = expressionAttr.LocalizedName;

            // Each label moves to the X of its matching input and keeps its own Y. A label at (8,
            // 40) beside a box at X 120 ends at (120, 40).
            labelName.Location = new Point(textBoxName.Location.X, labelName.Location.Y);
            labelConditionType.Location = 
                new Point(comboBoxConditionType.Location.X, labelConditionType.Location.Y);
            labelExpression.Location = new Point(textBoxExpression.Location.X, labelExpression.Location.Y);

            labelName.Size = textBoxName.Size;
            labelConditionType.Size = comboBoxConditionType.Size;
            labelExpression.Size = textBoxExpression.Size;
        }

        /// <summary>
        /// Save displayed data to <see cref="BPMNSequenceFlow" /> object.
        /// </summary>
        public void Save()
        {
            // Nothing is written unless an edit event has fired since the control was created.
            if (hasChanged)
            {
                nameAttr.SetStringAttributeValue(textBoxName.Text);
                // The condition type is written only when an item is selected, so a flow whose
                // stored value matched no allowed value keeps it.
                if (comboBoxConditionType.SelectedItem != null)
                {
                    conditionTypeAttr.SetStringAttributeValue(
                        ((ConditionType)comboBoxConditionType.SelectedItem).Name);
                }
                if (expressionAttr != null)
                {
                    expressionAttr.SetStringAttributeValue(textBoxExpression.Text);
                }
            }
        }

        /// <summary>
        /// Get underlying <see cref="BPMNSequenceFlow" /> object.
        /// </summary>
        /// <value><see cref="BPMNSequenceFlow" /> object this control is editing.</value>
        public BPMNSequenceFlow SequenceFlow
        {
            get
            {
                return sequenceFlow;
            }
        }

        /// <summary>
        /// Only visibility changes; a hidden expression box keeps its text, and Save still writes
        /// that text.
        /// </summary>
        private void UpdateControls()
        {
            if (comboBoxConditionType.SelectedItem != null &&
                ((ConditionType)comboBoxConditionType.SelectedItem).IsExpressionCondition)
            {
                textBoxExpression.Visible = true;
            }
            else
            {
                textBoxExpression.Visible = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only on an explicit dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = 
                new System.ComponentModel.ComponentResourceManager(typeof(SequenceFlowControl));
            this.textBoxExpression = new System.Windows.Forms.TextBox();
            this.comboBoxConditionType = new System.Windows.Forms.ComboBox();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxExpression
            // 
            this.textBoxExpression.AccessibleDescription = null;
            this.textBoxExpression.AccessibleName = null;
            resources.ApplyResources(this.textBoxExpression, "textBoxExpression");
            this.textBoxExpression.BackgroundImage = null;
            this.textBoxExpression.Font = null;
            this.textBoxExpression.Name = "textBoxExpression";
            this.textBoxExpression.TextChanged += new System.EventHandler(this.textBoxExpression_TextChanged);
            // 
            // comboBoxConditionType
            // 
            this.comboBoxConditionType.AccessibleDescription = null;
            this.comboBoxConditionType.AccessibleName = null;
            resources.ApplyResources(this.comboBoxConditionType, "comboBoxConditionType");
            this.comboBoxConditionType.BackgroundImage = null;
            this.comboBoxConditionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConditionType.Font = null;
            this.comboBoxConditionType.Name = "comboBoxConditionType";
            this.comboBoxConditionType.SelectedIndexChanged += new System.EventHandler(this.comboBoxConditionType_SelectedIndexChanged);
            // 
            // buttonEdit
            // 
            this.buttonEdit.AccessibleDescription = null;
            this.buttonEdit.AccessibleName = null;
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.BackgroundImage = null;
            this.buttonEdit.Font = null;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // textBoxName
            // 
            this.textBoxName.AccessibleDescription = null;
            this.textBoxName.AccessibleName = null;
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.BackgroundImage = null;
            this.textBoxName.Font = null;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // SequenceFlowControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.textBoxExpression);
            this.Controls.Add(this.comboBoxConditionType);
            this.Font = null;
            this.Name = "SequenceFlowControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void OnDataChanged()
        {
            // The flag is set before subscribers are notified, so a handler calling Save sees the
            // change.
            hasChanged = true;
            if (DataChanged != null)
            {
                DataChanged();
            }
        }

        private void comboBoxConditionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Visibility is updated first, so the expression box matches the new selection before
            // listeners run.
            UpdateControls();
            OnDataChanged();
        }

        private void textBoxExpression_TextChanged(object sender, EventArgs e)
        {
            OnDataChanged();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // The dialog is seeded from the current control values, which may be unsaved, rather
            // than from the model.
            EditSequenceFlowForm frm = new EditSequenceFlowForm();
            frm.Init(nameAttr.LocalizedName, conditionTypeAttr.LocalizedName, expressionAttr.LocalizedName,
                sequenceFlows);

            frm.FlowName = textBoxName.Text;
            // This cast requires a selected condition type.
            frm.ConditionType = ((ConditionType)comboBoxConditionType.SelectedItem).Name;
            frm.FlowExpression = textBoxExpression.Text;

            // On OK the results go into the controls, whose change events flag the edit; the model
            // changes only on a later Save.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                textBoxName.Text = frm.FlowName;
                // Items are matched by raw name. If none matches, the previous selection stays.
                foreach (ConditionType ct in comboBoxConditionType.Items)
                {
                    if (ct.Name.Equals(frm.ConditionType))
                    {
                        comboBoxConditionType.SelectedItem = ct;
                    }
                }
                textBoxExpression.Text = frm.FlowExpression;
            }
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            // Name edits follow the same path as the other inputs and mark the control as changed.
            OnDataChanged();
        }
    }
}
