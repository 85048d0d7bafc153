// The install step of the add-in, as an install tool runs it (Mono's installutil cannot create the
// add-in's installer): every [RunInstaller(true)] installer of the assembly named on the command
// line is installed and committed, with the assembly's full path as "assemblypath".
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

static class Install
{
	static int Main(string[] args)
	{
		string path = Path.GetFullPath(args[0]);
		Assembly assembly = Assembly.LoadFrom(path);
		foreach (Type type in assembly.GetTypes())
		{
			RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
			if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
				continue;
			Installer installer = (Installer)Activator.CreateInstance(type);
			installer.Context = new InstallContext();
			installer.Context.Parameters["assemblypath"] = path;
			IDictionary state = new Hashtable();
			installer.Install(state);
			installer.Commit(state);
			Console.WriteLine("installed: " + type.FullName);
		}
		return 0;
	}
}
