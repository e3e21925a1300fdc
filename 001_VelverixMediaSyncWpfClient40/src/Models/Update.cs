/*
 * Models the device update response that RestSharp deserializes. It carries settings, the
 * schedule, media and message lists, playlists, special layers, tutorial messages, music climates,
 * favorites and several flags. DeserializeAs attributes bind the JSON keys media, message and
 * mobileApk to properties whose names differ from those keys.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	using RestSharp.Deserializers;
	using System;
	using System.Collections.Generic;
	using global::WpfClient40.DB.Entities;

	public class Update : DeviceResponse
	{
		public DeviceSettings DeviceSettings { get; set; }

		public Schedule Schedule { get; set; }

		[DeserializeAs(Name = "media")]
		public List<MediaEntity> MediaList { get; set; }

		[DeserializeAs(Name = "message")]
		public List<MediaEntity> MessageList { get; set; }

		public List<PlaylistJSON> Playlists { get; set; }

		public List<SpecialLayerEntity> SpecialLayers { get; set; }

		public List<TutorialMessageJSON> TutorialMessages { get; set; }

		public List<MusicClimateEntity> MusicClimates { get; set; }

		public List<long> FavoriteMedia { get; set; }

		public DateTime ExpirationDate { get; set; }

		public bool BlockOtherPlaylist { get; set; }

		public long HashCode { get; set; }

		public bool NewVersion { get; set; }

		/// <summary>
		/// The version string arrives under the mobileApk key.
		/// </summary>
		[DeserializeAs(Name = "mobileApk")]
		public string Version { get; set; }
	}
}
