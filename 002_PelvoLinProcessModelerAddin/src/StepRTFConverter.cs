using System;
using System.Collections;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// Konvertiert RTF Werte in BPMNSteps in einer Zeitoptimerte Variante.
	/// </summary>
	/// <version>1.0.0.0</version>
	public class StepRTFConverter : IJobExecutor
	{
		/// <summary>
		/// Elements are converted in insertion order. GetRestTime relies on this, since it treats
		/// index jobsExecuted as the first pending element.
		/// </summary>
		private ArrayList elements = new ArrayList();
		private ReferencedRTFHelper referencedRTFHelper;
		private IEnumerator enumerator;

		private int jobsTotal;
		private int jobsExecuted;

		private int secondsTotal;

		/// <summary>
		/// Seed value for the seconds-per-RTF-length factor. It stays the first summand of the
		/// running sum, which compressionCounter divides into a mean.
		/// </summary>
		private double compressionTimeFactor = 0.0185;
		private int    compressionCounter = 1;

		private DateTime conversionStart;

		/// <summary>
		/// Konstruktor mit nachfolgender EinstellungMöglichkeit.
		/// </summary>
		public StepRTFConverter(ReferencedRTFHelper referencedRTFHelper)
		{
			this.referencedRTFHelper = referencedRTFHelper;
			enumerator = elements.GetEnumerator();

			// Elapsed time is measured from construction, so it includes any time spent before the
			// first Next call.
			conversionStart = DateTime.Now;
		}

		/// <summary>
		/// Fügt ein Element der Auflistung der Konvertierung zu. 
		/// Es sollte nur ein BPMNObject oder ein SystemDefiniertesAttribut übergeben werden.
		/// </summary>
		/// <param name="attribute">BPMNObject||SystemDefinedAttribute</param>
		public void AddAttributeForConversion(Object attribute)
		{
			elements.Add(attribute);
			jobsTotal++;

			// The total is estimated with the factor as it stands when the element is added and is
			// not recalculated later.
			secondsTotal += referencedRTFHelper.GetEstimatedSecondsToConvert(attribute,compressionTimeFactor);

			// An ArrayList enumerator becomes invalid once the list is modified, so a fresh one is
			// taken after each add.
			enumerator = elements.GetEnumerator();
		}

		/// <summary>
		/// Wird der Prozess der Konvertierung gestartet, 
		/// so wird hiermit ein schrittweises Ausführen ermöglicht.
		/// </summary>
		/// <returns> Gibt den Status der Konvertierung zurück.
		/// <code>True</code> wenn noch ein Element zum konvertieren in der Auflistung ist.
		/// <code>False</code> wenn alle Elemente durchgearbeitet sind.
		/// </returns>
		public bool Next()
		{
			if (enumerator.MoveNext())
			{
				Object consideredAttribute = enumerator.Current;

				double rtfLength = referencedRTFHelper.GetRTFLength(consideredAttribute);
				if (rtfLength == 0) // div by 0 is undefined
				{
					rtfLength++;
				}

				DateTime convert = DateTime.Now;

				referencedRTFHelper.UpdateSingleRTF(consideredAttribute);

				double differenceInSeconds = ((TimeSpan)(DateTime.Now - convert)).Seconds;

				// This value is only logged. The running factor is updated below.
				double updatedCompressFactor = differenceInSeconds / rtfLength;
				PMLogger.Instance.DevelopLog("New compression factor: " + updatedCompressFactor);

				// Conversions measured as zero seconds leave the factor and counter unchanged.
				if (differenceInSeconds > 0)
				{
					// Keeps a sum rather than an average. For example, the seed 0.0185 plus 2 s
					// over length 100 gives 0.0385 with counter 2, a mean of 0.01925.
					compressionTimeFactor+= differenceInSeconds/rtfLength;
					compressionCounter++;
				}

				jobsExecuted++;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Estimates the remaining time from the still unconverted elements, using the mean factor
		/// of the sum divided by compressionCounter.
		/// </summary>
		private string GetRestTime()
		{
			double seconds = 0;
			for(int i = jobsExecuted; i<elements.Count; i++)
			{
				seconds += referencedRTFHelper.GetEstimatedSecondsToConvert(elements[i],compressionTimeFactor/compressionCounter);
			}
			return referencedRTFHelper.GetTimeAsString(Convert.ToInt32(seconds));
		}

		#region IJobExecutor Members
		/// <summary>
		/// Gibt die Anzahl der zu Konvertierenden Elemente zurück.
		/// </summary>
		/// <returns>(int) Anzahl der Elemente</returns>
		public int Count
		{
			get
			{
				return jobsTotal;
			}
		}

		/// <summary>
		/// Gibt den StatusText des WinForms zurück.
		/// </summary>
		/// <returns> <code>String</code></returns>
		public string JobInfo
		{
			get 
			{
				// Any failure while building the text yields an empty status line, so the progress
				// display keeps running.
				try
				{
					TimeSpan ts = DateTime.Now - conversionStart;
					// Elapsed time is built from the minute and second components only.
					int spend = ts.Minutes*60 + ts.Seconds;

					return CoreResourceHelper.Instance.GetStringValue("pm.documentrtfcompress.estimated.time.left")
							+ GetRestTime()
							+ " - "
							+ CoreResourceHelper.Instance.GetStringValue("pm.documentrtfcompress.time.elapsed")
							+ referencedRTFHelper.GetTimeAsString(spend);
				}
				catch
				{
					return String.Empty;
				}
			}
		}

		/// <summary>
		/// Gibt den Statistikwert 1 des WinForms zurück.
		/// </summary>
		/// <returns> <code>String</code></returns>
		public string Statistic1
		{
			get
			{
				// Counts completed Next steps and serves as the progress numerator against
				// Statistic2.
				return jobsExecuted.ToString();
			}
		}

		/// <summary>
		/// Gibt den Statistikwert 2 des WinForms zurück.
		/// </summary>
		/// <returns> <code>String</code></returns>
		public string Statistic2
		{
			get
			{
				return jobsTotal.ToString();
			}
		}

		/// <summary>
		/// Gibt die Statistikbeschriftung zurück.
		/// </summary>
		/// <returns> <code>String</code></returns>
		public string JobInfoCaption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.documentrtfcompress.progress.form.label.currentjob");
			}
		}

		/// <summary>
		/// Gibt die Statistikbeschriftung des 1. Wertes zurück.
		/// </summary>
		/// <returns> <code>String</code></returns>
		public string Statistic1Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.documentrtfcompress.progress.form.label.statistic1");
			}
		}

		/// <summary>
		/// Gibt die Statistikbeschriftung des 2. Wertes zurück.
		/// </summary>
		/// <returns> <code>String</code></returns>
		public string Statistic2Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.documentrtfcompress.progress.form.label.statistic2");
			}
		}
		#endregion
	}
}
