using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;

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

		/// <summary>
		/// Runs the command and takes its KPIs into the elements of the diagram: the first column
		/// names the element (its id or its name), every other column is a KPI, headed by the name
		/// of its system defined attribute (KPICost, KPIDurationActiveTime, KPIDurationWaitTime,
		/// Simulation_Probability, ...). Durations are seconds or "h:mm:ss"; the active and the wait
		/// time make up the element's KPI duration. The log tells which column went to which
		/// attribute, what could not be found or read, and how many elements took values.
		/// </summary>
		public ICollection ReadKPIs(BPMNDiagram diagram)
		{
			ArrayList log = new ArrayList();
			DataTable table;
			try
			{
				DataSet dataSet = GetDataSet(connection, command);
				if (dataSet == null || dataSet.Tables.Count == 0)
				{
					log.Add(new LogItem(true, "The command returned no table."));
					return log;
				}
				table = dataSet.Tables[0];
			}
			catch (Exception e)
			{
				log.Add(new LogItem(true, e.Message));
				return log;
			}

			// the KPI of each column; null for a column that names no attribute
			SystemDefinedAttribute.AttributeType?[] types = new SystemDefinedAttribute.AttributeType?[table.Columns.Count];
			for (int column = 1; column < table.Columns.Count; column++)
			{
				string header = table.Columns[column].ColumnName.Trim();
				try
				{
					types[column] = SystemDefinedAttribute.NameToType(header, true);
					log.Add(new LogItem(false, string.Format(CoreResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_SIMULATION_LOG_INPUT_MAPPING), header, types[column])));
				}
				catch (ArgumentException)
				{
					log.Add(new LogItem(true, string.Format(CoreResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_SIMULATION_LOG_INPUT_ATTRIBUTE), header)));
				}
			}

			int imported = 0;
			foreach (DataRow row in table.Rows)
			{
				string name = Convert.ToString(row[0], CultureInfo.InvariantCulture).Trim();
				if (name.Length == 0)
				{
					continue;
				}
				BPMNElement element = FindElement(diagram, name);
				if (element == null)
				{
					log.Add(new LogItem(true, string.Format(CoreResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_SIMULATION_LOG_INPUT_ELEMENT), name)));
					continue;
				}
				bool taken = false;
				for (int column = 1; column < table.Columns.Count; column++)
				{
					if (types[column] == null || row.IsNull(column))
					{
						continue;
					}
					SystemDefinedAttribute.AttributeType type = types[column].Value;
					object cell = row[column];
					string text = Convert.ToString(cell, CultureInfo.InvariantCulture);
					bool numeric = cell is IConvertible && !(cell is string);
					double value;
					if (IsDuration(type))
					{
						value = numeric ? Convert.ToDouble(cell, CultureInfo.InvariantCulture) : AttributeFormat.ConvertDurationToDouble(text);
						if (value < 0)
						{
							log.Add(new LogItem(true, string.Format(CoreResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_SIMULATION_LOG_INPUT_CONVERT_DURATION), text, name)));
							continue;
						}
					}
					else if (numeric)
					{
						value = Convert.ToDouble(cell, CultureInfo.InvariantCulture);
					}
					else if (!double.TryParse(text, NumberStyles.Currency, CultureInfo.InvariantCulture, out value))
					{
						log.Add(new LogItem(true, string.Format(CoreResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_SIMULATION_LOG_INPUT_CONVERT_CURRENCY), text, name)));
						continue;
					}
					SetKPI(element, type, value);
					taken = true;
				}
				if (taken)
				{
					imported++;
				}
			}
			log.Add(new LogItem(false, string.Format(CoreResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_SIMULATION_LOG_INPORTED_ELEMENTS), imported)));
			return log;
		}

		private static bool IsDuration(SystemDefinedAttribute.AttributeType type)
		{
			return type == SystemDefinedAttribute.AttributeType.KPIDuration
				|| type == SystemDefinedAttribute.AttributeType.KPIDurationActiveTime
				|| type == SystemDefinedAttribute.AttributeType.KPIDurationWaitTime
				|| type == SystemDefinedAttribute.AttributeType.KPIActiveTime
				|| type == SystemDefinedAttribute.AttributeType.KPIWaitTime;
		}

		/// <summary>The element of the diagram with the id, else the first with the name.</summary>
		private static BPMNElement FindElement(BPMNDiagram diagram, string name)
		{
			BPMNElement byName = null;
			foreach (BPMNElement element in diagram.ElementModel.Elements)
			{
				if (element.GetId() == name)
				{
					return element;
				}
				if (byName == null && (element.GetName() == name || element.DisplayText == name))
				{
					byName = element;
				}
			}
			return byName;
		}

		/// <summary>
		/// The active and the wait time go into the element's KPI duration (which sums them); any
		/// other KPI is the element's attribute of its type, made when missing.
		/// </summary>
		private static void SetKPI(BPMNElement element, SystemDefinedAttribute.AttributeType type, double value)
		{
			if (type == SystemDefinedAttribute.AttributeType.KPIDurationActiveTime || type == SystemDefinedAttribute.AttributeType.KPIActiveTime
				|| type == SystemDefinedAttribute.AttributeType.KPIDurationWaitTime || type == SystemDefinedAttribute.AttributeType.KPIWaitTime)
			{
				SystemDefinedAttribute duration = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
				if (duration == null)
				{
					duration = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.KPIDuration, element);
				}
				SystemDefinedAttribute part = duration.GetChildByName(type == SystemDefinedAttribute.AttributeType.KPIDurationActiveTime || type == SystemDefinedAttribute.AttributeType.KPIActiveTime
					? SystemDefinedAttribute.AttributeType.KPIDurationActiveTime : SystemDefinedAttribute.AttributeType.KPIDurationWaitTime);
				part.Value = value;
				part.RecalculateKPIDuration();
				return;
			}
			SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(type);
			if (sda == null)
			{
				sda = SystemDefinedAttribute.CreateByType(type, element);
			}
			sda.Value = value;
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
