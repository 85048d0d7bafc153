/*
 * Hands out one shared helper for the Common library's localized strings, made on first use of
 * Instance from the resource base name and the executing assembly.
 */
using System.Reflection;

namespace PelvoLin.ProcessModeler.Common.Localization
{
	/// <summary>
	/// The localized strings of the Common library.
	/// </summary>
	public class CommonResourceHelper : ResourceHelper
	{
		private static CommonResourceHelper instance;

		/// <summary>
		/// Private, so Instance is the only way to get a helper.
		/// </summary>
		private CommonResourceHelper()
			: base("PelvoLin.ProcessModeler.Common.Resources.CommonResources", Assembly.GetExecutingAssembly())
		{
		}

		public static CommonResourceHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CommonResourceHelper();
				}
				return instance;
			}
		}
	}
}
