namespace PelvoLin.ProcessModeler.Core.Constants
{
	/// <summary>
	/// The kind of a stored attribute row.
	/// </summary>
	public enum AttributeCategory
	{
		Property = 0
	}

	/// <summary>
	/// The type of a stored attribute value; the numbers are those the repository stores.
	/// </summary>
	public enum AttributeValueType
	{
		String = 1
	}

	/// <summary>
	/// A stored boolean value; Undefined for an attribute that holds no boolean.
	/// </summary>
	public enum AttributeValueBoolean
	{
		Undefined = -1,
		False = 0,
		True = 1
	}
}
