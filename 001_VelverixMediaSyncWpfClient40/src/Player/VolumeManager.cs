/*
 * Holds one shared volume level and mute flag, and raises Changed with the effective volume, which
 * reads zero while muted, when either is set.
 */
namespace Velverix.MediaSync.WpfClient40.Player
{
    public class VolumeManager
    {
        private static VolumeManager _instance;
        public static VolumeManager Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_instance == null) {
                    _instance = new VolumeManager();
                }
                return _instance;
            }
        }

        private double _volume;
        public double Volume
        {
            get
            {
                // Muting hides the stored level without erasing it, so a stored 0.7 reads 0.0
                // while muted and 0.7 again after unmuting.
                if (_isMuted) {
                    return 0.0;
                } else {
                    return _volume;
                }
            }
            set
            {
                // Assigning the current value raises no event, and a change made while muted
                // reports 0.0.
                if (_volume != value) {
                    _volume = value;
                    Changed?.Invoke(this, new VolumeEventArgs(Volume));
                }
            }
        }

        private bool _isMuted;
        public bool IsMuted
        {
            get
            {
                return _isMuted;
            }
            set
            {
                _isMuted = value;
                // Unlike Volume, this raises Changed even when the flag is unchanged.
                Changed?.Invoke(this, new VolumeEventArgs(Volume));
            }
        }

        public event VolumeEventHandler Changed;

        private VolumeManager()
        {
            _isMuted = false;
            // Starts unmuted at full level.
            _volume = 1.0;
        }
    }
}
