namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// The side of a shape where a connector is glued; Center when it is glued to no side.
	/// </summary>
	public enum ConnectorAnchor
	{
		Center,
		Left,
		Top,
		Right,
		Bottom
	}
}
