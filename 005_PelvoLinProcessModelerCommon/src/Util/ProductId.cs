namespace PelvoLin.ProcessModeler.Common.Util
{
	/// <summary>
	/// The edition that is running. The value 0 is the Process Modeler itself; any other value
	/// reads its settings from the Team Repository key.
	/// </summary>
	public enum ProductId
	{
		IPM = 0,
		IPM_PP = 1
	}
}
