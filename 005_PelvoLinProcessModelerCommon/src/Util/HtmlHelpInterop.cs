using System;
using System.Runtime.InteropServices;

namespace PelvoLin.ProcessModeler.Common.Util
{
	/// <summary>
	/// Calls of the HTML Help API (hhctrl.ocx) that HtmlHelpHelper makes.
	/// </summary>
	public sealed class HtmlHelpInterop
	{
		private const uint HH_GET_WIN_HANDLE = 0x0006;
		private const uint HH_SET_WIN_TYPE   = 0x0004;
		private const uint HH_HELP_CONTEXT   = 0x000F;

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// The window type structure of the HTML Help API; fsValidMembers tells which fields are
		/// set.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct HH_WINTYPE
		{
			public int cbStruct;
			public int fUniCodeStrings;
			[MarshalAs(UnmanagedType.LPStr)] public string pszType;
			public int fsValidMembers;
			public int fsWinProperties;
			[MarshalAs(UnmanagedType.LPStr)] public string pszCaption;
			public int dwStyles;
			public int dwExStyles;
			public RECT rcWindowPos;
			public int nShowState;
			public IntPtr hwndHelp;
			public IntPtr hwndCaller;
			public IntPtr paInfoTypes;
			public IntPtr hwndToolBar;
			public IntPtr hwndNavigation;
			public IntPtr hwndHTML;
			public int iNavWidth;
			public RECT rcHTML;
			[MarshalAs(UnmanagedType.LPStr)] public string pszToc;
			[MarshalAs(UnmanagedType.LPStr)] public string pszIndex;
			[MarshalAs(UnmanagedType.LPStr)] public string pszFile;
			[MarshalAs(UnmanagedType.LPStr)] public string pszHome;
			public int fsToolBarFlags;
			public int fNotExpanded;
			public int curNavType;
			public int tabpos;
			public int idNotify;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public byte[] tabOrder;
			public int cHistory;
			[MarshalAs(UnmanagedType.LPStr)] public string pszJump1;
			[MarshalAs(UnmanagedType.LPStr)] public string pszJump2;
			[MarshalAs(UnmanagedType.LPStr)] public string pszUrlJump1;
			[MarshalAs(UnmanagedType.LPStr)] public string pszUrlJump2;
			public RECT rcMinSize;
			public int cbInfoTypes;
			[MarshalAs(UnmanagedType.LPStr)] public string pszCustomTabs;
		}

		[DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpA", CharSet = CharSet.Ansi)]
		private static extern int HtmlHelpContext(int hwndCaller, string pszFile, uint uCommand, uint dwData);

		[DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpA", CharSet = CharSet.Ansi)]
		private static extern int HtmlHelpString(int hwndCaller, string pszFile, uint uCommand, string dwData);

		[DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpA", CharSet = CharSet.Ansi)]
		private static extern int HtmlHelpWinType(int hwndCaller, string pszFile, uint uCommand, ref HH_WINTYPE dwData);

		private HtmlHelpInterop()
		{
		}

		/// <summary>
		/// Opens the topic with the given map id.
		/// </summary>
		public static int HtmlHelp_HelpContext(int hwndCaller, string helpFile, uint topicId)
		{
			return HtmlHelpContext(hwndCaller, helpFile, HH_HELP_CONTEXT, topicId);
		}

		/// <summary>
		/// Returns the handle of the open help window of the window type, or 0 when there is none.
		/// </summary>
		public static int HtmlHelp_GetWinHandle(int hwndCaller, string helpFile, string windowType)
		{
			return HtmlHelpString(hwndCaller, helpFile, HH_GET_WIN_HANDLE, windowType);
		}

		/// <summary>
		/// Registers (or changes) a window type.
		/// </summary>
		public static int HtmlHelp_SetWinType(int hwndCaller, string helpFile, ref HH_WINTYPE winType)
		{
			winType.cbStruct = Marshal.SizeOf(typeof(HH_WINTYPE));
			return HtmlHelpWinType(hwndCaller, helpFile, HH_SET_WIN_TYPE, ref winType);
		}
	}
}
