using System;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// The database system a repository licence is bound to. Its name is the connection type in
	/// upper case ("MYSQL"), as the repository reports it.
	/// </summary>
	public sealed class RdbmsType
	{
		public static readonly RdbmsType MSSQL = new RdbmsType("MSSQL", "Microsoft SQL Server");
		public static readonly RdbmsType Oracle = new RdbmsType("ORACLE", "Oracle");
		public static readonly RdbmsType MySQL = new RdbmsType("MYSQL", "MySQL");

		private static readonly RdbmsType[] all = { MSSQL, Oracle, MySQL };

		private readonly string name;
		private readonly string label;

		private RdbmsType(string name, string label)
		{
			this.name = name;
			this.label = label;
		}

		public string GetName()
		{
			return name;
		}

		public static RdbmsType FromName(string name)
		{
			foreach (RdbmsType type in all)
			{
				if (type.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return type;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return label;
		}
	}
}
