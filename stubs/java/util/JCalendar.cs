// Stand-in for the J2ME runtime shim's java.util.Calendar (local time, Java field numbers, MONTH counts from 0).
namespace java.util
{
	public class JCalendar
	{
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DAY_OF_MONTH = 5;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;

		public static JCalendar GetInstance()
		{
			JCalendar cal = new JCalendar();
			cal.time_ = System.DateTime.Now;
			return cal;
		}

		public void SetTimeInMillis(long millis)
		{
			this.time_ = System.DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
		}

		public int Get(int field)
		{
			switch (field)
			{
			case YEAR:
				return this.time_.Year;
			case MONTH:
				return this.time_.Month - 1;
			case DAY_OF_MONTH:
				return this.time_.Day;
			case HOUR_OF_DAY:
				return this.time_.Hour;
			case MINUTE:
				return this.time_.Minute;
			case SECOND:
				return this.time_.Second;
			}
			throw new System.ArgumentException("field " + field);
		}

		protected System.DateTime time_;
	}
}
