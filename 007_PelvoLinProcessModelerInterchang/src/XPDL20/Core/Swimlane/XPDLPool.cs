using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane
{
	/// <summary>
	/// The XPDL Pool element of a BPMN pool: the process it holds (Process), whether it is drawn
	/// (BoundaryVisible), its orientation, its lanes and its graphics information.
	/// </summary>
	public class XPDLPool : XPDLBPMNObject, IGraphicsInfos
	{
		private static string[] PoolChildNameOrder = new string[] { XPDLConstants.ELEMENT_OBJECT, XPDLConstants.ELEMENT_LANES, IGraphicsInfos_Fields.NodeGraphicsInfos };

		public XPDLPool(XPDLDocument document, bool isLoading) : base(XPDLConstants.ELEMENT_POOL, document, isLoading) { }

		protected override string[] ChildNameOrder
		{
			get { return PoolChildNameOrder; }
		}

		/// <summary>
		/// The id of the WorkflowProcess that the pool holds.
		/// </summary>
		public string Process
		{
			get { return GetAttribute(XPDLConstants.ATTRIBUTE_PROCESS); }
		}

		/// <summary>
		/// A pool written with a horizontal description (the band above the body) is a vertical
		/// pool; the XPDL default orientation, horizontal, has its description on the left.
		/// </summary>
		public bool HorizontalDescription
		{
			get { return GetAttribute(XPDLConstants.ATTRIBUTE_ORIENTATION) == XPDLConstants.ORIENTATION_VERTICAL; }
		}

		public void Update(BPMNPool bpmnPool)
		{
			UpdateBPMNObject(bpmnPool);

			SetAttribute(XPDLConstants.ATTRIBUTE_PROCESS, bpmnPool.GetProcess().GetExternalId());
			// The invisible main pool holds the elements that no drawn pool holds.
			SetBoolAttribute(XPDLConstants.ATTRIBUTE_BOUNDARY_VISIBLE, !bpmnPool.MainPool);

			bool horizontalDescription = false;
			foreach (PMShape pmShape in bpmnPool.PMShapes)
			{
				if (pmShape is PMShapeSwimlane)
				{
					horizontalDescription = ((PMShapeSwimlane)pmShape).HorizontalDescription;
					break;
				}
			}
			SetAttribute(XPDLConstants.ATTRIBUTE_ORIENTATION, horizontalDescription ? XPDLConstants.ORIENTATION_VERTICAL : XPDLConstants.ORIENTATION_HORIZONTAL);

			if (bpmnPool.GetLanes().Count > 0)
			{
				MakeOrGetLanes().Update(bpmnPool);
			}
			MakeOrGetNodeGraphicsInfos().Update(bpmnPool.PMShapes);
		}

		public XPDLLanes MakeOrGetLanes()
		{
			return (XPDLLanes)MakeOrGet(XPDLConstants.ELEMENT_LANES);
		}

		public XPDLNodeGraphicsInfos MakeOrGetNodeGraphicsInfos()
		{
			return (XPDLNodeGraphicsInfos)MakeOrGet(IGraphicsInfos_Fields.NodeGraphicsInfos);
		}

		public List<GraphicsInfo> PMGraphicsInfos
		{
			get
			{
				List<GraphicsInfo> graphicsInfos = new List<GraphicsInfo>();
				foreach (XPDLNodeGraphicsInfo graphicsInfo in MakeOrGetNodeGraphicsInfos().PmNodeGraphicsInfos)
				{
					graphicsInfos.Add(new GraphicsInfoSwimlane(graphicsInfo.PageInfo, graphicsInfo.Location, graphicsInfo.Size, HorizontalDescription));
				}
				return graphicsInfos;
			}
		}

		public List<GraphicsInfo> OtherGraphicsInfos
		{
			get
			{
				List<GraphicsInfo> graphicsInfos = new List<GraphicsInfo>();
				foreach (XPDLNodeGraphicsInfo graphicsInfo in MakeOrGetNodeGraphicsInfos().OtherNodeGraphicsInfos)
				{
					graphicsInfos.Add(new GraphicsInfoSwimlane(graphicsInfo.PageInfo, graphicsInfo.Location, graphicsInfo.Size, HorizontalDescription, graphicsInfo.ToolId));
				}
				return graphicsInfos;
			}
		}

		public bool ImportTo(BPMNPool bpmnPool)
		{
			return ImportBPMNObjectTo(bpmnPool);
		}

		/// <summary>
		/// Makes the BPMN pool with its lanes; the process is made by the WorkflowProcess that the
		/// pool names. A pool written with BoundaryVisible="false" is the invisible main pool.
		/// </summary>
		public BPMNPool ConvertInto(XPDLConverter converter)
		{
			BPMNPool bpmnPool = BPMNElementFactory.GetInstance().CreatePool();
			converter.UpdateConvertedBpmnObject(bpmnPool, this);
			ImportTo(bpmnPool);
			bpmnPool.MainPool = GetAttribute(XPDLConstants.ATTRIBUTE_BOUNDARY_VISIBLE) == "false";
			if (HasChildElement(XPDLConstants.ELEMENT_LANES))
			{
				MakeOrGetLanes().ConvertInto(converter, bpmnPool);
			}
			return bpmnPool;
		}
	}
}
