using System;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// A version of the product as licences name it; versions are ordered by their release.
	/// </summary>
	public sealed class Version : IComparable
	{
		public static readonly Version pm2 = new Version("pm2", "2.0", 20);
		public static readonly Version pm2_2 = new Version("pm2_2", "2.2", 22);
		public static readonly Version pm3 = new Version("pm3", "3.0", 30);
		public static readonly Version pm4 = new Version("pm4", "4.0", 40);

		private static readonly Version[] all = { pm2, pm2_2, pm3, pm4 };

		private readonly string name;
		private readonly string label;
		private readonly int order;

		private Version(string name, string label, int order)
		{
			this.name = name;
			this.label = label;
			this.order = order;
		}

		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Negative when this version is older than the other, 0 when it is the same, positive when
		/// it is newer. Anything that is not a version counts as older.
		/// </summary>
		public int CompareTo(object other)
		{
			Version version = other as Version;
			if (version == null)
			{
				return 1;
			}
			return order.CompareTo(version.order);
		}

		/// <summary>
		/// The version of the given name ("pm4"), or null.
		/// </summary>
		public static Version FromName(string name)
		{
			foreach (Version version in all)
			{
				if (version.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return version;
				}
			}
			return null;
		}

		/// <summary>
		/// The version whose major number is that of a build (4 for 4.0.x), or null.
		/// </summary>
		public static Version FromMajor(int major)
		{
			Version result = null;
			foreach (Version version in all)
			{
				if (version.order / 10 == major && (result == null || version.order < result.order))
				{
					result = version;
				}
			}
			return result;
		}

		public override string ToString()
		{
			return label;
		}
	}
}
