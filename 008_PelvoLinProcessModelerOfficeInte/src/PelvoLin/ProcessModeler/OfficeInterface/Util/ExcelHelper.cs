/*
 * Static helpers for closing Excel, saving workbooks and checking Excel's version through COM
 * interop. Each public routine that touches Excel switches the thread culture to en-US and
 * restores it in a finally block. The CloseApplication overloads chain to the four-argument form.
 * That form releases the workbook and sheet, quits Excel under a unique caption and returns the
 * result of WinuserHelper.TerminateExcel for that caption.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using PelvoLin.ProcessModeler.Common.Util;
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Util
{
  public class ExcelHelper
  {

    public static bool CloseApplication(Excel.Application app)
    {
      return CloseApplication(app, null, null);
    }

    public static bool CloseApplication(Excel.Application app, Excel.Worksheet sheet, Excel.Workbook workbook)
    {
      return CloseApplication(app, sheet, workbook, true);
    }

    public static bool CloseApplication(Excel.Application app, Excel.Worksheet sheet, Excel.Workbook workbook, bool displayAlerts)
    {
      CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      // This line runs before the null check below, so it checks app itself before reading it.
      if (!displayAlerts && app != null)
      {
        app.DisplayAlerts = false;
      }
      try
      {
        if (app != null)
        {
          if (workbook != null)
          {
            // Marking the workbook saved before quitting keeps Excel from asking to save it.
            workbook.Saved = true;
            ReleaseComObject(workbook);
          }
          if (sheet != null)
          {
            ReleaseComObject(sheet);
          }
          // A fresh GUID gives the Excel window a unique title, which is then passed to
          // TerminateExcel.
          string caption = Guid.NewGuid().ToString();
          app.Caption = caption;
          app.DisplayAlerts = false;
          app.Quit();
          ReleaseComObject(app);
          // Two collections around WaitForPendingFinalizers let any remaining runtime callable
          // wrappers be finalized and released.
          GC.Collect();
          GC.WaitForPendingFinalizers();
          GC.Collect();
          return WinuserHelper.Instance.TerminateExcel(caption);
        }
        // A null app returns false without touching Excel.
        return false;
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = currentCulture;
      }
    }

    private static void ReleaseComObject(Object o)
    {
      if (o == null)
      {
        return;
      }
      try
      {
        // FinalReleaseComObject drops every reference the wrapper holds, and any exception it
        // throws is ignored.
        Marshal.FinalReleaseComObject(o);
      }
      catch{}
      finally
      {
        o = null;
      }
    }

    public static void SaveWorkbook(Excel.Workbook workbook, string filename)
    {
      SaveWorkbook(workbook, filename, false);
    }

    public static void SaveWorkbook(Excel.Workbook workbook, string filename, bool ignoreExcelAlerts)
    {
      CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      bool originalDisplayAlerts = workbook.Application.DisplayAlerts;
      try
      {
        if (ignoreExcelAlerts)
        {
          workbook.Application.DisplayAlerts = false;
        }
        // The workbook's current format is kept unless Excel 2007 or newer is running and the name
        // ends in .xlsx or .xls, matched without regard to case. For example, Report.XLS is saved
        // as xlExcel8.
        Object fileFormat = workbook.FileFormat;
        if (IsExcel2007OrNewer(workbook.Application))
        {
          if (filename.ToLower().EndsWith(".xlsx"))
          {
            fileFormat = Excel.XlFileFormat.xlOpenXMLWorkbook;
          }
          else if (filename.ToLower().EndsWith(".xls"))
          {
            fileFormat = Excel.XlFileFormat.xlExcel8;
          }
        }
        workbook.SaveAs(filename, fileFormat, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
      }
      finally
      {
        // DisplayAlerts is restored only when it was changed.
        if (ignoreExcelAlerts)
        {
          workbook.Application.DisplayAlerts = originalDisplayAlerts;
        }
        Thread.CurrentThread.CurrentCulture = currentCulture;
      }
    }

    public static bool IsExcel2007OrNewer(Excel.Application app)
    {
      CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      try
      {
        if (app == null )
        {
          return false;
        }
        // With the en-US culture, a version string such as 12.0 parses as 12 and passes, while
        // 11.0 does not.
        double version = Convert.ToDouble(app.Version);
        return version >= 12;
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = currentCulture;
      }
    }
  }
}
