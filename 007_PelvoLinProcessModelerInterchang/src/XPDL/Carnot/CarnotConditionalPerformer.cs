namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Vendor-dialect ConditionalPerformer element of a participant made from a task performer;
	/// no behaviour beyond CarnotElement.
	/// </summary>
	public class CarnotConditionalPerformer : CarnotElement
	{
		public CarnotConditionalPerformer(XPDLDocument document, bool isLoading) : base(CarnotConstants.ELEMENT_CONDITIONAL_PERFORMER, document, isLoading)
		{}
	}
}
