using Velverix.MediaSync.WpfClient40.Code;
using Xunit;

namespace Velverix.MediaSync.WpfClient40.Tests
{
    /// <summary>
    /// Every test here drives the one shared GodMode.Instance, so each test resets the count before
    /// it counts clicks.
    /// </summary>
    public class GodModeTests
    {
        /// <summary>
        /// Clicks the shared instance n times and returns how often it raised Activated.
        /// </summary>
        private static int Click(int n)
        {
            int activations = 0;
            GodModeEventHandler handler = (s, e) => activations++;
            GodMode.Instance.Activated += handler;
            for (int i = 0; i < n; i++)
            {
                GodMode.Instance.AddClick();
            }
            // Unsubscribe so that this handler does not count clicks made by later calls on the
            // shared instance.
            GodMode.Instance.Activated -= handler;
            return activations;
        }

        [Fact]
        public void SeventhClickActivatesAndStartsTheCountAgain()
        {
            // The click count lives on the shared instance and survives earlier tests, so it has
            // to start from zero here.
            GodMode.Instance.ResetClicks();
            Assert.Equal(0, Click(6));
            Assert.Equal(1, Click(1));
            Assert.Equal(0, Click(6));
            Assert.Equal(1, Click(1));
        }

        [Fact]
        public void ResetClicksRestartsTheCount()
        {
            GodMode.Instance.ResetClicks();
            Click(6);
            GodMode.Instance.ResetClicks();
            Assert.Equal(0, Click(6));
            Assert.Equal(1, Click(1));
        }
    }
}
