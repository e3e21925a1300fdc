/*
 * Handler signatures for plain media player events and for volume events that carry
 * VolumeEventArgs.
 */
using System;

namespace Velverix.MediaSync.WpfClient40.Player
{
    public delegate void MediaPlayerEventHandler(object sender, EventArgs e);
    public delegate void VolumeEventHandler(object sender, VolumeEventArgs e);
}
