/*
 * Transport form of a control: a RiskControlData whose type is set to Control and whose values
 * live in an in-memory list. AddValue appends to that list, and LazyValueList reads or replaces
 * it.
 */
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

using System.Collections;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	[System.Serializable()]
	public class TControl : RiskControlData, INonUpdatable
	{
		IList controlControlAttributeList;

		public TControl()
		{
			// The list is created before any AddValue call, so adding to a new instance doesn't
			// fail on a null list.
			controlControlAttributeList = new ArrayList();
			type = RiskControlData.Type.Control;
		}

		public TControl(string id) : this()
		{
			Id = id;
			type = RiskControlData.Type.Control;
		}

		protected override IList LazyValueList
		{
			get { return controlControlAttributeList; }
			set { controlControlAttributeList = value; }
		}

		public override void AddValue(RiskControlValueData value)
		{
			controlControlAttributeList.Add(value);
		}

		private static readonly string tableName = "control";
		public static string TableName
		{
			get
			{
				// The active configuration is read on every call, so a schema "pm" gives
				// "pm.control" and picks up schema changes.
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
	}
}
