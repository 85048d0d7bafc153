using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>The events of the repository's (NHibernate) proxies and how much of them the log records.</summary>
	public static class ProxyEvents
	{
		/// <summary>The log levels of the proxy events: the levels of PMLogger.</summary>
		public enum HibernateProxiesLevels
		{
			HibernateProxiesOff = PMLogger.LogLevels.Off
		}
	}
}
