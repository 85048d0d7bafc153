/*
 * Contract for a section that records which attribute nodes belong to a user view and filters a
 * node's children for display, reporting whether a user-view button is needed.
 */
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	public interface IAttributeSection
	{
		bool IsUserView { get; set; }

		bool IsInUserView(AttributeNode attributeNode);

		void SetUserView(AttributeNode attributeNode, bool userView);

		List<AttributeNode> GetVisibleChildAttributes(AttributeNode attributeNode, out bool needUserViewButton);
	}
}
