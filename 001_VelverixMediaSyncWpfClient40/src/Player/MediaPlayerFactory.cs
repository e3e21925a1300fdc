using System.Collections.Generic;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Player
{
    /// <summary>
    /// Hands out players opened on a media file and keeps a few returned ones for reuse.
    /// </summary>
    class MediaPlayerFactory
    {
        private const int POOL_SIZE = 3;

        private readonly Stack<MediaPlayer> pool = new Stack<MediaPlayer>();

        /// <summary>
        /// Throws FileNotFoundException for a file that is not downloaded and
        /// CryptographicException for one that cannot be decrypted.
        /// </summary>
        public MediaPlayer GetMediaPlayer(MediaEntity media)
        {
            MediaPlayer player = pool.Count > 0 ? pool.Pop() : new MediaPlayer();
            player.Open(media);
            return player;
        }

        /// <summary>
        /// Stops the player, removes its handlers and deletes its temporary file.
        /// </summary>
        public void ReturnMediaPlayer(MediaPlayer player)
        {
            player.Close();
            if (pool.Count < POOL_SIZE)
            {
                pool.Push(player);
            }
        }
    }
}
