namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// The shape types (Prop.id) of the shapes on a process page that the shortcut menus tell
	/// apart.
	/// </summary>
	public enum BPMNShapeType
	{
		Risk = 20,
		Control = 21,
		Page = 101,
		TitleBlock = 202,
		Number = 203
	}
}
