using System;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// The rule sets a violation belongs to, as bit flags: the BPMN rules, the process modeler's
	/// own rules, and the rules of each export format and of the simulation. BPMN, BPEL and XPDL
	/// cover all their versions.
	/// </summary>
	[Flags]
	public enum ValidationGroup
	{
		BPMN10 = 1,
		BPMN11 = 2,
		BPMN20 = 4,
		BPMN = BPMN10 | BPMN11 | BPMN20,
		PM = 8,
		BPEL11 = 16,
		BPEL20 = 32,
		BPEL = BPEL11 | BPEL20,
		XPDL10 = 64,
		XPDL20 = 128,
		XPDL = XPDL10 | XPDL20,
		XLANGS = 256,
		Simulation = 512,
		SIMULATION = Simulation
	}
}
