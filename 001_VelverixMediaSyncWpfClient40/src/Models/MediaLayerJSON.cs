namespace Velverix.MediaSync.WpfClient40.Models
{
	using Velverix.MediaSync.WpfClient40.Code;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using global::WpfClient40.DB;
	using global::WpfClient40.DB.Entities;

	/// <summary>
	/// A media layer puts its files into the playlist, one every HowOftenMedia tracks, within the
	/// base layer's dates and times.
	/// </summary>
	public class MediaLayerJSON : MLayerJSON
	{
		public List<long> FileIds { get; set; }

		public MediaLayerJSON()
		{
		}

		public MediaLayerJSON(MediaLayerEntity entity)
		{
			if (entity.StartDate.HasValue)
				StartDate = entity.StartDate.Value.GetDateTime();
			if (entity.EndDate.HasValue)
				EndDate = entity.EndDate.Value.GetDateTime();
			if (entity.StartTime.HasValue)
				StartTime = TimeSpan.FromMilliseconds(entity.StartTime.Value);
			if (entity.EndTime.HasValue)
				EndTime = TimeSpan.FromMilliseconds(entity.EndTime.Value);
			HowOftenMedia = !entity.HowOftenMedia.HasValue ? 0 : entity.HowOftenMedia;
			FileIds = entity.MediaToMediaLayerEntities.OrderBy(x => x.Id).Select(x => x.MediaId).ToList();
		}

		/// <summary>
		/// Adds the layer and its files in order and saves them at once.
		/// </summary>
		public MediaLayerEntity GetEntity(MediaSyncDbContext db)
		{
			var e = new MediaLayerEntity();
			if (StartDate.HasValue)
				e.StartDate = StartDate.Value.GetJavaTime();
			if (EndDate.HasValue)
				e.EndDate = EndDate.Value.GetJavaTime();
			if (StartTime.HasValue)
				e.StartTime = (long)StartTime.Value.TotalMilliseconds;
			if (EndTime.HasValue)
				e.EndTime = (long)EndTime.Value.TotalMilliseconds;
			e.HowOftenMedia = HowOftenMedia == 0 ? null : HowOftenMedia;

			db.MediaLayerEntities.Add(e);
			// One AddRange and one save, as DbAdapter stores playlist files; the rows keep this order.
			db.MediaToMediaLayerEntities.AddRange((FileIds ?? new List<long>()).Select(fileId => new MediaToMediaLayerEntity() { MediaId = fileId, MediaLayerEntity = e }));
			db.SaveChanges();
			return e;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
				return false;

			var json = obj as MediaLayerJSON;
			if (json == null)
				return false;

			return (FileIds ?? new List<long>()).SameItemsSameOrder(json.FileIds ?? new List<long>());
		}
	}
}
