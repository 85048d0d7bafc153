/*
 * Detail nodes that stand for a partner main node elsewhere in the explorer tree.
 * DetailPartnerNode copies its label from that node and forwards GoTo to it, and does nothing
 * while PartnerNode is unset. DetailSubProcessPartnerNode ties the partner to a BPMN subprocess
 * and takes its label and sort order from that subprocess instead.
 */
using System;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public class DetailPartnerNode : ProcessExplorerDetailNode
	{
		
		/// <summary>
		/// This stays null until it is assigned through PartnerNode after construction.
		/// </summary>
		private ProcessExplorerMainNode partnerNode;

		public DetailPartnerNode(string text, int imageIndex, ProcessExplorerForm processExplorerForm) : 
			base(text, imageIndex, processExplorerForm)
		{

		}



		public ProcessExplorerMainNode PartnerNode
		{
			get
			{
				return partnerNode;
			}
			set
			{
				partnerNode = value;
			}
		}

		public override void UpdateText()
		{
			if (PartnerNode != null)
			{
				Text = PartnerNode.Text;
			}
		}

		public override void GoTo()
		{
			if (PartnerNode != null)
			{
				PartnerNode.GoTo();
			}
		}
	}

	public class DetailSubProcessPartnerNode : DetailPartnerNode
	{
		private BPMNSubProcess subProcess;

		public DetailSubProcessPartnerNode(BPMNSubProcess subProcess, int imageIndex, ProcessExplorerForm processExplorerForm) : 
			base(subProcess.DisplayText, imageIndex, processExplorerForm)
		{
			this.subProcess = subProcess;
		}

		public BPMNSubProcess SubProcess
		{
			get
			{
				return subProcess;
			}
		}

		/// <summary>
		/// This mirrors DetailElementNode.CompareTo so that subprocess partners and element nodes
		/// sort the same way whichever side does the comparing.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is DetailSubProcessPartnerNode)
			{
				return CompareElements(SubProcess, ((DetailSubProcessPartnerNode)obj).SubProcess);
			}
			else if (obj is DetailElementNode)
			{
				return CompareElements(SubProcess, ((DetailElementNode)obj).Element);
			}
			else
			{
				return base.CompareTo (obj);
			}
		}

		public override void UpdateText()
		{
			ProcessExplorerNode.UpdateElementNodeName(subProcess, this);
		}

	}
}
