/*
 * Builds and caches a bitmap preview of a process page for drawing in an explorer view, and writes
 * the page's position back to the page. Make first tries a Visio-backed preview, whose page
 * assignment fetches the page picture, and falls back to a text placeholder if that throws. The
 * base DrawImage renders into a cached bitmap matching the requested size and rebuilds it only
 * when the size changes or after Reset. Subclasses decide how the image is fetched, drawn and
 * released, and Dispose frees the cached bitmap plus, for the Visio variant, the COM picture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;

using SD = System.Drawing;
using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    public abstract class PageImage : IDisposable
    {
        public class VisioPageImage : PageImage
        {
            /// <summary>
            /// COM picture fetched lazily from the page; ResetImage releases it through
            /// ReleaseComObject and clears it so the next UpdateImage fetches a fresh one.
            /// </summary>
            private stdole.IPictureDisp picture;

            private bool disposed = false;

            public VisioPageImage(VisioDocument visioDocument)
                : base(visioDocument)
            {
            }

            /// <summary>
            /// Releases the COM picture only on an explicit Dispose; the finally block makes the
            /// base class free the cached bitmap even if the release throws.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (!disposed)
                    {
                        if (disposing)
                        {
                            ResetImage();
                        }
                    }
                    disposed = true;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

            protected override void ResetImage()
            {
                if (picture != null)
                {
                    Marshal.ReleaseComObject(picture);
                    picture = null;
                }
            }

            protected override void DrawImage(System.Drawing.Graphics g, System.Drawing.Size size)
            {
                IntPtr intPTR = new IntPtr(picture.Handle);
                // Passing false means disposing the Metafile leaves the handle alone, since it
                // still belongs to the picture and is reused on later redraws.
                Metafile metafile = new Metafile(intPTR, false);
                // Fits the metafile into the target area while keeping its aspect ratio, leaving
                // empty bands on the spare sides.
                System.Drawing.Rectangle rcPicture = GetPictureRect(metafile, new Rectangle(0, 0, size.Width, size.Height));
                g.DrawImage(metafile, rcPicture);
                metafile.Dispose();
            }

            protected override void UpdateImage()
            {
                // Keeps an existing picture, so repeated bitmap rebuilds for new sizes reuse one
                // fetch until ResetImage clears it.
                if (picture == null)
                {
                    picture = VisioPage.Picture;
                }
            }
        }

        public class NoPreviewPageImage : PageImage
        {
            public NoPreviewPageImage(VisioDocument visioDocument)
                : base(visioDocument)
            {
            }

            /// <summary>
            /// Writes the page name and a localized no-preview message, centred horizontally and
            /// vertically in the whole area.
            /// </summary>
            protected override void DrawImage(System.Drawing.Graphics g, System.Drawing.Size size)
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                Font font = new Font("Arial", 10);
                g.DrawString(Name + "\r\n" + CoreResourceHelper.Instance.GetStringValue("pm.no.preview.available"), font, Brushes.Black, new RectangleF(0, 0, size.Width, size.Height), format);
                font.Dispose();
                format.Dispose();
            }
            protected override void ResetImage()
            {
            }
            protected override void UpdateImage()
            {
            }
        }

        private VisioDocument visioDocument;
        private PMPage pmPage;
        private System.Drawing.Bitmap imageBitmap;
        private bool disposed = false;

        /// <summary>
        /// Private, so only the nested classes can derive from this type.
        /// </summary>
        private PageImage(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

        /// <summary>
        /// Runs Dispose(false), which only marks the object disposed; the bitmap and COM picture
        /// are left untouched on this path.
        /// </summary>
        ~PageImage()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        protected abstract void ResetImage();

        protected abstract void DrawImage(System.Drawing.Graphics g, System.Drawing.Size size);

        protected abstract void UpdateImage();

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (imageBitmap != null)
                    {
                        imageBitmap.Dispose();
                    }
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Because assigning PmPage runs UpdateImage, a failure to get the Visio picture surfaces
        /// here and selects the placeholder variant for the same page.
        /// </summary>
        public static PageImage Make(PMPage pmPage, VisioDocument visioDocument)
        {
            PageImage image;
            try
            {
                image = new VisioPageImage(visioDocument);
                // The preview is built when the page is assigned.
                image.PmPage = pmPage;
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(typeof(PageImage), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                image = new NoPreviewPageImage(visioDocument);
                image.PmPage = pmPage;
            }
            return image;
        }

        /// <summary>
        /// Setting the page also runs UpdateImage.
        /// </summary>
        private PMPage PmPage
        {
            set
            {
                pmPage = value;
                UpdateImage();
            }
        }

        public string Name
        {
            get { return pmPage.Name; }
        }

        public void SetVisioPageIndex(short index)
        {
            VisioPage.Index = index;
        }

        /// <summary>
        /// Every Visio access in this class goes through this cast of the model page to the interop
        /// page.
        /// </summary>
        private Visio.IVPage VisioPage
        {
            get
            {
                return (Visio.IVPage)(pmPage.Page);
            }
        }

        /// <summary>
        /// Stores the position both on the model page and as custom properties on the page sheet.
        /// </summary>
        public void SetPosition(int positionX, int positionY)
        {
            pmPage.PositionX = positionX;
            pmPage.PositionY = positionY;
            ShapeUpdater.UpdateIntCustomProperty(VisioPage.PageSheet, "Prop.pagePositionX", positionX);
            ShapeUpdater.UpdateIntCustomProperty(VisioPage.PageSheet, "Prop.pagePositionY", positionY);
        }

        public void SelectPage()
        {
            visioDocument.VisioDocumentHelper.SelectPage(VisioPage, true);
        }

        /// <summary>
        /// Any failure is logged and swallowed, so painting goes on with nothing drawn for this
        /// page.
        /// </summary>
        public void DrawImage(System.Drawing.Graphics g, System.Drawing.Rectangle bounds)
        {
            try
            {
                if (imageBitmap == null || bounds.Size != imageBitmap.Size)
                {
                    CreateImageBitmap(g, bounds.Size);
                }
                g.DrawImage(imageBitmap, bounds);
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
        }

        /// <summary>
        /// Drops the bitmap and the subclass image, so the next draw fetches the page picture
        /// again.
        /// </summary>
        public void Reset()
        {
            Reset(true);
        }

        private void Reset(bool pictureChanged)
        {
            if (imageBitmap != null)
            {
                imageBitmap.Dispose();
                imageBitmap = null;
            }

            if (pictureChanged)
            {
                ResetImage();
            }
        }

        /// <summary>
        /// Reset(false) keeps the picture, so a resize only re-renders it; UpdateImage refetches
        /// only if it was released.
        /// </summary>
        private void CreateImageBitmap(System.Drawing.Graphics g, System.Drawing.Size size)
        {
            Reset(false);
            UpdateImage();
            imageBitmap = new System.Drawing.Bitmap(size.Width, size.Height, g);
            System.Drawing.Graphics bitmapGraphics = System.Drawing.Graphics.FromImage(imageBitmap);
            DrawImage(bitmapGraphics, size);
            bitmapGraphics.Dispose();
        }

        /// <summary>
        /// Example: a 200x100 image in 100x100 bounds gives width ratio 2 and height ratio 1, so
        /// the first branch inflates vertically by (100*100/200 - 100)/2 = -25, giving a centred
        /// 100x50 rectangle. Equal ratios return the bounds unchanged.
        /// </summary>
        protected System.Drawing.Rectangle GetPictureRect(System.Drawing.Image image, System.Drawing.Rectangle bounds)
        {
            System.Drawing.Rectangle rcPicture = bounds;
            // Each ratio compares an image side with the same side of the bounds; the larger one
            // marks the side that limits the scale.
            double dblPictureAspect = (double)image.Width / (double)rcPicture.Width;
            double dblRectangleAspect = (double)image.Height / (double)rcPicture.Height;
            if (dblPictureAspect > dblRectangleAspect)
            {
                rcPicture.Inflate(0, (int)((rcPicture.Width * image.Height / image.Width) - rcPicture.Height) / 2);
            }
            else if (dblPictureAspect < dblRectangleAspect)
            {
                rcPicture.Inflate((int)((rcPicture.Height * image.Width / image.Height) - rcPicture.Width) / 2, 0);
            }
            return rcPicture;
        }
    }
}
