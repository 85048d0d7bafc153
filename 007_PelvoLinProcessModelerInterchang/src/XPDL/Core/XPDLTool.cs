using System;
using PelvoLin.ProcessModeler.Interchange.XPDL.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLTool : XPDLElement
	{
		public XPDLTool(XPDLDocument document, bool isLoading) : base("Tool", document, isLoading) { }

		/// <summary>
		/// Updates the tool element with following information from the given parameters : 
		/// Id and Type : structure specifier
		/// </summary>
		/// <param name="id">id of the tool element</param>
		/// <param name="toolType">structure specifier</param>
		public void Update(string id, ToolType toolType)
		{
			SetAttribute("Id", id);
			SetAttribute("Type", ToolTypeToString(toolType));
		}

		/// <summary>
		/// Returns the application referenced by the tool
		/// if type attribute is set as "APPLICATION".
		/// </summary>
		/// <returns>application or null</returns>
		public XPDLApplication GetApplication()
		{
			// All three checks must hold; a tool of type PROCEDURE, or one without an Id, yields
			// null rather than a lookup.
			if (HasAttribute("Type") && GetAttribute("Type").Equals(ToolTypeToString(ToolType.Application)) && HasAttribute("Id"))
			{
				return (XPDLApplication)XpdlDocument.GetXpdlElementById("Application", Id);
			}

			return null;
		}

		private string ToolTypeToString(ToolType toolType)
		{
			// Every value other than Application maps to PROCEDURE, so a new enum member would
			// silently be written as PROCEDURE.
			switch (toolType)
			{
				case ToolType.Application : return "APPLICATION";
				default : return "PROCEDURE";
			}
		}

		/// <summary>
		/// Structural specifier of a tool element
		/// </summary>
		public enum ToolType
		{
			Application,
			Procedure			
		}
	}
}
