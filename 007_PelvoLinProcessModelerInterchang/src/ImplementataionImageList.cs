/*
 * Base class for image lists that show one icon per kind of implementation element. It owns a
 * 24x24, 16-bit WinForms ImageList, lets subclasses add icons and get back each icon's index, and
 * leaves the mapping from element to image and type label to subclasses. Disposing releases the
 * ImageList.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Interchange 
{
	public abstract class ImplementataionImageList : IDisposable
	{
		private bool disposed;

		private ImageList imageList = new ImageList();

		public ImplementataionImageList()
		{
			this.imageList.ImageSize = new Size(24, 24);
			this.imageList.ColorDepth = ColorDepth.Depth16Bit;
		}

		~ImplementataionImageList(){ Dispose(false); }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The ImageList is released only on an explicit Dispose, not from the finalizer, where
		/// other managed objects may already be finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
				if(disposing)
				{
					this.imageList.Dispose();
				}
			}
			disposed = true;
		}
		
		public abstract string GetType(ImplementationElement implementationElement);

		public abstract Image GetImage(ImplementationElement implementationElement);

		public ImageList ImageList { get { return this.imageList; } }

		/// <summary>
		/// Draws the icon onto a transparent 32-bit premultiplied bitmap and adds it. The returned
		/// index is the list count before the add, so the first icon gets 0 and the second gets 1.
		/// </summary>
		protected int AddIcon(Icon icon) {
			int imageIndex;
			//get the Bitmap out of the Icon
			Bitmap transparentBitmap = new Bitmap(icon.Width, icon.Height,
				PixelFormat.Format32bppPArgb);
			//now draw the icon on the bitmap
			Graphics graphic = Graphics.FromImage(transparentBitmap);
			Brush transparentBrush = new SolidBrush(Color.Empty);
			graphic.FillRectangle(transparentBrush, 0, 0, 
				transparentBitmap.Width, transparentBitmap.Height);
			transparentBrush.Dispose();
			graphic.DrawIcon(icon, 0, 0);
			graphic.Dispose();
			//add the image and save the image index
			imageIndex = this.imageList.Images.Count;
			this.imageList.Images.Add(transparentBitmap);
			return imageIndex;
		}
	}
}
