using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	/// <summary>
	/// Description of VariableAssignmentUpdater.
	/// </summary>
	public class VariableAssignmentUpdater : ElementUpdater
	{
		public VariableAssignmentUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}
		
		/// <summary>
		/// Update update-method.
		/// </summary>
		/// <param name="expression"></param>
		public void Update(string expression)
		{
			UpdateParentLink();
			XlangsElement.SetProperty("Expression", expression);
		}
		
		/// <summary>
		/// Update update-method.
		/// </summary>
		/// <param name="variable"></param>
		/// <param name="val"></param>
		public void Update(string variable, string val)
		{
			// The value is inserted unescaped; Update("x", "1") stores the expression "x=1;".
			Update(variable + "=" + val + ";");
		}
	}
}
