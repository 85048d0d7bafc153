using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// The graphic model of a diagram: its pages, and on them the shapes.
	/// </summary>
	public partial class PMDrawing
	{
		private readonly PMPages pmPages = new PMPages();
		private string templateVersion;
		private string pmVersion;
		private string pmDetailVersion;
		private string reports;

		public PMPages PMPages
		{
			get { return pmPages; }
		}

		/// <summary>
		/// Version of the template the drawing was made from.
		/// </summary>
		public string TemplateVersion
		{
			get { return templateVersion; }
			set { templateVersion = value; }
		}

		public string PmVersion
		{
			get { return pmVersion; }
			set { pmVersion = value; }
		}

		public string PmDetailVersion
		{
			get { return pmDetailVersion; }
			set { pmDetailVersion = value; }
		}

		/// <summary>
		/// The drawing's report definitions (encoded XML), null if it has none.
		/// </summary>
		public string Reports
		{
			get { return reports; }
			set { reports = value; }
		}

		public void AddPMPage(PMPage pmPage)
		{
			if (!pmPages.Contains(pmPage))
			{
				pmPages.Add(pmPage);
			}
			pmPage.PMDrawing = this;
			foreach (PMShape pmShape in pmPage.PMShapes)
			{
				pmShape.PMDrawing = this;
			}
		}

		public void RemovePMPage(PMPage pmPage)
		{
			pmPages.Remove(pmPage);
		}

		/// <summary>
		/// The shape whose drawing's shape has the given unique id, null if none has.
		/// </summary>
		public PMShape GetPMShapeByShapeId(string shapeId)
		{
			if (shapeId == null)
			{
				return null;
			}
			foreach (PMPage pmPage in pmPages)
			{
				foreach (PMShape pmShape in pmPage.PMShapes)
				{
					if (shapeId == pmShape.ShapeId)
					{
						return pmShape;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The page whose page sheet has the given unique id, null if none has.
		/// </summary>
		public PMPage GetPMPageByShapeId(string pageId)
		{
			if (pageId == null)
			{
				return null;
			}
			foreach (PMPage pmPage in pmPages)
			{
				if (pageId == pmPage.PageId)
				{
					return pmPage;
				}
			}
			return null;
		}

		/// <summary>
		/// The page that stands for the given drawing's page, null if none does.
		/// </summary>
		public PMPage GetPageByVisioPage(object page)
		{
			if (page == null)
			{
				return null;
			}
			foreach (PMPage pmPage in pmPages)
			{
				if (page.Equals((object) pmPage.Page))
				{
					return pmPage;
				}
			}
			return null;
		}

		/// <summary>
		/// All pages of the process level with the given logical id, in drawing order.
		/// </summary>
		public PMPages GetPMPagesByLogicalId(string logicalId)
		{
			PMPages result = new PMPages();
			foreach (PMPage pmPage in pmPages)
			{
				if (pmPage.LogicalId == logicalId)
				{
					result.Add(pmPage);
				}
			}
			return result;
		}

		/// <summary>
		/// The first page of the process level that the given collapsed sub-process opens, null
		/// if it opens none.
		/// </summary>
		public PMPage GetPMPageByCollSubProcess(PMShape pmShape)
		{
			if (pmShape == null || !(pmShape.Element is BPMNSubProcess))
			{
				return null;
			}
			string logicalId = ((BPMNSubProcess) pmShape.Element).LogicalSheetId;
			if (logicalId == null || logicalId == "")
			{
				return null;
			}
			foreach (PMPage pmPage in pmPages)
			{
				if (pmPage.LogicalId == logicalId)
				{
					return pmPage;
				}
			}
			return null;
		}

		/// <summary>
		/// The shape of the collapsed sub-process that opens the process level of the given
		/// page, null if none does.
		/// </summary>
		public PMShape GetCollSubProcessByPMPage(PMPage pmPage)
		{
			if (pmPage == null || pmPage.LogicalId == null || pmPage.LogicalId == "")
			{
				return null;
			}
			foreach (PMPage page in pmPages)
			{
				foreach (PMShape pmShape in page.PMShapes)
				{
					if (pmShape.Element is BPMNSubProcess
						&& ((BPMNSubProcess) pmShape.Element).LogicalSheetId == pmPage.LogicalId)
					{
						return pmShape;
					}
				}
			}
			return null;
		}
	}
}
