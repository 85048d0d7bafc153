using System;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// Options of the export checks, set on <see cref="ValidatorFactory.Parameter"/> from the
	/// preferences: the Oracle dialect of BPEL and the Carnot engine of XPDL.
	/// </summary>
	[Flags]
	public enum ValidationParameter
	{
		BPELOracle = 1,
		XPDLCarnot = 2
	}
}
