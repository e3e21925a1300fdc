using System;

namespace Velverix.MediaSync.WpfClient40.Player
{
    public class VolumeEventArgs : EventArgs
    {
        /// <summary>
        /// The effective volume from 0 to 1 (0 while muted).
        /// </summary>
        public double Volume { get; private set; }

        public VolumeEventArgs(double volume)
        {
            Volume = volume;
        }
    }
}
