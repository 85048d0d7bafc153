/*
 * Maps a DocumentLocation to the matching variant of each document-related table. History picks
 * the Hi classes, Restore picks the Re classes, and every other value picks the base classes.
 * Depending on the method, the answer is a table name from the class's TableName, a System.Type, a
 * new empty record or a name suffix. All methods are static and keep no state, so the same
 * location always selects the same variant.
 */
namespace PelvoLin.ProcessModeler.Database.Util {

	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Database.Transport;

	public class TableNames {

    #region Document Related

    #region Table Name Methods

    #region Core Methods

    /// <summary>
    /// Any location other than History and Restore falls to the default and gets the current
    /// document table.
    /// </summary>
    public static string GetDocumentTableName(DocumentLocation documentLocation) {
			switch(documentLocation) {
        case DocumentLocation.History : return TDocumentHi.TableName;
        case DocumentLocation.Restore : return TDocumentRe.TableName;
				default : return TDocument.TableName;
			}
		}

    public static string GetDocumentBinaryTableName(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return TDocumentBinaryHi.TableName;
        case DocumentLocation.Restore: return TDocumentBinaryRe.TableName;
        default: return TDocumentBinary.TableName;
      }
    }

    /// <summary>
    /// Returns the class itself rather than a name string.
    /// </summary>
    public static System.Type GetDocumentBinaryTableType(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return typeof(TDocumentBinaryHi);
        case DocumentLocation.Restore: return typeof(TDocumentBinaryRe);
        default: return typeof(TDocumentBinary);
      }
    }

    public static string GetDocumentPackageTableName(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return TDocumentPackageHi.TableName;
        case DocumentLocation.Restore: return TDocumentPackageRe.TableName;
        default: return TDocumentPackage.TableName;
      }
    }

    /// <summary>
    /// Creates a new instance on every call, so callers never share a record.
    /// </summary>
    public static DocumentPackageData GetDocumentPackageTable(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return new TDocumentPackageHi();
        case DocumentLocation.Restore: return new TDocumentPackageRe();
        default: return new TDocumentPackage();
      }
    }

    public static string GetDocumentPackageProcessTableName(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return TDocumentPackageProcessHi.TableName;
        case DocumentLocation.Restore: return TDocumentPackageProcessRe.TableName;
        default: return TDocumentPackageProcess.TableName;
      }
    }

    public static System.Type GetDocumentPackageProcessTableType(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return typeof(TDocumentPackageProcessHi);
        case DocumentLocation.Restore: return typeof(TDocumentPackageProcessRe);
        default: return typeof(TDocumentPackageProcess);
      }
    }

    #endregion

    #region Simulation Methods

    /// <summary>
    /// Gives "_HI", "_RE" or an empty string, so appending the result leaves a name unchanged for
    /// the default location.
    /// </summary>
    public static string GetTableNameExtension(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return "_HI";
        case DocumentLocation.Restore: return "_RE";
        default: return "";
      }
    }

    /// <summary>
    /// Returns the element class as a Type, not as a name string.
    /// </summary>
    public static System.Type GetElementTableName(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return typeof(TElementHi);
        case DocumentLocation.Restore: return typeof(TElementRe);
        default: return typeof(TElement);
      }
    }

    /// <summary>
    /// Follows the same pattern as the other name methods, over the attribute classes.
    /// </summary>
    public static string GetAttributeTableName(DocumentLocation documentLocation) {
      switch (documentLocation) {
        case DocumentLocation.History: return TAttributeHi.TableName;
        case DocumentLocation.Restore: return TAttributeRe.TableName;
        default: return TAttribute.TableName;
      }
    }

    #endregion

    #endregion

    #endregion
  }
}
