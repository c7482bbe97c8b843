// Stand-in for the host framework's time stamp: a date and a time of day with decimal seconds.

namespace DRAVEVIO.PCM.Communication
{
	using System;
	using System.Globalization;

	/// <summary>
	/// A date and a time of day; Seconds carries the fraction of a second.
	/// </summary>
	public class TimeStamp
	{
		private int			year;
		private int			month;
		private int			day;
		private int			hour;
		private int			minutes;
		private decimal		seconds;

		/// <summary>
		/// The year.
		/// </summary>
		public int Year
		{
			get
			{
				return year;
			}
			set
			{
				year = value;
			}
		}

		/// <summary>
		/// The month, 1 to 12.
		/// </summary>
		public int Month
		{
			get
			{
				return month;
			}
			set
			{
				month = value;
			}
		}

		/// <summary>
		/// The day of the month.
		/// </summary>
		public int Day
		{
			get
			{
				return day;
			}
			set
			{
				day = value;
			}
		}

		/// <summary>
		/// The hour, 0 to 23.
		/// </summary>
		public int Hour
		{
			get
			{
				return hour;
			}
			set
			{
				hour = value;
			}
		}

		/// <summary>
		/// The minutes, 0 to 59.
		/// </summary>
		public int Minutes
		{
			get
			{
				return minutes;
			}
			set
			{
				minutes = value;
			}
		}

		/// <summary>
		/// The seconds with their fraction, 0 up to 60.
		/// </summary>
		public decimal Seconds
		{
			get
			{
				return seconds;
			}
			set
			{
				seconds = value;
			}
		}

		/// <summary>
		/// A copy of this time stamp.
		/// </summary>
		public TimeStamp Clone()
		{
			return (TimeStamp)MemberwiseClone();
		}

		/// <summary>
		/// Moves the time stamp back by the given seconds, borrowing from the minutes, hours and
		/// days (and so the months and years) as needed.
		/// </summary>
		public void subtract(decimal seconds)
		{
			DateTime	t		= new DateTime(year, month, day, hour, minutes, 0).AddTicks((long)((this.seconds - seconds) * TimeSpan.TicksPerSecond));

			year		= t.Year;
			month		= t.Month;
			day			= t.Day;
			hour		= t.Hour;
			minutes		= t.Minute;
			this.seconds = (decimal)(t.Ticks % TimeSpan.TicksPerMinute) / TimeSpan.TicksPerSecond;
		}

		/// <summary>
		/// The time stamp as dd/mm/yyyy hh:mm:ss.fff; fields out of range print as they are.
		/// </summary>
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{0:00}/{1:00}/{2:0000} {3:00}:{4:00}:{5:00.000}", day, month, year, hour, minutes, seconds);
		}
	}
}
