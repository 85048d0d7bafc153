/*
 * Dialog with two tabs over one shared list of implementation items. The implementations control
 * builds the items from the document's implementations and diagram, and the mapping control
 * receives that same collection, so edits on either tab change the same copies. Each control's
 * SelectedImplementationChanged sets the other control's selection. Setting the selection in code
 * raises no event back, so the two never loop. OK saves the items, marks the document unsaved and
 * rebuilds the menu and toolbar. Cancel writes nothing, because the items hold copies.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange
{
	/// <summary>
	/// Dialog of the implementations of a document in the given technologies: the processes with
	/// their implementations (unlock, delete) and the mapping of an implementation onto the
	/// diagram. OK writes the changes into the document.
	/// </summary>
	public class ImplementationForm : Form
	{
		private TabControl tabControl;
		private TabPage tabPageImplementations;
		private TabPage tabPageMapping;
		private ImplementationsControl implementationsControl;
		private MappingControl mappingControl;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// Kept for OK, which marks this document as changed.
		/// </summary>
		private VisioDocument visioDocument;

		public ImplementationForm(VisioDocument visioDocument, string title, params ImplementationTechnologie[] technologies)
		{
			this.visioDocument = visioDocument;
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			Text = title;

			// The implementations control must build the items first, because the mapping control
			// is handed that same collection.
			implementationsControl.Init(visioDocument.DiagramImplementations, visioDocument.Diagram, technologies);
			mappingControl.Init(implementationsControl.ImplementationItems, visioDocument);
		}

		private void InitializeComponent()
		{
			this.tabControl = new TabControl();
			this.tabPageImplementations = new TabPage();
			this.tabPageMapping = new TabPage();
			this.implementationsControl = new ImplementationsControl();
			this.mappingControl = new MappingControl();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.implementationsControl.Dock = DockStyle.Fill;
			this.implementationsControl.SelectedImplementationChanged += new SelectedImplementationChangedEventHandler(this.implementationsControl_SelectedImplementationChanged);
			this.mappingControl.Dock = DockStyle.Fill;
			this.mappingControl.SelectedImplementationChanged += new SelectedImplementationChangedEventHandler(this.mappingControl_SelectedImplementationChanged);

			this.tabPageImplementations.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.tab.implementations", false);
			this.tabPageImplementations.Padding = new Padding(6);
			this.tabPageImplementations.Controls.Add(this.implementationsControl);
			this.tabPageMapping.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.tab.mapping", false);
			this.tabPageMapping.Padding = new Padding(6);
			this.tabPageMapping.Controls.Add(this.mappingControl);

			this.tabControl.Location = new Point(8, 8);
			this.tabControl.Size = new Size(536, 320);
			this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl.TabPages.Add(this.tabPageImplementations);
			this.tabControl.TabPages.Add(this.tabPageMapping);

			this.buttonOK.Location = new Point(388, 336);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);

			this.buttonCancel.Location = new Point(469, 336);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(552, 367);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Shows the mapping of the element's process, on the element.
		/// </summary>
		public void SelectElement(BPMNElement element)
		{
			if (element == null)
			{
				return;
			}
			// A pool gives its own process, and a flow object the process of its pool. Any other
			// element gives none, and then no item is selected.
			BPMNPool pool = element is BPMNPool ? (BPMNPool)element
				: element is BPMNFlowObject ? ((BPMNFlowObject)element).GetPool() : null;
			BPMNProcess process = pool != null ? pool.GetProcess() : null;
			foreach (ImplementationItem item in implementationsControl.ImplementationItems)
			{
				// Items of implementations without a process in the diagram have a null Process.
				// Without the null check they would match an element with no process, because null
				// == null.
				if (item.Process != null && item.Process == process)
				{
					// Both controls are set directly, because their setters raise no selection
					// event.
					implementationsControl.SelectedImplementationItem = item;
					mappingControl.SelectedImplementationItem = item;
					mappingControl.SelectElement(element);
					// The tab changes only when an item matches; otherwise the dialog stays as it
					// was.
					tabControl.SelectedTab = tabPageMapping;
					return;
				}
			}
		}

		private void implementationsControl_SelectedImplementationChanged(ImplementationItem implementationItem)
		{
			mappingControl.SelectedImplementationItem = implementationItem;
		}

		private void mappingControl_SelectedImplementationChanged(ImplementationItem implementationItem)
		{
			implementationsControl.SelectedImplementationItem = implementationItem;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			implementationsControl.SaveChanges();
			((Microsoft.Office.Interop.Visio.IVDocument)visioDocument.Document).Saved = false;
			VisioMenu.Instance.CreateRepositoryMainMenuAndToolbar();
		}

	}
}
