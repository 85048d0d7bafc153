/*
 * Keeps the Carnot Connections element of an XPDL document in step with its transitions. Update
 * makes or reuses one TRANSITION connection per transition, matched by its ModelElement attribute,
 * and has each one refresh itself against the symbols. It then drops connections whose transition
 * no longer exists. The other members find, create or remove a single connection, either by its
 * model element id or by its source and target symbols, or they clear connection points.
 */
using System.Xml;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotConnections : CarnotElement
	{
		public CarnotConnections(XPDLDocument document, bool isLoading) : base("Connections", document, isLoading) { }

		public void Update(XPDLTransitions xpdlTransitions, CarnotSymbols carnotSymbols)
		{
			// A null transitions element skips both the refresh and the removal, so existing
			// connections stay as they are.
			if (xpdlTransitions != null)
			{
				foreach (XPDLTransition xpdlTransition in xpdlTransitions.ChildNodes)
				{
					this.MakeOrGetChildTransitionConnection(xpdlTransition.Id).Update(xpdlTransition, carnotSymbols);
				}

				XmlNodeList carnotConnections = this.GetChildConnections("TRANSITION");

				for (int i = 0; i < carnotConnections.Count; i++)
				{
					// Connections without a ModelElement attribute are never removed here,
					// whatever their symbols.
					if (carnotConnections[i] is CarnotConnection &&
						((CarnotConnection)carnotConnections[i]).HasAttribute("ModelElement") &&
						xpdlTransitions.GetChildTransition(((CarnotConnection)carnotConnections[i]).GetAttribute("ModelElement")) == null)
					{
						this.RemoveChild(carnotConnections[i]);
					}
				}
			}
		}

		private CarnotConnection MakeOrGetChildTransitionConnection(string modelElementId)
		{
			CarnotConnection carnotConnection = this.GetChildTransitionConnection(modelElementId);

			if (carnotConnection == null)
			{
				// Later lookups find the new child only once its ModelElement and Kind attributes
				// match the query.
				carnotConnection = (CarnotConnection) this.AppendChild(new CarnotConnection(this.XpdlDocument, false));
			}

			return carnotConnection;
		}

		private CarnotConnection GetChildTransitionConnection(string modelElementId)
		{
			return this.GetChildConnection(modelElementId, "TRANSITION");
		}

		private CarnotConnection GetChildConnection(string modelElementId, string connectionKind)
		{
			// Builds an XPath query on child Connection elements in the carnot prefix; for id "T1"
			// the predicate reads [@ModelElement='T1' and @Kind='TRANSITION']. A match that is not
			// a CarnotConnection, or no match at all, gives null.
			CarnotElement element = this.SelectSingleElement("child::" + XmlNameUtil.Instance.Name("Connection", "carnot") + 
															 "[@ModelElement='" + modelElementId + "' and " + 
																	"@Kind='" + connectionKind + "']");
			if (element is CarnotConnection)
			{
				return (CarnotConnection)element;
			}
			else
			{
				return null;
			}
		}

		public CarnotConnection GetChildTransitionConnection(string sourceSymbol, string targetSymbol)
		{
			return this.GetChildConnection(sourceSymbol, targetSymbol, "TRANSITION");
		}

		public CarnotConnection MakeOrGetChildTransitionConnection(string sourceSymbol, string targetSymbol)
		{
			CarnotConnection carnotConnection = this.GetChildConnection(sourceSymbol, targetSymbol, "TRANSITION");

			if (carnotConnection == null)
			{
				carnotConnection = (CarnotConnection) this.AppendChild(new CarnotConnection(this.XpdlDocument, false));
			}

			return carnotConnection;
		}

		private CarnotConnection GetChildConnection(string sourceSymbol, string targetSymbol, string connectionKind)
		{
			CarnotElement element = this.SelectSingleElement("child::" + XmlNameUtil.Instance.Name("Connection", "carnot") + 
															 "[@SourceSymbol='" + sourceSymbol	+ "' and " +
																	"@TargetSymbol='" + targetSymbol  + "' and " +
																	"@Kind='" + connectionKind + "']");
			if (element is CarnotConnection)
			{
				return (CarnotConnection)element;
			}

			return null;
		}

		/// <summary>
		/// Runs with the document's namespace manager, which resolves the carnot prefix used in the
		/// query.
		/// </summary>
		private XmlNodeList GetChildConnections(string connectionKind)
		{
			return this.SelectNodes("child::" + XmlNameUtil.Instance.Name("Connection", "carnot") + 
									"[@Kind='" + connectionKind + "']", this.XpdlDocument.XpdlNamespaceManager);
		}

		/// <summary>
		/// Removing a connection that does not exist does nothing, here and in the symbol-pair
		/// overload.
		/// </summary>
		public void RemoveChildTransitionConnection(string modelElementId)
		{
			CarnotConnection carnotConnection = this.GetChildTransitionConnection(modelElementId);

			if (carnotConnection != null)
			{
				this.RemoveChild(carnotConnection);
			}
		}

		public void RemoveChildTransitionConnection(string sourceSymbol, string targetSymbol)
		{
			CarnotConnection carnotConnection = this.GetChildTransitionConnection(sourceSymbol, targetSymbol);

			if (carnotConnection != null)
			{
				this.RemoveChild(carnotConnection);
			}
		}

		/// <summary>
		/// Keeps the connection but clears its points; an unknown id changes nothing.
		/// </summary>
		public void RemoveChildTransitionConnectionPoints(string modelElementId)
		{
			CarnotConnection carnotConnection = this.GetChildTransitionConnection(modelElementId);

			if (carnotConnection != null)
			{
				carnotConnection.RemovePoints();
			}
		}

		public void RemovePoints()
		{
			// Clears points on every child that is a CarnotConnection and skips any other child
			// node.
			for (int i = 0; i < this.ChildNodes.Count; i++)
			{
				if (this.ChildNodes[i] is CarnotConnection)
				{
					((CarnotConnection)this.ChildNodes[i]).RemovePoints();
				}
			}
		}				
	}
}
