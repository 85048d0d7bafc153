namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Vendor-dialect Transition element that the engine needs in the extended attributes of
	/// every XPDL transition; no behaviour beyond CarnotElement.
	/// </summary>
	public class CarnotTransition : CarnotElement
	{
		public CarnotTransition(XPDLDocument document, bool isLoading) : base(CarnotConstants.ELEMENT_TRANSITION, document, isLoading)
		{}
	}
}
