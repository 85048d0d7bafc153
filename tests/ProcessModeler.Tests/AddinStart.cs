// What the tests that drive the add-in share: the add-in made as Visio makes it, by its ProgId,
// connected at Visio's start and shut down at its end, a protected method of a control called as the user's mouse or keyboard would raise it, Visio's
// idle moment after a document is made, a file dialog's folder listed, and a dialog's OK in front.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Extensibility;

namespace ProcessModeler.Tests
{
	internal static class AddinStart
	{
		/// <summary>The add-in as COM makes it for Visio: the class with the given ProgId.</summary>
		public static IDTExtensibility2 CreateByProgId(string progId)
		{
			foreach (Type type in Assembly.Load("PelvoLin.ProcessModeler.VisioConnect").GetTypes())
			{
				ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
				if (attribute != null && attribute.Value == progId)
					return (IDTExtensibility2)Activator.CreateInstance(type);
			}
			throw new InvalidOperationException("no class with ProgId " + progId);
		}

		/// <summary>
		/// The add-in connected as at Visio's start: made by its ProgId, connected and told that the
		/// start is complete while Visio is not shown yet (the splash screen, a form on a thread of its
		/// own, is left out), then Visio shown.
		/// </summary>
		public static IDTExtensibility2 ConnectAtStart(Microsoft.Office.Interop.Visio.Application application)
		{
			IDTExtensibility2 addin = CreateByProgId("ProcessModelerVisioConnect.Connect");
			Array custom = new object[0];
			application.Visible = false;
			addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);
			application.Visible = true;
			return addin;
		}

		/// <summary>Visio quits as at its end: the add-in is told of the shutdown and disconnected first.</summary>
		public static void ShutDown(IDTExtensibility2 addin, Microsoft.Office.Interop.Visio.Application application)
		{
			Array custom = new object[0];
			addin.OnBeginShutdown(ref custom);
			addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			application.Quit();
		}

		/// <summary>
		/// Visio's message loop runs dry, as it does after a document is made or opened and before
		/// the user's next step: Visio raises VisioIsIdle, on which the add-in hooks the new
		/// document's events (Mono's DoEvents never raises the Idle event of Windows Forms).
		/// </summary>
		public static void Idle()
		{
			Application.RaiseIdle(EventArgs.Empty);
		}

		/// <summary>
		/// A file dialog has listed its folder, as the user sees it before typing a name. Mono's
		/// file dialog reads the folder on a thread of its own, which hands the list to the dialog
		/// and ends the process when the dialog has closed by then.
		/// </summary>
		public static void FolderListed(Control dialog)
		{
			foreach (Control control in dialog.Controls)
			{
				if (control.GetType().Name == "MWFFileView")
				{
					object folders = control.GetType().GetField("vfs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);
					Thread reader = (Thread)folders.GetType().GetField("worker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(folders);
					if (reader != null)
						reader.Join(30000);
				}
				FolderListed(control);
			}
		}

		/// <summary>
		/// Clicks the dialog's accept button when the innermost modal loop is the dialog's own, as a
		/// user does once it is in front again: a dialog that it opened leaves it on top for a moment
		/// while that dialog's loop ends. Otherwise it is left to a later tick (out of clicked).
		/// </summary>
		public static void AcceptInFront(Form dialog, HashSet<Form> clicked)
		{
			// Mono keeps the context of the running message loop with its form on the thread
			Type thread = typeof(Application).GetNestedType("MWFThread", BindingFlags.NonPublic);
			object current = thread.GetProperty("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
			ApplicationContext loop = (ApplicationContext)thread.GetProperty("Context", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(current, null);
			if (loop != null && loop.MainForm == dialog)
				dialog.AcceptButton.PerformClick();
			else
				clicked.Remove(dialog);
		}

		public static void Call(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}
	}
}
