/*
 * A Windows Forms control that edits one documentation pattern on three tabs: common options, an
 * element-type filter and sorting. InitPattern keeps the caller's pattern and gives the controls a
 * clone to edit, and it must run before the user edits anything, because most handlers write
 * straight into that clone. InitializeOptions copies the clone into the controls each time the
 * control's visibility changes, with the inUpdate flag set. Choosing another pattern type, once
 * confirmed, replaces the clone with a fresh pattern of that kind. Callers read the edits back
 * through WorkingPattern and PatterFilterString, and ResetPattern throws them away.
 */
#pragma warning disable 1591

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
	public class PatternGeneralOptionsControl : System.Windows.Forms.UserControl, PelvoLin.ProcessModeler.Common.Localization.ILocalizableForm
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="PatternGeneralOptionsControl"/> class.
		/// </summary>
		public PatternGeneralOptionsControl()
		{
			// Creates the child controls and wires the designer handlers, so it must run before
			// any code below touches a control.
			this.InitializeComponent();

			// The handler is kept in a field so that comboBoxType_SelectedIndexChanged can
			// unsubscribe and resubscribe the same delegate while it puts the selection back.
			this.comboHandler = new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
			this.comboBoxType.SelectedIndexChanged += this.comboHandler;

			// The returned resource manager is kept for the confirmation text shown when the
			// pattern type changes, using the MESSAGE and CAPTION keys.
			this.formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// The order in which these lists are filled fixes what each index means: combo indices
			// match the GENERIC to GRAPHICS constants, and list position p matches element type
			// number p + 1.
			this.FillTypeList();
			this.FillElementsList();
		}

		/// <summary>
		/// Runs on both show and hide, so the controls re-read the working pattern whenever the tab
		/// page becomes visible.
		/// </summary>
		private void ControlVisibleChanged(object sender, System.EventArgs e)
		{
			// InitPattern itself does not refresh the controls, so this is where a newly set
			// pattern first appears.
			this.InitializeOptions();
		}

		private void InitializeOptions()
		{
			// Before InitPattern there is no pattern to show, and the controls keep their designer
			// defaults.
			if (this.tmpPattern == null)
				return;

			// While the flag is set, checkBox_CheckedChanged does not copy half-updated checkbox
			// states back into the pattern, and setting SelectedItem below does not trigger the
			// type-change prompt.
			this.inUpdate = true;
			// Setting this fires textBoxDescription_TextChanged when the text differs, which does
			// not check inUpdate and so marks the control as changed.
			this.Description = this.tmpPattern.Description;

			// The combo holds friendly names from FillTypeList, so the pattern's Name must equal
			// one of them. If it does not, the previous selection and lastIndex stay as they were.
			if (this.comboBoxType.Items.Contains(this.tmpPattern.Name))
			{
				this.comboBoxType.SelectedItem = this.tmpPattern.Name;
				// lastIndex is the last confirmed type, which the combo handler restores when the
				// user declines a change.
				this.lastIndex = this.comboBoxType.SelectedIndex;
			}

			this.checkBoxAutoFit.Checked = this.tmpPattern.TableAutoFit;
			this.checkBoxAutofitContent.Checked = this.tmpPattern.TableAutoFitContent;
			this.checkBoxRecursive.Checked = this.tmpPattern.Recursive;
			this.checkBoxVisible.Checked = this.tmpPattern.OnlyVisible;
			this.checkBoxNumbered.Checked = this.tmpPattern.OnlyNumbered;

			// NumericUpDown throws ArgumentOutOfRangeException for a value outside its range,
			// which the designer sets to 0 through 20.
			this.numericUpDownOutline.Value = this.tmpPattern.OutlineLevel;

			// The sheet list applies only to graphics patterns, so the label and text box are
			// enabled just for that type.
			this.labelSheets.Enabled = this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern;
			this.textBoxSheets.Enabled = this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern;

			this.checkBoxMessage.Enabled = this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern;
			this.checkBoxIgnore.Enabled = this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern;

			// Graphics patterns take no element-type filter, so the list is disabled for them and
			// enabled for every other type.
			this.checkedListBoxElement.Enabled = !(this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern);

			// BeginUpdate and EndUpdate hold off repainting while every item's check state is
			// rewritten.
			this.checkedListBoxElement.BeginUpdate();
			// When the pattern has no selection object, the list keeps whatever checks it showed
			// before.
			if (this.tmpPattern.SelectedElementTypes != null)
			{
				// Each item is cleared first so checks left over from a previous pattern do not
				// remain. Item index i stands for element type number i + 1, so item 0 (start
				// event) is checked when SelectedNumbers contains 1.
				for (int item = 0; item < this.checkedListBoxElement.Items.Count; item++)
				{
					this.checkedListBoxElement.SetItemCheckState(item, System.Windows.Forms.CheckState.Unchecked);
					if (this.tmpPattern.SelectedElementTypes.SelectedNumbers.Contains(item + 1))
					{
						this.checkedListBoxElement.SetItemCheckState(item, System.Windows.Forms.CheckState.Checked);
					}
				}
			}
			this.checkedListBoxElement.EndUpdate();

			// The hierarchical option is offered only for activity, pool and lane patterns that
			// are recursive. For example, a non-recursive lane pattern gets a disabled box.
			this.checkBoxHierarchical.Enabled = this.tmpPattern.Recursive && this.IsHierarchical;

			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.ActivityPattern)
			{
				this.checkBoxMessage.Enabled = this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern;
				// The box shows checked only when the pattern is both recursive and hierarchical.
				this.checkBoxHierarchical.Checked = this.tmpPattern.Recursive && ((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.ActivityPattern)this.tmpPattern).Hierarchical;
			}
			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.LanePattern)
			{
				this.checkBoxHierarchical.Checked = this.tmpPattern.Recursive && ((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.LanePattern)this.tmpPattern).Hierarchical;
			}
			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)
			{
				this.checkBoxMessage.Checked = ((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)this.tmpPattern).Messages;
				this.checkBoxHierarchical.Checked = this.tmpPattern.Recursive && ((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)this.tmpPattern).Hierarchical;
			}
			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)
			{
				// Joins the sheet numbers with commas and trims the trailing separator. For
				// example, a list holding 1 and 3 becomes "1,3," and then "1,3". A null list
				// leaves the text box unchanged.
				System.Collections.ArrayList sheets = ((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)this.tmpPattern).VisioSheets;
				if (sheets != null)
				{
					string visioSheets = string.Empty;
					foreach (int i in sheets)
					{
						visioSheets += i + ",";
					}

					visioSheets = visioSheets.TrimEnd(",".ToCharArray());

					// Setting the text fires textBoxSheets_TextChanged, which parses the string
					// back into a new list on the pattern.
					this.textBoxSheets.Text = visioSheets;
				}

				this.checkBoxIgnore.Checked = ((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)this.tmpPattern).IgnoreTitleBlock;
			}

			// Cleared only at the end, so every assignment above ran with the shared checkbox
			// handler and the combo handler held back.
			this.inUpdate = false;
		}

		/// <summary>
		/// Gets the patter filter string.
		/// </summary>
		/// <value>The patter filter string.</value>
		public PelvoLin.ProcessModeler.Addin.Documentation.Patterns.SortCriteria[] PatterFilterString
		{
			// Builds one SortCriteria per entry of the sorting control's FilterText, in the order
			// the dictionary enumerates them. The key becomes the Sort text. An ascending RPSort
			// sets Ascending, any other order sets Descending, and a null value leaves both flags
			// at their defaults.
			get
			{
				System.Collections.ArrayList result = new System.Collections.ArrayList();

				PelvoLin.ProcessModeler.Addin.Documentation.Patterns.SortCriteria sortCriteria;
				Core.Reporting.Table.RPSort sortValue;

				foreach (System.Collections.DictionaryEntry se in this.chooseAttributeControl1.FilterText)
				{
					sortCriteria = new ProcessModeler.Addin.Documentation.Patterns.SortCriteria();

					sortCriteria.Sort = System.Convert.ToString(se.Key);

					if (se.Value != null)
					{
						// A value that is not an RPSort throws InvalidCastException here.
						sortValue = (Core.Reporting.Table.RPSort)se.Value;

						if (sortValue.Order == Core.Reporting.Table.RPSort.SortOrder.Asc)
						{
							sortCriteria.Ascending = true;
						}
						else
						{
							sortCriteria.Descending = true;
						}
					}

					result.Add(sortCriteria);
				}

				// ToArray with an element type gives a typed SortCriteria array, which is empty
				// when FilterText has no entries.
				return (PelvoLin.ProcessModeler.Addin.Documentation.Patterns.SortCriteria[])result.ToArray(typeof(PelvoLin.ProcessModeler.Addin.Documentation.Patterns.SortCriteria));
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="PatternGeneralOptionsControl"/> is changed.
		/// </summary>
		/// <value><c>true</c> if changed; otherwise, <c>false</c>.</value>
		public bool Changed
		{
			// Only an edit to the description text sets this, and nothing in this control clears
			// it, not even ResetPattern.
			get { return this.changed; }
		}

		private void FillElementsList()
		{
			// The order of these items is the index mapping used by InitializeOptions and
			// checkedListBoxElement_SelectedIndexChanged: position p stands for element type
			// number p + 1, so reordering them changes which types a pattern selects.
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.StartEvent));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.IntermediateEvent));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.EndEvent));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Task));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Subprocess));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.SubprocessExpanded));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.ExclusiveGateway));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Sequence));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Message));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.TextAnnotation));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Association));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.DataObject));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Group));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Pool));
			this.checkedListBoxElement.Items.Add(GetLocalizedName(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Lane));

			// Example images are read from embedded resources under this namespace prefix.
			// GetManifestResourceStream returns null for a name it cannot find, so a missing image
			// makes the constructor throw.
			System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			string s = "PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls.Images.";

			// Keyed by element type so the selection handler can look up an image from the type
			// that GetTypeByName returns. Hashtable.Add throws on a duplicate key, so this method
			// can run only once per instance.
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Association, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_asso.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.DataObject, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_data.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.EndEvent, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_end.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.ExclusiveGateway, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_gate.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Group, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_group.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.IntermediateEvent, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_inter.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Lane, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_lane.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Message, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_message.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Pool, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_pool.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Sequence, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_flow.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.StartEvent, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_start.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Subprocess, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_sub.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.SubprocessExpanded, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_subex.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Task, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_task.png")));
			this.images.Add(ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.TextAnnotation, System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(s + "ex_text.png")));
		}

		private bool IsHierarchical
		{
			get
			{
				// True only for activity, pool and lane patterns, and false when no pattern is
				// set.
				return this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.ActivityPattern || this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern || this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.LanePattern;
			}
		}

		private void FillTypeList()
		{
			// Clearing first means the combo indices always start at 0, so they line up with the
			// GENERIC, ACTIVITY, POOL, LANE and GRAPHICS constants used in the type switch.
			this.comboBoxType.Items.Clear();

			this.comboBoxType.Items.Add(ProcessModeler.Addin.Documentation.DocumentationHelper.GetPatternFriendlyName(Documentation.Patterns.DocumentPattern.Patterns.GenericListPattern));
			this.comboBoxType.Items.Add(ProcessModeler.Addin.Documentation.DocumentationHelper.GetPatternFriendlyName(Documentation.Patterns.DocumentPattern.Patterns.ActivityPattern));
			this.comboBoxType.Items.Add(ProcessModeler.Addin.Documentation.DocumentationHelper.GetPatternFriendlyName(Documentation.Patterns.DocumentPattern.Patterns.PoolPattern));
			this.comboBoxType.Items.Add(ProcessModeler.Addin.Documentation.DocumentationHelper.GetPatternFriendlyName(Documentation.Patterns.DocumentPattern.Patterns.LanePattern));
			this.comboBoxType.Items.Add(ProcessModeler.Addin.Documentation.DocumentationHelper.GetPatternFriendlyName(Documentation.Patterns.DocumentPattern.Patterns.GraphicsPattern));
		}

		/// <summary>
		/// Initializes the pattern.
		/// </summary>
		/// <param name="documentPattern">The doc pattern.</param>
		/// <param name="rpColumns">The rp columns.</param>
		public void InitPattern(ProcessModeler.Addin.Documentation.Patterns.DocumentPattern documentPattern, ProcessModeler.Core.Reporting.Table.RPColumns rpColumns)
		{
			// The original is kept for ResetPattern and for its WordRange, which is copied when
			// the type changes. This control only reads it and never writes to it.
			this.originalPattern = documentPattern;
			// All edits go to this clone. A null documentPattern throws NullReferenceException
			// here.
			this.tmpPattern = documentPattern.Clone();

			// Each sorting target is a DictionaryEntry with an RPRootTarget key and a SortCriteria
			// value. It becomes a column on the caller's rpColumns, so that object is changed by
			// this call.
			foreach (System.Collections.DictionaryEntry dictSDC in this.tmpPattern.GetSortingTargets())
			{
				PelvoLin.ProcessModeler.Addin.Documentation.Patterns.SortCriteria sortCriteria = (PelvoLin.ProcessModeler.Addin.Documentation.Patterns.SortCriteria)dictSDC.Value;

				Core.Reporting.Table.RPSort.SortOrder sortOrder = Core.Reporting.Table.RPSort.SortOrder.Asc;

				// Descending maps to Desc and anything else to Asc, so criteria with neither flag
				// set show as ascending.
				if (sortCriteria.Descending)
				{
					sortOrder = Core.Reporting.Table.RPSort.SortOrder.Desc;
				}

				rpColumns.AddColumn((PelvoLin.ProcessModeler.Core.Reporting.Target.RPRootTarget)dictSDC.Key, new PelvoLin.ProcessModeler.Core.Reporting.Table.RPSort(sortOrder, 0));
			}

			// The sorting control is filled from the columns just added, and PatterFilterString
			// later reads its FilterText.
			this.chooseAttributeControl1.Init(rpColumns, ProcessModeler.Addin.Preference.UserView.Instance, true, false);
		}

		/// <summary>
		/// Copies all five shared checkboxes into the pattern at once, whichever one changed, so
		/// the pattern always matches every box after any single click.
		/// </summary>
		private void CheckedChanged()
		{
			this.tmpPattern.TableAutoFit = this.checkBoxAutoFit.Checked;
			this.tmpPattern.TableAutoFitContent = this.checkBoxAutofitContent.Checked;

			this.tmpPattern.Recursive = this.checkBoxRecursive.Checked;
			this.tmpPattern.OnlyVisible = this.checkBoxVisible.Checked;
			this.tmpPattern.OnlyNumbered = this.checkBoxNumbered.Checked;

			// Unchecking Recursive disables the hierarchical box straight away, but its checked
			// state and the pattern's Hierarchical flag are left as they are.
			this.checkBoxHierarchical.Enabled = this.IsHierarchical && this.checkBoxRecursive.Checked;
		}

		/// <summary>
		/// Resets the pattern.
		/// </summary>
		public void ResetPattern()
		{
			// Does nothing before InitPattern has been called.
			if (this.originalPattern == null)
			{
				return;
			}

			// A fresh clone throws away every edit, including a change of pattern type, and
			// InitializeOptions then shows the original values again.
			this.tmpPattern = this.originalPattern.Clone();

			this.InitializeOptions();
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get
			{
				// The text box is the only store for this value, and the setter's TextChanged
				// event copies it into the working pattern.
				return this.textBoxDescription.Text;
			}

			set
			{
				this.textBoxDescription.Text = value;
			}
		}

		/// <summary>
		/// Gets a value indicating the resource manager usage for this object's localized properties.
		/// </summary>
		/// <value>The name of the resource manager base.</value>
		public string ResourceManagerBaseName
		{
			get
			{
				// The base name of the resources used to localize this control's strings.
				return "PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls.Resources.PatternGeneralOptionsControl";
			}
		}

		/// <summary>
		/// Gets the components.
		/// </summary>
		/// <value>The components.</value>
		public System.ComponentModel.IContainer Components
		{
			// Exposes the designer container that owns the tooltip and image list.
			get { return this.components; }
		}

		/// <summary>
		/// Gets the working pattern.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Documentation.Patterns.DocumentPattern WorkingPattern
		{
			// Returns the clone made by InitPattern or ResetPattern, or the new pattern created by
			// a type change. It is null before InitPattern.
			get { return this.tmpPattern; }
		}

		private void textBoxDescription_TextChanged(object sender, System.EventArgs e)
		{
			// This runs for both user typing and programmatic changes, including those made by
			// InitializeOptions, so Changed becomes true either way.
			this.tmpPattern.Description = this.textBoxDescription.Text;
			this.changed = true;
		}

		private void checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Shared by the AutoFit, AutofitContent, Recursive, Visible and Numbered checkboxes.
			// The guard stops InitializeOptions from writing back states it has only partly set.
			if (!this.inUpdate)
			{
				this.CheckedChanged();
			}
		}

		private void numericUpDownOutline_ValueChanged(object sender, System.EventArgs e)
		{
			// The control's default of zero decimal places and its 0 to 20 range mean the cast
			// keeps the exact whole value.
			this.tmpPattern.OutlineLevel = (int)this.numericUpDownOutline.Value;
		}

		private void checkedListBoxElement_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The selection is rebuilt from scratch on each change from CheckedIndices. For
			// example, checked items 0 and 3 select element type numbers 1 and 4.
			this.tmpPattern.SelectedElementTypes = new PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector();

			foreach (int index in this.checkedListBoxElement.CheckedIndices)
			{
				this.tmpPattern.SelectedElementTypes.SelectByElementTypeNumber(index + 1);
			}

			// The constructor fills the list, so after construction this guard passes.
			if (this.checkedListBoxElement.Items.Count == 0)
				return;
			// Maps the highlighted item's localized text back to its type. With nothing selected,
			// Convert.ToString(null) gives an empty string, GetTypeByName falls back to Task, and
			// the task image is shown.
			PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber selectType =
				GetTypeByName(System.Convert.ToString(this.checkedListBoxElement.SelectedItem));

			this.pictureBoxElement.Image = (System.Drawing.Image)this.images[selectType];
		}

		private void checkBoxHierarchical_CheckedChanged(object sender, System.EventArgs e)
		{
			// Writes the box into whichever of the three hierarchical pattern types is active and
			// ignores other types. It does not check inUpdate, so it also runs while
			// InitializeOptions sets the box.
			if (this.tmpPattern == null)
				return;

			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.ActivityPattern)
			{
				((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.ActivityPattern)this.tmpPattern).Hierarchical = this.checkBoxHierarchical.Checked;
			}
			else
				if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)
				{
					((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)this.tmpPattern).Hierarchical = this.checkBoxHierarchical.Checked;
				}
				else
					if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.LanePattern)
					{
						((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.LanePattern)this.tmpPattern).Hierarchical = this.checkBoxHierarchical.Checked;
					}
		}

		private void checkBoxMessage_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only pool patterns store the message option, and the box is disabled for every other
			// type.
			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)
			{
				((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern)this.tmpPattern).Messages = this.checkBoxMessage.Checked;
			}
		}

		private void checkBoxIgnore_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only graphics patterns store this flag, and the box is disabled for every other
			// type.
			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)
			{
				((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)this.tmpPattern).IgnoreTitleBlock = this.checkBoxIgnore.Checked;
			}
		}

		private void comboBoxType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Programmatic selection in InitializeOptions runs with inUpdate set and must not
			// prompt the user.
			if (this.inUpdate)
				return;

			this.comboBoxType.SelectedIndexChanged -= this.comboHandler;

			// Switching types builds a new, default pattern, so the user must confirm losing the
			// current settings.
			if (System.Windows.Forms.MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(MESSAGE), this.formResourceManager.GetStringValueOrEmpty(CAPTION), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
			{
				this.lastIndex = this.comboBoxType.SelectedIndex;

				// The cases follow the FillTypeList order. For example, index 2 creates a
				// PoolPattern for the active document.
				switch (this.comboBoxType.SelectedIndex)
				{
					case GENERIC:
						this.tmpPattern = new PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GenericListPattern((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance);
						break;

					case ACTIVITY:
						this.tmpPattern = new PelvoLin.ProcessModeler.Addin.Documentation.Patterns.ActivityPattern((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance);
						break;

					case POOL:
						this.tmpPattern = new PelvoLin.ProcessModeler.Addin.Documentation.Patterns.PoolPattern((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance);
						break;

					case LANE:
						this.tmpPattern = new PelvoLin.ProcessModeler.Addin.Documentation.Patterns.LanePattern((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance);
						break;

					case GRAPHICS:
						this.tmpPattern = new PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance);
						break;
				}

				// Only the target range carries over from the original pattern, and every other
				// setting starts at the new pattern's defaults. This needs InitPattern to have set
				// originalPattern.
				this.tmpPattern.WordRange = this.originalPattern.WordRange;

				// Refreshes every control from the new pattern, including which type-specific
				// controls are enabled.
				this.InitializeOptions();
			}
			else
			{
				// When the user declines, the previous type is selected again. If lastIndex was
				// never set, it is 0, the first entry.
				this.comboBoxType.SelectedIndex = this.lastIndex;
			}

			// Resubscribed whichever answer was given, so the next user change is handled again.
			this.comboBoxType.SelectedIndexChanged += this.comboHandler;
		}

		private void textBoxSheets_TextChanged(object sender, System.EventArgs e)
		{
			// Sheet numbers are parsed only for graphics patterns, and empty text leaves the
			// current list as it is.
			if (this.tmpPattern is PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern && this.textBoxSheets.Text != string.Empty)
			{
				((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)this.tmpPattern).VisioSheets = new System.Collections.ArrayList();

				string sheets = this.textBoxSheets.Text;

				// Each comma-separated part is parsed on its own. Int32 parsing accepts
				// surrounding spaces, so "1, 3,x,3" gives 1 and 3: "x" fails and stays -1, and the
				// second 3 is a duplicate.
				foreach (string sheet in sheets.Split(",".ToCharArray()))
				{
					int index = -1;
					try
					{
						index = System.Convert.ToInt32(sheet);
					}
					catch
					{
					}

					// Because -1 marks a failed parse, an entered -1 is dropped as well.
					if (index != -1 && !((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)this.tmpPattern).VisioSheets.Contains(index))
					{
						((PelvoLin.ProcessModeler.Addin.Documentation.Patterns.GraphicsPattern)this.tmpPattern).VisioSheets.Add(index);
					}
				}
			}
		}

		/// <summary>
		/// Maps an element type to its localized name from the core resources, and returns an empty
		/// string for any other value. GetTypeByName must use the same keys so the two stay
		/// inverse.
		/// </summary>
		private static string GetLocalizedName(Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber type)
		{
			switch (type)
			{
				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Association:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.association");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.DataObject:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.EndEvent:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.ExclusiveGateway:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Group:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.group");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.IntermediateEvent:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Lane:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Message:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.connecting.message");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Pool:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Sequence:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.StartEvent:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Subprocess:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.SubprocessExpanded:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Task:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task");

				case Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.TextAnnotation:
					return Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation");

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Compares the name with the same localized strings used by GetLocalizedName, and the
		/// first match wins. Any name that matches none of them maps to Task.
		/// </summary>
		private static Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber GetTypeByName(string name)
		{
			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.association")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Association;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.DataObject;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.EndEvent;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.ExclusiveGateway;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.group")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Group;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.IntermediateEvent;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Lane;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.connecting.message")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Message;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Pool;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Sequence;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.StartEvent;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Subprocess;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.SubprocessExpanded;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Task;
			}

			if (name.Equals(Core.Util.CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation")))
			{
				return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.TextAnnotation;
			}

			// Reached for empty or unknown names, such as when no list item is selected.
			return Core.ObjectModel.BPMNElementTypeSelector.ElementTypeNumber.Task;
		}

		private void checkedListBoxElement_SelectedValueChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Stores the images.
		/// </summary>
		private readonly System.Collections.Hashtable images = new System.Collections.Hashtable();

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The container holds components created with it, here the tooltip and image list.
			// Child controls are disposed by the base class.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatternGeneralOptionsControl));
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.numericUpDownOutline = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.checkedListBoxElement = new System.Windows.Forms.CheckedListBox();
			this.checkBoxVisible = new System.Windows.Forms.CheckBox();
			this.checkBoxAutoFit = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBoxElement = new System.Windows.Forms.PictureBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxAutofitContent = new System.Windows.Forms.CheckBox();
			this.checkBoxNumbered = new System.Windows.Forms.CheckBox();
			this.checkBoxRecursive = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.textBoxSheets = new System.Windows.Forms.TextBox();
			this.checkBoxIgnore = new System.Windows.Forms.CheckBox();
			this.checkBoxMessage = new System.Windows.Forms.CheckBox();
			this.checkBoxHierarchical = new System.Windows.Forms.CheckBox();
			this.tabControlOptions = new System.Windows.Forms.TabControl();
			this.tabPageCommon = new System.Windows.Forms.TabPage();
			this.groupBoxSpecific = new System.Windows.Forms.GroupBox();
			this.labelSheets = new System.Windows.Forms.Label();
			this.tabPageFilter = new System.Windows.Forms.TabPage();
			this.tabPageSorting = new System.Windows.Forms.TabPage();
			this.chooseAttributeControl1 = new PelvoLin.ProcessModeler.Addin.Reporting.ChooseAttributeControl();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownOutline)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxElement)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.tabControlOptions.SuspendLayout();
			this.tabPageCommon.SuspendLayout();
			this.groupBoxSpecific.SuspendLayout();
			this.tabPageFilter.SuspendLayout();
			this.tabPageSorting.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxType
			// 
			resources.ApplyResources(this.comboBoxType, "comboBoxType");
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.FormattingEnabled = true;
			this.comboBoxType.Name = "comboBoxType";
			this.toolTip.SetToolTip(this.comboBoxType, resources.GetString("comboBoxType.ToolTip"));
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBoxDescription
			// 
			resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
			this.textBoxDescription.Name = "textBoxDescription";
			this.toolTip.SetToolTip(this.textBoxDescription, resources.GetString("textBoxDescription.ToolTip"));
			this.textBoxDescription.TextChanged += new System.EventHandler(this.textBoxDescription_TextChanged);
			// 
			// numericUpDownOutline
			// 
			resources.ApplyResources(this.numericUpDownOutline, "numericUpDownOutline");
			this.numericUpDownOutline.Maximum = new decimal(new int[] {
			20,
			0,
			0,
			0});
			this.numericUpDownOutline.Name = "numericUpDownOutline";
			this.toolTip.SetToolTip(this.numericUpDownOutline, resources.GetString("numericUpDownOutline.ToolTip"));
			this.numericUpDownOutline.ValueChanged += new System.EventHandler(this.numericUpDownOutline_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// checkedListBoxElement
			// 
			this.checkedListBoxElement.CheckOnClick = true;
			this.checkedListBoxElement.FormattingEnabled = true;
			resources.ApplyResources(this.checkedListBoxElement, "checkedListBoxElement");
			this.checkedListBoxElement.Name = "checkedListBoxElement";
			this.checkedListBoxElement.SelectedIndexChanged += new System.EventHandler(this.checkedListBoxElement_SelectedIndexChanged);
			this.checkedListBoxElement.SelectedValueChanged += new System.EventHandler(this.checkedListBoxElement_SelectedValueChanged);
			// 
			// checkBoxVisible
			// 
			resources.ApplyResources(this.checkBoxVisible, "checkBoxVisible");
			this.checkBoxVisible.Name = "checkBoxVisible";
			this.toolTip.SetToolTip(this.checkBoxVisible, resources.GetString("checkBoxVisible.ToolTip"));
			this.checkBoxVisible.UseVisualStyleBackColor = true;
			this.checkBoxVisible.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// checkBoxAutoFit
			// 
			resources.ApplyResources(this.checkBoxAutoFit, "checkBoxAutoFit");
			this.checkBoxAutoFit.Name = "checkBoxAutoFit";
			this.toolTip.SetToolTip(this.checkBoxAutoFit, resources.GetString("checkBoxAutoFit.ToolTip"));
			this.checkBoxAutoFit.UseVisualStyleBackColor = true;
			this.checkBoxAutoFit.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pictureBoxElement);
			this.groupBox1.Controls.Add(this.checkedListBoxElement);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// pictureBoxElement
			// 
			this.pictureBoxElement.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pictureBoxElement, "pictureBoxElement");
			this.pictureBoxElement.Name = "pictureBoxElement";
			this.pictureBoxElement.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.checkBoxAutofitContent);
			this.groupBox2.Controls.Add(this.numericUpDownOutline);
			this.groupBox2.Controls.Add(this.comboBoxType);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.checkBoxVisible);
			this.groupBox2.Controls.Add(this.textBoxDescription);
			this.groupBox2.Controls.Add(this.checkBoxNumbered);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.checkBoxRecursive);
			this.groupBox2.Controls.Add(this.checkBoxAutoFit);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// checkBoxAutofitContent
			// 
			resources.ApplyResources(this.checkBoxAutofitContent, "checkBoxAutofitContent");
			this.checkBoxAutofitContent.Name = "checkBoxAutofitContent";
			this.toolTip.SetToolTip(this.checkBoxAutofitContent, resources.GetString("checkBoxAutofitContent.ToolTip"));
			this.checkBoxAutofitContent.UseVisualStyleBackColor = true;
			this.checkBoxAutofitContent.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// checkBoxNumbered
			// 
			resources.ApplyResources(this.checkBoxNumbered, "checkBoxNumbered");
			this.checkBoxNumbered.Name = "checkBoxNumbered";
			this.toolTip.SetToolTip(this.checkBoxNumbered, resources.GetString("checkBoxNumbered.ToolTip"));
			this.checkBoxNumbered.UseVisualStyleBackColor = true;
			this.checkBoxNumbered.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// checkBoxRecursive
			// 
			resources.ApplyResources(this.checkBoxRecursive, "checkBoxRecursive");
			this.checkBoxRecursive.Name = "checkBoxRecursive";
			this.toolTip.SetToolTip(this.checkBoxRecursive, resources.GetString("checkBoxRecursive.ToolTip"));
			this.checkBoxRecursive.UseVisualStyleBackColor = true;
			this.checkBoxRecursive.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// textBoxSheets
			// 
			resources.ApplyResources(this.textBoxSheets, "textBoxSheets");
			this.textBoxSheets.Name = "textBoxSheets";
			this.toolTip.SetToolTip(this.textBoxSheets, resources.GetString("textBoxSheets.ToolTip"));
			this.textBoxSheets.TextChanged += new System.EventHandler(this.textBoxSheets_TextChanged);
			// 
			// checkBoxIgnore
			// 
			resources.ApplyResources(this.checkBoxIgnore, "checkBoxIgnore");
			this.checkBoxIgnore.Name = "checkBoxIgnore";
			this.toolTip.SetToolTip(this.checkBoxIgnore, resources.GetString("checkBoxIgnore.ToolTip"));
			this.checkBoxIgnore.UseVisualStyleBackColor = true;
			this.checkBoxIgnore.CheckedChanged += new System.EventHandler(this.checkBoxIgnore_CheckedChanged);
			// 
			// checkBoxMessage
			// 
			resources.ApplyResources(this.checkBoxMessage, "checkBoxMessage");
			this.checkBoxMessage.Name = "checkBoxMessage";
			this.toolTip.SetToolTip(this.checkBoxMessage, resources.GetString("checkBoxMessage.ToolTip"));
			this.checkBoxMessage.UseVisualStyleBackColor = true;
			this.checkBoxMessage.CheckedChanged += new System.EventHandler(this.checkBoxMessage_CheckedChanged);
			// 
			// checkBoxHierarchical
			// 
			resources.ApplyResources(this.checkBoxHierarchical, "checkBoxHierarchical");
			this.checkBoxHierarchical.Name = "checkBoxHierarchical";
			this.toolTip.SetToolTip(this.checkBoxHierarchical, resources.GetString("checkBoxHierarchical.ToolTip"));
			this.checkBoxHierarchical.UseVisualStyleBackColor = true;
			this.checkBoxHierarchical.CheckedChanged += new System.EventHandler(this.checkBoxHierarchical_CheckedChanged);
			// 
			// tabControlOptions
			// 
			this.tabControlOptions.Controls.Add(this.tabPageCommon);
			this.tabControlOptions.Controls.Add(this.tabPageFilter);
			this.tabControlOptions.Controls.Add(this.tabPageSorting);
			this.tabControlOptions.HotTrack = true;
			resources.ApplyResources(this.tabControlOptions, "tabControlOptions");
			this.tabControlOptions.Multiline = true;
			this.tabControlOptions.Name = "tabControlOptions";
			this.tabControlOptions.SelectedIndex = 0;
			// 
			// tabPageCommon
			// 
			this.tabPageCommon.Controls.Add(this.groupBoxSpecific);
			this.tabPageCommon.Controls.Add(this.groupBox2);
			resources.ApplyResources(this.tabPageCommon, "tabPageCommon");
			this.tabPageCommon.Name = "tabPageCommon";
			this.tabPageCommon.UseVisualStyleBackColor = true;
			// 
			// groupBoxSpecific
			// 
			this.groupBoxSpecific.Controls.Add(this.textBoxSheets);
			this.groupBoxSpecific.Controls.Add(this.labelSheets);
			this.groupBoxSpecific.Controls.Add(this.checkBoxIgnore);
			this.groupBoxSpecific.Controls.Add(this.checkBoxMessage);
			this.groupBoxSpecific.Controls.Add(this.checkBoxHierarchical);
			resources.ApplyResources(this.groupBoxSpecific, "groupBoxSpecific");
			this.groupBoxSpecific.Name = "groupBoxSpecific";
			this.groupBoxSpecific.TabStop = false;
			// 
			// labelSheets
			// 
			resources.ApplyResources(this.labelSheets, "labelSheets");
			this.labelSheets.Name = "labelSheets";
			// 
			// tabPageFilter
			// 
			this.tabPageFilter.Controls.Add(this.groupBox1);
			resources.ApplyResources(this.tabPageFilter, "tabPageFilter");
			this.tabPageFilter.Name = "tabPageFilter";
			this.tabPageFilter.UseVisualStyleBackColor = true;
			// 
			// tabPageSorting
			// 
			this.tabPageSorting.Controls.Add(this.chooseAttributeControl1);
			resources.ApplyResources(this.tabPageSorting, "tabPageSorting");
			this.tabPageSorting.Name = "tabPageSorting";
			this.tabPageSorting.UseVisualStyleBackColor = true;
			// 
			// chooseAttributeControl1
			// 
			resources.ApplyResources(this.chooseAttributeControl1, "chooseAttributeControl1");
			this.chooseAttributeControl1.Name = "chooseAttributeControl1";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "ex_task.png");
			this.imageList.Images.SetKeyName(1, "ex_start.png");
			this.imageList.Images.SetKeyName(2, "ex_inter.png");
			this.imageList.Images.SetKeyName(3, "ex_end.png");
			this.imageList.Images.SetKeyName(4, "ex_gate.png");
			this.imageList.Images.SetKeyName(5, "ex_flow.png");
			this.imageList.Images.SetKeyName(6, "ex_message.png");
			this.imageList.Images.SetKeyName(7, "ex_asso.png");
			this.imageList.Images.SetKeyName(8, "ex_data.png");
			this.imageList.Images.SetKeyName(9, "ex_group.png");
			this.imageList.Images.SetKeyName(10, "ex_text.png");
			this.imageList.Images.SetKeyName(11, "ex_pool.png");
			this.imageList.Images.SetKeyName(12, "ex_lane.png");
			// 
			// PatternGeneralOptionsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControlOptions);
			this.Name = "PatternGeneralOptionsControl";
			this.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownOutline)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxElement)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.tabControlOptions.ResumeLayout(false);
			this.tabPageCommon.ResumeLayout(false);
			this.groupBoxSpecific.ResumeLayout(false);
			this.groupBoxSpecific.PerformLayout();
			this.tabPageFilter.ResumeLayout(false);
			this.tabPageSorting.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
		/// <summary>
		/// The comboBoxType
		/// </summary>
		private System.Windows.Forms.ComboBox comboBoxType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// The textBoxDescription
		/// </summary>
		private System.Windows.Forms.TextBox textBoxDescription;
		/// <summary>
		/// The numericUpDownOutline
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownOutline;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Item position p stands for element type number p + 1. The list is filled by
		/// FillElementsList and read by InitializeOptions and the selection handler.
		/// </summary>
		private System.Windows.Forms.CheckedListBox checkedListBoxElement;
		/// <summary>
		/// The checkBoxVisible
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxVisible;
		/// <summary>
		/// The checkBoxAutoFit
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxAutoFit;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// The checkBoxNumbered
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxNumbered;
		/// <summary>
		/// The checkBoxRecursive
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxRecursive;
		private System.Windows.Forms.ToolTip toolTip;
		/// <summary>
		/// The sorting tab's control, filled by InitPattern and read by PatterFilterString through
		/// its FilterText.
		/// </summary>
		private PelvoLin.ProcessModeler.Addin.Reporting.ChooseAttributeControl chooseAttributeControl1;
		private System.Windows.Forms.TabControl tabControlOptions;
		private System.Windows.Forms.TabPage tabPageCommon;
		private System.Windows.Forms.TabPage tabPageFilter;
		private System.Windows.Forms.TabPage tabPageSorting;
		/// <summary>
		/// The groupBoxSpecific
		/// </summary>
		private System.Windows.Forms.GroupBox groupBoxSpecific;
		/// <summary>
		/// The textBoxSheets
		/// </summary>
		private System.Windows.Forms.TextBox textBoxSheets;
		/// <summary>
		/// The labelSheets
		/// </summary>
		private System.Windows.Forms.Label labelSheets;
		/// <summary>
		/// The checkBoxIgnore
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxIgnore;
		/// <summary>
		/// The checkBoxMessage
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxMessage;
		/// <summary>
		/// The checkBoxHierarchical
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxHierarchical;
		/// <summary>
		/// Shows the example image for the highlighted element type, taken from the images table.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBoxElement;
		private System.Windows.Forms.ImageList imageList;
		/// <summary>
		/// The checkBoxAutofitContent
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxAutofitContent;

		#region Constants

		/// <summary>
		/// The CAPTION
		/// </summary>
		private const string CAPTION = "caption.text";

		/// <summary>
		/// The MESSAGE
		/// </summary>
		private const string MESSAGE = "message.text";

		/// <summary>
		/// The GENERIC
		/// </summary>
		private const int GENERIC = 0;

		/// <summary>
		/// The ACTIVITY
		/// </summary>
		private const int ACTIVITY = 1;

		/// <summary>
		/// The POOL
		/// </summary>
		private const int POOL = 2;

		/// <summary>
		/// The LANE
		/// </summary>
		private const int LANE = 3;

		/// <summary>
		/// The GRAPHICS
		/// </summary>
		private const int GRAPHICS = 4;

		#endregion
		/// <summary>
		/// The tmpPattern
		/// </summary>
		private ProcessModeler.Addin.Documentation.Patterns.DocumentPattern tmpPattern;

		/// <summary>
		/// The originalPattern
		/// </summary>
		private ProcessModeler.Addin.Documentation.Patterns.DocumentPattern originalPattern;

		#region Localization

		/// <summary>
		/// The formResourceManager
		/// </summary>
		private readonly PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;

		#endregion

		/// <summary>
		/// The changed
		/// </summary>
		private bool changed;

		/// <summary>
		/// The inUpdate
		/// </summary>
		private bool inUpdate;

		/// <summary>
		/// The lastIndex
		/// </summary>
		private int lastIndex;

		/// <summary>
		/// The comboHandler
		/// </summary>
		private readonly System.EventHandler comboHandler;
	}
}
#pragma warning restore 1591
