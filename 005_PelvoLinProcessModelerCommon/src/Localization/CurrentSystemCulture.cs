/*
 * Lazily creates one shared object whose culture is a copy of the thread's current culture, taken
 * when Reset last ran.
 */
using System.Globalization;

namespace PelvoLin.ProcessModeler.Common.Localization
{
	public class CurrentSystemCulture
	{
		#region Attributes

		private static CurrentSystemCulture instance;

		/// <summary>
		/// Static, so every instance reads and writes the same culture value.
		/// </summary>
		private static CultureInfo   cultureInfo;

		#endregion


		#region Constructor

		private CurrentSystemCulture()
		{
		}

		#endregion


		#region Properties

		public static CurrentSystemCulture Instance
		{
			get
			{
				if (instance == null)
				{
					Reset();
				}             
				return instance;
			}
		}

		public static void Reset()
		{
			instance = new CurrentSystemCulture();
			// Clone takes a snapshot, so later changes to CurrentCulture are not seen until Reset
			// runs again.
			instance.CultureInfo = 
				(CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();            
		}

		public CultureInfo CultureInfo
		{
			get
			{
				return cultureInfo;
			}
			set
			{
				cultureInfo = value;
			}
		}

		#endregion


	}
}
