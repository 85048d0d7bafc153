// The repository connection of a new machine, as a user enters it in the repository options: the
// MariaDB that scripts/database.sh starts (127.0.0.1, PMREP_* or their defaults) becomes the
// client's default connection, unless connections are stored already.
using System;
using PelvoLin.ProcessModeler.Database.Configuration;

static class Connection
{
	static int Main()
	{
		ConnectionConfigurations configurations = new ConnectionConfigurations();
		if (!configurations.IsEmpty)
			return 0;
		MySqlConnectionConfig connection = new MySqlConnectionConfig("pmrep", "pmrep on this machine", "127.0.0.1",
			Setting("PMREP_DATABASE", "pmrep"), Setting("PMREP_USER", "pmrep"), Setting("PMREP_PASSWORD", "pmrep"), Setting("PMREP_PORT", "3306"));
		connection.SchemaName = connection.Database;
		configurations.InsertConnectionConfig(connection);
		configurations.DefaultConnectionConfigId = connection.Id;
		configurations.StoreToRegistry();
		Console.WriteLine("repository connection: " + connection.Server + ":" + Setting("PMREP_PORT", "3306"));
		return 0;
	}

	private static string Setting(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}
}
