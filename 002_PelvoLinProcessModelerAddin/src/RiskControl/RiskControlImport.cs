/*
 * Imports risk or control definitions from the first worksheet of an Excel workbook into the
 * database. ImportRiskControlData gets the file from the caller or a file dialog and opens it
 * through a hidden Excel instance. ReadAttributes scans the header row for the ID column and the
 * attribute columns. Inside one global database operation it clears the old entries, stores
 * attribute definitions whose formats come from row 2, and stores the rows through a progress
 * dialog. CommitImport then lets the user keep or roll back an import that has issues. The Excel
 * handles and the risk/control type are static, so they are shared by every instance and belong to
 * whichever instance was constructed or run last.
 */
using System;
using PelvoLin.ProcessModeler.OfficeInterface.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using Excel = Interop.Excel;
using System.IO;
using PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Common.Logger;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Addin.RiskControl {
  public class RiskControlImport {
    private const string CAPTION = "pm.riskcontrol.import.caption";
    private const string IMPORT_INTRO = "pm.riskcontrol.import.into";
    private const string RISK_MISSING_MESSAGE = "pm.riskcontrol.import.riskcontrol.missing";
    private const string DUPLICATE_RISKCONTROL_MESSAGE = "pm.riskcontrol.import.riskcontrol.duplicaterisk";
    private const string DUPLICATE_ATTRIBUTES_MESSAGE = "pm.riskcontrol.import.riskcontrol.duplicateattr";
    private const string PROCEED_MESSAGE = "pm.riskcontrol.import.riskcontrol.proceed";
    private const string WRONG_ID = "pm.riskcontrol.import.riskcontrol.wrongid";

    /// <summary>
    /// Static and set by every constructor, so RiskControlName, RiskControlIdName and Filter
    /// describe the type of the most recently created importer.
    /// </summary>
    private static RiskControlData.Type type;

    private static Excel.Application app;
    private static Excel.Workbooks workbooks;
    private static Excel.Workbook workbook;
    private static Excel.Worksheet worksheet;

    /// <summary>
    /// Maps a worksheet column number to the RiskControlAttributeData stored for it.
    /// StoreAttributesToDatabase fills it, and the progress step uses it to place each row's
    /// values.
    /// </summary>
    private Hashtable attributes = new Hashtable();
    /// <summary>
    /// Maps a column number to its header text for every non-ID column whose name is not already
    /// present, compared case-insensitively.
    /// </summary>
    private Hashtable attributeNames = new Hashtable();
    /// <summary>
    /// 1-based column of the ID header; 0 means no ID column was found, which skips the row import
    /// and is reported as an issue in CommitImport.
    /// </summary>
    private int idIndex;

    private bool doubleRiskControlIdFound;
    private bool doubleAttributeValuesFound;
    private bool showWarnings = true;

    private Repository.Code.RiskControl.RiskControl rc;

    public RiskControlImport(RiskControlData.Type type) {
      Type = type;
      rc = new Repository.Code.RiskControl.RiskControl(type);
    }

    public static RiskControlData.Type Type {
      get { return RiskControlImport.type; }
      set { RiskControlImport.type = value; }
    }

    /// <summary>
    /// Resets the per-import state before opening the workbook, so flags from an earlier run on
    /// this instance do not carry over. Workbooks.Add with a path opens a new workbook based on
    /// that file, so the source file itself is not the one being edited.
    /// </summary>
    private void StartExcelApplication(string fullPath) {
      idIndex = 0;
      doubleRiskControlIdFound = false;
      doubleAttributeValuesFound = false;

      app = OfficeHelper.Instance.CreateExcelApplication(false);
      if (app == null) {
        MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.novisioinstance.text"),
                        CoreResourceHelper.Instance.GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      // Turns off Excel prompts so that closing the workbook later does not wait on a save dialog.
      app.DisplayAlerts = false;

      workbooks = app.Workbooks;
      if (workbooks == null) {
        return;
      }
      workbook = workbooks.Add(fullPath);

      worksheet = (Excel.Worksheet)workbook.Worksheets[1];
    }

    private static void CloseExcelApplication() {
      ExcelHelper.CloseApplication(app, worksheet, workbook);
    }

    public Boolean ImportRiskControlData() {
      return ImportRiskControlData(null);
    }

    public Boolean ImportRiskControlData(String fullPath, Boolean showWarnings) {
      this.showWarnings = showWarnings;
      return ImportRiskControlData(fullPath);
    }

    /// <summary>
    /// Returns true once the sheet has been read, even if the user declined to commit. It returns
    /// false on dialog cancel or on any exception, which is logged. The finally block always closes
    /// Excel and restores the thread culture.
    /// </summary>
    public Boolean ImportRiskControlData(String fullPath) {
      // Uses en-US while Excel values are converted. The finally block switches back to the system
      // culture.
      System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      try {
        // Cleared first so that, if the file dialog is cancelled, CloseExcelApplication in finally
        // receives a null application rather than one left over from an earlier import.
        app = null;

        if (fullPath == null) {
          OpenFileDialog dln = new OpenFileDialog();
          dln.Filter = Filter;
          dln.Multiselect = false;
          dln.Title = String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty(CAPTION), RiskControlName);
          if (dln.ShowDialog() == DialogResult.OK) {
            StartExcelApplication(dln.FileName);
          } else {
            return false;
          }
        } else {
          if (!File.Exists(fullPath)) {
            // A missing path is thrown here and ends up in the catch below, so the caller just
            // gets false and a log entry.
            throw new FileNotFoundException(fullPath);
          }
          StartExcelApplication(fullPath);
        }
        this.ReadAttributes();
        return true;
      } catch (Exception e) {
        PMLogger.Instance.Log(e);
        return false;
      } finally {
        CloseExcelApplication();
        System.Threading.Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
      }
    }

    /// <summary>
    /// Reads the whole used range into a 1-based object[,] in one call and treats row 1 as headers.
    /// For example, headers "Name", "ID", "name" would set idIndex to the ID column, store "Name"
    /// for column 1, and skip the repeated "name" while setting the duplicate-attribute flag.
    /// </summary>
    private void ReadAttributes() {
      Excel.Range used = worksheet.UsedRange;
      Boolean idFound = false;
      attributeNames = new Hashtable();
      attributes = new Hashtable();

      object[,] cellArray = (object[,])used.Cells.Value;

      for (int x = 1; x <= used.Columns.Count; x++) {
        String attribute = Convert.ToString(cellArray[1, x]);
        if (attribute != null && !attribute.Equals(String.Empty)) {
          if (IsRiskOrControlIdName(attribute)) {
            // Only the first ID-like header counts. Later ID headers are ignored rather than
            // treated as attributes.
            if (!idFound) {
              if (IsRiskOrControlIdMissmatch(attribute)) {
                MessageBox.Show(CoreResourceHelper.Instance.GetStringValue(WRONG_ID),
                                String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty(CAPTION), RiskControlName),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A header that is the other type's ID aborts before any database work starts,
                // after showing the user the error.
                throw new PmException(CoreResourceHelper.Instance.GetStringValue(WRONG_ID));
              }
              idIndex = x;
              idFound = true;
            }
          } else {
            if (!ContainsAttributeName(attribute)) {
              attributeNames.Add(x, attribute);
            }
          }
        }
      }
      // Clearing, inserting and committing share one global operation, so declining in
      // CommitImport, a cancelled progress dialog or any exception rolls back the cleanup as well.
      try {
        DBAccess.Instance.BeginGlobalOperation();
        this.CleanTables();
        this.StoreAttributesToDatabase(used);
        this.StoreRisksToDatabase(used);
        if (!CommitImport()) {
          DBAccess.Instance.RollbackActiveGlobalOperation();
          return;
        }
        if (DBAccess.Instance.CloseGlobalOperation()) {
          DBAccess.Instance.RollbackActiveGlobalOperation();
        }
      } catch (Exception e) {
        PMLogger.Instance.Log(e);
        DBAccess.Instance.RollbackActiveGlobalOperation();
      }
    }

    /// <summary>
    /// Each attribute's format comes from its row-2 cell. Keys are processed in sorted column
    /// order, so, for example, attribute columns 3 and 5 are inserted in that order using the cells
    /// (2,3) and (2,5). The resulting items are remembered by column for the row import.
    /// </summary>
    private void StoreAttributesToDatabase(Excel.Range used) {
      int rowIndex = 2;
      if (attributeNames.Count > 0) {
        foreach (int itemIndex in ListViewKeySorter.GetSortedKeys(attributeNames)) {
          Excel.Range range = (Excel.Range)used.get_Item(rowIndex, itemIndex);
          RiskControlAttributeData item;
          if (type == RiskControlData.Type.Control) {
            item = new TControlAttribute(Convert.ToString(attributeNames[itemIndex]), GetFormat(range).GetXmlString());
          } else {
            item = new TRiskAttribute(Convert.ToString(attributeNames[itemIndex]), GetFormat(range).GetXmlString());
          }
          rc.InsertRiscControlAttributeData(item);
          attributes.Add(itemIndex, item);
        }
      }
    }

    /// <summary>
    /// With no ID column there is nothing to key rows by, so only attributes are stored. Cancelling
    /// the progress dialog throws, and ReadAttributes catches that and rolls everything back.
    /// </summary>
    private void StoreRisksToDatabase(Excel.Range used) {
      if (this.idIndex == 0) {
        return;
      }

      object[,] cellArray = (object[,])used.Cells.Value;

      RiskControlStepProgress progress = new RiskControlStepProgress(type);
      progress.Init(cellArray, attributes, used, idIndex);

      ProgressForm progressForm = ProgressHelper.ShowProgress(progress, true, false,
                                                              String.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.progress.form.caption"), RiskControlName));
      if (progressForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) {
        System.Windows.Forms.MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.riskcontrolimport.canceled"),
          CoreResourceHelper.Instance.GetStringValue("pm.exception.riskcontrolimport.canceled.title"),
          MessageBoxButtons.OK, MessageBoxIcon.Warning);
        throw new Exception();
      }

      // Duplicate IDs are found during the row pass, so this flag is known only after the progress
      // step has finished.
      this.doubleRiskControlIdFound = progress.DoubleRiskControlIdFound;
    }

    /// <summary>
    /// Returns true to commit. When issues exist and warnings are enabled, the user must answer
    /// Yes. With warnings disabled, issues are ignored and the import is committed.
    /// </summary>
    private Boolean CommitImport() {
      Boolean issuesDetected = this.idIndex == 0 || doubleAttributeValuesFound || doubleRiskControlIdFound;
      if (issuesDetected && showWarnings) {
        String msg = CoreResourceHelper.Instance.GetStringValueOrEmpty(IMPORT_INTRO) + "\r\n";
        if (this.idIndex == 0) {
          msg += "\r\n" + String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty(RISK_MISSING_MESSAGE), RiskControlName);
        }
        if (doubleRiskControlIdFound) {
          msg += "\r\n" + String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty(DUPLICATE_RISKCONTROL_MESSAGE), RiskControlIdName);
        }
        if (doubleAttributeValuesFound) {
          msg += "\r\n" + String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty(DUPLICATE_ATTRIBUTES_MESSAGE), RiskControlName);
        }
        msg += "\r\n\r\n" + CoreResourceHelper.Instance.GetStringValueOrEmpty(PROCEED_MESSAGE);

        if (System.Windows.Forms.MessageBox.Show(msg,
                                                 String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty(CAPTION), RiskControlName),
                                                 MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) {
          return true;
        } else {
          return false;
        }
      } else {
        return true;
      }
    }

    public static String RiskControlIdName {
      get {
        if (type != RiskControlData.Type.Control) {
          return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.risk.id");
        }
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.control.id");
      }
    }

    public static String RiskControlName {
      get {
        if (type != RiskControlData.Type.Control) {
          return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.risk");
        }
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.control");
      }
    }

    /// <summary>
    /// Derives an attribute format from a sample cell. A list validation whose entries are exactly
    /// "0" and "1" becomes a boolean, and any other list becomes a list format. Cells with no
    /// validation become strings. If reading the validation throws, the number format decides: a
    /// plain "0" or "0.xx" pattern becomes a number, a single hyperlink becomes a hyperlink, and
    /// anything else becomes a string.
    /// </summary>
    private static RiskControlAttributeFormat GetFormat(Excel.Range range) {
      String numberFormat = Convert.ToString(range.Cells.NumberFormat);
      RiskControlAttributeFormat format;
      try { // List Format
        if (range.Validation.GetType() != null && range.Validation.Type == 3) {
          List<String> items = new List<string>();
          // The validation formula is split on the system culture's list separator. Entries are
          // trimmed and empty pieces are dropped.
          foreach (String itemText in range.Validation.Formula1.Split(CurrentSystemCulture.Instance.CultureInfo.TextInfo.ListSeparator.ToCharArray())) {
            if (itemText != null && !itemText.Equals(String.Empty)) {
              items.Add(itemText.Trim());
            }
          }

          if (items.Count == 2 && items.Contains(0.ToString()) && items.Contains(1.ToString())) {
            format = new AttributeFormatBoolean(numberFormat);
          } else {
            format = new AttributeFormatList(items, Convert.ToString(range.NumberFormat));
          }
        } else {
          format = new AttributeFormatString(numberFormat);
        }
      } catch {
        Nullable<int> decimalPlaces = GetDecimalPlaces(Convert.ToString(range.NumberFormat));

        if (decimalPlaces.HasValue) {
          format = new AttributeFormatNumber(decimalPlaces.Value, numberFormat);
        } else if (range.Hyperlinks.Count == 1) {
          format = new AttributeFormatHyperlink(numberFormat);
        } else {
          format = new AttributeFormatString(numberFormat);
        }
      }

      return format;
    }

    /// <summary>
    /// Counts decimals only for formats of the shape "0" or "0" followed by the system decimal
    /// separator. With "." as the separator, "0.00" gives 4 - 2 = 2, "0" gives 0, and "#,##0.00" or
    /// "General" give null.
    /// </summary>
    private static Nullable<int> GetDecimalPlaces(String value) {
      if (value == String.Empty) {
        return null;
      }
      String decimalSep = CurrentSystemCulture.Instance.CultureInfo.NumberFormat.NumberDecimalSeparator;
      String zero = 0.ToString();
      if (value.Length == 1 && value.Contains(zero)) {
        return 0;
      } else if (value.Contains(decimalSep) && value.Contains(zero)) {
        char[] numbers = value.ToCharArray();
        if (!numbers[0].ToString().Equals(zero)) {
          return null;
        }
        if (!numbers[1].ToString().Equals(decimalSep)) {
          return null;
        }
        // Every character after "0." is counted as a decimal place, so "0.000" yields 3.
        return numbers.Length - 2;
      }
      return null;
    }

    private void CleanTables() {
      this.rc.CleanRiscControlEntries();
    }

    /// <summary>
    /// Case-insensitive match against the names kept so far. A hit also records that duplicate
    /// attribute headers exist, which CommitImport reports.
    /// </summary>
    private Boolean ContainsAttributeName(String name) {
      ICollection names = attributeNames.Values;
      foreach (String attribute in names) {
        if (attribute.ToLower().Equals(name.ToLower())) {
          doubleAttributeValuesFound = true;
          return true;
        }
      }
      return false;
    }

    private static Boolean IsRiskOrControlIdName(String value) {
      return IsRiskIdName(value) || IsControlIdName(value);
    }

    /// <summary>
    /// True when the header is a valid ID name but belongs to the other type, for example a risk ID
    /// column in a control import.
    /// </summary>
    private static Boolean IsRiskOrControlIdMissmatch(String value) {
      return (IsRiskIdName(value) && Type != RiskControlData.Type.Risk)
             || (IsControlIdName(value) && Type != RiskControlData.Type.Control);
    }

    private static Boolean IsRiskIdName(String value) {
      return value.ToLower().Equals(String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.risk.id").ToLower()));
    }

    private static Boolean IsControlIdName(String value) {
      return value.ToLower().Equals(String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.riskcontrol.control.id").ToLower()));
    }

    private static string Filter {
      get {
        if (Type != RiskControlData.Type.Control) {
          return CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.risk") + "|*.xls;*.xlsx";
        }
        return CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.control") + "|*.xls;*.xlsx";
      }
    }
  }
}
