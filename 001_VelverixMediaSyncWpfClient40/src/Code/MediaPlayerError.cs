/*
 * Error codes passed to ErrorEventHandler callbacks, such as EmptyPlaylist.
 */
namespace Velverix.MediaSync.WpfClient40.Code
{
    public enum MediaPlayerError
    {
        EmptyPlaylist,
        None,
        Unknown
    }
}
