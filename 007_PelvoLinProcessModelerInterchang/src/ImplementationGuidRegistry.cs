using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Maps each base id to the guids derived from it, and the reverse. The usedGuids table tracks
	/// which derived guids have been handed out since it was last cleared, so repeated conversions
	/// reuse the same guids in the same order.
	/// </summary>
	public class ImplementationGuidRegistry
	{
		private Hashtable baseToDerived = new Hashtable();
		private Hashtable derivedToBase = new Hashtable();
		private Hashtable usedGuids = new Hashtable();

		public ImplementationGuidRegistry()
		{
		}

		public ImplementationGuidRegistry(ImplementationGuidRegistry other)
		{
			// Each derived-guid list is copied, so appending a guid in one registry does not
			// show up in the other.
			baseToDerived = new Hashtable();
			foreach (DictionaryEntry entry in other.baseToDerived)
				baseToDerived.Add(entry.Key, ((ArrayList)entry.Value).Clone());
			derivedToBase = (Hashtable)other.derivedToBase.Clone();
			usedGuids = (Hashtable)other.usedGuids.Clone();
		}

		public virtual ImplementationGuidRegistry Clone()
		{
			return new ImplementationGuidRegistry(this);
		}

		#region Removing GUID
		/// <summary>
		/// Removes the guids of the object as well as the guid references (i.e. query TaskGuid or SubProcessGuid for tasks)
		/// </summary>
		/// <param name="bpmnObject"></param>
		public void RemoveGuids(BPMNObject bpmnObject)
		{
			if (bpmnObject != null)
			{
				RemoveGuids(bpmnObject.GetId());
				// Guids registered under a referenced repository task or subprocess are removed
				// together with the object's own.
				if (bpmnObject is BPMNTask && ((BPMNTask)bpmnObject).HasRepositoryTaskRef()) RemoveGuids(((BPMNTask)bpmnObject).GetTaskRef().GetId());
				if (bpmnObject is BPMNSubProcess && ((BPMNSubProcess)bpmnObject).HasRepositoryProcessRef()) RemoveGuids(((BPMNSubProcess)bpmnObject).GetSubProcessRef().GetId());
			}
		}

		/// <summary>
		/// Removes the guids for an gui id
		/// </summary>
		/// <param name="guiId">GuiId.</param>
		private void RemoveGuids(string guiId)
		{
			if (baseToDerived.Contains(guiId))
			{
				foreach (string guid in GetDerivedGuids(guiId))
					derivedToBase.Remove(guid);
				baseToDerived.Remove(guiId);
			}
		}
		#endregion
		#region Getting GUIDs
		/// <summary>
		/// Gets the derived guid, creating it if necessary (unused, avalable otherwise)
		/// </summary>
		/// <param name="baseGuid">Base guid.</param>
		/// <returns></returns>
		public string GetDerivedGuid(string baseGuid)
		{
			// This call also registers the base id with an empty list if it is not already
			// present.
			ArrayList derivedGuids = GetDerivedGuids(baseGuid);
			for (int i = 0; i < derivedGuids.Count; i++)
			{
				// The first derived guid not yet handed out in this pass is returned. For example,
				// with derived guids [a, b] and a already used, b is returned.
				if (!usedGuids.Contains(derivedGuids[i]))
				{
					usedGuids.Add(derivedGuids[i], null);
					return (string) derivedGuids[i];
				}
			}
            
			// A new guid is minted only when all existing derived guids are in use.
			string guid = System.Guid.NewGuid().ToString();
			derivedGuids.Add(guid);
			derivedToBase.Add(guid, baseGuid);
			usedGuids.Add(guid, null);
			return guid;
		}

		/// <summary>
		/// Gets the derived guid, creating it if necessary (unused, avalable otherwise)
		/// </summary>
		/// <param name="bpmnObject"></param>
		/// <returns></returns>
		public string GetDerivedGuid(BPMNObject bpmnObject)
		{
			if (bpmnObject == null) return null;
			return GetDerivedGuid(bpmnObject.GetId());
		}
		#endregion

        #region Helpers
		/// <summary>
		/// Clears the used guids registry.
		/// </summary>
		public void ClearUsedGuidsRegistry()
		{
			// Clearing this table makes all derived guids available again, so the next pass gets
			// them in the same order.
			usedGuids.Clear();
		}

		/// <summary>
		/// Answer whether or not the specified guid is registered in this registry as a base GUID.
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <returns></returns>
		public bool ContainsBaseGuid(string guid)
		{
			return baseToDerived.Contains(guid);
		}

		/// <summary>
		/// Answer whether or not the specified guid is registered in this registry as a derived GUID.
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <returns></returns>
		public bool ContainsDerivedGuid(string guid)
		{
			return derivedToBase.Contains(guid);
		}

		/// <summary>
		/// Answer whether or not the specified guid is registered in this registry as a base or derived GUID.
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <returns></returns>
		public bool ContainsGuid(string guid)
		{
			return ContainsBaseGuid(guid) || ContainsDerivedGuid(guid);
		}

		/// <summary>
		/// Answer whether or not the specified guid is registered in this registry with the 
		/// specified derived GUID. (i.e. the derived GUID is derived from the base GUID)
		/// </summary>
		/// <param name="baseGuid">The base guid.</param>
		/// <param name="guid">The guid.</param>
		/// <returns></returns>
		public bool IsDerivedFrom(string baseGuid, string guid)
		{
			return baseToDerived.Contains(baseGuid) && ((ArrayList) baseToDerived[baseGuid]).Contains(guid);
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		private void Clear()
		{
			baseToDerived.Clear();
			derivedToBase.Clear();
			ClearUsedGuidsRegistry();
		}

		/// <summary>
		/// Gets the derived guids.
		/// </summary>
		/// <param name="baseGuid">The base guid.</param>
		/// <returns></returns>
		private ArrayList GetDerivedGuids(string baseGuid)
		{
			if (!baseToDerived.Contains(baseGuid))
			{
				baseToDerived.Add(baseGuid, new ArrayList());
			}
			return (ArrayList)baseToDerived[baseGuid];
		}

		/// <summary>
		/// Initializes from XML element.
		/// </summary>
		/// <param name="guidRegistryElement">The guid registry element.</param>
		public void InitializeFromXmlElement(XmlElement guidRegistryElement)
		{
			Clear();
			if (guidRegistryElement != null)
			{
				foreach (XmlElement baseGuidElement in guidRegistryElement.SelectNodes("child::BaseGuid"))
				{
					if (baseGuidElement.HasAttribute("GUID"))
					{
						string baseGuid = baseGuidElement.GetAttribute("GUID");
						ArrayList derievedGuids = new ArrayList();
						baseToDerived.Add(baseGuid, derievedGuids);
						// A duplicate base or derived guid in the input makes Add throw. Used-guid
						// state is never restored from XML.
						foreach (XmlElement derievedGuidElement in (XmlNodeList) baseGuidElement.SelectNodes("child::DerivedGuid"))
						{
							derievedGuids.Add(derievedGuidElement.InnerText);
							derivedToBase.Add(derievedGuidElement.InnerText, baseGuid);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the XML element.
		/// </summary>
		/// <param name="xmlDocument">The XML document.</param>
		/// <returns></returns>
		public XmlElement CreateXmlElement(XmlDocument xmlDocument)
		{
			XmlElement guidRegistryElement = xmlDocument.CreateElement("GuidRegistry");
			foreach (DictionaryEntry baseGuidEntry in baseToDerived)
			{
				XmlElement baseGuidElement = xmlDocument.CreateElement("BaseGuid");
				baseGuidElement.SetAttribute("GUID", (string)baseGuidEntry.Key);
				guidRegistryElement.AppendChild(baseGuidElement);
				foreach (string derivedGuid in (ArrayList)baseGuidEntry.Value)
				{
					XmlElement derivedGuidElement = xmlDocument.CreateElement("DerivedGuid");
					derivedGuidElement.InnerText = derivedGuid;
					baseGuidElement.AppendChild(derivedGuidElement);
				}
			}
			return guidRegistryElement;
		}
        #endregion
    }
}
