using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Shows and edits the grants of a folder or of a document in a folder: read, write and delete.
	/// The rights build on each other, so write includes read and delete includes write; the
	/// grants are written as "R", "RW", "RWD" or "-".
	/// </summary>
	public class PermissionControl : UserControl
	{
		private readonly CheckBox checkBoxRead;
		private readonly CheckBox checkBoxWrite;
		private readonly CheckBox checkBoxDelete;
		private bool updating;

		public PermissionControl()
		{
			checkBoxRead = NewCheckBox("pmr.permission.read", 0);
			checkBoxWrite = NewCheckBox("pmr.permission.write", 1);
			checkBoxDelete = NewCheckBox("pmr.permission.delete", 2);
			Size = new Size(300, 24);
		}

		private CheckBox NewCheckBox(string key, int column)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = CoreResourceHelper.Instance.GetStringValue(key);
			checkBox.Location = new Point(column * 100, 2);
			checkBox.Size = new Size(96, 20);
			checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
			Controls.Add(checkBox);
			return checkBox;
		}

		/// <summary>
		/// The grants as text: "RWD", "RW", "R" or "-".
		/// </summary>
		public string Permission
		{
			get { return GetPermission().ToString(); }
			set { InitGrants(value); }
		}

		/// <summary>
		/// Shows the given grants ("RWD", "RW", "R"; anything else grants nothing).
		/// </summary>
		public void InitGrants(string grants)
		{
			Permission permission = new Permission(grants == null ? string.Empty : grants);
			updating = true;
			checkBoxRead.Checked = permission.Read;
			checkBoxWrite.Checked = permission.Write;
			checkBoxDelete.Checked = permission.Delete;
			updating = false;
		}

		/// <summary>
		/// The rights that are checked.
		/// </summary>
		public Permission GetPermission()
		{
			return new Permission(checkBoxRead.Checked, checkBoxWrite.Checked, checkBoxDelete.Checked);
		}

		private void checkBox_CheckedChanged(object sender, EventArgs e)
		{
			if (updating)
				return;
			updating = true;
			if (sender == checkBoxDelete && checkBoxDelete.Checked)
			{
				checkBoxWrite.Checked = true;
				checkBoxRead.Checked = true;
			}
			else if (sender == checkBoxWrite)
			{
				if (checkBoxWrite.Checked)
					checkBoxRead.Checked = true;
				else
					checkBoxDelete.Checked = false;
			}
			else if (sender == checkBoxRead && !checkBoxRead.Checked)
			{
				checkBoxWrite.Checked = false;
				checkBoxDelete.Checked = false;
			}
			updating = false;
		}
	}
}
