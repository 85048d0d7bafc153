/*
 * A dialog that lists message items in a details-view ListView and reports the row the user
 * picked. A caller fills it through Init, which rebuilds the columns and rows from MessageListItem
 * objects and keeps each source object in its row's Tag. After the dialog closes, the caller reads
 * SelectedIndex. Rows whose Tag is an XmlMessageListItem get a hover tooltip and a right-click
 * menu entry. Unless double-click is set to close the dialog, double-clicking such a row also
 * opens an XmlViewerForm on that item's XML element.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// Summary description for MessageListForm.
	/// </summary>
	public class MessageListForm : Form, ILocalizableForm
	{
		private Button buttonOK;
		private Button buttonCancel;
		private System.Windows.Forms.ToolTip toolTip;
		private Label labelIntro;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private ListView listViewMessageItems;
		/// <summary>
		/// Kept from the constructor's localization call; GetFormResourceString checks it for null
		/// before using it.
		/// </summary>
		FormResourceManager formResourceManager;
		bool closeOnDoubleClick;
		/// <summary>
		/// The row under the pointer at the last mouse move, so the tooltip is only set again when
		/// the hovered row changes.
		/// </summary>
		private System.Windows.Forms.ListViewItem lastItem;
		
		//CONTEXT MENU RESOURCE KEYS
		const string CONTEXT_DETAIL = "context.detail";

		//TOOLTIP RESOURCE KEYS
		const string DETAIL_TOOLTIP = "detail.tooltip";

		//########################################################
		//CONSTRUCTOR / DISPOSE
		//########################################################
		public MessageListForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			//adopt title bar icon to the Visio Edition
			IconHelper.Instance.HandleEditionSensitivity(this);

			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Util.Resources.MessageListForm"; }
		}

		public System.ComponentModel.IContainer Components
		{
			get { return components; }
		}

		/// <summary>
		/// Returns the string associated with the specified key or an empty string if the key hasn't been associated.
		/// </summary>
		/// <param name="key">Resourcemanager key which returns a string.</param>
		/// <returns>Value returned by the resourcemanager with the given key.</returns>
		public string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
				return formResourceManager.GetStringValueOrNull(key);
			return "";
		}

		//########################################################
		//METHODS
		//########################################################

		/// <summary>
		/// Set form title, description text and message list content
		/// </summary>
		/// <param name="caption">Form caption</param>
		/// <param name="intro">Introduction label text</param>
		/// <param name="closeOnDoubleClick">
		/// Should the form be closed on a double click 
		/// with DialogResult = DialogResult.OK?
		/// </param>
		/// <param name="messageListItems">List items</param>
		public void Init(string caption, string intro, bool closeOnDoubleClick, System.Collections.ICollection messageListItems)
		{
			Text = caption;
			labelIntro.Text = intro;
			this.closeOnDoubleClick = closeOnDoubleClick;

			// Clearing both rows and columns lets Init be called again on the same form without
			// leftover columns from an earlier list.
			listViewMessageItems.Items.Clear();
			listViewMessageItems.Columns.Clear();

			// Each element is cast to MessageListItem, so any other element type throws
			// InvalidCastException.
			foreach (MessageListItem messageListItem in messageListItems)
			{
				//add next column before adding item
				while (listViewMessageItems.Columns.Count <= messageListItem.SubItems.Count)
				{
					// Width -1 makes WinForms size the column to its longest item text; the header
					// text stays empty.
					listViewMessageItems.Columns.Add(null, -1, HorizontalAlignment.Left);
				}

				ListViewItem item = listViewMessageItems.Items.Add(messageListItem.Name);

				foreach (object subItem in messageListItem.SubItems)
				{
					item.SubItems.Add(subItem.ToString());
				}
				// The source object is kept so the mouse handlers and ShowDetail can tell
				// XmlMessageListItem rows apart.
				item.Tag = messageListItem;
			}

			// Preselecting the first row means OK or Enter with no click still reports index 0.
			if (listViewMessageItems.Items.Count > 0)
				listViewMessageItems.Items[0].Selected = true;
		}

		public int SelectedIndex
		{
			get
			{
				// MultiSelect is off, so at most one row is selected; with none selected this also
				// returns 0, the same as the first row.
				if (listViewMessageItems.SelectedItems.Count == 1)
					return listViewMessageItems.SelectedItems[0].Index;
				return 0;
			}
		}

		//########################################################
		//DECLARATIONS NECESSARY FOR DESIGNER
		//########################################################

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageListForm));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.labelIntro = new System.Windows.Forms.Label();
			this.listViewMessageItems = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = null;
			this.buttonCancel.AccessibleName = null;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.BackgroundImage = null;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Font = null;
			this.buttonCancel.Name = "buttonCancel";
			this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			// 
			// labelIntro
			// 
			this.labelIntro.AccessibleDescription = null;
			this.labelIntro.AccessibleName = null;
			resources.ApplyResources(this.labelIntro, "labelIntro");
			this.labelIntro.Font = null;
			this.labelIntro.Name = "labelIntro";
			this.toolTip.SetToolTip(this.labelIntro, resources.GetString("labelIntro.ToolTip"));
			// 
			// listViewMessageItems
			// 
			this.listViewMessageItems.AccessibleDescription = null;
			this.listViewMessageItems.AccessibleName = null;
			resources.ApplyResources(this.listViewMessageItems, "listViewMessageItems");
			this.listViewMessageItems.BackgroundImage = null;
			this.listViewMessageItems.Font = null;
			this.listViewMessageItems.FullRowSelect = true;
			this.listViewMessageItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewMessageItems.HideSelection = false;
			this.listViewMessageItems.MultiSelect = false;
			this.listViewMessageItems.Name = "listViewMessageItems";
			this.toolTip.SetToolTip(this.listViewMessageItems, resources.GetString("listViewMessageItems.ToolTip"));
			this.listViewMessageItems.UseCompatibleStateImageBehavior = false;
			this.listViewMessageItems.View = System.Windows.Forms.View.Details;
			this.listViewMessageItems.DoubleClick += new System.EventHandler(this.listViewMessageItems_DoubleClick);
			this.listViewMessageItems.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewMessageItems_MouseUp);
			this.listViewMessageItems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewMessageItems_MouseMove);
			this.listViewMessageItems.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewMessageItems_KeyUp);
			// 
			// MessageListForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.listViewMessageItems);
			this.Controls.Add(this.labelIntro);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MessageListForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.ResumeLayout(false);

		}
		#endregion

		private void listViewMessageItems_DoubleClick(object sender, EventArgs e)
		{
			// With closeOnDoubleClick the double-click acts like OK; otherwise it opens the detail
			// view, which ignores rows that are not XmlMessageListItem.
			if (this.closeOnDoubleClick)
			{
                this.DialogResult = DialogResult.OK;
                this.Close();
			}
			else
			{
				ShowDetail();
			}
		}

		private void listViewMessageItems_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
			{	
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void listViewMessageItems_MouseMove(object sender, MouseEventArgs e)
		{
			// Returns null over empty space, which falls into the clearing branch below.
			ListViewItem item = listViewMessageItems.GetItemAt(e.X, e.Y);
			if (item != null && item.Tag is XmlMessageListItem)
			{
				// Setting the tooltip only on entering a new row avoids resetting it on every
				// mouse move within the same row.
				if (this.lastItem != item)
				{
					this.toolTip.SetToolTip(this.listViewMessageItems, GetFormResourceString(DETAIL_TOOLTIP));
					this.lastItem = item;
				}
			}
			else
			{
				this.toolTip.SetToolTip(this.listViewMessageItems, "");
				this.lastItem = null;
			}
		}

		private void listViewMessageItems_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a single right click opens the menu, and it acts on the selected row, not on
			// the row under the pointer.
			if (e.Button == MouseButtons.Right && e.Clicks == 1)
			{
				if (this.listViewMessageItems.SelectedItems.Count == 1)
				{
					ListViewItem item = this.listViewMessageItems.SelectedItems[0];

					if (item.Tag is XmlMessageListItem)
					{
						// A new menu is built on every qualifying click, with one entry that runs
						// ShowDetail.
						ContextMenu cm = new ContextMenu();

						MenuItem i = new MenuItem();
						i.Click += new EventHandler(this.context_detail);
						i.Text = GetFormResourceString(CONTEXT_DETAIL);

						cm.MenuItems.Add(i);
						cm.Show(this.listViewMessageItems, new Point(e.X, e.Y));
					}
				}
			}			
		}

		private void context_detail(object sender, EventArgs e)
		{
			ShowDetail();
		}

		/// <summary>
		/// Opens the viewer modally with this form as owner, for the selected row only when its Tag
		/// is an XmlMessageListItem.
		/// </summary>
		private void ShowDetail()
		{
			if (listViewMessageItems.SelectedItems.Count == 1)
			{
				ListViewItem item = listViewMessageItems.SelectedItems[0];

				if (item.Tag is XmlMessageListItem)
				{
					XmlMessageListItem messageListItem = (XmlMessageListItem) item.Tag;
					XmlViewerForm f = new XmlViewerForm();
					f.Init(messageListItem.XmlElement, messageListItem.Name);
					f.ShowDialog(this);
				}
			}
		}

	}



}
