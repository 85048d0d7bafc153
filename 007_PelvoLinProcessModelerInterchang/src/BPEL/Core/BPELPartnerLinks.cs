/*
 * Maintains a BPEL partnerLinks element whose partnerLink children are keyed by name: adding
 * either creates a child or merges roles into the existing one, and importing copies a partner
 * link from another document only when its name is not already present.
 */
namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	public class BPELPartnerLinks : BPELElement
	{
		public BPELPartnerLinks(BPELDocument document, bool isLoading) : base("partnerLinks", document, isLoading) {}
		
		public bool ContainsPartnerLink(string partnerLinkName)
		{
			return HasChildWithName("partnerLink", partnerLinkName);
		}
		
		public void AddPartnerLink(string partnerLinkName, string partnerLinkTypeName, string myRole, string partnerRole)
		{
			// An existing partner link with this name keeps its partnerLinkType; only non-empty
			// roles are written onto it.
			BPELPartnerLink partnerLink = (BPELPartnerLink)GetChildByName("partnerLink", partnerLinkName);
			if (partnerLink == null)
			{
				AppendChild(new BPELPartnerLink(partnerLinkName, partnerLinkTypeName, myRole, partnerRole, this.BpelDocument));
			}
			else
			{
				partnerLink.UpdateRoles(myRole, partnerRole);
			}			
		}
		
		public void ImportPartnerLink(BPELPartnerLink importBpelPartnerLink)
		{
			// A null import fails this check and is ignored; an import whose name already exists
			// is skipped, so the first copy wins.
			if (importBpelPartnerLink is BPELPartnerLink)
			{ 
				if (!ContainsPartnerLink(importBpelPartnerLink.NameAttr))
				{			
					AppendChild(BpelDocument.ImportNode(importBpelPartnerLink, true));
				}  
			}		
		}
	}
	
	
	public class BPELPartnerLink : BPELElement
	{		
		public BPELPartnerLink(BPELDocument document, bool isLoading) : base("partnerLink", document, isLoading) {}
		        
		public BPELPartnerLink(string name, string partnerLinkTypeName, string myRole, string partnerRole, BPELDocument document) : base("partnerLink", document, false)
		{
			SetAttribute("name", name);
			SetAttribute("partnerLinkType", partnerLinkTypeName);
			UpdateRoles(myRole, partnerRole);
		}
		
		public void UpdateRoles(string myRole, string partnerRole)
		{
			// Null or empty roles are skipped, so a role that is already set is never cleared
			// here.
			if (myRole != null && myRole != "")
			{ 
				SetAttribute("myRole", myRole);
			}
			if (partnerRole != null && partnerRole != "")
			{ 
				SetAttribute("partnerRole", partnerRole);
			}
		}
	}
}
