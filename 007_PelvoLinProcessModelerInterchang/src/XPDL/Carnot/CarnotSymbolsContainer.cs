/*
 * Base for Carnot elements that own a Symbols child and a Connections child, giving typed access
 * to both and ways to clear stored layout data. ResetPositions first delegates to each POOL
 * symbol, then removes location and connection-point data at this level. The one-argument form
 * removes only the data tied to a single BPMN flow object or sequence flow, found by its external
 * id.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public abstract class CarnotSymbolsContainer : CarnotElement
	{
		public CarnotSymbolsContainer(string carnotElementName, XPDLDocument document, bool isLoading) : base(carnotElementName, document, isLoading)
		{}

		public CarnotSymbols Symbols
		{ get { return (CarnotSymbols)GetChildElement("Symbols"); } }
	
		public CarnotConnections Connections
		{ get { return (CarnotConnections)GetChildElement("Connections"); } }
	
		protected CarnotSymbols MakOrGetSymbols()
		{
			if (HasChildElement("Symbols"))
			{
				return (CarnotSymbols)GetChildElement("Symbols");
			}
		
			// The new container is built with isLoading false, so it gets an Oid, and it is
			// appended after the existing children.
			return (CarnotSymbols)AppendChild(new CarnotSymbols(XpdlDocument, false));
		}
	
		protected CarnotConnections MakOrGetConnections()
		{
			if (HasChildElement("Connections"))
			{
				return (CarnotConnections)GetChildElement("Connections");
			}
		
			return (CarnotConnections)AppendChild(new CarnotConnections(XpdlDocument, false));
		}

		public void ResetPositions(BPMNElement bpmnElement)
		{
			if (Symbols != null)
			{
				foreach (CarnotSymbol carnotPool in Symbols.GetChildSymbols("POOL"))
				{
					carnotPool.ResetPositions(bpmnElement);
				}
			}
			if (bpmnElement is BPMNFlowObject)
			{
				if (Symbols != null)
				{
					// A flow object's symbol location is matched on the plain external id, while
					// its connection points are matched on MakeIndexedId(externalId, 0).
					Symbols.RemoveChildActivitySymbolLocation(bpmnElement.GetExternalId());
				}
				if (Connections != null)
				{
					Connections.RemoveChildTransitionConnectionPoints(MakeIndexedId(bpmnElement.GetExternalId(), 0));
				}
			}
			else if (bpmnElement is BPMNSequenceFlow)
			{
				if (Connections != null)
				{
					// A sequence flow's connection points are keyed by its external id without an
					// index.
					Connections.RemoveChildTransitionConnectionPoints(bpmnElement.GetExternalId());
				}
			}
		}
	
		public void ResetPositions()
		{
			if (Symbols != null)
			{
				foreach (CarnotSymbol carnotPool in Symbols.GetChildSymbols("POOL"))
				{
					carnotPool.ResetPositions();
				}
				// Pools are reset before the locations at this level are removed.
				Symbols.RemoveLocations();
			}
			
			if (Connections != null)
			{
				Connections.RemovePoints();
			}
		}
	}
}
