using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// The message hook of the add-in's windows inside Visio. Visio's message loop does not hand
	/// the keys of the add-in's modeless windows (attribute explorer, to-do list, explorers) to
	/// them, so Tab, the arrow keys and Enter would not move within them; the hook passes these
	/// keyboard messages to the window they are meant for first. One hook serves all documents: it
	/// is set by the first document and taken away with the last.
	/// </summary>
	public class AddinWinuserHelper
	{
		private const int WH_GETMESSAGE = 3;
		private const int HC_ACTION = 0;
		private const int PM_REMOVE = 1;
		private const int WM_KEYFIRST = 0x0100;
		private const int WM_KEYLAST = 0x0109;

		private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

		[StructLayout(LayoutKind.Sequential)]
		private struct MSG
		{
			public IntPtr hwnd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public int ptX;
			public int ptY;
		}

		[DllImport("user32.dll")]
		private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

		[DllImport("user32.dll")]
		private static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("kernel32.dll")]
		private static extern int GetCurrentThreadId();

		private static AddinWinuserHelper instance;

		private readonly HookProc hookProc;
		private IntPtr hook = IntPtr.Zero;
		private int users;

		private AddinWinuserHelper()
		{
			hookProc = new HookProc(GetMessageHook);
		}

		public static AddinWinuserHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AddinWinuserHelper();
				}
				return instance;
			}
		}

		/// <summary>A document needs the hook; the first one sets it (on Windows, where Visio's loop runs).</summary>
		public void AddMsgHook()
		{
			users++;
			if (users == 1 && hook == IntPtr.Zero && Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				hook = SetWindowsHookEx(WH_GETMESSAGE, hookProc, IntPtr.Zero, GetCurrentThreadId());
			}
		}

		/// <summary>A document no longer needs the hook; the last one takes it away.</summary>
		public void RemoveMsgHook()
		{
			if (users > 0)
			{
				users--;
			}
			if (users == 0 && hook != IntPtr.Zero)
			{
				UnhookWindowsHookEx(hook);
				hook = IntPtr.Zero;
			}
		}

		/// <summary>
		/// A keyboard message that one of the add-in's windows handles as a dialog key (Tab, arrows,
		/// Enter) is handled there and not passed on to Visio.
		/// </summary>
		private IntPtr GetMessageHook(int code, IntPtr wParam, IntPtr lParam)
		{
			if (code == HC_ACTION && wParam.ToInt32() == PM_REMOVE)
			{
				MSG msg = (MSG)Marshal.PtrToStructure(lParam, typeof(MSG));
				if (msg.message >= WM_KEYFIRST && msg.message <= WM_KEYLAST)
				{
					Control control = Control.FromChildHandle(msg.hwnd);
					if (control != null)
					{
						Message message = Message.Create(msg.hwnd, msg.message, msg.wParam, msg.lParam);
						if (control.PreProcessMessage(ref message))
						{
							// the message is done: it reaches Visio as an empty one
							msg.message = 0;
							Marshal.StructureToPtr(msg, lParam, false);
						}
					}
				}
			}
			return CallNextHookEx(hook, code, wParam, lParam);
		}
	}
}
