using System.Drawing;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Wraps an XML element of the type carnot:Symbols.
	/// </summary>
	public class CarnotSymbols : CarnotElement
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="isLoading"></param>
        public CarnotSymbols(XPDLDocument document, bool isLoading)
			: base("Symbols", document, isLoading)
		{
        }

		/// <summary>
		/// Sets some default symbol values except the location.
		/// </summary>
		public void Update(XPDLWorkflowProcess xpdlWorkflowProcess)
		{
			// Only one default pool symbol is kept; nested activities and connections are
			// refreshed through it.
			MakeOrGetDefaultPoolSymbol().UpdatePool(xpdlWorkflowProcess);
		}

		/// <summary>
		/// Sets some default symbol values except the location.
		/// </summary>
		public void Update(XPDLActivities xpdlActivities, CarnotConnections carnotConnections)
		{
			if ( xpdlActivities != null )
			{
				// first update the symbols
				foreach ( XPDLActivity xpdlActivity in xpdlActivities.ChildNodes )
				{
					// All activity symbols must be created and positioned before any gateway is
					// placed, because gateway placement reads activity centers and the symbols of
					// connected activities.
					CarnotSymbol carnotActivitySymbol = MakeOrGetChildActivitySymbol(xpdlActivity.Id);
					carnotActivitySymbol.UpdateActivity(xpdlActivity);
				}

				// afterwards update the gateway symbols because they need activity symbols information (location)
				foreach ( XPDLActivity xpdlActivity in xpdlActivities.ChildNodes )
				{
					// Only symbols created in the first pass are looked up here, so the lookup
					// finds a symbol for every activity.
					CarnotSymbol carnotActivitySymbol = GetChildActivitySymbol(xpdlActivity.Id);
					PointF activityCenter = carnotActivitySymbol.GetCenter();

					// join gateway
					if ( xpdlActivity.GetIncomingTransitions().Count > 1 )
					{
						// A join gateway is added only for more than one incoming transition; with
						// zero or one incoming transition, any existing join gateway and its
						// connection are removed.
						ConnectorAnchor connectorAnchor = ConnectorAnchorHelper.CalculateAnchor(activityCenter, GetConnectedSymbolsCenter(xpdlActivity, true, false), true);
						CarnotSymbol carnotGatewaySymbol = MakeOrGetGatewaySymbol(carnotActivitySymbol.Oid, "join");
						carnotGatewaySymbol.UpdateGateway(carnotActivitySymbol, "join", connectorAnchor);
						// The join connection runs from the gateway to the activity, using
						// opposite anchors on the two ends.
						carnotConnections.MakeOrGetChildTransitionConnection(carnotGatewaySymbol.Oid, carnotActivitySymbol.Oid).Update(
						carnotGatewaySymbol.Oid, connectorAnchor, carnotActivitySymbol.Oid, ConnectorAnchorHelper.GetOpositeAnchor(connectorAnchor));
					}
					else
						RemoveJoinGateway(carnotActivitySymbol.Oid, carnotConnections);

					// split gateway
					if ( xpdlActivity.GetOutgoingTransitions().Count > 1 )
					{
						ConnectorAnchor connectorAnchor = ConnectorAnchorHelper.CalculateAnchor(activityCenter, GetConnectedSymbolsCenter(xpdlActivity, false, true), true);
						CarnotSymbol carnotGatewaySymbol = MakeOrGetGatewaySymbol(carnotActivitySymbol.Oid, "split");
						carnotGatewaySymbol.UpdateGateway(carnotActivitySymbol, "split", connectorAnchor);
						// The split connection runs from the activity to the gateway, the reverse
						// of the join direction.
						carnotConnections.MakeOrGetChildTransitionConnection(carnotActivitySymbol.Oid, carnotGatewaySymbol.Oid).Update(
						carnotActivitySymbol.Oid, ConnectorAnchorHelper.GetOpositeAnchor(connectorAnchor), carnotGatewaySymbol.Oid, connectorAnchor);
					}
					else
						RemoveSplitGateway(carnotActivitySymbol.Oid, carnotConnections);
				}

				// delete unused symbols
				{
					// Activity symbols whose ModelElement no longer names an activity are removed
					// together with their gateways and gateway connections.
					System.Xml.XmlNodeList carnotSymbols = GetChildSymbols("ACTIVITY");
					for ( int i=0; i  <  carnotSymbols.Count; i++ )
					{
						if ( carnotSymbols[i] is CarnotSymbol )
						{
							// Symbols with no ModelElement attribute are kept.
							if ( ((CarnotSymbol)carnotSymbols[i]).HasAttribute("ModelElement")
							&&   xpdlActivities.GetChildActivity(((CarnotSymbol)carnotSymbols[i]).GetAttribute("ModelElement")) == null )
							{
								RemoveSplitGateway(((CarnotSymbol)carnotSymbols[i]).Oid, carnotConnections);
								RemoveJoinGateway(((CarnotSymbol)carnotSymbols[i]).Oid, carnotConnections);
								RemoveChild(carnotSymbols[i]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns only the center coordinates of all connected symbols/nodes.
		/// </summary>
		public List<PointF> GetConnectedSymbolsCenter(XPDLActivity xpdlActivity, bool joinOnly, bool splitOnly)
		{
			List<PointF> connectedSymbolsCenter = new List<PointF>();

			// With joinOnly set, incoming neighbours count only when there are at least two of
			// them; without it, they are always included.
			if ( !joinOnly  ||  xpdlActivity.GetIncomingTransitions().Count > 1 )
			{
	            foreach ( XPDLTransition xpdlTransition in xpdlActivity.GetIncomingTransitions() )
	            {
					// Transitions whose other end has no activity symbol are skipped, so the list
					// can be shorter than the transition count, or empty.
					CarnotSymbol carnotActivitySymbol = GetChildActivitySymbol(xpdlTransition.From);
		            if ( carnotActivitySymbol != null )
		            	connectedSymbolsCenter.Add(carnotActivitySymbol.GetCenter());
				}
			}
			if ( !splitOnly  ||  xpdlActivity.GetOutgoingTransitions().Count > 1 )
			{
	            foreach ( XPDLTransition xpdlTransition in xpdlActivity.GetOutgoingTransitions() )
	            {
					CarnotSymbol carnotActivitySymbol = GetChildActivitySymbol(xpdlTransition.To);
		            if ( carnotActivitySymbol != null )
		            	connectedSymbolsCenter.Add(carnotActivitySymbol.GetCenter());
				}
			}
			return connectedSymbolsCenter;
		}

		/// <summary>
		/// Removes the split gateway symbol.
		/// </summary>
		private void RemoveSplitGateway(string activitySymbolOid, CarnotConnections carnotConnections)
		{
			CarnotSymbol carnotGatewaySymbol = GetGatewaySymbol(activitySymbolOid, "split");
			if ( carnotGatewaySymbol != null )
			{
				// The split connection is keyed activity to gateway, matching how it is created in
				// Update.
				carnotConnections.RemoveChildTransitionConnection(activitySymbolOid, carnotGatewaySymbol.Oid);
				RemoveChild(carnotGatewaySymbol);
			}
		}

		/// <summary>
		/// Removes the join gateway symbol.
		/// </summary>
		private void RemoveJoinGateway(string activitySymbolOid, CarnotConnections carnotConnections)
		{
			CarnotSymbol carnotGatewaySymbol = GetGatewaySymbol(activitySymbolOid, "join");
			if ( carnotGatewaySymbol != null )
			{
				// The join connection is keyed gateway to activity, the reverse of the split key.
				carnotConnections.RemoveChildTransitionConnection(carnotGatewaySymbol.Oid, activitySymbolOid);
				RemoveChild(carnotGatewaySymbol);
			}
		}

		/// <summary>
		/// Gets or creates the activity symbol element for the specified model element oid.
		/// </summary>
		private CarnotSymbol MakeOrGetChildActivitySymbol(string modelElementId)
		{
			CarnotSymbol carnotSymbol = GetChildActivitySymbol(modelElementId);
            if ( carnotSymbol == null )
				carnotSymbol = (CarnotSymbol)AppendChild(new CarnotSymbol(XpdlDocument, false));
			return carnotSymbol;
		}

		/// <summary>
		/// Gets the activity symbol element for the specified model element oid or null.
		/// </summary>
		private CarnotSymbol GetChildActivitySymbol(string modelElementId)
		{
			return GetChildSymbolByModelElementId(modelElementId, "ACTIVITY");
		}

		/// <summary>
		/// Gets or creates the default pool symbol element.
		/// </summary>
		private CarnotSymbol MakeOrGetDefaultPoolSymbol()
		{
			CarnotSymbol carnotSymbol = GetDefaultPoolSymbol();
            if ( carnotSymbol == null )
				carnotSymbol = (CarnotSymbol)AppendChild(new CarnotSymbol(XpdlDocument, false));
			return carnotSymbol;
		}

		/// <summary>
		/// Gets or creates the gateway symbol element for the specified model element oid and gateway symbol type.
		/// </summary>
		private CarnotSymbol MakeOrGetGatewaySymbol(string modelElementId, string flowKind)
		{
			// The gateway is keyed by the activity symbol's Oid, not by the activity id.
			CarnotSymbol carnotSymbol = GetGatewaySymbol(modelElementId, flowKind);
            if ( carnotSymbol == null )
				carnotSymbol = (CarnotSymbol)AppendChild(new CarnotSymbol(XpdlDocument, false));
			return carnotSymbol;
		}

		/// <summary>
		/// Gets the activity symbol element for the specified model element oid or null.
		/// </summary>
        private CarnotSymbol GetChildSymbolByModelElementId(string modelElementId, string symbolKind)
		{
			// The id is placed inside the XPath quotes as given, so an id containing an apostrophe
			// breaks the query.
			CarnotElement xpdlElement = SelectSingleElement("child::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@ModelElement='" + modelElementId + "' and @Kind='" + symbolKind + "']");
			if ( xpdlElement is CarnotSymbol )
				return (CarnotSymbol)xpdlElement;
			return null;
		}

		/// <summary>
		/// Gets the default pool symbol element or null.
		/// </summary>
		private CarnotSymbol GetDefaultPoolSymbol()
		{
			// The default pool is recognised by the fixed Id "_default_pool__1", which must match
			// the Id set in CarnotSymbol.UpdatePool.
			CarnotElement xpdlElement = SelectSingleElement("child::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@Id='_default_pool__1' and @Kind='POOL']");
			if ( xpdlElement is CarnotSymbol )
				return (CarnotSymbol)xpdlElement;
			return null;
		}

		/// <summary>
		/// Gets the gateway symbol element for the specified model element oid and gateway symbol type or null.
		/// </summary>
		public CarnotSymbol GetGatewaySymbol(string modelElementId, string flowKind)
		{
			CarnotElement xpdlElement = SelectSingleElement("child::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@ModelElement='" + modelElementId + "' and @Kind='GATEWAY' and @FlowKind='" + flowKind + "']");
			if ( xpdlElement is CarnotSymbol )
				return (CarnotSymbol)xpdlElement;
			return null;
		}

		/// <summary>
		/// Get a set of Child Symbols with a specified symbol kind or not.
		/// </summary>
		public System.Xml.XmlNodeList GetChildSymbols(string symbolKind)
		{
            return SelectNodes("child::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@Kind='" + symbolKind + "']", XpdlDocument.XpdlNamespaceManager);
		}

		/// <summary>
		/// Removes the specified activity symbol.
		/// </summary>
		public void RemoveChildActivitySymbol(string modelElementId)
		{
			CarnotSymbol carnotActivitySymbol = GetChildActivitySymbol(modelElementId);
			if ( carnotActivitySymbol != null )
				RemoveChild(carnotActivitySymbol);
		}

		/// <summary>
		/// Removes the locations of the corresponding activity symbol.
		/// </summary>
		public void RemoveChildActivitySymbolLocation(string modelElementId)
		{
			CarnotSymbol carnotActivitySymbol = GetChildActivitySymbol(modelElementId);
			if ( carnotActivitySymbol != null )
			   carnotActivitySymbol.RemoveBounds();
        }

		/// <summary>
		/// Gets the object oid of the corresponding activity symbol.
		/// </summary>
		public string GetChildActivitySymbolObjectId(string modelElementId)
		{
			CarnotSymbol carnotActivitySymbol = GetChildActivitySymbol(modelElementId);
			if ( carnotActivitySymbol != null )
			   return carnotActivitySymbol.Oid;
			return null;
		}

		/// <summary>
		/// Remove all locations.
		/// </summary>
		public void RemoveLocations()
		{
            // Only the size and position attributes are removed, so the child count stays the same
            // and index iteration is unaffected.
            for ( int i=0; i < ChildNodes.Count; i++ )
            {
				if ( ChildNodes[i] is CarnotSymbol )
					((CarnotSymbol)ChildNodes[i]).RemoveBounds();
            }
		}
	}
}
