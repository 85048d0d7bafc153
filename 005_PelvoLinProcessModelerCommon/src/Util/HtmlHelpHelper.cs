/*
 * Opens HTML Help topics for the application's main window through HtmlHelpInterop, using a single
 * lazily created instance. ShowHelp opens a topic in the help file's default window. Both
 * ShowContextHelp overloads first register a named window type for the file, but only if no window
 * of that type is known yet. They then open the topic in that type by appending ">" and the type
 * name to the file name.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Common.Util
{
   /// <summary>
   /// This class can be used to access HtmlHelp functions
   /// </summary>
   public class HtmlHelpHelper
   {
      //<summary>
      //Help window type to be used for context help.
      //</summary>
      private const string contextHelpType = "pmContextHelpType";

      private static HtmlHelpHelper instance;
      private HtmlHelpHelper()
      {
      }

      public static HtmlHelpHelper Instance 
      {
         get 
         { 
            if (instance == null)
            {
               instance = new HtmlHelpHelper();
            }
            return instance;
         }
      }

      /// <summary>
      /// The owner is the current process's main window handle, narrowed to 32 bits for the interop
      /// call; a negative topicId wraps to a large unsigned value.
      /// </summary>
      public void ShowHelp(string helpFileName, int topicId)
      {
         HtmlHelpInterop.HtmlHelp_HelpContext(Process.GetCurrentProcess().MainWindowHandle.ToInt32(), helpFileName, (UInt32)topicId);
      }

      public void ShowContextHelp(string helpFileName, string caption, int topicId)
      {
         Int32 hwnd = Process.GetCurrentProcess().MainWindowHandle.ToInt32();
         // The window type is defined only when GetWinHandle returns zero; otherwise the existing
         // definition is reused and caption changes are ignored.
         if (HtmlHelpInterop.HtmlHelp_GetWinHandle(hwnd, helpFileName, contextHelpType) == 0)
         {
            //Setting window type.
            HtmlHelpInterop.HH_WINTYPE winType = new HtmlHelpInterop.HH_WINTYPE();
            winType.pszType = contextHelpType;
            winType.pszCaption = caption;
            winType.fsWinProperties = 0x00000020;
            winType.fsToolBarFlags = 0x0000200c;
            winType.fsValidMembers = 0x00000002 | 0x00000100;
            HtmlHelpInterop.HtmlHelp_SetWinType(hwnd,  helpFileName, ref winType);
         }
         HtmlHelpInterop.HtmlHelp_HelpContext(hwnd, helpFileName + ">" + contextHelpType, (UInt32)topicId);
      }

      public void ShowContextHelp(string helpFileName, string caption, int topicId, Rectangle windowPos)
      {
         Int32 hwnd = Process.GetCurrentProcess().MainWindowHandle.ToInt32();
         if (HtmlHelpInterop.HtmlHelp_GetWinHandle(hwnd,  helpFileName, contextHelpType) == 0)
         {
            //Setting window type.
            HtmlHelpInterop.HH_WINTYPE winType = new HtmlHelpInterop.HH_WINTYPE();
            winType.pszType = contextHelpType;
            winType.pszCaption = caption;
            winType.fsWinProperties = 0x00000020;
            // The help window is 400 pixels wide, aligned to windowPos's right edge and spanning
            // its height; for Right 1200, Top 100 and Bottom 700 it covers x 800–1200, y 100–700.
            winType.rcWindowPos.left   = windowPos.Right - 400;
            winType.rcWindowPos.right  = windowPos.Right;
            winType.rcWindowPos.top    = windowPos.Top;
            winType.rcWindowPos.bottom = windowPos.Bottom;
            winType.fsToolBarFlags = 0x0000200c;
            // Compared with the other overload, one more bit is set here, alongside the position
            // fields filled in above.
            winType.fsValidMembers = 0x00000002 | 0x00000100 |0x00000010;
            HtmlHelpInterop.HtmlHelp_SetWinType(hwnd,  helpFileName, ref winType);
         }
         HtmlHelpInterop.HtmlHelp_HelpContext(hwnd, helpFileName + ">" + contextHelpType, (UInt32)topicId);
      }
   }
}
