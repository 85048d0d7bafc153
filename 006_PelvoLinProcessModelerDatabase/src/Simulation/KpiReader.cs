using System;
using System.Collections;
using System.Data;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Database.Simulation
{
	/// <summary>
	/// Reads KPIs for the simulation from an external source: a connection string and the command
	/// (SQL or the select of a table or sheet) that the source runs.
	/// </summary>
	public abstract class KpiReader
	{
		private string connection;
		private string command;

		protected KpiReader(string connection, string command)
		{
			this.connection = connection;
			this.command = command;
		}

		public string Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		public string Command
		{
			get { return command; }
			set { command = value; }
		}

		/// <summary>Runs command on a new connection to the source and returns its result.</summary>
		protected abstract DataSet GetDataSet(string connection, string command);

		/// <summary>The tables (or sheets) of the source that can hold KPIs.</summary>
		public abstract ICollection GetTabelNames();

		/// <summary>
		/// Runs the command once and tells how many rows and columns it gave, or why it failed.
		/// </summary>
		public ICollection TestCommand()
		{
			ArrayList log = new ArrayList();
			try
			{
				DataSet dataSet = GetDataSet(connection, command);
				if (dataSet == null || dataSet.Tables.Count == 0)
				{
					log.Add(new LogItem(true, "The command returned no table."));
				}
				else
				{
					DataTable table = dataSet.Tables[0];
					log.Add(new LogItem(false, "The command returned " + table.Rows.Count + " rows with " + table.Columns.Count + " columns."));
				}
			}
			catch (Exception e)
			{
				log.Add(new LogItem(true, e.Message));
			}
			return log;
		}

		/// <summary>One line of the reader's log: a message, shown in red when it is an error.</summary>
		public class LogItem
		{
			private readonly bool isError;
			private readonly string message;

			public LogItem(bool isError, string message)
			{
				this.isError = isError;
				this.message = message;
			}

			public bool IsError
			{
				get { return isError; }
			}

			public Color Color
			{
				get { return isError ? Color.Red : Color.Black; }
			}

			public override string ToString()
			{
				return message;
			}
		}
	}
}
