/*
 * Writes a report table to a delimited text file using the current culture's list separator.
 * PreExport opens the file and writes the header row, each Next call writes one group heading or
 * data row taken from the base iterator, and PostExport closes the writer. Every field, including
 * the last one in a row, is followed by the separator.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Output
{
	public class CSVOutput : ReportOutput
	{
		#region Attributes
		private StreamWriter writer;
		private string ListSeparator;
		private bool firstGroup = true;
		#endregion

		#region Constructor

		/// <summary>
		/// Multi-value cells are joined with a separator that differs from the field separator: a
		/// culture whose list separator starts with ";" gets ", ", and any other gets "; ". No
		/// indent string is used, and numbers are formatted.
		/// </summary>
		public CSVOutput( string fileName )
			: base( fileName, Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator.StartsWith( ";" ) ? ", " : "; ", null, true )
		{
			ListSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
		}

		#endregion

		#region ReportOutput Member

		public override void PreExport( RPReport report )
		{
			Report = report;

			FileStream fileStream = new System.IO.FileStream( FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write );
			writer = new StreamWriter( fileStream, Encoding.Default );
			if ( writer != null )
			{
				foreach ( RPColumn column in Report.Table.Columns )
				{
					CSVWrite( writer, column.Name );
					writer.Write( ListSeparator );
				}
				writer.Write( writer.NewLine );
			}
		}

		public override void PostExport()
		{
			if ( writer != null )
			{
				writer.Close();
			}
		}

		/// <summary>
		/// Returns false once the iterator is exhausted, which ends the export loop. With group
		/// breaks on, every group after the first is preceded by a blank row, and the heading row
		/// is the group text followed by one separator per column.
		/// </summary>
		public override bool Next()
		{
			object job = Iterator.Next();
			if ( job == null || writer == null )
			{
				return false;
			}

			if ( job is RPGroup )
			{
				if ( UseGroupBreaks )
				{
					if ( firstGroup )
					{
						firstGroup = false;
					}
					else
					{
						writer.WriteLine( EmptyLine );
					}
					CSVWrite( writer, ( ( RPGroup )job ).ToString() );
					writer.WriteLine( EmptyLine );
				}
			}
			else if( job is RPLine )
			{
				foreach ( RPCell cell in ( ( RPLine )job ).Cells )
				{
					CSVWrite( writer, GetText( cell ) );
					writer.Write( ListSeparator );
				}
				writer.Write( writer.NewLine );
			}

			return true;
		}

		/// <summary>
		/// Each hyperlink URI is appended after the value, separated by spaces, so a value "Task"
		/// with links a and b gives "Task a b".
		/// </summary>
		private string GetText( RPCell rpCell )
		{
			string output = "";
			if ( rpCell.Value != null )
			{
				output += rpCell.Value.ToString();
			}

			System.Collections.ICollection hyperlinks = rpCell.Hyperlinks;
			if ( hyperlinks != null && hyperlinks.Count > 0 )
			{
				foreach ( Hyperlink hyperlink in hyperlinks )
				{
					if ( output.Length > 0 )
					{
						output += ' ';
					}

					output += hyperlink.URI;
				}
			}

			return output;
		}

		public void CSVWrite( StreamWriter writer, string text )
		{
			if ( text.IndexOf( ListSeparator ) >= 0 )
			{
				text = '"' + text + '"';
			}

			// remove all new lines and replace them with blanks
			text = text.Replace( "\r\n", " " );

			writer.Write( text );
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Holds one separator per column and no text, so with 3 columns and ";" it is ";;;".
		/// </summary>
		private string EmptyLine
		{
			get
			{
				string line = String.Empty;
				for ( int i = 0; i < Report.Table.Columns.Count; i++ )
				{
					line += ListSeparator;
				}
				return line;
			}
		}

		#endregion
	}
}
