/*
 * Treats an Excel connector shape as an import line whose master ID comes from the connector's
 * type. The begin and end properties check the inherited Begin and End. When one of them is null,
 * its coordinates fall back to the base line's values. Its connection site then reports
 * ImportConstants.NoConnectionSite instead of the site read from the connector format.
 */
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  public class ExcelImportConnectorShape : ExcelImportLine
  {
    private Excel.ConnectorFormat excelConnectorFormat = null;
    private OfficeImportConnectorType officeImportConnectorType = null;

    public ExcelImportConnectorShape(Excel.Shape excelShape, Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage)
      : base(excelShape, excelTextFrame, excelImportPage)
    {
      excelConnectorFormat = excelShape.ConnectorFormat;
      // The connector type is read once and wrapped here, so OfficeImportMasterId returns the same
      // object on every call.
      officeImportConnectorType = new OfficeImportConnectorType(excelConnectorFormat.Type);
    }

    public override OfficeImportMasterId OfficeImportMasterId
    {
      get 
      {
        return officeImportConnectorType;
      }
    }

    public Excel.ConnectorFormat ExcelConnectorFormat
    {
      get
      {
        return excelConnectorFormat;
      }
    }

    public override double BeginX
    {
      get 
      {
        // A set Begin supplies the point directly, ahead of the base line's geometry.
        if (Begin == null)
        {
          return base.BeginX;
        }
        return Begin.X;
      }
    }

    public override double BeginY
    {
      get 
      {
        if (Begin == null)
        {
          return base.BeginY;
        }
        return Begin.Y;
      }
    }

    public override double EndX
    {
      get 
      {
        if (End == null)
        {
          return base.EndX;
        }
        return End.X;
      }
    }

    public override double EndY
    {
      get 
      {
        if (End == null)
        {
          return base.EndY;
        }
        return End.Y;
      }
    }

    public override int BeginConnectionSite
    {
      get 
      {
        if (Begin == null)
        {
          return ImportConstants.NoConnectionSite;
        }
        return excelConnectorFormat.BeginConnectionSite;
      }
    }

    public override int EndConnectionSite
    {
      get 
      {
        if (End == null)
        {
          return ImportConstants.NoConnectionSite;
        }
        return excelConnectorFormat.EndConnectionSite;
      }
    }
  }
}
