using System;
using System.Globalization;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// The evaluation of this computer: it starts with the first check and runs EVALUATION_DAYS
	/// days; after that each function may still be used a few times (FunctionGraceCounters)
	/// before the grace period has passed. Turning the clock back before the start or the last
	/// check ends the evaluation.
	/// </summary>
	public class EvalGraceCounter
	{
		public const int EVALUATION_DAYS = 30;

		internal const string REGISTRY_EVALUATION_START = @"License\EvaluationStart";
		internal const string REGISTRY_EVALUATION_LAST_CHECK = @"License\EvaluationLastCheck";

		private readonly FunctionGraceCounters functionGraceCounters = new FunctionGraceCounters();

		/// <summary>
		/// When the evaluation started on this computer (UTC); the first call starts it.
		/// </summary>
		public DateTime GetEvaluationStart()
		{
			DateTime start;
			if (!TryReadDate(REGISTRY_EVALUATION_START, out start))
			{
				start = DateTime.UtcNow;
				WriteDate(REGISTRY_EVALUATION_START, start);
			}
			return start;
		}

		/// <summary>
		/// The end of the evaluation period (local time).
		/// </summary>
		public DateTime GetEvaluationEnd()
		{
			return GetEvaluationStart().AddDays(EVALUATION_DAYS).ToLocalTime();
		}

		/// <summary>
		/// Whether the evaluation period is over, or the clock stands before its start or before
		/// the last check.
		/// </summary>
		public bool IsEvaluationPeriodPassed()
		{
			DateTime now = DateTime.UtcNow;
			DateTime start = GetEvaluationStart();

			DateTime lastCheck;
			bool checkedBefore = TryReadDate(REGISTRY_EVALUATION_LAST_CHECK, out lastCheck);
			bool clockTurnedBack = now < start || (checkedBefore && now < lastCheck.AddMinutes(-5));
			// the last check is kept to the minute: the add-in checks the licence for each menu entry,
			// and each write of the registry leaves a timer of Mono's that flushes it
			if (!clockTurnedBack && (!checkedBefore || now > lastCheck.AddMinutes(1)))
			{
				WriteDate(REGISTRY_EVALUATION_LAST_CHECK, now);
			}

			return clockTurnedBack || now > start.AddDays(EVALUATION_DAYS);
		}

		/// <summary>
		/// Whether the evaluation period is over and no function has grace uses left.
		/// </summary>
		public bool IsGracePeriodPassed()
		{
			return IsEvaluationPeriodPassed() && !functionGraceCounters.HasAnyLeft();
		}

		/// <summary>
		/// Whether the function may no longer be used in the evaluation: the period is over and
		/// its grace uses are spent. While grace uses are left and useFunction is set, this use
		/// is counted.
		/// </summary>
		public bool IsGracePeriodPassed(bool useFunction, FunctionGraceCounters.Function function)
		{
			if (!IsEvaluationPeriodPassed())
			{
				return false;
			}
			if (functionGraceCounters.GetRemaining(function) <= 0)
			{
				return true;
			}
			if (useFunction)
			{
				functionGraceCounters.Decrement(function);
			}
			return false;
		}

		private static bool TryReadDate(string path, out DateTime date)
		{
			date = DateTime.MinValue;
			object data = RegistryHelper.GetValueData(path);
			long ticks;
			if (data == null || !long.TryParse(data.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
				|| ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
			{
				return false;
			}
			date = new DateTime(ticks, DateTimeKind.Utc);
			return true;
		}

		private static void WriteDate(string path, DateTime date)
		{
			RegistryHelper.SetValue(path, date.Ticks.ToString(CultureInfo.InvariantCulture));
		}
	}
}
