/*
 * Converts an OfficeImportDocument into a saved Visio file as a progress job. RunJob drives
 * CreateVisioDocument, which starts an invisible Visio instance and maps each import page onto a
 * Visio page in order. Each page is resized by UpdateVisioPage, then handed to a nested
 * ShapeCreator shown in a modal progress dialog. Once a page's shapes exist, its connectors are
 * glued using the creator's registry, and finally the first page is activated and the document
 * saved. A cancellation at any checkpoint throws, and the finally block closes the document, the
 * stencils and Visio either way.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{

  public class OfficeToVisio : IProgressJob
  {
    private readonly string visioFileName = null;
    private readonly OfficeImportDocument document = null;
    private readonly Icon icon = null;
    private readonly bool silent = false;
    private readonly bool successful = true;

    public OfficeToVisio(string visioFileName, OfficeImportDocument document, Icon icon, bool silent)
    {
      this.visioFileName = visioFileName;
      this.document = document;
      this.icon = icon;
      this.silent = silent;
    }

    private void CreateVisioDocument(AdvancedProgessForm progress)
    {
      // A null document, or one without pages, returns before Visio starts, so no file is written.
      if (document == null || document.OfficeImportPages.Count == 0)
      {
        return;
      }
      IVInvisibleApp visioApplication = null;
      VisioMasterRegistry visioMasterRegistry = null;
      Document visioDocument = null;
      progress.SetProgress();
      try
      {
        if (progress.UserCanceled)
        {
          throw new Exception(progress.CancelText);
        }
        visioApplication = new InvisibleAppClass();
        // Recalculation is deferred while shapes and formulas are added in bulk.
        visioApplication.DeferRecalc = 1;
        progress.SetProgress();
        visioMasterRegistry = new VisioMasterRegistry(visioApplication);
        progress.SetProgress();
        visioDocument = visioApplication.Documents.Add(string.Empty);
        progress.SetProgress();
        // Visio page indices start at 1. The new document's existing pages are reused in order,
        // and further pages are appended.
        int pageCount = 1;
        foreach (OfficeImportPage officeImportPage in document.OfficeImportPages )
        {
          IVPage visioPage;
          if (visioDocument.Pages.Count < pageCount)
          {
            visioPage = visioDocument.Pages.Add();
          }
          else
          {
            visioPage = visioDocument.Pages[pageCount];
          }
          pageCount ++;
          progress.SetProgress();
          if (progress.UserCanceled)
          {
            throw new Exception(progress.CancelText);
          }
          UpdateVisioPage(visioPage, officeImportPage);
          ShapeCreator shapeCreator = new ShapeCreator(visioMasterRegistry, visioPage, officeImportPage);
          ProgressForm shapesProgress = new ProgressForm(shapeCreator, true, false, OfficeInterfaceResourceHelper.Instance.GetStringValue("import.visio.create.shapes"), icon);
          progress.SetProgress();
          // Cancelling the shape dialog aborts the whole import with ImportCanceledException
          // rather than the generic cancel exception.
          DialogResult result = shapesProgress.ShowDialog(silent);
          if (result == DialogResult.Cancel)
          {
            throw new ImportCanceledException();
          }
          // Gluing runs only after every shape of the page has been created, so both ends of a
          // connector can be looked up in ShapeRegistry.
          foreach (IOfficeImportShape officeImportShape in officeImportPage.OfficeImportShapes )
          {
            progress.SetProgress();
            if (officeImportShape is IOfficeImportConnector)
            {
              VisioShapeUpdater.Instance.GlueConnector((IOfficeImportConnector) officeImportShape, shapeCreator.ShapeRegistry);
            }
          }
        }
        progress.SetInfo(string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.visio.save.document"), visioFileName));
        progress.SetProgress();
        if (progress.UserCanceled)
        {
          throw new Exception(progress.CancelText);
        }
        visioApplication.ActiveWindow.Page = visioDocument.Pages[1];
        progress.SetProgress();
        visioDocument.SaveAs(visioFileName);
      }
      finally
      {
        if (visioDocument != null)
        {
          // Marking the document saved before Close keeps Visio from prompting about unsaved
          // changes. This runs after success and after any exception alike.
          visioDocument.Saved = true;
          visioDocument.Close();
        }
        if (visioMasterRegistry != null)
        {
          // Stencils opened by the master registry are closed before Quit.
          foreach (Document visioDoc in visioMasterRegistry.Stencils )
          {
            visioDoc.Close();
          }
        }
        if (visioApplication != null)
        {
          visioApplication.Quit();
        }
      }
    }

    /// <summary>
    /// Names the Visio page and fills sentinel page sizes from the Visio page's own size in
    /// millimetres. It then grows the page to contain all shapes, treating X and Y as shape
    /// centres. Example: with width 210, a shape at X 200 with width 40 gives a right edge of 220,
    /// so the width becomes 220. A shape at Y 10 with height 40 reaches -10, so the height grows by
    /// 10. The sizes are written back to the import page and to the page sheet.
    /// </summary>
    private static void UpdateVisioPage(IVPage visioPage, OfficeImportPage officeImportPage)
    {
      VisioHelper.Instance.SetPageName(visioPage, officeImportPage.Name);
      if (officeImportPage.Width == ImportConstants.NoPageSize)
      {
        officeImportPage.Width = visioPage.PageSheet.get_Cells("PageWidth").get_Result((VisUnitCodes) VisUnitCodes.visMillimeters);
      }
      if (officeImportPage.Height == ImportConstants.NoPageSize)
      {
        officeImportPage.Height = visioPage.PageSheet.get_Cells("PageHeight").get_Result((VisUnitCodes) VisUnitCodes.visMillimeters);
      }
      double maxX = officeImportPage.Width;
      // minY starts at 0, so only shapes reaching below the page bottom make the page taller;
      // nothing shrinks it.
      double minY = 0;
      foreach (IOfficeImportShape officeImportShape in officeImportPage.OfficeImportShapes )
      {
        maxX = Math.Max(maxX, officeImportShape.X + (officeImportShape.Width / 2));
        minY = Math.Min(minY, officeImportShape.Y - (officeImportShape.Height / 2));
      }
      if (maxX > officeImportPage.Width)
      {
        officeImportPage.Width = maxX;
      }
      if (minY < 0)
      {
        officeImportPage.Height = officeImportPage.Height  + -minY;
      }
      visioPage.PageSheet.get_CellsSRC((short) VisSectionIndices.visSectionObject, (short) VisRowIndices.visRowPage, (short) VisCellIndices.visPageWidth).set_Result(VisUnitCodes.visMillimeters, officeImportPage.Width);
      visioPage.PageSheet.get_CellsSRC((short) VisSectionIndices.visSectionObject, (short) VisRowIndices.visRowPage, (short) VisCellIndices.visPageHeight).set_Result(VisUnitCodes.visMillimeters, officeImportPage.Height );
    }

    public void RunJob(AdvancedProgessForm progressForm)
    {
      CreateVisioDocument(progressForm);
    }

    public bool ReportsProgress
    {
      get
      {
        return false;
      }
    }

    public bool Successful
    {
      get
      {
        return successful;
      }
    }

    /// <summary>
    /// Creates one page's shapes, one per Next call, for the progress dialog. ShapeRegistry maps
    /// each import shape to its dropped Visio shape.
    /// </summary>
    private class ShapeCreator : IJobExecutor
    {
      private readonly VisioMasterRegistry visioMasterRegistry = null;
      private readonly IVPage visioPage = null;
      private readonly OfficeImportPage officeImportPage = null;
      private readonly IEnumerator officeImportShapes = null;
      private readonly int jobsTotal = 0;
      private readonly Hashtable shapeRegistry = new Hashtable();
      private int jobsExecuted = 0;

      public ShapeCreator(VisioMasterRegistry visioMasterRegistry, IVPage visioPage, OfficeImportPage officeImportPage)
      {
        this.visioMasterRegistry = visioMasterRegistry;
        this.visioPage = visioPage;
        this.officeImportPage = officeImportPage;
        // The shapes are sorted before the enumerator is taken, so they are dropped in the order
        // SortZOrder gives.
        this.officeImportPage.SortZOrder();
        officeImportShapes = officeImportPage.OfficeImportShapes.GetEnumerator();
        officeImportShapes.Reset();
        jobsTotal = officeImportPage.OfficeImportShapes.Count;
      }

      public Hashtable ShapeRegistry
      {
        get
        {
          return shapeRegistry;
        }
      }

      public bool Next()
      {
        if (officeImportShapes.MoveNext())
        {
          IOfficeImportShape officeImportShape = (IOfficeImportShape) officeImportShapes.Current;
          // An import shape already in the registry is not dropped again, but it still counts as
          // executed.
          if (!shapeRegistry.Contains(officeImportShape))
          {
            Master visioMaster = visioMasterRegistry.GetMaster(officeImportShape.OfficeImportMasterId);
            Shape visioShape = null;
            ArrayList formulas = new ArrayList();
            ArrayList formulaIndices = new ArrayList();
            // With a master, the shape is dropped from it. Its formulas are then collected by the
            // updater chosen by type: connector first, then lane, else auto shape.
            if (visioMaster != null)
            {
              visioShape = DropMaster(visioMaster);
              if (officeImportShape is IOfficeImportConnector)
              {
                VisioShapeUpdater.Instance.UpdateConnector(visioShape, (IOfficeImportConnector) officeImportShape, ref formulas, ref formulaIndices);
              }
              else if (officeImportShape is IOfficeImportLane)
              {
                VisioShapeUpdater.Instance.UpdateLane(visioShape, officeImportShape, ref formulas, ref formulaIndices);
              }
              else
              {
                VisioShapeUpdater.Instance.UpdateAutoShape(visioShape, officeImportShape, ref formulas, ref formulaIndices);
              }
            }
            else
            {
              // Without a master, the shape's text is reset and its DataObject is dropped instead.
              // A null DataObject leaves no Visio shape and no registry entry.
              officeImportShape.OfficeImportTextFrame.ResetText();
              IDataObject dataObject = officeImportShape.DataObject;
              if (dataObject != null)
              {
                visioShape = DropDataObject(dataObject);
                VisioShapeUpdater.Instance.UpdateAnyShape(visioShape, officeImportShape, ref formulas, ref formulaIndices);
              }
            }
            if (visioShape != null)
            {
              // The collected formulas and their cell indices are parallel lists, written in one
              // SetFormulas call using universal syntax, so they must be filled in step.
              if (formulas.Count > 0)
              {
                Object[] formulasArray = (Object[]) formulas.ToArray(typeof (Object));
                short[] formulaIndicesArray = (short[]) formulaIndices.ToArray(typeof (short));
                visioShape.SetFormulas(ref formulaIndicesArray, ref formulasArray, (short) VisGetSetArgs.visSetUniversalSyntax);
              }
              shapeRegistry.Add(officeImportShape, visioShape);
            }
          }
          // jobsExecuted counts every enumerated shape, created or not. Next returns false only
          // when the enumerator is exhausted.
          jobsExecuted++;
          return true;
        }
        return false;
      }

      private Shape DropMaster(Master visioMaster)
      {
        return visioPage.Drop(visioMaster, 0, 0);
      }

      private Shape DropDataObject(IDataObject dataObject)
      {
        return visioPage.Drop(dataObject, 0, 0);
      }

      public int Count
      {
        get
        {
          return jobsTotal;
        }
      }

      public string JobInfo
      {
        get
        {
          return officeImportPage.Name;
        }
      }

      /// <summary>
      /// Statistic1 and Statistic2 show processed shapes against the page's total.
      /// </summary>
      public string Statistic1
      {
        get
        {
          return jobsExecuted.ToString();
        }
      }

      public string Statistic2
      {
        get
        {
          return Count.ToString();
        }
      }

      public string JobInfoCaption
      {
        get
        {
          return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.visio.page");
        }
      }

      public string Statistic1Caption
      {
        get
        {
          return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.created");
        }
      }

      public string Statistic2Caption
      {
        get
        {
          return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.total");
        }
      }
    }
  }
}
