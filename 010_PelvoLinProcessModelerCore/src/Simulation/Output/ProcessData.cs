using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.Simulation.Output
{
	/// <summary>
	/// The results of the last run per flow object that can carry KPIs (from the flow analysis
	/// of the simulated process), and the user-defined KPI attributes (currency, duration or
	/// percent) of those flow objects as extra columns. Nested user-defined attributes count only
	/// with full qualified names.
	/// </summary>
	public class ProcessData
	{
		/// <summary>
		/// A user-defined KPI column: the attribute's full name and its format type name.
		/// </summary>
		public class SimpleUDA
		{
			private string name;
			private string type;

			public SimpleUDA(string name, string type)
			{
				this.name = name;
				this.type = type;
			}

			public string Name
			{
				get { return name; }
			}

			public string Type
			{
				get { return type; }
			}
		}

		private ICollection faObjects;
		private bool fullQualified;
		private ArrayList data = new ArrayList();
		private ArrayList udaKpiColumns = new ArrayList();

		public ProcessData(ICollection faObjects, bool fullQualified)
		{
			this.faObjects = faObjects == null ? new ArrayList() : faObjects;
			this.fullQualified = fullQualified;
		}

		/// <summary>
		/// FlowObjectData, one per flow object, in the order of the flow analysis.
		/// </summary>
		public ArrayList Data
		{
			get { return data; }
		}

		/// <summary>
		/// SimpleUDA, in the order first met.
		/// </summary>
		public ArrayList UdaKpiColumns
		{
			get { return udaKpiColumns; }
		}

		public void Create()
		{
			data.Clear();
			udaKpiColumns.Clear();
			ArrayList seen = new ArrayList();
			Hashtable columns = new Hashtable();
			foreach (object faObject in faObjects)
			{
				if (!(faObject is FAFlowObject))
				{
					continue;
				}
				BPMNFlowObject flowObject = ((FAFlowObject) faObject).GetBPMNFlowObject();
				if (flowObject == null || !flowObject.CanHaveKPIs || seen.Contains(flowObject))
				{
					continue;
				}
				seen.Add(flowObject);
				data.Add(new FlowObjectData(flowObject));
				foreach (UserDefinedAttribute uda in flowObject.GetUserDefinedAttributesCollection())
				{
					AddKpiColumns(uda, columns);
				}
			}
		}

		private void AddKpiColumns(UserDefinedAttribute uda, Hashtable columns)
		{
			if (uda.Format != null && (uda.Format.Type == AttributeFormat.FormatType.Currency
				|| uda.Format.Type == AttributeFormat.FormatType.Duration || uda.Format.Type == AttributeFormat.FormatType.Percent))
			{
				string key = uda.FullQualifiedName + "|" + uda.Format.Type;
				if (!columns.Contains(key))
				{
					columns[key] = key;
					udaKpiColumns.Add(new SimpleUDA(uda.FullQualifiedName, uda.Format.Type.ToString()));
				}
			}
			if (fullQualified)
			{
				foreach (UserDefinedAttribute child in uda.GetChildsCollection())
				{
					AddKpiColumns(child, columns);
				}
			}
		}
	}
}
