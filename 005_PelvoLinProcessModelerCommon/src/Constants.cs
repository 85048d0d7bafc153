using System;

namespace PelvoLin.ProcessModeler.Common
{
	#region Common Constants
	/// <summary>
	/// These are const values, so assemblies that use them compile them in. Changing one needs
	/// those assemblies rebuilt.
	/// </summary>
	public sealed class Constants
	{
		#region Registry
		/// <summary>
		/// PM  : location in registry
		/// </summary>
		public const string PM_REGISTRY_SUBKEY = @"Software\itp commerce Ltd.\Process Modeler";
		
		/// <summary>
		/// TR  : location in registry
		/// </summary>
		public const string REPOSITORY_REGISTRY_SUBKEY = @"Software\itp commerce Ltd.\Team Repository\";

		/// <summary>
		/// Key for the operation cancelled message
		/// </summary>
		public const string OPERATION_CANCELLED   = "operation.cancelled";
		/// <summary>
		/// Registry keys.
		/// Culture: current culture ISO 
		/// Path   : installation path
		/// ITIL   : whether or not an ITIL copy has been installed
		/// SOX    : whether or not an SOX copy has been installed
		/// </summary>
		public const string REGISTRY_CULTURE = "Culture";
		/// <summary>
		/// These are value names, not subkeys. They are matched by name, so renaming one stops
		/// existing values from being found.
		/// </summary>
		public const string REGISTRY_PATH    = "Path";
		public const string REGISTRY_ITIL    = "ITIL";
		public const string REGISTRY_SOX     = "SOX";
		#endregion //Registry

		#region Progress form
		/// <summary>
		/// This key is used to identify a localized text for the Progress form button to cancel.
		/// </summary>
		public const string KEYS_PM_PROGRESS_FORM_BUTTON_CANCEL = "pm.progress.form.button.cancel";
		/// <summary>
		/// This key is used to identify a localized text for the Progress form button to close.
		/// </summary>
		public const string KEYS_PM_PROGRESS_FORM_BUTTON_CLOSE	= "pm.progress.form.button.close";
		#endregion //Progress form

		#region Headers color
		/// <summary>
		/// PM_COLOR_ORANGE_R: value of red for orange headers
		/// </summary>
		public const short PM_COLOR_ORANGE_R = 245;
		/// <summary>
		/// PM_COLOR_ORANGE_G: value of green for orange headers
		/// </summary>
		public const short PM_COLOR_ORANGE_G = 160;
		/// <summary>
		/// PM_COLOR_ORANGE_B: value of blue for orange headers
		/// </summary>
		public const short PM_COLOR_ORANGE_B = 35;
		#endregion
	}
	#endregion
}
