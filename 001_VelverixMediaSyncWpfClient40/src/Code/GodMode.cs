using System;

namespace Velverix.MediaSync.WpfClient40.Code
{
    /// <summary>
    /// Counts clicks on the About image. The seventh click since the last reset raises Activated,
    /// which unlocks the settings, and starts the count again.
    /// </summary>
    public class GodMode
    {
        private const int ClicksToActivate = 7;

        private int clicks;

        public static GodMode Instance { get; } = new GodMode();

        public event GodModeEventHandler Activated;

        private GodMode()
        {
        }

        public void AddClick()
        {
            clicks++;

            if (clicks == ClicksToActivate)
            {
                clicks = 0;
                Activated?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ResetClicks()
        {
            clicks = 0;
        }
    }
}
