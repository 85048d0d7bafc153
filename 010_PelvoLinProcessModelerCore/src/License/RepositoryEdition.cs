/*
 * A closed set of repository editions: the constructor is private, so the three static instances
 * are the only ones and can be compared by reference.
 */
using System;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// The edition of a repository licence.
	/// </summary>
	public sealed class RepositoryEdition
	{
		public static readonly RepositoryEdition Standard = new RepositoryEdition("Standard");
		public static readonly RepositoryEdition SOX = new RepositoryEdition("SOX");
		public static readonly RepositoryEdition Enterprise = new RepositoryEdition("Enterprise");

		private static readonly RepositoryEdition[] all = { Standard, SOX, Enterprise };

		private readonly string name;

		private RepositoryEdition(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Matches the name ignoring case, so "sox" gives SOX; an unknown or null name gives null.
		/// </summary>
		public static RepositoryEdition FromName(string name)
		{
			foreach (RepositoryEdition edition in all)
			{
				if (edition.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return edition;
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
