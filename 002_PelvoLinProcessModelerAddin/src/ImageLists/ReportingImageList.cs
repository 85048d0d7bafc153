namespace PelvoLin.ProcessModeler.Addin.ImageLists
{
	/// <summary>
	/// Image list for reporting
	/// </summary>
	public class ReportingImageList : BPMNElementImageList
	{
		/// <summary>
		/// Each field holds the position AddIcon returned for its icon, so it is only meaningful
		/// against this image list's own contents.
		/// </summary>
		private int attributeCommon;
		private int attributeBpmn;
		private int attributeSystem;
		private int attributeUser;
		private int attributeElementType;

		/// <summary>
		/// Class constructor
		/// </summary>
		public ReportingImageList()
		{
			// Populate the image list
			attributeCommon			= AddIcon(new System.Drawing.Icon(GetType(), "Icons.attribute_common.ico"));
			// The icons are loaded from resources embedded beside this type's namespace; a renamed
			// or missing resource makes the Icon constructor throw and the list is never built.
			attributeBpmn			= AddIcon(new System.Drawing.Icon(GetType(), "Icons.attribute_bpmn.ico"));
			attributeSystem			= AddIcon(new System.Drawing.Icon(GetType(), "Icons.attribute_system.ico"));
			attributeUser			= AddIcon(new System.Drawing.Icon(GetType(), "Icons.attribute_user.ico"));
			attributeElementType	= AddIcon(new System.Drawing.Icon(GetType(), "Icons.attribute_element_type.ico"));
		}

		#region Properties

		/// <summary>
		/// Image list index of the common attribute icon
		/// </summary>
		public int AttributeCommon
		{
			// The index is fixed once the constructor has run, so callers can cache it.
			get
			{
				return attributeCommon;
			}
		}

		/// <summary>
		/// Image list index of the BPMN-specific attribute icon
		/// </summary>
		public int AttributeBpmn
		{
			get
			{
				return attributeBpmn;
			}
		}

		/// <summary>
		/// Image list index of the system-defined attribute icon
		/// </summary>
		public int AttributeSystem
		{
			get
			{
				return attributeSystem;
			}
		}

		/// <summary>
		/// Image list index of the user-defined attribute icon
		/// </summary>
		public int AttributeUser
		{
			get
			{
				return attributeUser;
			}
		}

		/// <summary>
		/// Image list index of the element-type-specific attribute icon
		/// </summary>
		public int AttributeElementType
		{
			get
			{
				return attributeElementType;
			}
		}

		#endregion
	}
}
