/*
 * Fills a Carnot "Connection" element that draws a transition between two diagram symbols. The
 * transition overload finds its end points through CarnotSymbols. At the source it prefers a split
 * gateway symbol over the plain activity symbol, and at the target a join gateway symbol. It takes
 * the anchors from the BPMN sequence flow kept on the transition. The explicit overload takes
 * symbol ids and anchors directly and drops any model element link. Both overloads turn anchors
 * into Carnot side names through one shared mapping.
 */
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    //=========================================================================
    //  Class        - CarnotConnection
    //  Project      - ProcessModeler
    //  Description  - CarnotConnection Class of ProcessModeler
    //  Date Written - 2006/03/12
    //=========================================================================
    public class CarnotConnection : CarnotElement
    {
        //=====================================================================
        // Constructor
        //=====================================================================
        public CarnotConnection(XPDLDocument document, bool isLoading)
            : base("Connection", document, isLoading) { }
        //---------------------------------------------------------------------
        public void Update(XPDLTransition xpdlTransition, CarnotSymbols carnotSymbols)
        {
            SetAttribute("Kind", "TRANSITION");
            // ModelElement ties the connection to the XPDL transition by its Id; the other Update
            // overload removes it again.
            SetAttribute("ModelElement", xpdlTransition.Id);

            string sourceSymbol = carnotSymbols.GetChildActivitySymbolObjectId(xpdlTransition.From);
            // If the source activity symbol has a split gateway symbol, the gateway's Oid replaces
            // it, so the line leaves the gateway rather than the activity.
            CarnotSymbol carnotSymbol = carnotSymbols.GetGatewaySymbol(sourceSymbol, "split");
            if (carnotSymbol != null)
            {
                sourceSymbol = carnotSymbol.Oid;
            }
            SetAttribute("SourceSymbol", sourceSymbol);
            // The anchor comes from the BPMN sequence flow stored on the transition. Only
            // XPDLTransition.Update with a sequence flow stores it, so that call must come first
            // for the anchor to reflect this flow.
            SetAttribute("SourceAnchor", ConnectorAnchorToCarnotAnchor(ConnectorAnchorHelper.GetSourceConnectorAnchor(xpdlTransition.BpmnSequenceFlow)));

            string targetSymbol = carnotSymbols.GetChildActivitySymbolObjectId(xpdlTransition.To);
            // Mirror of the source case: a join gateway symbol on the target replaces the activity
            // symbol as the end point.
            CarnotSymbol carnotSymbol2 = carnotSymbols.GetGatewaySymbol(targetSymbol, "join");
            if (carnotSymbol2 != null)
            {
                targetSymbol = carnotSymbol2.Oid;
            }
            SetAttribute("TargetSymbol", targetSymbol);
            SetAttribute("TargetAnchor", ConnectorAnchorToCarnotAnchor(ConnectorAnchorHelper.GetTargetConnectorAnchor(xpdlTransition.BpmnSequenceFlow)));
        }
        //---------------------------------------------------------------------
        public void Update(string sourceSymbol, ConnectorAnchor sourceAnchor, string targetSymbol, ConnectorAnchor targetAnchor)
        {
            SetAttribute("Kind", "TRANSITION");
            RemoveAttribute("ModelElement");

            SetAttribute("SourceSymbol", sourceSymbol);
            SetAttribute("SourceAnchor", ConnectorAnchorToCarnotAnchor(sourceAnchor));
            SetAttribute("TargetSymbol", targetSymbol);
            SetAttribute("TargetAnchor", ConnectorAnchorToCarnotAnchor(targetAnchor));
        }
        //---------------------------------------------------------------------
        public void RemovePoints()
        {
            RemoveChildElement("Points");
        }
        //---------------------------------------------------------------------
        private static string ConnectorAnchorToCarnotAnchor(ConnectorAnchor connectorAnchor)
        {
            // Left, Top, Right and Bottom map to their lowercase names; every other value,
            // including any integer cast to the enum, falls back to "center".
            switch (connectorAnchor)
            {
                case ConnectorAnchor.Left: return "left";
                case ConnectorAnchor.Top: return "top";
                case ConnectorAnchor.Right: return "right";
                case ConnectorAnchor.Bottom: return "bottom";
                default: return "center";
            }
        }
    }
}
