using System;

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
		/// everything else as its string form.
		/// </summary>
		public static void SetValue(string path, object value)
		{
			string keyPath;
			string valueName;
			Split(path, out keyPath, out valueName);

			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
			{
				if (value is int)
				{
					key.SetValue(valueName, value, RegistryValueKind.DWord);
				}
				else
				{
					key.SetValue(valueName, value == null ? string.Empty : value.ToString(), RegistryValueKind.String);
				}
				key.Flush();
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
		/// Writes the product's settings to their store now.
		/// </summary>
		public static void Flush()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseKeyPath, true))
			{
				if (key != null)
				{
					key.Flush();
				}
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
