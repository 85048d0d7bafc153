/*
 * Builds the BPELProcess element of a deployment descriptor for one process. Its id and source
 * file name come from the process name. Each partner link whose partner link type prefix resolves
 * to a WSDL location gets a partnerLinkBinding that holds a wsdlLocation property.
 */
using System;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Oracle
{
	public class XmlBPELProcess : XmlElement
	{
		/// <summary>
		/// The constructor does not attach this element anywhere in the document; the caller must
		/// append it.
		/// </summary>
		public XmlBPELProcess(BPELProcess bpelProcess, WSDLSuite wsdlSuite, XmlDocument document) : base("BPELProcess", "BPELProcess", document.NamespaceURI, document)
		{
			string processName = bpelProcess.GetAttribute("name");

			SetAttribute("id", processName);
			SetAttribute("src", processName + ".bpel");

			XmlElement partnerLinkBindings = document.CreateElement("partnerLinkBindings");
			XmlElement partnerLinkBinding;
			XmlElement wsdlLocationProperty;
			BPELPartnerLink partnerLink;
			string partnerLinkName;
			string prefixPartnerLinkType;
			string wsdlLocation;
			foreach(XmlNode childNode in bpelProcess.MakeOrGetPartnerLinks().ChildNodes)
			{
				if(childNode is BPELPartnerLink)
				{
					partnerLink = (BPELPartnerLink) childNode;
					partnerLinkName = partnerLink.GetAttribute("name");
					// The prefix of the partnerLinkType QName decides the WSDL source; a prefix
					// known to the suite wins over the process's internal WSDL prefix.
					prefixPartnerLinkType = XmlNameUtil.Instance.Prefix(partnerLink.GetAttribute("partnerLinkType"));
					
					wsdlLocation = null;
					if(wsdlSuite.PrefixExists(prefixPartnerLinkType))
					{
						wsdlLocation = wsdlSuite.WsdlDocument(prefixPartnerLinkType).Location.Location;
					} 
					else if(bpelProcess.InternalWsdlDocument.PrefixForBpel.Equals(prefixPartnerLinkType))
					{
						// compare with wsdlLocation of MakeInternalWsdl
						wsdlLocation = processName + BPELConstants.INTERNAL_WSDL_FILE_POSTFIX;
					}
					// A link whose prefix matches neither source gets no binding and is skipped
					// without notice.
					if(wsdlLocation != null)
					{
						partnerLinkBinding = document.CreateElement("partnerLinkBinding");
						partnerLinkBinding.SetAttribute("name", partnerLinkName);
						wsdlLocationProperty = document.CreateElement("property");
						wsdlLocationProperty.SetAttribute("name", "wsdlLocation");
						wsdlLocationProperty.InnerText = wsdlLocation;
						partnerLinkBinding.AppendChild(wsdlLocationProperty);
						partnerLinkBindings.AppendChild(partnerLinkBinding);	
					}
				}
			}
			// partnerLinkBindings is appended even when no link produced a binding.
			this.AppendChild(partnerLinkBindings);
		}
	}
}
