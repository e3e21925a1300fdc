/*
 * Holds the scheduling window shared by layer models: optional start and end dates, daily start
 * and end times and a media frequency. Equality compares all five of these values.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	using Velverix.MediaSync.WpfClient40.Code;
	using System;

	public class MLayerJSON
	{
		public MLayerJSON()
		{
		}

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public TimeSpan? StartTime { get; set; }

		public TimeSpan? EndTime { get; set; }

		public long? HowOftenMedia { get; set; }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			// Any object that is not an MLayerJSON or a subclass of it is unequal. Subclasses
			// compare only these five fields here and add their own checks after.
			if (!(obj is MLayerJSON))
				return false;
			var json = (MLayerJSON)obj;
			if (!StartDate.NullableEquals(json.StartDate))
				return false;
			if (!EndDate.NullableEquals(json.EndDate))
				return false;
			if (!StartTime.NullableEquals(json.StartTime))
				return false;
			if (!EndTime.NullableEquals(json.EndTime))
				return false;
			if (!HowOftenMedia.NullableEquals(json.HowOftenMedia))
				return false;

			return true;
		}
	}
}
