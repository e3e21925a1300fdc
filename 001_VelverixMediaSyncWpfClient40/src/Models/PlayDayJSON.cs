namespace Velverix.MediaSync.WpfClient40.Models
{
	using System;
	using global::WpfClient40.DB.Entities;

	/// <summary>
	/// Opening hours of one weekday; Day is a MediaSync weekday number (Monday 1 to Sunday 7).
	/// </summary>
	public class PlayDayJSON
	{
		public int Day { get; set; }

		public TimeSpan StartTime { get; set; }

		public TimeSpan EndTime { get; set; }

		public PlayDayEntity GetEntity()
		{
			return new PlayDayEntity()
			{
				DayOfWeek = Day,
				StartTime = (long)StartTime.TotalMilliseconds,
				EndTime = (long)EndTime.TotalMilliseconds,
			};
		}
	}
}
