using System;
using System.Reflection;

using LicenseVersion = PelvoLin.ProcessModeler.Core.License.Version;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// The version and build of the running product, read from the core assembly.
	/// </summary>
	public class BuildInfo
	{
		public const string ProductName = "Process Modeler";

		private static BuildInfo instance;

		private readonly System.Version assemblyVersion;

		private BuildInfo()
		{
			assemblyVersion = typeof(BuildInfo).Assembly.GetName().Version;
		}

		public static BuildInfo GetInstance()
		{
			if (instance == null)
			{
				instance = new BuildInfo();
			}
			return instance;
		}

		/// <summary>
		/// The product version that licences are compared with: the licence version of the
		/// build's major number.
		/// </summary>
		public static LicenseVersion SWVersion
		{
			get
			{
				return LicenseVersion.FromMajor(GetInstance().assemblyVersion.Major);
			}
		}

		/// <summary>
		/// The build number, e.g. "4.0.0.0".
		/// </summary>
		public override string ToString()
		{
			return ToString(false);
		}

		/// <summary>
		/// With details, the product name, version and build, e.g.
		/// "Process Modeler 4.0 (Build 4.0.0.0)".
		/// </summary>
		public string ToString(bool detailed)
		{
			if (!detailed)
			{
				return assemblyVersion.ToString();
			}
			return ProductName + " " + assemblyVersion.Major + "." + assemblyVersion.Minor + " (Build " + assemblyVersion + ")";
		}
	}
}
