using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// One run of a process level within a process instance: the instance's process, or one
	/// stay of a token in a sub-process. It knows its live tokens and the tokens waiting at its
	/// merging gateways.
	/// </summary>
	internal class SubProcessRun
	{
		private SimulationPI pi;
		private SubProcessRun parent;
		private SimulationToken parentToken;
		private SimulationTokenData parentFootPrint;
		private ArrayList liveTokens = new ArrayList();
		private Hashtable joins = new Hashtable();
		private bool terminated = false;

		public SubProcessRun(SimulationPI pi, SubProcessRun parent, SimulationToken parentToken, SimulationTokenData parentFootPrint)
		{
			this.pi = pi;
			this.parent = parent;
			this.parentToken = parentToken;
			this.parentFootPrint = parentFootPrint;
		}

		public SimulationPI PI
		{
			get { return pi; }
		}

		public SubProcessRun Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// The token on the sub-process in the parent run; null for the instance's process.
		/// </summary>
		public SimulationToken ParentToken
		{
			get { return parentToken; }
		}

		public SimulationTokenData ParentFootPrint
		{
			get { return parentFootPrint; }
		}

		public ArrayList LiveTokens
		{
			get { return liveTokens; }
		}

		/// <summary>
		/// Gateway mapped to the tokens waiting at it, each with the sequence flow it came by.
		/// </summary>
		public Hashtable Joins
		{
			get { return joins; }
		}

		public bool Terminated
		{
			get { return terminated; }
			set { terminated = value; }
		}
	}

	/// <summary>
	/// A token waiting at a merging gateway and the sequence flow it came by.
	/// </summary>
	internal class JoinArrival
	{
		public SimulationToken Token;
		public object Flow;

		public JoinArrival(SimulationToken token, object flow)
		{
			Token = token;
			Flow = flow;
		}
	}
}
