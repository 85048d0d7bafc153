using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLRoute.
	/// </summary>
	public class XPDLRoute : XPDLElement
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="isLoading"></param>
        public XPDLRoute(XPDLDocument document, bool isLoading)
			: base("Route", document, isLoading)
        {
        }

		/// <summary>
		/// Removes the gateway type and the properties regarding exclusive gateways.
		/// </summary>
		public void Update()
		{
			// This Update takes no gateway and strips all gateway-related attributes.
			RemoveAttribute("GatewayType");
			RemoveAttribute("Instantiate");
			RemoveAttribute("MarkerVisible");
		}

		/// <summary>
		/// Sets the corresponding properties regarding exclusive gateways.
		/// </summary>
		public void Update(BPMNGateway bpmnGateway)
		{
			SetAttribute("GatewayType", BpmnGatewayTypeToXpdl(bpmnGateway.GetGatewayType()));

			// GetAttributeByName is assumed to return the attribute only for the matching gateway
			// kind; for other kinds the attribute is removed instead.
			if ( bpmnGateway.IsXOREventGateway() )								// only XOREventGateway has the attribute
				SetBoolAttribute("Instantiate", bpmnGateway.GetAttributeByName("Instantiate").GetBoolAttributeValue());
			else
				RemoveAttribute("Instantiate");

			if ( bpmnGateway.IsXORDataGateway() )								// only XORDataGateway has the attribute
				SetBoolAttribute("MarkerVisible", bpmnGateway.GetAttributeByName("MarkerVisible").GetBoolAttributeValue());
			else
				RemoveAttribute("MarkerVisible");
		}

		/// <summary>
		/// Imports the corresponding properties regarding exclusive gateways to the specified instance.
		/// NOTE: call it after XPDLExtendedAttribute.ImportTo() !
		/// </summary>
		public bool ImportTo(BPMNGateway bpmnGateway, string splitJoinType)
		{
			// The split/join type takes precedence over the XPDL GatewayType; an unrecognised or
			// null split/join type falls back to GatewayType.
			UpdateGateway(bpmnGateway, splitJoinType, GetAttribute("GatewayType"));

			if ( bpmnGateway.IsXORGateway() )
			{
				// Any XOR gateway that is not a data gateway is treated as an event gateway.
				if ( bpmnGateway.IsXORDataGateway() )							// only XORDataGateway has the property
					bpmnGateway.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(GetBoolAttribute("MarkerVisible"));
				else															// only XOREventGateway has the property
					bpmnGateway.GetAttributeByName("Instantiate").SetBasicTypeAttributeValue(GetBoolAttribute("Instantiate"));
			}
			return true;
		}

		/// <summary>
		/// Updates and converts a single gateway.
		/// NOTE: call it after XPDLExtendedAttribute.ImportTo() !
		/// </summary>
		public static void UpdateGateway(BPMNGateway bpmnGateway, string xpdlSplitJoinType, string xpdlDefaultGatewayType)
		{
			// A null or unknown GatewayType maps to Exclusive.
			string gatewayType = XpdlGatewayTypeToBpmn(xpdlDefaultGatewayType);
			string exclusiveType = "Data";

			if ( xpdlSplitJoinType == "AND" )
				gatewayType = "Parallel";
			else if ( xpdlSplitJoinType == "OR" )
				gatewayType = "Inclusive";
			else if ( xpdlSplitJoinType == "XOR" )
				gatewayType = "Exclusive";
			else if ( xpdlSplitJoinType == "XOREVENT" )
			{
				gatewayType = "Exclusive";
				exclusiveType = "Event";
			}
			else if ( xpdlSplitJoinType == "COMPLEX" )
				gatewayType = "Complex";

			bpmnGateway.GetAttributeByName("GatewayType").SetStringAttributeValue(gatewayType);
			// ExclusiveType is set for every gateway kind, and is "Event" only for XOREVENT.
			bpmnGateway.GetAttributeByName("ExclusiveType").SetStringAttributeValue(exclusiveType);
		}

		/// <summary>
		/// Converts a BPMNGateway to an XPDLGateway type.
		/// </summary>
		public static string BpmnGatewayTypeToXpdl(string bpmnGatewayType)
      	{
			// Unknown BPMN types, including Exclusive, map to XOR. "Complex" keeps its mixed case
			// here, while XpdlGatewayTypeToSplitJoinType uses "COMPLEX".
			switch ( bpmnGatewayType )
			{
				case "Inclusive":
				    return "OR";
				case "Parallel":
					return "AND";
				case "Complex":
					return "Complex";
			}
			return "XOR";
		}

		/// <summary>
		/// Converts a XPDLGateway to an BPMNGateway type.
		/// </summary>
		public static string XpdlGatewayTypeToBpmn(string xpdlGatewayType)
      	{
			switch ( xpdlGatewayType )
			{
				case "OR":
				    return "Inclusive";
				case "AND":
					return "Parallel";
				case "Complex":
					return "Complex";
			}
			return "Exclusive";
		}

		/// <summary>
		/// Converts a XPDLGateway type to a split/join type.
		/// </summary>
		public static string XpdlGatewayTypeToSplitJoinType(string xpdlGatewayType)
      	{
			switch ( xpdlGatewayType )
			{
				case "OR":
				    return "OR";
				case "AND":
					return "AND";
				case "Complex":
					return "COMPLEX";
			}
			return "XOR";
		}
	}
}
