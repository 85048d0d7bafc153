/*
 * Keeps a set of named database connection configurations loaded from the Windows registry, under
 * a client or admin branch that the static configuration type picks when an instance is built. The
 * constructor clears the in-memory table and reloads it from the registry. Insert and delete
 * change only that table, and StoreToRegistry rewrites the registry branch from it. The active
 * connection id is static and shared by every instance, while each instance has its own default
 * id; GetActiveConnectionConfig works out the active entry from the two. Set IsAdmin before
 * constructing an instance, because the constructor fixes the branch path.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Database.Configuration
{
	/// <summary>
	/// ConnectionConfigurations.
	/// </summary>
	public sealed class ConnectionConfigurations
	{		
		/// <summary>
		/// IsClient.
		/// </summary>
		public static bool IsClient
		{
            get { return configurationType == ConfigurationType.Client; }
		}

		/// <summary>
		/// IsAdmin.
		/// </summary>
		public static bool IsAdmin
		{
            get { return configurationType == ConfigurationType.Admin; }
			// Any false value switches back to Client. Only instances constructed afterwards are
			// affected, because registryBase is chosen in the constructor.
			set { if(value) configurationType = ConfigurationType.Admin; else configurationType = ConfigurationType.Client; }
		}
		
        private enum ConfigurationType
        {
            Client,
            Admin
        }

        /// <summary>
        /// Shared by all instances. It starts as Client, so instances read the client branch unless
        /// IsAdmin is set to true first.
        /// </summary>
        private static ConfigurationType configurationType = ConfigurationType.Client;

		private string registryBase;
		/// <summary>
		/// Static, so a connection made active through one instance stays active for every later
		/// instance, including the instances built each time a transport class reads TableName.
		/// </summary>
		private static string activeConnectionConfigId = string.Empty;
		/// <summary>
		/// Maps a connection id string to its ConnectionConfig.
		/// </summary>
		private Hashtable connectionConfigRegistry = new Hashtable();
		private string defaultConnectionConfigId = string.Empty;
		

		/// <summary>
		/// ConnectionConfigurations.
		/// </summary>
		public ConnectionConfigurations()
		{
			if (configurationType == ConfigurationType.Admin)
			{
				this.registryBase = "Repository\\Admin\\Connections\\";
			}
			else
			{
				this.registryBase = "Repository\\Client\\Connections\\";
			}
			this.LoadFromRegistry();
		}		

		/// <summary>
		/// IsEmpty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return(this.connectionConfigRegistry.Count == 0);
			}
		}

		/// <summary>
		/// ConnectionConfigs.
		/// </summary>
		public ICollection ConnectionConfigs
		{
			get
            {
                return this.connectionConfigRegistry.Values;
            }
		}

		/// <summary>
		/// GetConnectionConfig.
		/// </summary>
		public ConnectionConfig GetConnectionConfig(string id)
		{
			// Returns null rather than throwing when no entry has this id.
			if (this.connectionConfigRegistry.Contains(id))
			{
				return (ConnectionConfig) this.connectionConfigRegistry[id];
			}

			return null;
		}

		/// <summary>
		/// DeleteConnectionConfig.
		/// </summary>
		public void DeleteConnectionConfig(string id)
		{			
			if(this.connectionConfigRegistry.Contains(id))
			{
				this.connectionConfigRegistry.Remove(id);
			}
		}

		/// <summary>
		/// InsertConnectionConfig.
		/// </summary>
		public void InsertConnectionConfig(ConnectionConfig connection)
		{			
			// Replaces any entry with the same Id. The change stays in memory until
			// StoreToRegistry is called.
			this.connectionConfigRegistry[connection.Id] = connection;
		}

		/// <summary>
		/// DefaultConnectionConfigId.
		/// </summary>
		public string DefaultConnectionConfigId
		{
			get 
            {
                return this.defaultConnectionConfigId; 
            }
			set 
            {
                this.defaultConnectionConfigId = value; 
            }
		}

		/// <summary>
		/// GetActiveConnectionConfig.
		/// </summary>
		public ConnectionConfig GetActiveConnectionConfig()
		{
			// Resolution order is the current active id, then the default id, then the first entry
			// the table enumerates, then an EmptyConnectionConfig. Example: the active id is "x",
			// which is not loaded, and the default "a" is loaded, so the active id becomes "a" and
			// that entry is returned.
			if (activeConnectionConfigId == string.Empty || !this.connectionConfigRegistry.Contains(activeConnectionConfigId))
			{
				activeConnectionConfigId = this.defaultConnectionConfigId;
			}

			if (this.connectionConfigRegistry.Contains(activeConnectionConfigId))
			{
				return (ConnectionConfig) this.connectionConfigRegistry[activeConnectionConfigId];
			}
			else
			{
				// Hashtable enumeration order is unspecified, so which entry is picked here is not
				// fixed. The loop returns on its first pass.
				foreach(ConnectionConfig connection in this.connectionConfigRegistry.Values)
				{
					activeConnectionConfigId = connection.Id;
					return connection;
				}
			}

			// Reached only when the table is empty. The active id is cleared so that a later call
			// starts again from the default.
			activeConnectionConfigId = string.Empty;
            return new EmptyConnectionConfig();
        }

		/// <summary>
		/// ActiveConnectionConfigId.
		/// </summary>
		public static string ActiveConnectionConfigId
		{
			get { return activeConnectionConfigId; }
			set { activeConnectionConfigId = value; }
		}		

		/// <summary>
		/// LoadFromRegistry.
		/// </summary>
		private void LoadFromRegistry()
		{
			// Because the table is cleared first, entries that were inserted but not stored are
			// lost on reload.
			this.connectionConfigRegistry.Clear();

			try
			{
				// Read before the subkey is opened: under Mono, reading a value closes the key
				// handle that is open on the same path.
				string defaultId = RegistryHelper.GetStringValueDataOrEmpty(this.registryBase + @"\Default");
				RegistryKey subKey = RegistryHelper.GetSubKey(this.registryBase, false);
				
				if (subKey != null)
				{
					// The stored default is applied only when the connections key exists.
					this.defaultConnectionConfigId = defaultId;
						
					foreach(string id in subKey.GetSubKeyNames())
					{
						ConnectionConfig connectionConfig = ConnectionConfigFactory.Instance.MakeFromRegistry(this.registryBase, id);

						if (connectionConfig != null)
						{
							// When no default was stored, the id of the first subkey that builds
							// successfully, in GetSubKeyNames order, becomes the default. Subkeys
							// for which the factory returns null are skipped.
							if(this.connectionConfigRegistry.Count == 0 && this.defaultConnectionConfigId == string.Empty)
							{
								this.defaultConnectionConfigId = id;
							}
							
							this.connectionConfigRegistry[id] = connectionConfig;
						}
					}
				}
			}
			catch(Exception e)
			{
				// Errors are logged and swallowed, so the table keeps whatever entries loaded
				// before the failure.
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}						
		}

		/// <summary>
		/// StoreToRegistry.
		/// </summary>
		public void StoreToRegistry()
		{
			try
			{					
				RegistryKey subKey = RegistryHelper.GetSubKey(this.registryBase, true);
					
				if (subKey != null)
				{
					// Every existing connection subkey is removed first so that deleted entries do
					// not survive. The whole table is then written back.
					foreach(string name in subKey.GetSubKeyNames())
					{
						subKey.DeleteSubKeyTree(name);
					}
				}
		
				RegistryHelper.SetValue(this.registryBase + @"\Default", this.defaultConnectionConfigId);

				foreach(ConnectionConfig connectionConfig in this.connectionConfigRegistry.Values)
				{
					connectionConfig.Store(this.registryBase);
				}
			}
			catch(Exception e)
			{
				// The exception is not rethrown, so callers cannot tell whether the store
				// completed.
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}
		}
	}
}
