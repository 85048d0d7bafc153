using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Attribute definition stored in the controlattr table; INonUpdatable marks it as not updated
	/// in place.
	/// </summary>
	[Serializable()]
	public class TControlAttribute : RiskControlAttributeData, INonUpdatable
	{
		/// <summary>
		/// Starts empty, so Values has a list before any load.
		/// </summary>
		private IList controlControlAttributeList = new ArrayList();

		public TControlAttribute()
		{ }

		/// <summary>
		/// Чтобы не делать лишних пересборок из xml.
		/// </summary>
		/// <param name="name">Имя атрибута.</param>
		/// <param name="format">Формат в xml (сетова один раз).</param>
		public TControlAttribute(string name, string format) : base(name, format)
		{ }

		protected override IList LazyValueList
		{
			get { return controlControlAttributeList; }
			set { controlControlAttributeList = value; }
		}

		private static readonly string tableName = "controlattr";
		/// <summary>
		/// Schema prefix is taken from the active connection on each read, e.g. "pm.controlattr".
		/// </summary>
		public static string TableName
		{
			get
			{
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
	}
}
