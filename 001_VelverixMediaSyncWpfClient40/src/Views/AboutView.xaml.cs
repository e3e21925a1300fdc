using System.Windows.Controls;
using System.Windows.Input;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Properties;
using Velverix.MediaSync.WpfClient40.Version;

namespace Velverix.MediaSync.WpfClient40.Views
{
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// Shows the localized version label followed by the version string with revision.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
            versionTextBlock.Text = Localization.Version + VersionInfo.VersionWithRevision;
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every click on the image counts toward GodMode.
            GodMode.Instance.AddClick();
        }
    }
}
