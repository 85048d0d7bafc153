using System;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// When an analysis starts (now or at a date) and when it ends: after a number of finished
	/// iterations (process instances), at a date, after a period, or at the first of those that
	/// are checked.
	/// </summary>
	public class SimulationDurationSettings
	{
		protected bool startNow = true;
		protected PMDateTime startDateTime = new PMDateTime(DateTime.Now);
		protected bool endCheckIterations = true;
		protected int endIterations = 100;
		protected bool endCheckDateTime = false;
		protected PMDateTime endDateTime = new PMDateTime(DateTime.Now.AddDays(1));
		protected bool endCheckPeriod = false;
		protected int endYears = 0;
		protected int endMonths = 0;
		protected int endDays = 1;
		protected int endHours = 0;
		protected int endMinutes = 0;
		protected int endSeconds = 0;

		private DateTime effectiveStart;
		private DateTime calculatedEffectiveEnd;

		public SimulationDurationSettings()
		{
			CalculateEffectiveDateTime();
		}

		public bool StartNow
		{
			get { return startNow; }
			set { startNow = value; }
		}

		public PMDateTime StartDateTime
		{
			get { return startDateTime; }
			set { startDateTime = value; }
		}

		public bool EndCheckIterations
		{
			get { return endCheckIterations; }
			set { endCheckIterations = value; }
		}

		public int EndIterations
		{
			get { return endIterations; }
			set { endIterations = value; }
		}

		public bool EndCheckDateTime
		{
			get { return endCheckDateTime; }
			set { endCheckDateTime = value; }
		}

		public PMDateTime EndDateTime
		{
			get { return endDateTime; }
			set { endDateTime = value; }
		}

		public bool EndCheckPeriod
		{
			get { return endCheckPeriod; }
			set { endCheckPeriod = value; }
		}

		public int EndYears
		{
			get { return endYears; }
			set { endYears = value; }
		}

		public int EndMonths
		{
			get { return endMonths; }
			set { endMonths = value; }
		}

		public int EndDays
		{
			get { return endDays; }
			set { endDays = value; }
		}

		public int EndHours
		{
			get { return endHours; }
			set { endHours = value; }
		}

		public int EndMinutes
		{
			get { return endMinutes; }
			set { endMinutes = value; }
		}

		public int EndSeconds
		{
			get { return endSeconds; }
			set { endSeconds = value; }
		}

		/// <summary>
		/// Works out the start (now, or the start date) and the end (the end date or the start
		/// plus the period, the earlier of the checked ones; DateTime.MaxValue when neither is
		/// checked), as of this call.
		/// </summary>
		public void CalculateEffectiveDateTime()
		{
			effectiveStart = (startNow || startDateTime == null) ? DateTime.Now : startDateTime.DateTime;
			DateTime end = DateTime.MaxValue;
			if (endCheckDateTime && endDateTime != null)
			{
				end = endDateTime.DateTime;
			}
			if (endCheckPeriod)
			{
				DateTime periodEnd = effectiveStart.AddYears(endYears).AddMonths(endMonths).AddDays(endDays)
					.AddHours(endHours).AddMinutes(endMinutes).AddSeconds(endSeconds);
				if (periodEnd < end)
				{
					end = periodEnd;
				}
			}
			calculatedEffectiveEnd = end;
		}

		public DateTime EffectiveStart
		{
			get { return effectiveStart; }
		}

		public DateTime CalculatedEffectiveEnd
		{
			get { return calculatedEffectiveEnd; }
		}
	}
}
