/*
 * Base for BAM view elements. Each element gets an ID attribute derived from a GUID and a Name
 * attribute stripped of characters that BAM names must not contain. The static CreateBAMElement
 * builds the typed subclass for a local name.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	public class BAMElement : BAMXmlElement
	{
		/// <summary>
		/// Characters removed from names by BamName.
		/// </summary>
		private const string InvalidBamNameCharacters = "~!@#$%^&*-()+=[]{}|;\"'><,.??:\u0080ｫｻ";
		/// <summary>
		/// A cleaned name starting with one of these characters gets a leading underscore.
		/// </summary>
		private const string InvalidBamNameStartCharacters = " 0123456789";

		/// <summary>
		/// A newly built element gets a fresh random ID. When loading, the ID comes from the file
		/// instead.
		/// </summary>
		public BAMElement (string elementLocalName, BAMDocument document, bool loading): base (elementLocalName, document)
		{
			if (!loading)
				SetIdFromGuid (Guid.NewGuid().ToString());
		}

		public string NameAttr
		{
			get
			{
				return GetAttribute("Name");
			}
			set
			{
				// The value is cleaned first, so reading it back can differ from what was
				// assigned.
				SetAttribute ("Name",BamName (value));
			}
		}
		public string IdAttr
		{
			get
			{
				return GetAttribute("ID");
			}
			set
			{
				SetAttribute ("ID",value);
			}
		}
		public void SetIdAndName (BPMNElement bpmnElement)
		{
			if (bpmnElement != null)
			{
				SetIdFromGuid (bpmnElement.GetExternalId ());
				// An unnamed BPMN element uses its localized name instead.
				NameAttr = bpmnElement.IsUnnamed() ? bpmnElement.LocalizedName : bpmnElement.GetName();			
			}
		}
		public void SetIdFromGuid (string guid)
		{
			IdAttr = GetIdFromGuid(guid);
		}
		/// <summary>
		/// Drops hyphens and upper-cases, so "1a2b-3c" becomes "ID1A2B3C".
		/// </summary>
		public static string GetIdFromGuid (string guid)
		{
			return "ID" + guid.Replace ("-",string.Empty).ToUpper ();
		}
		/// <summary>
		/// Newlines become spaces, then invalid characters are dropped. For example, "1st.step"
		/// becomes "1ststep" and then "_1ststep" because it starts with a digit. A null or empty
		/// input gives "_".
		/// </summary>
		public static string BamName (string name)
		{
			string returnName = string.Empty;
			if (name != null)
			{
				name = name.Replace (Environment.NewLine," ");
				for (int i=0;i<name.Length;i++)
				{
					if (InvalidBamNameCharacters.IndexOf (name[i]) == -1)
					{
						returnName += name[i];
					}
				}
			}
			if (returnName.Length == 0 || InvalidBamNameStartCharacters.IndexOf (returnName[0]) != -1)
			{
				returnName = "_" + returnName;
			}
			return returnName;
		}

		//--------------------------------------
		// BAM View Informations for BAMElement
		//--------------------------------------
		public static BAMElement CreateBAMElement (string localName, BAMDocument bamDocument, bool loading)
		{
			if (localName.Equals ("Activity"))
				return new BAMActivity (bamDocument, loading);
			else if (localName.Equals ("ActivityView"))
				return new BAMActivityView (bamDocument, loading);
			else if (localName.Equals ("Alias"))
				return new BAMAlias (bamDocument, loading);
			else if (localName.Equals ("Checkpoint"))
				return new BAMCheckpoint (bamDocument, loading);
			else if (localName.Equals ("View"))
				return new BAMView (bamDocument, loading);
			else
				return null;
		}

	}

}
