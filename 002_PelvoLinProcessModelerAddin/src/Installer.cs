/*
 * Runs when the add-in is installed or uninstalled, because RunInstaller(true) lets the .NET
 * install framework find it. Install first loads a license from a .lic file into the
 * LicenseManager. It then fails setup if Visio's config file pins a 1.x runtime, and adds the
 * install folder to each Visio version's per-user help, stencil and template path lists. Last, it
 * copies settings from older Process Modeler registry keys and, if a Preferences key was filled,
 * repairs file preferences that point to missing files. Uninstall strips those paths from Visio
 * and deletes Start menu folders. The static flag updatePaths passes state from RecurseCopyKey to
 * Install, so the copy must run before CheckFilePaths.
 */
using System;

using System.IO;

using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.DirectoryServices;
using System.Text;
using Microsoft.Win32;
using System.Security.Principal;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;
using System.Windows.Forms;
using System.Xml;
using License = PelvoLin.ProcessModeler.Core.License.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// Installer of the Process Modeler add-in.
	/// </summary>
	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		#region New Changes

		/// <summary>
		/// True if the defaults must be copied from an older version of Process Modeler
		/// </summary>
		private static bool updatePaths = false;

		#endregion New Changes

		#region Constants

		/// <summary>
		/// Prefixes searched for in each line of a .lic file. The value taken is the text after the
		/// prefix's length, so a match only gives the right value when the prefix starts the line.
		/// </summary>
		private static string LICENSEE = "LicenseeName=";
		private static string KEY = "LicenseKey=";
		
		/// <summary>
		/// Registry paths inside one user's hive under HKEY_USERS. They begin with a backslash
		/// because they are appended directly after the SID from GetSid.
		/// </summary>
		private const string OFFICE_PATH_2007 = @"\Software\Microsoft\Office\12.0\Visio";
		private const string OFFICE_PATH_2003 = @"\Software\Microsoft\Office\11.0\Visio\Application";
		private const string OFFICE_PATH_2002 = @"\Software\Microsoft\Visio\Application";

		/// <summary>
		/// Value names for the semicolon-separated folder lists in Visio's Application keys. Both
		/// install and uninstall edit these lists.
		/// </summary>
		private const string STENCIL_PATH = "StencilPath";
		private const string TEMPLATE_PATH = "TemplatePath";
		private const string HELP_PATH = "HelpPath";
		private const string MRU_PATH = "MruTemplateFolder";
		/// <summary>
		/// Localized folder name. It is written to Visio's recent-template settings and used as a
		/// folder segment of the 2007 template path. On uninstall, a setting is cleared only when
		/// it still equals this value.
		/// </summary>
		private static readonly string MRU_VALUE = CoreResourceHelper.Instance.GetStringValue("pm.setup.visio.newdiagram.folder");
		private static string DIAGRAM_NAME = CoreResourceHelper.Instance.GetStringValue("pm.setup.visio.newdiagram");

		/// <summary>
		/// Value names under Visio 2007's Recent Templates key, holding the display name and the
		/// full .vst path.
		/// </summary>
		private const string FRIENDLY_NAME = "Friendly1";
		private const string TEMPLATE_2007_PATH = "Template1";
		private const string SUB_PATH_RECENT = "Recent Templates";
		private const string SUB_PATH_APPLICATION = "Application";

		private const string PREFERENCES = "Preferences";
		private const string WIZARD = "Wizard";
		private const string REPOSITORY = "Repository";

		/// <summary>
		/// Older product folder names. RemovePMInstallPathFromString drops any list entry
		/// containing one of them, ignoring case, whatever the current install path is.
		/// </summary>
		private const string PROCESS_MODELER_20_PATH = "Process Modeler 2.0";
		private const string PROCESS_MODELER_21_PATH = "Process Modeler 2.1";
		private const string PROCESS_MODELER_22_PATH = "Process Modeler 2.2";
		private const string PROCESS_MODELER = "Process Modeler";



		#endregion Constants
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Value names that RecurseCopyKey never copies from an older version's keys, so these
		/// settings are not carried over. Matching is exact and case-sensitive.
		/// </summary>
		private static string[] skippedEntries = new string[] {
		                                                       	"AttributeExplorerShowOnStartup",
		                                                       	"UseSequenceFlowForConnectorTool",
		                                                       	"AppearanceDefFillColor",
		                                                       	"AppearanceDefLineColor",
		                                                       	"AppearanceErrFillColor",
		                                                       	"AppearanceErrLineColor",
		                                                       	"AppearanceWarFillColor",
		                                                       	"AppearanceWarLineColor"
		                                                       };

		/// <summary>
		/// Entries which are files in the ProcessModeler Preferences. 
		/// </summary>
		private static Preferences.EntryId[] entries = new Preferences.EntryId[] {
		                                                                          	Preferences.EntryId.ExcelTemplateFile,
		                                                                          	Preferences.EntryId.HtmlExportCssFile,
		                                                                          	Preferences.EntryId.HtmlExportTemplateFile,
		                                                                          	Preferences.EntryId.DefaultWordTemplateFile,
		                                                                          	Preferences.EntryId.DefaultPowerPointTemplateFile,
		                                                                          	Preferences.EntryId.DefaultExcelTemplateFile,
		                                                                          	Preferences.EntryId.DefaultImportExportPath,
		                                                                          	Preferences.EntryId.LogFilePath,
		                                                                          	Preferences.EntryId.ProcessDocFile,
		                                                                          	Preferences.EntryId.ReportsFile,
		                                                                          	Preferences.EntryId.SimulationTemplatePath,
		                                                                          	Preferences.EntryId.TaskTypeIconManual,
		                                                                          	Preferences.EntryId.TaskTypeIconNone,
		                                                                          	Preferences.EntryId.TaskTypeIconReceive,
		                                                                          	Preferences.EntryId.TaskTypeIconReference,
		                                                                          	Preferences.EntryId.TaskTypeIconScript,
		                                                                          	Preferences.EntryId.TaskTypeIconSend,
		                                                                          	Preferences.EntryId.TaskTypeIconService,
		                                                                          	Preferences.EntryId.TaskTypeIconUser,
		                                                                          	Preferences.EntryId.TitleBlockBitmap,
		                                                                          	Preferences.EntryId.UserTemplateFile,
		                                                                          	Preferences.EntryId.XPDLExportTemplate
		                                                                          };

		#region Constructor, Dispose

		public Installer() : base()
		{
			// This call is required by the Designer.
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion Constructor, Dispose

		#region Install/Uninstall
		public override void Install(IDictionary stateSaver) 
		{
			// The base installer runs first. After that, an exception thrown by
			// CheckDotNetFrameworkVersion fails the install, but the license set just before it
			// has already been applied.
			base.Install(stateSaver);
			InstallEvaluationLicense();

			CheckDotNetFrameworkVersion();

			// GetInstallPath reads the installer context, so this needs an instance. The static
			// helpers below receive the path as an argument instead.
			string installPath = GetInstallPath();
			SetTemplatePaths(installPath);

			CopyPreferencesFromOlderProcessModeler();
			
			// updatePaths is only set inside RecurseCopyKey, which runs only for a Process Modeler
			// 2.2 key found by the copy above. The path check therefore only follows a copy into
			// an empty Preferences key.
			if(updatePaths)
			{
				CheckFilePaths();
			}

		}

		/// <summary>
		/// Looks for *.lic files in the folder named by the machine-wide "Executed" value. If the
		/// key or value is missing, the resulting exception is swallowed and no license is set.
		/// </summary>
		private static void InstallEvaluationLicense()
		{
			try
			{
				RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\almelix commerce Ltd.\Process Modeler", false);
				String path = Convert.ToString(key.GetValue("Executed"));

				DirectoryInfo d = new DirectoryInfo(path);
				// Only the first file returned is read. Both paths through the loop body end in
				// break, even when that file lacks a licensee or key line.
				foreach (FileInfo fi in d.GetFiles("*.lic"))
				{
					StreamReader sr = new StreamReader(fi.OpenRead());
					string licensee = null;
					string license = null;
					string line = sr.ReadLine();
					while (line != null) 
					{
						// Each field takes the last matching line. For example, "LicenseKey=ABC"
						// gives "ABC".
						if (line.Contains(LICENSEE))
							licensee = line.Substring(LICENSEE.Length);
						if (line.Contains(KEY))
							license = line.Substring(KEY.Length);
						line = sr.ReadLine();
					}
					sr.Close();

					if (licensee == null || license == null)
						break;
						
					Core.License.License l = new Core.License.License(licensee, license);
					LicenseManager.GetInstance().SetLicense(l);
					// An expired license is still kept, but switched to the free mode, and the
					// user sees the expiry date.
					if (LicenseManager.GetInstance().GetLicense().HasExpired())
					{
						LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.exception.expired") + " " + LicenseManager.GetInstance().GetLicense().ExpiresAt().ToShortDateString(), CoreResourceHelper.Instance.GetStringValue("pm.license.exception.expired.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					// Runs for any license read from the file, expired or not.
					RegistryHelper.ResetValue("License\\ActivationKey");

					break;
				}
				
			}
			catch (Exception)
			{
				// ignore
			}
		}

		/// <summary>
		/// Check if the given preference Entry should not be copied.
		/// </summary>
		/// <param name="entry">the preference entry</param>
		/// <returns>true if the entry should not be copied false otherwise.</returns>
		private static bool SkipPreferenceEntry(string entry)
		{
			foreach (string skipped in skippedEntries)
			{
				if (entry.Equals(skipped))
				{
					return true;
				}
			}
			return false;
			
		}

		/// <summary>
		/// Check if the files in Preferences referenced by a PM Entryid exists
		/// Otherwise build a new filePath, based on the insatllation path. 
		/// </summary>
		private static void CheckFilePaths()
		{
			// Each entry is checked inside its own try, so one failing entry does not stop the
			// rest.
			foreach(Preferences.EntryId entryId in entries)
			{
				try
				{
					
					CheckEntryId(entryId);
				}
				catch
				{
					//PME Paths are not always set. Ignoring
					
				}
			}
		}

		private static void CheckEntryId(Preferences.EntryId entryId)
		{
			// When the stored file is missing, the value is replaced by what GetString returns
			// with its second argument true. StoreToRegistry then writes that value back, so the
			// repair persists.
			if (!CheckFileExists(entryId))
			{
				//buils new filePath
				Preferences.Instance.SetString(entryId,Preferences.Instance.GetString(entryId, true));
				Preferences.Instance.StoreToRegistry(entryId);
				
			}
		}

		/// <summary>
		/// Check if the file in the preferences exists
		/// </summary>
		/// <param name="entryId">the id from the prefernces</param>
		/// <returns></returns>
		private static bool CheckFileExists(Preferences.EntryId entryId)
		{
			// The value is read with the second argument false. A relative path is joined to the
			// install path by plain concatenation, so any separator between them must come from
			// one of the two strings.
			string filePath = Preferences.Instance.GetString(entryId, false);
			if (!Path.IsPathRooted(filePath))
			{
				filePath = VisioDocumentHelper.GetInstallPath() + filePath;
			}
			return File.Exists(filePath);
		}

		/// <summary>
		/// For each Visio version whose key exists under the user's SID, adds installPath to the
		/// help, stencil and template lists, unless the list already contains it as a substring.
		/// That check keeps repeated installs from adding duplicates. For example, HelpPath
		/// "C:\Help" becomes "C:\Help;C:\PM" for installPath "C:\PM".
		/// </summary>
		public static void SetTemplatePaths(string installPath)
		{
			// All three version blocks share this one catch. An exception in an earlier block
			// therefore skips the blocks after it.
			try
			{
				// Vista uses Registry.User\SID, not Registry.CurrentUser
				string sid = GetSid(WindowsIdentity.GetCurrent().Name);

				RegistryKey rkRegKeyVisio;

				// OpenSubKey returns null for a version that is not present, and that version's
				// block is skipped.
				RegistryKey pmKeyVisio2007 = Registry.Users.OpenSubKey(sid + OFFICE_PATH_2007, true);
				RegistryKey pmKeyVisio2003 = Registry.Users.OpenSubKey(sid + OFFICE_PATH_2003, true);
				RegistryKey pmKeyVisio2002 = Registry.Users.OpenSubKey(sid + OFFICE_PATH_2002, true);

				if (pmKeyVisio2002 != null)
				{
					// The MRU folder is overwritten with MRU_VALUE, not appended to. The other
					// three lists get installPath appended after a semicolon.
					if(pmKeyVisio2002.GetValue(MRU_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2002.SetValue(MRU_PATH, MRU_VALUE);

					if(pmKeyVisio2002.GetValue(HELP_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2002.SetValue(HELP_PATH, pmKeyVisio2002.GetValue(HELP_PATH) + ";" + installPath);

					if(pmKeyVisio2002.GetValue(STENCIL_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2002.SetValue(STENCIL_PATH, pmKeyVisio2002.GetValue(STENCIL_PATH) + ";" + installPath);

					if(pmKeyVisio2002.GetValue(TEMPLATE_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2002.SetValue(TEMPLATE_PATH, pmKeyVisio2002.GetValue(TEMPLATE_PATH) + ";" + installPath);
				}

				if (pmKeyVisio2007 != null)
				{
					// Recent Templates

					rkRegKeyVisio = Registry.Users.OpenSubKey(sid + @"\Software\Microsoft\Office\12.0\Visio\" + SUB_PATH_RECENT, true);
					// The key returned by CreateSubKey is not kept, so the new key is opened again
					// with write access.
					if (rkRegKeyVisio == null)
					{
						pmKeyVisio2007.CreateSubKey(SUB_PATH_RECENT);
						rkRegKeyVisio = Registry.Users.OpenSubKey(sid + @"\Software\Microsoft\Office\12.0\Visio\" + SUB_PATH_RECENT, true);
					}
					if (rkRegKeyVisio.GetValue(FRIENDLY_NAME) == null || !rkRegKeyVisio.GetValue(FRIENDLY_NAME).ToString().Equals(MRU_VALUE))
						rkRegKeyVisio.SetValue(FRIENDLY_NAME ,MRU_VALUE);

					if (rkRegKeyVisio.GetValue(TEMPLATE_2007_PATH) == null || rkRegKeyVisio.GetValue(TEMPLATE_2007_PATH).ToString().IndexOf(installPath) < 0)
					{
						// Builds the path installPath\MRU_VALUE\DIAGRAM_NAME.vst. For example,
						// "C:\PM" with folder F and name N gives "C:\PM\F\N.vst".
						string visioTemplatePath = installPath + @"\" + MRU_VALUE + @"\" + DIAGRAM_NAME + ".vst"; 
						rkRegKeyVisio.SetValue(TEMPLATE_2007_PATH, visioTemplatePath);
					}
					

					// Registry for Application

					rkRegKeyVisio = Registry.Users.OpenSubKey(sid + @"\Software\Microsoft\Office\12.0\Visio\" + SUB_PATH_APPLICATION, true);
					// A missing value becomes installPath alone. An empty value gets no leading
					// separator, so "" becomes "C:\PM" while "X" becomes "X;C:\PM".
					if(rkRegKeyVisio.GetValue(HELP_PATH) == null)
						rkRegKeyVisio.SetValue(HELP_PATH, installPath);
					else if(rkRegKeyVisio.GetValue(HELP_PATH).ToString().IndexOf(installPath) < 0)
						rkRegKeyVisio.SetValue(HELP_PATH, rkRegKeyVisio.GetValue(HELP_PATH) + (rkRegKeyVisio.GetValue(HELP_PATH).ToString().Equals(String.Empty)? "":";") + installPath);

					if(rkRegKeyVisio.GetValue(STENCIL_PATH) == null)
						rkRegKeyVisio.SetValue(STENCIL_PATH, installPath);
					else if(rkRegKeyVisio.GetValue(STENCIL_PATH).ToString().IndexOf(installPath) < 0)
						rkRegKeyVisio.SetValue(STENCIL_PATH, rkRegKeyVisio.GetValue(STENCIL_PATH) + (rkRegKeyVisio.GetValue(STENCIL_PATH).ToString().Equals(String.Empty)? "":";") + installPath);
					
					if(rkRegKeyVisio.GetValue(TEMPLATE_PATH) == null)
						rkRegKeyVisio.SetValue(TEMPLATE_PATH, installPath);
					else if(rkRegKeyVisio.GetValue(TEMPLATE_PATH).ToString().IndexOf(installPath) < 0)
						rkRegKeyVisio.SetValue(TEMPLATE_PATH, rkRegKeyVisio.GetValue(TEMPLATE_PATH) + (rkRegKeyVisio.GetValue(TEMPLATE_PATH).ToString().Equals(String.Empty)? "":";") + installPath);
				}

				if (pmKeyVisio2003 != null)
				{
					// Visio
					if(pmKeyVisio2003.GetValue(MRU_PATH) == null || pmKeyVisio2003.GetValue(MRU_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2003.SetValue(MRU_PATH, MRU_VALUE);

					if(pmKeyVisio2003.GetValue(HELP_PATH) == null)
						pmKeyVisio2003.SetValue(HELP_PATH, installPath);
					else if(pmKeyVisio2003.GetValue(HELP_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2003.SetValue(HELP_PATH, pmKeyVisio2003.GetValue(HELP_PATH) + ";" + installPath);

					if(pmKeyVisio2003.GetValue(STENCIL_PATH) == null)
						pmKeyVisio2003.SetValue(STENCIL_PATH, installPath);
					else if(pmKeyVisio2003.GetValue(STENCIL_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2003.SetValue(STENCIL_PATH, pmKeyVisio2003.GetValue(STENCIL_PATH) + ";" + installPath);

					if(pmKeyVisio2003.GetValue(TEMPLATE_PATH) == null)
						pmKeyVisio2003.SetValue(TEMPLATE_PATH, installPath);
					else if(pmKeyVisio2003.GetValue(TEMPLATE_PATH).ToString().IndexOf(installPath) < 0)
						pmKeyVisio2003.SetValue(TEMPLATE_PATH, pmKeyVisio2003.GetValue(TEMPLATE_PATH) + ";" + installPath);
				}
			}
			catch
			{
				// ignore
			}

		}

		public override void Uninstall(IDictionary savedState) 
		{
			// Visio settings are cleaned first, then the Start menu folders. Each cleanup swallows
			// its own errors, so neither stops the other.
			base.Uninstall(savedState);

			// Visio 2007 / 2003 / 2002
			// Remove our template paths from Visio Registry
			RemoveProcessModelerPathFromVisio(GetInstallPath());
			RemoveAllStartMenuEntries();
		}

		/// <summary>
		/// Deletes, with its contents, the first folder in the user's Programs folder whose name
		/// contains "Process Modeler". It then forms a second path by replacing the Programs
		/// folder's grandparent name with the name of the CommonApplicationData folder's parent,
		/// and deletes the first matching folder there too.
		/// </summary>
		private void RemoveAllStartMenuEntries()
		{
			try
			{
				DirectoryInfo appDataFolder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
				DirectoryInfo programsFolder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Programs));

				foreach (DirectoryInfo directory in programsFolder.GetDirectories())
				{
					if (directory.Name.Contains(PROCESS_MODELER))
					{
						// break limits each location to one deleted folder, even if several names
						// match.
						directory.Delete(true);
						break;
					}
				}
				if (appDataFolder != null && programsFolder != null)
				{
					DirectoryInfo dataPath = new DirectoryInfo(programsFolder.FullName.Replace(programsFolder.Parent.Parent.Name, appDataFolder.Parent.Name));
					foreach (DirectoryInfo directory in dataPath.GetDirectories())
					{
						if (directory.Name.Contains(PROCESS_MODELER))
						{
							directory.Delete(true);
							break;
						}
					}
				}
			}
			catch
			{
				//Ignore
			}
		
		}


		/// <summary>
		/// Retrieves the installation directory of the .NET assembly
		/// </summary>
		/// <returns></returns>
		private string GetInstallPath()
		{ 
		
			// Example: "C:\Program Files\X\addin.dll" gives "C:\Program Files\X". Without a
			// separator (\ or /), or with one only at position 0, the whole value is returned.
			string path = Context.Parameters["assemblypath"];
			int subDirPos = path.LastIndexOfAny(new char[] { '\\', '/' });
			string installPath = path;
			if (subDirPos > 0)
			{
				installPath = path.Substring(0, subDirPos);
			}
			return installPath;
		}
		#endregion Install/Uninstall


		#region Registry Changes

		/// <summary>
		/// Removes the Process Modeler Path from the Visio Exe Path
		/// </summary>
		/// <param name="installPath">The installation path</param>
		private static void RemoveProcessModelerPathFromVisio(string installPath)
		{
			// Undoes SetTemplatePaths for each Visio version key found. A value is cleared only if
			// it still holds MRU_VALUE or still refers to installPath. The lists are filtered
			// through RemovePMInstallPathFromString. As in SetTemplatePaths, one exception skips
			// every block after it.
			try
			{
				// Vista uses Registry.Users\SID, not Registry.CurrentUser
				string sid = GetSid(WindowsIdentity.GetCurrent().Name);

				RegistryKey rkRegKeyVisio;

				RegistryKey pmKeyVisio2003 = Registry.Users.OpenSubKey(sid + OFFICE_PATH_2003, true);
				RegistryKey pmKeyVisio2002 = Registry.Users.OpenSubKey(sid + OFFICE_PATH_2002, true);
				RegistryKey pmKeyVisio2007 = Registry.Users.OpenSubKey(sid + OFFICE_PATH_2007, true);

				if (pmKeyVisio2002 != null)
				{
					// Values are set to an empty string rather than deleted, and only when they
					// still equal MRU_VALUE exactly.
					if(pmKeyVisio2002.GetValue(MRU_PATH).Equals(MRU_VALUE))
						pmKeyVisio2002.SetValue(MRU_PATH, String.Empty);

					String sValue = pmKeyVisio2002.GetValue(HELP_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					pmKeyVisio2002.SetValue(HELP_PATH, sValue);

					sValue = pmKeyVisio2002.GetValue(STENCIL_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					pmKeyVisio2002.SetValue(STENCIL_PATH, sValue);

					sValue = pmKeyVisio2002.GetValue(TEMPLATE_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					pmKeyVisio2002.SetValue(TEMPLATE_PATH, sValue);
				}

				if (pmKeyVisio2007 != null)
				{
					// Recent Templates

					rkRegKeyVisio = Registry.Users.OpenSubKey(sid + @"\Software\Microsoft\Office\12.0\Visio\" + SUB_PATH_RECENT, true);
					if (rkRegKeyVisio.GetValue(FRIENDLY_NAME).ToString().Equals(MRU_VALUE))
						rkRegKeyVisio.SetValue(FRIENDLY_NAME, string.Empty);

					// Template1 is cleared when its path contains installPath anywhere.
					if (rkRegKeyVisio.GetValue(TEMPLATE_2007_PATH).ToString().IndexOf(installPath) >= 0)
						rkRegKeyVisio.SetValue(TEMPLATE_2007_PATH, string.Empty);

					// Registry for Application

					rkRegKeyVisio = Registry.Users.OpenSubKey(sid + @"\Software\Microsoft\Office\12.0\Visio\" + SUB_PATH_APPLICATION, true);

					String sValue = rkRegKeyVisio.GetValue(HELP_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					rkRegKeyVisio.SetValue(HELP_PATH, sValue);

					sValue = rkRegKeyVisio.GetValue(STENCIL_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					rkRegKeyVisio.SetValue(STENCIL_PATH, sValue);

					sValue = rkRegKeyVisio.GetValue(TEMPLATE_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					rkRegKeyVisio.SetValue(TEMPLATE_PATH, sValue);
				}

				if (pmKeyVisio2003 != null)
				{

					if(pmKeyVisio2003.GetValue(MRU_PATH).Equals(MRU_VALUE))
						pmKeyVisio2003.SetValue(MRU_PATH, String.Empty);
					
					String sValue = pmKeyVisio2003.GetValue(HELP_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					pmKeyVisio2003.SetValue(HELP_PATH, sValue);

					sValue = pmKeyVisio2003.GetValue(STENCIL_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					pmKeyVisio2003.SetValue(STENCIL_PATH, sValue);

					sValue = pmKeyVisio2003.GetValue(TEMPLATE_PATH).ToString();
					RemovePMInstallPathFromString(ref sValue, installPath);
					pmKeyVisio2003.SetValue(TEMPLATE_PATH, sValue);
				}
			}
			catch (Exception)
			{
				// Keep it running (Some write permission missing ...)
			}
		}

		/// <summary>
		/// Removes a ProcessModler Reference to a given String
		/// </summary>
		/// <param name="s">Value to change</param>
		/// <param name="installPath">Install Path</param>
		private static void RemovePMInstallPathFromString(ref string s, string installPath)
		{
			// Splits on ';' and keeps entries that are not empty, not "\", and do not contain
			// installPath or an older product folder name, ignoring case. For example,
			// "C:\V;c:\pm\x;;\;D:\Process Modeler 2.1" with installPath "C:\PM" gives "C:\V". An
			// empty input gives "".
			String[] paths = s.Split(";".ToCharArray());
			String rampablePaths = string.Empty;
			foreach (string path in paths)
			{
				if (!path.Equals(string.Empty)
				    && !path.ToLower().Contains(installPath.ToLower())
				    && !path.ToLower().Contains(PROCESS_MODELER_20_PATH.ToLower())
				    && !path.ToLower().Contains(PROCESS_MODELER_21_PATH.ToLower())
				    && !path.ToLower().Contains(PROCESS_MODELER_22_PATH.ToLower())
				    && !(path.Equals("\\")))
				{
					// Each kept entry gets a trailing ';', which the step below removes, so the
					// result has no leading or trailing separator.
					rampablePaths = rampablePaths + path +";";
				}
			}
			s = rampablePaths;
			// remove the last ";"
			if (rampablePaths.Length > 0)
			{
				s = rampablePaths.Substring(0, rampablePaths.Length - 1);
			}
		}
		#endregion Registry Changes

		#region Copy old preferences

		/// <summary>
		/// Uses only the newest older version found, in the order 2.2, 2.1, 2.0. From 2.2, whole
		/// Preferences, Wizard and Repository subtrees are copied. From 2.1 or 2.0, only the values
		/// of the old Preferences key are copied, flat into the root of the main key. CreateSubKey
		/// opens the main key, creating it if absent.
		/// </summary>
		private static void CopyPreferencesFromOlderProcessModeler()
		{
			try
			{
				RegistryKey processModelerKey = Registry.CurrentUser.OpenSubKey(@"Software\almelix-commerce.com\Process Modeler 2.0\Preferences", false);
				RegistryKey processModelerKey21 = Registry.CurrentUser.OpenSubKey(@"Software\almelix-commerce.com\Process Modeler 2.1\Preferences", false);
				RegistryKey processModelerKey22 = Registry.CurrentUser.OpenSubKey(@"Software\almelix-commerce.com\Process Modeler 2.2", false);
				RegistryKey processModelerMainKey = Registry.CurrentUser.CreateSubKey(@"Software\almelix commerce Ltd.\Process Modeler");

				if (processModelerKey22 != null)
				{
					if (processModelerMainKey != null)
					{
						// Any exception, such as a missing source subkey, goes to the catch below
						// and skips the remaining copies. The error is only written to the
						// console.
						CopyKey(processModelerKey22, processModelerMainKey, PREFERENCES);
						CopyKey(processModelerKey22, processModelerMainKey, WIZARD);
						CopyKey(processModelerKey22, processModelerMainKey, REPOSITORY);
					}
				}
				else if (processModelerKey21 != null)
				{
					if (processModelerMainKey != null)
					{
						// Values are copied only into a main key that has none, so existing
						// settings are never overwritten.
						if ((processModelerMainKey.ValueCount == 0))
						{
							foreach (string valueName in processModelerKey21.GetValueNames())
							{
								Object val = processModelerKey21.GetValue(valueName);
								if (val != null)
								{
									processModelerMainKey.SetValue(valueName, val);
								}
							}
						}

					}
				}
				else if (processModelerKey != null)
				{
					//Old PM value is set.
					if ((processModelerMainKey != null) && (processModelerMainKey.ValueCount == 0))
					{
						foreach (string valueName in processModelerKey.GetValueNames())
						{
							Object val = processModelerKey.GetValue(valueName);
							if (val != null)
							{
								processModelerMainKey.SetValue(valueName, val);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.Out.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Copies a key from source to destination in the registry.
		/// </summary>
		/// <param name="sourceKey">RegistryKey possibly with subtree.</param>
		/// <param name="destinationKey">Destination, copy soruce will be added to it.
		/// If destination subkeys are empty it will be overwritten</param>
		/// <param name="keyNameToCopy">the name of the key which should be copied.
		/// It will be created in the destination if it does not exist.</param>
		/// <returns>True on success false on error</returns>
		public static bool CopyKey(RegistryKey sourceKey, RegistryKey destinationKey, String keyNameToCopy)
		{
			// The destination subkey is opened writable and created when absent. The return value
			// is always true; failures surface as exceptions to the caller.
			RegistryKey sourceSubKey = sourceKey.OpenSubKey(keyNameToCopy);
			RegistryKey destinationSubKey = destinationKey.OpenSubKey(keyNameToCopy,true);
			if (destinationSubKey == null) 
			{
				destinationSubKey = destinationKey.CreateSubKey(keyNameToCopy);
			}
			RecurseCopyKey(sourceSubKey, destinationSubKey);
			return true;
		}

		/// <summary>
		///  recursive copy of all subkeys and values
		/// </summary>
		/// <param name="sourceKey">RegistryKey possibly with subtree.</param>
		/// <param name="destinationKey">Destination, copy soruce will be added to it.
		/// If destination contains subkeys it will not be updated.
		///  If a sub key, which exists in the destination, has not subkeys it will be replced by
		/// the sub key of the source.</param>
		private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
		{
			// Values are written only into a destination key that has none yet, so keys the user
			// already has keep their values. Subkeys are still visited, so empty nested keys can
			// be filled. Each value keeps its registry type through GetValueKind.
			if (destinationKey.ValueCount == 0)
			{
				if (destinationKey.Name.Contains(PREFERENCES))
				{
					// Set before any value is copied, even if the source has none. Because the
					// test is a substring check on the full key name, nested keys under
					// Preferences trigger it too.
					updatePaths = true;
				}
				//For each value in the key, the value is copied to the new location.
				foreach (string valueName in sourceKey.GetValueNames())
				{
					if (!SkipPreferenceEntry(valueName))
					{
						Object val = sourceKey.GetValue(valueName);
						RegistryValueKind kind = sourceKey.GetValueKind(valueName);
						destinationKey.SetValue(valueName, val, kind);
					}
				}
			}
			//Recursively adds all source subkeys to destination if there are not already in there.
			foreach (string s in sourceKey.GetSubKeyNames())
			{
				RegistryKey tmpSource = sourceKey.OpenSubKey(s);
				// CreateSubKey opens an existing subkey or creates it, so existing destination
				// branches are merged, not replaced.
				RegistryKey tmpDest = destinationKey.CreateSubKey(s);
				RecurseCopyKey(tmpSource, tmpDest);
			}
		}
		#endregion Copy old preferences

		/// <summary>
		/// Returns the current SID of a Login
		/// Vista uses Registry.Users\SID, not Registry.CurrentUser
		/// </summary>
		/// <param name="strLogin">SID of birth. For Vista the SID is 
		/// liklely to be different.</param>
		/// <returns></returns>
		private static string GetSid(string strLogin)
		{
			string strSid = "";

			int posi = strLogin.IndexOf('\\');
			if (posi == -1)
				posi = strLogin.IndexOf('@');
				
			String strMachineDomain;
			String strAccount;

			if (posi != -1)
			{
				strMachineDomain = strLogin.Substring(0, posi);
				strAccount = strLogin.Substring(posi+1);
			}
			else
			{
				strMachineDomain = System.Environment.MachineName;
				strAccount = strLogin;
			}
		
			DirectoryEntry dEntry;
			try
			{
				dEntry = new DirectoryEntry("WinNT://" + strMachineDomain + "/" + strAccount);
				PropertyCollection props = dEntry.Properties;
				// The objectSid property is a byte array in the binary SID layout, which
				// ConvertByteToStringSid turns into "S-..." text.
				object ascii = props["objectSid"].Value;
				if (ascii != null)
				{
					strSid = ConvertByteToStringSid((Byte[])ascii);
				}
			}
			catch
			{
				// Incorrect SID is better than non running Addin
			}

			return(strSid);
		}

		/// <summary>
		/// Appends "S-", the revision from byte 0, and an authority value. Byte 7 then gives the
		/// number of sub-authorities, each read with BitConverter as a UInt32 at offset 8 + 4*i, so
		/// a count of 2 reads offsets 8 and 12. An exception, such as a short array, returns
		/// whatever was built so far.
		/// </summary>
		private static string ConvertByteToStringSid(Byte[] sidBytes)
		{
			StringBuilder strSid = new StringBuilder();
			strSid.Append("S-");

			try
			{
				// Add SID revision
				strSid.Append(sidBytes[0].ToString());

				// Test for max value - 2^48
				if ((sidBytes[6] != 0 || sidBytes[5] != 0))
				{
					string strTemp = String.Format("0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}",
						(Int16)sidBytes[1],
						(Int16)sidBytes[2],
						(Int16)sidBytes[3],
						(Int16)sidBytes[4],
						(Int16)sidBytes[5],
						(Int16)sidBytes[6]);
					strSid.Append("-");
					strSid.Append(strTemp);
				}
				else
				{
					// When bytes 5 and 6 are zero, the authority is the sum of bytes 1 to 4
					// shifted left by 0, 8, 16 and 24 bits.
					long strTemp = 
						Convert.ToInt32(sidBytes[1]) +
						Convert.ToInt32(sidBytes[2] << 8) +
						Convert.ToInt32(sidBytes[3] << 16) +
						Convert.ToInt32(sidBytes[4] << 24);
					strSid.Append("-");
					strSid.Append(strTemp.ToString());
				}

				int iSubAuths = Convert.ToInt32(sidBytes[7]);
				int iIter = 0;
				while (iIter < iSubAuths)
				{
					int iStart = 8 + (4 * iIter);
					UInt32 strTemp = BitConverter.ToUInt32(sidBytes, iStart);
					strSid.Append("-");
					strSid.Append(strTemp.ToString());
					iIter++;
				}
			}
			catch
			{
				// Incorrect SID is better than non running Addin
			}

			return(strSid.ToString());
		}
		
		/// <summary>
		/// Check the .Net version that Visio uses.
		/// No support for Framework 1.X
		/// </summary>
		public static void CheckDotNetFrameworkVersion()
		{
			// Reads "<Visio exe path>.config" and takes the version attribute of the first
			// requiredRuntime element. A version starting with "v1." (any case) shows a message
			// and throws, which fails Install. A missing exe path, file or element, or an
			// unreadable file, lets installation continue.
			string sVisioExePath = GetVisioExePath();

			if (sVisioExePath != null)
			{
				string sConfigFilePath = sVisioExePath + ".config";

				//If there is a config file make sure it uses .Net 2.0
				if (File.Exists(sConfigFilePath))
				{
					string sVersion;
					try
					{
						// Load the Visio.exe.config
						XmlDocument xmlDoc = new XmlDocument();
						// With XmlResolver set to null, Load does not fetch external resources
						// referenced by the config file.
						xmlDoc.XmlResolver = null;
						xmlDoc.Load(sConfigFilePath);

						XmlNodeList elemList = xmlDoc.GetElementsByTagName("requiredRuntime");

						if (elemList.Count == 0)
							return;

						// Determine the used Framework version
						XmlElement reqRuntime = (XmlElement) elemList[0];
						sVersion = reqRuntime.GetAttribute("version");
					}
					catch 
					{
						sVersion = null;
					}

					// Only 1.x version configs are not supported
					if (sVersion != null && sVersion.ToLower().StartsWith("v1."))
					{
						string sMsg = CoreResourceHelper.Instance.GetStringValue("pm.install.dotnetversion.notsupported.text");
						// The placeholders are filled with plain Replace, not String.Format, so
						// braces elsewhere in the resource text are left alone.
						sMsg = sMsg.Replace("{0}", sVersion);
						sMsg = sMsg.Replace("{1}", sConfigFilePath);

						MessageBox.Show(sMsg ,"",MessageBoxButtons.OK,MessageBoxIcon.Error);
						throw new Exception(CoreResourceHelper.Instance.GetStringValue("pm.install.dotnetversion.notsupported.exception"));
					}
				}
			}
		}
		/// <summary>
		/// Read the installation path of Visio-Exe-File
		/// </summary>
		/// <returns></returns>
		private static string GetVisioExePath()
		{
			try
			{
				// Get the CLSID of Visio-Application
				RegistryKey rkKeyVisio = Registry.ClassesRoot.OpenSubKey(@"CLSID\{00021A00-0000-0000-C000-000000000046}\InprocServer32", false);

				if (rkKeyVisio != null)
				{
					Object val = rkKeyVisio.GetValue("");
					return (string) val;
				}
			}
			catch 
			{
				//Visio EXE could not be found
			}
			return null;
		}

		/// <summary>
		/// Creates the container that Dispose releases when disposing is true.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Runs the preference copy and then the path check directly. Unlike Install, it calls
		/// CheckFilePaths whatever updatePaths holds.
		/// </summary>
		public void TestMethod()
		{
			CopyPreferencesFromOlderProcessModeler();
			CheckFilePaths();
		}
	}
}
