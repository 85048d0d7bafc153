#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Simulation.Output;
using PelvoLin.ProcessModeler.Core.Util;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
    /// <summary>
    /// Writes simulation output data and statistics to CSV files
    /// </summary>
    public class CSVWriter : IComparer
    {
        #region Private fields

        private string ListSeparator = ";";
        private DataCollector helper;
        private FileStream file;
        private bool showInExcel;
        private System.Collections.Hashtable statValues;
        private StreamWriter writer;
        private string fileName;

        #endregion

        #region Public properties

        public StreamWriter Writer
        {
            get { return writer; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        #endregion

        /// <summary>
        /// Constructor for exporting sheet data
        /// </summary>
        /// <param name="dc">Collector that provides data</param>
        /// <param name="outputInExcel">Whether the output is meant to be shown in Excel</param>
        public CSVWriter(DataCollector dc, bool outputInExcel)
        {
            helper = dc;
            showInExcel = outputInExcel;
            // The sheet name becomes part of the temporary file name, so each sheet gets its own
            // file.
            fileName = FileManagement.GetTemporaryFile("Simulation." + dc.SheetName + ".csv", true);
        }

        /// <summary>
        /// Constructor for exporting statistics data
        /// </summary>
        /// <param name="sheetName">Name of the sheet, used for the file name</param>
        /// <param name="statValues">The statistics to write</param>
        public CSVWriter(String sheetName,
                           System.Collections.Hashtable statValues
)
        {
            fileName = FileManagement.GetTemporaryFile("Simulation." + sheetName + ".csv", true);
            this.statValues = statValues;
        }

        /// <summary>
        /// Prepares headers for the output sheet
        /// </summary>
        private void PreExport(ArrayList columns)
        {
            // FileMode.Create overwrites an earlier file at this path. The writer uses UTF-16
            // (Encoding.Unicode), which writes a byte order mark at the start.
            file = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            writer = new StreamWriter(file, Encoding.Unicode);

            if (writer != null)
            {
                // Every header cell, the last one included, is followed by a separator, so each
                // line ends with an empty trailing cell.
                foreach (String name in columns)
                {
                    CSVWrite(writer, name);
                    writer.Write(ListSeparator);
                }
                writer.Write(writer.NewLine);
            }
        }

        /// <summary>
        /// Closes the writer and the file
        /// </summary>
        public void PostExport()
        {
            // Closing the writer also closes the file; both fields are cleared, so calling this a
            // second time does nothing.
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
            if (file != null)
            {
                file.Close();
                file = null;
            }
        }

        /// <summary>
        /// Writes a text, with line breaks replaced by spaces
        /// </summary>
        /// <param name="writer">Target writer</param>
        /// <param name="text">Text to write</param>
        public void CSVWrite(StreamWriter writer, string text)
        {
            // Only the "\r\n" pair is replaced. Separators inside the text are not escaped, so a
            // ";" in a value splits it into two cells.
            text = text.Replace("\r\n", " ");
            writer.Write(text);
        }

        /// <summary>
        /// Write data for Lowest and Highest values:
        /// first the name and number of each flowobject, then their values
        /// </summary>
        /// <param name="writer">Target writer</param>
        /// <param name="values">The ArrayList of FlowObjectData values</param>
        /// <param name="columnName">Name of the statistic column</param>
        public void CSVWrite(StreamWriter writer, ArrayList values, string columnName)
        {
            int i = 0;
            string numberAndName;
            foreach (FlowObjectData dc in values)
            {
                numberAndName = dc.NameWithNumberOrId;
                numberAndName = numberAndName.Replace("\r\n", " ");
                if (i != 0)
                {
                    writer.Write(";" + numberAndName);
                }
                else
                {
                    writer.Write(numberAndName);
                }
                i++;
            }

            // jump to SimulationRun value
            for (; i < 5; i++)
            {
                writer.Write(ListSeparator);
            }
            writer.Write(ListSeparator);
            i = 0;

            string cellValue;
            foreach (FlowObjectData dc in values)
            {
                cellValue = GetValueByColumnName(dc, columnName);
                cellValue = cellValue.Replace("\r\n", " ");
                if (i != 0)
                {
                    writer.Write(";" + cellValue);
                }
                else
                {
                    writer.Write(cellValue);
                }
                i++;
            }
        }

        /// <summary>
        /// Get the value of a given columnName of a FlowObjectData
        /// for the highest or lowest FlowObjects.
        /// </summary>
        private string GetValueByColumnName(FlowObjectData dc, string name)
        {
            string cellValue = string.Empty;
            // Each check matches the column name against a localized resource text, so the column
            // name must contain that text in the current language. If none matches, an empty cell
            // is written. Later matches overwrite earlier ones.
            if (name.IndexOf(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.lowestcostprocesses.text")) >= 0)
            {
                double etr = dc.TotalCost;
                cellValue = etr.ToString();
            }

            if (name.IndexOf(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.highestcostprocesses.text")) >= 0)
            {
                cellValue = dc.TotalCost.ToString();
            }

            if (name.IndexOf(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.lowestdurationprocesses.text")) >= 0)
            {
                cellValue = DateTimeUtil.TimeSpanToString(dc.TotalTime);
            }

            if (name.IndexOf(CoreResourceHelper.Instance.GetStringValue("pm.simulationoutput.highestdurationprocesses.text")) >= 0)
            {
                cellValue = DateTimeUtil.TimeSpanToString(dc.TotalTime);
            }

            return cellValue;
        }

        /// <summary>
        /// Write an entire line of the hashtable
        /// </summary>
        /// <param name="data">Data of an entire row</param>
        public void CSVWriteLine(System.Collections.Hashtable data)
        {
            string values = string.Empty;

            // Keys are read as integers starting at 1 up to Count, which sets the column order; a
            // missing key adds an empty cell and a non-integer key is never read.
            for (int i = 1; i <= data.Count; i++)
            {
                values += data[i] + ListSeparator;
            }
            // Line breaks are replaced only after joining, so a value holding a lone "\r" or "\n"
            // is still written as it is.
            values = values.Replace("\r\n", " ");
            writer.Write(values);
            writer.Write(writer.NewLine);
        }

        /// <summary>
        /// Export the sheet output data in three steps
        /// </summary>
        /// <returns>File path of exported output sheet</returns>
        public String ExportSheet()
        {
            ArrayList columns = helper.Columns;

            PreExport(columns);
            for (int row = 1; row <= helper.Data.Keys.Count; row++)
            {
                // Rows from 65535 on are dropped only when the file is meant for Excel; otherwise
                // every row is written. Rows are read by integer keys 1..Count, so a gap in the
                // keys stops at Count and misses later keys.
                if (row < 65535 || false == showInExcel)
                    CSVWriteLine((Hashtable)helper.Data[row]);
            }
            PostExport();

            return FileName;
        }

        /// <summary>
        /// Export the statistics values in a few steps
        /// </summary>
        /// <returns>File path of exported statistics sheet</returns>
        public String ExportStatistics()
        {

            // FileMode.Create overwrites any file left at the same temporary path by an earlier
            // export.
            file = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            writer = new StreamWriter(file, Encoding.Unicode);

            //Fill the sheet
            if (writer != null)
            {
                //Only the values, not the headers
                for (int i = 1; i <= statValues.Count; i++) 
                {
                    CSVWrite(writer, ((Statistic)statValues[i]).FirstColumnName);
                    writer.Write(ListSeparator);

                    // A statistic whose value fails, for example a null Value, is logged and
                    // written as "N/A", so one bad entry does not stop the export.
                    try
                    {
                        object statValue = ((Statistic)statValues[i]).Value;
                        if (statValue is ArrayList)
                        {
                            CSVWrite(writer, (ArrayList) statValue,
                                         ((Statistic)statValues[i]).FirstColumnName);
                        }
                        else
                        {
                            CSVWrite(writer, statValue.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                        CSVWrite(writer, "N/A");
                    }
                    writer.Write(ListSeparator);
                    writer.Write(writer.NewLine);
                }
            }
            PostExport();

            return FileName;
        }

        #region IComparer Members

        /// <summary>
        /// Both arguments are converted with Convert.ToInt32, so they must be numeric or
        /// convertible, or the conversion throws.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (Convert.ToInt32(x) > Convert.ToInt32(y))
            {
                return (1);
            }
            else if (Convert.ToInt32(x) < Convert.ToInt32(y))
            {
                return (-1);
            }
            else
            {
                return (0);
            }
        }

        #endregion
    }
}
