namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// The ids of the entries of the shape and page shortcut menus (the tags of their buttons,
	/// which the click handler tells apart: 0 to 999 for shapes, 1000 to 1999 for pages) and the
	/// face ids that some of them share with toolbar buttons.
	/// </summary>
	public class CommandMenuConstants
	{
		public const int CMDID_OPEN_ATTRIBUTEWINDOW = 4;
		public const int CMDID_VERTICAL_ORIENTATION = 5;
		public const int CMDID_HORIZONTAL_ORIENTATION = 6;
		public const int CMDID_GO_TO_SHEET = 9;
		public const int CMDID_ATTACH_SUBPROCESS = 12;
		public const int CMDID_DETACH_SUBPROCESS = 13;
		public const int CMDID_GO_TO_LINK_PARTNER = 14;
		public const int CMDID_ATTACH_LINK_PARTNER = 15;
		public const int CMDID_DETACH_LINK_PARTNER = 16;
		public const int CMDID_IS_REPOSITORY_IDENTICAL_WITH = 17;
		public const int CMDID_REFER_SUBPROCESS = 18;
		public const int CMDID_UNREFER_SUBPROCESS = 19;
		public const int CMDID_REFER_TASK = 20;
		public const int CMDID_UNREFER_TASK = 21;
		public const int CMDID_GO_TO_IDENTICAL = 22;
		public const int CMDID_PROJECT_BPEL = 23;
		public const int CMDID_ATTACH_EVENT_ACTIVITY = 24;
		public const int CMDID_DETACH_EVENT_ACTIVITY = 25;
		public const int CMDID_DETACH_IDENTITY = 29;
		public const int CMDID_GATEWAY_CONDITIONS = 30;
		public const int CMDID_GO_TO_REFERENCE = 31;
		public const int CMDID_GO_TO_TASKREF = 32;
		public const int CMDID_OPEN_TITLEBLOCK_FORM = 33;
		public const int CMDID_CONNECTION_FLIP_DIRECTION = 35;
		public const int CMDID_PROJECT_XPDL = 36;
		public const int CMDID_PROJECT_XLANGS = 37;
		public const int CMDID_SHOW_REFERENCINGELEMENTS = 38;
		public const int CMDID_ADD_BREAKPOINT = 39;
		public const int CMDID_REMOVE_BREAKPOINT = 40;
		public const int CMDID_OPEN_REFERENCED_SUBPROCESS = 43;

		// converting the selected shapes into shapes of another type
		public const int CMDID_CONVERT_TO_TASK = 500;
		public const int CMDID_CONVERT_TO_EXPANDEDSUBPROCESS = 501;
		public const int CMDID_CONVERT_TO_COLLAPSEDSUBPROCESS = 502;
		public const int CMDID_CONVERT_TO_LANE = 503;
		public const int CMDID_CONVERT_TO_POOL = 504;
		public const int CMDID_CONVERT_TO_STARTEVENT = 505;
		public const int CMDID_CONVERT_TO_INTERMEDIATEEVENT = 506;
		public const int CMDID_CONVERT_TO_ENDEVENT = 507;
		public const int CMDID_INT_EVENT_CATCHING = 508;
		public const int CMDID_INT_EVENT_THROWING = 509;

		// Lists of values: the first entry has the id of the list, the next ones count up. The
		// event triggers and results (600 to 609), association directions (620 to 629) and task
		// types (630 to 639) count from the attribute window's id plus their shift.
		public const int CMDIDSHIFT_TGGRES = 596;
		public const int CMDID_TSKDTLS = 610;
		public const int CMDIDSHIFT_ASSDIR = 616;
		public const int CMDIDSHIFT_TT = 626;
		public const int CMDID_PREDEFINED_LABELS = 640;

		public const int CMDID_LOOPTYPE_NONE = 670;
		public const int CMDID_LOOPTYPE_STANDARD = 671;
		public const int CMDID_LOOPTYPE_PARALLEL = 672;
		public const int CMDID_SUBPROCESS_ISATRANSACTION = 673;
		public const int CMDID_SUBPROCESS_ISADHOC = 674;
		public const int CMDID_SEQFLOW_COND_NONE = 675;
		public const int CMDID_SEQFLOW_COND_DEFAULT = 676;
		public const int CMDID_SEQFLOW_COND_EXPRESSION = 677;
		public const int CMDID_DATAOBJECTSTATE = 678;
		public const int CMDID_DOCUMENTATION = 679;

		// face ids of the entries that look like the matching toolbar buttons
		public const int TOOLBARREF_OPENATTRIBUTEWINDOW = 6200;
		public const int TOOLBARREF_DOCUMENTATION = 6990;
	}
}
