/*
 * Holds shared sentinel values, a unit conversion and z-order slots for the importers, plus the
 * exception thrown when an import is cancelled, whose message is looked up by resource key.
 */
using System;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  #region Temporary declarations
  public class ImportConstants
  {
    public static int NoPageSize = -1;
    public static int NoConnectionSite = -1;
    public static float MmPerInch = 25.4f;
    /// <summary>
    /// Divides by 72 units per inch and multiplies by 25.4 mm per inch: 72 gives 25.4 mm and 144
    /// gives 50.8 mm.
    /// </summary>
    public static double OfficeUnit2mm(double excelUnit) {return excelUnit*MmPerInch/72;}
    public static int NoLanes = 0;
    public static double MinBottom = 0;
    /// <summary>
    /// Lanes take the smallest int and plain ranges the next one, so lanes always get a lower
    /// z-order value than ranges.
    /// </summary>
    public static int LaneZOrder = int.MinValue;
    public static int RangeZOrder = int.MinValue + 1;
  }

  public class ImportCanceledException : Exception
  {
    public ImportCanceledException() : base(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.canceled")) {}
  }
  #endregion
}
