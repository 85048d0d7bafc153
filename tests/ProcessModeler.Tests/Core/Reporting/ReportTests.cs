/*
 * Tests reporting over a diagram with pools Sales and Stock and four tasks carrying a KPICost.
 * CheckReport defines a report with the task name sorted descending, the cost, and a query keeping
 * names that start with "check". Create groups as the report creator does: it evaluates the query,
 * keeps flow objects, groups them by pool and lets Table.CreateGroups build the lines. The tests
 * check filtering, grouping and sorting, a CSV written by ReportCreator, and definitions saved as
 * base64 XML and loaded back.
 */
using System.Collections;
using System.IO;
using PelvoLin.ProcessModeler.Addin.Reporting;
using PelvoLin.ProcessModeler.Addin.Reporting.Output;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Filter;
using PelvoLin.ProcessModeler.Core.Reporting.Format;
using PelvoLin.ProcessModeler.Core.Reporting.Operation;
using PelvoLin.ProcessModeler.Core.Reporting.Query;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using Xunit;

namespace ProcessModeler.Tests.Core.Reporting
{
	public class ReportTests
	{
		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		private BPMNDiagram diagram;

		private BPMNPool Pool(string name)
		{
			BPMNPool pool = factory.CreatePool();
			pool.GetAttributeByName("Name").SetStringAttributeValue(name);
			pool.SetProcess(factory.CreateProcess());
			diagram.ElementModel.AddElement(pool);
			diagram.ElementModel.AddElement(pool.GetProcess());
			return pool;
		}

		private BPMNTask Task(BPMNPool pool, string name, double cost)
		{
			BPMNTask task = factory.CreateTask();
			task.GetAttributeByName("Name").SetStringAttributeValue(name);
			// The cost attribute is created with the task as its holder; the System.Task.KPICost
			// column reads it back.
			SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.KPICost, task, cost);
			diagram.ElementModel.AddElement(task);
			pool.GetProcess().AddGraphicalElement(task);
			task.SetPool(pool);
			return task;
		}

		// Tasks whose name starts with "Check", by pool, the names in descending order.
		private RPReport CheckReport()
		{
			RPReport report = new RPReport();
			report.Name = "Checks";
			report.Table.AddColumn(RPRootTarget.MakeTarget("Bpmn.Task.Name"), new RPSort(RPSort.SortOrder.Desc, 0));
			report.Table.AddColumn(RPRootTarget.MakeTarget("System.Task.KPICost"));
			RPRootTarget name = RPRootTarget.MakeTarget("Bpmn.Task.Name");
			RPOperation startsWith = new RPOperation(RPOperation.Kind.StartsWith);
			RPEditFilter filter = (RPEditFilter) RPFilterFactory.Instance.MakeFilter(name.LeafTarget, startsWith);
			// The lower-case "check" still matches "Check order", so the comparison ignores case;
			// "Ship" is left out.
			filter.EditValue = "check";
			report.Query = new RPQuery(name, startsWith, filter);
			return report;
		}

		private static ArrayList Texts(RPGroup group)
		{
			ArrayList texts = new ArrayList();
			foreach (RPLine line in group.Lines)
			{
				// The first two cells are joined with "|", giving for example "Check credit|7.5".
				texts.Add(((RPCell) line.Cells[0]).Value + "|" + ((RPCell) line.Cells[1]).Value);
			}
			return texts;
		}

		private ArrayList Elements()
		{
			// Builds a new diagram on each call; the tasks are listed before their pools.
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			BPMNPool sales = Pool("Sales");
			BPMNPool stock = Pool("Stock");
			ArrayList elements = new ArrayList();
			elements.Add(Task(sales, "Check order", 10));
			elements.Add(Task(sales, "Ship", 5));
			elements.Add(Task(sales, "Check credit", 7.5));
			elements.Add(Task(stock, "Check stock", 2));
			elements.Add(sales);
			elements.Add(stock);
			return elements;
		}

