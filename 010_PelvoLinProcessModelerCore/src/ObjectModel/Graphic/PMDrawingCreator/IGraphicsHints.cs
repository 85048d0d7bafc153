using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator
{
	/// <summary>
	/// Tells the drawing creator where an imported file draws the elements.
	/// </summary>
	public interface IGraphicsHints
	{
		/// <summary>
		/// This modeler's graphics of the element (never null).
		/// </summary>
		List<GraphicsInfo> GetPMGraphicsInfos(BPMNElement bpmnElement);

		/// <summary>
		/// Other tools' graphics of the element (never null).
		/// </summary>
		List<GraphicsInfo> GetOtherGraphicsInfos(BPMNElement bpmnElement);
	}
}
