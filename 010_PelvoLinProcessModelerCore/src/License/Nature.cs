using System;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// The kind of a licence: for one user, for a site, an evaluation, an update of an earlier
	/// licence; the free edition and the missing licence are natures of their own.
	/// </summary>
	public sealed class Nature
	{
		public static readonly Nature Single = new Nature("Single");
		public static readonly Nature Site = new Nature("Site");
		public static readonly Nature Evaluation = new Nature("Evaluation");
		public static readonly Nature Update = new Nature("Update");
		public static readonly Nature Free = new Nature("Free");
		public static readonly Nature Unlicensed = new Nature("Unlicensed");

		private static readonly Nature[] all = { Single, Site, Evaluation, Update, Free, Unlicensed };

		private readonly string name;

		private Nature(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// The nature of the given name, or null.
		/// </summary>
		public static Nature FromName(string name)
		{
			foreach (Nature nature in all)
			{
				if (nature.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return nature;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
