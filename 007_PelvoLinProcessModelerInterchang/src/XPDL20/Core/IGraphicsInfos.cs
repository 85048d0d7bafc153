using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// An XPDL element that carries graphics information: the entries written by this modeler
	/// (PMGraphicsInfos) and those of other tools (OtherGraphicsInfos), each as the Core's
	/// GraphicsInfo that the drawing is built from.
	/// </summary>
	public interface IGraphicsInfos
	{
		List<GraphicsInfo> PMGraphicsInfos { get; }

		List<GraphicsInfo> OtherGraphicsInfos { get; }
	}

	/// <summary>
	/// The names that the elements of IGraphicsInfos share.
	/// </summary>
	public sealed class IGraphicsInfos_Fields
	{
		/// <summary>
		/// The child element that holds the NodeGraphicsInfo entries of a node.
		/// </summary>
		public const string NodeGraphicsInfos = XPDLConstants.ELEMENT_NODE_GRAPHICS_INFOS;

		private IGraphicsInfos_Fields()
		{
		}
	}
}
