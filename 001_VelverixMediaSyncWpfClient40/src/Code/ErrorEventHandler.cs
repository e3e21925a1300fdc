/*
 * Signature for error callbacks that carry a MediaPlayerError code and a message text.
 */
using Velverix.MediaSync.WpfClient40.Player;

namespace Velverix.MediaSync.WpfClient40.Code
{
    public delegate void ErrorEventHandler(object sender, MediaPlayerError error, string message);
}
