using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator
{
	/// <summary>
	/// What an interchange file tells of a page: name, logical id of its process level, physical
	/// id (number) and size in millimetres. Two infos stand for the same page when logical id
	/// and number agree.
	/// </summary>
	public class PageInfo
	{
		private readonly string pageName;
		private readonly string pageId;
		private readonly int pageNumber;
		private readonly SizeF pageSize;

		public PageInfo(string pageName, string pageId, int pageNumber, SizeF pageSize)
		{
			this.pageName = pageName;
			this.pageId = pageId;
			this.pageNumber = pageNumber;
			this.pageSize = pageSize;
		}

		public PageInfo(PMPage pmPage)
			: this(pmPage.Name, pmPage.LogicalId, pmPage.PhysicalId, pmPage.Size)
		{
		}

		public string PageName
		{
			get { return pageName; }
		}

		/// <summary>
		/// Logical id of the page's process level.
		/// </summary>
		public string PageId
		{
			get { return pageId; }
		}

		/// <summary>
		/// Physical id of the page.
		/// </summary>
		public int PageNumber
		{
			get { return pageNumber; }
		}

		/// <summary>
		/// SizeF.Empty when not known.
		/// </summary>
		public SizeF PageSize
		{
			get { return pageSize; }
		}

		public override bool Equals(object obj)
		{
			PageInfo other = obj as PageInfo;
			return other != null && other.pageId == pageId && other.pageNumber == pageNumber;
		}

		public override int GetHashCode()
		{
			return (pageId == null ? 0 : pageId.GetHashCode()) ^ pageNumber;
		}
	}
}
