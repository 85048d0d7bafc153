using System;
using System.Drawing;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Wraps an XML element of the type carnot:Symbol.
	/// </summary>
	public class CarnotSymbol : CarnotSymbolsContainer
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="isLoading"></param>
        public CarnotSymbol(XPDLDocument document, bool isLoading)
			: base("Symbol", document, isLoading)
		{
        }

		/// <summary>
		/// Sets the pool symbol.
		/// </summary>
		public void UpdatePool(XPDLWorkflowProcess xpdlWorkflowProcess)
		{
			// The pool is given origin 0,0 with width and height -1. These are written before
			// SetBounds is ever used, so they always overwrite.
			SetAttribute("Kind", "POOL");

			SetIdAndName("_default_pool__1", "Default Pool");

			SetAttribute("X", 0);
			SetAttribute("Y", 0);
			SetAttribute("Width", -1);
			SetAttribute("Height", -1);

			// Symbols are updated before connections, because the connection update reads the
			// finished symbols.
			MakOrGetSymbols().Update(xpdlWorkflowProcess.Activities, MakOrGetConnections());
			MakOrGetConnections().Update(xpdlWorkflowProcess.Transitions, this.Symbols);
		}

		/// <summary>
		/// Sets the activity symbol.
		/// </summary>
		public void UpdateActivity(XPDLActivity xpdlActivity)
		{
			SetAttribute("Kind", "ACTIVITY");

			UpdateBounds(xpdlActivity);
			SetAttribute("ModelElement", xpdlActivity.Id);
		}

		/// <summary>
		/// Sets the gateway symbol.
		/// </summary>
		public void UpdateGateway(CarnotSymbol activitySymbol, string flowKind, ConnectorAnchor anchor)
		{
			SetAttribute("Kind", "GATEWAY");

			RectangleF bs = activitySymbol.GetBounds();
			RectangleF bounds = new RectangleF();
			// This centers a 25-wide gateway on the activity; half of 25 is rounded down to 12.
			// For bs.X=100 and Width=80 the result is X=128. An anchor then moves one axis so the
			// gateway sits 15 units outside the activity edge.
			bounds.X = bs.X + bs.Width/2 - 12;		// 12 == half of diameter size 25
			bounds.Y = bs.Y + bs.Height/2 - 12;		// 12 == half of diameter size 25
			switch ( anchor )
			{
				case ConnectorAnchor.Left:
					// On the left the gateway's own width of 25 is subtracted as well, so its
					// right edge sits 15 from the activity. For bs.X=100 the result is X=60.
					bounds.X = bs.X - 15 - 25;	// 15 space
					break;
				case ConnectorAnchor.Right:
					bounds.X = bs.Right + 15;	// 15 space
					break;
				case ConnectorAnchor.Top:
					bounds.Y = bs.Y - 15 - 25;	// 15 space
					break;
				case ConnectorAnchor.Bottom:
					bounds.Y = bs.Bottom + 15;	// 15 space
					break;
			}
			bounds.Width = 25;
			bounds.Height = 25;
			// SetBounds writes only attributes that are not present yet, so a gateway that already
			// has a position keeps it.
			SetBounds(bounds);

			SetAttribute("ModelElement", activitySymbol.Oid);
			SetAttribute("FlowKind", flowKind);
		}

		/// <summary>
		/// Updates the activity position information and size.
		/// </summary>
		private void UpdateBounds(XPDLActivity xpdlActivity)
		{
		    // The cast to object forces a reference comparison, so an overloaded == on the flow
		    // object type is not used.
		    if ( (object)xpdlActivity.BpmnFlowObject != null )
				SetBounds(XpdlDocument.PositionHelperRegistry.Carnot.GetBounds(xpdlActivity.BpmnFlowObject));
		    else if ( xpdlActivity.TransitionRestrictions != null  &&  XmlElementWrapper.IsIndexedId(xpdlActivity.Id) )
		    {
		    	ProcessModeler.Core.ObjectModel.BPMNElement bpmnElement = XpdlDocument.BpmnElement(XmlElementWrapper.GetIdOfIndexedId(xpdlActivity.Id));

		    	PointF source, target;
		    	if ( bpmnElement is BPMNSequenceFlow  &&  ((BPMNSequenceFlow)bpmnElement).HasSource()  &&  ((BPMNSequenceFlow)bpmnElement).HasTarget() )
		    	{
					// use the center of the source and target element location
					source = XpdlDocument.PositionHelperRegistry.Carnot.GetLocation(((BPMNSequenceFlow)bpmnElement).GetSource());
					target = XpdlDocument.PositionHelperRegistry.Carnot.GetLocation(((BPMNSequenceFlow)bpmnElement).GetTarget());
					// The midpoint between source and target becomes the top-left corner of a
					// 20x20 box. For a source at (0,0) and a target at (100,40), this gives
					// (50,20).
					SetBounds(new RectangleF(source.X + (target.X - source.X) / 2, source.Y + (target.Y - source.Y) / 2, 20, 20));
		    	}
		    	else
		    	{
					// use the center of the connected symbols
	                System.Collections.Generic.List<PointF> symbolsCenter = ((CarnotSymbols)ParentNode).GetConnectedSymbolsCenter(xpdlActivity, false, false);
					// The average of the connected centers is used. With no connected symbols the
					// count is 0, and the float division produces NaN.
					float xValue = 0;
					float yValue = 0;
					foreach ( PointF p in symbolsCenter )
					{
						xValue += p.X;
						yValue += p.Y;
					}
					SetBounds(new RectangleF(xValue/symbolsCenter.Count, yValue/symbolsCenter.Count, 20, 20));
		    	}
		    }
		}

		/// <summary>
		/// Sets the location (X, Y) and the dimension (Width, Height) of the symbol where not yet set.
		/// </summary>
		private void SetBounds(RectangleF bounds)
		{
			// Existing values are never overwritten, so positions already set are preserved; call
			// RemoveBounds first to force a recalculation. Fractions are truncated toward zero.
			if ( !HasAttribute("X") )
				SetAttribute("X", ((int)bounds.X).ToString());
			if ( !HasAttribute("Y") )
				SetAttribute("Y", ((int)bounds.Y).ToString());
			if ( !HasAttribute("Width") )
				SetAttribute("Width", ((int)bounds.Width).ToString());
			if ( !HasAttribute("Height") )
				SetAttribute("Height", ((int)bounds.Height).ToString());
		}

		/// <summary>
		/// Removes the location and size information.
		/// </summary>
		public void RemoveBounds()
		{
			if ( HasAttribute("X") )
				RemoveAttribute("X");
			if ( HasAttribute("Y") )
				RemoveAttribute("Y");
			if ( HasAttribute("Width") )
				RemoveAttribute("Width");
			if ( HasAttribute("Height") )
				RemoveAttribute("Height");
		}

		/// <summary>
		/// Returns a rectangle that represents the location (X, Y) and the dimension (Width, Height).
		/// </summary>
		public RectangleF GetBounds()
		{
			// Missing attributes default to 0,0 and a size of -1. Convert.ToInt32 throws on
			// non-numeric attribute text.
			RectangleF bounds = new RectangleF(0, 0, -1, -1);
			if ( HasAttribute("X") )
				bounds.X = Convert.ToInt32(GetAttribute("X"));
			if ( HasAttribute("Y") )
				bounds.Y = Convert.ToInt32(GetAttribute("Y"));
			if ( HasAttribute("Width") )
				bounds.Width = Convert.ToInt32(GetAttribute("Width"));
			if ( HasAttribute("Height") )
				bounds.Height = Convert.ToInt32(GetAttribute("Height"));
			return bounds;
		}

		/// <summary>
		/// Returns a point object that represents the center of an element.
		/// </summary>
		public PointF GetCenter()
		{
			RectangleF bounds = GetBounds();
			// With the default size of -1, the center sits half a unit up and to the left of X,Y.
			return new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Height/2);
		}
	}
}
