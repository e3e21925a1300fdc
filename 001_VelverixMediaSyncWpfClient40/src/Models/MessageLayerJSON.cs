/*
 * Converts a message layer between its database entity and its JSON form. The entity constructor
 * turns millisecond times into TimeSpans and missing frequencies into 0. GetEntity reverses these
 * steps, turning 0 back into null, and then inserts and saves the new entity through the context
 * it is given.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	using Velverix.MediaSync.WpfClient40.Code;
	using System;
	using global::WpfClient40.DB;
	using global::WpfClient40.DB.Entities;

	public class MessageLayerJSON : MLayerJSON
	{
		public long FileId { get; set; }

		public long? HowOftenMinutes { get; set; }

		public bool OncePlay { get; set; }

		public long StartStopDays { get; set; }

		public MessageLayerJSON()
		{
		}

		public MessageLayerJSON(MessageLayerEntity entity)
		{
			if (entity.StartDate.HasValue)
				StartDate = entity.StartDate.Value.GetDateTime();
			if (entity.EndDate.HasValue)
				EndDate = entity.EndDate.Value.GetDateTime();
			if (entity.StartTime.HasValue)
				StartTime = TimeSpan.FromMilliseconds(entity.StartTime.Value);
			if (entity.EndTime.HasValue)
				EndTime = TimeSpan.FromMilliseconds(entity.EndTime.Value);
			FileId = entity.MediaId;
			HowOftenMedia = !entity.HowOftenMedia.HasValue ? 0 : entity.HowOftenMedia;
			HowOftenMinutes = !entity.HowOftenMinutes.HasValue ? 0 : entity.HowOftenMinutes;
			// Only a stored 1 means true; 0 or any other value reads as false.
			OncePlay = entity.OncePlay == 1;
			StartStopDays = entity.StartStopDays;
		}

		public MessageLayerEntity GetEntity(MediaSyncDbContext db)
		{
			var e = new MessageLayerEntity();
			if (StartDate.HasValue)
				e.StartDate = StartDate.Value.GetJavaTime();
			if (EndDate.HasValue)
				e.EndDate = EndDate.Value.GetJavaTime();
			if (StartTime.HasValue)
				e.StartTime = (long)StartTime.Value.TotalMilliseconds;
			if (EndTime.HasValue)
				e.EndTime = (long)EndTime.Value.TotalMilliseconds;
			// Zero and null both mean no frequency. An entity with a null HowOftenMedia becomes 0
			// in the constructor and null again here.
			e.HowOftenMedia = HowOftenMedia == 0 ? null : HowOftenMedia;
			e.HowOftenMinutes = HowOftenMinutes == 0 ? null : HowOftenMinutes;
			e.OncePlay = OncePlay ? 1 : 0;
			e.StartStopDays = StartStopDays;

			e.MediaId = FileId;
			// Each call adds and saves a new row, so calling this twice stores two entities.
			db.MessageLayerEntities.Add(e);
			db.SaveChanges();
			return e;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
				return false;

			if (obj == null)
				return false;
			// base.Equals already accepted any MLayerJSON, so a plain MLayerJSON argument fails at
			// this point.
			var json = obj as MessageLayerJSON;
			if (json == null)
				return false;

			if (FileId != json.FileId)
				return false;
			if (!HowOftenMinutes.NullableEquals(json.HowOftenMinutes))
				return false;
			if (OncePlay != json.OncePlay)
				return false;
			if (StartStopDays != json.StartStopDays)
				return false;

			return true;
		}
	}
}
