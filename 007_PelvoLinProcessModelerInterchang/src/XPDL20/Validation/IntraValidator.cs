/*
 * Declares a validator type that adds nothing to XPDLValidator.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Validation
{
	public class IntraValidator : XPDLValidator
	{
	}
}
