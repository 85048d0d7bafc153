/*
 * Declares enums naming options for subtotal placement, column parsing, drawing-object display,
 * query sources and web import; each member carries an explicit integer, so passed or stored
 * numbers depend on these values, not on member order.
 */
namespace Interop.Excel
{
    public enum xLSubtototalLocationType
    {
        // Fields
        xlAtBottom = 2,
        xlAtTop = 1
    }
    public enum xlColumnDataType
    {
        // Fields
        xlDMYFormat = 4,
        xlDYMFormat = 7,
        xlEMDFormat = 10,
        xlGeneralFormat = 1,
        xlMDYFormat = 3,
        xlMYDFormat = 6,
        xlSkipColumn = 9,
        xlTextFormat = 2,
        xlYDMFormat = 8,
        xlYMDFormat = 5
    }
    public enum xlDisplayDrawingObjects
    {
        // Fields
        xlDisplayShapes = -4104,
        xlHide = 3,
        xlPlaceholders = 2
    }
    public enum xlQueryType
    {
        // Fields
        xlADORecordset = 7,
        xlDAORecordSet = 2,
        xlODBCQuery = 1,
        xlOLEDBQuery = 5,
        xlTextImport = 6,
        xlWebQuery = 4
    }
    public enum xlWebFormatting
    {
        // Fields
        xlWebFormattingAll = 1,
        xlWebFormattingNone = 3,
        xlWebFormattingRTF = 2
    }
    public enum xlWebSelectionType
    {
        // Fields
        xlAllTables = 2,
        xlEntirePage = 1,
        xlSpecifiedTables = 3
    }

}
