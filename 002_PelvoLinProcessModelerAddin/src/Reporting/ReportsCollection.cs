/*
 * Groups report sets by where they are stored. Load builds one ReportsItem for the internal
 * location (null) and one for the path from ReportingHelper, and each item reads its reports as
 * soon as it is created. The internal item becomes both default and selected. Selection is set
 * either by item or by the display string that ToString produces. Save writes every item back, and
 * GetDefaultReportName checks all items for an unused numbered name. Call Load before the other
 * members, because the list starts empty and the default stays null until then.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Reporting;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/// <summary>
	/// Encapsulates a set of reports and their locations. (There's a default
	/// internal location, and an external one.)
	/// </summary>
	public class ReportsCollection
	{
		ReportingHelper reportingHelper;
		ReportsItem selectedReportsItem;
		ReportsItem defaultReportsItem;
		ArrayList reportsItems = new ArrayList();

		public ReportsCollection(ReportingHelper reportingHelper)
		{
			this.reportingHelper = reportingHelper;
		}

		public ICollection ReportsItems
		{
			get { return reportsItems; }
		}

		public string SelectedReportsItemLocation
		{
			set
			{
				// Falls back to the default when no item's display string matches; if several
				// match, the last one wins.
				selectedReportsItem = defaultReportsItem;
				foreach (ReportsItem i in reportsItems)
					if (i.ToString().Equals(value))
						selectedReportsItem = i;
			}
		}

		public ReportsItem DefaultReportsItem
		{
			get
			{
				return defaultReportsItem;
			}
		}

		public ReportsItem SelectedReportsItem
		{
			get
			{
				return selectedReportsItem;
			}
			set
			{
				selectedReportsItem = value;
			}
		}

		public void Load()
		{
			reportsItems.Clear();
			// A null location stands for the internal store.
			reportsItems.Add(new ReportsItem(null, reportingHelper));
			reportsItems.Add(new ReportsItem(reportingHelper.GetReportsPath(), reportingHelper));
			defaultReportsItem = (ReportsItem)reportsItems[0];
			selectedReportsItem = defaultReportsItem;
		}

		public void Save()
		{
			foreach (ReportsItem i in reportsItems)
				i.Save();
		}

		public string GetDefaultReportName()
		{
			int count = 1;
			string name = CoreResourceHelper.Instance.GetStringValue("pm.reporting.default.report.name");
			// Tries suffixes 1, 2 and so on; for example, if name_1 and name_2 exist in any
			// location, it returns name_3.
			while (this.ReportNameExists(name + '_' + count.ToString()))
				count++;
			return name + '_' + count.ToString();
		}

		private bool ReportNameExists(string reportName)
		{
			foreach (ReportsItem reportItem in reportsItems)
			{
				if (reportItem.Reports.ReportNameExists(reportName))
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// A container for a location and reports.
	/// </summary>
	public class ReportsItem
	{
		ReportingHelper reportingHelper;
		public RPReports reports;
		public string location;

		public ReportsItem(string location, ReportingHelper reportingHelper)
		{
			this.reportingHelper = reportingHelper;
			this.location = location;
			// Reading happens in the constructor, so creating an item loads from its location at
			// once.
			Load();
		}

		public void Load()
		{
			reports = reportingHelper.LoadReports(location);
		}

		public void Save()
		{
			reportingHelper.SaveReports(reports, location);
		}

		public RPReports Reports
		{
			get { return reports; }
		}

		public string Location
		{
			get { return location; }
		}

		public override string ToString()
		{
			// Shows a localized label for the internal store; SelectedReportsItemLocation compares
			// against this text.
			if (location == null)
				return CoreResourceHelper.Instance.GetStringValue("pm.reporting.reportlist.location.internal");
			else
				return location;
		}
	}
}
