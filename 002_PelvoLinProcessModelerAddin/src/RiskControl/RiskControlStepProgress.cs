using System;
using System.Collections;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;

using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
	/// <summary>
	/// Stores the rows of an imported risk or control sheet, one row a step: the row's id (in the
	/// id column) becomes a risk or control, the cells of the attribute columns its values. A row
	/// without id is skipped; a row whose id came before is skipped and reported by
	/// DoubleRiskControlIdFound.
	/// </summary>
	public class RiskControlStepProgress : IJobExecutor
	{
		/// <summary>
		/// Row 1 holds the headers.
		/// </summary>
		private const int FirstDataRow = 2;

		private RiskControlData.Type type;
		private Repository.Code.RiskControl.RiskControl rc;

		private object[,] cellArray;
		private Hashtable attributes;
		private int idIndex;
		private int rowCount;
		private int row;
		private int rowsStored;
		private string currentJobInfo = string.Empty;
		private List<string> ids = new List<string>();
		private bool doubleRiskControlIdFound;

		public RiskControlStepProgress(RiskControlData.Type type)
		{
			this.type = type;
			this.rc = new Repository.Code.RiskControl.RiskControl(type);
		}

		/// <summary>
		/// The cells of the used range (1-based), the stored attributes by their column, the used
		/// range itself and the column of the ids.
		/// </summary>
		public void Init(object[,] cellArray, Hashtable attributes, Excel.Range used, int idIndex)
		{
			this.cellArray = cellArray;
			this.attributes = attributes;
			this.idIndex = idIndex;
			this.rowCount = used.Rows.Count;
			this.row = FirstDataRow;
			this.rowsStored = 0;
			this.ids.Clear();
			this.doubleRiskControlIdFound = false;
		}

		public bool DoubleRiskControlIdFound
		{
			get { return doubleRiskControlIdFound; }
		}

		#region IJobExecutor Members

		public bool Next()
		{
			if (cellArray == null || row > rowCount)
			{
				return false;
			}

			try
			{
				string id = Convert.ToString(cellArray[row, idIndex]);
				if (id != null && id.Trim().Length > 0)
				{
					id = id.Trim();
					currentJobInfo = id;
					if (ids.Contains(id))
					{
						doubleRiskControlIdFound = true;
					}
					else
					{
						ids.Add(id);
						rc.InsertRiskControl(MakeRiskControl(id));
						rowsStored++;
					}
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.Log(e);
			}

			row++;
			return row <= rowCount;
		}

		private RiskControlData MakeRiskControl(string id)
		{
			RiskControlData data = type == RiskControlData.Type.Control ? (RiskControlData)new TControl(id) : new TRisk(id);
			foreach (DictionaryEntry entry in attributes)
			{
				int column = (int)entry.Key;
				RiskControlAttributeData attribute = (RiskControlAttributeData)entry.Value;
				RiskControlAttributeFormat format = attribute.RiskControlAttributeFormat;
				// The value is stored as the format keeps it, the display text beside it.
				string value = format.ObjectToValue(cellArray[row, column]);
				string displayText = format.DisplayText(value);
				if (type == RiskControlData.Type.Control)
				{
					data.AddValue(new TControlControlAttribute((TControl)data, (TControlAttribute)attribute, value, displayText));
				}
				else
				{
					data.AddValue(new TRiskRiskAttribute((TRisk)data, (TRiskAttribute)attribute, value, displayText));
				}
			}
			return data;
		}

		public int Count
		{
			get { return Math.Max(0, rowCount - FirstDataRow + 1); }
		}

		public string JobInfo
		{
			get { return currentJobInfo; }
		}

		public string Statistic1
		{
			get { return rowsStored.ToString(); }
		}

		public string Statistic2
		{
			get { return Count.ToString(); }
		}

		public string JobInfoCaption
		{
			get { return string.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.progress.form.label.currentjob"), RiskControlImport.RiskControlName); }
		}

		public string Statistic1Caption
		{
			get { return CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.progress.form.label.statistic1"); }
		}

		public string Statistic2Caption
		{
			get { return CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.progress.form.label.statistic2"); }
		}

		#endregion
	}
}
