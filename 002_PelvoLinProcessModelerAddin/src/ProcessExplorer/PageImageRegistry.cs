using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	/// <summary>
	/// Keeps one PageImage for each page of the document, made on first request, so that the
	/// grids share the pictures of the pages.
	/// </summary>
	public class PageImageRegistry : IDisposable
	{
		private VisioDocument visioDocument;
		private Hashtable pageImages = new Hashtable();

		public PageImageRegistry(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
		}

		public PageImage GetPageImage(PMPage pmPage)
		{
			if (pmPage == null)
			{
				return null;
			}

			PageImage pageImage = (PageImage)pageImages[pmPage];
			if (pageImage == null)
			{
				pageImage = PageImage.Make(pmPage, visioDocument);
				pageImages[pmPage] = pageImage;
			}
			return pageImage;
		}

		public void DeletePageImage(PMPage pmPage)
		{
			if (pmPage == null)
			{
				return;
			}

			PageImage pageImage = (PageImage)pageImages[pmPage];
			if (pageImage != null)
			{
				pageImages.Remove(pmPage);
				pageImage.Dispose();
			}
		}

		public void Dispose()
		{
			foreach (PageImage pageImage in pageImages.Values)
			{
				pageImage.Dispose();
			}
			pageImages.Clear();
		}
	}
}
