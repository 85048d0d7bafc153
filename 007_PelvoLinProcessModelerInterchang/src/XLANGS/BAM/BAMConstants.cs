/*
 * String constants for writing BAM definitions: the file suffix, the BAM namespace and its prefix,
 * element and attribute names, data type names and name prefixes. BAMDefinition, for one, takes
 * its element names and its child order from here.
 */
namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	/// <summary>
	/// Sealed and holding only const members, so every value is reached through the type name and
	/// its literal is compiled into each caller.
	/// </summary>
	public sealed class BAMConstants
	{
		public const string FILE_POSTFIX							= ".xml";

		public const string NAMESPACE_BAM							= "http://schemas.microsoft.com/BizTalkServer/2004/10/BAM";

		public const string PREFIX_BAM								= "bam";

		// bam elements
		public const string ELEMENT_ACTIVITY						= "Activity";
		public const string ELEMENT_ACTIVITY_VIEW					= "ActivityView";
		public const string ELEMENT_ALIAS							= "Alias";
		public const string ELEMENT_BAM_DEFINITION					= "BAMDefinition";
		public const string ELEMENT_CHECKPOINT						= "Checkpoint";
		public const string ELEMENT_CHECKPOINT_REF					= "CheckpointRef";
		public const string ELEMENT_CUBE							= "Cube";
		public const string ELEMENT_EXTENSION						= "Extension";
		public const string ELEMENT_VIEW							= "View";

		// bam attributes
		public const string ATTRIBUTE_ACTIVITY_REF					= "ActivityRef";
		public const string ATTRIBUTE_DATA_TYPE						= "DataType";
		public const string ATTRIBUTE_DATA_LENGTH					= "DataLength";
		public const string ATTRIBUTE_ID							= "ID";
		public const string ATTRIBUTE_NAME							= "Name";

		public const string DATA_TYPE_DATETIME						= "DATETIME";
		public const string DATA_TYPE_FLOAT							= "FLOAT";
		public const string DATA_TYPE_INT							= "INT";
		public const string DATA_TYPE_NVARCHAR						= "NVARCHAR";

		/// <summary>
		/// These prefixes go before generated names; PREFIX_BAM above is the XML namespace prefix
		/// instead.
		/// </summary>
		public const string PREFIX_ID								= "ID";
		public const string PREFIX_BEFORE_ACTIVITY_MILESTONE		= "Before_";
		public const string PREFIX_AFTER_ACTIVITY_MILESTONE			= "After_";
		public const string PREFIX_ACTIVITY_VIEW_NAME				= "View";
	}
}
