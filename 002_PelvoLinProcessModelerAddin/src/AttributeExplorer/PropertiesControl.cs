/*
 * Provides a WinForms control for editing the "Properties" list of a BPMN process or activity.
 * Setting Element fills a working ArrayList with Clone() results of the element's property values,
 * and the list box shows the same entries in the same order. Selecting an entry loads its fields
 * into the editors. TextChanged and Leave handlers then write edits back to the entry at the list
 * box's SelectedIndex, so that index must always address the same object in both collections.
 * Callers read the edited entries back through Properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	/// <summary>
	/// Implements ILocalizableForm so that FormHelper can localize its designer controls from the
	/// resource set named by ResourceManagerBaseName.
	/// </summary>
	public class PropertiesControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Label labelType;
    private System.Windows.Forms.ComboBox comboBoxType;
    private System.Windows.Forms.ListBox listBoxProperties;
    private System.Windows.Forms.Label labelStringEnum;
    private System.Windows.Forms.TextBox textBoxStringEnum;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.Button buttonNew;
    private System.Windows.Forms.TextBox textBoxValue;
    private System.Windows.Forms.Label labelValue;

    /// <summary>
    /// Set by the constructor from FormHelper; when it is null, GetFormResourceString returns an
    /// empty string for every key.
    /// </summary>
    private FormResourceManager formResourceManager;

    /// <summary>
    /// Resource keys for the title and text of the duplicate-name error box shown by
    /// textBoxName_Leave.
    /// </summary>
    private const string KEYS_ERROR_TITLE = "error.title";
    private const string KEYS_ERROR_NAMEEXIST = "error.nameexist";

    public PropertiesControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Runs after InitializeComponent, so the controls and the components container already exist
      // when the control is passed in.
      this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

      InitPropertyTypes();
    }

    public string ResourceManagerBaseName
    {
      get
      {
        return "PelvoLin.ProcessModeler.Addin.AttributeExplorer.Resources.PropertiesControl";
      }
    }

    public IContainer Components
    {
      get
      {
        return components;
      }
    }

    /// <summary>
    /// Passes through whatever the manager returns for the key, which may be null.
    /// </summary>
    public string GetFormResourceString(string key)
    {
      if (this.formResourceManager != null)
      {
        return this.formResourceManager.GetStringValueOrNull(key);
      }
      else
      {
        return "";
      }
    }

    private BPMNElement element;

    public BPMNElement Element
    {
      get
      {
        return element;
      }
      set
      {
        element = value;
        // Assigning Element, even the same one again, discards unsaved working entries and reloads
        // them from the element.
        InitElement();
      }
    }
    /// <summary>
    /// Only BPMNProcess and BPMNActivity elements supply an attribute; any other element, including
    /// null, produces an empty list. Each attribute value is cast to BPMNProperty, so a value of
    /// another type throws InvalidCastException.
    /// </summary>
    private void InitElement()
    {
      BPMNAttribute attribute = null;

      if (element is BPMNProcess)
      {
        attribute = ((BPMNObject) element).GetAttributeByName("Properties");
      }
      else if (element is BPMNActivity)
      {
        attribute = ((BPMNObject) element).GetAttributeByName("Properties");
      }

      // A new list is created rather than cleared, so a list previously obtained from Properties
      // is left untouched.
      properties = new ArrayList();
      if (attribute != null)
      {
        foreach (IBPMNAttributeValue value in attribute.GetAttributeValues())
        {
          BPMNProperty property = (BPMNProperty) value;
          properties.Add(property.Clone());
        }
      }

      InitProperties();
    }


    private ArrayList properties = new ArrayList();
    /// <summary>
    /// The getter returns the live working list, not a copy. The setter replaces the list and
    /// rebuilds the list box; every item must be a BPMNProperty or InitProperties throws on the
    /// cast.
    /// </summary>
    public ArrayList Properties
    {
      get
      {
        return properties;
      }
      set
      {
        properties = value;
        InitProperties();
      }
    }

    /// <summary>
    /// Appends to both collections together, which keeps their indices aligned.
    /// </summary>
    private void AddProperty(BPMNProperty bpmnProperty)
    {
      properties.Add(bpmnProperty);
      listBoxProperties.Items.Add(bpmnProperty);
    }

    private void InitPropertyTypes()
    {
      comboBoxType.Items.Clear();
      // These strings are the only types offered, and "StringEnum" must match the literal tested
      // when showing the enum-format field. The combo box also accepts typed text, so a property's
      // type can be any string.
      comboBoxType.Items.Add("String");
      comboBoxType.Items.Add("Number");
      comboBoxType.Items.Add("Boolean");
      comboBoxType.Items.Add("StringEnum");
    }

    private void InitProperties()
    {
      // Clearing the items leaves no selection, so UpdateSelectedProperty then shows the empty,
      // disabled state.
      listBoxProperties.Items.Clear();
      foreach (BPMNProperty p in properties)
      {
        listBoxProperties.Items.Add(p);
      }

      UpdateSelectedProperty();
    }

    /// <summary>
    /// The editor handlers are detached while the fields are filled. Otherwise setting
    /// textBoxName.Text would fire textBoxName_TextChanged and write the loaded text back into the
    /// property.
    /// </summary>
    private void UpdateSelectedProperty()
    {
      this.textBoxName.Leave -= new System.EventHandler(this.textBoxName_Leave);
      this.textBoxName.TextChanged -= new System.EventHandler(this.textBoxName_TextChanged);
      this.comboBoxType.TextChanged -= new System.EventHandler(this.comboBoxType_TextChanged);
      this.textBoxStringEnum.Leave -= new System.EventHandler(this.textBoxStringEnum_Leave);
      this.textBoxValue.Leave -= new System.EventHandler(this.textBoxValue_Leave);

      if (listBoxProperties.SelectedIndex == -1)
      {
        textBoxName.Text = string.Empty;
        labelStringEnum.Visible = false;
        textBoxStringEnum.Text = string.Empty;
        textBoxStringEnum.Visible = false;
        textBoxValue.Text = string.Empty;
      }
      else
      {
        // Valid only because properties and listBoxProperties.Items hold the same objects at the
        // same indices.
        BPMNProperty bpmnProperty = (BPMNProperty) properties[listBoxProperties.SelectedIndex];
        textBoxName.Text = bpmnProperty.PropertyName;
        comboBoxType.Text = bpmnProperty.PropertyType;
        textBoxStringEnum.Text = bpmnProperty.PropertyFormat;
        // A null value is shown as an empty box.
        textBoxValue.Text = (bpmnProperty.PropertyValue != null) ? bpmnProperty.PropertyValue : string.Empty;
      }

      textBoxName.Enabled = (listBoxProperties.SelectedIndex != -1);
      comboBoxType.Enabled = (listBoxProperties.SelectedIndex != -1);
      textBoxValue.Enabled = (listBoxProperties.SelectedIndex != -1);
      buttonRemove.Enabled = (listBoxProperties.SelectedIndex != -1);
      labelStringEnum.Visible = (comboBoxType.Text == "StringEnum");
      textBoxStringEnum.Visible = (comboBoxType.Text == "StringEnum");

      this.textBoxName.Leave += new System.EventHandler(this.textBoxName_Leave);
      this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
      this.comboBoxType.TextChanged += new System.EventHandler(this.comboBoxType_TextChanged);
      this.textBoxStringEnum.Leave += new System.EventHandler(this.textBoxStringEnum_Leave);
      this.textBoxValue.Leave += new System.EventHandler(this.textBoxValue_Leave);
    }

    /// <summary>
    /// Numbering counter for generated names. It only grows and is not reset when Element changes,
    /// so names keep climbing across elements.
    /// </summary>
    int tempCount = 1;

    /// <summary>
    /// The new entry is added at the end with type "String" and a generated name. Selecting the
    /// last index then loads it into the editors, and its name is selected so it can be overwritten
    /// at once.
    /// </summary>
    private void buttonNew_Click(object sender, System.EventArgs e)
    {
      BPMNProperty bpmnProperty = BPMNElementFactory.GetInstance().CreateProperty();
      bpmnProperty.PropertyName = GetNextPropertyCaption(bpmnProperty);
      bpmnProperty.PropertyType = "String";
      AddProperty(bpmnProperty);
      this.UpdateSelectedProperty();
      this.listBoxProperties.SelectedIndex = this.listBoxProperties.Items.Count - 1;
      this.textBoxName.Focus();
      this.textBoxName.SelectAll();
    }

    private void buttonRemove_Click(object sender, System.EventArgs e)
    {
      // The index is captured before removal so the item now in that slot can be selected
      // afterwards. For example, removing index 1 of 3 reselects index 1; removing index 2 of 3
      // selects index 1, the new last entry.
      int index = listBoxProperties.SelectedIndex;
      if (index != -1)
      {
        // The working list is changed first, while SelectedIndex still refers to the item being
        // removed.
        properties.RemoveAt(listBoxProperties.SelectedIndex);
        listBoxProperties.Items.RemoveAt(listBoxProperties.SelectedIndex);
        
        if (index < listBoxProperties.Items.Count)
        {
          listBoxProperties.SelectedIndex = index;
        }
        else
        {
          if (listBoxProperties.Items.Count > 0)
          {
            listBoxProperties.SelectedIndex = listBoxProperties.Items.Count - 1;
          }
        }
      }
    }

    private void listBoxProperties_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      UpdateSelectedProperty();
    }

    /// <summary>
    /// Appends the counter to a localized base caption until no other entry uses the result. For
    /// example, with base B, tempCount 1 and an existing "B1", the loop tries "B1" (taken), then
    /// returns "B2" and leaves tempCount at 3.
    /// </summary>
    private string GetNextPropertyCaption(BPMNProperty property)
    {

      string baseCaption = CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.property");
      string result = baseCaption + (tempCount++) ;
      while (DoesPropertyNameExist(property, result))
      {
        result = baseCaption + (tempCount++) ;
      }
      return result;
    }

    private void textBoxStringEnum_Leave(object sender, System.EventArgs e)
    {
      if (listBoxProperties.SelectedIndex == -1)
      {
        return;
      }
      BPMNProperty bpmnProperty = (BPMNProperty) properties[listBoxProperties.SelectedIndex];
      // The enum format is stored trimmed, and only when focus leaves the box.
      bpmnProperty.PropertyFormat = textBoxStringEnum.Text.Trim();
    }

    private void listBoxProperties_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Delete acts only while Remove is enabled, which is whenever an entry is selected.
      if (e.KeyCode == System.Windows.Forms.Keys.Delete && buttonRemove.Enabled)
      {
        buttonRemove_Click(sender, e);
      }
    }

    /// <summary>
    /// Empty input is replaced by a generated name. A duplicate name shows an error and keeps
    /// focus; the entry then retains the last unique name that TextChanged stored while typing.
    /// </summary>
    private void textBoxName_Leave(object sender, System.EventArgs e)
    {
      BPMNProperty bpmnProperty = (BPMNProperty) properties[listBoxProperties.SelectedIndex];
      if (textBoxName.Text.Trim() == string.Empty)
      {
        textBoxName.Text = GetNextPropertyCaption(bpmnProperty);
      }
      if (DoesPropertyNameExist(bpmnProperty, textBoxName.Text.Trim()))
      {
        MessageBox.Show(GetFormResourceString(KEYS_ERROR_NAMEEXIST), GetFormResourceString(KEYS_ERROR_TITLE), MessageBoxButtons.OK, MessageBoxIcon.Error);
        textBoxName.Focus();
        textBoxName.SelectAll();
        return;
      }
      bpmnProperty.PropertyName = textBoxName.Text.Trim();
    }

    private void textBoxName_TextChanged(object sender, System.EventArgs e)
    {
      if (listBoxProperties.SelectedIndex == -1)
      {
        return;
      }
      BPMNProperty bpmnProperty = (BPMNProperty) properties[listBoxProperties.SelectedIndex];
      // A duplicate name is not stored while typing; textBoxName_Leave reports it when focus moves
      // away.
      if (DoesPropertyNameExist(bpmnProperty, textBoxName.Text.Trim()))
      {
        return;
      }
      bpmnProperty.PropertyName = textBoxName.Text.Trim();

      // Reassigning the item makes the list box redraw its entry. The selection handler is
      // detached so that any event raised here cannot reload the editors in the middle of typing.
      listBoxProperties.SelectedIndexChanged -= new System.EventHandler(listBoxProperties_SelectedIndexChanged);
      listBoxProperties.Items[listBoxProperties.SelectedIndex] = bpmnProperty;
      listBoxProperties.SelectedIndexChanged += new System.EventHandler(listBoxProperties_SelectedIndexChanged);    
    }

    private void comboBoxType_TextChanged(object sender, System.EventArgs e)
    {
      if (listBoxProperties.SelectedIndex == -1)
      {
        return;
      }
      BPMNProperty bpmnProperty = (BPMNProperty) properties[listBoxProperties.SelectedIndex];
      // Stored on every text change, trimmed, so a partly typed type string is briefly saved.
      bpmnProperty.PropertyType = comboBoxType.Text.Trim();

      listBoxProperties.SelectedIndexChanged -= new System.EventHandler(listBoxProperties_SelectedIndexChanged);
      listBoxProperties.Items[listBoxProperties.SelectedIndex] = bpmnProperty;
      listBoxProperties.SelectedIndexChanged += new System.EventHandler(listBoxProperties_SelectedIndexChanged);     

      labelStringEnum.Visible = (comboBoxType.Text == "StringEnum");
      textBoxStringEnum.Visible = (comboBoxType.Text == "StringEnum");
    }

    private void textBoxValue_Leave(object sender, System.EventArgs e)
    {
      if (listBoxProperties.SelectedIndex == -1)
      {
        return;
      }
      BPMNProperty bpmnProperty = (BPMNProperty) properties[listBoxProperties.SelectedIndex];
      // The value is stored trimmed on leave; empty text is stored as an empty string, not null.
      bpmnProperty.PropertyValue = textBoxValue.Text.Trim();

      listBoxProperties.SelectedIndexChanged -= new System.EventHandler(listBoxProperties_SelectedIndexChanged);
      listBoxProperties.Items[listBoxProperties.SelectedIndex] = bpmnProperty;
      listBoxProperties.SelectedIndexChanged += new System.EventHandler(listBoxProperties_SelectedIndexChanged);   
       
    }

    /// <summary>
    /// Compares entries by reference to exclude the property itself, and compares names exactly and
    /// case-sensitively. A property not yet in the list is checked against every entry.
    /// </summary>
    private bool DoesPropertyNameExist(BPMNProperty property, string propertyName)
    {
      foreach (BPMNProperty p in properties)
      {
        if (p != property && p.PropertyName == propertyName) return true;
      }
      return false;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The container owns the tooltip, so disposing it releases the tooltip too.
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesControl));
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.listBoxProperties = new System.Windows.Forms.ListBox();
      this.textBoxStringEnum = new System.Windows.Forms.TextBox();
      this.buttonRemove = new System.Windows.Forms.Button();
      this.buttonNew = new System.Windows.Forms.Button();
      this.labelType = new System.Windows.Forms.Label();
      this.comboBoxType = new System.Windows.Forms.ComboBox();
      this.labelStringEnum = new System.Windows.Forms.Label();
      this.textBoxValue = new System.Windows.Forms.TextBox();
      this.labelValue = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
      this.textBoxName.Leave += new System.EventHandler(this.textBoxName_Leave);
      this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
      // 
      // labelName
      // 
      resources.ApplyResources(this.labelName, "labelName");
      this.labelName.Name = "labelName";
      // 
      // listBoxProperties
      // 
      resources.ApplyResources(this.listBoxProperties, "listBoxProperties");
      this.listBoxProperties.Name = "listBoxProperties";
      this.toolTip.SetToolTip(this.listBoxProperties, resources.GetString("listBoxProperties.ToolTip"));
      this.listBoxProperties.SelectedIndexChanged += new System.EventHandler(this.listBoxProperties_SelectedIndexChanged);
      this.listBoxProperties.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxProperties_KeyDown);
      // 
      // textBoxStringEnum
      // 
      resources.ApplyResources(this.textBoxStringEnum, "textBoxStringEnum");
      this.textBoxStringEnum.Name = "textBoxStringEnum";
      this.toolTip.SetToolTip(this.textBoxStringEnum, resources.GetString("textBoxStringEnum.ToolTip"));
      this.textBoxStringEnum.Leave += new System.EventHandler(this.textBoxStringEnum_Leave);
      // 
      // buttonRemove
      // 
      resources.ApplyResources(this.buttonRemove, "buttonRemove");
      this.buttonRemove.Name = "buttonRemove";
      this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
      this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
      // 
      // buttonNew
      // 
      resources.ApplyResources(this.buttonNew, "buttonNew");
      this.buttonNew.Name = "buttonNew";
      this.toolTip.SetToolTip(this.buttonNew, resources.GetString("buttonNew.ToolTip"));
      this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
      // 
      // labelType
      // 
      resources.ApplyResources(this.labelType, "labelType");
      this.labelType.Name = "labelType";
      // 
      // comboBoxType
      // 
      resources.ApplyResources(this.comboBoxType, "comboBoxType");
      this.comboBoxType.FormattingEnabled = true;
      this.comboBoxType.Name = "comboBoxType";
      this.comboBoxType.TextChanged += new System.EventHandler(this.comboBoxType_TextChanged);
      // 
      // labelStringEnum
      // 
      resources.ApplyResources(this.labelStringEnum, "labelStringEnum");
      this.labelStringEnum.Name = "labelStringEnum";
      // 
      // textBoxValue
      // 
      resources.ApplyResources(this.textBoxValue, "textBoxValue");
      this.textBoxValue.Name = "textBoxValue";
      this.toolTip.SetToolTip(this.textBoxValue, resources.GetString("textBoxValue.ToolTip"));
      this.textBoxValue.Leave += new System.EventHandler(this.textBoxValue_Leave);
      // 
      // labelValue
      // 
      resources.ApplyResources(this.labelValue, "labelValue");
      this.labelValue.Name = "labelValue";
      // 
      // PropertiesControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxValue);
      this.Controls.Add(this.labelValue);
      this.Controls.Add(this.buttonRemove);
      this.Controls.Add(this.buttonNew);
      this.Controls.Add(this.textBoxStringEnum);
      this.Controls.Add(this.labelStringEnum);
      this.Controls.Add(this.listBoxProperties);
      this.Controls.Add(this.comboBoxType);
      this.Controls.Add(this.labelType);
      this.Controls.Add(this.labelName);
      this.Controls.Add(this.textBoxName);
      this.Name = "PropertiesControl";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion


	}
}
