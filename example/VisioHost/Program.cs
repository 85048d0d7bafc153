// The host of the add-in: it does Visio's part and no more. It makes the Visio stand-in's
// application, creates the COM add-in by its ProgId (as Visio does for an add-in registered for
// it), tells it of the connection and of the finished start, opens the document named on the
// command line or a new one from the BPMN template, and shows a window with the menus and toolbars
// of the command bars, the stencil's masters and the active page's shapes. On close it tells the
// add-in of the shutdown and disconnection.
//
// usage: VisioHost [document.vsd] [--template name.vst] [--screenshot file.png]
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Win32;
using Visio = Microsoft.Office.Interop.Visio;

namespace VisioHost
{
	internal static class Program
	{
		/// <summary>The ProgId under which the add-in is registered for Visio.</summary>
		internal const string AddinProgId = "ProcessModelerVisioConnect.Connect";

		/// <summary>Visio's own settings: its search paths and the templates used last.</summary>
		private const string VisioKey = @"Software\Microsoft\Office\12.0\Visio";

		[STAThread]
		private static int Main(string[] args)
		{
			string documentName = null;
			string templateName = null;
			string screenshot = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--template" && i + 1 < args.Length)
					templateName = args[++i];
				else if (args[i] == "--screenshot" && i + 1 < args.Length)
					screenshot = args[++i];
				else
					documentName = args[i];
			}

			Application.EnableVisualStyles();
			Visio.Application application = new Visio.Application();
			string addinFolder = AppDomain.CurrentDomain.BaseDirectory;
			SetSearchPaths(application, addinFolder);

			IDTExtensibility2 addin = CreateAddin(AddinProgId, addinFolder);
			HostForm form = new HostForm(application, addin);
			Array custom = new object[0];
			if (addin != null)
			{
				addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
				addin.OnStartupComplete(ref custom);
			}

			// as Visio does, the document opens once the main window is on the screen
			string document = documentName != null ? Path.GetFullPath(documentName) : null;
			string template = document == null ? templateName ?? NewTemplate(application) : null;
			form.Shown += delegate { form.BeginInvoke(new MethodInvoker(delegate { OpenDocument(application, document, template); })); };

			form.Screenshot = screenshot;
			Application.Run(form);
			return 0;
		}

		/// <summary>Opens the document, or makes a new one from the template.</summary>
		private static void OpenDocument(Visio.Application application, string document, string template)
		{
			try
			{
				if (document != null)
					application.Documents.Open(document);
				else
					application.Documents.Add(template);
			}
			catch (COMException e)
			{
				MessageBox.Show(e.Message, "Visio", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Visio's search paths for templates, stencils and help as its settings hold them; the
		/// folder of the add-ins is searched too, as Visio searches the folders of its add-ins.
		/// </summary>
		private static void SetSearchPaths(Visio.Application application, string addinFolder)
		{
			string templates = "", stencils = "", help = "";
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VisioKey + @"\Application"))
			{
				if (key != null)
				{
					templates = Convert.ToString(key.GetValue("TemplatePath", ""));
					stencils = Convert.ToString(key.GetValue("StencilPath", ""));
					help = Convert.ToString(key.GetValue("HelpPath", ""));
				}
			}
			application.TemplatePaths = Join(templates, addinFolder);
			application.StencilPaths = Join(stencils, addinFolder);
			application.HelpPaths = Join(help, addinFolder);
		}

		private static string Join(string paths, string folder)
		{
			return paths.Length == 0 ? folder : paths + ";" + folder;
		}

		/// <summary>The template of a new drawing: the recent one, else the first in the template folders.</summary>
		internal static string NewTemplate(Visio.Application application)
		{
			return RecentTemplate() ?? FirstTemplate(application.TemplatePaths);
		}

		/// <summary>The template that Visio lists first among the recent ones, or null.</summary>
		private static string RecentTemplate()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VisioKey + @"\Recent Templates"))
			{
				string template = key == null ? null : key.GetValue("Template1") as string;
				return string.IsNullOrEmpty(template) ? null : template;
			}
		}

		/// <summary>
		/// The first template in the template folders and their sub-folders (Visio's categories of
		/// the New dialog), or an empty drawing ("") when there is none.
		/// </summary>
		private static string FirstTemplate(string templatePaths)
		{
			foreach (string folder in templatePaths.Split(';'))
			{
				if (folder.Length == 0 || !Directory.Exists(folder))
					continue;
				string[] templates = Directory.GetFiles(folder, "*.vst", SearchOption.AllDirectories);
				if (templates.Length > 0)
				{
					Array.Sort(templates, StringComparer.OrdinalIgnoreCase);
					return templates[0];
				}
			}
			return "";
		}

		/// <summary>
		/// Creates the add-in as COM would for its ProgId: the class of the assemblies in the
		/// add-ins folder that carries this ProgId and implements IDTExtensibility2.
		/// </summary>
		internal static IDTExtensibility2 CreateAddin(string progId, string folder)
		{
			foreach (string file in Directory.GetFiles(folder, "*.dll"))
			{
				try
				{
					AssemblyName.GetAssemblyName(file);
					Assembly.LoadFrom(file);
				}
				catch (BadImageFormatException)
				{
					// not a managed assembly
				}
				catch (FileLoadException)
				{
				}
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = Array.FindAll(e.Types, t => t != null);
				}
				foreach (Type type in types)
				{
					ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (attribute != null && attribute.Value == progId && typeof(IDTExtensibility2).IsAssignableFrom(type))
						return (IDTExtensibility2)Activator.CreateInstance(type);
				}
			}
			return null;
		}
	}
}
