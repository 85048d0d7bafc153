using System.Reflection;

// The product's version: BuildInfo reads it, and licences are compared with its major number.
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]
[assembly: AssemblyProduct("Process Modeler")]
