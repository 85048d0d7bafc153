/*
 * Holds the numeric tags of the process menu, the process toolbar and the BPMN menu as private
 * constants of VisioMenu. Their ranges keep them apart from the shortcut menu ids of
 * CommandMenuConstants (below 2000) and from the repository tags (3000 to 3999).
 */
namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// The tags of the process menu entries (2000 to 2099), of the process toolbar buttons (2100
	/// to 2199) and of the BPMN menu entries (4000 to 4999) that the click handlers tell apart.
	/// </summary>
	public partial class VisioMenu
	{
		/// <summary>
		/// These are not in numeric order: about is 2002 and new diagram is 2001. Numbers 2016,
		/// 2028, 2033 and 2037 have no constant here.
		/// </summary>
		private const int ID_MENU_PROCESS_ABOUT = 2002;
		private const int ID_MENU_PROCESS_NEWDIAGRAM = 2001;
		private const int ID_MENU_PROCESS_IMPORT = 2003;
		private const int ID_MENU_PROCESS_EXPORT = 2004;
		/// <summary>
		/// ProcessMenuItemTagValue repeats 2005, 2006, 2007, 2019, 2022, 2027, 2035 and 2038 for
		/// the entries whose pressed state follows a window or a setting, so a changed number here
		/// has to change there too.
		/// </summary>
		private const int ID_MENU_PROCESS_EXPLORER = 2005;
		private const int ID_MENU_PROCESS_PE = 2006;
		private const int ID_MENU_PROCESS_VALIDATION = 2007;
		private const int ID_MENU_PROCESS_RUNVALIDATION = 2008;
		private const int ID_MENU_PROCESS_NEXT_ELEMENT = 2009;
		private const int ID_MENU_PROCESS_PREV_ELEMENT = 2010;
		private const int ID_MENU_PROCESS_PREFERENCES = 2011;
		private const int ID_MENU_PROCESS_LICENSE = 2012;
		private const int ID_MENU_PROCESS_HELP = 2013;
		private const int ID_MENU_PROCESS_DIAGRAMCONVERSION = 2014;
		private const int ID_MENU_PROCESS_ATTRIBUTES = 2015;
		private const int ID_MENU_PROCESS_BPELEXPORT = 2017;
		private const int ID_MENU_PROCESS_NUMBERINGOPTIONS = 2018;
		private const int ID_MENU_PROCESS_NUMBERING = 2019;
		private const int ID_MENU_PROCESS_PROCESSDOCUMENTATION = 2020;
		private const int ID_MENU_PROCESS_REPORT = 2021;
		private const int ID_MENU_PROCESS_ELEMENT_FINDER = 2022;
		private const int ID_MENU_TITLEBLOCK = 2023;
		private const int ID_MENU_PROCESS_HYPERLINKS = 2024;
		private const int ID_MENU_PROCESS_XPDLEXPORT = 2025;
		private const int ID_MENU_PROCESS_XLANGSEXPORT = 2026;
		private const int ID_MENU_PROCESS_SIMULATION = 2027;
		private const int ID_MENU_PROCESS_PLANNING = 2029;
		private const int ID_MENU_PROCESS_LOG_FILE = 2030;
		private const int ID_MENU_PROCESS_UNIQUECOPY = 2031;
		private const int ID_MENU_PROCESS_TEMPLATES = 2032;
		private const int ID_MENU_PROCESS_LAYOUT = 2034;
		private const int ID_MENU_PROCESS_SHOW_VIOLATION_ICONS = 2035;
		private const int ID_MENU_PROCESS_SIM_ENGINE = 2036;
		private const int ID_MENU_PROCESS_TRANSACTION = 2038;

		private const int ID_TOOLBUTTON_NEW_DIAGRAM = 2100;
		/// <summary>
		/// 2101 equals ProcessMenuItemTagValue.ToolbarAttributeExplorer and 2103 equals
		/// ToolbarProcessExplorer, while 2102 and 2104 match ToolbarElementFinder and
		/// ToolbarViolationList.
		/// </summary>
		private const int ID_TOOLBUTTON_PROCESSEXPLORER = 2101;
		private const int ID_TOOLBUTTON_ELEMENT_FINDER = 2102;
		private const int ID_TOOLBUTTON_PROCESSELEMENTS = 2103;
		private const int ID_TOOLBUTTON_VALIDATION = 2104;
		private const int ID_TOOLBUTTON_TRANSACTION = 2105;
		private const int ID_TOOLBUTTON_VALIDATE = 2106;
		private const int ID_TOOLBUTTON_PREV_ELEMENT = 2107;
		private const int ID_TOOLBUTTON_NEXT_ELEMENT = 2108;
		private const int ID_TOOLBUTTON_HELP = 2109;
		/// <summary>
		/// Lies in the toolbar range despite its MENU prefix, and equals
		/// ProcessMenuItemTagValue.ToolbarMoveContainerWithChild (2110), just as 2111 equals
		/// ToolbarVisioSimulator.
		/// </summary>
		private const int ID_MENU_MOVECONTAINERWITHCHILDS = 2110;
		private const int ID_TOOLBUTTON_SIMULATION = 2111;

		/// <summary>
		/// The BPMN menu counts from 4001 within its range of 4000 to 4999.
		/// </summary>
		private const int ID_MENU_BPMN_CONVERT = 4001;
		private const int ID_MENU_BPMN_IMPORT = 4002;
	}
}
