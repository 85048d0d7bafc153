/*
 * Base for report writers that also acts as the job executor behind the progress display. A
 * subclass's PreExport must assign Report first, because that setter decides whether group breaks
 * are used and builds the table iterator that Next, Count and the statistics read. Until then
 * those members find the iterator unset.
 */
using System;

using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Addin.Reporting.Grouping;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Output
{
	/// <summary>
	/// Base class for all outputs
	/// </summary>
	public abstract class ReportOutput : IJobExecutor
	{
		#region Attributes

		private RPReport report;
		private string fileName;
		private string collectionSeparator;
		private string indentString;
		private bool formatNumbers;
		private bool useGroupBreaks;
		private TableIterator tableIterator;

		#endregion

		#region Constructor

		/// <summary>
		/// Per-output settings: the separator for joining collection values, the indent string
		/// (null for the CSV output), and whether numbers are formatted.
		/// </summary>
		public ReportOutput( string fileName, string collectionSeparator, string indentString, bool formatNumbers )
		{
			this.fileName = fileName;
			this.collectionSeparator = collectionSeparator;
			this.indentString = indentString;
			this.formatNumbers = formatNumbers;
		}

		#endregion

		#region Properties

		protected RPReport Report
		{
			get
			{
				return report;
			}
			// Group breaks are used for any grouping other than the registry's "none" grouping,
			// and the iterator is built to match, so the report's grouping must be set before this
			// assignment.
			set
			{
				report = value;
				useGroupBreaks = !GroupingRegistry.Instance.IsGroupingNone( report.Grouping );
				tableIterator = TableIterator.Make( report.Table, useGroupBreaks );
			}
		}

		protected string FileName
		{
			get
			{
				return fileName;
			}
		}

		public string CollectionSeparator
		{
			get
			{
				return collectionSeparator;
			}
		}

		public string IndentString
		{
			get
			{
				return indentString;
			}
		}

		public bool FormatNumbers
		{
			get
			{
				return formatNumbers;
			}
		}

		protected TableIterator Iterator
		{
			get
			{
				return tableIterator;
			}
		}

		protected bool UseGroupBreaks
		{
			get
			{
				return useGroupBreaks;
			}
		}

		#endregion

		#region Abstract Methods

		public abstract bool Next();

		public abstract void PreExport( RPReport report );

		public abstract void PostExport();

		#endregion

		#region IJobExecutor

		#region  IProgress

		public int Count
		{
			get
			{
				return tableIterator.JobCount;
			}
		}

		#endregion

		#region IProgressCaptions
		public string JobInfo
		{
			get
			{
				return tableIterator.JobInfo;
			}
		}

		/// <summary>
		/// Gives the iterator's current job position, while Statistic2 gives the total job count,
		/// as in "12" of "40".
		/// </summary>
		public string Statistic1
		{
			get
			{
				return tableIterator.CurrentJob.ToString();
			}
		}

		public string Statistic2
		{
			get
			{
				return tableIterator.JobCount.ToString();
			}
		}

		public string JobInfoCaption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue( "pm.reporting.progress.form.label.currentjob" );
			}
		}

		public string Statistic1Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue( "pm.reporting.progress.form.label.statistic1" );
			}
		}

		public string Statistic2Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue( "pm.reporting.progress.form.label.statistic2" );
			}
		}
		#endregion

		#endregion
	}
}
