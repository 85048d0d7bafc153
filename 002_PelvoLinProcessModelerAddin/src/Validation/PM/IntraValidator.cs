using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Validation.PM
{
	/// <summary>
	/// This class provides a simple bpmn syntax check as example for simple addin tools
	/// It is included in Addin and provides a simple bpmn syntax check in the context menu
	/// </summary>
	public class IntraValidator : PMValidator
	{
		#region constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public IntraValidator()
            : base()
		{

		}
    
		#endregion
	}
}
