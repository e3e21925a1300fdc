namespace Velverix.MediaSync.WpfClient40.Models
{
	using System.Collections.Generic;

	/// <summary>
	/// Device settings sent with an update; FrequencyUpdate is in minutes.
	/// </summary>
	public class DeviceSettings
	{
		public int FrequencyUpdate { get; set; }

		public bool UpdateHistory { get; set; }

		public bool ValidationDate { get; set; }

		public bool SendLogs { get; set; }

		public bool HaveStartStop { get; set; }

		public List<PlayDayJSON> DeviceDaysPlay { get; set; }

		public List<PlayDayJSON> DownloadHours { get; set; }
	}
}
