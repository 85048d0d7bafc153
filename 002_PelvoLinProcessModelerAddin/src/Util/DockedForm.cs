using System;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// Puts a form into a docked (anchored) Visio window where user32 is missing (Mono): the
	/// window's control, found by the window's handle, takes the form, as SetParent would make it
	/// the window's child.
	/// </summary>
	public static class DockedForm
	{
		/// <summary>
		/// Whether a native call failed because there is no user32.
		/// </summary>
		public static bool IsMissingUser32(Exception exception)
		{
			return exception is EntryPointNotFoundException || exception is DllNotFoundException;
		}

		public static void Embed(Form form, int parentHandle)
		{
			Control host = Control.FromHandle(new IntPtr(parentHandle));
			if (host == null)
			{
				throw new InvalidOperationException("The docked window has no control to show the form in.");
			}
			form.TopLevel = false;
			form.FormBorderStyle = FormBorderStyle.None;
			form.Dock = DockStyle.Fill;
			host.Controls.Add(form);
			form.Show();
		}
	}
}
