/*
 * Holds a playlist as received, with a filtration flag and a list of file ids.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	using System.Collections.Generic;
	using global::WpfClient40.DB.Entities;

	public class PlaylistJSON : PlaylistEntity
	{
		public static readonly int NORMAL = 0;
		public static readonly int EMPTY = 1;

		public bool BlockFiltration { get; set; }

		public List<long> FileIds { get; set; }

		public PlaylistEntity GetEntity()
		{
			// Copies Id, Name and Properties and stores BlockFiltration as 1 or 0; FileIds is not
			// carried over.
			return new PlaylistEntity()
			{
				Id = Id,
				Name = Name,
				Properties = Properties,
				FiltrationBlocked = BlockFiltration ? 1 : 0,
			};
		}
	}
}
