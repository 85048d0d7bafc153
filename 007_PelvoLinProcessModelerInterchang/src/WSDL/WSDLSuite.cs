using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	/// <summary>
	/// WSDLSuite - container for WSDL Documents
	/// </summary>
	public class WSDLSuite
	{
		/// <summary>
		/// Documents are keyed by their prefix, so each prefix maps to at most one document.
		/// </summary>
		private Hashtable wsdlDocuments = new Hashtable();

		/// <summary>
		/// Initializes a new instance of the <see cref="WSDLSuite"/> class.
		/// </summary>
		public WSDLSuite()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WSDLSuite"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		public WSDLSuite(WSDLSuite other)
		{
			foreach (WSDLDocument wsdlDocument in other.WsdlDocuments)
			{
				// The copy holds clones, so changing documents in it leaves the source suite
				// unchanged.
				wsdlDocuments.Add(wsdlDocument.PrefixForBpel, wsdlDocument.Clone());
			}
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public WSDLSuite Clone()
		{
			return new WSDLSuite(this);
		}

		/// <summary>
		/// Imports the specified location.
		/// </summary>
		/// <param name="location">The location.</param>
		/// <param name="prefix">The prefix.</param>
		/// <param name="displayName">Display name.</param>
		/// <returns></returns>
		public WSDLDocument Import(WSDLLocation location, string prefix, string displayName)
		{
			// A prefix that is already taken is replaced by a generated one, so the returned
			// document's prefix can differ from the one requested.
			if (PrefixExists(prefix))
			{
				prefix = CreatePrefixForBpel();
			}

			WSDLDocument wsdlDocument = new WSDLDocument(location, prefix, displayName);
			wsdlDocuments.Add(prefix, wsdlDocument);
			return wsdlDocument;
		}

		/// <summary>
		/// Reloads the specified location.
		/// </summary>
		/// <param name="location">The location.</param>
		/// <param name="prefix">The prefix.</param>
		/// <param name="displayName">Display name.</param>
		/// <returns></returns>
		public WSDLDocument Reload(WSDLLocation location, string prefix, string displayName)
		{
			// Removing the old entry first lets the requested prefix be reused instead of being
			// replaced by a generated one.
			if (PrefixExists(prefix))
			{
				wsdlDocuments.Remove(prefix);
			}
			return Import(location, prefix, displayName);
		}

		/// <summary>
		/// Gets a list of WSDLDocuments
		/// </summary>
		public ICollection WsdlDocuments
		{
			get
			{
				// Returns a new list sorted by prefix on every call, so callers get a stable order
				// and cannot change the table through it.
				ArrayList wsdlDocuments = new ArrayList();
				wsdlDocuments.AddRange(this.wsdlDocuments.Values);
				wsdlDocuments.Sort(new WSDLComparer());
				return wsdlDocuments;
			}
		}

		/// <summary>
		/// Get a WSDLDocument by prefix
		/// </summary>
		/// <returns></returns>
		public WSDLDocument WsdlDocument(string prefix)
		{
			if (prefix != null && prefix.Length > 0 && wsdlDocuments.Contains(prefix))
				return (WSDLDocument)wsdlDocuments[prefix];
			else
				return null;
		}

		/// <summary>
		/// Adds the document.
		/// </summary>
		/// <param name="wsdlDocument">The wsdl document.</param>
		/// <returns></returns>
		public bool AddDocument(WSDLDocument wsdlDocument)
		{
			// When the prefix is already taken, nothing is added. The result is true only if the
			// existing document has the same location, so false signals a conflict.
			if (PrefixExists(wsdlDocument.PrefixForBpel))
				return WsdlDocument(wsdlDocument.PrefixForBpel).Location.Equals(wsdlDocument.Location);

			wsdlDocuments.Add(wsdlDocument.PrefixForBpel, wsdlDocument);
			return true;
		}

		/// <summary>
		/// Removes the document.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		public void RemoveDocument(string prefix)
		{
			if (prefix != null && prefix.Length > 0 && wsdlDocuments.Contains(prefix))
				wsdlDocuments.Remove(prefix);
		}

		/// <summary>
		/// Answer whether or not a document with the specified prefix already exists
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <returns></returns>
		public bool PrefixExists(string prefix)
		{
			return wsdlDocuments.Contains(prefix);
		}


		/// <summary>
		/// Answer whether or not a document with the specified location already exists
		/// </summary>
		/// <param name="location">The location.</param>
		/// <returns></returns>
		public bool LocationExists(WSDLLocation location)
		{
			foreach (WSDLDocument wsdlDocument in WsdlDocuments)
				if (wsdlDocument.Location.Equals(location))
					return true;

			return false;
		}

		/// <summary>
		/// Gets the XML byte array.
		/// </summary>
		/// <returns>The Xml document encoded as utf</returns>
		public byte[] GetXmlByteArray()
		{
			MemoryStream memoryStream = new MemoryStream();

			XmlDocument xmlDocument = CreateDocument();

			xmlDocument.Save(memoryStream);
			byte[] result = memoryStream.ToArray();
			memoryStream.Close();
			return result;
		}

		/// <summary>
		/// Creates the XML document.
		/// </summary>
		/// <returns></returns>
		public XmlDocument CreateDocument()
		{
			XmlDocument xmlDocument = new XmlDocument();
			// The declaration added here is dropped by the RemoveAll below, and the stream that is
			// saved receives the XmlDocument's own declaration.
			XmlProcessingInstruction newChild = xmlDocument.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			xmlDocument.AppendChild(newChild);

			XmlElement wsdlElement = xmlDocument.CreateElement("WSDLSuite");
			// The version written here must match what InitializeFromXmlElement accepts: a 2.0
			// prefix and a last part of 354.
			wsdlElement.SetAttribute("version", "2.0.354");
			foreach (WSDLDocument wsdlDocument in WsdlDocuments)
			{
				XmlElement documentElement = xmlDocument.CreateElement("WSDLDocument");
				documentElement.SetAttribute("location", wsdlDocument.Location.Location);
				documentElement.SetAttribute("prefixBPEL", wsdlDocument.PrefixForBpel);
				documentElement.SetAttribute("displayName", wsdlDocument.DisplayName);
				wsdlElement.AppendChild(documentElement);
			}
			xmlDocument.RemoveAll();
			xmlDocument.AppendChild(wsdlElement);
			return xmlDocument;
		}

		/// <summary>
		/// Gets the XML base64 encoded.
		/// </summary>
		/// <returns>The Xml document base64 encoded</returns>
		public string GetXmlBase64Encoded()
		{
			byte[] b = GetXmlByteArray();
			return Convert.ToBase64String(b);
		}

		/// <summary>
		/// Initializes from XML.
		/// </summary>
		/// <param name="xmlWsdlSuite">The XML WSDL suite.</param>
		public void InitializeFromXml(string xmlWsdlSuite)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, loading never fetches external DTDs or entities.
			xmlDocument.XmlResolver = null;

			xmlDocument.LoadXml(xmlWsdlSuite);
			InitializeFromXmlElement(xmlDocument.DocumentElement);
		}

		///<summary>
		///   Initializes the WSDL List based on a XmlElement
		/// </summary>
		public void InitializeFromXmlElement(XmlElement wsdlElement)
		{
			string version = wsdlElement.GetAttribute("version");

			if (version == null || version == "" || !version.StartsWith("2.0"))
			{
				ArgumentException e = new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.wsdlsuite.input.version.unknown"));
				PMLogger.Instance.ErrorLog(e.Message);
				throw e;
			}
			else
			{
				int versionNo;
				try
				{
					// The number after the last dot is compared, so "2.0.354" gives 354. A
					// non-numeric tail is logged and reported as an unknown version.
					versionNo = Convert.ToInt32(version.Substring(version.LastIndexOf(".") + 1));
				}
				catch(Exception ex)
				{
					PMLogger.Instance.ErrorLog(GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					ArgumentException e = new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.wsdlsuite.input.version.unknown"));
					PMLogger.Instance.ErrorLog(e.Message);
					throw e;
				}
				if (versionNo != 354)
				{
					throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.wsdlsuite.input.version.unknown"));
				}
			}

			// Existing entries are cleared only after the version check passes, so a rejected
			// input leaves the suite unchanged.
			wsdlDocuments.Clear();
			XmlNodeList wsdlDocumentNodeLst = wsdlElement.GetElementsByTagName("WSDLDocument");
			for (int wsdlDocumentNodeCntr = 0; wsdlDocumentNodeCntr < wsdlDocumentNodeLst.Count; wsdlDocumentNodeCntr++)
			{
				XmlElement wsdlDocumentElement = (XmlElement)wsdlDocumentNodeLst[wsdlDocumentNodeCntr];
				// Entries without a location or prefix are skipped silently. A missing display
				// name is derived from the location.
				if (wsdlDocumentElement.HasAttribute("location") &&
					wsdlDocumentElement.HasAttribute("prefixBPEL"))
				{
					WSDLLocation location = WSDLLocation.MakeFromString(wsdlDocumentElement.GetAttribute("location"));
					string prefix = wsdlDocumentElement.GetAttribute("prefixBPEL");

					string displayName;
					if (wsdlDocumentElement.HasAttribute("displayName"))
						displayName = wsdlDocumentElement.GetAttribute("displayName");
					else
						displayName = WSDLDocument.DefaultDisplayNameFromLocation(location.DisplayLocation);

					// A repeated prefix in the input makes Hashtable.Add throw, leaving the suite
					// partly filled.
					wsdlDocuments.Add(prefix, new WSDLDocument(location, prefix, displayName));
				}
			}
		}

		/// <summary>
		/// Initializes from XML base64 encoded.
		/// </summary>
		/// <param name="base64EncodedWsdlSuite">The base64 encoded WSDL suite.</param>
		public void InitializeFromXmlBase64Encoded(string base64EncodedWsdlSuite)
		{
			InitializeFromXml(new UTF8Encoding().GetString(Convert.FromBase64String(base64EncodedWsdlSuite)));
		}

		/// <summary>
		/// Creates a prefix for bpel.
		/// </summary>
		/// <returns></returns>
		public string CreatePrefixForBpel()
		{
			string prefix = "ns";
			int i;
			// Counting starts at count+1 and advances past taken names. For example, with ns1 and
			// ns2 present the search starts at ns3.
			for (i = wsdlDocuments.Count + 1; wsdlDocuments.Contains(prefix + i.ToString()); i++) ;
			return prefix + i.ToString();
		}

		/// <summary>
		/// Gets WSDLFault corresponding to the combination of both WebService and Message
		/// </summary>
		/// <param name="webService"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public WSDLFault GetFault(BPMNAttribute webService, BPMNAttribute message)
		{
			if (webService != null && message != null)
			{
				string webServiceInterface = SupportingTypeUtil.Instance.GetWebServiceInterface(webService);
				string webServiceOperation = SupportingTypeUtil.Instance.GetWebServiceOperation(webService);

				// The qualified interface name's prefix selects the document, and its local name
				// selects the port type.
				WSDLDocument wsdlDocument = WsdlDocument(XmlNameUtil.Instance.Prefix(webServiceInterface));
				if (wsdlDocument != null)
				{
					WSDLPortType wsdlPortType = wsdlDocument.Definitions.GetPortType(XmlNameUtil.Instance.LocalName(webServiceInterface));
					if (wsdlPortType != null)
					{
						WSDLOperation wsdlOperation = wsdlPortType.GetOperationByName(webServiceOperation);
						if (wsdlOperation != null)
						{
							string messageName = XmlNameUtil.Instance.LocalName(SupportingTypeUtil.Instance.GetMessageName(message));
							foreach (WSDLFault wsdlFault in wsdlOperation.Faults)
							{
								if (XmlNameUtil.Instance.LocalName(wsdlFault.GetAttrMessage()).Equals(messageName))
									return wsdlFault;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the fault with the specified fault name
		/// </summary>
		/// <param name="faultName">Name of the fault.</param>
		/// <returns>the fault with the specified fault name</returns>
		public WSDLFault GetFault(string faultName)
		{
			if (faultName != null)
			{
				// Searches every operation of every port type in the prefixed document and returns
				// the first fault whose name matches the local name.
				WSDLDocument wsdlDocument = WsdlDocument(XmlNameUtil.Instance.Prefix(faultName));
				if (wsdlDocument != null)
				{
					faultName = XmlNameUtil.Instance.LocalName(faultName);
					foreach (WSDLPortType wsdlPortType in wsdlDocument.Definitions.PortTypes)
					{
						foreach (WSDLOperation wsdlOperation in wsdlPortType.Operations)
						{
							foreach (WSDLFault wsdlFault in wsdlOperation.Faults)
							{
								if (faultName.Equals(wsdlFault.GetAttrName()))
									return wsdlFault;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Get PartnerLinkType by name
		/// </summary>
		/// <param name="partnerLinkTypeName">Name of the partner link type.</param>
		/// <returns></returns>
		public WSDLPartnerLinkType GetPartnerLinkType(string partnerLinkTypeName)
		{
			if (partnerLinkTypeName != null)
			{
				WSDLDocument wsdlDocument = WsdlDocument(XmlNameUtil.Instance.Prefix(partnerLinkTypeName));
				if (wsdlDocument != null)
				{
					partnerLinkTypeName = XmlNameUtil.Instance.LocalName(partnerLinkTypeName);
					foreach (WSDLPartnerLinkType wsdlPartnerLinkType in wsdlDocument.Definitions.PartnerLinkTypes)
					{
						if (partnerLinkTypeName.Equals(wsdlPartnerLinkType.GetAttrName()))
							return wsdlPartnerLinkType;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Get PartnerLinkType by operation
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		public WSDLPartnerLinkType GetPartnerLinkType(WSDLOperation operation)
		{
			if (operation != null)
			{
				string portTypeName = operation.PortType.GetAttrName();
				// Documents are searched in prefix order, so when several partner link types
				// reference the port type, the first in that order wins.
				foreach (WSDLDocument wsdlDocument in WsdlDocuments)
				{
					foreach (WSDLPartnerLinkType wsdlPartnerLinkType in wsdlDocument.Definitions.PartnerLinkTypes)
					{
						if (wsdlPartnerLinkType.ReferencesPortType(portTypeName))
							return wsdlPartnerLinkType;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Get PortType by name
		/// </summary>
		/// <param name="portTypeName">Name of the port type.</param>
		/// <returns></returns>
		public WSDLPortType GetPortType(string portTypeName)
		{
			if (portTypeName != null)
			{
				WSDLDocument wsdlDocument = WsdlDocument(XmlNameUtil.Instance.Prefix(portTypeName));
				if (wsdlDocument != null)
				{
					portTypeName = XmlNameUtil.Instance.LocalName(portTypeName);
					foreach (WSDLPortType wsdlPortType in wsdlDocument.Definitions.PortTypes)
					{
						if (portTypeName.Equals(wsdlPortType.GetAttrName()))
							return wsdlPortType;
					}
				}
			}
			return null;
		}

		#region Nested type: WSDLComparer

		private class WSDLComparer : IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				// Non-document objects compare as equal.
				if (x is WSDLDocument && y is WSDLDocument)
					return ((WSDLDocument) x).PrefixForBpel.CompareTo(((WSDLDocument) y).PrefixForBpel);

				return 0;
			}

			#endregion
		}

		#endregion
	}
}
