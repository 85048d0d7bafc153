/*
 * Runs a modal dialog that edits a semicolon-separated keyword string. The constructor parses the
 * incoming string into the assigned set and also loads a pool of keywords known for the given
 * document. Every edit button changes the backing collections and then calls BuildKeywordList,
 * which redraws both list views from them and refreshes which buttons are enabled. OK joins the
 * assigned list, in its shown order, into the Keywords property, so callers read Keywords after
 * the dialog returns OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Filehandling
{
	public class KeywordForm : System.Windows.Forms.Form, ILocalizableForm
	{
		public const string REPOSITORY_TEXT = "repository.text";
		public const string ALL_AVAILABLE_TEXT = "allAvailable.text";
		public const string ALL_ASSIGNED_TEXT = "currentlyAssigned.text";

		private FormResourceManager formResourceManager;

		private System.Windows.Forms.TextBox textBoxAdd;
		private System.Windows.Forms.GroupBox groupBoxAll;
		private System.Windows.Forms.Button buttonAddNew;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.ListView listViewAll;
		private System.Windows.Forms.ImageList buttonImageList;
		private System.Windows.Forms.Button buttonSort;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.ListView listViewCurrent;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Label labelKeywordsAllRevisions;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;

		private string keywords;
		public string Keywords
		{
			get {return keywords;}
			set {keywords = value;}
		}
		/// <summary>
		/// Keyword pool from the document, keyed by lower-cased text with the trimmed original
		/// spelling as value.
		/// </summary>
		private Hashtable keywordsAll;
		private Hashtable keywordsAllOriginal;
		/// <summary>
		/// Assigned keywords, keyed by lower-cased text so that duplicates differing only in case
		/// are kept once; the value is the spelling shown and saved.
		/// </summary>
		private Hashtable keywordsCurrent;
		/// <summary>
		/// Lower-cased keys of keywordsCurrent in display order; this list, not the hashtable,
		/// decides the order in listViewCurrent and in the saved string.
		/// </summary>
		private ArrayList keywordsSortOrder;
		/// <summary>
		/// Direction the next Sort click applies; it flips after each click.
		/// </summary>
		private System.Windows.Forms.SortOrder sortOrderKeywords = SortOrder.Ascending;
		private System.Windows.Forms.Button buttonHelp;
		/// <summary>
		/// Lower-cased keys to reselect after a rebuild, so a moved keyword stays selected for
		/// repeated moves.
		/// </summary>
		private ArrayList keywordsSelected;

		public KeywordForm(string keywords, DocumentData documentData)
		{
			// The controls must exist before localization and column setup touch them, and the
			// collections must be filled before BuildKeywordList reads them.
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);

			formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			this.keywords = keywords;

			FormatForm();
			FillKeywords(documentData);
			BuildKeywordList();
		}

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Repository.Filehandling.Resources.KeywordForm";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}

		public string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}

			return "";
		}

		private void FormatForm()
		{
			this.listViewAll.Columns.Add(GetFormResourceString(ALL_ASSIGNED_TEXT), 280, HorizontalAlignment.Left);
			this.listViewCurrent.Columns.Add(GetFormResourceString(ALL_AVAILABLE_TEXT), 280, HorizontalAlignment.Left);
		}


		/// <summary>
		/// Splitting "Foo; foo ;Bar" on ';' and trimming gives keys "foo" and "bar" shown as "Foo"
		/// and "Bar": the first spelling of a key wins and blank pieces are dropped.
		/// </summary>
		private void FillKeywords(DocumentData documentData)
		{
			this.keywordsAll = new Hashtable();
			this.keywordsAllOriginal = new Hashtable();
			this.keywordsCurrent = new Hashtable();
			this.keywordsSortOrder = new ArrayList();
			this.keywordsSelected = new ArrayList();

			string[] keywordsCurrentSplit = this.keywords.Split(';');
			foreach (string keyword in keywordsCurrentSplit)
			{
				if (keyword.Trim().Length > 0 && !keywordsCurrent.Contains(keyword.Trim().ToLower()))
				{
					keywordsCurrent.Add(keyword.Trim().ToLower(), keyword.Trim());
					this.keywordsSortOrder.Add(keyword.Trim().ToLower());
				}
			}

			// With no document data the pool stays empty and only the assigned list is usable.
			if (documentData != null)
			{
				try
				{
					foreach (string keywordAll in new Document().GetDocumentKeywordsComplete(documentData.DocumentId))
					{
						if (keywordAll.Trim().Length > 0 && !keywordsAll.ContainsKey(keywordAll.Trim().ToLower()))
						{
							keywordsAll.Add(keywordAll.Trim().ToLower(), keywordAll.Trim());
							keywordsAllOriginal.Add(keywordAll.Trim().ToLower(), keywordAll.Trim());
						}
					}
				}
				catch (Exception ex)
				{
					// A failed lookup is logged and shown, but the dialog still opens with
					// whatever pool entries were read before the failure.
					PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					Core.Util.ExceptionUtil.Instance.ShowException(ex);
				}
			}
		}


		private void BuildKeywordList()
		{

			this.listViewAll.Items.Clear();
			foreach(string keyword in this.keywordsAll.Values)
			{
				this.listViewAll.Items.Add(new ListViewItem(keyword));
			}
			
			// The pool list is re-sorted by its item sorter on every rebuild, while the assigned
			// list below keeps the user-defined order.
			this.listViewAll.ListViewItemSorter = new ListViewItemSorter(this.listViewAll);
			this.listViewAll.Sort();

			this.listViewCurrent.Items.Clear();

			foreach(string sortOrder in this.keywordsSortOrder)
			{
				this.listViewCurrent.Items.Add(new ListViewItem((string)this.keywordsCurrent[sortOrder]));	

				// Only keys recorded by the move buttons are reselected; all other selections are
				// lost when the items are recreated.
				if(this.keywordsSelected.Contains(sortOrder))
				{
					this.listViewCurrent.Items[this.listViewCurrent.Items.Count-1].Selected = true;
				}
			}

			// Focus returns to the assigned list unless the user is typing, so several new
			// keywords can be entered in a row.
			if (!this.textBoxAdd.Focused)
			{
				this.listViewCurrent.Select();
			}
			this.HandleListButtons();
		}

		/// <summary>
		/// Add needs a pool selection; Sort needs at least two assigned items; Remove needs any
		/// assigned selection; moving needs exactly one selected item among at least two.
		/// </summary>
		private void HandleListButtons()
		{
			if (this.listViewAll.Items.Count == 0) this.buttonAdd.Enabled = false;
			else if (this.listViewAll.SelectedItems.Count == 0) this.buttonAdd.Enabled = false;
			else this.buttonAdd.Enabled = true;

			if (this.listViewCurrent.Items.Count == 0)
			{
				this.buttonRemove.Enabled = false;
				this.buttonMoveUp.Enabled = false;
				this.buttonMoveDown.Enabled = false;
				this.buttonSort.Enabled = false;
			}
			else
			{
				this.buttonSort.Enabled = (this.listViewCurrent.Items.Count > 1);

				if (this.listViewCurrent.SelectedItems.Count == 0)
				{
					this.buttonRemove.Enabled = false;
					this.buttonMoveUp.Enabled = false;
					this.buttonMoveDown.Enabled = false;
				}
				else
				{
					this.buttonRemove.Enabled = true;
					this.buttonMoveUp.Enabled = (this.listViewCurrent.Items.Count > 1 && this.listViewCurrent.SelectedItems.Count == 1);
					this.buttonMoveDown.Enabled = (this.listViewCurrent.Items.Count > 1 && this.listViewCurrent.SelectedItems.Count == 1);
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeywordForm));
			this.textBoxAdd = new System.Windows.Forms.TextBox();
			this.groupBoxAll = new System.Windows.Forms.GroupBox();
			this.labelKeywordsAllRevisions = new System.Windows.Forms.Label();
			this.listViewAll = new System.Windows.Forms.ListView();
			this.buttonAddNew = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonAdd = new System.Windows.Forms.Button();
			this.listViewCurrent = new System.Windows.Forms.ListView();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonSort = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonHelp = new System.Windows.Forms.Button();
			this.groupBoxAll.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxAdd
			// 
			this.textBoxAdd.AccessibleDescription = null;
			this.textBoxAdd.AccessibleName = null;
			resources.ApplyResources(this.textBoxAdd, "textBoxAdd");
			this.textBoxAdd.BackgroundImage = null;
			this.textBoxAdd.Font = null;
			this.textBoxAdd.Name = "textBoxAdd";
			this.toolTip.SetToolTip(this.textBoxAdd, resources.GetString("textBoxAdd.ToolTip"));
			this.textBoxAdd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxAdd_KeyDown);
			// 
			// groupBoxAll
			// 
			this.groupBoxAll.AccessibleDescription = null;
			this.groupBoxAll.AccessibleName = null;
			resources.ApplyResources(this.groupBoxAll, "groupBoxAll");
			this.groupBoxAll.BackgroundImage = null;
			this.groupBoxAll.Controls.Add(this.labelKeywordsAllRevisions);
			this.groupBoxAll.Controls.Add(this.listViewAll);
			this.groupBoxAll.Controls.Add(this.buttonAddNew);
			this.groupBoxAll.Controls.Add(this.textBoxAdd);
			this.groupBoxAll.Controls.Add(this.buttonRemove);
			this.groupBoxAll.Controls.Add(this.buttonAdd);
			this.groupBoxAll.Controls.Add(this.listViewCurrent);
			this.groupBoxAll.Controls.Add(this.buttonMoveUp);
			this.groupBoxAll.Controls.Add(this.buttonMoveDown);
			this.groupBoxAll.Controls.Add(this.buttonSort);
			this.groupBoxAll.Font = null;
			this.groupBoxAll.Name = "groupBoxAll";
			this.groupBoxAll.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxAll, resources.GetString("groupBoxAll.ToolTip"));
			// 
			// labelKeywordsAllRevisions
			// 
			this.labelKeywordsAllRevisions.AccessibleDescription = null;
			this.labelKeywordsAllRevisions.AccessibleName = null;
			resources.ApplyResources(this.labelKeywordsAllRevisions, "labelKeywordsAllRevisions");
			this.labelKeywordsAllRevisions.Font = null;
			this.labelKeywordsAllRevisions.Name = "labelKeywordsAllRevisions";
			this.toolTip.SetToolTip(this.labelKeywordsAllRevisions, resources.GetString("labelKeywordsAllRevisions.ToolTip"));
			// 
			// listViewAll
			// 
			this.listViewAll.AccessibleDescription = null;
			this.listViewAll.AccessibleName = null;
			resources.ApplyResources(this.listViewAll, "listViewAll");
			this.listViewAll.BackgroundImage = null;
			this.listViewAll.Font = null;
			this.listViewAll.FullRowSelect = true;
			this.listViewAll.Name = "listViewAll";
			this.toolTip.SetToolTip(this.listViewAll, resources.GetString("listViewAll.ToolTip"));
			this.listViewAll.UseCompatibleStateImageBehavior = false;
			this.listViewAll.View = System.Windows.Forms.View.List;
			this.listViewAll.SelectedIndexChanged += new System.EventHandler(this.listViewAll_SelectedIndexChanged);
			// 
			// buttonAddNew
			// 
			this.buttonAddNew.AccessibleDescription = null;
			this.buttonAddNew.AccessibleName = null;
			resources.ApplyResources(this.buttonAddNew, "buttonAddNew");
			this.buttonAddNew.BackgroundImage = null;
			this.buttonAddNew.Font = null;
			this.buttonAddNew.Name = "buttonAddNew";
			this.toolTip.SetToolTip(this.buttonAddNew, resources.GetString("buttonAddNew.ToolTip"));
			this.buttonAddNew.Click += new System.EventHandler(this.buttonAddNew_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.AccessibleDescription = null;
			this.buttonRemove.AccessibleName = null;
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.BackgroundImage = null;
			this.buttonRemove.Font = null;
			this.buttonRemove.ImageList = this.buttonImageList;
			this.buttonRemove.Name = "buttonRemove";
			this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonImageList
			// 
			this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
			this.buttonImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.buttonImageList.Images.SetKeyName(0, "");
			this.buttonImageList.Images.SetKeyName(1, "");
			this.buttonImageList.Images.SetKeyName(2, "");
			this.buttonImageList.Images.SetKeyName(3, "");
			this.buttonImageList.Images.SetKeyName(4, "");
			this.buttonImageList.Images.SetKeyName(5, "");
			this.buttonImageList.Images.SetKeyName(6, "");
			this.buttonImageList.Images.SetKeyName(7, "");
			this.buttonImageList.Images.SetKeyName(8, "");
			// 
			// buttonAdd
			// 
			this.buttonAdd.AccessibleDescription = null;
			this.buttonAdd.AccessibleName = null;
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.BackgroundImage = null;
			this.buttonAdd.Font = null;
			this.buttonAdd.ImageList = this.buttonImageList;
			this.buttonAdd.Name = "buttonAdd";
			this.toolTip.SetToolTip(this.buttonAdd, resources.GetString("buttonAdd.ToolTip"));
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// listViewCurrent
			// 
			this.listViewCurrent.AccessibleDescription = null;
			this.listViewCurrent.AccessibleName = null;
			resources.ApplyResources(this.listViewCurrent, "listViewCurrent");
			this.listViewCurrent.BackgroundImage = null;
			this.listViewCurrent.Font = null;
			this.listViewCurrent.FullRowSelect = true;
			this.listViewCurrent.Name = "listViewCurrent";
			this.toolTip.SetToolTip(this.listViewCurrent, resources.GetString("listViewCurrent.ToolTip"));
			this.listViewCurrent.UseCompatibleStateImageBehavior = false;
			this.listViewCurrent.View = System.Windows.Forms.View.List;
			this.listViewCurrent.SelectedIndexChanged += new System.EventHandler(this.listViewCurrent_SelectedIndexChanged);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.AccessibleDescription = null;
			this.buttonMoveUp.AccessibleName = null;
			resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
			this.buttonMoveUp.BackgroundImage = null;
			this.buttonMoveUp.Font = null;
			this.buttonMoveUp.ImageList = this.buttonImageList;
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.toolTip.SetToolTip(this.buttonMoveUp, resources.GetString("buttonMoveUp.ToolTip"));
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.AccessibleDescription = null;
			this.buttonMoveDown.AccessibleName = null;
			resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
			this.buttonMoveDown.BackgroundImage = null;
			this.buttonMoveDown.Font = null;
			this.buttonMoveDown.ImageList = this.buttonImageList;
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.toolTip.SetToolTip(this.buttonMoveDown, resources.GetString("buttonMoveDown.ToolTip"));
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// buttonSort
			// 
			this.buttonSort.AccessibleDescription = null;
			this.buttonSort.AccessibleName = null;
			resources.ApplyResources(this.buttonSort, "buttonSort");
			this.buttonSort.BackgroundImage = null;
			this.buttonSort.Font = null;
			this.buttonSort.ImageList = this.buttonImageList;
			this.buttonSort.Name = "buttonSort";
			this.toolTip.SetToolTip(this.buttonSort, resources.GetString("buttonSort.ToolTip"));
			this.buttonSort.Click += new System.EventHandler(this.buttonSort_Click);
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
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.AccessibleDescription = null;
			this.buttonOk.AccessibleName = null;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.BackgroundImage = null;
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Font = null;
			this.buttonOk.Name = "buttonOk";
			this.toolTip.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.AccessibleDescription = null;
			this.buttonHelp.AccessibleName = null;
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.BackgroundImage = null;
			this.buttonHelp.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonHelp.Font = null;
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// KeywordForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.groupBoxAll);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "KeywordForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.groupBoxAll.ResumeLayout(false);
			this.groupBoxAll.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Events
		private void textBoxAdd_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter in the text box takes the same path as the add-new button.
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
			{
				this.buttonAddNew_Click(sender, e);
			}
		}


		private void buttonAddNew_Click(object sender, System.EventArgs e)
		{
			string keyword = this.textBoxAdd.Text.Trim();
			if(keyword.Length == 0) return;

			// A keyword already assigned in any letter case is not added again, but the box is
			// still cleared.
			if(!this.keywordsCurrent.ContainsKey(keyword.ToLower()))
			{
				this.keywordsCurrent.Add(keyword.ToLower(), keyword);				
				this.keywordsSortOrder.Add(keyword.ToLower());
			}

			this.textBoxAdd.Text = "";
			this.BuildKeywordList();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Items are joined with "; ", so "Foo" and "Bar" become "Foo; Bar", and an empty list
		/// gives an empty string.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			string keyword = "";
			string seperator = "";
			foreach(ListViewItem item in this.listViewCurrent.Items)
			{
				keyword += seperator + item.Text;
				seperator = "; ";
			}
			
			this.keywords = keyword;
			this.DialogResult = DialogResult.OK;			
			this.Close();
		}

		/// <summary>
		/// Pool keywords are appended after the current ones in selection order, keeping the pool's
		/// spelling; ones already assigned are skipped.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			string keyword;
			foreach(ListViewItem item in this.listViewAll.SelectedItems)
			{
				keyword = item.Text;
				if(!this.keywordsCurrent.ContainsKey(keyword.ToLower()))
				{
					this.keywordsCurrent.Add(keyword.ToLower(), keyword);
					this.keywordsSortOrder.Add(keyword.ToLower());
				}
			}
			this.BuildKeywordList();
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			string keyword;
			// Removal uses the lower-cased item text, which matches the keys in both collections.
			foreach(ListViewItem item in this.listViewCurrent.SelectedItems)
			{
				keyword = item.Text;
				this.keywordsCurrent.Remove(keyword.ToLower());
				this.keywordsSortOrder.Remove(keyword.ToLower());				
			}

			this.BuildKeywordList();
		}

		private void listViewAll_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.HandleListButtons();	
		}

		private void listViewCurrent_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clearing here stops an earlier moved keyword from being reselected after later
			// edits.
			if (this.listViewCurrent.SelectedItems.Count == 0)
			{
				this.keywordsSelected.Clear();
			}
			this.HandleListButtons();
		}

		private void buttonSort_Click(object sender, System.EventArgs e)
		{
			// The keys are lower-cased, so the order ignores case; the first click sorts ascending
			// and the next descending.
			this.keywordsSortOrder.Sort(new ArrayListComparer(this.sortOrderKeywords));
			this.BuildKeywordList();

			if(sortOrderKeywords == SortOrder.Ascending)
			{
				sortOrderKeywords = SortOrder.Descending;
			}
			else
			{
				sortOrderKeywords = SortOrder.Ascending;
			}
		}

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			// The position logic below handles one keyword at a time, matching the button's enable
			// rule.
			if (this.listViewCurrent.SelectedItems.Count != 1)
			{
				return;
			}
			string keyword;
			Hashtable positions = new Hashtable();
			this.keywordsSelected.Clear();
			foreach(ListViewItem item in this.listViewCurrent.SelectedItems)
			{
				keyword = item.Text.ToLower();
				this.keywordsSelected.Add(keyword);
				// A keyword already at index 0 gets no entry, so nothing is removed or reinserted
				// and it stays first.
				if (this.keywordsSortOrder.IndexOf(keyword) > 0)
				{
					positions.Add(keyword, this.keywordsSortOrder.IndexOf(keyword));
				}
			}

			foreach(string keywordRemove in positions.Keys)
			{
				this.keywordsSortOrder.Remove(keywordRemove);
			}

			// For [a, b, c] with c selected: c is at 2, removal gives [a, b], inserting at 1 gives
			// [a, c, b].
			foreach(string keywordInsert in positions.Keys)
			{
				try
				{
					if ((int)positions[keywordInsert]-1 >= 0)
					{
						this.keywordsSortOrder.Insert((int)positions[keywordInsert]-1, keywordInsert);
					}
					else
					{
						this.keywordsSortOrder.Insert(0, keywordInsert);
					}
				}
				catch (Exception ex)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					this.keywordsSortOrder.Insert(0, keywordInsert);
				}
			}

			this.BuildKeywordList();
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			if (this.listViewCurrent.SelectedItems.Count != 1)
			{
				return;
			}
			string keyword;
			Hashtable positions = new Hashtable();
			
			this.keywordsSelected.Clear();
			foreach(ListViewItem item in this.listViewCurrent.SelectedItems)
			{
				keyword = item.Text.ToLower();
				this.keywordsSelected.Add(keyword);
				// A keyword already last gets no entry and stays where it is.
				if (this.keywordsSortOrder.IndexOf(keyword) < this.keywordsSortOrder.Count-1)
				{
					positions.Add(keyword, this.keywordsSortOrder.IndexOf(keyword));
				}
			}

			foreach(string keywordRemove in positions.Keys)
			{
				this.keywordsSortOrder.Remove(keywordRemove);
			}

			foreach(string keywordInsert in positions.Keys)
			{
				try
				{
				
					// Count is taken after removal. For [a, b, c], moving a (index 0) gives [b, c]
					// then an insert at 1, so [b, a, c]; moving b (index 1) gives [a, c], and 2 is
					// not below 2, so it is appended as [a, c, b].
					if ((int)positions[keywordInsert]+1 < this.keywordsSortOrder.Count)
					{
						this.keywordsSortOrder.Insert((int)positions[keywordInsert]+1, keywordInsert);
					}
					else
					{
						this.keywordsSortOrder.Insert(this.keywordsSortOrder.Count, keywordInsert);
					}
				}
				catch (Exception ex)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					this.keywordsSortOrder.Insert(this.keywordsSortOrder.Count, keywordInsert);
				}
			}

			this.BuildKeywordList();
		}

		/// <summary>
		/// Orders the string keys of keywordsSortOrder with String.Compare, swapping the arguments
		/// to reverse the order for Descending.
		/// </summary>
		private class ArrayListComparer : System.Collections.IComparer
		{
			private SortOrder sortOrder;
			public ArrayListComparer()
			{
				this.sortOrder = SortOrder.Ascending;
			}

			public ArrayListComparer(SortOrder sortOrder)
			{
				this.sortOrder = sortOrder;
			}

			public int Compare(Object x, Object y)
			{
				if(this.sortOrder == SortOrder.Descending)
				{
					return String.Compare((string)y, (string)x);
				}
				return String.Compare((string)x, (string)y);
			}
		}

		#endregion

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(24100);
		}


	}
}
