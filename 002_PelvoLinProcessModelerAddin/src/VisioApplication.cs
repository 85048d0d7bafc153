using System;

using System.Drawing;
using System.Windows.Forms;

using Office = Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin
{
    /// <summary>
    /// Handles the Visio Application
    /// </summary>
    public class VisioApplication
    {
        /// <summary>
        /// Contains the Visio Application
        /// </summary>
        private static Visio.Application visApp;

        //  Visio command bars
        private static Office.CommandBar drawObjSelContextMenuCommandBar;
        private static Office.CommandBar fullscreenContextMenuCommandBar;


        //
        //  Ctor/Dtor
        //

        private VisioApplication() { }

        //
        //  Public methods
        //

        /// <summary>
        /// Gets or sets the Visio Application
        /// </summary>
        public static Visio.Application Instance
        {
            get { return visApp; }
            set
            {
                // Setting null only clears the reference; the command bars found earlier stay
                // cached in their static fields.
                visApp = value;

                if (visApp != null)
                {
                    // Each lookup runs only while its cached bar is still null, so assigning the
                    // application again does not search again once a bar was found.
                    UpdateDrawObjSelContextMenuCommandBarName();
                    UpdateFullscreenContextMenuCommandBarName();
                }
            }
        }

        /// <summary>
        /// Clears the static reference so the version check below starts an invisible instance
        /// instead of using a quit application.
        /// </summary>
        private static void ApplicationQuit(Visio.Application app)
        {
            visApp = null;
        }

        /// <summary>
        /// Uptades the Visio Paths with the path returned from <see cref='VisioDocumentHelper.GetInstallPath'/> 
        /// </summary>
        ///
        public static void UpdateVisioPath()
        {
            UpdateVisioPath(VisioDocumentHelper.GetInstallPath(), Instance);
        }

        /// <summary>
        /// Uptades the Visio Paths with the specified path 
        /// </summary>
        public static void UpdateVisioPath(string path, Visio.IVApplication visApp)
        {
            bool updated = false;

            string tmp = visApp.TemplatePaths;
            // The test is a case-insensitive substring match without a trailing backslash, so a
            // path already listed, or any longer path containing it, is not added again.
            if (!tmp.ToLower().Contains(path.ToLower().TrimEnd("\\".ToCharArray())))
            {
                // TrimStart drops the leading separator when the list was empty, giving "path"
                // rather than ";path".
                visApp.TemplatePaths = (visApp.TemplatePaths + ";" + path).TrimStart(";".ToCharArray());
                updated = true;
            }

            tmp = visApp.StencilPaths;
            if (!tmp.ToLower().Contains(path.ToLower().TrimEnd("\\".ToCharArray())))
            {
                visApp.StencilPaths = (visApp.StencilPaths + ";" + path).TrimStart(";".ToCharArray());
                updated = true;
            }

            tmp = visApp.HelpPaths;
            if (!tmp.ToLower().Contains(path.ToLower().TrimEnd("\\".ToCharArray())))
            {
                visApp.HelpPaths = (visApp.HelpPaths + ";" + path).TrimStart(";".ToCharArray());
                updated = true;
            }

            // One message box at most, however many of the three lists changed.
            if (updated)
            {
                MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.install.visiopaths.updated"));
            }
        }

        //
        // "DrawingObject selected" context menu handling
        //

        /// <summary>
        /// Updates the contextmenu command bar's names to overcome "two commandbars
        /// with the same name" bug in Visio.
        /// </summary>
        private static void UpdateDrawObjSelContextMenuCommandBarName()
        {
            // if "drawobj sel" contextmenu bar is already found, don't do anything
            if (drawObjSelContextMenuCommandBar != null)
                return;

            // The bar is picked by the first Context string starting with this number; a bar whose
            // context begins with the same digits, such as "90", would match too.
            string searchContextString = 9.ToString();

            foreach (Office.CommandBar cb in Instance.CommandBars)
            {
                // whoa, this is a ugly way to distinguish commandbar to update
                if (cb.Context.StartsWith(searchContextString))
                {
                    drawObjSelContextMenuCommandBar = cb;
                    return;
                }
            }
        }

        //
        // "Full screen mode" context menu handling
        //

        /// <summary>
        /// Updates the contextmenu command bar's names to overcome "two commandbars
        /// with the same name" bug in Visio.
        /// </summary>
        private static void UpdateFullscreenContextMenuCommandBarName()
        {
            // if "context menu" contextmenu bar is already found, don't do anything
            if (fullscreenContextMenuCommandBar != null)
                return;

            // Same first-prefix-match rule as above, using a different context number.
            string searchContextString = 17.ToString();

            foreach (Office.CommandBar cb in Instance.CommandBars)
            {
                // whoa, this is a ugly way to distinguish commandbar to update
                if (cb.Context.StartsWith(searchContextString))
                {
                    fullscreenContextMenuCommandBar = cb;                    
                    return;
                }
            }
        }

        /// <summary>
        /// Either bar may still be unfound, so each is reset only if it was cached.
        /// </summary>
        public static void ResetContexMenuCommandBars()
        {
            if(drawObjSelContextMenuCommandBar != null)
                drawObjSelContextMenuCommandBar.Reset();
            if(fullscreenContextMenuCommandBar != null)
                fullscreenContextMenuCommandBar.Reset();
        }

        public static Office.CommandBar DrawObjSelContextMenuCommandBar
        {
            get {return drawObjSelContextMenuCommandBar;}
        }
        public static Office.CommandBar FullscreenContextMenuCommandBar
        {
            get { return fullscreenContextMenuCommandBar; }
        }

        /// <summary>
        /// Checks if Visio version is 2002 or older.
        /// Visio application must be started.
        /// </summary>
        public static bool IsVisio2002OrOlder()
        {
            return !IsVisio2003OrHigher();
        }

        /// <summary>
        /// Checks if Visio version is 2003 or higher
        /// </summary>
        public static bool IsVisio2003OrHigher()
        {
            return IsVisio2003OrHigher(false);
        }

        /// <summary>
        /// Checks if Visio version is 2003 or higher
        /// </summary>
        /// <param name="onlyCheckIfRunning">If TRUE, Visio version is checked.
        ///     if Visio is not running, false is returned (doesn't start Visio).
        ///     If FALSE, Visio is started (if not running already).</param>
        public static bool IsVisio2003OrHigher(bool onlyCheckIfRunning)
        {
            // Major version 11 is 2003 and 12 is 2007; a failed or skipped check returns -1 and so
            // counts as older.
            return GetVisioVersion(onlyCheckIfRunning) >= 11d;
        }

        /// <summary>
        /// Checks if Visio version is 2007 or higher
        /// </summary>
        public static bool IsVisio2007OrHigher()
        {
            return IsVisio2007OrHigher(false);
        }

        /// <summary>
        /// Checks if Visio version is 2007 or higher
        /// </summary>
        /// <param name="onlyCheckIfRunning">If TRUE, Visio version is checked.
        ///     if Visio is not running, false is returned (doesn't start Visio).
        ///     If FALSE, Visio is started (if not running already).</param>
        public static bool IsVisio2007OrHigher(bool onlyCheckIfRunning)
        {
            return GetVisioVersion(onlyCheckIfRunning) >= 12d;
        }

        private static double GetVisioVersion(bool onlyCheckIfRunning)
        {
            // -1 is the result when no application is set and either starting one is not allowed
            // or starting it fails.
            Double version = -1d;

            if (visApp != null)
            {
                version = Convert.ToDouble(visApp.Version, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (!onlyCheckIfRunning)
            {
                try
                {
                    // Starting an invisible instance is slow, and its Quit is skipped if reading
                    // the version throws.
                    Visio.InvisibleApp visInvApp = new Visio.InvisibleApp();
                    version = Convert.ToDouble(visInvApp.Version, System.Globalization.CultureInfo.InvariantCulture);
                    visInvApp.Quit();
                }
                catch
                {
                    //  Checking an invisible version failed,
                    //  version number will remain -1.
                }
            }

            return version;
        }

        private static RectangleF GetViewRect()
        {
            Double left, bottom, right, top;

            Instance.ActiveWindow.GetViewRect(out left, out bottom, out right, out top);
            // RectangleF takes x, y, width and height, so Width holds the right edge and Height
            // the top; the mapping code uses them as extents.
            RectangleF viewRect = new RectangleF((float)left, (float)bottom, (float)right, (float)top);

            return viewRect;
        }

        private static Rectangle GetWindowRect()
        {
            // notice! GetWindowRect gives the bounds of drawing window _and_
            // any rulers. The returned drawing space is correct, only
            // the visible drawing page location has to be adjusted to
            // account for rulers and the window's border.

            int left, bottom, right, top;

            // Like the view rectangle, only the width and height read from this call are used
            // later; X and Y are replaced below.
            Instance.ActiveWindow.GetWindowRect(out left, out bottom, out right, out top);

            // This rectangle will have (0,0) at the left-top corner of the working area.
            // Need (0,0) to be at the left-top corner of the screen. Window's top is left
            // at (0,0) so the page doesn't rest on top of toolbars. The top/left should
            // be at the drawing space only, not at the whole window (if there are
            // rulers).
            Rectangle windowRect = new Rectangle(left, bottom, right, top);
            // The on-screen origin comes from the native window handle, then is shifted inward by
            // the 3D border.
            Point offsetToWorkingArea = WinuserHelper.Instance.GetRectangle(Instance.ActiveWindow.WindowHandle32).Location;
            windowRect.X = offsetToWorkingArea.X;
            windowRect.Y = offsetToWorkingArea.Y;
            windowRect.X += SystemInformation.Border3DSize.Width;
            windowRect.Y += SystemInformation.Border3DSize.Height;

            //  Adjust for rulers if visible
            if (Instance.ActiveWindow.ShowRulers != 0)
            {
                // The 16 pixels are a fixed allowance for the rulers and do not follow the system
                // DPI.
                windowRect.X += 16;
                windowRect.Y += 16;
                windowRect.Width -= 16;
                windowRect.Height -= 16;
            }

            // Both scroll bars are subtracted together, since this value is treated as showing
            // both at once.
            if (Instance.ActiveWindow.ShowScrollBars != 0)
            {
                //  Adjust for scroll bar widths (both horiz and vert visible)
                windowRect.Width -= SystemInformation.VerticalScrollBarWidth;
                windowRect.Height -= SystemInformation.HorizontalScrollBarHeight;
            }


            return windowRect;
        }

        /// <summary>
        /// Convert specified point's location both from screen 
        /// coordinates to Visio mm coordinates
        /// </summary>
        public static PointF ScreenToVisioNumberUnits(Point screenPosition)
        {
            RectangleF rect = GetViewRect();
            Rectangle wRect = GetWindowRect();

            // Linear mapping: with the window at X 100 and width 800 showing a view at X 0 and
            // width 200, screen X 500 gives (400 / 800) * 200 + 0 = 100. Y is negated because
            // screen Y grows downward while page Y grows upward.
            PointF visioNumberPosition = new PointF( 
                ((float)(screenPosition.X - wRect.X) / (float)wRect.Width) * rect.Width + rect.X, 
                -((float)(screenPosition.Y - wRect.Y) / (float)wRect.Height) * rect.Height + rect.Y);
            return visioNumberPosition;
        }

        /// <summary>
        /// Converts the result above from Visio internal number units to millimetres through the
        /// host's ConvertResult.
        /// </summary>
        public static PointF ScreenToVisioMm(Point screenPosition)
        {
            PointF visioNumberPosition = ScreenToVisioNumberUnits(screenPosition);
            return new PointF(
                (float)Instance.ConvertResult(
                    visioNumberPosition.X, Visio.VisUnitCodes.visNumber, Visio.VisUnitCodes.visMillimeters),
                (float)Instance.ConvertResult(
                    visioNumberPosition.Y, Visio.VisUnitCodes.visNumber, Visio.VisUnitCodes.visMillimeters));
        }

        /// <summary>
        /// Convert specified point's location both from visio to screen
        /// coordinates from Visio mm coordinates
        /// </summary>
        public static Point VisioNumberUnitsToScreen(PointF visioUnitPosition)
        {

            RectangleF  visioRect = GetViewRect();

            // remember - visioRect has returns the drawing page corners as 
            // coordinates in visio's system - PAGE origin is at bottom-left
            // corner. "bottom" and "top" are y-coordinates in a plane parallel
            // to visio drawing plane (Z = 0).

            // notice! GetWindowRect gives the bounds of drawing window _and_
            // any rulers. The returned drawing space is correct, only
            // the visible drawing page location has to be adjusted to
            // account for rulers and the window's border.
            Rectangle screenRect = GetWindowRect();

            // screenRect's origin is at left-bottom corner.

            Point screenPosition = new Point(
                (int)Math.Round(
                    (double)screenRect.X + ((double)screenRect.Width * (
                    (visioUnitPosition.X - visioRect.X) / visioRect.Width))),
                (int)Math.Round(
                    (double)screenRect.Y + ((double)screenRect.Height * (
                    (visioRect.Y - visioUnitPosition.Y) / visioRect.Height))));

            return screenPosition;
        }

        /// <summary>
        /// Despite its name, this overload maps page units to screen pixels and then treats those
        /// pixels as millimetres when converting to Visio units, rounding to whole numbers.
        /// </summary>
        public static Point ScreenToVisioMm(PointF visioUnitPosition)
        {
            Point screenPosition = VisioNumberUnitsToScreen(visioUnitPosition);

            return new Point(
                (int)Math.Round(Instance.ConvertResult(
                    screenPosition.X, Visio.VisUnitCodes.visMillimeters, Visio.VisUnitCodes.visNumber)), 
                (int)Math.Round(Instance.ConvertResult(
                    screenPosition.Y, Visio.VisUnitCodes.visMillimeters, Visio.VisUnitCodes.visNumber)));
        }
    }	
}
