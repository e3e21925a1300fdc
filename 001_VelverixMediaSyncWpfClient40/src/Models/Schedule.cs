/*
 * Groups a device's media, message and volume layers with its default playlist and the date that
 * playlist was edited.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	using System;
	using System.Collections.Generic;
	using global::WpfClient40.DB.Entities;

	public class Schedule
	{
		public List<MediaLayerJSON> MediaLayer { get; set; }

		public List<MessageLayerJSON> MessageLayer { get; set; }

		public List<VolumeLayerJSON> VolumeLayer { get; set; }

		public long DefaultPlaylist { get; set; }

		public DateTime EditDefaultPlaylistDate { get; set; }

		public List<VolumeLayerEntity> GetVolumeLayerEntity()
		{
			var list = new List<VolumeLayerEntity>();
			// VolumeLayer must be non-null. Each layer's levels are appended in order, so two
			// layers with 3 levels each give 6 entities.
			foreach (var layer in VolumeLayer)
			{
				list.AddRange(layer.GetVolumeLevels());
			}
			return list;
		}
	}
}
