using System;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements
{
	/// <summary>
	/// The glyph of a hyperlink row: the link sign in place of the expand glyph.
	/// </summary>
	[Serializable]
	public class NodeLinkElement : NodeElement
	{
		protected override Image GetImage()
		{
			return Icons.NodeHyperlink;
		}
	}
}
