/*
 * Declares an XPDL validator type that adds nothing to EmptyValidator.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Validation
{
	public class XPDLValidator : EmptyValidator
	{
	}
}
