/*
 * Localizes Windows Forms controls and menus in place by treating each displayed text as a
 * resource key and swapping in the value a ResourceHelper finds for it. Localize walks a control
 * tree recursively. It handles each control's text, its tooltips from the ToolTip components
 * gathered at construction, and the entries of list views, combo boxes, list boxes, toolbars and
 * tool strips. The menu overload walks menu items depth first. Lookups go through
 * GetStringValueOrNull, which turns missing, blank or failing lookups into null, so most callers
 * keep the original text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Common.Localization
{
	public class FormResourceManager
	{
		#region Fields
		private ResourceHelper resourceHelper = null;
		/// <summary>
		/// Filled only in the constructor, and left empty for a null container; ToolTip components
		/// added to the container afterwards are not seen.
		/// </summary>
		private ArrayList toolTips = new ArrayList();
		#endregion

		#region Constructor
		public FormResourceManager(
							string		baseName,
							Assembly	assembly,
							IContainer	components)
		{						
			resourceHelper = new ResourceHelper(baseName, assembly);
			if (components != null)
			{
				foreach (Component component in components.Components)
				{
					if (component is ToolTip)
					{
						toolTips.Add(component);
					}
				}
			}
		}

		
		#endregion Constructor

		#region Methods
		public void Localize(Control control)
		{
			LocalizeControl(control);
			foreach(Control subControl in control.Controls)
			{
				// Recursion skips only children that are both a UserControl and an
				// ILocalizableForm; such a child is neither localized nor descended into here.
				if(!(subControl is UserControl) || !(subControl is ILocalizableForm))
					Localize(subControl);
			}
		}

		/// <summary>
		/// The menu itself is not localized, only its items, each together with its submenus
		/// through LocalizeMenuItem.
		/// </summary>
		public void Localize(Menu menu)
		{
			foreach(MenuItem menuItem in menu.MenuItems)
			{
				LocalizeMenuItem(menuItem);
			}
		}


		private void LocalizeControl(Control control)
		{
			string text = GetStringValueOrNull(control.Text);
			if (text != null)
			{
				control.Text = text;
			}
			
			// GetToolTip returns an empty string for a control without a tooltip, which maps to
			// null here, so nothing is set.
			foreach(ToolTip toolTip in toolTips)
			{
				text = GetStringValueOrNull(toolTip.GetToolTip(control));
				if (text != null)
				{
					toolTip.SetToolTip(control, text);
				}
			}

			if (control is ListView)
			{
				LocalizeListView((ListView)control);
			}
			if (control is ComboBox)
			{
				LocalizeComboBox((ComboBox)control);
			}
			if (control is ListBox)
			{
				LocalizeListBox((ListBox)control);
			}
			if (control is ToolBar)
			{
				LocalizeToolBar((ToolBar)control);
			}
            if (control is ToolStrip)
            {
                LocalizeToolStrip((ToolStrip)control);
            }
		}

	    /// <summary>
		/// Lokalisiert die Tooltips der ToolStrip-Items
		/// </summary>
		/// <param name="strip">Die ToolStrip, deren Buttons lokalisiert werden</param>
		private void LocalizeToolStrip(ToolStrip strip) {
			foreach (object item in strip.Items) {
				if(item is ToolStripButton) {
					ToolStripButton button = (ToolStripButton)item;
					// Uses the empty fallback, so a tooltip with no resource value is cleared
					// rather than kept; item types other than these three are not touched.
					button.ToolTipText = this.GetStringValueOrEmpty(button.ToolTipText);
				}
				else if (item is ToolStripSplitButton) {
					ToolStripSplitButton sbutton = (ToolStripSplitButton)item;
					sbutton.ToolTipText = this.GetStringValueOrEmpty(sbutton.ToolTipText);
				}
				else if (item is ToolStripDropDownButton) {
					ToolStripDropDownButton dbutton = (ToolStripDropDownButton)item;
					dbutton.ToolTipText = this.GetStringValueOrEmpty(dbutton.ToolTipText);
				}
			}
		}

		private void LocalizeListView(ListView listView)
		{
			foreach(ColumnHeader column in listView.Columns)
			{
				string label = GetStringValueOrNull(column.Text);
				if (label != null)
				{
					column.Text = label;
				}
			}
		}


		private void LocalizeComboBox(ComboBox comboBox)
		{
			// Items are replaced by index, and only string items are looked up, so other item
			// objects keep their own display text.
			for (int i = 0; i < comboBox.Items.Count; i++)
			{
				if (comboBox.Items[i] is string)
				{
					string text = GetStringValueOrNull((string)comboBox.Items[i]);
					if (text != null)
					{
						comboBox.Items[i] = text;
					}
				}
			}
		}

		private void LocalizeListBox(ListBox listBox)
		{
			for (int i = 0; i < listBox.Items.Count; i++)
			{
				if (listBox.Items[i] is string)
				{
					string text = GetStringValueOrNull((string)listBox.Items[i]);
					if (text != null)
					{
						listBox.Items[i] = text;
					}
				}
			}
		}


		private void LocalizeToolBar(ToolBar toolBar)
		{
			foreach(ToolBarButton button in toolBar.Buttons)
			{
				string label = GetStringValueOrNull(button.Text);
				if (label != null)
				{
					button.Text = label;
				}
				label = GetStringValueOrNull(button.ToolTipText);
				if (label != null)
				{
					button.ToolTipText = label;
				}
			}
		}

		private void LocalizeMenuItem(MenuItem menuItem)
		{
			string text = GetStringValueOrNull(menuItem.Text);
			if (text != null)
			{
				menuItem.Text = text;
			}
			foreach(MenuItem sub in menuItem.MenuItems)
			{
				LocalizeMenuItem(sub);
			}
		}

		/// <summary>
		/// Returns null for a null or empty key, for a lookup that throws (the error is logged),
		/// and for a blank value. For example, a key whose resource is "  " yields null, and the
		/// caller keeps its text.
		/// </summary>
		public string GetStringValueOrNull(string aKey)
		{
			if (aKey == null || aKey.Length == 0)
			{
				return null;
			}

			string value = null;
			try
			{
				value = resourceHelper.GetStringValueOrEmpty(aKey, false);
			}
			catch(Exception ex)
			{		
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
			}
			if (value == null || value.Trim().Length == 0)
			{
				return null;
			}
			return value;
		}

		public string GetStringValueOrEmpty(string aKey)
		{
			string value = GetStringValueOrNull(aKey);
			if (value == null)
			{
				value = string.Empty; 
			}
			return value;
		}

		/// <summary>
		/// The string of the key, or empty when the key is not found.
		/// </summary>
		public string GetString(string aKey)
		{
			return GetString(this, aKey);
		}

		/// <summary>
		/// Static, so callers holding a possibly null manager can still use it; a null manager or a
		/// failed lookup yields string.Empty, never null.
		/// </summary>
		public static string GetString(FormResourceManager formResourceManager, string aKey)
		{
			string value = null;
			if (formResourceManager != null)
			{
				value = formResourceManager.GetStringValueOrNull(aKey);
			}
			if (value == null)
			{
				value = string.Empty;
			}
			return value;
		}
		#endregion
	}
}
