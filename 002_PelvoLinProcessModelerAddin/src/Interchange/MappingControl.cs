/*
 * The combo offers the items that have an implementation. Choosing one builds an
 * ImplementationElementRegistry from that implementation and the diagram, then fills the left list
 * with its visible direct elements, sorted by their shown names. Selecting an element hands it,
 * with the registry, to ElementMappingControl. That control's AssignmentChanged marks the item
 * changed, so SaveChanges later writes the copy. A user's choice in the combo raises
 * SelectedImplementationChanged; a choice made in code does not.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange
{
	/// <summary>
	/// Mapping of an implementation onto the diagram: left the elements of the diagram that the
	/// implementation implements directly, right (ElementMappingControl) the implementation
	/// elements assigned to the chosen one and those that may join it. Changes go into the copy of
	/// the implementation item.
	/// </summary>
	public class MappingControl : UserControl
	{
		private Label labelImplementation;
		private ComboBox comboBoxImplementation;
		private ListBox listBoxElements;
		private Splitter splitter;
		private Panel panelMapping;
		private ElementMappingControl elementMappingControl;

		/// <summary>
		/// Supplies the diagram for the registry; LoadElements shows nothing while it is null.
		/// </summary>
		private VisioDocument visioDocument;
		/// <summary>
		/// Registry of the shown implementation, null when none is shown; ElementMappingControl
		/// receives it with each element.
		/// </summary>
		private ImplementationElementRegistry registry;
		private bool updating = false;

		public event SelectedImplementationChangedEventHandler SelectedImplementationChanged;

		public MappingControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelImplementation = new Label();
			this.comboBoxImplementation = new ComboBox();
			this.listBoxElements = new ListBox();
			this.splitter = new Splitter();
			this.panelMapping = new Panel();
			this.elementMappingControl = new ElementMappingControl();
			this.SuspendLayout();

			this.labelImplementation.Location = new Point(0, 4);
			this.labelImplementation.Size = new Size(100, 20);
			this.labelImplementation.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.mapping.process", false);

			this.comboBoxImplementation.Location = new Point(104, 0);
			this.comboBoxImplementation.Size = new Size(296, 21);
			this.comboBoxImplementation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxImplementation.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxImplementation.SelectedIndexChanged += new EventHandler(this.comboBoxImplementation_SelectedIndexChanged);

			Panel panelMain = new Panel();
			panelMain.Location = new Point(0, 28);
			panelMain.Size = new Size(400, 224);
			panelMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			this.listBoxElements.Dock = DockStyle.Left;
			this.listBoxElements.Width = 160;
			this.listBoxElements.IntegralHeight = false;
			this.listBoxElements.SelectedIndexChanged += new EventHandler(this.listBoxElements_SelectedIndexChanged);

			this.splitter.Dock = DockStyle.Left;

			this.panelMapping.Dock = DockStyle.Fill;
			this.panelMapping.AutoScroll = true;
			this.elementMappingControl.Location = new Point(0, 0);
			this.elementMappingControl.Width = 220;
			this.elementMappingControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.elementMappingControl.AssignmentChanged += new AssignmentChangedEventHandler(this.elementMappingControl_AssignmentChanged);
			this.panelMapping.Controls.Add(this.elementMappingControl);

			panelMain.Controls.Add(this.panelMapping);
			panelMain.Controls.Add(this.splitter);
			panelMain.Controls.Add(this.listBoxElements);

			this.Controls.Add(this.labelImplementation);
			this.Controls.Add(this.comboBoxImplementation);
			this.Controls.Add(panelMain);
			this.Name = "MappingControl";
			this.Size = new Size(400, 252);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The items that have an implementation are offered.
		/// </summary>
		public void Init(ICollection implementationItems, VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
			// The combo is refilled with updating set, so its SelectedIndexChanged raises no event
			// during Init.
			updating = true;
			try
			{
				comboBoxImplementation.Items.Clear();
				foreach (ImplementationItem item in implementationItems)
				{
					if (item.HasImplementation)
					{
						comboBoxImplementation.Items.Add(item);
					}
				}
			}
			finally
			{
				updating = false;
			}
			// After Clear nothing is selected, so this empties both sides.
			LoadElements();
		}

		public ImplementationItem SelectedImplementationItem
		{
			get { return comboBoxImplementation.SelectedItem as ImplementationItem; }
			set
			{
				updating = true;
				try
				{
					// A value not offered in the combo, such as an item without implementation,
					// clears the selection.
					comboBoxImplementation.SelectedItem = (value != null && comboBoxImplementation.Items.Contains(value)) ? value : null;
				}
				finally
				{
					updating = false;
				}
				// Called here because the combo handler returns early while updating is set.
				LoadElements();
			}
		}

		/// <summary>
		/// Shows the mapping of the diagram element (when the implementation implements it).
		/// </summary>
		public void SelectElement(BPMNElement element)
		{
			// Only elements in the list are found. An element that is not implemented directly, or
			// not visible, leaves the selection unchanged.
			foreach (object entry in listBoxElements.Items)
			{
				if (((ElementEntry)entry).ImplementationElement.BpmnElement == element)
				{
					listBoxElements.SelectedItem = entry;
					return;
				}
			}
		}

		private void LoadElements()
		{
			listBoxElements.Items.Clear();
			// The right side is cleared before anything else, so it shows nothing for an empty
			// selection.
			elementMappingControl.Update(null, null);
			registry = null;

			ImplementationItem item = SelectedImplementationItem;
			// An item deleted on the other tab after Init stays in the combo, but shows no
			// elements here.
			if (item == null || !item.HasImplementation || visioDocument == null)
			{
				return;
			}

			registry = new ImplementationElementRegistry(item.Implementation, visioDocument.Diagram);
			ArrayList entries = new ArrayList();
			foreach (ImplementationElement implementationElement in registry.DirectImplementationElements)
			{
				if (implementationElement.IsVisible)
				{
					entries.Add(new ElementEntry(implementationElement));
				}
			}
			// Sorted with ElementEntry.CompareTo, by shown text in the current culture.
			entries.Sort();
			listBoxElements.Items.AddRange(entries.ToArray());
		}

		private void comboBoxImplementation_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Suppressed while the selection is changed in code.
			if (updating)
			{
				return;
			}
			LoadElements();
			if (SelectedImplementationChanged != null)
			{
				SelectedImplementationChanged(SelectedImplementationItem);
			}
		}

		private void listBoxElements_SelectedIndexChanged(object sender, EventArgs e)
		{
			ElementEntry entry = listBoxElements.SelectedItem as ElementEntry;
			// Without an entry the right side is cleared.
			elementMappingControl.Update(entry != null ? entry.ImplementationElement : null, registry);
		}

		private void elementMappingControl_AssignmentChanged()
		{
			ImplementationItem item = SelectedImplementationItem;
			if (item != null)
			{
				// Marks the copy as differing, so SaveChanges writes it.
				item.Changed = true;
			}
		}

		/// <summary>
		/// An entry of the element list: the diagram element's name (or the implementation
		/// element's, where the element has none).
		/// </summary>
		private class ElementEntry : IComparable
		{
			private ImplementationElement implementationElement;

			public ElementEntry(ImplementationElement implementationElement)
			{
				this.implementationElement = implementationElement;
			}

			public ImplementationElement ImplementationElement
			{
				get { return implementationElement; }
			}

			public override string ToString()
			{
				BPMNElement element = implementationElement.BpmnElement;
				// An element that has no diagram element, or whose diagram element is unnamed,
				// shows the implementation element's name.
				return element != null && !element.IsUnnamed() ? element.DisplayText : implementationElement.Name;
			}

			public int CompareTo(object obj)
			{
				// Compares the shown texts; obj is compared through its ToString.
				return String.Compare(ToString(), obj.ToString(), StringComparison.CurrentCulture);
			}
		}
	}
}
