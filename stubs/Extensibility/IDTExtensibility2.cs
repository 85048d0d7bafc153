// Stand-in for the Extensibility assembly (IDTExtensibility2, ext_ConnectMode, ext_DisconnectMode):
// the interface through which Visio loads a COM add-in and tells it of connection and shutdown.
using System;

namespace Extensibility
{
	/// <summary>How the host loaded the add-in.</summary>
	public enum ext_ConnectMode
	{
		ext_cm_AfterStartup = 0,
		ext_cm_Startup = 1
	}

	/// <summary>Why the host unloads the add-in.</summary>
	public enum ext_DisconnectMode
	{
		ext_dm_HostShutdown = 0,
		ext_dm_UserClosed = 1
	}

	/// <summary>The calls a host makes on a COM add-in during its life.</summary>
	public interface IDTExtensibility2
	{
		void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}
