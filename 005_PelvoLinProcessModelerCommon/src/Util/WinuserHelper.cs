/*
 * Wraps User32 calls for handling native windows by integer handle: reading their screen
 * rectangles, minimizing and restoring them, re-parenting them, and ending the process that owns a
 * window found by class name and caption. The structs mirror native layouts field by field for the
 * P/Invoke declarations, and the nested classes hold the numeric flags passed to those calls. The
 * public instance methods turn the int handle into an IntPtr before each call and ignore the
 * native return values, except the two termination methods, which report success as a bool. One
 * shared instance is reached through Instance.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Common.Util
{
	/// <summary>
	/// This class is used to give information and some operations on the Microsoft Windows operating system.
	/// </summary>
	public class WinuserHelper
	{
		public struct POINTAPI
		{
			public int x;
			public int y;
		}
		
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}


		/// <summary>
		/// The fields follow the native placement layout in order. C# structs are laid out
		/// sequentially by default, which the ref marshaling in GetWindowPlacement and
		/// SetWindowPlacement depends on.
		/// </summary>
		public struct WINDOWPLACEMENT
		{
			public int length;
			public int flags;
			public int showCmd;
			public POINTAPI ptMinPosition;
			public POINTAPI ptMaxPosition;
			public RECT rcNormalPosition;
		}

		


		[DllImport("User32", EntryPoint="GetClientRect")]
		public static extern int GetClientRect(IntPtr hWnd, ref RECT lpRect);
		
		[DllImport("User32", EntryPoint="GetWindowRect")]
		public static extern int GetWindowRect(IntPtr hWnd, ref RECT lpRect);
		
		[DllImport("User32", EntryPoint="ShowWindow")]
		public static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
		
		[DllImport("User32", EntryPoint="IsIconic")]
		public static extern bool IsIconic(IntPtr hWnd);
		
		[DllImport("User32", EntryPoint="FindWindowA")]
		public static extern int FindWindow(String lpClassName, String lpWindowName);
		
		[DllImport("User32", EntryPoint="PostMessageA")]
		public static extern int PostMessage(int hwnd, int wMsg, int wParam, int lParam);

		[DllImport("User32", EntryPoint="GetWindowPlacement")]
		public static extern int GetWindowPlacement(int hwnd, ref WINDOWPLACEMENT lpwndpl);

		[DllImport("User32", EntryPoint="SetWindowPlacement")]
		public static extern int SetWindowPlacement(int hwnd, ref WINDOWPLACEMENT lpwndpl);

		[DllImport("user32.dll")]
		public static extern int SetParent(IntPtr hwndChild, int hwndNewParent);

		[DllImport("user32.dll")]
		public static extern int IsWindowVisible(int hwnd);

		[DllImport("user32.dll")]
		public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

		[DllImport("user32.dll", EntryPoint="SetWindowLong")]
		private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// Takes a long so callers can pass uint style combinations. The unchecked cast keeps only
		/// the low 32 bits, so WS_CHILD | WS_VISIBLE = 0x50000000 arrives unchanged as 1342177280.
		/// </summary>
		public static int SetWindowLong(IntPtr hWnd, int nIndex, long dwNewLong)
		{
			return SetWindowLong32(hWnd, nIndex, unchecked((int)dwNewLong));
		}

		[DllImport("user32.dll")]
		internal static extern bool SetWindowPos(IntPtr hWnd, UInt32 hWndInsertAfter, 
			int X, int Y, int Width, int Height, UInt16 uFlags);

		[DllImport("user32.dll", SetLastError=true)]
		public static extern int GetWindowThreadProcessId(int hWnd, out int lpdwProcessId);

		#region Constclasses

		public class WndZOrder
		{
			public const uint HWND_TOP = 0;
			public const uint HWND_BOTTOM = 1;
			/// <summary>
			/// Passed as UInt32, 0xFFFFFFFF and 0xFFFFFFFE carry the bit patterns of -1 and -2.
			/// </summary>
			public const uint HWND_TOPMOST = 0xFFFFFFFF;
			public const uint HWND_NOTOPMOST = 0xFFFFFFFE;

			public WndZOrder() 
			{	}
		}

		public class ShowWnd
		{
			public const UInt16 SW_HIDE = 0;
			public const UInt16 SW_SHOWNORMAL = 1;
			public const UInt16 SW_NORMAL = 1;
			public const UInt16 SW_SHOWMINIMIZED = 2;
			public const UInt16 SW_SHOWMAXIMIZED = 3;
			public const UInt16 SW_MAXIMIZE = 3;
			public const UInt16 SW_SHOWNOACTIVATE = 4;
			public const UInt16 SW_SHOW = 5;
			public const UInt16 SW_MINIMIZE = 6;
			public const UInt16 SW_SHOWMINNOACTIVE = 7;
			public const UInt16 SW_SHOWNA = 8;
			public const UInt16 SW_RESTORE = 9;
			public const UInt16 SW_SHOWDEFAULT = 16;
			public const UInt16 SW_FORCEMINIMIZE = 17;
			public const UInt16 SW_MAX = 17;
			
		};
		public class WndPos
		{
			public WndPos() {}
			/// <summary>
			/// These are bit flags, combined with | into the uFlags argument of SetWindowPos.
			/// </summary>
			public static UInt16 SWP_NOSIZE = 0x0001;
			public static UInt16 SWP_NOMOVE = 0x0002;
			public static UInt16 SWP_NOZORDER = 0x0004;
			public static UInt16 SWP_NOREDRAW = 0x0008;
			public static UInt16 SWP_NOACTIVATE = 0x0010;
			public static UInt16 SWP_FRAMECHANGED = 0x0020;	/* The frame changed: send WM_NCCALCSIZE */
			public static UInt16 SWP_SHOWWINDOW = 0x0040;
			public static UInt16 SWP_HIDEWINDOW = 0x0080;
			public static UInt16 SWP_NOCOPYBITS = 0x0100;
			public static UInt16 SWP_NOOWNERZORDER = 0x0200;	/* Don't do owner Z ordering */
			public static UInt16 SWP_NOSENDCHANGING = 0x0400;	/* Don't send WM_WINDOWPOSCHANGING */
		};

		public class WndStyles
		{
			public const UInt32 WS_VISIBLE = 0x10000000;
			public const UInt32 WS_CHILD = 0x40000000;
			public const UInt32 WS_TABSTOP = 0x00010000;
			public const UInt32 DsSetFont = 0x40;
			public const UInt32 Ds3dLook = 0x4;
			public const UInt32 DsControl = 0x400;
			public const UInt32 WsClipSiblings = 0x04000000;
			public const UInt32 WsGroup = 0x00020000;
			public const UInt32 SsNotify = 0x100;
		};

		private const int GWL_STYLE = (-16);
		#endregion

		private static WinuserHelper instance = null;
		
		protected WinuserHelper()
		{
		}

		/// <summary>
		/// The instance is created on first access and returned on every later call.
		/// </summary>
		public static WinuserHelper Instance
		{
			get
			{
				if (instance == null) 
				{
					instance = new WinuserHelper();
				}
				return instance;
			}
		}
		
		public Rectangle GetWindowRect(int hwnd) 
		{
			RECT lpRec = new RECT();
			IntPtr windowHandle = new IntPtr(hwnd);
			GetWindowRect(windowHandle, ref lpRec);
			// Converts edges to a size: left 100, top 50, right 400 and bottom 250 give a 300 x
			// 200 rectangle at (100, 50).
			return new Rectangle(lpRec.left, lpRec.top, lpRec.right - lpRec.left, lpRec.bottom - lpRec.top);
		}

		public void MinimizeWindow(int hwnd)
		{	
			IntPtr windowHandle = new IntPtr(hwnd);
			// ShowWnd values are UInt16 and widen implicitly to the int nCmdShow parameter.
			ShowWindow(windowHandle, ShowWnd.SW_MINIMIZE);
		}

		public bool IsMinimizeWindow(int hwnd)
		{	
			IntPtr windowHandle = new IntPtr(hwnd);
			bool result = IsIconic(windowHandle);
			return result;
		}
		
		public void RestoreWindow(int hwnd)
		{	
			IntPtr windowHandle = new IntPtr(hwnd);
			ShowWindow(windowHandle, ShowWnd.SW_RESTORE);
		}

		/// <summary>
		/// Does the same computation as GetWindowRect(int), but builds the result from a Point and
		/// a Size.
		/// </summary>
		public System.Drawing.Rectangle GetRectangle(int hwnd)
		{	
            RECT lpRec = new RECT();
            IntPtr windowHandle = new IntPtr(hwnd);
			GetWindowRect(windowHandle, ref lpRec);
			return new System.Drawing.Rectangle(new Point(lpRec.left,lpRec.top), new Size(lpRec.right - lpRec.left,lpRec.bottom - lpRec.top));
		}

		public bool TerminateExcel_old(string caption)
		{	
			int hwnd;
			int retval = 0;
			const int WM_QUIT = 18;
			hwnd = FindWindow("XLMAIN", caption);
			if (hwnd == 0) 
			{
				return false;
			}
			// Returns true only when PostMessage returns exactly 1. When no window is found, it
			// returns false without posting anything.
			retval = PostMessage(hwnd, WM_QUIT, 0, 0);
			if (retval == 1) 
			{
				return true;
			}
			else
				return false;
		}

		public bool TerminateExcel(string caption)
		{
			// Zero from FindWindow means no top-level window matched the class name and caption,
			// so nothing is terminated.
			int hwnd = FindWindow("XLMAIN", caption);
			if (hwnd == 0) 
			{
				return false;
			}

			try
			{
				int pid;
				// The owning process id comes back through the out parameter; the thread id that
				// the call returns is not used.
				GetWindowThreadProcessId(hwnd, out pid);
				Process process = Process.GetProcessById(pid);
				if (process != null) 
				{
					process.Kill();
					return true;
				}
			}
			catch
			{
				// Do nothing
			}

			// Reached when looking up or killing the process threw, for example because the
			// process had already exited. Such failures are reported only as false.
			return false;
		}

		public void SetParentWindow(int hwndChild, int hwndParent) 
		{
			IntPtr windowHandle = new IntPtr(hwndChild);
			// SetParent returns the previous parent handle, which is discarded here.
			SetParent(windowHandle, hwndParent);
		}

		public void MakeChildWindowVisible(IntPtr childHandle)
		{
			// Replaces the whole style with exactly child plus visible, so any other style bits
			// the window had are dropped.
			SetWindowLong(childHandle, GWL_STYLE, WndStyles.WS_CHILD | WndStyles.WS_VISIBLE);
		}
	}
}
