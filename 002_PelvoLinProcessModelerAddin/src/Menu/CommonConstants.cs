namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// Names that the shortcut menus use: BPMN attributes of the elements and the custom property
	/// of a page's logical id.
	/// </summary>
	public class CommonConstants
	{
		public const string DOCUMENTATION = "Documentation";
		public const string TRIGGER = "Trigger";
		public const string RESULT = "Result";
		public const string GATEWAY_TYPE = "GatewayType";
		public const string TASK_TYPE = "TaskType";
		public const string STATE = "State";

		public const string CP_NAME_LOGICAL_ID = "Prop.logicalId";
	}
}
