using System;
using System.Reflection;

using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// The string resources of the core library (keys pm.*, pmr.*, ...), read by key for the
	/// current UI culture.
	/// </summary>
	public class CoreResourceHelper : ResourceHelper
	{
		/// <summary>
		/// Base name under which Util/Resources/Core.resx is embedded.
		/// </summary>
		public const string RESOURCE_BASE_NAME = "PelvoLin.ProcessModeler.Core.Util.Resources.Core";

		private static CoreResourceHelper instance;
		private static readonly object instanceLock = new object();

		private CoreResourceHelper()
			: base(RESOURCE_BASE_NAME, typeof(CoreResourceHelper).Assembly)
		{
		}

		public static CoreResourceHelper Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = new CoreResourceHelper();
					}
					return instance;
				}
			}
		}
	}
}
