/*
 * Finds the top-level window of an Office application so it can serve as a Windows Forms owner
 * window or be raised to the front. One of the application setters must be assigned first; it
 * records a window class name and an optional title, the last assignment wins, and Handle looks
 * the window up again through FindWindow on every read.
 */
using System;
using System.Runtime.InteropServices;
using PelvoLin.ProcessModeler.Common.Logger;
using Microsoft.Office.Interop.Visio;
using Word = Interop.Word;
using Excel = Interop.Excel;
using PP = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class OfficeHWND : System.Windows.Forms.IWin32Window
    {
        
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.Dll")]
        static extern IntPtr FindWindow(string className, string windowName);
       
        private string windowName;
        private string appName;
  
        public Application VisioApplication
        {          
            set
            {
                appName = "VISIOA";
                // A null title lets FindWindow match any window of this class.
                windowName = null;
            }
        }

        public Word.Application WordApplication
        {
            set
            {
                appName = "OpusApp";
                // Word's frame title is matched exactly, built as the active window caption plus "
                // - " plus the application caption.
                windowName = value.ActiveWindow.Caption + " - " + value.Caption;
            }
        }

        public Excel.Application ExcelApplication
        {
            set
            {
                appName = "XLMAIN";
                windowName = value.Caption; 
            }
        }

        public PP.Application PowerPointApplication
        {
            set
            {
                double version = 10;
                try
                {
                    version = Math.Round(Convert.ToDouble(value.Version, System.Globalization.CultureInfo.InvariantCulture),0);
                }
                catch (Exception exc)
                {
                    PMLogger.Instance.ErrorLog(GetType(), exc.Message);
                    PMLogger.Instance.DebugLog(exc);
                    // set default value = 10
                    version = 10;
                }
                // For example, a Version of "16.0" rounds to 16, which gives the class name
                // "PP16FrameClass".
                appName = "PP" + version + "FrameClass";
                windowName = null;
            }
        }
        

        public void BringToTop()
        {
            // A zero handle means no matching window was found.
            if (Handle.ToInt32() > 0)
            {
                BringWindowToTop(Handle);
            }
        }

        public IntPtr Handle
        {
            // The handle is not cached, so a renamed or reopened window is found anew.
            get { return FindWindow(appName, windowName); }
        }


        
    }
}
