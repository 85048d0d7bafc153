using System;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Helper class for formating dates in Carnot format
	/// </summary>
	public sealed class CarnotUtil
	{
		/// <summary>
		/// Instance of the class. Singleton pattern is implemented for the class
		/// </summary>
		private static CarnotUtil instance;

		/// <summary>
		/// Constructor of the CarnotUtil class - private because of 
		/// a singleton pattern
		/// </summary>
		private CarnotUtil()
		{
		}

		/// <summary>
		/// converts the DateTime object to Ticks in the 1.1. 1970 format
		/// </summary>
		/// <param name="dateTime">DateTime to be converted</param>
		public string DateTimeToCarnotTicks(DateTime dateTime)
		{
			DateTime basicDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);

			long milliseconds = dateTime.ToUniversalTime().Ticks - basicDate.Ticks;
			// There are 10,000 ticks per millisecond, and the division truncates toward zero. For
			// example, 1.5 s after 1970-01-01 UTC is 15,000,000 ticks, which gives "1500".
			milliseconds = milliseconds / 10000;
			return milliseconds.ToString();
		}

		/// <summary>
		/// converts the Carnot Ticks in the 1.1. 1970 format to DateTime
		/// </summary>
		/// <param name="carnotTicks">Ticks to be converted</param>
		private DateTime CarnotTicksToDateTime(string carnotTicks)
		{
			// Unreadable input returns this 1 Jan 0001 midnight value. CarnotTicksToString turns
			// it into an empty string.
			DateTime result = new DateTime(1, 1, 1, 0, 0, 0);

			try
			{
				DateTime basicDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				// A null string gives 0, which is the 1970 base date, not an error.
				long milliseconds = Convert.ToInt64(carnotTicks);
				milliseconds = milliseconds * 10000;
				result = new DateTime(basicDate.Ticks + milliseconds);
				// The ticks count from the UTC base date, so they are treated as UTC here.
				result = result.ToLocalTime();
			}
			catch (Exception e)
			{
                Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                Common.Logger.PMLogger.Instance.DebugLog(e);
			}

			return result;
		}

		/// <summary>
		/// converts the Carnot Ticks in the 1.1. 1970 format to string
		/// </summary>
		/// <param name="carnotTicks">Ticks to be converted</param>
		public string CarnotTicksToString(string carnotTicks)
		{
			DateTime resultDateTime = CarnotTicksToDateTime(carnotTicks);
			string result = "";
			// A date of 1 Jan 0001 is left out, and so is a midnight time.
			if (resultDateTime.Year != 1 || resultDateTime.Month != 1 || resultDateTime.Day != 1)
			{
				result = resultDateTime.ToString("d");
			}
			if (resultDateTime.Hour != 0 || resultDateTime.Minute != 0 || resultDateTime.Second != 0)
			{
				if (result.Length > 0)
				{
					result += " ";
				}
				if (resultDateTime.Second == 0)
				{
					result += resultDateTime.ToString("t");
				}
				else
				{
					result += resultDateTime.ToString("T");
				}
			}
			return result;
		}

		/// <summary>
		/// Singleton pattern is used for the CarnotUtil class
		/// </summary>
		public static CarnotUtil Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CarnotUtil();
				}
				return instance;
			}
		}
	}
}
