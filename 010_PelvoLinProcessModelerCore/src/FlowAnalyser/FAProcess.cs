using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// The analysed structure of a process, or of an expanded sub-process, of a diagram.
	/// </summary>
	public class FAProcess : FAObject
	{
		private readonly BPMNObject processOrSubProcess;
		private readonly BPMNDiagram diagram;
		private readonly FAObject child;

		internal FAProcess(BPMNObject processOrSubProcess, BPMNDiagram diagram, FAObject child)
		{
			this.processOrSubProcess = processOrSubProcess;
			this.diagram = diagram;
			this.child = child;
		}

		/// <summary>
		/// The process, or null for a sub-process.
		/// </summary>
		public BPMNProcess Process
		{
			get { return processOrSubProcess as BPMNProcess; }
		}

		public BPMNObject ProcessOrSubProcess
		{
			get { return processOrSubProcess; }
		}

		public bool IsProcess()
		{
			return processOrSubProcess is BPMNProcess;
		}

		public BPMNDiagram Diagram
		{
			get { return diagram; }
		}

		public string ExternalId
		{
			get { return processOrSubProcess.GetExternalId(); }
		}

		/// <summary>
		/// The flow of the process as one object (mostly a sequence), or null for a process
		/// without flow objects.
		/// </summary>
		public FAObject GetChild()
		{
			return child;
		}

		/// <summary>
		/// The target namespace set on the process (or sub-process), else on the diagram; null
		/// when none is set.
		/// </summary>
		public SystemDefinedAttribute GetTargetNamespace()
		{
			SystemDefinedAttribute targetNamespace = processOrSubProcess.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TargetNamespace);
			if (targetNamespace == null && diagram != null)
			{
				targetNamespace = diagram.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TargetNamespace);
			}
			return targetNamespace;
		}

		public override string ExportName(bool unique)
		{
			return Registry == null ? string.Empty : Registry.GetNameByExternalId(ExternalId, unique);
		}

		internal override ICollection Successors
		{
			get { return new FAObject[0]; }
		}

		internal override ICollection Predecessors
		{
			get { return new FAObject[0]; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
		}
	}
}
