using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
	/// <summary>
	/// Used by any OfficeImportShape to identify its Visio master.
	/// </summary>
	public abstract class OfficeImportMasterId
	{
		public OfficeImportMasterId()
		{
		}
	}

	/// <summary>
	/// Used to identify a Visio master as an autoshape of a specific type.
	/// </summary>
	public class OfficeImportAutoShapeType: OfficeImportMasterId
	{
		private Office.MsoAutoShapeType autoShapeType;

		public OfficeImportAutoShapeType(Office.MsoAutoShapeType autoShapeType)
		{
			this.autoShapeType = autoShapeType;
		}

		public Office.MsoAutoShapeType AutoShapeType
		{
			get
			{
				return autoShapeType;
			}
		}
	}

	/// <summary>
	/// Used to identify a Visio master as a connector of a specific type.
	/// </summary>
	public class OfficeImportConnectorType: OfficeImportMasterId
	{
		private Office.MsoConnectorType connectorType;

		public OfficeImportConnectorType(Office.MsoConnectorType connectorType)
		{
			this.connectorType = connectorType;
		}

		public Office.MsoConnectorType ConnectorType
		{
			get
			{
				return connectorType;
			}
		}
	}

	/// <summary>
	/// Used to identify a Visio master as a miscellaneous shape of a specific type.
	/// </summary>
	public class OfficeImportMiscShapeType: OfficeImportMasterId
	{
		private VisioMasterRegistry.MiscShapeType miscShapeType;

		public OfficeImportMiscShapeType(VisioMasterRegistry.MiscShapeType miscShapeType)
		{
			this.miscShapeType = miscShapeType;
		}

		public VisioMasterRegistry.MiscShapeType MiscShapeType
		{
			get
			{
				return miscShapeType;
			}
		}
	}
}
