namespace Velverix.MediaSync.WpfClient40.Models
{
	using System;
	using System.Collections.Generic;
	using global::WpfClient40.DB.Entities;

	/// <summary>
	/// A volume level (0 to 10) that applies from StartTime on each of the given MediaSync
	/// weekdays (Monday 1 to Sunday 7).
	/// </summary>
	public class VolumeLayerJSON
	{
		public List<int> Days { get; set; }

		public TimeSpan StartTime { get; set; }

		public long Volume { get; set; }

		/// <summary>
		/// One level a day; the stored weekday is .NET's DayOfWeek number (Sunday 0).
		/// </summary>
		public List<VolumeLayerEntity> GetVolumeLevels()
		{
			var list = new List<VolumeLayerEntity>();
			foreach (var day in Days ?? new List<int>())
			{
				list.Add(new VolumeLayerEntity()
				{
					DayOfWeek = day % 7,
					StartTime = (long)StartTime.TotalMilliseconds,
					Volume = Volume,
				});
			}
			return list;
		}
	}
}
