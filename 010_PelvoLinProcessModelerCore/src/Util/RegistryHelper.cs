using System;
using System.Collections;

using Microsoft.Win32;

using PelvoLin.ProcessModeler.Common.Util;
using CommonConstants = PelvoLin.ProcessModeler.Common.Constants;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// Reads and writes the settings of the running product in the current user's registry.
	/// A path is relative to the product's key: "License\ActivationKey" is the value
	/// ActivationKey of the subkey License; a path without a backslash names a value of the
	/// product's key itself.
	/// </summary>
	public sealed class RegistryHelper
	{
		private RegistryHelper()
		{
		}

		/// <summary>
		/// The keys of the preferences (the paths below Preferences) written since the last Flush,
		/// kept open and unflushed: the preferences are written entry by entry and flushed once
		/// (Preferences.StoreToRegistry). Under Mono a key is flushed when closed, and the first
		/// write after a flush starts a flush timer of three seconds; further writes to a key kept
		/// open start none. A value not yet flushed reaches the files by that timer, by the close
		/// of any other key opened on its path (a read), or at the process's exit (Mono's key
		/// handler flushes when finalized).
		/// </summary>
		private static readonly Hashtable preferenceKeys = new Hashtable();

		/// <summary>
		/// The product's key below HKEY_CURRENT_USER: the Process Modeler's, or the team
		/// repository's when that product runs.
		/// </summary>
		private static string BaseKeyPath
		{
			get
			{
				string path = (int)Product.ProductId == 0 ? CommonConstants.PM_REGISTRY_SUBKEY : CommonConstants.REPOSITORY_REGISTRY_SUBKEY;
				return path.TrimEnd('\\');
			}
		}

		/// <summary>
		/// Returns the data of the value at path, or null when the key or the value does not exist.
		/// </summary>
		public static object GetValueData(string path)
		{
			string keyPath;
			string valueName;
			Split(path, out keyPath, out valueName);

			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, false))
			{
				if (key == null)
				{
					return null;
				}
				return key.GetValue(valueName);
			}
		}

		/// <summary>
		/// Returns the data of the value at path as a string; an empty string when it does not exist.
		/// </summary>
		public static string GetStringValueDataOrEmpty(string path)
		{
			object data = GetValueData(path);
			return data == null ? string.Empty : data.ToString();
		}

		/// <summary>
		/// Writes value at path, creating the keys on the way. Integers are stored as DWORD,
		/// everything else as its string form. A preference is flushed by Flush, any other value
		/// as it is written.
		/// </summary>
		public static void SetValue(string path, object value)
		{
			string keyPath;
			string valueName;
			Split(path, out keyPath, out valueName);

			lock (preferenceKeys)
			{
				RegistryKey key = (RegistryKey)preferenceKeys[keyPath] ?? Registry.CurrentUser.CreateSubKey(keyPath);
				if (value is int)
				{
					key.SetValue(valueName, value, RegistryValueKind.DWord);
				}
				else
				{
					key.SetValue(valueName, value == null ? string.Empty : value.ToString(), RegistryValueKind.String);
				}
				if (path.TrimStart('\\').StartsWith(@"Preferences\", StringComparison.OrdinalIgnoreCase))
				{
					preferenceKeys[keyPath] = key;
				}
				else
				{
					key.Close();
				}
			}
		}

		/// <summary>
		/// Deletes the value at path; nothing happens when it does not exist.
		/// </summary>
		public static void ResetValue(string path)
		{
			string keyPath;
			string valueName;
			Split(path, out keyPath, out valueName);

			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
			{
				if (key != null)
				{
					key.DeleteValue(valueName, false);
					key.Flush();
				}
			}
		}

		/// <summary>
		/// Opens the subkey at path (relative to the product's key). A writable subkey is created
		/// when missing; a read-only one that is missing gives null. The caller closes the key.
		/// </summary>
		public static RegistryKey GetSubKey(string path, bool writable)
		{
			string keyPath = Combine(path);
			if (writable)
			{
				return Registry.CurrentUser.CreateSubKey(keyPath);
			}
			return Registry.CurrentUser.OpenSubKey(keyPath, false);
		}

		/// <summary>
		/// Writes the preferences written since the last Flush to their store now and closes their
		/// keys. Every other value is flushed as it is written.
		/// </summary>
		public static void Flush()
		{
			lock (preferenceKeys)
			{
				foreach (RegistryKey key in preferenceKeys.Values)
				{
					key.Flush();
					key.Close();
				}
				preferenceKeys.Clear();
			}
		}

		private static string Combine(string path)
		{
			path = (path ?? string.Empty).Trim('\\');
			return path.Length == 0 ? BaseKeyPath : BaseKeyPath + "\\" + path;
		}

		private static void Split(string path, out string keyPath, out string valueName)
		{
			path = (path ?? string.Empty).Trim('\\');
			int index = path.LastIndexOf('\\');
			if (index < 0)
			{
				keyPath = BaseKeyPath;
				valueName = path;
			}
			else
			{
				keyPath = Combine(path.Substring(0, index));
				valueName = path.Substring(index + 1);
			}
		}
	}
}
