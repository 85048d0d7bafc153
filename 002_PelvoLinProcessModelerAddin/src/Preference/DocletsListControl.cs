/*
 * Provides a WinForms user control that edits a table of doclet file paths, indexed by
 * documentation pattern and element type, and shows one pattern at a time. InitControl fills the
 * pattern combo box, the list columns and the context menu and attaches the combo handler, so it
 * must run before the control is used. Choosing a pattern reloads the list from the DocletFiles
 * array; index 0 of both dimensions is never used. Add and remove edit that array in place, the
 * add path also copies the chosen doclet next to the process documentation file, and both refresh
 * through UpdateListView, which raises OnListViewUpdated. Button and menu states are recomputed
 * after each change, based on whether the process documentation file can be opened for writing,
 * and selection changes are reported through OnSelectedDocletChanged with the previously accepted
 * item, which a listener can restore with SetBackToItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using PelvoLin.ProcessModeler.Addin.Documentation;
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
  /// <summary>
  /// The control used to select/add/remove doclet files for a process documentation file.
  /// </summary>
  public class DocletsListControl : UserControl, ILocalizableForm
  {
    /// <summary>
    /// Doclet paths indexed as [pattern index, element type index]; both indices are used from 1
    /// upward, and a null or empty cell means no mapping. Add and remove write into whatever array
    /// was assigned through DocletFiles, so the assigner sees the changes.
    /// </summary>
    private string[,] docletFiles;
    /// <summary>
    /// May be relative; Preferences.GetFilePath resolves it when writability is checked and when a
    /// doclet is added.
    /// </summary>
    private string processDocPath = string.Empty;
    /// <summary>
    /// Set to true by every add or remove; the control never resets it, only the property setter
    /// can.
    /// </summary>
    private bool processDocFileMayHaveChanged;

    /// <summary>
    /// Supplies the row icons; the index per element type comes from GetImageIndexByIndex.
    /// </summary>
    private readonly BPMNElementImageList elementImageList = new BPMNElementImageList();

    // the context menu 
    private ContextMenu contextMenu;
    private MenuItem menuItemOpen;
    private MenuItem menuItemAdd;
    private MenuItem menuItemRemove;

    // to define, when the mousecursor passes an item, if it is a new item to
    // show/hide the tooltip
    private ListViewItem lastItem;

    /// <summary>
    /// itemBeforeChange is the previously accepted item when the selection moved to a different
    /// item, and null on the first selection or when the accepted item is reported again.
    /// </summary>
    public delegate void SelectedDocletChanged(string processDoc, string path, ListViewItem itemBeforeChange);
    public event SelectedDocletChanged OnSelectedDocletChanged;
    /// <summary>
    /// Raises the event only when there are subscribers.
    /// </summary>
    protected void OnDocletChanged(string processDoc, string path, ListViewItem itemBeforeChange)
    {
      if (OnSelectedDocletChanged != null)
      {
        OnSelectedDocletChanged(processDoc, path, itemBeforeChange);
      }
    }

    /// <summary>
    /// Assigning a new array does not refresh the list; it is read on the next pattern change or
    /// UpdateDocletDefs call.
    /// </summary>
    public string[,] DocletFiles
    {
      get { return docletFiles; }
      set { docletFiles = value; }
    }

    public delegate void ListViewUpdated();
    public event ListViewUpdated OnListViewUpdated;
    /// <summary>
    /// Raised after each add or remove, once the list has been rebuilt.
    /// </summary>
    protected void OnListViewUpdate()
    {
      if (OnListViewUpdated != null)
      {
        OnListViewUpdated();
      }
    }

    /// <summary>
    /// InitializeComponent must run before localization so the child controls exist; the combo
    /// handler is created here but attached only in InitControl, so combo changes before that do
    /// not reload the list.
    /// </summary>
    public DocletsListControl()
    {
      InitializeComponent();

      FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

      comboBoxEventHandler = new EventHandler(comboBoxPattern_SelectedIndexChanged);
    }

    ///<summary>
    /// Initiates the control with the given doc patterns.
    ///</summary>
    ///<param name="patternsToUse"></param>
    public void InitControl(DocumentPattern[] patternsToUse)
    {
      // Replaces the entries set in InitializeComponent; the blank entry at index 0 is treated
      // everywhere as "no pattern".
      comboBoxPattern.Items.Clear();
      comboBoxPattern.Items.Add("");

      listViewDocDefs.Items.Clear();
      // The columns are added below on each call.
      listViewDocDefs.Columns.Clear();

      // A null array offers all four patterns; otherwise each is offered only if a DocumentPattern
      // has exactly the same localized name.
      if (patternsToUse == null ||
          HasPattern(patternsToUse, CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.generic")))
      {
        comboBoxPattern.Items.Add(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.generic"));
      }

      if (patternsToUse == null ||
          HasPattern(patternsToUse, CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.activity")))
      {
        comboBoxPattern.Items.Add(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.activity"));
      }

      if (patternsToUse == null ||
          HasPattern(patternsToUse, CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool")))
      {
        comboBoxPattern.Items.Add(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool"));
      }

      if (patternsToUse == null ||
          HasPattern(patternsToUse, CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.lane")))
      {
        comboBoxPattern.Items.Add(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.lane"));
      }

      // Column 0 shows the element type, column 1 the doclet path, which handlers read back
      // through SubItems[1].
      listViewDocDefs.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.preferences.form.docletdefs.elementtype"), 150, HorizontalAlignment.Left);
      listViewDocDefs.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.preferences.form.docletdefs.doclet"), 360, HorizontalAlignment.Left);

      contextMenu = new ContextMenu();

      menuItemOpen = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.contextmenu.open"));
      menuItemOpen.Click += menuItemOpen_Click;
      contextMenu.MenuItems.Add(menuItemOpen);
      
      menuItemAdd = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.contextmenu.add"));
      menuItemAdd.Click += menuItemAdd_Click;
      contextMenu.MenuItems.Add(menuItemAdd);
      
      menuItemRemove = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.contextmenu.remove"));
      menuItemRemove.Click += menuItemRemove_Click;
      contextMenu.MenuItems.Add(menuItemRemove);
      
      listViewDocDefs.ContextMenu = contextMenu;

      // The menu items must exist before this call, because UpdateAddRemoveOpen sets their Enabled
      // state.
      UpdateAddRemoveOpen();

      // unsubscribed temporarily in SetBackToItem
      comboBoxPattern.SelectedIndexChanged += comboBoxEventHandler;
    }

    public bool ExpandVaribles
    {
      get { return checkBoxExpandAttrValues.Checked; }
      set { checkBoxExpandAttrValues.Checked = value; }
    }

    public bool ProcessDocFileMayHaveChanged
    {
      get { return processDocFileMayHaveChanged; }
      set { processDocFileMayHaveChanged = value; }
    }

    public bool AddButtonEnabled
    {
      get { return buttonAddDocDef.Enabled; }
      set { buttonAddDocDef.Enabled = value; }
    }

    public bool RemoveButtonEnabled
    {
      get { return buttonRemoveDocDef.Enabled; }
      set { buttonRemoveDocDef.Enabled = value; }
    }

    public bool PreviewButtonEnabled
    {
      get { return buttonPreviewDocDefs.Enabled; }
      set { buttonPreviewDocDefs.Enabled = value; }
    }

    public string ResourceManagerBaseName
    {
      get { return "PelvoLin.ProcessModeler.Addin.Preference.Resources.DocletsListControl"; }
    }

    public IContainer Components
    {
      get { return components; }
    }

    /// <summary>
    /// Does not recompute the button states; UpdateAddRemoveOpen has to be called afterwards for
    /// the new file to be checked.
    /// </summary>
    public void SetProcessDocPath(string fullPath)
    {
      processDocPath = fullPath;
    }

    /// <summary>
    /// Opens a doclet definitions preview.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonPreviewDocDefs_Click(object sender, EventArgs e)
    {
      // The Preview button is enabled only when a non-blank pattern is chosen; the whole array is
      // passed together with the pattern row to preview.
      var patIndex = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetPatternIndexByDisplayPatternName(comboBoxPattern.SelectedItem.ToString());
      if (patIndex > 0)
      {
        VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.PreviewDocumentation(
            VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.DocumentBase,
            docletFiles, patIndex);
      }
    }

    /// <summary>
    /// Lets open the docdef file when doubleclicking it.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listViewDocDefs_DoubleClick(object sender, EventArgs e)
    {
      menuItemOpen_Click(sender, e);
    }

    private void menuItemOpen_Click(object sender, EventArgs e)
    {
      if (listViewDocDefs.SelectedItems.Count == 1)
      {
        Process process = new Process();
        // A relative entry is taken against the process documentation directory, e.g.
        // "C:\docs\proc.xml" with "D\a.xml" gives "C:\docs\D\a.xml".
        string fileName = listViewDocDefs.SelectedItems[0].SubItems[1].Text;
        if (!Path.IsPathRooted(fileName))
        {
          fileName = Path.GetDirectoryName(processDocPath) + "\\" + fileName;
        }
        // If the result is still not rooted, Preferences.GetFilePath gets a chance to resolve it.
        if (!Path.IsPathRooted(fileName))
        {
          fileName = Preferences.Instance.GetFilePath(fileName);
        }
        // A missing file is ignored without any message.
        if (!File.Exists(fileName))
        {
          return;
        }
        process.StartInfo.FileName = fileName;
        try
        {
          // A failure to start the file is only logged.
          process.Start();
        }
        catch (Exception ex)
        {
          PMLogger.Instance.Log(ex);
        }
      }
    }

    /// <summary>
    /// Lets delete a mapping if the user pressed <DELETE> and the remove button is enabled.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listViewDocDefs_KeyDown(object sender, KeyEventArgs e)
    {
      if ((e.KeyCode == Keys.Delete) &&
          (RemoveButtonEnabled))
      {
        buttonRemoveDocDef_Click();
      }
    }

    /// <summary>
    /// Used by the Delete key and the context menu; it performs the same steps as
    /// buttonRemoveDocDef_Click_1, the button's handler.
    /// </summary>
    private void buttonRemoveDocDef_Click()
    {
      if (listViewDocDefs.SelectedItems.Count == 1)
      {
        // Tag holds the element type index set in UpdateDocletDefs.
        int elementTypeIndex = (int)listViewDocDefs.SelectedItems[0].Tag;
        int patIndex = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetPatternIndexByDisplayPatternName(comboBoxPattern.SelectedItem.ToString());
        if (patIndex > 0 && elementTypeIndex > 0)
        {
          // Clearing the cell is enough; UpdateListView rebuilds the list, and empty cells produce
          // no row.
          docletFiles[patIndex, elementTypeIndex] = null;
          UpdateListView();
        }
      }
      UpdateAddRemoveOpen();
    }

    /// <summary>
    /// Baseline for detecting a selection change; set on the first selection, and afterwards only
    /// by UpdateLastSelectedItem.
    /// </summary>
    private ListViewItem lastSelectedItem;
    /// <summary>
    /// Kept as one delegate instance so that SetBackToItem can remove and re-add exactly this
    /// handler.
    /// </summary>
    private readonly EventHandler comboBoxEventHandler;

    /// <summary>
    /// Updates the editing possibilities of the parent form.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listViewDocDefs_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateAddRemoveOpen();
      // A deselection leaves the count at 0, so it only updates the buttons.
      if (listViewDocDefs.SelectedItems.Count > 0)
      {
        if (lastSelectedItem == null)
        {
          lastSelectedItem = listViewDocDefs.SelectedItems[0];
        }

        ListViewItem item = listViewDocDefs.SelectedItems[0];
        // E.g. with A accepted and the user clicking B, the event carries B's path and A; the
        // listener then calls UpdateLastSelectedItem to accept B, or SetBackToItem(A) to revert.
        if (lastSelectedItem != listViewDocDefs.SelectedItems[0])
        {
          OnDocletChanged(processDocPath, item.SubItems[1].Text, lastSelectedItem);
        }
        else
        {
          OnDocletChanged(processDocPath, item.SubItems[1].Text, null);
        }
      }
    }

    private void buttonRemoveDocDef_Click_1(object sender, EventArgs e)
    {
      if (listViewDocDefs.SelectedItems.Count == 1)
      {
        int elementTypeIndex = (int)listViewDocDefs.SelectedItems[0].Tag;
        int patIndex = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetPatternIndexByDisplayPatternName(comboBoxPattern.SelectedItem.ToString());
        if (patIndex > 0 && elementTypeIndex > 0)
        {
          docletFiles[patIndex, elementTypeIndex] = null;
          UpdateListView();
        }
      }
      UpdateAddRemoveOpen();
    }

    private void menuItemAdd_Click(object sender, EventArgs e)
    {
      // The Add menu item is enabled whenever the file is writable, so this check additionally
      // requires a chosen pattern.
      if (AddButtonEnabled)
      {
        buttonAddDocDef_Click(null, null);
      }
    }

    private void menuItemRemove_Click(object sender, EventArgs e)
    {
      if (RemoveButtonEnabled)
      {
        buttonRemoveDocDef_Click();
      }
    }

    private void UpdateListView()
    {
      // Order matters: flag the change, reload the current pattern's rows through the combo
      // handler, and only then notify listeners, so that they see the rebuilt list.
      processDocFileMayHaveChanged = true;
      comboBoxPattern_SelectedIndexChanged(null, null);
      OnListViewUpdate();
    }

    /// <summary>
    /// Update add/remove/open buttons and menu items.
    /// Add and remove is only enabled if the current process doc definition
    /// file can be written.
    /// </summary>
    public void UpdateAddRemoveOpen()
    {
      bool check = false;
      FileInfo fi = null;
      // If the path is empty or cannot be resolved, no probe runs and add/remove stay disabled.
      if (!String.IsNullOrEmpty(processDocPath) && Preferences.Instance.GetFilePath(processDocPath) != null)
      {
        fi = new FileInfo(Preferences.Instance.GetFilePath(processDocPath));
      }
     
      try
      {
        if (fi != null)
        {
          // FileInfo.OpenWrite uses FileMode.OpenOrCreate, so the probe also succeeds, and leaves
          // an empty file, when the file is missing but can be created.
          fi.OpenWrite().Close();
          check = true;
        }
      }
      catch
      {
      }

      // Any exception from the probe lands here and disables add and remove.
      if (!check)
      {
        AddButtonEnabled = false;
        RemoveButtonEnabled = false;
        menuItemRemove.Enabled = false;
        menuItemAdd.Enabled = false;
      }
      else
      {
        RemoveButtonEnabled = (listViewDocDefs.SelectedIndices.Count == 1);
        AddButtonEnabled = (comboBoxPattern.SelectedIndex > 0);
        menuItemRemove.Enabled = (listViewDocDefs.SelectedIndices.Count == 1);
        menuItemAdd.Enabled = true;
      }

      // Open and Preview do not depend on whether the file is writable.
      menuItemOpen.Enabled = (listViewDocDefs.SelectedIndices.Count == 1);
      PreviewButtonEnabled = (comboBoxPattern.SelectedIndex > 0);
    }

    /// <summary>
    /// The "add" button handler. Adds an doc definition file mapping to the current
    /// doc pattern.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonAddDocDef_Click(object sender, EventArgs e)
    {
      // The dialog is preselected with the element type of the selected row, if there is one.
      var form = new AddDocumentationDefinition(VisibleVisioDocument.ActiveDocumentInstance, processDocPath);

      if (listViewDocDefs.SelectedItems.Count == 1)
      {
        form.ElementTypeIndex = (int) listViewDocDefs.SelectedItems[0].Tag;
      }
      
      if (form.ShowDialog() == DialogResult.OK)
      {
        var patIndex = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetPatternIndexByDisplayPatternName(comboBoxPattern.SelectedItem.ToString());

        // A blank pattern or an unset element type (0) stores nothing.
        if (patIndex > 0 && form.ElementTypeIndex > 0)
        {
          // E.g. a process doc at "C:\docs\proc.xml" with DocletsDir "D" and a chosen
          // "E:\x\act.xml" copies to "C:\docs\D\act.xml".
          string processDocDir = Path.GetDirectoryName(Preferences.Instance.GetFilePath(processDocPath));
          string docletDir = processDocDir + "\\" + VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.DocletsDir;

          if (!Directory.Exists(docletDir))
          {
            Directory.CreateDirectory(docletDir);
          }

          string path = form.DocletFileName;

          string newName = docletDir + "\\" + Path.GetFileName(form.DocletFileName);

          try
          {
            if (File.Exists(newName))
            {
              OverwriteDocletForm dialog = new OverwriteDocletForm(
                Path.GetFileName(form.DocletFileName), false);

              // Because of short-circuit evaluation, the overwrite dialog is shown only when
              // source and target differ; if the user declines, the existing file is kept, but the
              // mapping is still stored below.
              if (path != newName && dialog.ShowDialog() == DialogResult.OK)
              {
                File.Copy(path, newName, true);
              }
            }
            else if (path != newName)
            {    
              File.Copy(path, newName);
            }
          }
          catch (Exception ex)  // <- dont stop here
          {
            // Copy failures are only logged, and the mapping is stored anyway, pointing into the
            // doclet directory.
            PMLogger.Instance.ErrorLog(GetType(), ex.Message);
            PMLogger.Instance.DebugLog(ex);
          }
          // Stored relative to the process doc directory, replacing any earlier mapping for this
          // element type.
          docletFiles[patIndex, form.ElementTypeIndex] = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.DocletsDir + "\\" + Path.GetFileName(form.DocletFileName);
          UpdateListView();
        }
      }
      UpdateAddRemoveOpen();
    }

    /// <summary>
    /// Returns true, when the given list contains an entry with the given pattern
    /// name.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="patternName"></param>
    /// <returns></returns>
    private static bool HasPattern(IEnumerable<DocumentPattern> list, string patternName)
    {
      foreach (var item in list)
      {
        // Exact, case-sensitive comparison against the localized name.
        if (item.Name.Equals(patternName))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Lets show the path to the doclet by displaying the full
    /// path with the tooltip.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listViewDocDefs_MouseMove(object sender, MouseEventArgs e)
    {
      ListViewItem item = listViewDocDefs.GetItemAt(e.X, e.Y);

      if (item != null)
      {
        string path = item.SubItems[1].Text;
        // The tooltip is set only when the hovered item changes, not on every mouse move.
        if ((lastItem != item))
        {
          toolTip.SetToolTip(listViewDocDefs, path);
          lastItem = item;
        }
      }
      else
      {
        // Clears the tooltip off items; lastItem keeps the last hovered item.
        toolTip.SetToolTip(listViewDocDefs, "");
      }
    }

    /// <summary>
    /// Updates the items with the annotation files.
    /// </summary>
    /// <param name="patternIndex"></param>
    public void UpdateDocletDefs(int patternIndex)
    {
      listViewDocDefs.SmallImageList = elementImageList.ImageList;

      listViewDocDefs.Items.Clear();

      // Returns before UpdateAddRemoveOpen, so the button states are left as they were.
      if (docletFiles == null)
      {
        return;
      }

      // Walks the second dimension from 1; patternIndex must be below GetLength(0).
      for (int i = 1; i < docletFiles.GetLength(1); i++)
      {
        string path = docletFiles[patternIndex, i];

        if (path != null && !path.Equals(""))
        {
          string elementType = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetElementTypeDisplayNameByIndex(i);
          // Element types without a display name get no row, even if a path is mapped.
          if (elementType != null)
          {
            var item = new ListViewItem(elementType, VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetImageIndexByIndex(i, elementImageList));
            // The column index in Tag is what the remove and add handlers read back.
            item.Tag = i;
            item.SubItems.Add(path);

            listViewDocDefs.Items.Add(item);
          }
        }
      }
      UpdateAddRemoveOpen();
    }

    public int ComboIndex
    {
      get { return comboBoxPattern.SelectedIndex; }
      // Setting this raises SelectedIndexChanged, which reloads the list once InitControl has
      // attached the handler.
      set { comboBoxPattern.SelectedIndex = value; }
    }

    /// <summary>
    /// Loads the given patter, when choosen by the user in the combo box.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void comboBoxPattern_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (VisibleVisioDocument.ActiveDocumentInstance != null) // can be null, e.g. by opening prefs dialog after shutting down Visio
      {
        var patIndex = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetPatternIndexByDisplayPatternName(comboBoxPattern.Items[ComboIndex].ToString());

        // The blank entry or an unknown name leaves the list as it is.
        if (patIndex > 0)
        {
          UpdateDocletDefs(patIndex);
        }
      }
    }

    /// <summary>
    /// Sets the given item back to the current view.
    /// </summary>
    /// <param name="item"></param>
    public void SetBackToItem(ListViewItem item)
    {
      // unsubscribe for not triggering this event
      comboBoxPattern.SelectedIndexChanged -= comboBoxEventHandler;

      // Matches by reference; if the list has been rebuilt since the item was captured, no row
      // matches and the selection stays unchanged. Only the combo handler is detached, so setting
      // Selected still raises the list's SelectedIndexChanged.
      foreach (ListViewItem listedItem in listViewDocDefs.Items)
      {
        if (listedItem == item)
        {
          listedItem.Selected = true;

        }
      }

      // subscribe
      comboBoxPattern.SelectedIndexChanged += comboBoxEventHandler;
    }

    public void UpdateLastSelectedItem()
    {
      // Lets a listener accept the current selection as the baseline for the next change report.
      if (listViewDocDefs.SelectedItems.Count > 0)
      {
        lastSelectedItem = listViewDocDefs.SelectedItems[0];
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region >> Vom Designer generierter Code

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    private System.Windows.Forms.CheckBox checkBoxExpandAttrValues;
    private System.Windows.Forms.Button buttonPreviewDocDefs;
    private System.Windows.Forms.Button buttonRemoveDocDef;
    private System.Windows.Forms.ListView listViewDocDefs;
    private System.Windows.Forms.Button buttonAddDocDef;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ComboBox comboBoxPattern;
    private System.Windows.Forms.ToolTip toolTip;

    /// <summary>
    /// MultiSelect is false, so at most one row is selected, which the Count == 1 checks rely on.
    /// The combo items added here are replaced by InitControl.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.checkBoxExpandAttrValues = new System.Windows.Forms.CheckBox();
      this.buttonPreviewDocDefs = new System.Windows.Forms.Button();
      this.buttonRemoveDocDef = new System.Windows.Forms.Button();
      this.listViewDocDefs = new System.Windows.Forms.ListView();
      this.buttonAddDocDef = new System.Windows.Forms.Button();
      this.label5 = new System.Windows.Forms.Label();
      this.comboBoxPattern = new System.Windows.Forms.ComboBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // checkBoxExpandAttrValues
      // 
      this.checkBoxExpandAttrValues.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.checkBoxExpandAttrValues.Location = new System.Drawing.Point(6, 161);
      this.checkBoxExpandAttrValues.Name = "checkBoxExpandAttrValues";
      this.checkBoxExpandAttrValues.Size = new System.Drawing.Size(286, 32);
      this.checkBoxExpandAttrValues.TabIndex = 48;
      this.checkBoxExpandAttrValues.Text = "expandattributevalues.text";
      // 
      // buttonPreviewDocDefs
      // 
      this.buttonPreviewDocDefs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonPreviewDocDefs.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonPreviewDocDefs.Location = new System.Drawing.Point(298, 165);
      this.buttonPreviewDocDefs.Name = "buttonPreviewDocDefs";
      this.buttonPreviewDocDefs.Size = new System.Drawing.Size(90, 28);
      this.buttonPreviewDocDefs.TabIndex = 45;
      this.buttonPreviewDocDefs.Text = "previewdocdefs.text";
      this.buttonPreviewDocDefs.Click += new System.EventHandler(this.buttonPreviewDocDefs_Click);
      // 
      // buttonRemoveDocDef
      // 
      this.buttonRemoveDocDef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonRemoveDocDef.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonRemoveDocDef.Location = new System.Drawing.Point(490, 165);
      this.buttonRemoveDocDef.Name = "buttonRemoveDocDef";
      this.buttonRemoveDocDef.Size = new System.Drawing.Size(90, 28);
      this.buttonRemoveDocDef.TabIndex = 47;
      this.buttonRemoveDocDef.Text = "removedocdef.text";
      this.buttonRemoveDocDef.Click += new System.EventHandler(this.buttonRemoveDocDef_Click_1);
      // 
      // listViewDocDefs
      // 
      this.listViewDocDefs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.listViewDocDefs.FullRowSelect = true;
      this.listViewDocDefs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listViewDocDefs.HideSelection = false;
      this.listViewDocDefs.Location = new System.Drawing.Point(6, 39);
      this.listViewDocDefs.MultiSelect = false;
      this.listViewDocDefs.Name = "listViewDocDefs";
      this.listViewDocDefs.Size = new System.Drawing.Size(574, 120);
      this.listViewDocDefs.TabIndex = 44;
      this.listViewDocDefs.UseCompatibleStateImageBehavior = false;
      this.listViewDocDefs.View = System.Windows.Forms.View.Details;
      this.listViewDocDefs.SelectedIndexChanged += new System.EventHandler(this.listViewDocDefs_SelectedIndexChanged);
      this.listViewDocDefs.DoubleClick += new System.EventHandler(this.listViewDocDefs_DoubleClick);
      this.listViewDocDefs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewDocDefs_KeyDown);
      this.listViewDocDefs.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewDocDefs_MouseMove);
      // 
      // buttonAddDocDef
      // 
      this.buttonAddDocDef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonAddDocDef.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonAddDocDef.Location = new System.Drawing.Point(394, 165);
      this.buttonAddDocDef.Name = "buttonAddDocDef";
      this.buttonAddDocDef.Size = new System.Drawing.Size(90, 28);
      this.buttonAddDocDef.TabIndex = 46;
      this.buttonAddDocDef.Text = "adddocdef.text";
      this.buttonAddDocDef.Click += new System.EventHandler(this.buttonAddDocDef_Click);
      // 
      // label5
      // 
      this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.label5.Location = new System.Drawing.Point(3, 12);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(216, 16);
      this.label5.TabIndex = 49;
      this.label5.Text = "choosedocpattern.text";
      // 
      // comboBoxPattern
      // 
      this.comboBoxPattern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.comboBoxPattern.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxPattern.ItemHeight = 13;
      this.comboBoxPattern.Items.AddRange(new object[] {
            "Generic List Pattern",
            "Activity Pattern",
            "Lane Pattern",
            "Pool Pattern",
            "Diagram Pattern"});
      this.comboBoxPattern.Location = new System.Drawing.Point(225, 12);
      this.comboBoxPattern.Name = "comboBoxPattern";
      this.comboBoxPattern.Size = new System.Drawing.Size(355, 21);
      this.comboBoxPattern.TabIndex = 50;
      // 
      // DocletsListControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label5);
      this.Controls.Add(this.comboBoxPattern);
      this.Controls.Add(this.checkBoxExpandAttrValues);
      this.Controls.Add(this.buttonPreviewDocDefs);
      this.Controls.Add(this.buttonRemoveDocDef);
      this.Controls.Add(this.listViewDocDefs);
      this.Controls.Add(this.buttonAddDocDef);
      this.Name = "DocletsListControl";
      this.Size = new System.Drawing.Size(585, 201);
      this.ResumeLayout(false);

    }


    #endregion
  }
}