		// Filtered and grouped as the report creator does it: by pool.
		private static void Create(RPReport report, ArrayList elements)
		{
			Hashtable groups = new Hashtable();
			foreach (BPMNElement element in elements)
			{
				// With no query every element passes; elements that are not flow objects are never
				// grouped.
				if ((report.Query == null || report.Query.Eval(element)) && element is BPMNFlowObject)
				{
					// A new group key is made for each element, so tasks share a group only
					// because keys for the same pool compare equal; the two expected groups depend
					// on that.
					RPGroupObject group = new RPGroupObject(((BPMNFlowObject) element).GetPool());
					if (!groups.Contains(group))
					{
						groups[group] = new ArrayList();
					}
					((ArrayList) groups[group]).Add(element);
				}
			}
			report.Table.CreateGroups(groups);
		}

		[Fact]
		public void ReportOverADiagramIsFilteredGroupedAndSorted()
		{
			// Plain numbers make the cost cells "10" and "7.5"; the finally block puts the default
			// back for other tests.
			RPNumberFormat.FormatNumbers = false;
			try
			{
				RPReport report = CheckReport();
				Create(report, Elements());

				Assert.Equal(2, report.Table.Groupes.Count);
				Assert.Equal("Sales", report.Table.GetGroup(0).ToString());
				// Descending by name puts "Check order" before "Check credit", since 'o' comes
				// after 'c'.
				Assert.Equal(new object[] { "Check order|10", "Check credit|7.5" }, Texts(report.Table.GetGroup(0)).ToArray());
				Assert.Equal("Stock", report.Table.GetGroup(1).ToString());
				Assert.Equal(new object[] { "Check stock|2" }, Texts(report.Table.GetGroup(1)).ToArray());
			}
			finally
			{
				RPNumberFormat.FormatNumbers = RPNumberFormat.DefaultFormatNumbers;
			}
		}

		[Fact]
		public void AReportGroupedByPoolsKeepsTheTasksThatComeBeforeTheirPool()
		{
			// The report of the task names is created as its dialog creates it, as a CSV file; the tasks
			// come before their pools.
			string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".csv");
			RPReport report = new RPReport();
			report.Table.AddColumn(RPRootTarget.MakeTarget("Bpmn.Task.Name"));
			report.Grouping = "Pools";
			try
			{
				// Only the presence of the names is checked, not their grouping or order.
				ReportCreator.Instance.Create(Elements(), null, report, new CSVOutput(file), null);

				string csv = File.ReadAllText(file);
				Assert.Contains("Check order", csv);
				Assert.Contains("Ship", csv);
				Assert.Contains("Check stock", csv);
			}
			finally
			{
				// The temporary file is removed even when an assertion fails.
				File.Delete(file);
			}
		}

		[Fact]
		public void SavedReportDefinitionsLoadWithTheirColumnsFormatsAndFilter()
		{
			RPReport report = CheckReport();
			RPDoubleFormat format = new RPDoubleFormat();
			// One decimal and the postfix " EUR" turn the cost 7.5 into "7.5 EUR".
			format.NumberDecimalDigits = 1;
			format.Postfix = " EUR";
			((RPColumn) report.Table.Columns[1]).Format = format;
			RPReports reports = new RPReports();
			reports.AddReport(report);

			RPReports loaded = new RPReports();
			// The definitions go through base64-encoded XML and back, so the sort, format and
			// filter checked below must survive that.
			loaded.LoadFromXmlBase64Encoded(reports.GetXmlBase64Encoded());
			RPReport copy = loaded.GetReport("Checks");
			Create(copy, Elements());

			Assert.Equal(new object[] { "Checks" }, new ArrayList(loaded.GetReportNames).ToArray());
			Assert.Equal(RPSort.SortOrder.Desc, ((RPColumn) copy.Table.Columns[0]).Sort.Order);
			string cost = 7.5.ToString("F1") + " EUR";
			// The expected texts use ToString("F1") so that the current culture's decimal
			// separator matches the formatted cells.
			Assert.Equal(new object[] { "Check order|" + 10.0.ToString("F1") + " EUR", "Check credit|" + cost }, Texts(copy.Table.GetGroup(0)).ToArray());
		}
	}
}
